/*
 * Builds the wind archer's state machine from scratch: shared enemy states, an evasive dash, and
 * three wind skills registered under their own names. The charged arrow plays a buildup sound when
 * created. On release it briefly ignores walls and leaves a wind trail and air burst along its
 * direction. The wind trap places two vortex traps on either side of a point 2.5 units toward the
 * target. The wind volley raises the bow arm and marks the target spot with a casting circle. It
 * then drops three arrows around that spot and clears the circle on exit.
 */
using System;
using UnityEngine;

public class WindArcher : Archer
{
	public override void InitFSM()
	{
		// A new FSM is built instead of extending the base one, so only the states registered here
		// exist.
		this.fsm = new FSM();
		this.fsm.defaultStateName = "Idle";
		this.fsm.AddState(new Enemy.IdleState("Idle", this.fsm, this));
		this.fsm.AddState(new Enemy.GoBackState("GoBack", this.fsm, this));
		this.fsm.AddState(new Enemy.ChaseState("Chase", this.fsm, this));
		this.fsm.AddState(new Enemy.EnemyDeadState("Dead", this.fsm, this));
		this.fsm.AddState(new Enemy.EnemyHurtState("Hurt", this.fsm, this));
		this.fsm.AddState(new Enemy.EnemyFallState("Fall", this.fsm, this));
		this.fsm.AddState(new Enemy.EnemyFrozenState("Frozen", this.fsm, this));
		// The object initializer sets the dash flags, random offset and casting animation before
		// the state is added.
		this.fsm.AddState(new Enemy.DashState("Dash", this.fsm, this, 1, 10, 0f, 5f, 3f, true)
		{
			dashAway = true,
			dashOverPits = true,
			randomOffSet = 1f,
			castingAnimName = "Dash"
		});
		this.attackSkillID = "WindArcherChargedArrow";
		this.fsm.AddState(new WindArcher.WindArcherChargedArrowState("Attack", this.fsm, this));
		// Arguments follow the constructor's order: requirement 1, priority 5, min 3, max
		// alertRadius, cooldown 10. The volley below uses 2, 6, 0, 8 and 7.
		this.fsm.AddState(new WindArcher.WindArcherWindTrapState("WindArcherWindTrap", this.fsm, this, 1, 5, 3f, this.alertRadius, 10f));
		this.fsm.AddState(new WindArcher.WindArcherWindVolleyState("WindArcherWindVolley", this.fsm, this, 2, 6, 0f, 8f, 7f));
		this.fsm.ChangeState(this.fsm.defaultStateName, false);
	}

	public class WindArcherChargedArrowState : Archer.ArcherAttackSkillState
	{
		private WindArcherChargedArrow curChargedArrow;

		private Vector2 currentPosition;

		public WindArcher parent;

		public WindArcherChargedArrowState(string newName, FSM newFSM, WindArcher newEnt) : base(newName, newFSM, newEnt, 0, 0, 0f, 0f, 0f, false)
		{
			this.parent = newEnt;
		}

		public override Projectile CreateProjectile()
		{
			// The cast relies on SetVars pointing projectilePrefab at WindArcherChargedArrow. Any
			// other projectile type would make it throw InvalidCastException.
			this.curChargedArrow = (WindArcherChargedArrow)base.CreateProjectile();
			SoundManager.PlayAudioWithDistance("WindBuildup", this.parent.transform.position, null, 24f, 0.1f, 1f, false);
			return this.curChargedArrow;
		}

		public override void SetVars()
		{
			this.projectilePrefab = WindArcherChargedArrow.Prefab;
			this.shootAudioID = "ArcherArrow";
		}

		public override void ReleaseProjectile()
		{
			base.ReleaseProjectile();
			// If no arrow was created, only the base release runs and no wind effects play.
			if (this.curChargedArrow == null)
			{
				return;
			}
			// The position is captured before Release, so the sound, trail and burst start where
			// the arrow left the bow.
			this.currentPosition = this.curChargedArrow.transform.position;
			this.curChargedArrow.SetTimedIgnoreWalls(0.03f);
			this.curChargedArrow.Release();
			SoundManager.PlayAudioWithDistance("AirJet", this.currentPosition, null, 24f, -1f, 1.1f, false);
			// The trail runs four move vectors ahead. For example, from (0,0) with moveVector
			// (1,0) it ends at (4,0).
			PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail").Emit(this.currentPosition, this.currentPosition + this.curChargedArrow.moveVector * 4f, -1, false, -1f, true, 0.33f, 0f, null, true, null, null);
			PoolManager.GetPoolItem<DashAirBurst>(null).Burst(this.currentPosition, this.curChargedArrow.moveVector, true);
		}
	}

	public class WindArcherWindTrapState : Enemy.SkillState
	{
		private VortexTrap currentVT;

		private Vector2 spawnPosition;

		private float spawnRange = 2.5f;

		public WindArcherWindTrapState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
		{
		}

		public override void OnEnter()
		{
			base.OnEnter();
			this.parent.anim.Play("GroundSlam", -1, 0f);
			this.parent.movement.EndMovement();
			// The windup uses the standard windup time, unlike the volley, which scales it.
			this.windupStopwatchID = ChaosStopwatch.Begin(base.StdWindupTime, false, 0f, 0, 0);
		}

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			// The center sits spawnRange along the aim. For example, an archer at (0,0) aiming
			// (1,0) gives (2.5,0). The traps are then offset by plus and minus 0.8 times the
			// perpendicular, one on each side of the aim line.
			this.spawnPosition = (Vector2)this.parent.transform.position + this.targetVector * this.spawnRange;
			Vector2 b = Globals.GetPerpendicular(this.targetVector, true) * 0.8f;
			this.CreateVortexTrap(this.spawnPosition + b);
			this.CreateVortexTrap(this.spawnPosition - b);
			CameraController.ShakeCamera(0.2f, false);
			SoundManager.PlayWithDistAndSPR("WindWindup", this.spawnPosition, 1f);
		}

		private void CreateVortexTrap(Vector2 givenPosition)
		{
			// currentVT is overwritten on each call, so it only refers to the last trap created.
			this.currentVT = base.ChaosInst<VortexTrap>(VortexTrap.Prefab, new Vector2?(givenPosition), null, null);
			this.currentVT.SetSkillInfo(this.parent.skillCategory, this.skillID, this.parent);
			// Forty dust particles are emitted half a unit below each trap.
			PoolManager.GetPoolItem<DustEmitter>(null).EmitCircle(40, 0.25f, -1f, -1f, new Vector3?(givenPosition + Vector2.down * 0.5f), null);
		}
	}

	public class WindArcherWindVolleyState : Enemy.SkillState
	{
		private Vector2 targetPosition;

		private AirVolleyArrow currentAV;

		private CastingCircle currentCC;

		public WindArcher parent;

		private int maxArrowCount = 3;

		public WindArcherWindVolleyState(string newName, FSM newFSM, WindArcher newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
		{
			this.parent = newEnt;
			this.castingAnimName = "ArrowShowerWindup";
		}

		public override void OnEnter()
		{
			base.OnEnter();
			this.parent.movement.EndMovement();
			// The bow arm points upward, mirrored in z when facing left, then turned a further 90
			// degrees.
			Vector3 rotationVector = Globals.GetRotationVector(Vector2.up);
			if (!this.parent.isFacingRight)
			{
				rotationVector.z *= -1f;
			}
			rotationVector.z += 90f;
			this.parent.bowArm.localEulerAngles = rotationVector;
			// Windup is shortened to 0.75 of the standard time and exit lengthened to 1.25. The
			// stopwatch uses the shortened value.
			this.windupTime = base.StdWindupTime * 0.75f;
			this.windupStopwatchID = ChaosStopwatch.Begin(this.windupTime, false, 0f, 0, 0);
			this.exitTime = base.StdExitTime * 1.25f;
			// The landing spot is fixed on entry. The volley therefore lands where the target
			// stood then, or on the archer if there was no target.
			this.targetPosition = ((this.parent.closestTargetInfo != null) ? this.parent.closestTargetInfo.transform.position : this.parent.transform.position);
			WindArcher.WindArcherWindVolleyState windArcherWindVolleyState = this;
			string spawnerID = "Draw";
			Vector3 target = this.targetPosition;
			GameObject objectToFollow = this.parent.gameObject;
			float arcDuration = this.windupTime;
			// The casting circle is placed at the captured spot, follows the archer, and uses the
			// enemy color. The handle is kept so OnExit can reset it.
			windArcherWindVolleyState.currentCC = CastingCirclePool.Spawn(spawnerID, target, true, objectToFollow, false, true, this.windupTime + 0.45f, 1.75f, 0f, new Color?(CastingCircle.enemyColor), arcDuration);
		}

		public override void WindupUpdate()
		{
			this.parent.anim.Play(this.castingAnimName, -1, 0f);
		}

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			// With no target at release, no arrows are fired, even though a fallback spot was
			// stored on entry.
			if (this.parent.closestTargetInfo == null)
			{
				return;
			}
			this.parent.anim.Play("ArrowShowerRelease", -1, 0f);
			for (int i = 0; i < this.maxArrowCount; i++)
			{
				// Each of the maxArrowCount (3) arrows lands 1.25 times the GetRotatedCircleVector
				// result for its index away from the captured spot.
				this.CreateAirVolley(this.targetPosition + Globals.GetRotatedCircleVector(this.maxArrowCount, i, this.targetVector) * 1.25f);
			}
		}

		public override void OnExit()
		{
			base.OnExit();
			// The field is nulled after reset, so a later exit does not reset the same circle
			// again.
			if (this.currentCC != null)
			{
				this.currentCC.Reset(false);
				this.currentCC = null;
			}
		}

		private void CreateAirVolley(Vector2 givenPosition)
		{
			// Every arrow launches from the bow's arrowSpawn point, whatever its landing spot.
			this.currentAV = base.ChaosInst<AirVolleyArrow>(AirVolleyArrow.Prefab, new Vector2?(this.parent.arrowSpawn.position), null, null);
			this.currentAV.attack.SetAttackInfo(this.parent.skillCategory, this.skillID, 1, false);
			this.currentAV.targetPosition = givenPosition;
			// No landing spread, no delay and no arrow-level casting circle, since the state
			// already shows one. A random animation speed from 0.66 to 1.1 staggers the arrows.
			this.currentAV.targetOffsetRange = 0f;
			this.currentAV.landDelay = 0f;
			this.currentAV.useCastingCircle = false;
			this.currentAV.anim.speed = UnityEngine.Random.Range(0.66f, 1.1f);
		}
	}
}
