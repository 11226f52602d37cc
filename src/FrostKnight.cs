/*
 * Builds a knight enemy whose state machine adds a guard reaction and three ice skills: a shield,
 * a lunging bash and a field. Start subscribes to the health shield events, so each shield hit
 * outside a skill queues the Guard state and stores the attack. Guard's OnEnter then reads that
 * attack to apply reduced knockback and turn toward the attacker. The shield skill forms an
 * IceBarrier during windup and hands it to the knight on execution. The Hurt and Dead states then
 * call DestroyBarrier, which breaks that barrier and starts the shield skill's cooldown.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class FrostKnight : Knight
{
    /// <summary>
    /// Barrier handed over by the shield state in ExecuteSkill; while it is non-null,
    /// DestroyBarrier has something to break.
    /// </summary>
    protected IceBarrier iceBarrier;
    /// <summary>
    /// Kept so DestroyBarrier can start the shield skill's cooldown from outside the state.
    /// </summary>
    protected Enemy.SkillState shieldState;

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        attackSkillID = "FrostKnightAttack";

        fsm.AddState(new Enemy.IdleState("Idle", fsm, this) { multiAnimIdle = true });
        fsm.AddState(new Enemy.GoBackState("GoBack", fsm, this));
        fsm.AddState(new Enemy.ChaseState("Chase", fsm, this));
        fsm.AddState(new Enemy.SurroundState("Surround", fsm, this));
        fsm.AddState(new Enemy.EnemyFallState("Fall", fsm, this));
        fsm.AddState(new Enemy.AttackState("Attack", fsm, this));
        fsm.AddState(new FrostKnightHurtState("Hurt", fsm, this));
        fsm.AddState(new FrostKnightDeadState("Dead", fsm, this));
        fsm.AddState(new Enemy.DashState("Dash", fsm, this, 0, 10, 0f, 16f, 0.35f, true)
        {
            allowReset = true,
            dashOverPits = true,
            onlyDashOverPits = true,
            castingAnimName = "Dash"
        });

        fsm.AddState(new FrostKnightGuardState("Guard", fsm, this));
        // Arguments follow the SkillState constructor: requirement 0, priority 7, min 0, max 10,
        // cooldown 10; the instance is also stored in shieldState.
        fsm.AddState(shieldState = new FrostKnightIceShieldState("FrostKnightIceShield", fsm, this, 0, 7, 0f, 10f, 10f) { });
        // Requirement 1, priority 6, min 0, max 4, cooldown 6.
        fsm.AddState(new FrostKnightIceBashState("FrostKnightIceBash", fsm, this, 1, 6, 0f, 4f, 6f) { });
        // Requirement 2, priority 5, min 0, max 6, cooldown 8.
        fsm.AddState(new FrostKnightIceFieldState("FrostKnightIceField", fsm, this, 2, 5, 0f, 6f, 8f) { });

        // The machine starts in Idle once every state is registered.
        fsm.ChangeState(fsm.defaultStateName);
    }

    public override void Start()
    {
        base.Start();

        // Subscribed in Start rather than InitFSM, after base.Start has run.
        health.shieldEventHandlers += QueueGuardTransition;
    }


    /// <summary>
    /// Queues rather than switches state; lastAttack is recorded for the Guard state's OnEnter to
    /// read.
    /// </summary>
    private void QueueGuardTransition(AttackInfo givenAtkInfo, int shieldExpended)
    {
        // A running skill is never interrupted by the guard reaction.
        if (fsm.currentState is SkillState) { return; }

        fsm.QueueChangeState("Guard");
        if (this.health != null)
        {
            this.health.lastAttack = givenAtkInfo;
        }
    }

    /// <summary>
    /// Cooldown starts only when a barrier existed; setting the field to null makes repeated calls,
    /// such as from Hurt and then Dead, do nothing more.
    /// </summary>
    public void DestroyBarrier()
    {
        if (iceBarrier != null)
        {
            iceBarrier.DestroyBarrier();
            shieldState.StartCooldown();
        }
        iceBarrier = null;
    }

    /// <summary>
    /// Entering Hurt always breaks any active barrier after the base hurt handling.
    /// </summary>
    public class FrostKnightHurtState : EnemyHurtState
    {
        public FrostKnight parent;

        public FrostKnightHurtState(string newName, FSM newFSM, FrostKnight newEnt)
            : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.DestroyBarrier();
        }
    }

    /// <summary>
    /// Death breaks any active barrier the same way Hurt does.
    /// </summary>
    public class FrostKnightDeadState : EnemyDeadState
    {
        public FrostKnight parent;

        public FrostKnightDeadState(string newName, FSM newFSM, FrostKnight newEnt)
            : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.DestroyBarrier();
        }
    }

    /// <summary>
    /// Brief block reaction: softened knockback, face the attacker, play Block, then leave once the
    /// animation passes an exit point that depends on difficulty.
    /// </summary>
    public class FrostKnightGuardState : State<FrostKnight>
    {
        public string guardAnimName = "Block";
        public float animExitTime;
        private bool firstFrame;
        /// <summary>
        /// Knockback is cut to 35 percent, e.g. a knockback vector of (10, 0) becomes (3.5, 0).
        /// </summary>
        private float knockbackPercentage = 0.35f;

        public FrostKnightGuardState(string newName, FSM newFSM, FrostKnight newEnt)
            : base(newName, newFSM, newEnt) { }

        public override void OnEnter()
        {
            if (parent.health != null && parent.health.lastAttack != null)
            {
                // Scales the stored attack's vector in place before ApplyKnockback reads it.
                parent.health.lastAttack.knockbackVector *= knockbackPercentage;
                parent.ApplyKnockback(parent.health.lastAttack);
                parent.FaceTarget(parent.health.lastAttack.attackerPosition, parent.animFacingDirections);
            }
            // Mathf.Lerp clamps its factor to 0..1: difficulty 0 gives 0.5, 1 gives 0.35, 0.5
            // gives 0.425, so harder enemies leave the guard sooner.
            animExitTime = Mathf.Lerp(0.5f, 0.35f, parent.DifficultyValue);
            parent.anim.Play(guardAnimName, -1, 0f);
            // Update skips the frame Play was called on, since Animator.Play takes effect on the
            // next animator update and AnimPlayed could still read the previous state.
            firstFrame = true;
        }

        public override void Update()
        {
            if (firstFrame)
            {
                firstFrame = false;
                return;
            }

            if (parent.anim.AnimPlayed(animExitTime))
            {
                parent.HandleExitTransitions(true);
            }
        }
    }

    /// <summary>
    /// Shield skill: forms a barrier at the left hand over the windup, and on execution grants a
    /// shield stat override and passes the barrier to the knight.
    /// </summary>
    public class FrostKnightIceShieldState : SkillState
    {
        public FrostKnight parent;

        private NumVarStatMod shieldMod;

        private IceBarrier currentIB;

        private AudioSource formSFXSource;

        public FrostKnightIceShieldState(string newName, FSM newFSM, FrostKnight newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true)
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            parent = newEnt;

            // Can be cast without line of sight to the target.
            requireLineOfSight = false;

            // Override modifier keyed by skillID; its value is set on each cast from difficulty.
            shieldMod = new NumVarStatMod(skillID, 0, 10, VarStatModType.Override, true);
        }

        /// <summary>
        /// If currentIB is still set from an earlier entry, the state starts its cooldown and
        /// leaves at once without forming another barrier.
        /// </summary>
        public override void OnEnter()
        {
            // Knockback reset
            if (currentIB != null)
            {
                StartCooldown();
                ExitTransition();
                return;
            }

            base.OnEnter();

            parent.movement.EndMovement();
            parent.anim.Play("Block");

            // Extend windup time
            windupTime = StdWindupTime * 1.5f;
            // windupTime must be set before CreateBarrier, which copies it into the barrier's
            // formTime so the barrier finishes forming as the windup ends.
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);

            // Lerp from 75 to 125 by difficulty, truncated to int: difficulty 0.5 gives 100, 0.3
            // gives 90.
            shieldMod.modValue = (int)Mathf.Lerp(75, 125, currentDiffValue);
            CreateBarrier();
        }

        /// <summary>
        /// Runs on every exit, including an interrupted windup.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();

            if (formSFXSource != null) { formSFXSource.Stop(); }

            // Destroy if we fail to cast the skill
            if (!WindupCheck && currentIB != null) { currentIB.DestroyBarrier(); }
        }

        /// <summary>
        /// The knight only takes ownership of the barrier here, so DestroyBarrier can break it only
        /// after a completed cast.
        /// </summary>
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();

            parent.iceBarrier = currentIB;

            parent.health.shieldStat.AddMod(shieldMod);
            SoundManager.PlayAudioWithDistance("IceSolidify", parent.transform.position);
        }

        public void CreateBarrier()
        {
            currentIB = this.ChaosInst<IceBarrier>(IceBarrier.Prefab, parent.leftHandTrans.position);
            currentIB.followTrans = parent.leftHandTrans;
            currentIB.formTime = windupTime;
            // The source is kept so OnExit can cut the forming sound short.
            formSFXSource = SoundManager.PlayAudioWithDistance("IceForm2", parent.transform.position);
        }
    }

    /// <summary>
    /// Bash skill: holds a wind-up pose, then lunges along the entry direction as a dash with
    /// overridden speed and duration, carrying a doubled circle attack, and exits a short delay
    /// after the lunge ends.
    /// </summary>
    public class FrostKnightIceBashState : SkillState
    {
        public FrostKnight parent;

        private bool lungeComplete;
        /// <summary>
        /// Time the state lingers after the lunge before ExitTransition.
        /// </summary>
        private float lungeDelayTime = 0.5f;
        private int lungeDelayStopwatchID;
        /// <summary>
        /// Speed 40 over 0.15 s gives a lunge of 6 units, the same length the snow trail is drawn
        /// with.
        /// </summary>
        private float lungeSpeed = 40f;
        private float lungeDuration = 0.15f;

        private NumVarStatMod dashSpeedMod;
        private NumVarStatMod dashDurationMod;

        private Attack atkCircle;
        private IcicleFormEffect icicleFormEffect;

        private Vector2 currentPosition;

        public FrostKnightIceBashState(string newName, FSM newFSM, FrostKnight newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true)
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            parent = newEnt;
            useTargetHurtBox = false;
            // Both modifiers share one ID but sit on different stats; OnExit removes each by that
            // ID.
            dashSpeedMod = new NumVarStatMod("dashOverride", lungeSpeed, 10, VarStatModType.OverrideWithMods, false);
            dashDurationMod = new NumVarStatMod("dashOverride", lungeDuration, 10, VarStatModType.OverrideWithMods, false);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();
            parent.anim.Play("Forehand", -1, 0f);
            // The dash direction is fixed at entry, so the lunge does not track the target during
            // windup.
            parent.movement.dashVector = targetVector;

            icicleFormEffect = PoolManager.GetPoolItem<IcicleFormEffect>();
            icicleFormEffect.Play(50, -1f, -1f, -1f, parent.leftHandTrans);

            // Floor contact is off for the whole state and is restored only in OnExit.
            parent.ToggleFloorContact(false);
            lungeComplete = false;
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.5f);
            currentPosition = parent.transform.position;
            // Trail runs from the start position to start + targetVector * 6, marking the lunge
            // path ahead of time.
            this.ChaosInst<SnowTrail>(SnowTrail.Prefab).EmitTrail(currentPosition, currentPosition + targetVector * (lungeSpeed * lungeDuration), 30);

            SoundManager.PlayAudioWithDistance("IceForm", parent.transform.position);
        }

        /// <summary>
        /// The exit check comes first, so once the lunge is done no windup logic runs again.
        /// </summary>
        public override void Update()
        {
            if (lungeComplete && ChaosStopwatch.Check(lungeDelayStopwatchID))
            {
                ExitTransition();
                return;
            }
            // Restarting Forehand at time 0 each frame holds the first pose until the windup
            // stopwatch expires.
            if (!WindupCheck)
            {
                // Repeat the animation until we hit the windup time
                if (!ChaosStopwatch.Check(windupStopwatchID))
                {
                    parent.anim.Play("Forehand", -1, 0f);
                }
                else
                {
                    // Marks windup done; FixedUpdate's lunge is gated on WindupCheck.
                    windupComplete = true;
                    DeactivatePowerUpEffect();

                    if (icicleFormEffect != null)
                    {
                        icicleFormEffect.Stop();
                        icicleFormEffect = null;
                    }

                    atkCircle = this.ChaosInst<Attack>(Attack.CirclePrefab);
                    atkCircle.SetAttackInfo(parent.skillCategory, skillID, 1);
                    // Hits push targets along the lunge direction.
                    atkCircle.knockbackOverwriteVector = targetVector;
                    // Doubled size
                    atkCircle.transform.localScale *= 2;

                    parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
                    parent.movement.dashDurationStat.AddMod(dashDurationMod);
                    // Dash timer is set to match the overridden duration before the first
                    // DashToTarget call.
                    parent.movement.dashTimer = lungeDuration;
                    // Jumping to the middle of Forehand shows the strike as the lunge begins.
                    parent.anim.Play("Forehand", -1, 0.5f);
                    SoundManager.PlayAudioWithDistance("IceDash", parent.transform.position);
                    SoundManager.PlayAudioWithDistance("IceSolidify", parent.transform.position);
                }
            }
        }

        /// <summary>
        /// Advances the dash each physics step after windup until DashToTarget reports it done,
        /// then ends the lunge once.
        /// </summary>
        public override void FixedUpdate()
        {
            if (
                WindupCheck &&
                (!lungeComplete && parent.movement.DashToTarget(null, false, false, true))
            )
            {
                SetLungeComplete();
            }
        }

        /// <summary>
        /// Runs after movement each frame, so the circle stays centred on the knight during the
        /// lunge.
        /// </summary>
        public override void LateUpdate()
        {
            if (atkCircle != null) { atkCircle.transform.position = parent.transform.position; }
        }

        /// <summary>
        /// Cleanup for any exit, interrupted or not: floor contact, both dash modifiers, movement,
        /// the icicle effect and the attack circle.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            parent.ToggleFloorContact(true);
            parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod.ID);
            parent.movement.dashDurationStat.RemoveMod(dashDurationMod.ID);
            parent.movement.EndMovement();

            if (icicleFormEffect != null)
            {
                icicleFormEffect.Stop();
                icicleFormEffect = null;
            }

            DestroyAttackCircle();
        }

        /// <summary>
        /// The circle is removed as the lunge ends, so it deals hits only during the dash; the
        /// delay stopwatch then drives the exit in Update.
        /// </summary>
        public void SetLungeComplete(Collider2D col = null)
        {
            lungeComplete = true;
            lungeDelayStopwatchID = ChaosStopwatch.Begin(lungeDelayTime);

            parent.movement.EndMovement();
            DestroyAttackCircle();
        }

        private void DestroyAttackCircle()
        {
            if (atkCircle != null && atkCircle.gameObject != null)
            {
                GameObject.Destroy(atkCircle.gameObject);
            }
        }
    }

    /// <summary>
    /// Field skill: holds a charge pose through an extended windup, then spawns an IceField with
    /// this skill's attack info and a fixed duration.
    /// </summary>
    public class FrostKnightIceFieldState : SkillState
    {
        private IceField currentIF;
        /// <summary>
        /// Passed to each spawned IceField.
        /// </summary>
        private float duration = 5f;

        public FrostKnightIceFieldState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true)
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) { }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.anim.Play("Charge", -1, 0f);
            // Extend windup time
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.5f);
        }

        /// <summary>
        /// Restarting Charge at time 0 each windup frame holds the opening pose.
        /// </summary>
        public override void WindupUpdate()
        {
            parent.anim.Play("Charge", -1, 0f);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            // Jumps to the middle of Charge to show the release.
            parent.anim.Play("Charge", -1, 0.5f);

            currentIF = this.ChaosInst<IceField>(IceField.Prefab);

            currentIF.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentIF.duration = duration;

            PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect").Emit(100, parent.transform.position);
        }
    }
}
