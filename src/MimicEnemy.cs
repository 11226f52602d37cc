/*
 * Defines an enemy that spawns with a sparkle effect and chest sound, sits idle shaking at random
 * intervals, and lunges at targets. The idle state waits out a spawn delay, then passes target
 * acquisition to the base idle logic. When nothing is found, it uses the shared shakeStopwatchID
 * to schedule shakes. The attack state dashes toward the target and, on its first hit, reverses
 * the dash and lengthens the exit timer. On death, an item may drop.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

public class MimicEnemy : Enemy
{
    /// <summary>
    /// -1 until a shake is first scheduled; written both by the idle state's shake timer and on
    /// returning from an attack.
    /// </summary>
    int shakeStopwatchID = -1;

    public MimicEnemy() { }

    // Methods
    public override void InitFSM()
    {
        fsm = new FSM()
        {
            defaultStateName = "Idle"
        };
        fsm.AddState(new MimicIdleState("Idle", fsm, this));
        fsm.AddState(new MimicAttackState("Attack", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        fsm.AddState(new MimicDeadState("Dead", fsm, this));

        fsm.ChangeState(fsm.defaultStateName);
    }

    public override void InitAudio()
    {
        // base.InitAudio is not called here; only these audio IDs are set.
        hurtAudioIDs = new string[1] { "MimicHurt" };
        deadAudioIDs = new string[1] { "MimicDead" };

        attackAudioID = "MimicAttack";
    }

    public override void Start()
    {
        base.Start();
        ParticleEffect pIns = PoolManager.GetPoolItem<ParticleEffect>("SparkleAura");

        // Ten particles, half a unit below the mimic's position.
        pIns.Emit(10, transform.position - Vector3.up * 0.5f, ParticleEffectOverrides.Radius1p5);

        SoundManager.PlayAudioWithDistance("StandardChestSpawn", transform.position);
    }

    public void PlayChompEffect()
    {
        // Sparks appear 0.75 units toward the side the mimic faces, measured from the attack
        // object's position.
        Vector3 sideVector = facingDirection == FacingDirection.Right ? Vector3.right : Vector3.left;
        PoolManager.GetPoolItem<ParticleEffect>("MetalSparkEmitter").Emit(3, attack.transform.position + sideVector * 0.75f, ParticleEffectOverrides.StartSpeed5);
    }

    public class MimicIdleState : IdleState
    {
        /// <summary>
        /// Typed as MimicEnemy so the state can reach shakeStopwatchID.
        /// </summary>
        public MimicEnemy parent;

        /// <summary>
        /// 2.5 s delay started on the first OnEnter only; spawnDelayCompleted means the delay has
        /// been started, not that it has finished.
        /// </summary>
        private ChaosQuickStopwatch spawnStopwatch = new ChaosQuickStopwatch(2.5f);
        private bool spawnDelayCompleted;

        public MimicIdleState(string newName, FSM newFSM, MimicEnemy newEnt) : base(newName,         newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Coming back from an attack while not alerted plays Close and schedules the next
            // shake 1.5 to 3 s later.
            if (!parent.alerted && parent.fsm.previousStateName.Contains("Attack"))
            {
                parent.anim.Play("Close", -1, 0);
                parent.shakeStopwatchID = ChaosStopwatch.Begin(Random.Range(1.5f, 3f));
            }

            if (!spawnDelayCompleted)
            {
                spawnDelayCompleted = true;
                spawnStopwatch.IsRunning = true;
            }
        }

        public override void Update()
        {
            // Base idle behaviour, including target acquisition, is skipped while the spawn
            // stopwatch runs.
            if (!spawnStopwatch.IsRunning)
            {
                base.Update();
            }
        }

        public override bool HandleTargetAcquisition()
        {
            if (base.HandleTargetAcquisition())
            {
                return true;
            }

            // No target acquired, shake randomly
            if (ChaosStopwatch.Check(parent.shakeStopwatchID))
            {
                // Random.Range on floats picks a fresh 1.5 to 3 s interval after each shake.
                parent.shakeStopwatchID = ChaosStopwatch.Begin(Random.Range(1.5f, 3f));
                parent.anim.Play("Shake", -1, 0);
                return false;
            }

            return false;
        }
    }

    public class MimicAttackState : AttackStateRotational
    {
        public MimicEnemy parent;
        private float atkTime = 0.2f;
        private Vector2 jumpVector;
        private bool jumpCompleted;
        private float colDelayTime = 0.75f;
        private bool collisionOccurred = false;
        private int colStopwatchID = -1;

        public MimicAttackState(string newName, FSM newFSM, MimicEnemy newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            ignoreRotation = true;
            ignoreEndMovement = true;
        }

        public override void OnEnter()
        {
            // Removing before adding keeps exactly one subscription across repeated entries;
            // removing a handler that isn't subscribed does nothing.
            parent.alerted = true;
            parent.attack.attackCollisionEventHandlers -= CheckCollision;
            parent.attack.attackCollisionEventHandlers += CheckCollision;
            base.OnEnter();

            collisionOccurred = false;
            jumpCompleted = false;
            // The direction is fixed at entry, so the dash doesn't re-aim.
            jumpVector = (parent.closestTargetInfo.position - parent.transform.position).normalized;
            parent.movement.dashVector = jumpVector;

            parent.attack.gameObject.SetActive(true);
            parent.attack.knockbackOverwriteVector = jumpVector;
            // The first exit check waits atkTime (0.2 s); a hit replaces this with the longer
            // colDelayTime.
            colStopwatchID = ChaosStopwatch.Begin(atkTime);

            PlayAttackAudio();
        }

        public override void Update()
        {
            // All movement and exit logic runs in FixedUpdate.
            return;
        }

        public override void FixedUpdate()
        {
            if (!jumpCompleted)
            {
                // The last argument turns false after a hit, while the dash carries on along the
                // reversed vector until DashToTarget reports completion.
                jumpCompleted = parent.movement.DashToTarget(null, false, false, !collisionOccurred);
            }

            if (parent.anim.AnimPlayed())
            {
                // Exit needs both the animation to have played and the collision stopwatch to have
                // elapsed.
                if (ChaosStopwatch.Check(colStopwatchID))
                {
                    parent.HandleExitTransitions();
                    return;
                }
            }
        }

        public override void OnExit()
        {
            parent.attack.attackCollisionEventHandlers -= CheckCollision;

            parent.attack.gameObject.SetActive(false);
        }

        private void CheckCollision(Collider2D col)
        {
            // Only the first collision per attack counts; later callbacks return at once.
            if (collisionOccurred)
            {
                return;
            }
            collisionOccurred = true;
            parent.attack.gameObject.SetActive(false);


            // Reversing the dash makes the mimic bounce back, and the 0.75 s timer holds off the
            // exit.
            parent.movement.dashVector = -jumpVector;
            colStopwatchID = ChaosStopwatch.Begin(colDelayTime);
            parent.anim.Play("IdleAttack", -1, 0);
        }
    }

    public class MimicDeadState : EnemyDeadState
    {
        public MimicEnemy parent;

        public MimicDeadState(string newName, FSM newFSM, MimicEnemy newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // One item drops only when Globals.RandBool is true.
            if (Globals.RandBool)
            {
                LootManager.DropItem(parent.transform.position, 1);
            }

            PoolManager.GetPoolItem<WoodBreakEffect>("WoodBreakEffect").EmitSingle(10, parent.transform.position);
        }
    }
}
