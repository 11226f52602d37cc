/*
 * Spike spider that idles and roams, chases, attacks with spikes and lunges. Any collision of its
 * attack component queues a 1 second daze, after which it returns to Chase if alerted or to Idle
 * otherwise. Entering the hurt state adds a speed mod worth 1.5 times its Awake speed, and
 * re-entering the idle state removes it.
 */
using Rewired;
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public class SpikeSpider : Enemy
{
    string speedUpString = "alertedSpeedUpMod";
    float speedUpValue = 1.5f;
    private NumVarStatMod alertedSpeedUpMod;

    public SpikeSpider()
    {
    }

    public override void Awake()
    {
        base.Awake();
        // The value is fixed at Awake speed × 1.5, e.g. 4 becomes 6, so later base speed changes
        // are not reflected in it.
        this.alertedSpeedUpMod = new NumVarStatMod(this.speedUpString, this.movement.moveSpeedStat.CurrentValue * speedUpValue, 10, VarStatModType.OverrideWithMods, false);
    }

    public override void InitFSM()
    {
        this.fsm = new FSM();
        // "Idle" is registered below as SpiderIdleRoamState, and the FSM switches to it only after
        // every state is added.
        this.fsm.defaultStateName = "Idle";
        this.fsm.AddState(new Enemy.RoamState("Roam", this.fsm, this));
        this.attackSkillID = "NeutralSpiderSpikes";
        this.fsm.AddState(new Enemy.AttackState("Attack", this.fsm, this));
        this.fsm.AddState(new Enemy.ChaseState("Chase", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyDeadState("Dead", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyFallState("Fall", this.fsm, this));
        this.fsm.AddState(new Enemy.EnemyFrozenState("Frozen", this.fsm, this));
        this.fsm.AddState(new SpikeSpider.SpiderIdleRoamState("Idle", this.fsm, this));
        this.fsm.AddState(new SpikeSpider.SpiderHurtState("Hurt", this.fsm, this));
        this.fsm.AddState(new SpikeSpider.SpiderDazedState("Dazed", this.fsm, this));

        // Lunge with priority 1 and range 0 to 3 that reuses IdleDown for both its cast and its
        // attack animation, without a facing suffix.
        this.fsm.AddState(new Enemy.LungeState("Lunge", this.fsm, this, 0, 1, 0f, 3f, 0f, true)
        {
            attackSkillID = "NeutralSpiderSpikeLunge",
            castingAnimName = "IdleDown",
            attackAnimName = "IdleDown",
            appendFacingDirectionToAtkAnim = false,
            dashSpeed = 20f,
            dashDuration = 0.2f
        });

        this.fsm.ChangeState(this.fsm.defaultStateName, false);
    }

    public override void InitAudio()
    {
        this.hurtAudioIDs = new string[]{"SpiderHurt"};
        this.minPitch = 0.9f;
        this.maxPitch = 1.1f;
    }

    public override void Start()
    {
        base.Start();
        this.attack.attackCollisionEventHandlers += this.OnCollision;
        // Uses the attackSkillID set in InitFSM, which runs before Start.
        this.attack.SetAttackInfo(this.skillCategory, this.attackSkillID);
    }

    void OnCollision(Collider2D col)
    {
        // Queued rather than immediate, and raised for every collision of the attack component,
        // whichever state caused it.
        fsm.QueueChangeState("Dazed");
    }

    void ToggleMoveSpeedUp(bool status)
    {
        if (status)
        {
            this.movement.moveSpeedStat.AddMod(this.alertedSpeedUpMod);
        }
        else
        {
            this.movement.moveSpeedStat.RemoveMod(this.alertedSpeedUpMod);

        }
    }

    public class SpiderIdleRoamState : Enemy.IdleRoamState
    {
        public SpikeSpider parent;

        public SpiderIdleRoamState(string name, FSM fsm, SpikeSpider ent) : base(name, fsm, ent)
        {
            this.parent = ent;
            multiAnimIdle = true;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // Returning to idle drops the speed-up gained from being hurt.
            parent.ToggleMoveSpeedUp(false);
        }

    }

    public class SpiderHurtState : Enemy.EnemyHurtState
    {
        public SpikeSpider parent;

        public SpiderHurtState(string name, FSM fsm, SpikeSpider ent) : base(name, fsm, ent)
        {
            this.parent = ent;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // The speed-up is added after the base hurt entry.
            parent.ToggleMoveSpeedUp(true);
        }
    }

    public class SpiderDazedState : State<SpikeSpider>
    {
        float dazedDuration = 1f;
        int dazedStopwatchID;
        public SpiderDazedState(string name, FSM fsm, SpikeSpider ent) : base(name, fsm, ent)
        {
        }

        public override void OnEnter()
        {
            // Starts the 1 second daze, holding the IdleDown animation with movement stopped.
            dazedStopwatchID = ChaosStopwatch.Begin(dazedDuration);

            parent.anim.Play("IdleDown");
            parent.movement.EndMovement();
        }
        public override void Update()
        {
            if (ChaosStopwatch.Check(dazedStopwatchID))
            {
                // The alerted flag decides between resuming the chase and going back to the
                // default idle state.
                fsm.ChangeState(parent.alerted ? "Chase" : fsm.defaultStateName);
            }
        }
    }
}
