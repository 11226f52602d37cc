/*
 * Drives a lancer enemy whose state machine pairs the shared enemy states with three wind skills:
 * a dashing lance thrust, a rapid arrow flurry and a leaping slam. InitFSM registers every state
 * by name and then enters the default state. The lance state spawns a WindLance on entry and keeps
 * it at the attack transform until FixedUpdate reports the dash finished, then launches it. The
 * flurry fires timed arrows from a repeating stopwatch. The slam jumps in place, dives onto the
 * captured target position and spawns a tornado on landing.
 */
using UnityEngine;
using Chaos;

public class WindLancer : Lancer
{
    public WindLancer() : base()
    {
    }

    public override void InitFSM()
	{
		fsm = new FSM();
		// ChangeState at the end uses this name, so it runs only after every state, including
		// "Idle", has been added.
		fsm.defaultStateName = "Idle";
		attackSkillID = "WindLancerAttack";

		fsm.AddState(new Enemy.IdleState("Idle", fsm, this));
		fsm.AddState(new Enemy.GoBackState("GoBack", fsm, this));
		fsm.AddState(new Enemy.ChaseState("Chase", fsm, this));
		fsm.AddState(new Lancer.LancerAttackStateRotational("Attack", fsm, this) { multiAnimAttack = true });

		fsm.AddState(new Enemy.EnemyDeadState("Dead", fsm, this));
		fsm.AddState(new Enemy.EnemyHurtState("Hurt", fsm, this));
		fsm.AddState(new Enemy.EnemyFallState("Fall", fsm, this));
		fsm.AddState(new Enemy.EnemyFrozenState("Frozen", fsm, this));
		fsm.AddState(new Enemy.DashState("Dash", fsm, this, 0, 10, 0, 16, 0.35f, true) { allowReset = true, dashOverPits = true, onlyDashOverPits = true, castingAnimName = "Dash" });
		// The lance's max argument scales with attackRadius, so a radius of 4 gives a max of 6.
		fsm.AddState(new WindLancerWindLanceState("WindLancerWindLance", fsm, this, 0, 5, 0, attackRadius * 1.5f, 7f));
		fsm.AddState(new WindLancerWindFlurryState("WindLancerWindFlurry", fsm, this, 1, 7, 0, 8f, 8f));
		fsm.AddState(new WindLancerWindSlamState("WindLancerWindSlam", fsm, this, 2, 6, 0, 6f, 8f));

		fsm.ChangeState(fsm.defaultStateName);
	}

	/// <summary>
	/// Tracks three phases with flags: dashStarted is set by the first ExecuteSkill, dashCompleted
	/// when DashToTarget returns true, and lanceReleased when the lance is launched.
	/// </summary>
	public class WindLancerWindLanceState : SkillState
	{
		public WindLancerWindLanceState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD)
			: base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD)
		{
			// Field initializers run before this body, so the mods start from dashSpeed 40 and
			// dashDuration 0.15. OnEnter adds them to the movement stats and OnExit removes them,
			// so the override holds only while this state is active.
			dashSpeedMod = new NumVarStatMod("dashOverride", dashSpeed, 10, VarStatModType.OverrideWithMods);
			dashDurationMod = new NumVarStatMod("dashOverride", dashDuration, 10, VarStatModType.OverrideWithMods);
		}

		#region Variables
		private WindLance currentWL;
		private NumVarStatMod dashSpeedMod;
		private NumVarStatMod dashDurationMod;
		private float dashSpeed = 40;
		private float dashDuration = 0.15f;
		private bool dashStarted;
		private bool dashCompleted;
		private bool lanceReleased;
		private ParticleEffect drillEffect;
		#endregion

		public override void OnEnter()
		{
			base.OnEnter();

			parent.movement.EndMovement();
			parent.movement.dashVector = targetVector;
			parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
			parent.movement.dashDurationStat.AddMod(dashDurationMod);
			// The timer uses the same duration as the override mod so the dash length and the stat
			// agree.
			parent.movement.dashTimer = dashDuration;

            // Extend windup time for dash preparation
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.25f);

            // The lance, drill effect and air burst all use the attack transform as their origin,
            // so it is aimed before any of them is created.
            parent.attack.transform.localEulerAngles =
				parent.isFacingRight ? Globals.GetRotationVector(targetVector) : -Globals.GetRotationVector(targetVector);

			CreateWindLance();
			// Floor contact stays off until the dash completes; OnExit also restores it, in case
			// the state ends first.
			parent.ToggleFloorContact(false);

			// The state object is reused on every entry, so the phase flags must be cleared here.
			dashStarted = false;
			dashCompleted = false;
			lanceReleased = false;

			drillEffect = PoolManager.GetPoolItem<ParticleEffect>("WindDrillEffect");
			drillEffect.Play(null, parent.attack.transform.position, null, null, parent.attack.transform, Globals.GetRotationVector(targetVector));
			// The offset keeps the effect ahead of the attack point along the aim; a targetVector
			// of (1,0) gives (1.5,0).
			drillEffect.followOffset = targetVector * 1.5f;

			SoundManager.PlayAudioWithDistance
				("WindWindup", parent.transform.position);
        }

		public override void WindupUpdate()
		{
			parent.anim.PlayDirectional("AttackWindup");
		}

		public override void FixedUpdate()
		{
			// The dash is driven only between the first ExecuteSkill and the step where
			// DashToTarget returns true.
			if (dashStarted && !dashCompleted)
			{
				if (parent.movement.DashToTarget())
				{
					dashCompleted = true;
					parent.ToggleFloorContact(true);
					parent.movement.moveVector = targetVector;
					// After the dash, a short follow-through move at speed 10 runs, and the held
					// lance is sent off with the dash's own speed and duration.
					parent.movement.MoveToMoveVector(speedOverride: 10);

					lanceReleased = true;
					if (currentWL != null)
					{
						currentWL.moveVector = targetVector;
						currentWL.moveSpeed = dashSpeed;
						currentWL.flyTime = dashDuration;
						currentWL.RefreshFlightTime();
					}
				}
			}

			// Until release, the lance is moved to the attack transform every physics step, so it
			// travels with the enemy through windup and dash.
			if (!lanceReleased && currentWL != null)
			{
				currentWL.transform.position = parent.attack.transform.position;
			}
		}

		public override void ExecuteSkill()
		{
			// The first call starts the dash. base.ExecuteSkill is reached only on a later call
			// made after FixedUpdate has set dashCompleted.
			if (!dashStarted)
			{
				dashStarted = true;
				PoolManager.GetPoolItem<DashAirBurst>().Burst(parent.attack.transform.position, targetVector, true);
				PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail").Emit
					(parent.hurtBoxTransform.position, parent.hurtBoxTransform.position + targetVector.ToVector3() * 5);
				parent.anim.PlayDirectional("Attack" + parent.facingDirection, -1, 1f);

				if (currentWL != null)
					currentWL.Activate();

				SoundManager.PlayAudioWithDistance
					("WindBlastDeep", parent.transform.position);
			}

			if (dashCompleted)
			{
				base.ExecuteSkill();
				DeactivatePowerUpEffect();
				if (drillEffect != null)
				{
					drillEffect.Stop();
					drillEffect.effectEmitter.Clear();
					drillEffect = null;
				}
			}
		}

		/// <summary>
		/// Reverses everything OnEnter changed, whatever the exit path. A lance that was never
		/// released, for example when the state is left during windup, is cancelled instead of
		/// being left behind.
		/// </summary>
		public override void OnExit()
		{
			base.OnExit();
			parent.ToggleFloorContact(true);
			parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod);
			parent.movement.dashDurationStat.RemoveMod(dashDurationMod);
			if (!lanceReleased && currentWL != null)
			{
				currentWL.CancelLance();
			}

			if (drillEffect != null)
			{
				drillEffect.Stop();
				drillEffect.effectEmitter.Clear();
				drillEffect = null;
			}
		}

		private void CreateWindLance() //creates a wind lance
		{
			currentWL = ChaosInst<WindLance>(WindLance.Prefab, parent.attack.transform.position, Globals.GetRotationQuaternion(targetVector));
			// A flyTime of 3 covers the hold; at release it is replaced by dashDuration and the
			// flight time is refreshed.
			currentWL.flyTime = 3;
			currentWL.parentObject = parent.gameObject;
			currentWL.parentEntity = parent;
			currentWL.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
			currentWL.attackBox.knockbackOverwriteVector = targetVector;
			currentWL.dragVector = targetVector;
		}
	}

	public class WindLancerWindFlurryState : SkillState
	{
		/// <summary>
		/// Together these give seven shots spaced 0.08 s apart, about 0.56 s in total.
		/// </summary>
		private int attackCount = 7;
		private float attackInterval = 0.08f;

		public WindLancerWindFlurryState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD)
			: base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD)
		{
		}

		#region Variables
		private int attackStopwatchID;
		private bool attackStarted;
		private Vector2 perpendVec;
		private Vector2 leftVec;
		private Vector2 rightVec;
		private Projectile currentWF;
		private ParticleEffect flurryEffect;
		#endregion

		public override void OnEnter()
		{
			base.OnEnter();
			parent.attack.transform.localEulerAngles =
				parent.isFacingRight ? Globals.GetRotationVector(targetVector) : -Globals.GetRotationVector(targetVector);
			windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.125f);

			// leftVec and rightVec bracket the aim by an eighth of a perpendicular. For a
			// targetVector of (1,0) they are (1,±0.125), so each normalized shot falls within
			// about 7 degrees of the aim.
			perpendVec = Globals.GetPerpendicular(targetVector) * 0.125f;
			leftVec = targetVector + perpendVec;
			rightVec = targetVector - perpendVec;
			attackStarted = false;

			flurryEffect = PoolManager.GetPoolItem<ParticleEffect>("WindCuttingBallEffect");
			flurryEffect.Play(null, parent.attack.transform.position, null, null, parent.attack.transform, Globals.GetRotationVector(targetVector));
			flurryEffect.followOffset = targetVector * 1.25f;

			SoundManager.PlayAudioWithDistance
				("WindWindup", parent.transform.position);
		}

		public override void WindupUpdate()
		{
			base.WindupUpdate(); //update windup
			parent.anim.PlayDirectional("AttackWindup");
		}

		public override void ExecuteSkill()
		{
			if (!attackStarted)
			{
				attackStarted = true;
				// The interval stopwatch reports Ready once per shot and Done after the set count.
				// That makes this method fire one arrow per Ready call and finish the skill on
				// Done.
				attackStopwatchID = ChaosStopwatch.Begin(0, true, attackInterval, attackCount);
				parent.anim.PlayDirectional("Attack" + parent.facingDirection, -1, 1f);
				DeactivatePowerUpEffect();

				if (flurryEffect != null)
				{
					flurryEffect.followOffset = targetVector * 1.75f;
				}
			}

			switch (ChaosStopwatch.CheckInterval(attackStopwatchID))
			{
				case StopwatchState.Running:
					break;
				case StopwatchState.Ready:
					CreateWindFlurry((Vector2.Lerp(leftVec, rightVec, Random.value)).normalized);
					break;
				case StopwatchState.Done:
					if (flurryEffect != null)
					{
						flurryEffect.Stop();
						flurryEffect = null;
					}
					// Ends the skill only after the last interval, so the flurry is never cut
					// short by the base skill flow.
					base.ExecuteSkill();
					break;
			}
		}

		public override void OnExit()
		{
			base.OnExit();
			if (flurryEffect != null)
			{
				flurryEffect.Stop();
				flurryEffect.effectEmitter.Clear();
				flurryEffect = null;
			}
		}

		private void CreateWindFlurry(Vector2 givenVector)
		{
			// Spawns 0.8 along the shot direction plus a random offset within a 0.5 radius, so
			// arrows scatter around the muzzle.
			currentWF = ChaosInst<Arrow>(Arrow.Prefab, (parent.attack.transform.position.ToVector2() + givenVector * 0.8f + Random.insideUnitCircle * 0.5f), Globals.GetRotationQuaternion(givenVector));
			currentWF.parentObject = parent.gameObject;
			currentWF.parentEntity = parent;
			currentWF.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
			currentWF.moveVector = givenVector;
			SoundManager.PlayWithDistAndSPR("WindSnap", currentWF.transform.position);
			SoundManager.PlayWithDistAndSPR("WindCircle", currentWF.transform.position);
		}
	}

	public class WindLancerWindSlamState : LancerLeapAttackState
	{
		public WindLancerWindSlamState(string newName, FSM newFSM, Lancer newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD)
			: base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD)
		{
			useCastingCircle = false;
		}

		#region Variables
		private Vector2 currentPosition;
		private Vector2 targetLocation;
		private bool slamStarted;
		private CastingCircle currentCC;
		#endregion

		public override void OnEnter()
		{
			windupTime = StdWindupTime;
			// The throw settings and windupTime are set before base.OnEnter. The windup stopwatch
			// is then started again at a quarter of windupTime, and only that new ID is kept.
			SetThrowVars(windupTime * 1.25f, 4f);

			base.OnEnter();
			windupStopwatchID = ChaosStopwatch.Begin(windupTime * 0.25f);

			jumpLocation = parent.transform.position;
			// The landing point is fixed at entry. Without a target it falls back to the enemy's
			// own position, so the slam lands in place.
			targetLocation = parent.closestTargetInfo != null ? parent.closestTargetInfo.position : parent.transform.position;
			slamStarted = false;

			currentCC = CastingCirclePool.Spawn("Spin", targetLocation, false, null, false, false, 0, 2.5f, 2.5f, CastingCircle.enemyColorDim);

			parent.anim.Play("JumpWindup");

			SoundManager.PlayAudioWithDistance
				("WindWindup", jumpLocation, maxDistFromListener: 24, overrideVol: 0.75f);
		}

		public override void Update()
		{
			// Phase one: once the short windup ends, the enemy is thrown to its own jumpLocation,
			// a vertical leap of height 4 with a flight time of 1.25 windups.
			if (!hasJumped)
			{
				if (ChaosStopwatch.Check(windupStopwatchID))
				{
					hasJumped = true;
					parent.anim.Play("JumpAlt");
					parent.spriteRenderer.sortingLayerName = "UI";
					parent.throwScript.ThrowToTargetVector(jumpLocation);
					currentPosition = parent.transform.position;
					PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50, 0.25f, -1, -1, currentPosition);
					SoundManager.PlayAudioWithDistance
						("StandardJump", currentPosition, maxDistFromListener: 24, overrideVol: SoundManager.StandardPitchRange);
					ToggleObjects(false);

					Animator newPillar = ChaosInst<Animator>(TornadoKick.WindPillarPrefab, parent.transform.position);
					newPillar.speed = 0.7f;
					newPillar.Play("Swirl", -1, 0.33f);
				}
			}
			else
			{
				// Phase two: when the leap starts falling, the enemy is thrown again with a 0.1 s
				// flight and height 2 toward targetLocation, giving a fast dive.
				if (!slamStarted && parent.throwScript.isFalling)
				{
					slamStarted = true;
					parent.anim.Play("Dash");
					SetThrowVars(0.1f, 2f);
					parent.throwScript.ThrowToTargetVector(targetLocation);
				}

				// Exit waits for both the landing and the landing stopwatch to finish.
				if (hasLanded && !landingStopwatch.IsRunning)
				{
					ExitTransition();
				}
			}
		}

		/// <summary>
		/// Clears the landing marker if the state ends before landing. OnLanding nulls it, so it is
		/// never reset twice.
		/// </summary>
		public override void OnExit()
		{
			base.OnExit();

			if (currentCC != null)
			{
				currentCC.Reset();
				currentCC = null;
			}
		}

		public override void OnLanding()
		{
			base.OnLanding();
			parent.anim.Play("CrouchLand");

			Tornado newTR = ChaosInst<Tornado>(Tornado.Prefab, parent.attack.transform.position);
			newTR.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
			newTR.maxHitCount = 1;

			if (currentCC != null)
			{
				currentCC.Reset();
				currentCC = null;
			}
		}

		private void SetThrowVars(float givenTime, float givenHeight)
		{
			parent.throwScript.baseFlightTime = givenTime;
			parent.throwScript.throwHeight = givenHeight;
		}

	}
}
