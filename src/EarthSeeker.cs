/*
 * Gives the seeker an earth variant with its own idle state. Once the thrown item has landed, the
 * seeker homes as the base idle state does. When its target comes within range, it leaps at the
 * target instead. The leap reuses the thrown item with this class's jump height and flight time,
 * and when that second throw completes, the idle state creates an earth burst and switches to
 * Dead. Start makes the leap higher and slower for enemy seekers, and OnDead adds debris and a
 * pebble sound before the base death handling.
 */
using UnityEngine;

public class EarthSeeker : Seeker
{
    private static GameObject prefab;
    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthSeeker.prefab"));

    /// <summary>
    /// This is compared against the squared distance, so 20 means a range of about 4.47 units.
    /// </summary>
    private float jumpRangeSq = 20f;
    private float jumpHeight = 2.25f;
    private float jumpTime = 0.25f;

    public override void InitFSM()
    {
        fsm = new FSM();

        fsm.defaultStateName = "Idle";

        fsm.AddState(new EarthSeekerIdleState("Idle", fsm, this));
        fsm.AddState(new SeekerFallState("Fall", fsm, this));
        fsm.AddState(new SeekerDeadState("Dead", fsm, this));

        // Idle is both the default state and the first state entered; the idle state enters Dead
        // by name after the landing.
        fsm.ChangeState(fsm.defaultStateName);
    }

    public override void Start()
    {
        base.Start();

        // Enemy jumps rise to 2.75 and take 0.5 s, instead of 2.25 and 0.25 s. These values are
        // read only when the leap starts, so setting them after base.Start still takes effect.
        if (isEnemy)
        {
            jumpHeight = 2.75f;
            jumpTime = 0.5f;
        }
    }

    public override void OnDead()
    {
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(3, transform.position, RockDebrisEmitter.SmallCircleFastExplosionOverride);
        SoundManager.PlayWithDistAndSPR("EarthPebble", transform.position, 1f);

        base.OnDead();
    }

    public override void PlaySeekerAudio()
    {
        SoundManager.PlayWithDistAndSPR("EarthPebbleShort", transform.position, 1f);
    }

    public class EarthSeekerIdleState : SeekerIdleState
    {
        private Vector2 currentPosition;
        /// <summary>
        /// This per-state flag is set at the leap, so the next finished throw is read as the
        /// landing.
        /// </summary>
        private bool jumpCompleted = false;
        EarthSeeker parent;

        public EarthSeekerIdleState(string stName, FSM stFSM, EarthSeeker stEnt) : base(stName, stFSM, stEnt)
        {
            parent = stEnt;
        }

        public override void Update()
        {
            // Nothing runs while the thrown item is still in flight; this covers both the first
            // throw and the leap.
            if (!parent.thrownItem.throwComplete) return;

            if (jumpCompleted)
            {
                CreateBurst(parent.transform.position);
                fsm.ChangeState("Dead");

                return;
            }

            base.Update();
        }

        public override void HandleMovement(Transform givenTrans)
        {
            if (givenTrans == null) return;

            // The seeker leaps only once, only while homing, and only when the squared distance is
            // under jumpRangeSq.
            if (!jumpCompleted && homing && Vector2.SqrMagnitude((Vector2)parent.transform.position - (Vector2)givenTrans.position) < parent.jumpRangeSq)
            {
                jumpCompleted = true;

                parent.thrownItem.throwHeight = parent.jumpHeight;
                parent.thrownItem.baseFlightTime = parent.jumpTime;
                parent.thrownItem.ThrowToTargetVector(givenTrans.position);
                // The seeker's collider is switched off for the leap.
                SetColliderStatus(false);
                parent.Reset();

                return;
            }

            base.HandleMovement(givenTrans);
        }

        private void CreateBurst(Vector2 givenPosition)
        {
            PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, givenPosition);

            // The burst uses the seeker's attack information at level 2.
            EarthBurst.CreateBurst(givenPosition, parent.attack.GetAtkInfoAtLevel(2), 2.5f);

            // Empowered seekers also drop a green poison bomb onto the landing spot, with no
            // random offset, no explosion delay and no casting circle.
            if (!parent.isEmpowered) return;

            var poisonBomb = Globals.ChaosInst<PoisonBomb>(PoisonBomb.Prefab, null, (Vector3)givenPosition, null);
            poisonBomb.attackBox.SetAttackInfo(parent.attack.atkInfo.skillCategory, "PoisonBurst", 1);
            poisonBomb.targetPosition = givenPosition;
            poisonBomb.baseFlightTime = 0.625f;
            poisonBomb.throwHeight = 3.5f;
            poisonBomb.randomOffset = 0f;
            poisonBomb.attackRadius = 2f;
            poisonBomb.explosionDelay = 0f;
            poisonBomb.useCastingCircle = false;
            poisonBomb.poisonDuration = 1f;
            poisonBomb.poisonType = PoisonType.Green;
        }
    }
}
