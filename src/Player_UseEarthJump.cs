/*
 * A jump-and-slam skill built on the base jump state. OnEnter sets the jump parameters, runs the
 * base entry, then starts the jump. While airborne, Update plays the fall animation once. After
 * OnLanding queues an attack, Update spends one frame starting the ground-slam animation and
 * spawns the explosion on the next frame. With ultimate, up to three jumps chain by re-entering
 * OnEnter after each landing; follow-up jumps are shorter and skip the start cooldown. OnExit
 * restores isUltimate from useUlt and resets the counters.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public partial class Player : Entity {
	public class UseEarthJump : Player.BaseJumpState {
		public static string staticID = "UseEarthJump";
		bool attackQueued;
		bool attackFirstFrame;
		bool fallAnimPlayed;
		EarthExplosion currentEX;
		UnstableGround currentUG;
		int jumpIndex;
		int maxJumps = 1;
		bool useUlt;
		Vector2 currentPosition;
		static ParticleSystemOverride rockEmitterOverride;
        public UseEarthJump(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
		{
			hasSignatureVariant = true;
			isMeleeSkill = true;
			useSmartCD = true;
			animStartTime = 0.4f;
			animExecTime = 0.3f;

			// The override is static, so it is built once and shared by every instance.
			if(rockEmitterOverride == null)
				rockEmitterOverride = new ParticleSystemOverride() { radius = 1.25f};
		}
		void SetJumpVars()
		{
			jumpHeight = IsEmpowered ? 3.5f : 3f;
			jumpTime = 0.35f;
			maxJumps = 1;
			jumpBalance = odPauseValue;
			landingDelay = 0.15f;			
			// Range is 0, a jump in place, when there is no aim input or the mouse-aim distance is
			// under 5. Otherwise it is 4.5 for the first jump and 2.5 for chained ones.
			jumpRange = GetInputVector(true, true) == Vector2.zero || (parent.inputDevice.IsMouseAim && parent.inputDevice.GetSqMouseDist < 5f) ? 0f 
				: jumpIndex > 0 ? 2.5f : 4.5f;
			if(isUltimate) {
				maxJumps = 3;
				useUlt = true;
			}
			// Chained jumps clear isUltimate and suppress the start cooldown; useUlt, already set
			// on the first jump, keeps the chain going and lets OnExit restore the flag.
			if(jumpIndex > 0) {
				disableStartCooldown = true;
				isUltimate = false;
			}				
		}

		void StartJump()
		{
			attackQueued = false;
			attackFirstFrame = true;
			fallAnimPlayed = false;			
			parent.anim.PlayDirectional(parent.JumpAnimStr, normalizedTime: animStartTime);

			// Position capture, sounds and launch effects happen only on the first jump of a
			// chain.
			if(jumpIndex > 0)
				return;

			currentPosition = parent.transform.position;
			SoundManager.PlayAudioWithDistance("StandardJump", currentPosition, maxDistFromListener: 24f);
			SoundManager.PlayAudioWithDistance("SummonRock", currentPosition, maxDistFromListener: 24f);
			PoolManager.GetPoolItem<ParticleEffect>("EarthJumpPlatformEmitter")
				.Emit(1, currentPosition + Vector2.up * 0.5f);
			PoolManager.GetPoolItem<RockMedDebrisEmitter>()
				.EmitSingle(3, currentPosition + Vector2.up * 0.7f);
			PoolManager.GetPoolItem<RockMedDebrisEmitter>()
				.EmitSingle(2, currentPosition, RockDebrisEmitter.FloorExplosionOverride);
			PoolManager.GetPoolItem<RockDebrisEmitter>()
				.EmitSingle(2, currentPosition);
			PoolManager.GetPoolItem<RockDebrisEmitter>()
				.EmitSingle(2, currentPosition, rockEmitterOverride);
			PoolManager.GetPoolItem<FloorCrackEmitter>()
				.Emit(1, currentPosition);
			
			attackQueued = false;
			attackFirstFrame = true;
			fallAnimPlayed = false;
		}
		public override void OnEnter ()
		{
			SetJumpVars();
			base.OnEnter();
			StartJump();
		}
		public override void Update ()
		{
			if(!hasLanded) {
				if(!fallAnimPlayed && parentThrow.isFalling) {
					fallAnimPlayed = true;
					parent.anim.PlayDirectional(parent.FallAnimStr, normalizedTime: animStartTime);
				}

				return;
			}

			if(attackQueued) {
				// The first landed frame only starts the slam animation; the explosion spawns on
				// the following frame.
				if(attackFirstFrame) {
					attackFirstFrame = false;
					parent.anim.PlayDirectional(parent.GSlamAnimStr, normalizedTime: animExecTime);
					return;
				}

				attackQueued = false;
				CreateEarthExplosion(parent.transform.position);
			}

			// With ultimate, maxJumps is 3: landings one and two re-enter OnEnter, and after the
			// third landing jumpIndex is 3, so the base update runs.
			if(useUlt && jumpIndex < maxJumps) {
				OnEnter();
				return;
			}

			base.Update();
		}
		public override void OnExit ()
		{
			// Restores the ultimate flag cleared by chained jumps before the base exit runs.
			isUltimate = useUlt;
			base.OnExit();
			jumpIndex = 0;
			useUlt = false;
			disableStartCooldown = false;
		}
		public override void OnLanding ()
		{
			base.OnLanding();
			attackQueued = true;
			jumpIndex++;
			parent.airborneStat.RemoveMod(airborneStatMod);
			parent.TogglePreventFallCollider(true);
		}
		void CreateEarthExplosion(Vector3 givenPosition)
		{
			currentEX = ChaosInst<EarthExplosion>(EarthExplosion.Prefab, givenPosition);
			// useUlt, not isUltimate, marks the explosion as ultimate, so every slam in the chain
			// counts even after isUltimate is cleared.
			currentEX.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, useUlt);
			currentEX.attackBox.collider.enabled = true;
			currentEX.warmUpTime = 0f;
			currentEX.waveCount = 0;
			currentEX.spikeCount = 0;
			currentEX.spawnRange = 1.75f;
			currentEX.attackRadius = 2.5f;
			currentEX.emitCountOverride = 4;
			currentEX.emitRadiusOverride = 1.75f;
			PoolManager.GetPoolItem<ParticleEffect>("FloorCrater")
				.Emit(1, givenPosition);
			SoundManager.PlayWithDistAndSPR("GroundSlam", givenPosition);

			// When empowered, each slam also leaves unstable ground with hit tier 2 and 4 hits.
			if(IsEmpowered) {
				currentUG = ChaosInst<UnstableGround>(UnstableGround.Prefab, givenPosition);
				currentUG.attack.SetAttackInfo(parent.skillCategory, skillID, 2, useUlt);
				currentUG.hitImmediate = false;
				currentUG.hitCount = 4;
			}
		}
	}
}
