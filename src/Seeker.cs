/*
 * Runs a thrown summon that, once its throw completes, trails a follow transform and then homes in
 * on the closest target found in range, dying on contact, on falling, or when its duration runs
 * out. Awake builds a three-state machine (Idle, Fall, Dead). Start sets health, hooks the
 * attack's collision event and picks allies or enemies as the target list. The Idle state drives
 * movement and records claimed targets in the static targetDict, whose per-ClusterID lists are
 * shared by every seeker in a cluster. Death goes through SeekerDeadState, which calls OnDead to
 * notify listeners and destroy the object.
 */
using System.Collections.Generic;
using UnityEngine;

using Chaos;

public class Seeker : Entity
{
    public delegate void SeekerDeadEventHandler(Seeker givenSeeker);
    /// <summary>
    /// Shared by all seekers. Each cluster ID maps to a list of objects, filled from SetTransforms'
    /// exclude list and from targets claimed in the Idle state, and that list is handed to every
    /// target search in the cluster.
    /// </summary>
    protected static Dictionary<string, List<GameObject>> targetDict = new Dictionary<string, List<GameObject>>();
    private static Color outlineColor = new Color(0F, 1F, 1F, 0.6F);

    public bool isEmpowered;
    public ThrownItem thrownItem;
    string clusterID = string.Empty;
    public string ClusterID
    {
        get { return clusterID; }
        // Assigning a new ID creates its list, so later targetDict[ClusterID] lookups find a key;
        // reassigning an existing ID keeps the list that is already there.
        set
        {
            clusterID = value;
            if (!targetDict.ContainsKey(clusterID))
                targetDict[clusterID] = new List<GameObject>();

        }
    }

    public float followDistance = 3F;
    public float homingRadius = 10F;
    public bool splitTargets = true;

    GameObject parentObject;
    Transform parentTrans;
    Transform followTrans;
    /// <summary>
    /// Falls back from the follow transform to the parent transform and finally to the seeker
    /// itself. In that last case the Idle distance check measures zero, so no follow movement is
    /// made.
    /// </summary>
    protected Transform FollowTransform
    {
        get
        {
            if (followTrans != null)
                return followTrans;
            else if (parentTrans != null)
                return parentTrans;
            return transform;
        }
    }

    HealthBar healthBar;
    CastBar durationBar;
    ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(1F);
    /// <summary>
    /// Idle reads durationStopwatch only after the throw completes and sends the seeker to Dead
    /// once it is not running, so this delay bounds how long the seeker stays active.
    /// </summary>
    public void SetDuration(float givenTime)
    {
        durationStopwatch.SetDelay(givenTime, false, true);
    }

    public SeekerDeadEventHandler onDeadEventHandlers;

    Collider2D atkCollider;
    bool atkColEnabled;
    protected bool atkColActivated;
    ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.25F);

    public int startingHealth = 5;
    public bool isEnemy;
    protected List<GameObject> targetList;

    public override void Awake()
    {
        disablePreventFallCollider = true;

        base.Awake();

        thrownItem = GetComponent<ThrownItem>();
        facingDirection = FacingDirection.Neutral;

        // The FSM is built in Awake, so its states exist before Start hooks HandleCollision and
        // before Reset can be called.
        InitFSM();
    }
    public virtual void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new SeekerIdleState("Idle", fsm, this));
        fsm.AddState(new SeekerFallState("Fall", fsm, this));
        fsm.AddState(new SeekerDeadState("Dead", fsm, this));
        // Enters Idle at once; its OnEnter adds the follow speed override and makes sure a cluster
        // list exists.
        fsm.ChangeState(fsm.defaultStateName, false);
    }

    public override void Start()
    {
        base.Start();
        health.healthStat.SetInitialBaseValue(startingHealth);
        if (SummonedEntity.useHealthOverride)
            health.healthStat.AddMod(SummonedEntity.healthOverrideMod);

        // Removing before adding keeps a single subscription if this hookup runs again on the same
        // attack.
        attack.entityCollisionEventHandlers -= HandleCollision;
        attack.entityCollisionEventHandlers += HandleCollision;
        atkCollider = attack.collider;
        // The attack collider starts off; FixedUpdate only begins pulsing it after Idle finds a
        // target and sets atkColActivated.
        atkCollider.enabled = false;
        atkColEnabled = false;
        atkColActivated = false;

        SetAffiliation();
        if (isEnemy)
        {
            // Enemy seekers never add their targets to the shared list, home within 10 units,
            // trail at 5, move slower and get the outline colour. Allied seekers instead get a
            // health bar and a duration bar bound to durationStopwatch's ID.
            splitTargets = false;
            homingRadius = 10F;
            followDistance = 5F;
            health.healthStat.AddMod(EnemyGlobalStatManager.healthMod);
            movement.moveSpeedStat.AddMod(new NumVarStatMod("EnemySeeker", -0.6F, 10, VarStatModType.Multiplicative, false));
            if (spriteRenderer != null)
                spriteRenderer.material.SetColor("_OutlineColor", outlineColor);
        }
        else
        {
            healthBar = Globals.ChaosInst<HealthBar>(HealthBar.Prefab, null);
            healthBar.parentTrans = transform;
            healthBar.parentHealth = health;
            healthBar.SetBarDimensions(lMin: 0.46F, lMax: 0.54F, bMin: 0.45F, bMax: 0.46F);
            
            durationBar = Globals.ChaosInst<CastBar>(CastBar.Prefab, null);
            durationBar.parentTrans = transform;
            durationBar.SetBarDimensions(xMin: 0.46F, xMax: 0.54F, yMin: 0.44F, yMax: 0.45F);
            durationBar.StartCast(durationStopwatch.ID, false);
        }
    }

    /// <summary>
    /// Enemies hunt GameController.allies and allies hunt GameController.enemies. The hurt box and
    /// floor contact are renamed, and the hurt box layer is moved to match the side.
    /// </summary>
    public void SetAffiliation()
    {
        if (isEnemy)
        {
            targetList = GameController.allies;
            hurtBoxCollider.gameObject.name = "EnemyHurtBox";
            hurtBoxCollider.gameObject.layer = LayerMask.NameToLayer("Enemy");
            floorContact.name = "EnemyFloorContact";
        }
        else
        {
            targetList = GameController.enemies;
            hurtBoxCollider.gameObject.name = "AllyHurtBox";
            hurtBoxCollider.gameObject.layer = LayerMask.NameToLayer("Player");
            floorContact.name = "AllyFloorContact";
        }
    }
    /// <summary>
    /// Once activated, FixedUpdate pulses the attack collider. Whenever atkStopwatch is idle, a
    /// disabled collider is enabled and the stopwatch is started, and the next idle tick disables
    /// it. The collider is therefore on while the stopwatch runs and off for one physics step
    /// between pulses.
    /// </summary>
    public override void FixedUpdate()
    {
        base.FixedUpdate();
        if (!atkColActivated || atkStopwatch.IsRunning)
            return;
        if (!atkColEnabled)
        {
            atkColEnabled = true;
            atkCollider.enabled = true;
            atkStopwatch.IsRunning = true;
        }
        else
        {
            atkColEnabled = false;
            atkCollider.enabled = false;
        }
    }

    /// <summary>
    /// parentObject is passed to every target search. excludeList entries join this cluster's list,
    /// and null entries are pruned. ClusterID must already be registered through its setter, or the
    /// dictionary indexer throws KeyNotFoundException; this includes the default empty ID.
    /// </summary>
    public virtual void SetTransforms(Transform givenParent, Transform givenFollow, List<GameObject> excludeList = null)
    {
        followTrans = givenFollow;
        parentTrans = givenParent;
        if (parentTrans != null)
            parentObject = parentTrans.gameObject;
        if (excludeList != null)
        {
            targetDict[ClusterID].AddRange(excludeList);
            targetDict[ClusterID].RemoveNullValues();
        }
    }
    public virtual void SetThrowPosition(Vector2 givenPosition)
    {
        if (thrownItem != null)
            thrownItem.targetPosition = givenPosition;
    }
    /// <summary>
    /// Any entity the attack collider hits sends the seeker to Dead, whose OnEnter destroys it.
    /// </summary>
    public virtual void HandleCollision(Entity givenEnt)
    {
        fsm.ChangeState("Dead", false);
    }

    /// <summary>
    /// Returns to the default state and clears the pulse flags, so no attack collider is active
    /// until Idle finds a target again.
    /// </summary>
    public virtual void Reset()
    {
        fsm.ChangeState(fsm.defaultStateName, true);
        atkCollider.enabled = false;
        atkColEnabled = false;
        atkColActivated = false;
    }

    /// <summary>
    /// Unsubscribes first so the dying seeker stops receiving collision events. Listeners then run
    /// with this seeker before Destroy is requested.
    /// </summary>
    public virtual void OnDead()
    {
        if (attack != null)
            attack.entityCollisionEventHandlers -= HandleCollision;

        if (onDeadEventHandlers != null)
            onDeadEventHandlers(this);

        if (gameObject != null)
            Destroy(gameObject);
    }

    public virtual void PlaySeekerAudio()
    { }

    public class SeekerIdleState : State<Seeker>
    {
        FacingDirection currentDirection;
        /// <summary>
        /// A speed override used while following; it is removed when homing starts, so homing uses
        /// the seeker's own move speed stat.
        /// </summary>
        NumVarStatMod followMod = new NumVarStatMod("Follow", 10F, 10, VarStatModType.Override, false);
        NumVarStatMod animSpeedMod = new NumVarStatMod("Follow", 3F, 10, VarStatModType.Multiplicative, false);

        List<GameObject> usedTargetsList;
        TargetInfo targetInfo;

        public bool homing;
        public bool collidersEnabled;

        public SeekerIdleState(string stName, FSM stFSM, Seeker stEnt)
            : base(stName, stFSM, stEnt)
        { }

        /// <summary>
        /// homing is cleared on every entry, so a seeker re-entering Idle searches again. An
        /// unknown cluster ID is replaced with "Empty", registering it, so Update's targetDict
        /// lookup cannot miss.
        /// </summary>
        public override void OnEnter()
        {
            homing = false;
            parent.movement.moveSpeedStat.AddMod(followMod);
            if (!targetDict.ContainsKey(parent.ClusterID))
                parent.ClusterID = "Empty";
        }
        public override void Update()
        {
            // Nothing happens until the throw completes; the hurt box and floor colliders are
            // switched on once, on the first update after that.
            if (!parent.thrownItem.throwComplete)
                return;
            if (!collidersEnabled)
            {
                collidersEnabled = true;
                SetColliderStatus(true);
            }

            if (parent.gameObject == null || !parent.durationStopwatch.IsRunning)
            {
                fsm.ChangeState("Dead", false);
                return;
            }

            if (!homing)
            {
                usedTargetsList = targetDict[parent.ClusterID];
                // Searches parent.targetList within homingRadius, handing over the cluster list
                // and parentObject. A result counts only if both it and its transform exist.
                targetInfo = GetClosestTarget(parent.targetList, parent.transform.position, parent.homingRadius,
                    false, usedTargetsList, parent.parentObject, true, parent.lineOfSightLayerMask);

                homing = targetInfo != null && targetInfo.transform != null;
                if (!homing)
                {
                    // With no target, the seeker moves toward FollowTransform only while farther
                    // than followDistance. With the default of 3, it moves at 4 units, and at 2.5
                    // no movement call is made.
                    if (Vector2.Distance(parent.transform.position, parent.FollowTransform.position) > parent.followDistance)
                        HandleMovement(parent.FollowTransform);
                    return;
                }
                else
                {
                    parent.movement.moveSpeedStat.RemoveMod(followMod);
                    parent.animSpeedHandler.Modify(animSpeedMod, true);
                    parent.atkColActivated = true;

                    // With splitTargets, the target joins the shared list that every search in
                    // this cluster receives; a target already listed is not added twice.
                    if (parent.splitTargets && !usedTargetsList.Contains(targetInfo.gameObject))
                        usedTargetsList.Add(targetInfo.gameObject);
                }
            }

            // homing stays true for the rest of this state, so if the chosen target is destroyed
            // the seeker dies rather than searching again.
            if (targetInfo.transform == null)
                fsm.ChangeState("Dead", false);
            else
                HandleMovement(targetInfo.transform);
        }
        /// <summary>
        /// Removes this seeker's target from the shared list and prunes destroyed entries when the
        /// seeker leaves Idle for Fall or Dead.
        /// </summary>
        public override void OnExit()
        {
            if (usedTargetsList == null)
                return;
            if (targetInfo != null && targetInfo.gameObject != null)
                usedTargetsList.Remove(targetInfo.gameObject);
            usedTargetsList.RemoveNullValues();
        }

        /// <summary>
        /// The directional roll animation restarts only when the primary direction of the move
        /// vector changes, not on every frame of movement.
        /// </summary>
        public virtual void HandleMovement(Transform givenTrans)
        {
            if (givenTrans == null)
                return;
            
            parent.movement.MoveToTarget(givenTrans, 0F, 0F);
            currentDirection = Globals.GetPrimaryDirection(parent.movement.moveVector, false, false);
            if (parent.facingDirection != currentDirection)
            {
                parent.anim.PlayDirectional("Roll" + currentDirection, -1, 0F);
                parent.facingDirection = currentDirection;
            }
        }
        /// <summary>
        /// The hurt box and floor colliders are each toggled only if present.
        /// </summary>
        public virtual void SetColliderStatus(bool givenStatus)
        {
            if (parent.hurtBoxCollider != null)
                parent.hurtBoxCollider.enabled = givenStatus;
            if (parent.floorCollider != null)
                parent.floorCollider.enabled = givenStatus;
        }
    }
    /// <summary>
    /// A fall always ends in death once the base fall reports finishedFalling.
    /// </summary>
    public class SeekerFallState : Entity.FallState
    {
        public SeekerFallState(string stName, FSM stFSM, Seeker stEnt)
            : base(stName, stFSM, stEnt)
        {

        }
        public override void Update()
        {
            base.Update();
            if (finishedFalling)
                fsm.ChangeState("Dead", false);
        }
    }
    public class SeekerDeadState : State<Seeker>
    {
        public SeekerDeadState(string stName, FSM stFSM, Seeker stEnt)
            : base(stName, stFSM, stEnt)
        {

        }
        public override void OnEnter()
        {
            parent.OnDead();
        }
    }
}
