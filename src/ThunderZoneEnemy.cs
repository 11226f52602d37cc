/*
 * Adds an attack state, a fall state and a replacement hurt state to the zone enemy's state
 * machine, plus effect helpers built on pooled particles and positional sound. Entering the attack
 * state plays a charge animation, a drill sound and a rock debris burst. Executing the attack
 * spawns a shock bomb and a lightning strike at the enemy's position and shakes the camera. The
 * hurt state layers metal debris, sparks and hit sounds over the base hurt behavior.
 */
using System;
using UnityEngine;

public class ThunderZoneEnemy : ZoneEnemy
{
	public override void InitFSM()
	{
		// The base states are registered first. That lets the Hurt state below be swapped in with
		// ReplaceState rather than added.
		base.InitFSM();
		this.fsm.AddState(new ThunderZoneEnemy.ThunderZoneAttackState("Attack", this.fsm, this));
		this.fsm.AddState(new Enemy.EnemyFallState("Fall", this.fsm, this));
		this.fsm.ReplaceState(new ThunderZoneEnemy.ThunderZoneHurtState("Hurt", this.fsm, this));
	}

	public void EmitRocks()
	{
		// Takes a pooled rock debris emitter and emits one dark burst of 6 at the enemy's
		// position, shaped by the small circle explosion override.
		PoolManager.GetPoolItem<RockDebrisEmitter>(null).EmitSingle(RockDebrisType.Dark, new int?(6), base.transform.position, RockDebrisEmitter.SmallCircleExplosionOverride, null, 0f, null);
	}

	public void PlayDrillSFX()
	{
		// The random argument, drawn from 2 to 3 on each call, keeps repeated drill sounds from
		// being identical.
		SoundManager.PlayAudioWithDistance("DrillShort", base.transform.position, null, 24f, -1f, UnityEngine.Random.Range(2f, 3f), false);
	}

	public void EmitSpark()
	{
		// Converting to Vector2 drops z, so both emitters and the clang sound share one 2D point.
		Vector2 v = base.transform.position;
		PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(new int?(2), v, ParticleEffectOverrides.StartSpeed1, null, 0f, null);
		PoolManager.GetPoolItem<ParticleEffect>("MetalSparkEmitter").Emit(new int?(3), v, ParticleEffectOverrides.StartSpeed5, null, 0f, null);
		SoundManager.PlayAudioWithDistance("MetalClang", v, null, 24f, 0.18f, UnityEngine.Random.Range(2f, 2.2f), false);
	}

	public void EmitDestroyEffects()
	{
		// Effects are centered one unit above the transform origin, the same offset the hurt state
		// uses.
		Vector2 vector = base.transform.position + Vector3.up;
		PoolManager.GetPoolItem<ParticleEffect>("MetalSparkEmitter").Emit(new int?(6), vector, ParticleEffectOverrides.StartSpeed5, null, 0f, null);
		// Two debris bursts come from the same pool: six with default settings, then three with
		// the StartSpeed1 override.
		PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter").Emit(new int?(6), vector, null, null, 0f, null);
		PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter").Emit(new int?(3), vector, ParticleEffectOverrides.StartSpeed1, null, 0f, null);
		SoundManager.PlayWithDistAndSPR("MetalBreak", vector, 1f);
	}

	public class ThunderZoneAttackState : ZoneEnemy.ZoneAttackState
	{
		/// <summary>
		/// Holds the shock bomb from the latest attack so it can be initialized and configured
		/// right after it is instantiated.
		/// </summary>
		private ShockBomb currentSB;

		public ThunderZoneEnemy parent;

		public ThunderZoneAttackState(string newName, FSM newFSM, ThunderZoneEnemy newEnt) : base(newName, newFSM, newEnt)
		{
			this.parent = newEnt;
			// Cleared so the windup does not freeze the animator, which lets the Charge clip
			// started in OnEnter keep playing.
			this.freezeAnimOnWindup = false;
		}

		public override void OnEnter()
		{
			base.OnEnter();
			this.parent.anim.Play("Charge", -1, 0f);
			this.parent.PlayDrillSFX();
			this.parent.EmitRocks();
		}

		public override void ExecuteAttack()
		{
			base.ExecuteAttack();
			this.parent.anim.Play("Attack", -1, 0f);
			// The bomb is spawned at the enemy's current position and tagged with the enemy's
			// skill category and the "ThunderZoneAttack" ID. useCastingCircle is set after Init.
			this.currentSB = Globals.ChaosInst<ShockBomb>(ShockBomb.Prefab, null, new Vector3?(this.parent.transform.position), null);
			this.currentSB.Init(this.parent.skillCategory, "ThunderZoneAttack", true, 2f, 3f);
			this.currentSB.useCastingCircle = true;
			Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, new Vector3?(this.parent.transform.position), null);
			CameraController.ShakeCamera(0.25f, false);
		}
	}

	public class ThunderZoneHurtState : ZoneEnemy.ZoneHurtState
	{
		public ThunderZoneHurtState(string newName, FSM newFSM, ZoneEnemy newEnt) : base(newName, newFSM, newEnt)
		{
		}

		public override void OnEnter()
		{
			base.OnEnter();
			// The hit effects sit one unit above the origin. The base OnEnter runs before them.
			Vector2 vector = this.parent.transform.position + Vector3.up;
			PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter").Emit(new int?(2), vector, null, null, 0f, null);
			PoolManager.GetPoolItem<ParticleEffect>("MetalSparkEmitter").Emit(new int?(6), vector, ParticleEffectOverrides.StartSpeed5, null, 0f, null);
			SoundManager.PlayWithDistAndSPR("MetalHit", vector, 1f);
			SoundManager.PlayAudioWithDistance("Squeak0", vector, null, 24f, -1f, UnityEngine.Random.Range(0.5f, 0.6f), false);
		}
	}
}
