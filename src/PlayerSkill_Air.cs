/*
 * Air-element skill states for the player's state machine: a spinning whirlwind dash, a chargeable
 * wind ball, an evade buff that depends on movement, a wind falcon projectile, and the launch
 * setup of a wind slam jump. Each state is a nested class of Player and works through the parent's
 * movement, animator, attacks and audio, using pooled effects and ChaosStopwatch timers. The
 * machine calls OnEnter, then Update and FixedUpdate, then OnExit. In the whirlwind, FixedUpdate
 * advances the hit timer and sets flags, and Update reads those flags to allow a skill cancel or
 * to hand off to SlideState. The wind defense buff applies its stat mods when the player starts
 * moving and removes them when the player stops.
 */
using UnityEngine;
using System.Collections;

public partial class Player
{
    #region Air
    public partial class UseWhirlwind : SkillState
    {
        /// <summary>
        /// Identifier under which the state machine knows this state.
        /// </summary>
        public static string staticID = "UseWhirlwind";

        public override void OnEnter()
        {
            // InitSkillSettings has to run first, because the hitDelay calculation below divides
            // the duration it sets by the hit count it sets.
            InitSkillSettings();
            BaseOnEnter();
            base.ExecuteSkill();
            // These flags are cleared for this activation: onExitCalled gates the delayed effects
            // coroutine, and intervalThresholdHit gates skill cancelling in Update.
            onExitCalled = false;
            intervalThresholdHit = false;

            // Worked values: 1s / 8 hits = 0.125s when normal, 1.25s / 10 = 0.125s when empowered,
            // and 2s / 20 = 0.1s for the ultimate.
            hitDelay = duration / maxHitCount;

            // The ultimate does not start its hit timer here; FixedUpdate starts it once
            // ultStopwatch has stopped running.
            if (!isUltimate)
            {
                hitStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, maxHitCount);
            }

            movementDone = false;
            // This one input vector sets the dash direction, the movement direction and which way
            // the spin animation turns.
            inputVector = GetInputVector(true, false, true);
            parent.movement.dashVector = inputVector;
            PlaySpinAnim();

            if (isUltimate)
            {
                // The ultimate opens with a circle attack, then spawns a vortex that follows the
                // player with its own attack box and gravity effector turned off. A tornado is
                // parented under the vortex, so destroying the vortex in CleanUpObjects also
                // removes the tornado.
                PoolManager.GetPoolItem<AttackGeneric>().CircleAttack(parent.transform.position, parent.skillCategory, skillID, 3, isUltimate, 6f);
                ultStarted = false;
                ultStopwatch.IsRunning = true;
                parent.anim.PlayDirectional(parent.PBAoEAnimStr, -1, 0.25f);

                curVortex = this.ChaosInst<AirBossVortex>(AirBossVortex.Prefab, parent.transform.position);
                curVortex.useAttackBox = false;
                curVortex.useGravityEffector = false;
                curVortex.followTrans.followTransform = parent.transform;
                curVortex.useParticleEffects = false;
                curVortex.dustShapeMod.radius = 6.25f;
                curVortex.debrisShapeMod.radius = 5.25f;
                curVortex.lightStreakShapeMod.radius = 5.25f;
                curVortex.dustEmitter.Emit(140);
                curVortex.debrisEmitter.Emit(80);
                curVortex.lightStreakEmitter.Emit(12);

                curTornado = this.ChaosInst<Tornado>(Tornado.Prefab, parent.transform.position);
                curTornado.maxHitCount = 20;
                curTornado.transform.SetParent(curVortex.transform);
                curTornado.transform.localPosition = new Vector3(0f, 0.25f, 0f);
            }
            else
            {
                vortexEffect0 = PoolManager.GetPoolItem<ParticleEffect>("AirVortex");
                vortexEffect0.reqFollowTrans = true;
                vortexEffect0.Play(24f, parent.attackOriginTrans.position, VortexOverrideBG, followTransform: parent.attackOriginTrans);
                twirlEffect0 = PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect");
                twirlEffect0.reqFollowTrans = true;
                twirlEffect0.Play(2f, parent.attackOriginTrans.position, ParticleEffectOverrides.StartLifeTime0p25, followTransform: parent.attackOriginTrans, localEulerAngles: new Vector3(0, 0, 25f));
            }

            // Collisions with enemies and floor stay off for the whole spin; OnExit turns them
            // back on.
            parent.ToggleEnemyFloorCollisions(false);

            parent.movement.moveVector = inputVector;
            // The speed mod stays active until CleanUpObjects removes it by skillID.
            parent.movement.moveSpeedStat.AddMod(moveSpeedMod);
            // The circle attack is parented to attackOriginTrans, and FixedUpdate also moves it to
            // that point on every step while the spin is moving. Its collider radius is set to 3.
            currentAtkObj = Instantiate(Attack.CirclePrefab, parent.transform.position, Quaternion.identity, parent.attackOriginTrans);
            currentAtk = currentAtkObj.GetComponent<Attack>();
            currentAtk.SetAttackInfo(parent.skillCategory, skillID, IsEmpowered ? 2 : 1, isUltimate);
            (currentAtk.collider as CircleCollider2D).radius = 3f;
            // The second wave of effects starts 0.15s later through a coroutine run on the parent.
            parent.StartCoroutine(PlayDelayedAirVortex());
            CameraController.ShakeCamera(0.3f, false);
            SetAudioStatus(true);
        }

        /// <summary>
        /// Update faces the current input every frame. Once FixedUpdate has passed the interval
        /// threshold, a skill input can cancel the spin. When movement is done, Update hands off to
        /// SlideState, carrying the latest input as the dash vector.
        /// </summary>
        public override void Update()
        {
            inputVector = GetInputVector(true, false, true);
            parent.FaceTarget(parent.transform.position + (Vector3)inputVector);

            if (intervalThresholdHit)
            {
                if (CancelToSkills(true))
                    return;
            }

            if (movementDone)
            {
                parent.movement.dashVector = inputVector;
                fsm.ChangeState(SlideState.staticID);
            }
        }

        public override void FixedUpdate()
        {
            // For the ultimate, this waits until ultStopwatch is no longer running. Then it plays
            // the spin and starts the hit timer one time; ultStarted stops it from starting again.
            if (isUltimate && !ultStarted)
            {
                if (ultStopwatch.IsRunning)
                    return;
                else
                {
                    ultStarted = true;
                    PlaySpinAnim();
                    hitStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, maxHitCount);
                }
            }

            if (movementDone == false)
            {
                currentAtk.transform.position = parent.attackOriginTrans.position;
                parent.movement.moveVector = inputVector;
                parent.movement.MoveToMoveVector();

                // Running keeps the attack collider on. Ready turns it off for that step and emits
                // dust, so the collider switches off once per interval and comes back on the next
                // Running step.
                switch (ChaosStopwatch.CheckInterval(hitStopwatchID))
                {
                    case StopwatchState.Running:
                        currentAtk.collider.enabled = true;
                        break;
                    case StopwatchState.Ready:
                        // Example: with 2 of 8 intervals left the ratio is 0.25, so cancelling
                        // opens once that ratio is at or below intervalThreshold.
                        intervalThresholdHit = (ChaosStopwatch.GetRemainingIntervals(hitStopwatchID) / (float)maxHitCount) <= intervalThreshold;
                        currentAtk.collider.enabled = false;

                        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(80, 0.25f, emitPosition: parent.transform.position);
                        break;
                    // Done stops the movement in this method and makes Update switch to
                    // SlideState.
                    case StopwatchState.Done:
                        movementDone = true;
                        SetAudioStatus(false);
                        break;
                    default:
                        break;
                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // Setting this flag keeps the pending coroutine from spawning effects after the state
            // has already ended.
            onExitCalled = true;
            parent.ToggleEnemyFloorCollisions(true);
            CleanUpObjects();
            SetAudioStatus(false);
        }

        private void InitSkillSettings()
        {
            // The ultimate returns early so the empowered or normal values below cannot overwrite
            // its settings.
            if (isUltimate)
            {
                duration = 2f;
                maxHitCount = 20;
                moveSpeedMod.modValue = 15f;
                return;
            }

            if (IsEmpowered)
            {
                duration = 1.25f;
                maxHitCount = 10;
                moveSpeedMod.modValue = 15f;
            }
            else
            {
                duration = 1f;
                maxHitCount = 8;
                moveSpeedMod.modValue = 12f;
            }
        }

        private void PlaySpinAnim()
        {
            // A negative x input plays the reversed spin; zero or positive x plays the normal
            // spin.
            if (inputVector.x < 0)
                parent.anim.Play("SpinReverse", -1, 0);
            else
                parent.anim.Play("Spin", -1, 0);
        }

        /// <summary>
        /// True starts the looping clip and a one-shot start sound. False stops the loop only if it
        /// is still playing, then clears it and plays the end sound. Because of that, calling it
        /// from both FixedUpdate's Done case and OnExit plays the end sound only once.
        /// </summary>
        private void SetAudioStatus(bool givenStatus)
        {
            if (givenStatus)
            {
                spinAudio = SoundManager.PlayAudioWithDistance("TornadoLoop", originTrans: parent.transform, maxDistFromListener: 24f, overridePitch: 1.2f);
                SoundManager.PlayAudioWithDistance("TornadoStart", parent.transform.position, maxDistFromListener: 24f, overridePitch: 1.2f);
            }
            else
            {
                if (spinAudio != null && spinAudio.isPlaying)
                {
                    spinAudio.Stop();
                    spinAudio = null;
                    SoundManager.PlayAudioWithDistance("TornadoEnd", parent.transform.position, maxDistFromListener: 24f);
                }
            }
        }

        private void CleanUpObjects()
        {
            // Each effect is checked for null: the ultimate never creates the first vortex and
            // twirl, and the second set exists only if the delayed coroutine ran.
            if (twirlEffect0 != null) twirlEffect0.Stop();
            if (twirlEffect1 != null) twirlEffect1.Stop();
            if (vortexEffect0 != null) vortexEffect0.Stop();
            if (vortexEffect1 != null) vortexEffect1.Stop();
            if (vortexEffect2 != null) vortexEffect2.Stop();

            parent.movement.moveSpeedStat.RemoveMod(skillID);
            if (currentAtkObj != null)
                Destroy(currentAtkObj);

            if (curVortex != null && curVortex.gameObject != null)
                Destroy(curVortex.gameObject);
        }

        /// <summary>
        /// After 0.15s, and only if the state has not exited, this spawns two more vortex effects
        /// and a twirl turned the opposite way from the first. The ultimate passes half the first
        /// Play argument used by the normal spin (3, 10 and 1 instead of 6, 20 and 2).
        /// </summary>
        private IEnumerator PlayDelayedAirVortex()
        {
            yield return new WaitForSeconds(0.15f);

            if (onExitCalled == false)
            {
                vortexEffect1 = PoolManager.GetPoolItem<ParticleEffect>("AirVortex");
                vortexEffect1.reqFollowTrans = true;
                vortexEffect1.Play(isUltimate ? 3f : 6f, parent.attackOriginTrans.position, VortexOverride, followTransform: parent.attackOriginTrans);
                vortexEffect2 = PoolManager.GetPoolItem<ParticleEffect>("AirVortex");
                vortexEffect2.reqFollowTrans = true;
                vortexEffect2.Play(isUltimate ? 10f : 20f, parent.attackOriginTrans.position, VortexOverrideBGWorld, followTransform: parent.attackOriginTrans);
                twirlEffect1 = PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect");
                twirlEffect1.reqFollowTrans = true;
                twirlEffect1.Play(isUltimate ? 1f : 2f, parent.attackOriginTrans.position, ParticleEffectOverrides.StartLifeTime0p25, followTransform: parent.attackOriginTrans, localEulerAngles: new Vector3(0f, 0f, -25f));
            }
        }
    }

    /// <summary>
    /// Hold-to-charge wind ball. The base class drives holding and release; this class starts the
    /// ball's charge at minCharge, adds one per AddProjectileCharge call and marks the ball as
    /// released when the skill executes.
    /// </summary>
    public class UseWindBall : ProjectileChargeAttackState
    {
        public static string staticID = "UseWindBall";
        private WindBall currentWB = null;

        public UseWindBall(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0f, 0.2f, 0.25f, 0.8f, 0.9f, 1f);
            projectilePrefab = WindBall.Prefab;
            ignoreAudioIsPlaying = true;

            holdRange = odPauseValue;
            minCharge = 5;
            maxCharge = 10;
            chargeTime = 0.2f;
        }

        public override Projectile CreateHoldProjectile()
        {
            // The cast depends on the base creating the hold projectile from projectilePrefab,
            // which the constructor sets to WindBall.Prefab.
            currentWB = (WindBall)base.CreateHoldProjectile();
            currentWB.currentCharge = minCharge;
            currentWB.maxCharge = maxCharge;
            currentWB.baseDamage = 5;
            return currentWB;
        }

        public override void HandlePostStopwatch()
        {
            // Each time the post stopwatch has elapsed, it is restarted at 0.1s and the charge
            // sound plays, so the sound repeats about every 0.1s while this is polled.
            if (ChaosStopwatch.Check(postStopwatchID))
            {
                postStopwatchID = ChaosStopwatch.Begin(0.1f);
                PlayChargeEffects();
            }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            // currentWB stays null when no hold projectile was created, so this check covers that
            // case.
            if (currentWB != null)
                currentWB.released = true;
            // Fifteen dust particles burst in the direction opposite the throw, from half a unit
            // in front of the player along the input.
            PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(15, Globals.GetRotationVector(-inputVector).z, 12f, emitPosition: parent.transform.position + ((Vector3)(inputVector * 0.5f)));
            CameraController.ShakeCamera(0.25f, false);
        }

        public override void PlayChargeEffects()
        {
            SoundManager.PlayAudioWithDistance("WindCircle", parent.transform.position);
        }

        public override void AddProjectileCharge()
        {
            if (currentWB != null)
                currentWB.currentCharge += 1;
        }
    }

    /// <summary>
    /// Buff that gives an evade override while the player is moving. When empowered at buff start,
    /// it also adds a movement speed mod and a fall-ignore mod, and turns off the fall-prevention
    /// collider.
    /// </summary>
    public class UseWindDefense : UseBuffSkill
    {
        public static string staticID = "UseWindDefense";
        /// <summary>
        /// The effect prefab is loaded from the bundle on first access and then cached in this
        /// static field for every instance.
        /// </summary>
        private static GameObject _effectPrefab = null;
        private ParticleEffect currentEffect = null;
        public static ParticleSystemOverride evadeEffectOverride = new ParticleSystemOverride
        {
            radius = 0.75f,
            startColor = new Color(1f, 1f, 1f, 0.33f)
        };
        /// <summary>
        /// These mods are static, shared across instances and identified by staticID; Modify
        /// applies one with true and removes it with false.
        /// </summary>
        private static BoolVarStatMod FallMod = new BoolVarStatMod(staticID, true, VarStatModQueue.Priority.Max);
        private static NumVarStatMod EvadeMod = new NumVarStatMod(staticID, 1f, 0, VarStatModType.Override);
        private static NumVarStatMod MoveMod = new NumVarStatMod(staticID, 0.4f, VarStatModQueue.Priority.Max);

        /// <summary>
        /// evadeStatus records whether the mods are applied right now. empStatus stores IsEmpowered
        /// from buff start, so removal uses the same branch that applied the mods.
        /// </summary>
        private bool evadeStatus = false;
        private bool empStatus = false;
        private SkillState checkState = null;

        public static GameObject EffectPrefab
        {
            get
            {
                if (_effectPrefab == null)
                    _effectPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/Air/WindBallSmallEffect.prefab");
                return _effectPrefab;
            }
        }

        private bool ParentIsMoving
        {
            get
            {
                // Counts as moving when the current state is a basic or movement SkillState, or
                // when its name is this state's name, "Run" or SlideState.
                checkState = fsm.currentState as SkillState;
                if (checkState != null && (checkState.isBasic || checkState.isMovementSkill))
                    return true;

                return fsm != null && (fsm.currentStateName == name || fsm.currentStateName == "Run" || fsm.currentStateName == SlideState.staticID);
            }
        }

        public UseWindDefense(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            whileStopwatch.SetDelay(0.125f);
        }

        public override void SetBuffStatus(bool givenStatus)
        {
            base.SetBuffStatus(givenStatus);
            // Clearing evadeStatus on both start and end means the first WhileBuffActive after
            // starting applies the mods if the player is already moving.
            evadeStatus = false;

            if (givenStatus)
            {
                empStatus = IsEmpowered;
                parent.overheadPrompt.PlayShakeAnalog(2f);
                SoundManager.PlayAudioWithDistance("WindArrowStart", currentPosition);
                SoundManager.PlayAudioWithDistance("TornadoEnd", currentPosition, overridePitch: Random.Range(0.25f, 0.85f));
                PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 0.5f, emitPosition: currentPosition);
                PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(particleCount: 5, position: attackPosition, overrides: ParticleEffectOverrides.StartSpeed1p5);
            }
            else
            {
                // Passing true takes the branch that removes the move and fall mods and turns the
                // fall-prevention collider back on. ToggleMods may create currentEffect, which is
                // why it is stopped and destroyed one second later just below.
                ToggleMods(false, true);
                parent.overheadPrompt.HidePrompt(string.Empty);

                if (currentEffect != null)
                {
                    currentEffect.Stop();
                    if (currentEffect.gameObject != null)
                        Object.Destroy(currentEffect.gameObject, 1f);
                    currentEffect = null;
                }

                PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(6, attackPosition);
                SoundManager.PlayAudioWithDistance("TornadoEnd", currentPosition, overridePitch: Random.Range(0.25f, 0.85f));
            }
        }

        public override void WhileBuffActive()
        {
            base.WhileBuffActive();

            // The mods are applied or removed only when the moving state changes, not on every
            // tick. While evading, a wind sound with a random pitch plays on each call.
            if (evadeStatus)
            {
                SoundManager.PlayAudioWithDistance("WindCircle", parent.transform.position, overridePitch: Random.Range(0.9f, 1.1f));

                if (!ParentIsMoving)
                {
                    evadeStatus = false;
                    ToggleMods(false, empStatus);
                }
            }
            else
            {
                if (ParentIsMoving)
                {
                    evadeStatus = true;
                    ToggleMods(true, empStatus);
                }
            }
        }

        private void ToggleMods(bool givenStatus, bool givenEmpStatus)
        {
            // The evade mod is always switched; the move and fall mods are switched only in the
            // empowered branch.
            if (parent.health != null)
            {
                parent.health.evadeStat.Modify(EvadeMod, givenStatus);
            }

            if (givenEmpStatus)
            {
                if (parent.movement != null)
                {
                    parent.movement.moveSpeedStat.Modify(MoveMod, givenStatus);
                }
                parent.fall.ignoreFall.Modify(FallMod, givenStatus);
                parent.TogglePreventFallCollider(!givenStatus);
            }
            else
            {
                if (parent.movement != null)
                {
                    parent.movement.moveSpeedStat.Modify(MoveMod, false);
                }
                parent.fall.ignoreFall.Modify(FallMod, false);
                parent.TogglePreventFallCollider(true);
            }

            parent.ToggleEnemyFloorCollisions(!givenStatus);

            // The effect is created once and reused. Turning it on emits a 30-particle burst, then
            // plays it following the hurt box.
            if (currentEffect == null)
                currentEffect = Globals.ChaosInst<ParticleEffect>(EffectPrefab, givenPosition: parent.hurtBoxTransform.position);

            if (givenStatus)
            {
                currentEffect.Emit(30, overrides: evadeEffectOverride);
                currentEffect.followTransform = parent.hurtBoxTransform;
                currentEffect.Play(overrides: evadeEffectOverride);
            }
            else
                currentEffect.Stop();
        }
    }

    /// <summary>
    /// Fires a WindFalcon. Empowerment raises hits from 5 to 7 and speed from 24 to 28. The
    /// ultimate starts a 99s cooldown, disables the projectile on hit and blocks self-transition
    /// and repeating.
    /// </summary>
    public class UseWindFalcon : ProjectileAttackState
    {
        public static string staticID = "UseWindFalcon";
        private WindFalcon currentWF = null;
        private int hitCount = 5;
        private float flySpeed = 24f;

        public UseWindFalcon(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            isProjectileSkill = false;
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.5f, 0.7f, 1f);
            InitChargeSkillSettings(3, 0f, skillData, this);
        }

        /// <summary>
        /// hitCount and flySpeed are recomputed every time empowerment changes; the field defaults
        /// match the non-empowered values.
        /// </summary>
        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);

            if (IsEmpowered)
            {
                hitCount = 7;
                flySpeed = 28f;
            }
            else
            {
                hitCount = 5;
                flySpeed = 24f;
            }
        }

        public override string OnEnterAnimStr => isUltimate ? parent.PBAoEAnimStr : parent.NextHandAnimStr;

        public override void OnEnter()
        {
            base.OnEnter();

            // Non-ultimate casts turn self-transition and repeating back on, because an earlier
            // ultimate cast turned them off on this same state.
            if (isUltimate)
            {
                StartCooldownTimer(99f, true);
                allowSelfTransition = false;
                allowRepeating = false;
            }
            else
            {
                allowSelfTransition = true;
                allowRepeating = true;
            }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // The falcon spawns half a unit ahead of the attack origin along the input and is
            // rotated to face it. The Vector2 cast drops z before the offset is added.
            currentWF = (WindFalcon)CreateProjectile(WindFalcon.Prefab, (Vector3)((Vector2)parent.attackOriginTrans.position + inputVector * 0.5f), Globals.GetRotationQuaternion(inputVector));
            currentWF.maxHits = hitCount;
            currentWF.moveSpeed = flySpeed;
            currentWF.disableOnHit = isUltimate;
            currentWF.isUltimate = isUltimate;
            FireProjectile(currentWF, inputVector);
        }
    }

    public partial class UseWindSlam : BaseJumpState
    {
        private WindSlam currentWS = null;

        /// <summary>
        /// The audio stopwatch is built with a 0.055s delay.
        /// </summary>
        private ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.055f);
        private bool atkQueued = false;
        private bool firstFrame = false;
        private bool fallAnimPlayed = false;
        private int empStopwatchID = -1;
        private float calcDelay = 0.01f;
        private int empCounter = 0;
        private bool empCompleted = false;
        private float calcPitch = 0;

        private Vector2 ultStartPos = Vector2.zero;
        private Vector2 ultEndPos = Vector2.zero;
        private int ultCounter = 0;
        private bool ultInProgress = false;
        /// <summary>
        /// The ultimate jump count starts at 4.
        /// </summary>
        private int ultJumpCount = 4;
        private Vector3 camStartPos = Vector3.up;

        public UseWindSlam(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer)
        {
            hasSignatureVariant = true;
            isMeleeSkill = true;
            applyStopElementStatus = true;
            SetAnimTimes(0f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
            jumpRange = 0f;
            jumpTime = 0.5f;
            jumpHeight = 4f;
            jumpBalance = 0.5f;
            landingDelay = 0.25f;
        }

        public override void OnEnter()
        {
            // The base entry runs first, then the skill executes, then the jump is set up.
            BaseOnEnter();
            base.ExecuteSkill();
            SetOnEnterVars();
        }

        private void SetOnEnterVars()
        {
            // The first ultimate jump (ultCounter 0) sets short jump and landing timings. It
            // records a start point and an end point up to 6 units along the input, stopped by
            // walls and obstacles, then locks the camera and creates the opening WindSlam. When
            // ultCounter is nonzero, input and timings are left as they are.
            if (isUltimate)
            {
                if (ultCounter == 0)
                {
                    inputVector = GetInputVector();
                    jumpTime = 0.1f;
                    landingDelay = 0.1f;

                    ultStartPos = parent.transform.position;
                    ultEndPos = Globals.GetSafeLinecastVector(ultStartPos, inputVector, 6f, ChaosCollisions.layerAllWallAndObst);
                    ultInProgress = true;
                    SetCameraLock(true);
                    CreateWindSlam(parent.attackOriginTrans.position, 2);
                }
            }
            else
            {
                // A normal slam reads fresh input and restores the 0.5s jump and 0.25s landing
                // timings, which an ultimate may have shortened.
                inputVector = GetInputVector();
                jumpTime = 0.5f;
                landingDelay = 0.25f;
            }

            SetThrowValues();
            startPosition = parent.transform.position;
            parent.spriteRenderer.sortingLayerName = "UI";
            // The throw target comes from a linecast from startPosition along inputVector for
            // jumpRange, against walls and obstacles, so the landing point stops short of them.
            parentThrow.ThrowToTargetVector(Globals.GetSafeLinecastVector(startPosition, inputVector, this.jumpRange, ChaosCollisions.layerAllWallAndObst));
            landingStopwatch.SetDelay(landingDelay);
            SoundManager.PlayAudioWithDistance("StandardJump", startPosition);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50, emitPosition: startPosition);
            hasLanded = false;
            collidersEnabled = false;
            // Removing the handler before adding it keeps OnLanding registered only once, even
            // after repeated entries.
            parentThrow.onLandingEventHandlers -= OnLanding;
            parentThrow.onLandingEventHandlers += OnLanding;
            ToggleObjects(false);

            parent.anim.PlayDirectional(parent.JumpAnimStr);
            startPosition = parent.transform.position;
            SoundManager.PlayWithDistAndSPR("StandardJump", startPosition);
            atkQueued = false;
            firstFrame = true;
            fallAnimPlayed = false;

            // The wind pillar plays Swirl at 0.7 speed, starting a third of the way into the clip.
            Animator windPillar = this.ChaosInst<Animator>(TornadoKick.WindPillarPrefab, startPosition);
            windPillar.speed = 0.7f;
            windPillar.Play("Swirl", -1, 0.33f);
            calcPitch = 0.15f;
        }
    }
    #endregion
}
