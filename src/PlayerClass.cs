/*
 * Base states for projectile skills, each layer extending the one before. ProjectileAttackState
 * spawns projectiles at the attack origin, stamps attack info on them and launches them. The hold
 * state keeps one projectile at a hold point while the button is down, fires it on release and
 * resets it on cancel, starting the cooldown only then. The charge state adds interval charging
 * with a cast bar and looping audio. The chain state fires one projectile per shot interval and
 * spends one cooldown charge per shot, keeping the cooldown paused during the volley.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

// Script used to manage Chaos Wizard character.
// Refer to Entity.cs for overall Character Controller.
public partial class Player : Entity {
    #region Skill States
    #region Base Skill States
    // <summary> Playes skill execution events with INPUT stats. </summary>
    public class ProjectileAttackState : SkillState {
        /// <summary>
        /// Holds only the most recent projectile and is overwritten on each CreateProjectile call.
        /// </summary>
        private Projectile newProjectile;

        public ProjectileAttackState(string newName, FSM newFSM, Player newPlayer) : base(newName, newFSM, newPlayer) {
            isProjectileSkill = true;
        }

        public GameObject GetPrefabResource (string str) {
            return ChaosBundle.Get("Assets/Prefabs/Projectiles/" + str + ".prefab");
        }

        /// <summary>
        /// The position is cast through Vector2, so z is always 0. By default the projectile spawns
        /// at the attack origin with no rotation, under the player's parent transform, and gets
        /// attack info.
        /// </summary>
        public virtual Projectile CreateProjectile(GameObject prefab, Vector3? givenPosition = null, Quaternion? givenQuaternion = null, Transform parentTrans = null, bool setAtkInfo = true) {
            newProjectile = Projectile.CreateProjectile(parent, prefab,
                (Vector3)(Vector2)(givenPosition ?? parent.attackOriginTrans.position),
                givenQuaternion ?? Quaternion.identity,
                parentTrans ?? parent.transform.parent);
            if (setAtkInfo) { SetProjectileAtkInfo (newProjectile); }
            return newProjectile;
        }

        public virtual void FireProjectile(Projectile projectile, Vector2 moveVector,
            bool setKnockbackVector = true, float newMoveSpeed = 0f, float newFlyTime=0f, string audioString = "", bool setAtkInfo = false) {
            // Moving the projectile to the scene root means a held projectile no longer follows
            // its former parent.
            projectile.transform.SetParent(null);
            if (setAtkInfo) { SetProjectileAtkInfo(projectile); }
            projectile.moveVector = moveVector;
            if (setKnockbackVector) { projectile.attackBox.knockbackOverwriteVector = moveVector; }
            if (newMoveSpeed != 0f) { projectile.moveSpeed = newMoveSpeed; }
            // A zero move speed or fly time keeps the projectile's existing value. A fly time of
            // 0.2 gives a life time of 0.4.
            if (newFlyTime != 0f) { projectile.flyTime = newFlyTime; projectile.lifeTime = newFlyTime * 2f; }
            projectile.RefreshFlightTime();
            if (audioString != string.Empty) { audioString.PlayWithDistAndSPR(projectile.transform.position); }
        }

        public virtual void SetProjectileAtkInfo (Projectile projectile) {
            // Attack info comes from the current level and ultimate flag, so it must be set after
            // they change; damage is then recalculated.
            projectile.attackBox.SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);
            projectile.UpdateCalculatedDamage(true);
        }
    }

    // <summary> Playes skill execution events with INPUT stats. </summary>
    public class ProjectileHoldAttackState : ProjectileAttackState {
        public GameObject projectilePrefab;
        public Projectile currentProjectile = null;
        public bool updateRotation = false;
        public float holdRange = 1f;
        public string fireAudioID = string.Empty;
        public bool recenterOnRelease = true;

        public ProjectileHoldAttackState(string newName, FSM newFSM, Player newPlayer) : base(newName, newFSM, newPlayer) {
            // The cooldown is not started on entry; ExecuteSkill or OnExit starts it.
            disableStartCooldown = true;
            isHoldSkill = true;
        }

        public override string OnEnterAnimStr {
            get { return parent.ChargeAnimStr; }
        }
        public override string OnHoldAnimStr {
            get { return parent.ChargeAnimStr; }
        }
        /// <summary>
        /// Adds the facing vector times holdRange; for example, facing right with range 1 places
        /// the projectile one unit to the right of the attack origin.
        /// </summary>
        public virtual Vector2 HoldPosition {
            // Adds the facing vector times holdRange, e.g. facing right with range 1 places
            // the projectile one unit to the right of the attack origin.
            get { return (Vector2)parent.attackOriginTrans.position + Entity.GetFacingDirectionVector (parent.facingDirection) * holdRange; }
        }

        public override void OnEnter() {
            base.OnEnter();
            CreateHoldProjectile();
        }

        public override void Update() {
            // If the held projectile is gone, the state only tries to leave and skips the base
            // update for that frame.
            if (currentProjectile == null) {
                ExitToSkillOrRunOrIdle();
                return;
            }
            base.Update();
        }

        public override void HandleHoldButton() {
            base.HandleHoldButton();
            if (currentProjectile == null) { return; }

            currentProjectile.RefreshFlightTime();
            currentProjectile.transform.position = HoldPosition;
            if (updateRotation) {
                currentProjectile.transform.localEulerAngles = Globals.GetRotationVector(inputVector);
            }
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            // The cooldown and the forehand animation start on release even when no projectile
            // exists.
            StartCooldownTimer(-1f, true);
            parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animExecTime);
            if (currentProjectile == null) { return; }
            if (updateRotation) { currentProjectile.isPointedAtMoveVector = false; }
            // Recentering happens before launch, so the shot starts from the attack origin rather
            // than from the hold point.
            if (recenterOnRelease) { currentProjectile.transform.position = parent.attackOriginTrans.position; }
            FireProjectile(currentProjectile, inputVector, audioString:fireAudioID);
        }

        public override void OnExit() {
            // A cancel before release resets the projectile and still starts the cooldown.
            if (!skillExecuted && currentProjectile != null) {
                currentProjectile.ResetProjectile();
                StartCooldownTimer(-1f, true);
            }
            base.OnExit();
        }

        public virtual Projectile CreateHoldProjectile() {
            return currentProjectile = CreateProjectile(projectilePrefab, (Vector3)HoldPosition,
                updateRotation ? Globals.GetRotationQuaternion(inputVector) : Quaternion.identity);
        }
    }

    // <summary> Playes hold skill execution events with INPUT stats. </summary>
    public class ProjectileChargeAttackState : ProjectileHoldAttackState {
        public float calcChargeTime;
        public int maxCharge = 10;
        public int minCharge = 5;
        public float chargeTime = 0.2f;
        public bool lowerChargeTimeOnEmpower = true;
        public bool useCastBar = true;
        public string chargeAudioID = string.Empty;
        public AudioSource chargeAudioSource;
        public bool ignoreAudioIsPlaying;
        public int chargeStopwatchID;
        public bool fullyCharged;
        public int postStopwatchID;

        public ProjectileChargeAttackState(string newName, FSM newFSM, Player newPlayer) : base(newName, newFSM, newPlayer) { }

        public override void OnEnter() {
            // Empowering halves the interval, for example from 0.2 s to 0.1 s.
            calcChargeTime = (lowerChargeTimeOnEmpower && IsEmpowered) ? chargeTime * 0.5f : chargeTime;
            base.OnEnter();
            // This is computed after base.OnEnter has created the hold projectile, so a minCharge
            // change made in a subclass's CreateHoldProjectile is included. The cast bar lasts
            // calcChargeTime × (maxCharge − minCharge), for example 0.2 × 5 = 1 s.
            fullyCharged = (maxCharge - minCharge) <= 0;
            if (useCastBar && !fullyCharged) {
                var castStopwatchID = ChaosStopwatch.Begin(calcChargeTime * (maxCharge - minCharge));
                parent.hud.castBar.StartCast(castStopwatchID, true);
            }
            PlayChargeEffects();
        }

        public override void HandleHoldButton() {
            base.HandleHoldButton();
            if (!fullyCharged) {
                // Each Ready interval adds one charge. Done comes after the last interval, marks
                // the charge full and starts the post stopwatch.
                switch (ChaosStopwatch.CheckInterval(chargeStopwatchID)) {
                    case StopwatchState.Ready:
                        PlayChargeEffects();
                        AddProjectileCharge();
                        break;
                    case StopwatchState.Done:
                        fullyCharged = true;
                        postStopwatchID = ChaosStopwatch.Begin(calcChargeTime, false);
                        break;
                }
            } else {
                // After the charge is full, the charge effects replay every calcChargeTime.
                HandlePostStopwatch();
            }
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            if (useCastBar) { parent.hud.castBar.EndCast(); }
            StopChargeAudio();
        }

        public override void OnExit() {
            base.OnExit();
            if (useCastBar) { parent.hud.castBar.EndCast(); }
            StopChargeAudio();
        }

        public override Projectile CreateHoldProjectile() {
            // The stopwatch is started with the projectile, with one interval per charge step; the
            // defaults give 5.
            chargeStopwatchID = ChaosStopwatch.Begin(calcChargeTime, true,
                intervalTime: calcChargeTime, totalIntervals: maxCharge - minCharge);
            return base.CreateHoldProjectile();
        }

        public virtual void HandlePostStopwatch() {
            if (ChaosStopwatch.Check(postStopwatchID)) {
                postStopwatchID = ChaosStopwatch.Begin(calcChargeTime);
                PlayChargeEffects();
            }
        }

        public virtual void PlayChargeEffects() {
            if (chargeAudioID == string.Empty) { return; }
            // With ignoreAudioIsPlaying set, the current source is stopped so the sound restarts
            // instead of being skipped.
            if (ignoreAudioIsPlaying) { StopChargeAudio(); }
            if (currentProjectile != null) { chargeAudioSource = chargeAudioID.PlayIfNotPlaying(chargeAudioSource, currentProjectile.transform, true); }
        }

        public void StopChargeAudio() {
            if (chargeAudioSource != null) { chargeAudioSource.Stop(); }
        }

        // <summary> For children states. Do additional charge stuff here. </summary>
        public virtual void AddProjectileCharge() { }
    }

    public class ProjectileChainAttackState : ProjectileAttackState {
        public float shotDelay = 0.125f;
        public bool updateInput = true;
        public int shotStopwatchID;
        public bool attackStarted;
        public bool firstAnim;
        private Vector2 checkAimVec;

        public ProjectileChainAttackState(string newName, FSM newFSM, Player newPlayer) : base(newName, newFSM, newPlayer) {
            disableStartCooldown = true;
            isHoldSkill = true;
            InitChargeSkillSettings(skillData.GetValue<int>(StatData.spawnStr, -1), 0f, skillData, this);
        }

        public override void OnEnter() {
            base.OnEnter();
            // Restarts the cooldown and pauses its remaining-time stopwatch, so the cooldown does
            // not tick during the volley.
            UpdateCDCounter();
            attackStarted = false;
            firstAnim = true;
        }

        public override void HandleHoldButton() {
            // Nothing fires until the animation has reached animExecTime.
            if (!StartAttack()) { return; }

            switch (ChaosStopwatch.CheckInterval(shotStopwatchID)) {
                case StopwatchState.Ready:
                    // The first shot only announces the execute event. Later shots re-aim when
                    // there is non-zero input and replay the hold animation.
                    if (firstAnim) {
                        firstAnim = false;
                        AnnounceSkillExecuteEvent();
                    } else if (updateInput) {
                        checkAimVec = GetInputVector(ignoreZero:false);
                        if (checkAimVec != Vector2.zero) { inputVector = GetInputVector(); }
                        parent.anim.PlayDirectional(OnHoldAnimStr, -1, animExecTime);
                    }
                    // Each shot spends one charge, never going below 0.
                    if (cooldownRef.chargeCount > 0) { cooldownRef.chargeCount--; }
                    if (!cooldownRef.IsCharging) { UpdateCDCounter(); }
                    FireChainProjectile();
                    break;
                case StopwatchState.Done:
                    // Done arrives after the last interval and marks the skill executed.
                    skillExecuted = true;
                    break;
            }
            // A dash cancel is checked on every held frame once the attack has started.
            CancelToDash();
        }

        public override void OnExit() {
            base.OnExit();
            // On exit the cooldown restarts without a pause, and the shot stopwatch is stopped.
            StartCooldownTimer(-1f, false);
            ChaosStopwatch.Stop(shotStopwatchID);
        }

        public virtual void UpdateCDCounter() {
            StartCooldownTimer(-1f, false);
            ChaosStopwatch.Pause(cooldownRef.remainingTimeStopwatchID);
        }

        public virtual bool StartAttack() {
            if (!attackStarted) {
                if (!parent.anim.AnimPlayed(animExecTime)) { return false; }
                attackStarted = true;
                // The shot count is fixed at start from the charges stored; for example, 3 charges
                // with a 0.08 s delay give 3 shots 0.08 s apart.
                shotStopwatchID = ChaosStopwatch.Begin(0f, true, intervalTime:shotDelay, totalIntervals:cooldownRef.chargeCount);
            }
            return true;
        }

        public virtual void FireChainProjectile() { }
    }
    #endregion
    #endregion
}
