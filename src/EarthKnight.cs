/*
 * Builds an enemy whose state machine mixes shared enemy states with three nested skill states: a
 * reflecting shield, an explosion shield that is only available at lower health, and a thrown
 * poison bolas. InitFSM creates the FSM, registers every state under a string name, and only then
 * enters the default state. Each skill state spawns its object in OnEnter, releases or ends it in
 * ExecuteSkill, and clears up leftovers in OnExit. Each state keeps a reference to the object it
 * spawned, and that reference drives its readiness or cleanup checks.
 */
using UnityEngine;

public class EarthKnight : Knight
{
    public EarthKnight()
    {
    }
    public override void InitFSM()
    {
        fsm = new FSM();
        // The default name has to match a state registered below, because the last line of InitFSM
        // switches to it.
        fsm.defaultStateName = ("Idle");
        attackSkillID = ("EarthKnightAttack");
        fsm.AddState(new Enemy.IdleState("Idle", fsm, this)
        {
            multiAnimIdle = true
        });
        fsm.AddState(new Enemy.GoBackState("GoBack", fsm, this));
        fsm.AddState(new Enemy.ChaseState("Chase", fsm, this));
        fsm.AddState(new Enemy.SurroundState("Surround", fsm, this));
        fsm.AddState(new Enemy.AttackState("Attack", fsm, this));
        fsm.AddState(new Enemy.EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new Enemy.EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new Enemy.EnemyFallState("Fall", fsm, this));
        fsm.AddState(new Enemy.EnemyFrozenState("Frozen", fsm, this));
        fsm.AddState(new Enemy.DashState("Dash", fsm, this, 0, 10, 0f, 16f, 0.35f, true)
        {
            allowReset = (true),
            dashOverPits = (true),
            onlyDashOverPits = (true),
            castingAnimName = ("Dash")
        });
        // The last constructor arguments fill SkillState's req, priority, min, max and cooldown
        // parameters: the reflect shield gets 0, 6, 0–10, 7; the explosion shield gets 1, 7,
        // 0–2.75, 6; the poison bolas gets 2, 5, 3–8, 8.
        this.fsm.AddState(new EarthKnight.EarthKnightReflectShieldState("EarthKnightReflectShield", this.fsm, this, 0, 6, 0f, 10f, 7f, true));
        this.fsm.AddState(new EarthKnight.EarthKnightExplosionShieldState("EarthKnightExplosionShield", this.fsm, this, 1, 7, 0f, 2.75f, 6f, true));
        this.fsm.AddState(new EarthKnight.EarthKnightPoisonBolasState("EarthKnightPoisonBolas", this.fsm, this, 2, 5, 3f, 8f, 8f, true));
        // Runs after every AddState so that the named default state already exists when it is
        // entered.
        this.fsm.ChangeState(this.fsm.defaultStateName);
    }

    public class EarthKnightReflectShieldState : Enemy.SkillState
    {
        /// <summary>
        /// Non-null from the moment a shield spawns until OnShieldBroken clears it. IsReady blocks
        /// another cast while it is set.
        /// </summary>
        private ReflectShield currentRS;
        public EarthKnight parent;

        public EarthKnightReflectShieldState(string newName, FSM newFSM, EarthKnight newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            this.parent = newEnt;
            // The shield forms around the knight itself, so this skill does not need a line of
            // sight to the target.
            this.requireLineOfSight = (false);
        }

        public override bool IsReady()
        {
            // Both the base conditions and the absence of an earlier shield are required. That
            // keeps at most one shield from this state alive at a time.
            return (base.IsReady() && this.currentRS == null);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            this.parent.movement.EndMovement();
            this.parent.anim.Play("ChargeAlt", -1, 0.0f);
            // The shield is created on entry, so it already exists throughout the windup, before
            // ExecuteSkill runs.
            this.CreateReflectShield();
        }
        public override void WindupUpdate()
        {
            // Restarting the clip at time 0 on each windup update holds the charge pose on its
            // first frame.
            this.parent.anim.Play("ChargeAlt", -1, 0.0f);
        }
        public override void OnExit()
        {
            base.OnExit();
            // The shield is kept when WindupCheck is true. Otherwise an existing shield is
            // destroyed along with the exit.
            if (this.WindupCheck || this.currentRS == null)
                return;
            Object.Destroy(currentRS.gameObject);
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            // Jumps the charge clip to its midpoint once the skill fires.
            this.parent.anim.Play("ChargeAlt", -1, 0.5f);
            this.DeactivatePowerUpEffect(false);
        }
        private void CreateReflectShield()
        {
            // Spawns at the hurt box position. The nullable Quaternion is empty, so neither a
            // rotation nor a parent is passed.
            this.currentRS = this.ChaosInst<ReflectShield>(ReflectShield.Prefab, new Vector2?((Vector2) this.parent.hurtBoxTransform.position), new Quaternion?(), null);
            this.currentRS.parentObject = parent.gameObject;
            this.currentRS.parentEntity = parent;
            this.currentRS.followTrans = this.parent.hurtBoxTransform;
            this.currentRS.shieldScale = 1f;
            this.currentRS.skillCategory = this.parent.skillCategory;
            this.currentRS.reflectDamageModifier = 0.5f;
            this.currentRS.useReflectCount = true;
            // Mathf.Lerp clamps its factor to 0–1, and the int cast truncates. A difficulty of 0
            // gives 1 reflect, 0.5 gives 2, 0.9 gives 2.8 and so 2, and only 1.0 reaches 3.
            this.currentRS.availableReflectCount = (int) Mathf.Lerp(1f, 3f, this.currentDiffValue);
            this.currentRS.useDuration = true;
            this.currentRS.duration = 4f;
            // Breakage is reported back here, and that report is the only thing that clears
            // currentRS.
            this.currentRS.shieldBrokenEventHandlers += new ReflectShield.ShieldBrokenEventHandler(this.OnShieldBroken);
        }
        private void OnShieldBroken()
        {
            // Starts the cooldown when the shield breaks and drops the reference, so IsReady's
            // null check can pass again.
            this.StartCooldown(-1f);
            this.currentRS = null;
        }
    }

    public class EarthKnightPoisonBolasState : Enemy.SkillState
    {
        public Transform followTrans;
        private PoisonBolasProjectile currentPB;
        /// <summary>
        /// Throttles the spin sound: WindupUpdate plays it only while this stopwatch is not
        /// running, and then starts it.
        /// </summary>
        private ChaosQuickStopwatch spinSFXStopwatch = new ChaosQuickStopwatch(0.2f);

        public EarthKnightPoisonBolasState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            // parent is already set by the base constructor at this point. The bola is held at the
            // left hand during the windup.
            this.followTrans = this.parent.leftHandTrans;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            this.parent.movement.EndMovement();
            this.PlayAnim();
            this.CreateBola();
            // The windup is 1.5 times the standard one. For example, a 0.4 s standard windup
            // becomes 0.6 s.
            this.windupStopwatchID = ChaosStopwatch.Begin(this.StdWindupTime * 1.5f);
        }

        public override void OnExit()
        {
            base.OnExit();
            // If the state exits before the windup completes, the held bola is reset instead of
            // being left at the hand.
            if (this.windupComplete || this.currentPB == null)
                return;
            currentPB.ResetProjectile();
        }

        public override bool WindupCheck
        {
            get
            {
                // Two extra conditions make this true: the bola is missing, or UpdateTargetInfo
                // returns null.
                return (base.WindupCheck || this.currentPB == null || this.parent.UpdateTargetInfo(-1f, false) == null);
            }
        }

        public override void WindupUpdate()
        {
            this.PlayAnim();
            // Aim is refreshed on each windup update, so the throw uses the latest targetVector.
            // The bola is snapped back to the hand each time.
            this.UpdateTargetVector(false, false);
            currentPB.RefreshFlightTime(false);
            currentPB.transform.position = this.followTrans.position;
            if (this.spinSFXStopwatch.IsRunning)
                return;
            SoundManager.PlayAudioWithDistance("Spin", new Vector2?((Vector2)parent.transform.position), null, 24f, -1f, SoundManager.StandardPitchRange, false);
            this.spinSFXStopwatch.IsRunning = true;
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            this.DeactivatePowerUpEffect(false);
            if (this.currentPB == null)
                return;
            // The bola leaves from the hurt box rather than the hand, along the aim from the last
            // windup update.
            currentPB.transform.position = parent.hurtBoxTransform.position;
            this.currentPB.moveVector = this.targetVector;
            this.currentPB.ReleaseBolas();
            this.parent.anim.Play("Forehand", -1, 0.5f);
            SoundManager.PlayAudioWithDistance("StandardThrow", new Vector2?((Vector2)parent.transform.position), null, 24f, -1f, 1f, false);
        }

        private void PlayAnim()
        {
            this.parent.FaceTarget(this.parent.closestTargetInfo.position, this.parent.animFacingDirections);
            this.parent.anim.Play("Forehand", -1, 0.0f);
        }

        private void CreateBola()
        {
            this.currentPB = this.ChaosInst<PoisonBolasProjectile>(PoisonBolasProjectile.Prefab, new Vector2?((Vector2) this.followTrans.position));
            // Hits are credited to this skill's ID under the knight's skill category.
            this.currentPB.attackBox.SetAttackInfo(this.parent.skillCategory, this.skillID, 1);
            this.currentPB.maxRotation = 3f;
            this.currentPB.moveSpeed = 10f;
            this.currentPB.flyTime = 1f;
            this.currentPB.poisonType = PoisonType.Purple;
        }
    }

    public class EarthKnightExplosionShieldState : Enemy.SkillState
    {
        private ExplosionShield currentES;
        /// <summary>
        /// Compared directly with health.HealthPercentage. At 0.625, a value of 0.6 passes and 0.7
        /// does not.
        /// </summary>
        public float reqHealthPercentage = 0.625f;

        public EarthKnightExplosionShieldState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
        }

        public override bool IsReady()
        {
            return (base.IsReady() && (double) this.parent.health.HealthPercentage <= reqHealthPercentage);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            this.parent.movement.EndMovement();
            this.parent.anim.Play("ChargeAlt", -1, 0.0f);
            this.SetInvulnerableStatus(true);
            // The windup is doubled, and the same value sets the shield's explodeTime, so the
            // explosion timer and the windup stopwatch run for the same length.
            this.windupTime = this.StdWindupTime * 2f;
            this.CreateExplosionShield(this.windupTime);
            this.windupStopwatchID = ChaosStopwatch.Begin(this.windupTime);
        }

        public override void OnExit()
        {
            base.OnExit();
            // Also cleared here because an exit that skips ExecuteSkill would otherwise leave the
            // knight invulnerable.
            this.SetInvulnerableStatus(false);
        }
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            this.DeactivatePowerUpEffect(false);
            this.parent.anim.Play("Charge", -1, 0.5f);
            this.SetInvulnerableStatus(false);
        }
        private void CreateExplosionShield(float givenTime)
        {
            // Spawned without a position and then told to follow the knight's transform.
            this.currentES = this.ChaosInst<ExplosionShield>(ExplosionShield.Prefab);
            this.currentES.followTrans = parent.transform;
            this.currentES.attack.SetAttackInfo(this.parent.skillCategory, this.skillID, 1);
            this.currentES.explodeTime = givenTime;
        }

        /// <summary>
        /// Toggles four protections together: damage, floor collision (a trigger collider doesn't
        /// physically collide), the knockback modifier, and grabs. Passing false removes all four.
        /// </summary>
        private void SetInvulnerableStatus(bool status)
        {
            this.parent.health.invulnerable = status;
            this.parent.floorCollider.isTrigger = status;
            this.parent.health.ignoreKnockbackVarStat.Modify(Health.skillIgnoreMod, status);
            this.parent.health.ignoreGrab = status;
        }
    }
}
