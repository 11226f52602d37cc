/*
 * Gives a wind-themed rogue enemy its behaviour: InitFSM registers the shared movement, hurt and
 * death states plus a pit-crossing dash and three wind skills, then starts in Idle. Each skill
 * state runs a windup stopwatch, then calls ExecuteSkill or ExitTransition every frame until its
 * own stopwatch reports done. Only then does it hand back to the base class to finish. The skill
 * states share the parent's targetVector, hurtbox position and skill category to aim, place and
 * tag the attack objects they spawn.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class WindRogue : Rogue
{
    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new SurroundState("Surround", fsm, this));
        attackSkillID = "WindRogueAttack";
        fsm.AddState(new AttackStateRotational("Attack", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        
        // The five numbers follow the same order as the skill states' constructors (requirement,
        // priority, min, max, cooldown). This dash is flagged to cross pits only.
        fsm.AddState(new DashState("Dash", fsm, this, 0, 10, 0f, 16f, 0.35f, true)
        {
            allowReset = true,
            dashOverPits = true,
            onlyDashOverPits = true,
            castingAnimName = "Dash"
        });

        // Line-of-sight checks for this enemy are blocked by every wall and obstacle layer.
        lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;

        // The three skills have requirements 0, 1 and 2. The shuriken fires from 3 to 8 units, the
        // barrage up to 5 units, and the blast dash up to 2.25 units.
        fsm.AddState(new WindRogueWindShurikenState("WindRogueWindShuriken", fsm, this, 0, 5, 3f, 8f, 7f));
        fsm.AddState(new WindRogueSlicingBarrageState("WindRogueSlicingBarrage", fsm, this, 1, 5, 0f, 5f, 8f));
        fsm.AddState(new WindRogueBlastDashState("WindRogueBlastDash", fsm, this, 2, 5, 0f, 2.25f, 7.5f));

        fsm.ChangeState(fsm.defaultStateName);
    }
    /// <summary>
    /// A backward dash that grants evasion while moving, then winds up and stabs an air channel
    /// along targetVector. The stab, not the dash, deals the damage.
    /// </summary>
    public class WindRogueBlastDashState : DashState
    {
        AirChannel currentAC;
        /// <summary>
        /// An override modifier on evadeStat with value 1, added on enter and removed when the exit
        /// sequence starts.
        /// </summary>
        NumVarStatMod evadeMod;

        public WindRogueBlastDashState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
        {
            useTargetHurtBox = false;
            dashAway = true;
            dashSpeed = 24f;
            dashRange = 3.5f;
            randomOffSet = 0.75f;
            evadeMod = new NumVarStatMod(skillID, 1f, 10, VarStatModType.Override, false);
            usePowerUpEffect = false;
        }
        public override void OnEnter()
        {
            base.OnEnter();

            parent.anim.Play("BackDash");
            parent.movement.EndMovement();

            // The mod stays until ExitTransition or OnExit removes it, so the rogue evades for the
            // whole dash.
            parent.health.evadeStat.AddMod(evadeMod);
        }
        /// <summary>
        /// Runs every frame after the dash and works in three phases. The first call queues the
        /// exit and starts a windup of 0.875 × StdWindupTime. Later calls hold the stab pose until
        /// that windup ends, then fire the channel. After that they wait on the exit stopwatch
        /// before letting the base finish.
        /// </summary>
        public override void ExitTransition()
        {
            // The exitQueued guard makes the evasion removal, timer start, power-up effect and
            // facing happen once, not every frame.
            if (!exitQueued)
            {
                exitQueued = true;
                parent.health.evadeStat.RemoveMod(evadeMod);

                windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 0.875f);

                ActivatePowerUpEffect(spellCastColor);

                parent.FaceTarget(parent.transform.position + (Vector3)targetVector, 4);
            }

            if (!windupComplete)
            {
                if (ChaosStopwatch.Check(windupStopwatchID))
                {
                    windupComplete = true;

                    CreateAirChannel(parent.hurtBoxTransform.position, targetVector);
                    // The normalized time of 1 jumps to the animation's end, matching the moment
                    // the channel is released.
                    parent.anim.PlayDirectional("Stab" + parent.facingDirection, -1, 1f);
                    DeactivatePowerUpEffect();

                    exitStopwatchID = ChaosStopwatch.Begin(StdExitTime);

                    CameraController.ShakeCamera(0.2f);
                }
                else
                {
                    parent.anim.PlayDirectional("Stab" + parent.facingDirection);
                }
            }
            else
            {
                if (ChaosStopwatch.Check(exitStopwatchID))
                {
                    base.ExitTransition();
                }
            }
        }
        public override void OnExit()
        {
            base.OnExit();

            // Also removed here, so the evasion bonus is dropped even if the state is left before
            // ExitTransition reaches that step.
            parent.health.evadeStat.RemoveMod(evadeMod);
        }
        private void CreateAirChannel(Vector2 givenPosition, Vector2 givenVector)
        {
            // The channel is rotated to the shot direction, and its knockback is forced along that
            // same vector.
            currentAC = ChaosInst<AirChannel>(AirChannel.Prefab, givenPosition, Globals.GetRotationQuaternion(givenVector));
            currentAC.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentAC.attack.knockbackOverwriteVector = givenVector;
            currentAC.targetVector = givenVector;

            currentAC.useShockwaveEffect = true;
        }
    }
	/// <summary>
	/// Fires shotCount shurikens (2) spaced shotInterval (0.15 s) apart once the standard windup
	/// ends, each aimed along targetVector.
	/// </summary>
	public class WindRogueWindShurikenState : SkillState
	{
		WindShuriken currentFS;

		int shotStopwatchID;
		int shotCount = 2;
		float shotInterval = 0.15f;
		bool shotStarted;

		public WindRogueWindShurikenState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
		{
		}
		public override void OnEnter()
		{
			base.OnEnter();
			parent.movement.EndMovement();

			windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);
			shotStarted = false;
		}
		public override void WindupUpdate()
		{
			parent.anim.Play("Backhand");
		}
		public override void ExecuteSkill()
		{
			if (!shotStarted)
			{
				shotStarted = true;

				// Starts a repeating stopwatch that reports Ready shotCount times, shotInterval
				// apart, and then reports Done.
				shotStopwatchID = ChaosStopwatch.Begin(0f, true, shotInterval, shotCount);

				DeactivatePowerUpEffect();

				parent.anim.Play("Backhand", -1, 1f);

				SoundManager.PlayAudioWithDistance("RogueAttack", parent.transform.position);

				// The burst appears one unit past the hurtbox along targetVector, at the muzzle
				// side of the throw.
				PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(3,parent.hurtBoxTransform.position + (Vector3)targetVector);
			}

			// Ready spawns one shuriken. Done ends the skill through base.ExecuteSkill, so no shot
			// is spawned on the Done call itself.
			switch (ChaosStopwatch.CheckInterval(shotStopwatchID))
			{
				case StopwatchState.Running:

					break;
				case StopwatchState.Ready:

					CreateWindShuriken();

					break;
				case StopwatchState.Done:

					base.ExecuteSkill();

					break;
			}
		}
		void CreateWindShuriken()
		{
			currentFS = ChaosInst<WindShuriken>(WindShuriken.Prefab, parent.hurtBoxTransform.position);
			currentFS.parentObject = parent.gameObject;
			currentFS.parentEntity = parent;
			currentFS.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
			currentFS.moveVector = targetVector;

			// Homing is only set up when a closest target exists; otherwise the shuriken keeps
			// just its moveVector.
			if (parent.closestTargetInfo != null) currentFS.targetTrans = parent.closestTargetInfo.hurtBoxTransform;
		}
	}
	/// <summary>
	/// Charges along targetVector, then does five quick lunging slices, and ends with a wind
	/// projectile in place of the last slice.
	/// </summary>
	public class WindRogueSlicingBarrageState : SkillState
	{
		SlicingBarrage currentSB;

		int sliceStopwatchID;
		int sliceCount = 5;
		float sliceInterval = 0.1f;
		bool sliceStarted;
		int sliceCounter;
		Vector3 sliceVec;
		/// <summary>
		/// Rotation added to each slice, picked by sliceCounter % 3. Counters 1, 2, 3, 4 give
		/// offsets 0, 30, -30, 0.
		/// </summary>
		static float[] angleOffsets = new float[] { -30, 0, 30 };

		public WindRogueSlicingBarrageState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
		{
		}
		public override void OnEnter()
		{
			base.OnEnter();

			parent.anim.PlayDirectional("Charging");
			// The charge direction is fixed at entry, and each slice lunges along this same
			// moveVector.
			parent.movement.moveVector = targetVector;
			// The windup is 1.125 × standard and the exit 1.5 × standard, longer than the other
			// skills.
			windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.125f);

			exitTime = StdExitTime * 1.5f;

			sliceStarted = false;
			// Resetting the flag and counter lets the barrage run again on the next entry.
			sliceCounter = 0;
		}
		public override void ExecuteSkill()
		{
			if (!sliceStarted)
			{
				sliceStarted = true;
				sliceStopwatchID = ChaosStopwatch.Begin(0f, true, sliceInterval, sliceCount);
			}
			switch (ChaosStopwatch.CheckInterval(sliceStopwatchID))
			{
				case StopwatchState.Running:

					break;
				case StopwatchState.Ready:

					sliceCounter++;

					parent.movement.MoveToMoveVector(12f);

					// The animation alternates with each slice: odd counts play Attack at its end
					// frame, even counts play Backhand.
					if (sliceCounter % 2 == 0)
					{
						parent.anim.PlayDirectional("Backhand");
					}
					else
					{
						parent.anim.PlayDirectional("Attack", -1, 1f);
					}

					// After this Ready tick, the stopwatch is checked again with false as the
					// second argument. If it now reports Done, the fifth tick spawns the final
					// projectile instead of another close slice.
					CreateSlice(ChaosStopwatch.CheckInterval(sliceStopwatchID, false) == StopwatchState.Done);

					break;
				case StopwatchState.Done:

					parent.anim.PlayDirectional("Attack", -1, 1f);
					DeactivatePowerUpEffect();
					base.ExecuteSkill();

					break;
			}
		}
		private void CreateSlice(bool isFinal)
		{
            if (!isFinal)
            {
				// Close slices spawn a quarter unit ahead of the hurtbox and are then turned by
				// angleOffsets around z.
				currentSB = ChaosInst<SlicingBarrage>(SlicingBarrage.Prefab, parent.hurtBoxTransform.position + (Vector3)targetVector * 0.25f, Globals.GetRotationQuaternion(targetVector));
                currentSB.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
                currentSB.attack.knockbackOverwriteVector = targetVector;
				sliceVec = currentSB.transform.localEulerAngles;
				sliceVec.z += angleOffsets[sliceCounter % 3];
                currentSB.transform.localEulerAngles = sliceVec;
				currentSB.anim.Play("MedSlashAdvancing");
			}
            else
            {
				WindSlashProjectile currentWSP = ChaosInst<WindSlashProjectile>(WindSlashProjectile.Prefab, parent.hurtBoxTransform.position, Globals.GetRotationQuaternion(targetVector));
				currentWSP.moveVector = targetVector;
				// The final projectile uses attack index 2, while the regular slices use index 1.
				currentWSP.attackBox.SetAttackInfo(parent.skillCategory, skillID, 2);
				currentWSP.attackBox.knockbackOverwriteVector = targetVector;

				SoundManager.PlayAudioWithDistance("WindArrowEnd", parent.transform.position, null, 24f, -1f, Random.Range(0.75f, 0.85f));
				currentWSP.playBlastAudio = false;
				currentWSP.alwaysWinCollision = true;
			}
		}
	}
}
