/*
 * Builds the state machine for an earth rogue with three skills: burrowing to the target and
 * erupting, throwing two staggered arcs of caltrops, and a two-leg dash that trails an earth wave
 * out and back. A separate Dash state is limited to crossing pits. The burrow state reads the
 * parent's sprite and shadow sprite in its constructor, so Awake must assign shadowSprite before
 * InitFSM builds the states. The skill states keep their own progress flags and stopwatch IDs and
 * reset them on entry.
 */
using System.Collections.Generic;
using UnityEngine;

public class EarthRogue : Rogue {

    public EarthRogue() {

    }

    public override void Awake() {
        base.Awake();
        // Needs a child named "ShadowSprite" with a SpriteRenderer. The burrow state hides this
        // renderer while the rogue is underground.
        shadowSprite = transform.Find("ShadowSprite").GetComponent<SpriteRenderer>();
    }

    public override void InitFSM() {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new SurroundState("Surround", fsm, this));
        attackSkillID = "EarthRogueAttack";
        fsm.AddState(new AttackStateRotational("Attack", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        fsm.AddState(new DashState("Dash", fsm, this, 0, 10, 0.0f, 16.0f, 0.35f) {
            allowReset = true, dashOverPits = true, onlyDashOverPits = true, castingAnimName = "Dash"
        });
        // Earth Burrow Att
        lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
        fsm.AddState(new EarthRogueBurrowAttackState("EarthRogueBurrowAttack", fsm, this, 0, 6, 0.0f, 7.0f, 7.0f));

        // Earth Caltrops
        fsm.AddState(new EarthRogueEarthCaltropState("EarthRogueEarthCaltrop", fsm, this, 1, 7, 3.0f, 8.0f, 8f));
        // Earth Wave Dash
        fsm.AddState(new EarthRogueEarthDashState("EarthRogueEarthDash", fsm, this, 2, 5, 0.0f, 5.0f, 7.0f));

        fsm.ChangeState(fsm.defaultStateName);
    }

    /// <summary>
    /// Update runs as a chain of stages, each returning early until it is done: wait for the
    /// stealth-enter stopwatch, then plot the path and start moving, then move for 0.125, then
    /// spawn a warming explosion, then wait for it, then erupt, then wait for the exit time.
    /// Boolean flags record which one-shot steps have already run.
    /// </summary>
    public class EarthRogueBurrowAttackState : StealthState {
        private float moveTime = 0.125f;
        private int moveStopwatchID;
        private Vector3 startLocation;
        private Vector3 targetLocation;
        private Vector3 targetVec;
        private int explosionStopwatchID;
        private float explosionDelay;
        private bool explosionCreated;
        private bool exploded;
        private bool burrowEffectPlayed;

        public EarthRogueBurrowAttackState(string newName, FSM newFSM, Enemy newEnt,
            int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true)
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) {
            // While burrowed, the sprite, shadow, hurt box and floor collider are all disabled.
            requireLineOfSight = false;
            castingAnimName = "Stealth";
            parentSprite = parent.spriteRenderer;
            parentShadowSprite = parent.shadowSprite;
            disableHurtBox = true;
            disableFloorCollider = true;
            disableShadowSprite = true;
            disableParentSprite = true;
        }

        public override void OnEnter() {
            // Assigned before base.OnEnter runs, so the base entry sees half the standard windup.
            stealthEnterTime = StdWindupTime * 0.5f;
            base.OnEnter();
            parent.movement.EndMovement();
            burrowEffectPlayed = false;
            explosionCreated = false;
            exploded = false;
            explosionDelay = StdWindupTime * 1.5f;
            exitTime = StdExitTime;
        }

        public override void Update() {
            if (!burrowEffectPlayed) {
                if (ChaosStopwatch.Check(stealthStopwatchID)) {
                    burrowEffectPlayed = true;
                    PoolManager.GetPoolItem<FloorCrackEffect>().Crack(parent.transform.position, 0.5f, 0.75f, 0.5f, FloorCrackEffectType.Default);
                    PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(10, parent.transform.position);
                    parent.StartCoroutine(StealthMode());
                    startLocation = parent.transform.position;
                    targetLocation = parent.closestTargetInfo.position;
                    // Only when a target is found within maxActivationRadius is the destination
                    // replaced by a linecast result against all layers. Otherwise the rogue heads
                    // for the unclipped closest-target position.
                    if (parent.UpdateTargetInfo(maxActivationRadius) != null) {
                        targetLocation = (Vector3)Globals.GetLinecastVector(startLocation, targetLocation, ChaosCollisions.layerAll);
                    }
                    targetVec = targetLocation - startLocation;
                    PoolManager.GetPoolItem<SectionedTrailEmitter>("FloorRift").Emit(startLocation, targetLocation);
                    moveStopwatchID = ChaosStopwatch.Begin(moveTime);
                    SoundManager.PlayAudioWithDistance("EarthCrumble", parent.transform.position);
                    DeactivatePowerUpEffect();
                }
                return;
            }

            // Moves by setting the position directly along the start-to-target line. With start
            // (0, 0), target (4, 0) and half of moveTime elapsed, the rogue is at (2, 0).
            if (!ChaosStopwatch.Check(moveStopwatchID)) {
                parent.transform.position = Vector3.Lerp(startLocation, targetLocation, ChaosStopwatch.GetTimePercentage(moveStopwatchID));
                return;
            }

            // The explosion's warm-up equals explosionDelay, so its visual warm-up ends as the
            // delay stopwatch finishes.
            if (!explosionCreated) {
                explosionCreated = true;
                CreateExplosion();
                explosionStopwatchID = ChaosStopwatch.Begin(explosionDelay);
                return;
            }

            if (!ChaosStopwatch.Check(explosionStopwatchID)) {
                return;
            }
            // The eruption happens once, at the rogue's final position. It brings the rogue back
            // from stealth and starts the exit timer.
            if (!exploded) {
                exploded = true;
                PoolManager.GetPoolItem<ParticleEffect>("FloorCraterMed").Emit(position: parent.transform.position);
                parent.anim.Play("PointUp");
                EndStealth();
                exitStopwatchID = ChaosStopwatch.Begin(exitTime);
                return;
            }

            if (ChaosStopwatch.Check(exitStopwatchID)) {
                ExitTransition();
            }
        }

        /// <summary>
        /// Stealth is also ended when the state is left early, so an interrupted burrow does not
        /// leave the rogue hidden.
        /// </summary>
        public override void OnExit() {
            base.OnExit();
            EndStealth();
        }

        /// <summary>
        /// Ignores its argument and stays true unless the current state's name contains "Hurt" or
        /// "Dead".
        /// </summary>
        public override bool StealthCheck(bool checkCurrentState = true) {
            return !(fsm.currentStateName.Contains("Hurt") || fsm.currentStateName.Contains("Dead"));
        }

        private void CreateExplosion() {
            var m_ee = this.ChaosInst<EarthExplosion>(EarthExplosion.Prefab);
            m_ee.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            m_ee.useWarmUpEmitter = true;
            m_ee.warmUpTime = explosionDelay;
            m_ee.attackRadius = 2.5f;
        }
    }

    /// <summary>
    /// Throws two arcs of caltrops beyond the target. The first arc has 4 caltrops at 2 past the
    /// target's distance, and the second has 3 at 2.5 past it. They go out one per 0.02 interval.
    /// ExecuteSkill is written to be called repeatedly, and it builds the target list only on the
    /// first call.
    /// </summary>
    public class EarthRogueEarthCaltropState : SkillState {
        private ThrownCaltrop currentTC;
        private int caltropCount = 4;
        private float overshootRange = 2f;
        private float spreadRange = 0.75f;
        private Vector3 targetPosition;
        private Vector2 targetPerpend;
        private float targetDistance;
        private float duration = 2.5f;
        private int throwStopwatchID;
        private float throwInterval = 0.02f;
        private List<Vector2> targetLocList = new List<Vector2>();
        private bool targetListCreated;
        private int throwCount;

        public EarthRogueEarthCaltropState(string newName, FSM newFSM, Enemy newEnt,
            int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true)
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) {

        }

        public override void OnEnter() {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("Charging");
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 0.5f);
            UpdateTargetVars();
            targetLocList.Clear();
            targetListCreated = false;
            throwCount = 0;
        }

        public override void ExecuteSkill() {
            parent.anim.Play("Attack", -1, 1.0f);
            if (!targetListCreated) {
                targetListCreated = true;
                // Re-aims at execution if a target is still found; otherwise the aim taken in
                // OnEnter is kept.
                if (parent.UpdateTargetInfo() != null) {
                    UpdateTargetVars();
                }
                CreateCaltropLine(targetPosition, caltropCount, overshootRange, spreadRange);
                CreateCaltropLine(targetPosition, caltropCount - 1, overshootRange + 0.5f, spreadRange);
                // The interval stopwatch fires once for each listed point (7 here). Ready throws
                // the next point in order, and Done finishes the skill.
                throwStopwatchID = ChaosStopwatch.Begin(0, true, throwInterval, targetLocList.Count);
                SoundManager.PlayAudioWithDistance("StandardThrow", parent.transform.position);
            }

            switch (ChaosStopwatch.CheckInterval(throwStopwatchID, true)) {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    CreateCaltrop(targetLocList[throwCount]);
                    ++throwCount;
                    break;
                case StopwatchState.Done:
                    base.ExecuteSkill();
                    DeactivatePowerUpEffect();
                    break;
            }

        }

        /// <summary>
        /// Distance is read before Normalize, so it is the real range to the target and not 1.
        /// </summary>
        private void UpdateTargetVars() {
            targetPosition = parent.closestTargetInfo.position;
            targetVector = targetPosition - parent.transform.position;
            targetDistance = targetVector.magnitude;
            targetVector.Normalize();
            targetPerpend = Globals.GetPerpendicular(targetVector, true) * spreadRange;
        }

        /// <summary>
        /// The row is shifted back by half its length along targetPerpend. Each point is then
        /// pushed onto a circle around the rogue of radius targetDistance plus overshoot. For
        /// example, with the rogue at (0, 0), target (4, 0), targetPerpend (0, 0.75) and 4 points,
        /// the raw points run from (4, -1.5) to (4, 0.75), and (4, 0) lands at (6, 0).
        /// </summary>
        private void CreateCaltropLine(Vector2 givenPosition, int givenCount, float givenOvershoot, float givenSpread) {
            givenPosition -= targetPerpend * givenCount * 0.5f;
            Vector2 transPos = parent.transform.position;
            for (int i = 0; i < givenCount; ++i) {
                targetLocList.Add((givenPosition + (targetPerpend * i) - transPos).normalized * (targetDistance + givenOvershoot) + transPos);
            }
        }
        /// <summary>
        /// The caltrop sprite starts at the rogue's hurt box and flies to its point, and the
        /// caltrop lasts 2.5.
        /// </summary>
        private void CreateCaltrop(Vector2 givenPosition) {
            currentTC = this.ChaosInst<ThrownCaltrop>(ThrownCaltrop.Prefab);
            currentTC.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentTC.targetPosition = givenPosition;
            currentTC.spriteTrans.position = parent.hurtBoxTransform.position;
            currentTC.spriteStartPosition = parent.hurtBoxTransform.localPosition;
            currentTC.lifeTime = duration;
            currentTC.layerMask = ChaosCollisions.layerAll;
            currentTC.useLineCastPosition = true;
        }
    }

    /// <summary>
    /// One use covers two entries of the same state. The first dashes toward the target after a
    /// short windup and records the start point. The second re-enters with startPosition as the
    /// destination and starts no new windup stopwatch. Each leg spawns its own earth wave in place
    /// of the normal dash effects.
    /// </summary>
    public class EarthRogueEarthDashState : DashState {
        private EarthWave currentEW;
        private bool primaryDash = true;
        private Vector2 startPosition;

        public EarthRogueEarthDashState(string newName, FSM newFSM, Enemy newEnt,
            int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true)
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) {
            castingAnimName = "Crouch";
            playDashEffects = false;
            usePowerUpEffect = true;
            useTargetHurtBox = false;
            trackTarget = false;
            getRandomNearby = false;
            // Reaches one unit past the registered max, so 6 for this rogue's max of 5.
            dashRange = newMax + 1.0f;
        }

        public override void OnEnter() {
            // Timers, startPosition and the destination are set before base.OnEnter so that the
            // base entry runs with them already in place.
            if (primaryDash) {
                windupTime = StdWindupTime * 0.5f;
                windupStopwatchID = ChaosStopwatch.Begin(windupTime);
                exitStopwatchID = ChaosStopwatch.Begin(windupTime + StdExitTime);
                startPosition = parent.transform.position;
                PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 0.25f, -1f, -1f, parent.transform.position);
                SoundManager.PlayAudioWithDistance("Rumble", parent.transform.position);
            } else {
                exitStopwatchID = ChaosStopwatch.Begin(StdExitTime);
                destinationPosition = startPosition;
            }
            base.OnEnter();
            parent.movement.EndMovement();
            if (!primaryDash) {
                parent.FaceTarget(startPosition, parent.animFacingDirections, false);
                parent.anim.Play(castingAnimName);
            }
        }

        public override void WindupUpdate() {
            parent.anim.Play(castingAnimName);
        }

        /// <summary>
        /// Until the windup ends, Update only polls the stopwatch. When it ends, it marks the
        /// windup complete, spawns the wave and plays Dash. FixedUpdate likewise holds movement
        /// back until then.
        /// </summary>
        public override void Update() {
            if (!WindupCheck) {
                if (ChaosStopwatch.Check(windupStopwatchID)) {
                    windupComplete = true;
                    PlayDashEffects();
                    parent.anim.Play("Dash");
                }
                return;
            }
            base.Update();
        }

        public override void FixedUpdate() {
            if (WindupCheck) {
                base.FixedUpdate();
            }
        }

        public override void OnExit() {
            base.OnExit();
            // Each leg's wave is stopped when that leg ends.
            if (currentEW != null) {
                currentEW.StopWave(true);
            }
        }

        public override void ExitTransition() {
            // Flips the leg only if the windup finished, and otherwise resets to the first leg.
            // For example, the first leg done gives false, which re-enters for the return leg. The
            // return leg done gives true, which exits through the base. An aborted windup gives
            // true.
            primaryDash = WindupCheck ? !primaryDash : true;
            if (primaryDash) {
                base.ExitTransition();
            } else {
                fsm.ChangeState(name, true);
            }
        }

        /// <summary>
        /// The wave follows the rogue's transform along dashVector, spawning up to 7 segments at a
        /// 0.025 spawn rate without homing. It is not removed when it hits something.
        /// </summary>
        public override void PlayDashEffects() {
            currentEW = this.ChaosInst<EarthWave>(EarthWave.Prefab, parent.transform.position);
            currentEW.SetSkillData(parent.skillCategory, skillID, -1, false, false);
            currentEW.moveVector = dashVector;
            currentEW.spawnTransform = parent.transform;
            currentEW.maxWaveCount = 7;
            currentEW.wavePoolSize = 7;
            currentEW.waveStartDelay = 0.0f;
            currentEW.spawnRate = 0.025f;
            currentEW.destroyDelay = 0.5f;
            currentEW.homing = false;
            currentEW.waveCollideOnlyAtHead = false;
            currentEW.loseDamageOnCollisions = false;
            currentEW.stopWaveOnHit = false;
            currentEW.disableCastingCircle = true;
        }
    }
}
