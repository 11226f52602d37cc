/*
 * Runs a knight enemy whose state machine mixes shared movement and combat states with three
 * lightning skills: a forward blast, a timed shield that strikes back when hurt, and a charging
 * dash. The outer class builds the machine and provides a helper pair that plays a pooled
 * "LightningField" particle effect attached to a transform and stops it only while it still
 * follows that transform. Each skill state keeps its own handle to that effect, creating it during
 * windup or execution and stopping it on execution or exit. The shield state runs a coroutine on
 * the knight that outlives the state itself, and that coroutine applies a knockback modifier which
 * its normal end removes.
 */
using UnityEngine;

public class ThunderKnight : Knight {
    private ParticleEffect tempLF;
    /// <summary>
    /// One shared override set to local simulation space; CreateLF rewrites its radius before every
    /// Play, so each effect receives the radius of the call that created it.
    /// </summary>
    private ParticleSystemOverride lfOverride = new ParticleSystemOverride {simulationSpace = ParticleSystemSimulationSpace.Local};

    public override void InitFSM() {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        attackSkillID = "ThunderKnightAttack";

        fsm.AddState(new IdleState("Idle", fsm, this) { multiAnimIdle = true });
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new SurroundState("Surround", fsm, this));
        fsm.AddState(new AttackState("Attack", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        fsm.AddState(new DashState("Dash", fsm, this, 0, 10, 0f, 16f, 0.35f, true) { allowReset = true, dashOverPits = true, onlyDashOverPits = true, castingAnimName = "Dash" });

        // The numbers pass straight to SkillState as requirement, priority, minimum and maximum
        // range, and cooldown, following the nested constructors' parameter names; for example,
        // the boom skill gets requirement 0, priority 7, range 0 to 3.5 and cooldown 7.5. The
        // shield uses alertRadius as its maximum.
        fsm.AddState(new ThunderKnightThunderBoomState("ThunderKnightThunderBoom", fsm, this, 0, 7, 0f, 3.5f, 7.5f));
        fsm.AddState(new ThunderKnightThunderShieldState("ThunderKnightThunderShield", fsm, this, 1, 5, 0f, alertRadius, 8f));
        fsm.AddState(new ThunderKnightThunderChargeState("ThunderKnightThunderCharge", fsm, this, 2, 9, 0f, 4.5f, 7f));

        // Called last, so the default state is already registered when the machine enters it.
        fsm.ChangeState(fsm.defaultStateName, false);
    }

    /// <summary>
    /// Returns null for a null transform; otherwise it plays a pooled field at the transform's
    /// position that follows it. tempLF is only scratch space, so each caller must keep the
    /// returned reference itself.
    /// </summary>
    private ParticleEffect CreateLF(Transform givenTrans, float givenRadius, float givenCount) {
        if (givenTrans == null) return null;
        lfOverride.radius = givenRadius;
        tempLF = PoolManager.GetPoolItem<ParticleEffect>("LightningField");
        tempLF.Play(givenCount, givenTrans.position, lfOverride, null, givenTrans, null, 0f, true);
        return tempLF;
    }

    /// <summary>
    /// Stopping only when the effect still follows the given transform leaves alone a handle whose
    /// effect now follows something else. A null handle does nothing, which lets callers stop
    /// freely after clearing.
    /// </summary>
    private void StopLF(ParticleEffect givenEffect, Transform givenTrans) {
        if (givenEffect != null && givenTrans != null && givenEffect.followTransform == givenTrans) {
            givenEffect.Stop();
        }
    }

    /// <summary>
    /// Holds a forehand windup, then lunges along targetVector and spawns a ThunderBoom ahead of
    /// the knight.
    /// </summary>
    public class ThunderKnightThunderBoomState : SkillState {
        private ThunderBoom currentTB;
        private ParticleEffect currentLF;
        private bool firstFrame;

        private ThunderKnight parent;

        public ThunderKnightThunderBoomState(string newName, FSM newFSM, ThunderKnight newEnt, int newReq, int newPriority, 
        float newMin, float newMax, float newCD)
        : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true) {
            parent = newEnt;
        }

        public override void OnEnter() {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("Forehand", -1, 0f);
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime, false, 0f, 0, 0);
            firstFrame = true;
        }

        public override void WindupUpdate() {
            // The first windup frame creates the hand field and sound; each later frame replays
            // Forehand at time 0, which pins the animation in its windup pose.
            if (firstFrame) {
                firstFrame = false;
                currentLF = parent.CreateLF(parent.leftHandTrans, 0.25f, 20f);
                SoundManager.PlayWithDistAndSPR("BallLightningLoop", parent.transform.position);
            } else {
                parent.anim.Play("Forehand", -1, 0f);
            }
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            parent.StopLF(currentLF, parent.leftHandTrans);
            currentLF = null;

            // Starting at 80 percent of Forehand shows the swing at once instead of replaying the
            // windup.
            parent.anim.Play("Forehand", -1, 0.8f);
            CameraController.ShakeCamera(0.18f);
            DeactivatePowerUpEffect();
            parent.movement.moveVector = targetVector;
            parent.movement.MoveToMoveVector(8f, false);
            CreateThunderBoom();
        }

        /// <summary>
        /// Also stops a field created during windup when the state is left before ExecuteSkill
        /// runs; after execution currentLF is already null, so this does nothing.
        /// </summary>
        public override void OnExit() {
            base.OnExit();
            parent.StopLF(currentLF, parent.leftHandTrans);
            currentLF = null;
        }

        private void CreateThunderBoom() {
            // Placed 1.5 units ahead along targetVector and turned to face it: a hurtbox at (2,3)
            // with targetVector (1,0) gives (3.5,3).
            currentTB = ChaosInst<ThunderBoom>(ThunderBoom.Prefab, (Vector2)parent.hurtBoxTransform.position + targetVector * 1.5f, 
            Globals.GetRotationQuaternion(targetVector));
            currentTB.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentTB.attack.knockbackOverwriteVector = targetVector;
            currentTB.atkVector = targetVector;
        }
    }

    /// <summary>
    /// Grants a shield lasting up to 4 seconds; being hurt during that time ends the shield early
    /// and sets off a delayed blast around the knight.
    /// </summary>
    public class ThunderKnightThunderShieldState : SkillState {
        private NumVarStatMod kbMod;
        /// <summary>
        /// Its delay is reset to twice the windup in OnEnter, and the coroutine uses it both as the
        /// blast delay and as the length of the post-hurt phase.
        /// </summary>
        private ChaosQuickStopwatch burstStopwatch = new ChaosQuickStopwatch(1f);
        private ChaosQuickStopwatch shieldStopwatch = new ChaosQuickStopwatch(4f);
        private bool shieldActive;
        private float attackRadius = 3f;
        private ThunderBlast currentTB;
        private ParticleEffect currentLF;

        private ThunderKnight parent;

        public ThunderKnightThunderShieldState(string newName, FSM newFSM, ThunderKnight newEnt, int newReq, int newPriority,
        float newMin, float newMax, float newCD)
        : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true) {
            parent = newEnt;
            // A multiplicative -0.75 modifier on the knockback stat, applied while the shield
            // coroutine runs.
            kbMod = new NumVarStatMod(skillID, -0.75f, 10, VarStatModType.Multiplicative);
        }

        public override bool IsReady() {
            // The coroutine continues after this state exits, so this check keeps the skill from
            // being chosen again while an earlier shield is still up.
            return shieldActive ? false : base.IsReady();
        }

        public override void OnEnter() {
            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play("ChargeAlt", -1, 0f);
            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime, false, 0f, 0, 0);
            // With a windup of 0.5 seconds, for example, the blast delay becomes 1.0 second.
            burstStopwatch.SetDelay(windupTime * 2f, false);
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
			Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, parent.transform.position).spawnBurnMark = false;
            CameraController.ShakeCamera(0.25f);
            // Any field still held is stopped before the larger body field replaces it.
            parent.StopLF(currentLF, parent.hurtBoxTransform);
            currentLF = parent.CreateLF(parent.hurtBoxTransform, 1f, 5f);
            // Runs on the knight rather than the state, so it goes on after the FSM leaves this
            // state.
            parent.StartCoroutine(CreateThunderShield());
        }

        public System.Collections.IEnumerator CreateThunderShield() {
            shieldActive = true;
            parent.health.knockbackModifierStat.Modify(kbMod);
            ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.5f);
            shieldStopwatch.IsRunning = true;

            // The Hurt branch does not yield: it stops the shield stopwatch, so the loop ends in
            // that same frame and the burst phase begins. The Dead branch ends the coroutine at
            // once.
            while (shieldStopwatch.IsRunning) {
                if (parent == null) {
                    yield break;
                } else if (parent.fsm.currentStateName == "Dead") {
                    parent.StopLF(currentLF, parent.hurtBoxTransform);
                    yield break;
                } else if (parent.fsm.currentStateName == "Hurt") {
                    shieldStopwatch.IsRunning = false;
                    burstStopwatch.IsRunning = true;
                    CreateThunderBlast(parent.transform.position, burstStopwatch.Delay, attackRadius);
                    parent.StopLF(currentLF, parent.hurtBoxTransform);
                    currentLF = null;
                } else {
                    // The loop sound restarts each time the 0.5-second audio stopwatch is no
                    // longer running.
                    if (!audioStopwatch.IsRunning) {
                        audioStopwatch.IsRunning = true;
                        SoundManager.PlayWithDistAndSPR("BallLightningLoop", parent.transform.position);
                    }
                    yield return null;
                }
            }

            // During the burst phase the loop sound repeats every 0.125 seconds.
            audioStopwatch.SetDelay(0.125f, true);

            while (burstStopwatch.IsRunning) {
                if (!audioStopwatch.IsRunning) {
                    audioStopwatch.IsRunning = true;
                    SoundManager.PlayWithDistAndSPR("BallLightningLoop", parent.transform.position, 1.15f);
                }
                yield return null;
            }

            // Cleanup and cooldown happen here, at the end of the coroutine, not when the state
            // exits.
            shieldActive = false;

            if (parent != null) {
                parent.StopLF(currentLF, parent.hurtBoxTransform);
                currentLF = null;
                parent.health.knockbackModifierStat.Modify(kbMod, false);
                StartCooldown();
            }
        }

        /// <summary>
        /// The blast is parented to the knight with the given delay and radius, and a casting
        /// circle with the same delay and radius is drawn under it. The circle's local rotation is
        /// then reset to zero.
        /// </summary>
        private void CreateThunderBlast(Vector2 givenPosition, float givenDelay, float givenRadius) {
            if (parent == null) return;
            currentTB = Globals.ChaosInst<ThunderBlast>(ThunderBlast.Prefab, parent.transform, (Vector3)givenPosition);
            currentTB.SetSkillData(parent.skillCategory, skillID, 1);
            currentTB.delayTime = givenDelay;
            currentTB.atkRadius = givenRadius;
            var currentCC = CastingCirclePool.Spawn("Draw", givenPosition, true, currentTB.gameObject, true, true, givenDelay, givenRadius, 0f, CastingCircle.enemyColor, 0f);
            currentCC.transform.localEulerAngles = Vector3.zero;
        }
    }

    /// <summary>
    /// Shows a warning line during windup, then dashes fast along targetVector with a hit circle
    /// carried along. Striking an entity ends the dash early and adds a lightning burst.
    /// </summary>
    public class ThunderKnightThunderChargeState : SkillState {
        private Attack currentATK;
        private ParticleEffect currentLF;
        private Vector2 currentPosition;
        private NumVarStatMod dashSpeedMod;
        private NumVarStatMod dashDurationMod;
        private bool dashStarted;
        private bool dashCompleted;
        private bool targetHit;

        private ThunderKnight parent;

        public ThunderKnightThunderChargeState(string newName, FSM newFSM, ThunderKnight newEnt, int newReq, int newPriority, 
        float newMin, float newMax, float newCD)
        : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true) {
            parent = newEnt;
            // Override modifiers at 55 speed and 0.1 duration; OnExit removes them by skillID.
            dashSpeedMod = new NumVarStatMod(newName, 55f, 10, VarStatModType.OverrideWithMods);
            dashDurationMod = new NumVarStatMod(newName, 0.1f, 10, VarStatModType.OverrideWithMods);
        }

        public override void OnEnter() {
            base.OnEnter();
            parent.anim.Play("LungeWindup");
            parent.movement.EndMovement();
            parent.movement.dashVector = targetVector;
            parent.movement.moveVector = targetVector;
            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime, false, 0f, 0, 0);

            currentPosition = parent.hurtBoxTransform.position;
            // The warning runs from the hurtbox to 5.5 units along targetVector over the windup:
            // from (0,0) with targetVector (0,1) it ends at (0,5.5).
            ChaosInst<LightningWarning>(LightningWarning.Prefab, currentPosition).Init(currentPosition, currentPosition + targetVector * 5.5f, windupTime);
            currentLF = parent.CreateLF(parent.hurtBoxTransform, 1f, 40f);
            SoundManager.PlayWithDistAndSPR("LightningBurst", currentPosition, 1.2f);
            // Floor contact stays off for the whole skill and is restored only in OnExit.
            parent.ToggleFloorContact(false);
            targetHit = false;
            dashStarted = false;
            dashCompleted = false;
        }

        public override void ExecuteSkill() {
            // The dashStarted guard makes dash setup run once even though this method is reached
            // again; base.ExecuteSkill runs only once dashCompleted is set by FixedUpdate or
            // OnTargetHit.
            if (!dashStarted) {
                dashStarted = true;
                parent.anim.Play("Dash");
                DeactivatePowerUpEffect();
                CameraController.ShakeCamera(0.14f);
                currentATK = ChaosInst<Attack>(Attack.CirclePrefab, (Vector2)parent.hurtBoxTransform.position);
                currentATK.SetAttackInfo(parent.skillCategory, skillID, 1);
                currentATK.knockbackOverwriteVector = targetVector;
                currentATK.transform.localScale *= 2f;
                // Removing the handler before adding it keeps it from being subscribed twice.
                currentATK.entityCollisionEventHandlers -= OnTargetHit;
                currentATK.entityCollisionEventHandlers += OnTargetHit;
                parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
                parent.movement.dashDurationStat.AddMod(dashDurationMod);
                // Setting dashTimer directly makes the dash last the overridden 0.1 seconds.
                parent.movement.dashTimer = dashDurationMod.modValue;
                SoundManager.PlayWithDistAndSPR("BallLightningEnd", parent.transform.position, 1.2f);
            }
            if (dashCompleted) {
                base.ExecuteSkill();
                parent.StopLF(currentLF, parent.hurtBoxTransform);
                currentLF = null;
                // The extra burst happens only when OnTargetHit set targetHit, not when the dash
                // ended by itself.
                if (targetHit) LightningBurst.CreateBurst(parent.hurtBoxTransform.position, parent.skillCategory, skillID, 2, 2f, false);
            }
        }

        /// <summary>
        /// Advances the dash each physics step until DashToTarget reports completion, then stops
        /// movement and removes the hit circle.
        /// </summary>
        public override void FixedUpdate() {
            if (dashStarted && !dashCompleted) {
                if (parent.movement.DashToTarget()) {
                    dashCompleted = true;
                    parent.movement.MoveToMoveVector(0f);
                    DestroyAttackCircle();
                    parent.anim.Play("AttackRight", -1, 1f);
                }
            }
        }

        /// <summary>
        /// Keeps the hit circle on the hurtbox after movement has run each frame.
        /// </summary>
        public override void LateUpdate() {
            if (dashStarted && !dashCompleted && currentATK != null) {
                currentATK.transform.position = parent.hurtBoxTransform.position;
            }
        }

        /// <summary>
        /// Runs on every way out of the state, so floor contact, the dash modifiers, the hit circle
        /// and the field are all cleaned up even if the dash is cut short.
        /// </summary>
        public override void OnExit() {
            base.OnExit();
            parent.ToggleFloorContact(true);
            parent.movement.dashSpeedStat.RemoveMod(skillID);
            parent.movement.dashDurationStat.RemoveMod(skillID);
            DestroyAttackCircle();
            parent.StopLF(currentLF, parent.hurtBoxTransform);
            currentLF = null;
        }

        /// <summary>
        /// Safe to call repeatedly: it returns on null, unhooks the handler before destroying, and
        /// clears the reference.
        /// </summary>
        private void DestroyAttackCircle() {
            if (currentATK == null) return;
            currentATK.entityCollisionEventHandlers -= OnTargetHit;
            if (currentATK.gameObject != null) Destroy(currentATK.gameObject);
            currentATK = null;
        }

        private void OnTargetHit(Entity givenEnt) {
            // Only the first hit on a non-Destructible entity counts; later or null hits are
            // ignored.
            if (targetHit || givenEnt == null || givenEnt is Destructible) return;
            targetHit = true;
            dashCompleted = true;
            DestroyAttackCircle();
            parent.anim.Play("SwordPlant", -1, 0f);
            parent.movement.EndMovement();
            // The windup stopwatch is restarted with 0.25 seconds after the sword-plant hit.
            windupStopwatchID = ChaosStopwatch.Begin(0.25f, false, 0f, 0, 0);
        }
    }
}
