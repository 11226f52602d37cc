/*
 * Builds a lancer enemy whose state machine adds three ice skills beside the standard enemy
 * states. The leap skill reuses the lancer leap, picks a shorter or in-place landing spot, and
 * spawns an ice wave on landing. The beam skill spawns an IceBeam that turns a little toward the
 * target each physics step while active; the skill ends only once the beam has finished. The lance
 * skill holds a lance at the attack point during windup and throws it on execution. Each state
 * sets attack info from the parent's skillCategory and its own skillID, and the beam and lance
 * states clean up their object on exit.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class FrostLancer : Lancer
{
    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        attackSkillID = "FrostLancerAttack";

        fsm.AddState(new Enemy.IdleState("Idle", fsm, this));
        fsm.AddState(new Enemy.GoBackState("GoBack", fsm, this));
        fsm.AddState(new Enemy.ChaseState("Chase", fsm, this));
        fsm.AddState(new LancerAttackStateRotational("Attack", fsm, this) { multiAnimAttack = true });
        fsm.AddState(new Enemy.EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new Enemy.EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new Enemy.EnemyFallState("Fall", fsm, this));
        fsm.AddState(new Enemy.DashState("Dash", fsm, this, 0, 10, 0f, 16f, 0.35f, true)
        {
            allowReset = true,
            dashOverPits = true,
            onlyDashOverPits = true,
            castingAnimName = "Dash"
        });
        // Requirement 0, priority 7, min 0, max alertRadius, cooldown 7.
        fsm.AddState(new FrostLancerIceWaveState("FrostLancerIceWave", fsm, this, 0, 7, 0f, alertRadius, 7f) { });
        // Requirement 1, priority 5, min 0, max 6.5, cooldown 7.
        fsm.AddState(new FrostLancerIceBeamState("FrostLancerIceBeam", fsm, this, 1, 5, 0f, 6.5f, 7f) { });
        // Requirement 2, priority 9, min 0, max alertRadius, cooldown 8.
        fsm.AddState(new FrostLancerIceLanceState("FrostLancerIceLance", fsm, this, 2, 9, 0f, alertRadius, 8f) { });

        fsm.ChangeState(fsm.defaultStateName);
    }

    // ========================
    //    FrostLancerIceWave
    // ========================

    public class FrostLancerIceWaveState : LancerLeapAttackState
    {
        private IceWaveBase currentIW;
        /// <summary>
        /// hasJumped as of the previous frame, used to spot the single frame the jump begins.
        /// </summary>
        private bool prevJumpStatus;

        public FrostLancerIceWaveState(string newName, FSM newFSM, Lancer newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD)
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
        {
            useCastingCircle = false;
            emitFloorCrater = false;
        }

        /// <summary>
        /// Replaces the base strike hook so only the Charging animation plays.
        /// </summary>
        public override void CreateLanceStrike()
        {
            parent.anim.Play("Charging");
        }

        public override void OnEnter()
        {
            // Base jump
            base.OnEnter();

            // Change so that the spell doesn't trigger as player gets covered.
            // Either of these half-jump.
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 0.25f);
            // Compares squared distances, 2.5 squared being 6.25: a target 5 units away gives 25,
            // so the landing spot is pulled back; one 2 units away gives 4, so the lancer jumps in
            // place.
            if (((Vector2)(parent.transform.position - parent.closestTargetInfo.position)).sqrMagnitude > 2.5 * 2.5)
            {
                // Moves the landing point set by base.OnEnter 2.5 units back toward the lancer
                // along the aim direction.
                jumpLocation -= targetVector * 2.5f;
            }
            else
            {
                jumpLocation = parent.transform.position;
            }

            // Must be on valid ground
            if (!Globals.IsCircleClear(jumpLocation, 0.25f, ChaosCollisions.layerPit))
            {
                // A landing spot that overlaps a pit within 0.25 falls back to jumping in place.
                jumpLocation = parent.transform.position;
            }
            prevJumpStatus = false;
        }

        public override void Update()
        {
            // Read before base.Update, which may set hasJumped, so the takeoff particles fire
            // once.
            prevJumpStatus = hasJumped;
            base.Update();
            if (!prevJumpStatus && hasJumped)
            {
                PoolManager.GetPoolItem<ParticleEffect>("IceFloorBurst").Emit(30, parent.transform.position);
                PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter").Emit(3, parent.transform.position + Vector3.up);
                PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter").Emit(2, parent.transform.position + Vector3.up * 2f);
            }
            if (hasJumped && !hasLanded)
            {
                // Holding JumpAlt at time 0 keeps one pose for the whole flight.
                parent.anim.Play("JumpAlt", -1, 0f);
            }
        }

        public override void OnLanding()
        {
            base.OnLanding();
            PoolManager.GetPoolItem<ParticleEffect>("IceFloorBurst").Emit(30, parent.transform.position);
            PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect").Emit(20, parent.transform.position);
            for (int i = 0; i < 10; ++i)
            {
                // Ten snow bursts, one unit up, at Globals.GetCirclePositionVector(10, i) for i 0
                // to 9, scaled by 1.5.
                PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter").Emit(2, parent.transform.position + Vector3.up + (Vector3)Globals.GetCirclePositionVector(10, i) * 1.5f);
            }
            currentIW = this.ChaosInst<IceWaveBase>(IceWaveBase.Prefab, parent.transform.position);
            // Opposite side of the prefab
            currentIW.moveVector = targetVector;
            // Attack data comes from this skill; the wave's own fields are set after this call.
            currentIW.SetSkillData(parent.skillCategory, skillID, -1, isUltimate: false, apply: false);
            // Modifications, aesthetics
            currentIW.spawnAtOrigin = true;
            currentIW.spacing = 1.25f;
            currentIW.spawnRate = 0.0625f;
            currentIW.maxWaveCount = 10;
            currentIW.spawnReturnWave = false;

            CameraController.ShakeCamera(0.25f, false);
            // The last frame of JumpAlt shows the landed pose.
            parent.anim.Play("JumpAlt", -1, 1f);
        }
    }

    // ========================
    //    FrostLancerIceBeam
    // ========================

    public class FrostLancerIceBeamState : SkillState
    {
        private Transform attackTrans;
        private IceBeam currentIB;

        /// <summary>
        /// Current aim: starts at targetVector in OnEnter and is renormalised after each steering
        /// step.
        /// </summary>
        private Vector2 beamVector;
        private Vector3 rotationVec;
        private FacingDirection prevFacingDir;

        /// <summary>
        /// Turn rate: each step adds the target direction times 5 times fixedDeltaTime, so at 0.02
        /// s it adds 0.1 of that direction before normalising.
        /// </summary>
        private float beamAcc = 5f;
        private bool beamCreated;
        private bool beamStarted;
        /// <summary>
        /// Delays beam creation by one Update after entry.
        /// </summary>
        private bool frameSkipped;

        public FrostLancerIceBeamState
        (
            string newName, FSM newFSM, Enemy newEnt, int newReq,
            int newPriority, float newMin, float newMax, float newCD
        )
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
        {
            attackTrans = parent.attack.transform;
        }

        private bool BeamReady
        {
            get
            {
                return currentIB != null && currentIB.beamActive;
            }
        }

        /// <summary>
        /// Resets the flags per cast and extends the windup to 1.5 times standard.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            // Extend windup time
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.5f);

            beamVector = targetVector;
            beamCreated = false;
            beamStarted = false;
            frameSkipped = false;
            PointAtTarget();
            parent.anim.PlayDirectional("Attack" + parent.facingDirection);
        }

        /// <summary>
        /// The beam is created on the second Update after entry, unless ExecuteSkill has already
        /// created it.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Delay created + enabled so animation can have a bit of time to catch up
            if (!frameSkipped)
            {
                frameSkipped = true;
            }
            else if (!beamCreated)
            {
                beamCreated = true;
                CreateIceBeam();
            }
        }

        /// <summary>
        /// Steers only while the beam is active; the animation is restarted at its end only when
        /// the steering flips the facing.
        /// </summary>
        public override void FixedUpdate()
        {
            if (BeamReady)
            {
                beamVector += UpdateTargetVector(false, true) * beamAcc * Time.fixedDeltaTime;
                beamVector = beamVector.normalized;

                prevFacingDir = parent.facingDirection;
                PointAtTarget();

                if (parent.facingDirection != prevFacingDir)
                {
                    parent.anim.PlayDirectional("Attack" + parent.facingDirection, -1, 1f);
                }
            }
        }

        /// <summary>
        /// The first call starts the beam; the base ExecuteSkill runs only on a later call made
        /// once the beam is no longer active.
        /// </summary>
        public override void ExecuteSkill()
        {
            // If attack animation plays before creating, create now
            if (!beamCreated)
            {
                beamCreated = true;
                CreateIceBeam();
            }

            // Start beam casting animation
            if (!beamStarted)
            {
                beamStarted = true;
                if (currentIB != null)
                {
                    currentIB.StartBeam();
                }
                PointAtTarget();
                parent.anim.PlayDirectional("Attack" + parent.facingDirection, -1, 1f);
            }
            // Conclude the attack once the beam has ended
            else if (!BeamReady)
            {
                base.ExecuteSkill();
                DeactivatePowerUpEffect();
            }
        }

        /// <summary>
        /// Drops the reference, so the next cast creates a new beam.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            if (currentIB != null)
            {
                currentIB.StopBeam();
                currentIB = null;
            }
        }

        private void CreateIceBeam()
        {
            currentIB = this.ChaosInst<IceBeam>(IceBeam.Prefab,
                attackTrans.position, Globals.GetRotationQuaternion(targetVector));

            currentIB.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
        }

        /// <summary>
        /// Faces along beamVector; the attack transform's rotation is negated when facing left,
        /// while the beam itself takes the unnegated angle.
        /// </summary>
        private void PointAtTarget()
        {
            parent.FaceTarget((Vector2)parent.transform.position + beamVector, 4);

            rotationVec = Globals.GetRotationVector(beamVector);
            attackTrans.localEulerAngles = parent.isFacingRight ? rotationVec : -rotationVec;
            // Before the beam exists only the attack transform is aimed.
            if (currentIB == null) { return; }
            {
                currentIB.transform.position = attackTrans.position;
                currentIB.transform.localEulerAngles = rotationVec;
                // Knockback follows the current beam direction.
                currentIB.attack.knockbackOverwriteVector = beamVector;
            }
        }
    }

    // ========================
    //     FrostLancerIceLance
    // ========================

    public class FrostLancerIceLanceState : SkillState
    {
        private IceLance currentIL;
        private Vector3 targetPosition;
        private Vector2 throwVector;
        private Transform attackTrans;
        private Vector3 rotationVec;

        public FrostLancerIceLanceState
        (
            string newName, FSM newFSM, Enemy newEnt, int newReq,
            int newPriority, float newMin, float newMax, float newCD
        )
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
        {
            attackTrans = parent.attack.transform;
        }

        /// <summary>
        /// Extends the windup to 1.25 times standard and spawns the lance at once, so it is visible
        /// in hand through the windup.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();

            // Increases windup time
            windupTime = StdWindupTime * 1.25f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);

            // Throws at target hurt box. If no target, throws towards self.
            targetPosition = parent.UpdateTargetInfo() == null ?
                parent.transform.position : parent.closestTargetInfo.hurtBoxPosition;
            // Direction is measured from the lancer's hurt box, not its transform.
            throwVector = (targetPosition - parent.hurtBoxTransform.position).normalized;
            CreateIceLance(attackTrans.position);

            parent.FaceTarget(targetPosition, 4);
            rotationVec = Globals.GetRotationVector(throwVector);
            attackTrans.localEulerAngles = parent.isFacingRight ? rotationVec : -rotationVec;
            parent.anim.PlayDirectional("Attack" + parent.facingDirection);
        }

        /// <summary>
        /// Each windup frame moves the held lance to the attack point and calls RefreshFlightTime
        /// on it.
        /// </summary>
        public override void WindupUpdate()
        {
            if (currentIL != null)
            {
                currentIL.transform.position = attackTrans.position;
                currentIL.RefreshFlightTime();
            }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            parent.anim.PlayDirectional("Attack" + parent.facingDirection, -1, 1f);

            currentIL.anim.Play("Idle");
            currentIL.moveVector = throwVector;
            // Clearing the reference after release stops OnExit from resetting a lance already in
            // flight.
            currentIL = null;

            SoundManager.PlayAudioWithDistance("StandardHeavySwing", parent.transform.position);
            PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter").Emit(3, attackTrans.position + (Vector3)throwVector * 2f);
            PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter").Emit(2, attackTrans.position + (Vector3)throwVector * 3f);
        }

        public override void OnExit()
        {
            base.OnExit();
            // A lance still held when the state exits, such as after an interrupted windup, is
            // reset.
            if (currentIL != null) { currentIL.ResetProjectile(); }
        }

        private void CreateIceLance(Vector2 givenPosition)
        {
            currentIL = this.ChaosInst<IceLance>(IceLance.Prefab, givenPosition, Globals.GetRotationQuaternion(throwVector));
            currentIL.parentObject = parent.gameObject;
            currentIL.parentEntity = parent;

            currentIL.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentIL.attackBox.knockbackOverwriteVector = throwVector;
            currentIL.moveSpeed = 40f;
            // Speed 40 for 0.4 s is about 16 units of travel at constant speed.
            currentIL.flyTime = 0.4f;
        }
    }
}
