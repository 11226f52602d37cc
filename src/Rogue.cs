/*
 * Rogue is an enemy that idles, chases, surrounds and attacks, and it can also stealth, teleport,
 * lunge and dash over pits. The stealth and teleport states are kept in fields so the update loop,
 * the hurt state and the attack state can reach them. An attack entered while stealthed, or at
 * Hard difficulty or above, queues a follow-up attack. Being hurt breaks stealth and can send the
 * rogue into a teleport that leads straight into a lunge. Stealth ending, whether from a hurt, a
 * finished lunge or running out, is noticed in Update and starts the stealth cooldown.
 */
using System;
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public class Rogue : Enemy
{
    [HideInInspector]
    public Enemy.StealthState stealthState;
    [HideInInspector]
    public Enemy.SkillState teleportState;
    /// <summary>
    /// Stealth cooldown in seconds, used both when the stealth state is built and when
    /// HandleStealthCooldown restarts the cooldown.
    /// </summary>
    protected float stealthCDTime = 8f;
    protected bool queueStealthCooldown;

    /// <summary>
    /// False while the stealth state has not been created.
    /// </summary>
    public bool IsStealthed
    {
        get { return this.stealthState != null && this.stealthState.isStealthed; }
    }

    public override void InitFSM()
    {
        this.fsm = new FSM();
        this.fsm.defaultStateName = "Idle";
        this.attackSkillID = "NeutralRogueAttack";
        this.fsm.AddState(new Enemy.IdleState("Idle", this.fsm, this));
        this.fsm.AddState(new Enemy.GoBackState("GoBack", this.fsm, this));
        this.fsm.AddState(new Enemy.ChaseState("Chase", this.fsm, this));
        this.fsm.AddState(new Enemy.SurroundState("Surround", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyDeadState("Dead", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyFallState("Fall", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyFrozenState("Frozen", this.fsm, this));
        this.fsm.AddState(new Rogue.RogueAttackState("Attack", this.fsm, this));
        this.fsm.AddState(new Rogue.RogueHurtState("Hurt", this.fsm, this));
        // Per the constructor parameters: requirement 0, priority 10, range 4 to 15, the shared
        // cooldown, auto true. The initializer sets a 60 second stealth with a 1 second entry and
        // a -0.25 move speed reduction.
        this.fsm.AddState((this.stealthState = new Rogue.RogueStealthState("Stealth", this.fsm, this, 0, 10, 4f, 15f, this.stealthCDTime, true){ castingAnimName = "Stealth", parentSprite = this.spriteRenderer, stealthDuration = 60f, stealthEnterTime = 1f, stealthMoveSpeedReduction = -0.25f }));
        // Passes false for newAuto; RogueHurtState enters this state by name.
        this.fsm.AddState((this.teleportState = new Rogue.RogueTeleportState("RandomTeleport", this.fsm, this, 1, 10, 4f, 15f, 8f, false)));
        this.fsm.AddState(new Rogue.RogueLungeState("Lunge", this.fsm, this, 0, 8, 0f, 6f, 0f, false));
        // Dash that may be reset and is only used to cross pits.
        this.fsm.AddState(new Enemy.DashState("Dash", this.fsm, this, 1, 10, 0f, 16f, 0.35f, true){ allowReset = true, dashOverPits = true, onlyDashOverPits = true, castingAnimName = "Dash" });
        this.fsm.ChangeState(this.fsm.defaultStateName, false);
    }

    public override void InitAudio()
    {
        base.InitAudio();
        this.attackAnimAudioPlayTime = 0.25f;
        this.attackAudioID = "RogueAttack";
        this.minPitch = 1f;
        this.maxPitch = 1.1f;
    }

    public override void Update()
    {
        base.Update();
        this.HandleStealthCooldown();
    }

    /// <summary>
    /// Trace: the rogue is stealthed on one frame, so the flag is set. On the next frame it is not
    /// stealthed while the flag is set, so StartCooldown(8) runs and the flag clears. The cooldown
    /// therefore starts once each time stealth ends.
    /// </summary>
    public void HandleStealthCooldown()
    {
        if (this.IsStealthed && !this.queueStealthCooldown)
            this.queueStealthCooldown = true;

        if (!this.IsStealthed && this.queueStealthCooldown)
        {
            this.queueStealthCooldown = false;

            if (this.stealthState != null)
                this.stealthState.StartCooldown(this.stealthCDTime);
        }

        // Leaves the flag matching the current stealth state for the next frame's comparison.
        this.queueStealthCooldown = this.IsStealthed;
    }

    /// <summary>
    /// Attack state that can chain into a second attack and lengthens its exit when that second
    /// attack hits.
    /// </summary>
    public class RogueAttackState : Enemy.AttackStateRotational
    {
        public Rogue parent;
        private bool queueDoubleAttack;
        private bool doubleAttack;
        private bool alwaysDouble;
        private bool attackHit;
        private float calcExitTime;

        public RogueAttackState(string newName, FSM newFSM, Rogue newEnt) : base(newName, newFSM, newEnt)
        {
            this.parent = newEnt;
            // Difficulty is read once, when the state is built.
            this.alwaysDouble = (parent.CurrentDifficulty >= GameDifficulty.Hard);
            // The handler fires on every collision of the rogue's attack component, but only acts
            // while doubleAttack is set.
            this.parent.attack.attackCollisionEventHandlers += OnAttackHit;
        }

        public override void OnEnter()
        {
            // doubleAttack marks that this entry is the follow-up queued by the previous entry.
            this.doubleAttack = this.queueDoubleAttack;
            // && binds before ||. At Hard and not stealthed: the first entry queues a follow-up,
            // and the follow-up (doubleAttack true) queues none. While stealthed, every entry
            // queues another.
            this.queueDoubleAttack = parent.IsStealthed || this.alwaysDouble && !this.doubleAttack;
            // Third argument is 2 when a follow-up is queued, 1 otherwise.
            parent.attack.SetAttackInfo(parent.skillCategory, parent.attackSkillID, this.queueDoubleAttack ? 2 : 1);

            parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections, false);
            // The third argument of Animator.Play is the normalized start time: 0.4 when a
            // follow-up is queued, 0.25 otherwise.
            parent.anim.Play("Attack", -1, (this.queueDoubleAttack ? 0.4f : 0.25f));
            
            if (parent.closestTargetInfo.hurtBoxTransform != null)
                parent.attack.transform.localEulerAngles = Globals.GetRotationVector((parent.closestTargetInfo.hurtBoxTransform.position - parent.hurtBoxTransform.position).normalized) * ((parent.isFacingRight) ? 1 : -1);

            parent.movement.EndMovement();
            soundPlayed = false;
            // Exit point passed to AnimPlayed; OnAttackHit raises it to 2 when the follow-up
            // lands.
            this.calcExitTime = 1.25f;
        }

        public override void Update()
        {
            // Plays the attack sound once per entry, once the animation passes
            // attackAnimAudioPlayTime (0.25, set in InitAudio).
            if (parent.attackAudioID != string.Empty && !this.soundPlayed && parent.anim.AnimPlayed(parent.attackAnimAudioPlayTime))
            {
                this.soundPlayed = true;
                SoundManager.PlayAudioWithDistance(parent.attackAudioID, parent.transform.position, null, 24f,
                        -1f, UnityEngine.Random.Range(parent.minPitch, parent.maxPitch));
            }
            // Re-enters Attack at 0.6, before the 1.25 exit check, so the follow-up starts from
            // OnEnter.
            if (this.queueDoubleAttack && parent.anim.AnimPlayed(0.6f))
            {
                fsm.ChangeState("Attack", true);
                return;
            }

            if (parent.anim.AnimPlayed(this.calcExitTime))
            {
                ExitTransition();
                return;
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // Clears the flag so that hits landing outside this state do not lengthen a later
            // exit.
            this.doubleAttack = false;
        }

        private void OnAttackHit(Collider2D col)
        {
            if (this.doubleAttack)
            {
                // Only a hit during the follow-up attack lengthens the exit, from 1.25 to 2.
                this.calcExitTime = 2f;
            }
        }
    }

    public class RogueHurtState : Enemy.EnemyHurtState
    {
        public Rogue parent;

        public RogueHurtState(string newName, FSM newFSM, Rogue newEnt) : base(newName, newFSM, newEnt)
        {
            this.parent = newEnt;
        }
        /// <summary>
        /// Any hurt ends stealth. If skills are usable, the teleport is ready and the closest
        /// target is at least the teleport's minimum activation radius away, the rogue teleports
        /// and the base hurt handling is skipped.
        /// </summary>
        public override void OnEnter()
        {
            if(parent.stealthState != null && parent.IsStealthed)
                parent.stealthState.EndStealth();

            if (parent.CanUseSkills && parent.teleportState != null && parent.teleportState.IsReady() && Vector2.Distance(parent.closestTargetInfo.position, parent.transform.position) >= parent.teleportState.minActivationRadius)
            {
                fsm.ChangeState(parent.teleportState.name, false);
                return;
            }
            base.OnEnter();
        }
    }

    public class RogueStealthState : Enemy.StealthState
    {
        public Rogue parent;

        public RogueStealthState(string newName, FSM newFSM, Rogue newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            this.parent = newEnt;
            // Stealth can start without line of sight to a target.
            this.requireLineOfSight = false;
        }
        /// <summary>
        /// Not ready while already stealthed, whatever the cooldown.
        /// </summary>
        public override bool IsReady()
        {
            //if parent is not stealthed, check cooldown
            return !parent.IsStealthed && base.IsReady();
        }
        public override void OnEnter()
        {
            // Entering while already stealthed restarts the cooldown with -1 and leaves without
            // stealthing again or playing the sound.
            if (parent.IsStealthed)
            {
                StartCooldown(-1);
                ExitTransition();
                return;
            }
            base.OnEnter();
            SoundManager.PlayAudioWithDistance("RogueStealth", parent.transform.position, null, 24f,
                    -1f, 1f);
        }
    }

    public class RogueTeleportState : Enemy.RandomTeleportState
    {
        public Rogue parent;

        public RogueTeleportState(string newName, FSM newFSM, Rogue newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            this.parent = newEnt;
            // Zero exit time and no portal at the departure point; a smoke effect is played there
            // instead in OnEnter.
            this.exitTime = 0;
            this.spawnInitialPortal = false;
        }

        public override void OnEnter()
        {
            // Smoke is placed at the departure position, before the base state moves the rogue.
            Enemy.PlayTeleportSmokeEffect(this.parent.transform.position);
            base.OnEnter();
        }

        /// <summary>
        /// Replaces the base exit: it goes to Lunge only when a target is found, otherwise it makes
        /// no state change here.
        /// </summary>
        public override void ExitTransition()
        {
            if(parent.UpdateTargetInfo() != null)
                fsm.ChangeState("Lunge");
        }
    }

    public class RogueLungeState : Enemy.LungeState
    {
        public Rogue parent;

        public RogueLungeState(string newName, FSM newFSM, Rogue newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            this.parent = newEnt;
            // Removing before adding keeps this state's handler from being subscribed twice.
            this.parent.attack.attackCollisionEventHandlers -= StopLunge;
            this.parent.attack.attackCollisionEventHandlers += StopLunge;
            this.castingAnimName = "Charging";
            this.attackSkillID = "NeutralRogueLunge";
            this.windupTime = 0.625f;
            this.attackAnimActiveTime = 0.5f;
            this.dashSpeed = 40f;
            this.dashDuration = 0.125f;
            this.rotationalAttackAnim = true;
        }

        /// <summary>
        /// A finished lunge ends stealth.
        /// </summary>
        public override void OnLungeComplete()
        {
            base.OnLungeComplete();
            if(parent.stealthState != null)
                parent.stealthState.EndStealth();
        }

        /// <summary>
        /// Runs on any collision of the rogue's attack component, including ordinary attacks, and
        /// ends the lunge and movement early.
        /// </summary>
        public void StopLunge(Collider2D col)
        {
            this.OnLungeComplete();
            parent.movement.EndMovement();
        }
    }
}
