/*
 * Builds the state machine for an earth-casting mage and defines its three skill states: a rock
 * that rises in front of the mage and is then hurled, a boulder raised beside the mage and dropped
 * where the target stood, and a ground wave that starts when the windup ends. Each skill state
 * creates its projectile on entry or after a short delay, animates it during windup, finishes at
 * execution and changes to "Reposition" on exit. The states share data only through the parent
 * enemy and inherited fields such as targetVector.
 */
using UnityEngine;

public class EarthMage : Mage {

    public EarthMage() {

    }

    /// <summary>
    /// Numeric arguments follow newReq, newPriority, newMin, newMax, newCD. For example, the
    /// boulder throw gets req 1, priority 5, min 3 and cooldown 6. Its max range is read from
    /// attackRadius when this method runs.
    /// </summary>
    public override void InitFSM() {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new RepositionState("Reposition", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        // Runs on a 3.25 cooldown and hands off by name, so attackStateName must match the name
        // given to the next state.
        fsm.AddState(new BaseAttackCheckState("Attack", fsm, this) { attackCD = 3.25f, attackStateName = "EarthMageShootRock" });
        // Shoot Earth Boulder Att
        fsm.AddState(new EarthMageShootRockState("EarthMageShootRock", fsm, this, 0, 0, 0.0f, 0.0f, 0.0f, false));
        // Throw Boulder Att
        fsm.AddState(new EarthMageThrowBoulderState("EarthMageThrowBoulder", fsm, this, 1, 5, 3f, attackRadius * 1.125f, 6f));
        // AOE Stone Wave
        fsm.AddState(new EarthMageEarthWaveState("EarthMageEarthWave", fsm, this, 2, 6, 3.0f, attackRadius * 1.25f, 7.0f));

        fsm.ChangeState(fsm.defaultStateName);
    }

    /// <summary>
    /// OnEnter starts a 0.15 summon delay. When it ends, Update summons the rock and only then
    /// starts the windup stopwatch. FixedUpdate lifts the rock during the windup, and ExecuteSkill
    /// launches it. base.Update is not reached until the rock exists.
    /// </summary>
    public class EarthMageShootRockState : SkillState {
        private Boulder currentSR;
        private ChaosQuickStopwatch summonStopwatch = new ChaosQuickStopwatch(0.15f);
        private bool isSummoned;
        private Vector2 spawnLocation;
        private Vector2 throwLocation;

        public EarthMageShootRockState(string newName, FSM newFSM, Enemy newEnt,
            int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true)
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) {

        }

        public override void OnEnter() {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("Backhand", -1, 0.0f);

            // With the mage at (2, 3) and targetVector (1, 0), spawnLocation is (3, 3) and
            // throwLocation is (3, 4), one unit straight up.
            spawnLocation = (Vector2)parent.transform.position + targetVector;
            throwLocation = spawnLocation + Vector2.up;
            summonStopwatch.IsRunning = true;
            isSummoned = false;
        }

        public override void Update() {
            if (!isSummoned) {
                if (!summonStopwatch.IsRunning) {
                    isSummoned = true;
                    SummonBoulder(spawnLocation);
                    windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);
                    CameraController.ShakeCamera(0.75f);
                }
                return;
            }

            // If the rock no longer exists after summoning, the skill ends at once instead of
            // winding up with nothing to throw.
            if (currentSR == null) {
                ExitTransition();
                return;
            }
            base.Update();
        }

        public override void FixedUpdate() {
            if (windupComplete || currentSR == null) {
                return;
            }
            // Moves the rock through its rigidbody by windup fraction. At 50 % in the example
            // above it sits at (3, 3.5). This stops once the windup completes.
            currentSR.rigidbody2D.MovePosition(Vector2.Lerp(spawnLocation, throwLocation, ChaosStopwatch.GetTimePercentage(windupStopwatchID)));
        }

        public override void OnExit() {
            base.OnExit();
            if (!windupComplete && currentSR != null) {
                currentSR.ResetProjectile();
            }
        }

        public override void ExitTransition() {
            fsm.ChangeState("Reposition");
        }

        public override bool WindupCheck {
            get {
                return base.WindupCheck || currentSR == null;
            }
        }

        public override void WindupUpdate() {
            currentSR.RefreshFlightTime(false);
            parent.anim.Play("Backhand", -1, 0.0f);
            // Spin ramps from 360 to 3600 over the windup. At 50 %, Lerp gives 5.5, so z is 1980.
            currentSR.rotationVector.z = 360.0f * Mathf.Lerp(1.0f, 10.0f, ChaosStopwatch.GetTimePercentage(windupStopwatchID));
        }

        /// <summary>
        /// ThrowBoulder runs first so the hit box and velocity are set before the burst is placed
        /// at the rock's position. The Backhand clip then jumps to its last frame.
        /// </summary>
        public override void ExecuteSkill() {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            ThrowBoulder();
            parent.anim.Play("Backhand", -1, 1.0f);
            PoolManager.GetPoolItem<DashAirBurst>().Burst(currentSR.transform.position, targetVector);
            CameraController.ShakeCamera(0.25f);
            SoundManager.PlayAudioWithDistance("RockPunchImpact", parent.transform.position, overrideVol: UnityEngine.Random.Range(0.5f, 0.6f));
        }

        private void SummonBoulder(Vector2 givenLocation) {
            currentSR = this.ChaosInst<Boulder>(Boulder.Prefab, givenLocation);
            currentSR.attackBox.damageOverride = -1;
            currentSR.projectileCollisionModifier = 1.0f;
            currentSR.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            // The hit box starts disabled so the rising rock cannot hit anything; ThrowBoulder
            // enables it.
            currentSR.attackBox.collider.enabled = false;
            currentSR.disableOnHit = true;
            currentSR.rotation = true;
            currentSR.playAudio = true;
            SoundManager.PlayAudioWithDistance("EarthCrumble", givenLocation);
            PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(position: givenLocation);
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(10, givenLocation);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(emitPosition: currentSR.transform.position);
            CameraController.ShakeCamera(0.5f);
        }

        /// <summary>
        /// Sends the held rock along targetVector with flight time 0.5 and speed 20, stopping at
        /// walls. Does nothing if the rock is gone.
        /// </summary>
        private void ThrowBoulder() {
            if (currentSR == null) {
                return;
            }

            currentSR.attackBox.collider.enabled = true;
            currentSR.moveVector = targetVector;
            currentSR.flyTime = 0.5f;
            currentSR.moveSpeed = 20.0f;
            currentSR.goThroughWalls = false;
        }
    }

    /// <summary>
    /// The wave is created on entry but waits the full windup before starting, so its first wave
    /// lines up with the end of the windup.
    /// </summary>
    public class EarthMageEarthWaveState : SkillState {
        private EarthWave currentEW;

        public EarthMageEarthWaveState(string newName, FSM newFSM, Enemy newEnt,
            int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true)
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) {

        }

        public override void OnEnter() {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("Forehand", -1, 0.0f);
            // Must be set before CreateWave copies it. With StdWindupTime 0.8, windupTime is 1.0,
            // the wave waits 1.0 and spawnRate is 0.25.
            windupTime = StdWindupTime * 1.25f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);

            CreateWave();
        }

        public override void OnExit() {
            base.OnExit();
            if (!windupComplete && currentEW != null) {
                currentEW.StopWave(true);
            }
        }

        public override void WindupUpdate() {
            parent.anim.Play("Forehand", -1, 0.0f);
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            parent.anim.Play("Forehand", -1, 0.5f);
            CameraController.ShakeCamera(0.75f);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(emitPosition: parent.transform.position);
        }

        public override void ExitTransition() {
            fsm.ChangeState("Reposition");
        }

        private void CreateWave() {
            currentEW = this.ChaosInst<EarthWave>(EarthWave.Prefab);
            currentEW.targetGroup = GameController.allies;
            currentEW.homingRange = parent.alertRadius + 2.0f;
            currentEW.SetSkillData(parent.skillCategory, skillID);
            currentEW.wavePoolSize = 5;
            currentEW.spacing = 1.0f;
            currentEW.spawnRate = windupTime * 0.25f;
            currentEW.maxWaveCount = 20;
            currentEW.moveVector = targetVector;
            currentEW.waveStartDelay = windupTime;
        }
    }

    /// <summary>
    /// The target position is fixed on entry, and a boulder rises at a free spot near the mage over
    /// the windup while a casting circle marks the landing spot. ExecuteSkill only plays the drop
    /// animation.
    /// </summary>
    public class EarthMageThrowBoulderState : SkillState {
        private ThrownBoulder currentTB;
        private Vector2 targetPosition;
        private float pickupBoulderRange = 1.5f;
        private float riseHeight = 3.0f;

        public EarthMageThrowBoulderState(string newName, FSM newFSM, Enemy newEnt,
            int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true)
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) {
            useTargetHurtBox = false;
        }

        public override void OnEnter() {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("Raise", -1, 0.0f);
            // Captured once, so the boulder lands where the target stood at cast time. It is set,
            // along with windupTime, before CreateBoulder reads both, which makes riseTime equal
            // the windup.
            targetPosition = parent.closestTargetInfo.position;
            windupTime = StdWindupTime * 1.5f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);

            CreateBoulder();
            CastingCirclePool.Spawn("Spin", targetPosition, false, null, true, true, windupTime, 2.0f, 2.0f, CastingCircle.enemyColor);
        }

        public override void WindupUpdate() {
            // Below 25 % the Raise clip started in OnEnter keeps playing. Between 25 % and 75 % it
            // is held on its last frame. Past 75 %, Drop restarts at frame 0 every call; for
            // example, 0.5 holds Raise.
            float windupPerc = ChaosStopwatch.GetTimePercentage(windupStopwatchID);
            if (windupPerc > 0.75f) {
                parent.anim.Play("Drop", -1, 0.0f);
            } else if (windupPerc > 0.25f) {
                parent.anim.Play("Raise", -1, 1.0f);
            }
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            parent.anim.Play("Drop", -1, 0.5f);
        }

        public override void ExitTransition() {
            fsm.ChangeState("Reposition");
        }

        private void CreateBoulder() {
            currentTB = this.ChaosInst<ThrownBoulder>(ThrownBoulder.Prefab, Entity.GetAvailableNearbyLocation(parent.transform.position, false, true));
            currentTB.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentTB.targetPosition = targetPosition;
            currentTB.riseHeight = riseHeight;
            currentTB.riseTime = windupTime;
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(emitPosition: currentTB.transform.position);
        }
    }
}
