/*
 * Defines a wind minion on top of BasicMinion, with a normal and a large prefab and its own attack
 * state. InitFSM registers the states under string names and enters Idle, and Start tunes windup
 * and attack radius for enemy or empowered minions. The attack state faces the closest target and
 * winds up while calling MoveToMoveVector with a quarter of its move speed. It then bursts and
 * dashes until DashToTarget reports done, and steers sideways for half a second before changing to
 * MoveToEnemy.
 */
using System;
using UnityEngine;

public class WindMinion : BasicMinion
{
    public static GameObject Prefab
    {
        get
        {
            return WindMinion.prefab ?? (WindMinion.prefab = ChaosBundle.Get("Assets/Prefabs/Allies/WindMinion.prefab"));
        }
    }

    public static GameObject PrefabLarge
    {
        get
        {
            return WindMinion.prefabLarge ?? (WindMinion.prefabLarge = ChaosBundle.Get("Assets/Prefabs/Allies/SuperWindMinion.prefab"));
        }
    }

    public override void Awake()
    {
        base.Awake();
        // A child named AllySprite is required: without it Find returns null and the GetComponent
        // call throws.
        this.spriteRenderer = base.transform.Find("AllySprite").GetComponent<SpriteRenderer>();
    }

    public override void InitFSM()
    {
        // States are looked up by these names, so the attack state's change to MoveToEnemy relies
        // on the name given here.
        this.fsm = new FSM();
        this.fsm.defaultStateName = "Idle";
        this.fsm.AddState(new BasicMinion.MinionIdleState("Idle", this.fsm, this)
        {
            animName = "Idle"
        });
        this.fsm.AddState(new BasicMinion.FollowParentState("FollowParent", this.fsm, this)
        {
            animName = "Run"
        });
        this.fsm.AddState(new BasicMinion.MoveToEnemyState("MoveToEnemy", this.fsm, this)
        {
            animName = "Run"
        });
        this.fsm.AddState(new WindMinion.WindMinionAttackState("Attack", this.fsm, this));
        this.fsm.AddState(new Entity.FrozenState("Frozen", this.fsm, this));
        this.fsm.AddState(new BasicMinion.MinionHurtState("Hurt", this.fsm, this));
        this.fsm.AddState(new BasicMinion.MinionDeadState("Dead", this.fsm, this));
        this.fsm.ChangeState(this.fsm.defaultStateName, false);
    }

    public override void Start()
    {
        base.Start();
        // Enemy minions return before the empowered check, so isEmpowered has no effect on them;
        // they get a 0.375s windup and radius 4.
        if (this.isEnemy)
        {
            this.atkWindupTime = 0.75f / 2f;
            this.attackRadius = 4f;
            return;
        }
        // Empowered allies keep the default 0.125s windup but get radius 5 and a multiplicative
        // move-speed modifier.
        if (this.isEmpowered)
        {
            this.attackRadius = 5f;
            this.atkWindupTime = 0.25f / 2f;
            this.movement.moveSpeedStat.AddMod(new NumVarStatMod("Empowered", 0.25f, 10, VarStatModType.Multiplicative, false));
        }
    }

    public override void PlaySpawnEffect(Vector2 givenPosition)
    {
        // The twirl is tilted a random -30 to 30 degrees, and half the time it is turned a further
        // 180 degrees.
        PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(new int?(1), new Vector3?(base.transform.position + Vector3.up), ParticleEffectOverrides.FlipX, new Vector3?(new Vector3(0f, 0f, UnityEngine.Random.Range(-30f, 30f) + (Globals.RandBool ? 0f : 180f))), 0f, null, null);
        SoundManager.PlayAudioWithDistance("WindHowlShort", base.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
    }

    public override void DestroyMinion()
    {
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(15, 0.05f, -1f, -1f, new Vector3?(this.hurtBoxTransform.position), default(Vector3?));
        PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(new int?(1), new Vector3?(base.transform.position + Vector3.up), ParticleEffectOverrides.FlipX, null, 0f, null, null);
        this.shadowTrailEmitter.enableEmission = false;
        // Speed and velocity are zeroed so the minion stops before the base teardown runs.
        this.movement.moveSpeedStat.CurrentValue *= 0f;
        this.rigidbody2D.velocity = Vector3.zero;
        SoundManager.PlayAudioWithDistance("TornadoEnd", base.transform.position, null, 24f, -1f, UnityEngine.Random.Range(0.8f, 0.9f), false);
        base.DestroyMinion();
    }

    public ParticleSystem shadowTrailEmitter;

    private float atkWindupTime = 0.25f / 2f;

    private static GameObject prefab;

    private static GameObject prefabLarge;

    public class WindMinionAttackState : State<WindMinion>
    {
        public WindMinionAttackState(string newName, FSM newFSM, WindMinion newEnt) : base(newName, newFSM, newEnt)
        {
            // Field initializers run before the constructor body, so attackInterval is already 0.1
            // here.
            this.attackTimer = new ChaosQuickStopwatch(this.attackInterval);
        }

        public override void OnEnter()
        {
            // Needs a closest target; the perpendicular side is picked at random on each entry.
            this.targetVector = (parent.closestTargetInfo.transform.position - parent.transform.position).normalized;
            this.offsetVector = Globals.GetPerpendicular(this.targetVector, Globals.RandBool);
            this.parent.movement.moveVector = this.targetVector;
            this.parent.movement.dashVector = this.targetVector;
            this.parent.movement.MoveToMoveVector(this.parent.movement.moveSpeedStat.CurrentValue * 0.25f, false);
            // The state object is reused, so the three progress flags are cleared on every entry.
            this.windupStopwatchID = ChaosStopwatch.Begin(this.parent.atkWindupTime, false, 0f, 0, 0);
            this.windupComplete = false;
            this.attackComplete = false;
            this.delayComplete = false;
            SoundManager.PlayAudioWithDistance("WindCircle", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
        }

        public override void FixedUpdate()
        {
            if (!this.windupComplete)
            {
                if (ChaosStopwatch.Check(this.windupStopwatchID))
                {
                    this.windupComplete = true;
                    PoolManager.GetPoolItem<DashAirBurst>().Burst(this.parent.transform.position + (Vector3)this.parent.movement.moveVector + Vector3.up, this.parent.movement.moveVector, false);
                    // The dust burst is aimed opposite the move direction, behind the minion.
                    PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(12, Globals.GetRotationVector(-this.parent.movement.moveVector).z, 12f, -1f, 0.4f, new Vector3?(this.parent.transform.position));
                    SoundManager.PlayAudioWithDistance("Spin", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
                }
                return;
            }
            if (!this.attackComplete)
            {
                // Dashing continues each physics tick until DashToTarget returns true.
                if (!this.parent.movement.DashToTarget(null, false, false, true))
                {
                    return;
                }
                this.attackComplete = true;
                this.delayStopwatch.IsRunning = true;
            }
            if (!this.delayComplete)
            {
                // delayComplete is read before this tick's steering, so one last blended step runs
                // and the state changes on the next tick. At 0.25s of the 0.5s delay, moveVector
                // is halfway from the target direction to the perpendicular.
                this.delayComplete = !this.delayStopwatch.IsRunning;
                this.parent.movement.moveVector = Vector2.Lerp(this.targetVector, this.offsetVector, this.delayStopwatch.TimePercentage);
                this.parent.movement.MoveToMoveVector(0f, false);
                return;
            }
            this.fsm.ChangeState("MoveToEnemy", false);
        }

        private int windupStopwatchID;

        private bool windupComplete;

        private bool attackComplete;

        private bool delayComplete;

        private ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.5f);

        private Vector2 targetVector;

        private Vector2 offsetVector;

        private ChaosQuickStopwatch attackTimer;

        private float attackInterval = 0.1f;
    }
}
