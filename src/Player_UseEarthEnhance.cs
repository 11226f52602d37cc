/*
 * A buff that, while active, fires an earth shot whenever a basic skill raises the player's skill
 * enter or exit event. A basic skill that raises both can produce two shots. Turning the buff on
 * shows the prompt for the basic skill's slot and plays a follow effect with debris, dust and
 * sound. When empowered, it also rings the player with 16 shots that need no aiming input. Turning
 * it off hides the prompt and stops the effect. CreateEarthShot serves both paths: normal shots
 * spawn at a random, linecast-clamped spot, while ring shots use their exact position and a higher
 * hit tier.
 */
using UnityEngine;

public partial class Player : Entity {
	public class UseEarthEnhance : Player.UseBuffSkill {
		public static string staticID = "UseEarthEnhance";
		ParticleSystemOverride reflectEffectOverride = 
			new ParticleSystemOverride() { startColor = new Color(0.772f, 0.702f, 0.631f, 0.6f), simulationSpace = ParticleSystemSimulationSpace.World, sortingLayer = "Shadow"};
		ParticleEffect currentEffect;
		ParticleSystemOverride shootEffectOverride =
			new ParticleSystemOverride() { startColor = new Color(0.772f, 0.702f, 0.631f, 0.5f), simulationSpace = ParticleSystemSimulationSpace.World, 
				sortingLayer = "Shadow", startLifetime = 0.4f};
		EarthShot currentES;
		Vector2 spawnOffset = Vector2.up * 1.25f;
		float targetRange = 5f;
		Vector2 spawnPosition;
		int empSpawnCount = 16;
		float empSpawnRange = 2f;
		Vector2 empVector;
		public UseEarthEnhance(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
			isProjectileSkill = true;
		}
		public override void SetBuffStatus (bool givenStatus)
		{
			base.SetBuffStatus(givenStatus);
			// Both handlers are removed before any are added, so repeated activation never
			// double-subscribes, and deactivation leaves them removed.
			parent.skillEnterEventHandlers -= OnSkillUse;
			parent.skillExitEventHandlers -= OnSkillUse;
			if(givenStatus) {
				parent.skillEnterEventHandlers += OnSkillUse;
				parent.skillExitEventHandlers += OnSkillUse;
				SkillState basicSkill = parent.GetBasicSkill();
				if(basicSkill != null)
					parent.overheadPrompt.DisplayPrompt("Slot" + basicSkill.SetSkillSlot(), true);

				currentEffect = PoolManager.GetPoolItem<ParticleEffect>("ReflectEffect");
				currentEffect.followTransform = parent.transform;
				currentEffect.reqFollowTrans = true;
				currentEffect.Play(2f, overrides: reflectEffectOverride);
				PoolManager.GetPoolItem<RockDebrisEmitter>()
					.EmitSingle(9, currentPosition, RockMedDebrisEmitter.FloorExplosionOverrideR2);
				PoolManager.GetPoolItem<RockDebrisEmitter>()
					.EmitSingle(5, attackPosition, RockMedDebrisEmitter.CircleExplosionOverride);
				PoolManager.GetPoolItem<DustEmitter>()
					.EmitCircle(100, 0.5f, emitPosition: currentPosition);
				SoundManager.PlayAudioWithDistance("ImpactEarthAlt", attackPosition, maxDistFromListener: 24f);

				if(IsEmpowered)
					for(int i = 0; i < empSpawnCount; i++) {
						empVector = Globals.GetCirclePositionVector(empSpawnCount, i);
						CreateEarthShot(currentPosition + empVector * empSpawnRange, Globals.GetPerpendicular(empVector), true);
					}
			}
			else {
				parent.overheadPrompt.HidePrompt();
				if(currentEffect != null)
					currentEffect.Stop();
			}
		}
		void OnSkillUse(Player.SkillState givenSkill)
		{
			if(givenSkill != null && givenSkill.isBasic) {
				inputVector = GetInputVector(false, true, false);
				// When there is no current aim input, the shot falls back to the triggering basic
				// skill's own input vector.
				CreateEarthShot(parent.transform.position, inputVector == Vector2.zero ? givenSkill.inputVector : inputVector);
			}
		}
		void CreateEarthShot(Vector2 givenPosition, Vector2 givenVector, bool isInitial = false)
		{
			// Normal shots pick a random point within 1.5 units and pass it through
			// GetLinecastVector against layerAll; ring shots keep the exact given position.
			spawnPosition = isInitial ? givenPosition : Globals.GetLinecastVector(givenPosition, givenPosition 
				+ Random.insideUnitCircle * 1.5f, ChaosCollisions.layerAll);
			currentES = (EarthShot)Projectile.CreateProjectile(parent, EarthShot.Prefab, spawnPosition);
			currentES.attackBox.SetAttackInfo(parent.skillCategory, skillID, isInitial ? 2 : 1);
			// The shot aims from its spawn point toward a spot 5 units along givenVector from
			// givenPosition, so offset shots still converge on the aimed line. For example,
			// position (0,0), vector (1,0) and spawn (0,1) give (5,-1), normalized to about
			// (0.98,-0.20).
			currentES.targetVector = (givenPosition + givenVector * targetRange - spawnPosition).normalized;
			currentES.spawnOffset = spawnOffset;
			currentES.moveSpeed = 32f;
			if(isInitial) {
				// Ring shots halve their rise and delay times so the burst comes out faster.
				currentES.riseTime *= 0.5f;
				currentES.delayTime *= 0.5f;
			}
			else {
				PoolManager.GetPoolItem<ParticleEffect>("ReflectEffect")
					.Emit(1, currentES.transform.position, shootEffectOverride);
			}
			SoundManager.PlayAudioWithDistance("EarthPebble", spawnPosition, overridePitch: SoundManager.StandardPitchRange);
			PoolManager.GetPoolItem<RockBurstDirectionalEffect>()
				.Emit(2, spawnPosition - Vector2.up);
			PoolManager.GetPoolItem<FloorCrackEffect>()
				.Crack(spawnPosition, 0f, 0.5f, 0.5f, FloorCrackEffectType.Small);
		}
	}
}
