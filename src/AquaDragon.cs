/*
 * Drives a homing water projectile. Once Initialize supplies a transform to follow, a target list,
 * a heading and a weave side, it flies toward or circles that transform, switches to chasing the
 * closest target near it, and removes itself when its lifetime runs out. All steering goes through
 * MoveToVector, which eases the heading toward a goal, adds a side-to-side weave and hands the
 * result to Movement. Start builds a chain of attack copies that trail the body by replaying a
 * short history of its positions and headings in LateUpdate. Initialize has to run before Start,
 * because Start sizes that chain from the segment count that Initialize may raise.
 */
using Rewired;
using System.Collections.Generic;
using UnityEngine;

public class AquaDragon : MonoBehaviour
{
    public static GameObject Prefab
    {
        // Loaded from the asset bundle on first access, then shared by every instance through the
        // static field.
        get { return AquaDragon.prefab ?? (AquaDragon.prefab = ChaosBundle.Get("Assets/Prefabs/Areaeffects/AquaDragon.prefab")); }
    }

    private static GameObject prefab;

    /// <summary>
    /// Search radius handed to Entity.GetClosestTarget, measured around the followed transform
    /// rather than around the dragon.
    /// </summary>
    private float targetRange = 12f;
    /// <summary>
    /// IdleState derives its squared start and exit orbit radii from this value.
    /// </summary>
    private float orbitRadius = 2f;
    /// <summary>
    /// Lerp factor per fixed step; with a 0.02 s fixed step, 3 × 0.02 moves the heading 6% of the
    /// way to its goal each step.
    /// </summary>
    private float targetSpeed = 3f;
    /// <summary>
    /// While this runs, which is one second after each SetTargetVector, MoveToVector steers toward
    /// targetVector and ignores any vector passed to it.
    /// </summary>
    private ChaosQuickStopwatch retargetStopwatch = new ChaosQuickStopwatch(1f);
    /// <summary>
    /// One weave period; MoveToVector restarts it and flips arcFlip each time it expires, so the
    /// weave alternates sides every 1.5 s.
    /// </summary>
    private ChaosQuickStopwatch arcStopwatch = new ChaosQuickStopwatch(1.5f);

    private FSM fsm;
    public Animator anim;
    public Rigidbody2D rigidbody2D;
    public Movement movement;
    public Attack attack;
    public Transform spriteTrans;
    [HideInInspector]
    public Transform followTrans;
    [HideInInspector]
    public List<GameObject> targetGroup;
    private TargetInfo closestTargetInfo;
    private Vector2 targetVector;
    private Vector2 currentVector;
    private Vector2 arcVector;
    private float arcLerpValue;
    private bool arcFlip;

    /// <summary>
    /// Number of trailing attack segments; Initialize adds two when empowered, giving 6.
    /// </summary>
    private int atkSegCount = 4;
    private Tuple<Transform, Attack>[] atkTransArr;
    /// <summary>
    /// Holds one more entry than there are segments because segment i lerps between entries i + 1
    /// and i; entry 0 is the newest sample of the body.
    /// </summary>
    private Tuple<Vector2, Vector2>[] atkPosAndDirArr;
    /// <summary>
    /// Index of the next segment to reveal; it advances one per tick and wraps with modulo, and
    /// re-enabling an already active segment changes nothing.
    /// </summary>
    private int atkIndexStart;
    private int atkIndexPrev;
    private int atkIndexNext;
    /// <summary>
    /// Sampling tick of the trail: a new history entry is recorded every 0.0625 s, 16 times a
    /// second.
    /// </summary>
    private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.0625f);
    private float atkLerpValue;

    private int lifeStopwatchID;
    public float lifeTime = 8f;
    private bool destroyQueued;

    /// <summary>
    /// Keeps LateUpdate from rotating the sprite from movement.moveVector until MoveToVector has
    /// written it at least once.
    /// </summary>
    private bool moveVecSet;

    private void Awake()
    {
        // The states are built here so the machine is already in Idle before Initialize or Start
        // run.
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new AquaDragon.IdleState("Idle", fsm, this));
        fsm.AddState(new AquaDragon.AttackState("Attack", fsm, this));
        fsm.AddState(new AquaDragon.DeadState("Dead", fsm, this));
        fsm.ChangeState(fsm.defaultStateName, false);
        currentVector = Vector2.zero;
    }

    public void Initialize(Transform givenTransform, List<GameObject> givenGroup, Vector2 givenVector, bool givenFlip, bool givenEmpowered)
    {
        followTrans = givenTransform;
        targetGroup = givenGroup;
        arcFlip = givenFlip;
        if (givenEmpowered)
        {
            atkSegCount += 2;
        }
        currentVector = givenVector;
        // Pointing targetVector at the current heading and starting the retarget stopwatch holds
        // the spawn heading for the first second.
        SetTargetVector(currentVector);
        spriteTrans.localEulerAngles = Globals.GetRotationVector(currentVector);
    }

    private void Start()
    {
        atkTransArr = new Tuple<Transform, Attack>[atkSegCount];
        atkPosAndDirArr = new Tuple<Vector2, Vector2>[atkSegCount + 1];
        Vector2 centreVec = transform.position;

        Attack newAtk;
        // Every history entry starts at the spawn point and heading, so all segments begin stacked
        // on the body and spread out as ticks record new samples; the extra last entry gets no
        // attack.
        for (int i = 0; i < atkSegCount + 1; i++)
        {
            atkPosAndDirArr[i] = new Tuple<Vector2, Vector2>(centreVec, currentVector);
            if (i == atkSegCount)
            {
                continue;
            }

            newAtk = Globals.ChaosInst<Attack>(attack.gameObject, transform, centreVec);
            newAtk.ChangeAttackInfoLevel(2);
            newAtk.gameObject.AddComponent<Rigidbody2D>();
            // Copies start inactive and LateUpdate reveals them one per tick starting at segment
            // 0, so the chain grows outward from the body.
            newAtk.gameObject.SetActive(false);
            atkTransArr[i] = new Tuple<Transform, Attack>(newAtk.transform, newAtk);
        }

        atkStopwatch.IsRunning = true;
        // Random.value lies between 0 and 1, so with lifeTime 8 the dragon lives between 8 and 9
        // seconds.
        lifeStopwatchID = ChaosStopwatch.Begin(lifeTime + Random.value);
        SoundManager.PlayWithDistAndSPR("AquaWhoosh", transform.position);
    }

    private TargetInfo UpdateTargetInfo()
    {
        // With no followed transform there is nothing to search around, so IdleState never attacks
        // and AttackState falls back to Idle.
        if (followTrans == null)
        {
            return null;
        }

        // The result is also kept in closestTargetInfo, which AttackState reads and OnTargetHit
        // clears.
        closestTargetInfo = Entity.GetClosestTarget(targetGroup, followTrans.position, targetRange, false, null, gameObject, true, ChaosCollisions.layerUpperWall);
        return closestTargetInfo;
    }

    private void SetTargetVector(Vector2 givenVector)
    {
        targetVector = givenVector;
        retargetStopwatch.IsRunning = true;
    }

    private void MoveToVector(Vector2? givenVector = null)
    {
        // Chooses the goal heading in this order: targetVector while the retarget stopwatch runs,
        // otherwise the given vector, otherwise the heading stays as it is; normalizing keeps it a
        // unit vector.
        if (retargetStopwatch.IsRunning)
        {
            currentVector = Vector2.Lerp(currentVector, targetVector, targetSpeed * Time.fixedDeltaTime).normalized;
            arcVector = Globals.GetPerpendicular(currentVector, arcFlip);
        }
        else if (givenVector != null)
        {
            currentVector = Vector2.Lerp(currentVector, (Vector2)givenVector, targetSpeed * Time.fixedDeltaTime).normalized;
            arcVector = Globals.GetPerpendicular(currentVector, arcFlip);
        }

        // PingPong over twice the stopwatch fraction rises from 0 to 1 at mid-period and falls
        // back to 0, so the weave offset peaks at 0.707 halfway through each period.
        arcLerpValue = Mathf.PingPong(arcStopwatch.TimePercentage * 2f, 1f);
        arcVector = Vector2.Lerp(Vector2.zero, arcVector, arcLerpValue) * 0.707f;

        if (!arcStopwatch.IsRunning)
        {
            arcStopwatch.IsRunning = true;
            arcFlip = !arcFlip;
        }

        // At that peak, a unit heading plus a 0.707 perpendicular gives a direction about 35
        // degrees off the heading after normalizing.
        movement.moveVector = (currentVector + arcVector).normalized;
        movement.MoveToMoveVector();

        attack.knockbackOverwriteVector = movement.moveVector;

        if (!moveVecSet)
        {
            moveVecSet = true;
        }
    }

    private void Update()
    {
        if (fsm != null)
        {
            fsm.currentState.Update();
        }
    }

    private void FixedUpdate()
    {
        if (fsm != null)
        {
            fsm.currentState.FixedUpdate();
        }
    }

    private void LateUpdate()
    {
        if (destroyQueued)
        {
            return;
        }

        // Lifetime is checked before the state's LateUpdate, so an expired dragon does no further
        // state work that frame.
        if (ChaosStopwatch.Check(lifeStopwatchID))
        {
            destroyQueued = true;
            fsm.ChangeState("Dead");
            return;
        }

        if (fsm != null)
        {
            fsm.currentState.LateUpdate();
        }

        if (moveVecSet && spriteTrans != null)
        {
            spriteTrans.localEulerAngles = Globals.GetRotationVector(movement.moveVector);
        }

        // The check reads the previous frame's fraction, so a tick is closed one frame after it
        // reaches 100%; the next segment is then revealed and the history shifts by one.
        if (atkLerpValue >= 1f)
        {
            atkStopwatch.IsRunning = true;
            atkTransArr[atkIndexStart].First.gameObject.SetActive(true);
            atkIndexStart = (atkIndexStart + 1) % atkSegCount;
            // Copies run from the oldest entry backward so each entry takes its newer neighbour's
            // value before that value is overwritten; the oldest sample is dropped.
            for (int i = atkSegCount; i > 0; i--)
            {
                atkPosAndDirArr[i].First = atkPosAndDirArr[i - 1].First;
                atkPosAndDirArr[i].Second = atkPosAndDirArr[i - 1].Second;
            }
            atkPosAndDirArr[0].First = transform.position;
            atkPosAndDirArr[0].Second = movement.moveVector;
        }

        atkLerpValue = atkStopwatch.TimePercentage;
        for (int i = 0; i < atkSegCount; i++)
        {
            // Segment i slides from entry i + 1 to entry i over each tick, with each later segment
            // one sample further back; at a fraction of 0.5, segment 0 sits halfway between the
            // two newest samples.
            atkTransArr[i].First.position = Vector2.Lerp(atkPosAndDirArr[i + 1].First, atkPosAndDirArr[i].First, atkLerpValue);
            // Knockback direction is blended the same way, so each segment pushes along the
            // direction the body flew at that point.
            atkTransArr[i].Second.knockbackOverwriteVector = Vector2.Lerp(atkPosAndDirArr[i + 1].Second, atkPosAndDirArr[i].Second, atkLerpValue);
        }
    }

    /// <summary>
    /// Flies toward the followed transform, circles it once inside the orbit radius, and polls for
    /// targets every 0.25 s, switching to Attack when one is found.
    /// </summary>
    public class IdleState : State<AquaDragon>
    {
        private float sqDistToParent;
        private Vector2 followVector;
        private float sqStartRadius = 2f;
        private float sqExitRadius = 4f;
        private bool isOrbiting;

        private ChaosQuickStopwatch targetStopwatch = new ChaosQuickStopwatch(0.25f);
        private NumVarStatMod moveSpeedMod;

        public IdleState(string newName, FSM newFSM, AquaDragon newEnt) : base(newName, newFSM, newEnt)
        {
            // With orbitRadius 2 the squared radii become 4 and (4 + 2)² = 36, so orbiting starts
            // inside 2 units and lasts until the distance exceeds 6; the gap keeps the state from
            // toggling at a single boundary.
            sqStartRadius = parent.orbitRadius;
            sqExitRadius += sqStartRadius;
            sqStartRadius *= sqStartRadius;
            sqExitRadius *= sqExitRadius;
            // Speed override of 12, applied to moveSpeedStat only while orbiting.
            moveSpeedMod = new NumVarStatMod("OrbitSpeedMod", 12f, 10, VarStatModType.Override);
        }

        public override void OnEnter()
        {
        }

        public override void FixedUpdate()
        {
            if (!targetStopwatch.IsRunning)
            {
                targetStopwatch.IsRunning = true;
                if (parent.UpdateTargetInfo() != null)
                {
                    fsm.ChangeState("Attack");
                    return;
                }
            }

            if (parent.followTrans == null)
            {
                return;
            }

            followVector = parent.followTrans.position - parent.transform.position;
            sqDistToParent = followVector.sqrMagnitude;
            if (isOrbiting)
            {
                if (sqDistToParent < sqExitRadius)
                {
                    // The perpendicular of the direction to the followed transform is the tangent
                    // of a circle around it, so steering along it makes the dragon circle.
                    parent.MoveToVector(Globals.GetPerpendicular(followVector.normalized, true));
                }
                else
                {
                    // Leaving the orbit drops the speed override and locks the heading on the
                    // followed transform for a second.
                    isOrbiting = false;
                    parent.movement.moveSpeedStat.Modify(moveSpeedMod, false);
                    parent.SetTargetVector(followVector.normalized);
                }
            }
            else if (sqDistToParent < sqStartRadius)
            {
                // Entering the orbit locks the tangent at this moment as the heading for a second,
                // during which the per-step tangent in the branch above is ignored.
                isOrbiting = true;
                parent.movement.moveSpeedStat.Modify(moveSpeedMod, true);
                parent.SetTargetVector(Globals.GetPerpendicular(followVector.normalized, true));
            }
            else
            {
                parent.MoveToVector(followVector.normalized);
            }
        }

        public override void OnExit()
        {
            // Dropped on exit so that a switch to Attack mid-orbit does not carry the orbit speed
            // override.
            parent.movement.moveSpeedStat.Modify(moveSpeedMod, false);
        }
    }

    /// <summary>
    /// Chases the cached closest target, stops aiming briefly after each hit, and returns to Idle
    /// once no target is left in range.
    /// </summary>
    public class AttackState : State<AquaDragon>
    {
        private Vector2 attackVector;

        /// <summary>
        /// After a hit on a non-destructible entity this runs for 0.5 s, during which FixedUpdate
        /// flies on without aiming, so the dragon passes through instead of sticking to the target.
        /// </summary>
        private ChaosQuickStopwatch targetStopwatch = new ChaosQuickStopwatch(0.5f);
        private NumVarStatMod moveSpeedMod = new NumVarStatMod("AtkSpeedMod", 12f, 10, VarStatModType.Override);
        private ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(3f);

        public AttackState(string newName, FSM newFSM, AquaDragon newEnt) : base(newName, newFSM, newEnt)
        {
        }

        public override void OnEnter()
        {
            // Removing before adding keeps the handler subscribed once, however often the state is
            // entered.
            parent.attack.entityCollisionEventHandlers -= OnTargetHit;
            parent.attack.entityCollisionEventHandlers += OnTargetHit;
            parent.movement.moveSpeedStat.Modify(moveSpeedMod, true);
        }

        public override void FixedUpdate()
        {
            if (targetStopwatch.IsRunning)
            {
                parent.MoveToVector();
                return;
            }

            // A cleared or vanished target triggers a fresh search; finding one locks the heading
            // toward it for a second through SetTargetVector.
            if (parent.closestTargetInfo == null || parent.closestTargetInfo.hurtBoxTransform == null)
            {
                if (parent.UpdateTargetInfo() == null)
                {
                    fsm.ChangeState(fsm.defaultStateName);
                }
                else
                {
                    parent.SetTargetVector(GetAttackVector());
                    parent.MoveToVector();
                }
            }
            else
            {
                // With a live target the goal is recomputed each step, though it is ignored while
                // the retarget stopwatch still runs.
                parent.MoveToVector(GetAttackVector());
            }
        }

        public override void OnExit()
        {
            parent.attack.entityCollisionEventHandlers -= OnTargetHit;
            parent.movement.moveSpeedStat.Modify(moveSpeedMod, false);
        }

        private void OnTargetHit(Entity givenEntity)
        {
            if (givenEntity != null && !(givenEntity is Destructible))
            {
                targetStopwatch.IsRunning = true;
            }

            // Every hit clears the cached target, so the first step after any pause searches again
            // and may pick a different target.
            parent.closestTargetInfo = null;
            if (audioStopwatch.IsRunning)
            {
                return;
            }

            audioStopwatch.IsRunning = true;
            SoundManager.PlayWithDistAndSPR("AquaWhoosh", parent.transform.position);
        }

        private Vector2 GetAttackVector()
        {
            // Zero when there is no target; otherwise the unit direction from the dragon to the
            // target's hurt box.
            if (parent.closestTargetInfo == null || parent.closestTargetInfo.hurtBoxTransform == null)
            {
                return Vector2.zero;
            }

            attackVector = (parent.closestTargetInfo.hurtBoxTransform.position - parent.transform.position).normalized;
            return attackVector;
        }
    }

    public class DeadState : State<AquaDragon>
    {
        private NumVarStatMod moveSpeedMod;

        public DeadState(string newName, FSM newFSM, AquaDragon newEnt) : base(newName, newFSM, newEnt)
        {
        }

        public override void OnEnter()
        {
            // Each segment's Attack component is switched off and a half-alpha water burst marks
            // its position, then a quarter-alpha burst marks the body before the object is
            // destroyed.
            for (int i = 0; i < parent.atkTransArr.Length; i++)
            {
                parent.atkTransArr[i].Second.enabled = false;
                PoolManager.GetPoolItem<ParticleEffect>("WaterExplosion").Emit(1, parent.atkTransArr[i].First.transform.position, ParticleEffectOverrides.StartColorAlpha0p5);
            }

            PoolManager.GetPoolItem<ParticleEffect>("WaterExplosion").Emit(1, parent.transform.position, ParticleEffectOverrides.StartColorAlpha0p25);
            Destroy(parent.gameObject);
        }

        public override void Update()
        {
        }
    }
}
