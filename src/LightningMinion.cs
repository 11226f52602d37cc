/*
 * A lightning-element minion whose attack walks into range, winds up, fires a multi-hit lightning
 * stream and then dashes backward. Start adjusts the radius and timings for enemies or sets the
 * hit count for allies, and attaches a looping aura to coreTrans. LightningMinionAttackState reads
 * those fields, and LightningMinionDeadState stops the aura on death. The attack is split between
 * FixedUpdate, which handles the approach, and Update, which steps through firing, retreat and
 * exit on one reused stopwatch ID.
 */
using UnityEngine;
using Chaos;

public class LightningMinion : BasicMinion
{
    private static GameObject prefab;
    private ParticleEffect lightningEmitter;
    public Transform coreTrans;
    private int atkCount = 6;
    private float atkInterval = 0.1f;
    private float atkWindTime = 0.35f;
    private float atkExitTime = 1f;

    public static GameObject Prefab
    {
        get => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/LightningMinion.prefab"));
    }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new MinionIdleState("Idle", fsm, this)
        {
            animName = "Idle"
        });
        fsm.AddState(new FollowParentState("FollowParent", fsm, this)
        {
            animName = "Run"
        });
        fsm.AddState(new MoveToEnemyState("MoveToEnemy", fsm, this)
        {
            animName = "Run"
        });
        fsm.AddState(new LightningMinionAttackState("Attack", fsm, this));
        fsm.AddState(new FrozenState("Frozen", fsm, this));
        fsm.AddState(new MinionHurtState("Hurt", fsm, this));
        // Dead uses the lightning-specific state so that the aura stops on death.
        fsm.AddState(new LightningMinionDeadState("Dead", fsm, this));
        fsm.ChangeState(fsm.defaultStateName, false);
    }

    public override void Start()
    {
        base.Start();
        if (isEnemy)
        {
            // Enemies keep atkCount at 6 and get a radius 25% smaller, a 0.5 s windup and a 2 s
            // exit. Allies get 6 hits, or 8 when empowered.
            attackRadius *= 0.75f;
            atkWindTime = 0.5f;
            atkExitTime = 2f;
        }
        else
        {
            atkCount = isEmpowered ? 8 : 6;
        }
        lightningEmitter = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
        lightningEmitter.reqFollowTrans = true;
        lightningEmitter.Play(8, position: coreTrans.position, overrides: LightningAuraEffect.SmallAuraOverride, followTransform: coreTrans, loop: true);
    }

    public override void PlaySpawnEffect(Vector2 givenPosition)
    {
        // Returns early when coreTrans is not assigned, because both the effect and the sound are
        // placed at it.
        if (coreTrans == null)
        {
            return;
        }
        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, coreTrans.position);
        SoundManager.PlayAudioWithDistance("TeleStrike", coreTrans.position, overridePitch: 1.25f);
    }

    public class LightningMinionDeadState : MinionDeadState
    {
        /// <summary>
        /// A LightningMinion-typed reference, so that OnEnter can reach lightningEmitter and
        /// coreTrans.
        /// </summary>
        public LightningMinion parent;
        public LightningMinionDeadState(string newName, FSM newFSM, LightningMinion newEnt) : base(newName, newFSM, newEnt) 
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.anim.Play("Dead", -1, 0f);
            // Guarded because lightningEmitter stays null until Start has run.
            if (parent.lightningEmitter != null)
            {
                parent.lightningEmitter.Stop();
            }
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, parent.coreTrans.position);
            SoundManager.PlayAudioWithDistance("LightningBurst", parent.coreTrans.position, overridePitch: Random.Range(0.7f, 0.8f));
        }
    }

    public class LightningMinionAttackState : State<LightningMinion>
    {
        private Vector2 atkPosition;
        private Vector2 targetPosition;
        private Vector2 targetHBPos;
        private Vector2 targetVector;
        private bool moveCompleted;
        private bool attackCompleted;
        private bool delayCompleted;
        private int delayStopwatchID;
        private LightningStream currentLS;

        public LightningMinionAttackState(string newName, FSM newFSM, LightningMinion newEnt) : base(newName, newFSM, newEnt) { }

        public override void OnEnter()
        {
            // Both the target's root and its hurt box are recorded. The root is the approach goal,
            // and the hurt box sets the firing direction from coreTrans.
            targetPosition = (Vector2)parent.closestTargetInfo.transform.position;
            targetHBPos = (Vector2)parent.closestTargetInfo.hurtBoxTransform.position;
            targetVector = (targetHBPos - (Vector2)parent.coreTrans.position).normalized;
            moveCompleted = false;
            attackCompleted = false;
            delayCompleted = false;
        }

        public override void Update()
        {
            // Every phase waits on the same stopwatch ID. FixedUpdate starts it for the windup,
            // and this method restarts it for the stream and the exit.
            if (!ChaosStopwatch.Check(delayStopwatchID))
            {
                return;
            }

            if (!moveCompleted)
            {
                return;
            }
            if (!attackCompleted)
            {
                attackCompleted = true;
                // The stream lasts atkCount × atkInterval: 6 × 0.1 = 0.6 s, or 0.8 s for an
                // empowered ally.
                delayStopwatchID = ChaosStopwatch.Begin(parent.atkCount * parent.atkInterval);
                FireLightningStream(parent.coreTrans.position, targetPosition);
                parent.anim.Play("Attack", -1, 0f);
                CameraController.ShakeCamera(0.5f);
            }
            else if (!delayCompleted)
            {
                delayCompleted = true;
                delayStopwatchID = ChaosStopwatch.Begin(parent.atkExitTime);
                // Moves opposite the firing direction at dash speed, then waits atkExitTime before
                // returning to the default state.
                parent.movement.moveVector = -targetVector;
                parent.movement.MoveToMoveVector(parent.movement.dashSpeedStat.CurrentValue);
                PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(8, position: parent.coreTrans.position);
                parent.anim.Play("Idle", -1, 0f);
                CameraController.ShakeCamera(0.25f);
            }
            else
            {
                // For a plain ally, the time after arrival is 0.35 windup + 0.6 stream + 1 exit,
                // about 1.95 s.
                fsm.ChangeState(fsm.defaultStateName);
            }
        }

        public override void FixedUpdate()
        {
            if (!moveCompleted)
            {
                // Runs every fixed step until the call reports arrival. Update holds the rest of
                // the attack back on moveCompleted.
                moveCompleted = parent.MoveToTargetOrFollowPath(parent.transform.position, targetPosition, parent.attackRadius, parent.attackRadius, "Run");
                if (moveCompleted)
                {
                    parent.movement.EndMovement();
                    delayStopwatchID = ChaosStopwatch.Begin(parent.atkWindTime);
                    atkPosition = parent.coreTrans.position;
                    // The end point is recomputed along the direction captured on entry, out to
                    // attackRadius, and passed through Globals.GetLinecastVector with the upper
                    // wall and obstacle layer. The beam therefore keeps the original aim rather
                    // than following the target's later position.
                    targetPosition = Globals.GetLinecastVector(atkPosition, atkPosition + (targetVector * parent.attackRadius), ChaosCollisions.layerUpperWallAndObst);
                    if (parent.isEnemy)
                    {
                        // Only enemy minions show a warning, and it lasts for the windup time.
                        CreateLightningWarning(atkPosition, targetPosition);
                    }
                }
            }
        }

        public override void OnExit()
        {
            // Stops the stream whenever the state exits, including before all its hits have
            // landed.
            if (currentLS != null)
            {
                currentLS.StopAttack();
            }
        }

        private void CreateLightningWarning(Vector2 givenStart, Vector2 givenEnd)
        {
            LightningWarning temp = Globals.ChaosInst<LightningWarning>(LightningWarning.Prefab, givenPosition: givenStart);
            temp.Init(givenStart, givenEnd, parent.atkWindTime);
        }

        private void FireLightningStream(Vector2 givenPosition, Vector2 givenEnd)
        {
            currentLS = Globals.ChaosInst<LightningStream>(LightningStream.Prefab, givenPosition: givenPosition);
            currentLS.targetLocation = givenEnd;
            currentLS.flipStartEndPos = true;
            // Uses skillLevel and isUltimate here, whereas the fire minion's projectile uses
            // atkLevel.
            currentLS.attack.SetAttackInfo(parent.skillCategory, parent.skillID, parent.skillLevel, parent.isUltimate);
            // hitCount and hitInterval match the stopwatch length that Update sets for the stream.
            currentLS.hitCount = parent.atkCount;
            currentLS.hitInterval = parent.atkInterval;

            LightningBurst.CreateBurst(givenPosition, string.Empty, string.Empty, 1, 0.5f, false);
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(8, position: givenPosition);
        }
    }
}
