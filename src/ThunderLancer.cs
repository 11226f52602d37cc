/*
 * Sets up the thunder lancer's state machine and defines its three special skill states as nested
 * classes. InitFSM registers every state and then enters Idle. Each skill state spawns its effect
 * objects in OnEnter, drives them through the update hooks and ExecuteSkill, and releases what it
 * holds in OnExit. The piercing shock state shares movement stats with the lancer's dash: it
 * pushes override mods onto the dash speed and duration stats while active and removes them on
 * exit.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;
using Rewired;
using Chaos;

public class ThunderLancer : Lancer
{
	public ThunderLancer()
	{
	}

	public override void InitFSM()
	{
		fsm = new FSM();
		fsm.defaultStateName = "Idle";

		// The basic attack state reads this skill ID, so it has to be set before the states are
		// added.
		attackSkillID = "ThunderLancerAttack";

		fsm.AddState(new IdleState("Idle", fsm, this));
		fsm.AddState(new GoBackState("GoBack", fsm, this));
		fsm.AddState(new ChaseState("Chase", fsm, this));
		// multiAnimAttack is set through the initializer, after the constructor has run.
		fsm.AddState(new LancerAttackStateRotational("Attack", fsm, this) { multiAnimAttack = true });
		fsm.AddState(new EnemyDeadState("Dead", fsm, this));
		fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
		fsm.AddState(new EnemyFallState("Fall", fsm, this));
		fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));

		// The dash is limited to crossing pits by onlyDashOverPits, so the lancer won't use it as
		// a general gap closer.
		fsm.AddState(
			new DashState(
				"Dash", 
				fsm, 
				this, 
				0, 
				10, 
				0f, 
				16f, 
				0.35f, 
				true
			) 
			{ 
				allowReset = true, 
				dashOverPits = true, 
				onlyDashOverPits = true,
				castingAnimName = "Dash"
			}
		);

		// The five numbers follow the constructor's parameters: requirement, priority, min range,
		// max range and cooldown. The ground shock's max range follows alertRadius, while the
		// other two stop at 7.
		fsm.AddState(new ThunderLancerThunderJavelinState("ThunderLancerThunderJavelin", fsm, this, 0, 9, 0f, 7f, 7.75f));
		fsm.AddState(new ThunderLancerPiercingShockState("ThunderLancerPiercingShock", fsm, this, 1, 5, 0f, 7f, 8f));
		fsm.AddState(new ThunderLancerGroundShockState("ThunderLancerGroundShock", fsm, this, 2, 5, 0f, alertRadius, 7.5f));

		// Entering the default state last means every state named by a transition already exists.
		fsm.ChangeState(fsm.defaultStateName, false);
	}

	public class ThunderLancerPiercingShockState : SkillState
	{
		/// <summary>
		/// These two values seed the override mods and also set dashTimer directly in OnEnter.
		/// </summary>
		private float dashSpeed = 40f;
		private float dashDuration = 0.15f;
		private NumVarStatMod dashSpeedMod;
		private NumVarStatMod dashDurationMod;

		private bool dashStarted;
		private bool dashCompleted;

		private bool targetHit;
		private Vector3 psHoldOffset;
		private PiercingShock currentPS;
		private LightningStream currentLStream;
		private LightningStrike currentLStrike;
		/// <summary>
		/// Runs after a confirmed hit to hold the skill open while the lightning stream plays. Its
		/// delay also sets the strike visual's lifetime.
		/// </summary>
		private ChaosQuickStopwatch onHitStopwatch = new ChaosQuickStopwatch(0.6f);

		public ThunderLancerPiercingShockState(
			string newName,
			FSM newFSM,
			Enemy newEnt,
			int newReq,
			int newPriority,
			float newMin,
			float newMax,
			float newCD
			) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
		{
			// Both mods are created once and reused on each cast, so RemoveMod in OnExit can find
			// the same instances that OnEnter added.
			dashSpeedMod = new NumVarStatMod("dashOverride", dashSpeed, 10, VarStatModType.OverrideWithMods, false);
			dashDurationMod = new NumVarStatMod("dashOverride", dashDuration, 10, VarStatModType.OverrideWithMods, false);
        }

		// while active, use a pending dash vector that will be read by the lancer's dash state(s) when it's active.
		public override void OnEnter()
		{
			base.OnEnter();
			// Ending current movement first keeps leftover chase motion from mixing into the dash
			// set up below.
			parent.movement.EndMovement();
			parent.movement.dashVector = targetVector;
			parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
			parent.movement.dashDurationStat.AddMod(dashDurationMod);
			parent.movement.dashTimer = dashDuration;

			windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime, false);
			exitTime = StdExitTime;
			// The facing check negates the rotation when facing left, so the attack transform
			// points along targetVector either way.
			parent.attack.transform.localEulerAngles = parent.isFacingRight ? Globals.GetRotationVector(targetVector) : -Globals.GetRotationVector(targetVector);

			// Floor contact stays off until the dash completes in FixedUpdate or the state exits.
			parent.ToggleFloorContact(false);
			dashStarted = false;
			dashCompleted = false;
			targetHit = false;

			parent.anim.PlayDirectional("AttackWindup");

			// The needle sits 1.5 units ahead along targetVector, and both WindupUpdate and
			// FixedUpdate keep it pinned there.
			psHoldOffset = (targetVector * 1.5f);
			CreatePiercingShock();
        }

		public override void WindupUpdate()
		{
			parent.anim.PlayDirectional("AttackWindup");
			if (currentPS != null) { currentPS.transform.position = parent.attack.transform.position + psHoldOffset; }
		}

        public override void FixedUpdate()
        {
			// Only the stretch between the dash start in ExecuteSkill and completion runs here.
			if (dashStarted && !dashCompleted)
            {
				// DashToTarget returns true on the step the dash finishes. After that the lancer
				// gets a short slide along targetVector at speed 10.
				if (parent.movement.DashToTarget()) 
				{ 
					dashCompleted = true;
					parent.ToggleFloorContact(true);
					parent.movement.moveVector = targetVector;
					parent.movement.MoveToMoveVector(10f);
				}
				if (currentPS != null) 
				{ 
					currentPS.transform.position = parent.attack.transform.position + psHoldOffset;
					// Knockback grows with current speed. For example, a velocity magnitude of 40
					// gives a multiplier of 60, and a near-stopped lancer pushes almost nothing.
					currentPS.attack.atkInfo.knockbackMultiplier = parent.rigidbody2D.velocity.magnitude * 1.5f;
				}
			}
        }

        // on hit, a stream of lightning is sent out along the dash direction before the skill ends.
        public override void ExecuteSkill()
		{
			// The first call after windup starts the dash. Later calls only wait for
			// dashCompleted.
			if (!dashStarted)
            {
				dashStarted = true;
				parent.anim.PlayDirectional("Attack" + parent.facingDirection, -1, 1f);
				currentPS.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
				currentPS.attack.knockbackOverwriteVector = targetVector;
				// Disabling and re-enabling the collider resets its enabled state right after the
				// new attack info is applied.
				currentPS.attack.collider.enabled = false;
				currentPS.attack.collider.enabled = true;
            }
			if (dashCompleted)
			{
				// While the on-hit stopwatch runs, the skill is held open. Once it stops,
				// targetHit is already false, so control falls through to base.ExecuteSkill.
				if (onHitStopwatch.IsRunning) { return; }
				CleanupPiercingShock();
				DeactivatePowerUpEffect(false);
				if (targetHit)
				{
					targetHit = false;
					onHitStopwatch.IsRunning = true;
					// A hit shortens the exit time to 75%, for example 0.4 becomes 0.3. This also
					// applies to StdExitTime set in OnEnter.
					exitTime *= 0.75f;
					CreateLightStream(parent.attack.transform.position);
					return;
				}
				base.ExecuteSkill();
			}
		}

		public override void OnExit()
		{
			base.OnExit();
			// Restoring contact and removing the mods here covers exits that interrupt the dash
			// before FixedUpdate ends it.
			parent.ToggleFloorContact(true);
			parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod);
			parent.movement.dashDurationStat.RemoveMod(dashDurationMod);
			CleanupPiercingShock();
        }

		private void CreatePiercingShock() 
		{
			currentPS = this.ChaosInst<PiercingShock>(PiercingShock.Prefab, (Vector2)(parent.attack.transform.position + psHoldOffset), Globals.GetRotationQuaternion(targetVector), null);
			currentPS.anim.Play("IdleNeedle");
			// Removing the handler before adding it keeps it attached only once, even if the
			// instance already carries it.
			currentPS.attack.entityCollisionEventHandlers -= OnTargetHit;
			currentPS.attack.entityCollisionEventHandlers += OnTargetHit;
		}

		private void CleanupPiercingShock() 
		{
			if (currentPS != null) 
			{
				currentPS.attack.entityCollisionEventHandlers -= OnTargetHit;
				currentPS.Reset();
				currentPS = null;
			}
		}

		private void OnTargetHit(Entity givenEnt) 
		{
			targetHit = true;
			// The handler detaches itself, so only the first entity hit sets targetHit.
			if (currentPS != null) { currentPS.attack.entityCollisionEventHandlers -= OnTargetHit; }
		}

		private void CreateLightStream(Vector2 givenPosition)
		{
			currentLStream = this.ChaosInst<LightningStream>(LightningStream.Prefab, givenPosition, Globals.GetRotationQuaternion(targetVector), null);
			// The stream reaches up to 8 units along targetVector and stops short at the first
			// upper wall on the linecast.
			currentLStream.targetLocation = Globals.GetLinecastVector(givenPosition, givenPosition + (targetVector * 8f), ChaosCollisions.layerUpperWall);
			currentLStream.hitCount = 5;
			currentLStream.hitInterval = 0.1f;
			currentLStream.attack.SetAttackInfo(parent.skillCategory, skillID, 2);
			currentLStream.attack.knockbackOverwriteVector = targetVector;

			currentLStrike = this.ChaosInst<LightningStrike>(LightningStrike.Prefab, givenPosition, Globals.GetRotationQuaternion(targetVector), null);
			currentLStrike.anim.Play("Loop");
			currentLStrike.spriteRenderer.sortingLayerName = "TargetLineAir";
			// The strike visual is destroyed after the stopwatch delay, so it lasts exactly as
			// long as the skill is held open.
			GameObject.Destroy(currentLStrike.gameObject, onHitStopwatch.Delay);
        }
    }

	// causes the lancer to leap into the air and throw a thunder javelin at the target.
    public class ThunderLancerThunderJavelinState : LancerLeapAttackState
    {
		private ThunderJavelin currentTJ;
		private Vector2 currentPosition;
		private Vector2 targetLocation;

		public ThunderLancerThunderJavelinState(
			string newName,
			FSM newFSM,
			Lancer newEnt,
			int newReq,
			int newPriority,
			float newMin,
			float newMax,
			float newCD
		) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
        {
			useCastingCircle = false;
			emitFloorCrater = false;
        }

        public override void OnEnter()
		{
			base.OnEnter();
			// The windup is a quarter shorter than standard, and both the stopwatch and the
			// casting circle's timing use this value.
			windupTime = StdWindupTime * 0.75f;
			windupStopwatchID = ChaosStopwatch.Begin(windupTime);

			currentPosition = parent.transform.position.ToVector2();
			targetLocation = parent.closestTargetInfo.position.ToVector2();
			// The leap uses height 4 over 0.5 seconds. The throw uses height 5, set in
			// CreateLanceStrike.
			SetJumpVars(4f, 0.5f);
			// The squared distance is compared against 2.5². A target 3 units away gives 9 > 6.25,
			// so the jump location is pushed 2.5 units away from the target. A target 2 units away
			// gives 4, so the lancer jumps in place.
			if (Vector2.SqrMagnitude(currentPosition - targetLocation) > 6.25f)
            {
				jumpLocation += -targetVector * 2.5f;
            }
			else { jumpLocation = currentPosition; }
			// If a pit lies within 0.25 of the chosen spot, the lancer falls back to leaping where
			// it stands.
			if (!Globals.IsCircleClear(jumpLocation, 0.25f, ChaosCollisions.layerPit))
            {
				jumpLocation = currentPosition;
            }

			// spawn castingcircle at target position to show the strike areas
			castingCircle = CastingCirclePool.Spawn("Draw", targetLocation + targetVector * 0.5f, false, null, true, true, windupTime + 0.5f, 2.5f, 0f, CastingCircle.enemyColor, windupTime + 0.5f);
		}

        public override void Update()
        {
			base.Update();
			// JumpAlt plays only in the airborne window between the jump and the javelin throw.
			if (hasJumped && !attackCreated) { parent.anim.Play("JumpAlt"); }
        }

        public override void OnLanding()
        {
			parent.anim.Play("CrouchLand");
            base.OnLanding();
        }

        public override void CreateLanceStrike()
		{
			currentPosition = parent.transform.position.ToVector2();
			// The javelin spawns one unit ahead of the lancer. It aims at the same point the
			// casting circle marks, targetLocation plus half of targetVector.
			currentTJ = this.ChaosInst<ThunderJavelin>(ThunderJavelin.Prefab, currentPosition + targetVector);
			currentTJ.InitJavelin(parent.skillCategory, skillID, 1, false, parent.throwScript.throwHeight, 0f, targetLocation + targetVector * 0.5f);
			parent.anim.Play("JumpAttack");
			SetJumpVars(5f, 0.5f);
			// After the throw, the lancer is thrown to a point one unit back from its position,
			// away from the target.
			parent.throwScript.ThrowToTargetVector(currentPosition - targetVector);
        }

		private void SetJumpVars(float givenHeight, float givenTime)
        {
			parent.throwScript.throwHeight = givenHeight;
			parent.throwScript.baseFlightTime = givenTime;
		}
	}

	// the thunder lancer's big move, he crouches and sends several chained lightning strikes from his lance towards the target's position.
	public class ThunderLancerGroundShockState : SkillState
	{
		private int atkStopwatchID;
		private Vector2 strikeVector;
		private Vector2 offsetVector;
		private float strikeDist;
		/// <summary>
		/// This is a reused buffer for the four path points. Three consecutive pairs form the
		/// lightning segments.
		/// </summary>
		private Vector2[] strikeArr = new Vector2[4];
		/// <summary>
		/// Only x is rewritten per cast to mirror the lance tip with facing, and y stays at -0.25.
		/// </summary>
		private Vector3 lanceOffset = new Vector3(0.7f, -0.25f, 0f);
		private Vector2 currentPosition;
		private Vector2 targetPosition;

		public ThunderLancerGroundShockState(
			string newName,
			FSM newFSM,
			Enemy newEnt,
			int newReq,
			int newPriority,
			float newMin,
			float newMax,
			float newCD
		) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true) { }

		// spawn lightning field on the target's position, play crouch animation
		public override void OnEnter()
		{
			base.OnEnter();
			parent.anim.Play("CrouchLand");
			parent.movement.EndMovement();

			windupTime = StdWindupTime * 1.25f;
			windupStopwatchID = ChaosStopwatch.Begin(windupTime);
			// This interval stopwatch starts after the windup. It fires Ready once per 0.175
			// interval, three times, then reports Done.
			atkStopwatchID = ChaosStopwatch.Begin(windupTime, true, 0.175f, 3);
			lanceOffset.x = parent.isFacingRight ? 0.7f : -0.7f;
			currentPosition = parent.transform.position.ToVector2();
			// The target position is captured once, so every strike aims where the target stood at
			// entry, not where it moves.
			targetPosition = parent.closestTargetInfo.position.ToVector2();
			ParticleEffect lStrikeEffect = PoolManager.GetPoolItem<ParticleEffect>("LightningField");
			lStrikeEffect.Emit(5, targetPosition, new ParticleSystemOverride() { radius = 2f });
			// create targeted line indicator that curves from the position of the boss to the position of the target
			this.ChaosInst<LightningWarning>(LightningWarning.Prefab, currentPosition).Init(currentPosition, targetPosition, windupTime);
			SoundManager.PlayAudioWithDistance("BallLightningLoop", currentPosition, null, 24f, 0.5f, 1f, false);
		}

		public override void ExecuteSkill()
		{
			switch (ChaosStopwatch.CheckInterval(atkStopwatchID))
            {
				case StopwatchState.Ready:
					// Each strike starts at the current lance tip and ends at a random point
					// within one unit of the captured target position.
					CreateGroundShock(parent.transform.position.ToVector2() + (Vector2)lanceOffset, targetPosition + Random.insideUnitCircle);
					break;
				case StopwatchState.Done:
					DeactivatePowerUpEffect(false);
					base.ExecuteSkill();
					break;
            }
        }

		// Creates three connected lightning streams from the start to the end, bent by a random sideways offset.
		// Emits a lightning strike at both ends and a lightning burst at the end.
		private void CreateGroundShock(Vector2 givenStart, Vector2 givenEnd)
		{
			// get strikes and connect them.
			strikeDist = Vector2.Distance(givenStart, givenEnd) * 0.4f;
			strikeVector = (givenEnd - givenStart).normalized;
			// For a start of (0,0) and an end of (10,0), strikeDist is 4 and offsetVector is about
			// (0.98, ±0.196). The inner points land near (3.92, ±0.78) and (6.08, ∓0.78), so the
			// path zigzags across the straight line.
			offsetVector = (strikeVector + Globals.GetPerpendicular(strikeVector, Globals.RandBool) * 0.2f).normalized;

			strikeArr[0] = givenStart;
			strikeArr[1] = givenStart + (offsetVector * strikeDist);
			strikeArr[2] = givenEnd - (offsetVector * strikeDist);
			strikeArr[3] = givenEnd;

			// LightningStream.Create links points 0–1, 1–2 and 2–3.
			for (int i = 0; i < 3; i++) { LightningStream.Create(strikeArr[i], strikeArr[i + 1], parent.skillCategory, skillID, 1, null, 1); }
			this.ChaosInst<LightningStrike>(LightningStrike.Prefab, givenStart);
			this.ChaosInst<LightningStrike>(LightningStrike.Prefab, givenEnd);
			LightningBurst.CreateBurst(givenEnd, parent.skillCategory, skillID, 2, 1.5f, false);
		}
	}
}
