using System.Collections.Generic;
using UnityEngine;
using Chaos.AnimatorExtensions;

/// <summary>
/// Base of every summoned minion, for a player's skill or for an enemy summoner. The minion stays
/// near its owner (parentTrans), runs back when it falls too far behind, chases the closest target
/// found around the owner and hands over to the subclass's "Attack" state once in range. An ally
/// minion lives for summonDuration seconds; damage to zero health sends it to "Dead".
/// </summary>
public class BasicMinion : Entity
{
    #region Setup

    // Skill data, given by SetSkillInfo before Start
    [HideInInspector] public string skillID = string.Empty;
    [HideInInspector] public int skillLevel = 1;
    [HideInInspector] public bool isUltimate;
    [HideInInspector] public bool isEmpowered;

    /// <summary>
    /// Set by enemy summoners before Start: the minion then fights on the enemy side and targets
    /// allies.
    /// </summary>
    [HideInInspector] public bool isEnemy;

    /// <summary>
    /// Speed burst: while chasing a target the minion moves burstSpeedMultiplier times faster.
    /// </summary>
    [HideInInspector] public bool useBurst;
    public float burstSpeedMultiplier = 0.5f;

    // Owner
    [HideInInspector] public Transform parentTrans;
    [HideInInspector] public List<GameObject> parentSummonList;

    // Life
    [HideInInspector] public float summonDuration = 10f;
    [HideInInspector] public int startingHealth = 10;
    [HideInInspector] public int durationStopwatchID = -1;

    // Ranges
    /// <summary>
    /// Farther than this from its owner the idle minion runs back to it.
    /// </summary>
    public float idleDistToParent = 4f;
    /// <summary>
    /// Targets are searched within maxDistToParent + attackRadius of the owner, and a chasing
    /// minion farther than that from its owner gives up and runs back.
    /// </summary>
    public float maxDistToParent = 8f;
    /// <summary>
    /// A target within this distance (and in sight) can be attacked.
    /// </summary>
    public float attackRadius = 6f;

    [HideInInspector] public TargetInfo closestTargetInfo;
    [HideInInspector] public List<GameObject> targetList;
    [HideInInspector] public bool isIdle;
    [HideInInspector] public bool isDead;
    /// <summary>
    /// Played each time the minion starts moving, when set.
    /// </summary>
    [HideInInspector] public string moveAudioID = string.Empty;

    protected HealthBar healthBar;
    protected CastBar durationBar;

    private bool summonDurationActive = true;
    private bool durationStarted;
    private bool minionDestroyed;

    // Path following
    private float requestPathTime;
    private int requestPathStopwatchID = -1;
    private bool followingPath;
    private float minNodeDist = 0.25f;

    /// <summary>
    /// Whether the summon duration counts down. Turning it off pauses the running countdown and
    /// turning it back on resumes it; set before Start, false means no countdown at all.
    /// </summary>
    public bool useSummonDuration
    {
        get { return summonDurationActive; }
        set
        {
            summonDurationActive = value;
            if (!durationStarted)
                return;

            if (value)
                ChaosStopwatch.Resume(durationStopwatchID);
            else
                ChaosStopwatch.Pause(durationStopwatchID);
        }
    }

    #endregion

    #region Unity Functions

    public override void Awake()
    {
        base.Awake();

        // Paths are requested at most every 1.5 to 2 seconds, randomised per minion.
        requestPathTime = Random.Range(1.5f, 2f);

        InitFSM();
    }

    public override void Start()
    {
        base.Start();

        SetAffiliation();

        if (health != null)
        {
            // Base health first, so the override and difficulty mods apply on top of it.
            if (startingHealth > 0)
                health.healthStat.SetInitialBaseValue(startingHealth);
            if (SummonedEntity.useHealthOverride)
                health.healthStat.AddMod(SummonedEntity.healthOverrideMod);
            if (isEnemy)
                health.healthStat.AddMod(EnemyGlobalStatManager.healthMod);
        }

        // Only allies show bars, as other player summons do.
        if (!isEnemy && health != null)
        {
            healthBar = Globals.ChaosInst<HealthBar>(HealthBar.Prefab, null);
            healthBar.parentTrans = transform;
            healthBar.parentHealth = health;
            healthBar.SetBarDimensions(0.44f, 0.56f, 0.45f, 0.46f);
        }

        if (useSummonDuration && summonDuration > 0f)
        {
            durationStopwatchID = ChaosStopwatch.Begin(summonDuration);
            durationStarted = true;

            if (!isEnemy)
            {
                durationBar = Globals.ChaosInst<CastBar>(CastBar.Prefab, null);
                durationBar.parentTrans = transform;
                durationBar.SetBarDimensions(0.44f, 0.56f, 0.44f, 0.45f);
                durationBar.StartCast(durationStopwatchID, false);
            }
        }

        PlaySpawnEffect(transform.position);
    }

    public override void Update()
    {
        base.Update();

        // The summon time is up: the minion vanishes, unless it is already dying.
        if (durationStarted && useSummonDuration && !isDead && ChaosStopwatch.Check(durationStopwatchID))
            DestroyMinion();
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (fsm != null && fsm.currentState != null)
            fsm.currentState.FixedUpdate();
    }

    public override void OnDestroy()
    {
        base.OnDestroy();

        // Covers removal by other means than DestroyMinion, such as a scene change.
        RemoveFromLists();
        DestroyBars();
    }

    #endregion

    #region Setup Functions

    /// <summary>
    /// Default states: a melee minion that strikes with its Attack component. Subclasses replace
    /// this with their own attack states.
    /// </summary>
    public virtual void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";

        fsm.AddState(new MinionIdleState("Idle", fsm, this) { animName = "Idle" });
        fsm.AddState(new FollowParentState("FollowParent", fsm, this) { animName = "Run" });
        fsm.AddState(new MoveToEnemyState("MoveToEnemy", fsm, this) { animName = "Run" });
        fsm.AddState(new MinionAttackState("Attack", fsm, this));
        fsm.AddState(new FrozenState("Frozen", fsm, this));
        fsm.AddState(new MinionHurtState("Hurt", fsm, this));
        fsm.AddState(new MinionDeadState("Dead", fsm, this));

        fsm.ChangeState(fsm.defaultStateName, false);
    }

    public virtual void SetSkillInfo(string givenCategory, string givenSkillID, int givenLevel = 1, bool givenUltimate = false)
    {
        skillCategory = givenCategory;
        skillID = givenSkillID;
        skillLevel = givenLevel;
        isUltimate = givenUltimate;

        if (attack != null)
            attack.SetAttackInfo(skillCategory, skillID, skillLevel, isUltimate);
    }

    /// <summary>
    /// Picks the side: an enemy minion targets the allies and joins the enemy list and layer, an
    /// ally minion the reverse.
    /// </summary>
    public virtual void SetAffiliation()
    {
        // A hurt box or floor contact named for a side ("AllyHurtBox") is renamed for the side
        // taken; unprefixed names are left for the subclass.
        string sidePrefix = isEnemy ? "Enemy" : "Ally";
        if (hurtBoxTransform != null && hurtBoxTransform != transform)
            hurtBoxTransform.name = SwapSidePrefix(hurtBoxTransform.name, sidePrefix);
        if (floorContact != null)
            floorContact.name = SwapSidePrefix(floorContact.name, sidePrefix);

        if (isEnemy)
        {
            targetList = GameController.allies;
            SetLayer(LayerMask.NameToLayer("Enemy"));
            GameController.allies.Remove(gameObject);
            Enemy.AddEnemy(gameObject);
        }
        else
        {
            targetList = GameController.enemies;
            SetLayer(LayerMask.NameToLayer("Player"));
            GameController.enemies.Remove(gameObject);
            if (!GameController.allies.Contains(gameObject))
                GameController.allies.Add(gameObject);
        }
    }

    private static string SwapSidePrefix(string givenName, string sidePrefix)
    {
        if (givenName.StartsWith("Ally"))
            return sidePrefix + givenName.Substring("Ally".Length);
        if (givenName.StartsWith("Enemy"))
            return sidePrefix + givenName.Substring("Enemy".Length);
        return givenName;
    }

    private void SetLayer(int givenLayer)
    {
        if (hurtBoxCollider != null)
            hurtBoxCollider.gameObject.layer = givenLayer;
    }

    /// <summary>
    /// Effects shown when the minion appears; each minion kind has its own.
    /// </summary>
    public virtual void PlaySpawnEffect(Vector2 givenPosition)
    {
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(15, 0.05f, -1f, -1f, (Vector3)givenPosition);
    }

    #endregion

    #region Targets and Movement

    /// <summary>
    /// Closest target around the owner (or the minion itself when the owner is gone), within
    /// maxDistToParent + attackRadius; the owner's own summons are never chosen.
    /// </summary>
    public virtual TargetInfo FindClosestTarget()
    {
        Vector3 searchOrigin = parentTrans != null ? parentTrans.position : transform.position;
        return GetClosestTarget(targetList, searchOrigin, maxDistToParent + attackRadius, false, parentSummonList,
                                parentTrans != null ? parentTrans.gameObject : null);
    }

    /// <summary>
    /// A target is valid while its object exists and is active and, for an entity with health,
    /// while it has health left.
    /// </summary>
    public static bool IsTargetValid(TargetInfo givenInfo)
    {
        if (givenInfo == null || givenInfo.transform == null || givenInfo.gameObject == null || !givenInfo.gameObject.activeInHierarchy)
            return false;

        if (givenInfo.entity != null && givenInfo.entity.health != null && givenInfo.entity.health.CurrentHealthValue <= 0)
            return false;

        return true;
    }

    public float DistanceToParent
    {
        get { return parentTrans == null ? 0f : Vector2.Distance(transform.position, parentTrans.position); }
    }

    /// <summary>
    /// Walks straight at the target when it is in sight within losRange, else along a path from
    /// the pathfinder. Returns true on arriving within moveToRadius with the target in sight; when
    /// no path exists the minion stops and goes back to its default state.
    /// </summary>
    public bool MoveToTargetOrFollowPath(Vector3 startPos, Vector3 targetPos, float losRange, float moveToRadius = 0f, string moveAnimName = "Run")
    {
        PlayMoveAnim(moveAnimName);

        if (HasLineOfSight(startPos, targetPos, losRange, lineOfSightLayerMask))
        {
            ChaosStopwatch.Stop(requestPathStopwatchID);
            followingPath = false;

            FaceTarget(targetPos, 2);
            if (movement.MoveToTarget(targetPos, moveToRadius))
            {
                FaceTarget(targetPos, 2);
                return true;
            }

            return false;
        }

        if (!followingPath || ChaosStopwatch.Check(requestPathStopwatchID))
        {
            // A new path at most once per requestPathTime.
            requestPathStopwatchID = ChaosStopwatch.Begin(requestPathTime);
            if (FindAndTraversePath(Pathfinder.nodeMap, startPos, targetPos, minNodeDist, string.Empty, false, 2, true) == -1)
            {
                followingPath = false;
                movement.EndMovement();
                fsm.ChangeState(fsm.defaultStateName);
                return false;
            }
            followingPath = true;
        }
        else if (FindAndTraversePath(Pathfinder.nodeMap, startPos, targetPos, minNodeDist, string.Empty, false, 2, false) != 0)
        {
            // The end of the path (or a lost path) asks for a fresh one on the next call.
            followingPath = false;
        }

        FaceTarget(transform.position + (Vector3)movement.moveVector, 2);
        return false;
    }

    /// <summary>
    /// Starts the movement animation unless it is already playing.
    /// </summary>
    public void PlayMoveAnim(string moveAnimName)
    {
        if (anim == null || string.IsNullOrEmpty(moveAnimName))
            return;

        if (!anim.GetCurrentAnimatorStateInfo(0).IsName(moveAnimName))
            anim.Play(moveAnimName, -1, 0f);
    }

    public void PlayMoveAudio()
    {
        if (!string.IsNullOrEmpty(moveAudioID))
            SoundManager.PlayAudioWithDistance(moveAudioID, transform.position);
    }

    #endregion

    #region Removal

    /// <summary>
    /// Removes the minion at once: it leaves the target and summon lists, its bars go and the
    /// object is destroyed. Subclasses play their vanishing effects before calling this.
    /// </summary>
    public virtual void DestroyMinion()
    {
        if (minionDestroyed)
            return;
        minionDestroyed = true;

        ChaosStopwatch.Stop(durationStopwatchID);
        RemoveFromLists();
        DestroyBars();

        if (gameObject != null)
            Destroy(gameObject);
    }

    protected void RemoveFromLists()
    {
        GameController.allies.Remove(gameObject);
        GameController.enemies.Remove(gameObject);
        if (parentSummonList != null)
            parentSummonList.Remove(gameObject);
    }

    private void DestroyBars()
    {
        if (healthBar != null)
            Destroy(healthBar.gameObject);
        if (durationBar != null)
            Destroy(durationBar.gameObject);
        healthBar = null;
        durationBar = null;
    }

    #endregion

    #region States

    /// <summary>
    /// Waits near the owner: chases a target when one is found around the owner, else runs back
    /// when the owner is more than idleDistToParent away.
    /// </summary>
    public class MinionIdleState : State<BasicMinion>
    {
        public string animName = "Idle";

        public MinionIdleState(string newName, FSM newFSM, BasicMinion newEnt) : base(newName, newFSM, newEnt) { }

        public override void OnEnter()
        {
            parent.isIdle = true;
            if (parent.movement != null)
                parent.movement.EndMovement();
            if (parent.anim != null && !string.IsNullOrEmpty(animName))
                parent.anim.Play(animName, -1, 0f);
        }

        public override void Update()
        {
            parent.closestTargetInfo = parent.FindClosestTarget();
            if (parent.closestTargetInfo != null)
            {
                OnChase();
                return;
            }

            if (parent.parentTrans != null && parent.DistanceToParent > parent.idleDistToParent)
                OnFollow();
        }

        public override void OnExit()
        {
            parent.isIdle = false;
        }

        /// <summary>
        /// The owner is too far: run back to it.
        /// </summary>
        public virtual void OnFollow()
        {
            fsm.ChangeState("FollowParent");
        }

        /// <summary>
        /// A target is in range of the owner: go for it.
        /// </summary>
        public virtual void OnChase()
        {
            fsm.ChangeState("MoveToEnemy");
        }
    }

    /// <summary>
    /// Runs back to the owner until within half of idleDistToParent, then idles.
    /// </summary>
    public class FollowParentState : State<BasicMinion>
    {
        public string animName = "Run";

        public FollowParentState(string newName, FSM newFSM, BasicMinion newEnt) : base(newName, newFSM, newEnt) { }

        public override void OnEnter()
        {
            if (parent.anim != null && !string.IsNullOrEmpty(animName))
                parent.anim.Play(animName, -1, 0f);
            parent.PlayMoveAudio();
        }

        public override void FixedUpdate()
        {
            if (parent.parentTrans == null)
            {
                fsm.ChangeState(fsm.defaultStateName);
                return;
            }

            if (parent.MoveToTargetOrFollowPath(parent.transform.position, parent.parentTrans.position, 999f, parent.idleDistToParent * 0.5f, animName))
            {
                parent.movement.EndMovement();
                fsm.ChangeState(fsm.defaultStateName);
            }
        }

        public override void OnExit()
        {
            if (parent.movement != null)
                parent.movement.EndMovement();
        }
    }

    /// <summary>
    /// Chases the closest target until within attackRadius and in sight, then enters "Attack".
    /// Gives up when no target is left or the owner is left too far behind.
    /// </summary>
    public class MoveToEnemyState : State<BasicMinion>
    {
        public string animName = "Run";
        protected NumVarStatMod burstMod;

        public MoveToEnemyState(string newName, FSM newFSM, BasicMinion newEnt) : base(newName, newFSM, newEnt) { }

        public override void OnEnter()
        {
            if (!IsTargetValid(parent.closestTargetInfo))
                parent.closestTargetInfo = parent.FindClosestTarget();

            if (parent.anim != null && !string.IsNullOrEmpty(animName))
                parent.anim.Play(animName, -1, 0f);
            parent.PlayMoveAudio();

            if (parent.useBurst && parent.movement != null)
            {
                if (burstMod == null)
                    burstMod = new NumVarStatMod("MinionBurst", parent.burstSpeedMultiplier, 10, VarStatModType.Multiplicative, false);
                parent.movement.moveSpeedStat.Modify(burstMod, true);
            }
        }

        public override void FixedUpdate()
        {
            if (!IsTargetValid(parent.closestTargetInfo))
            {
                parent.closestTargetInfo = parent.FindClosestTarget();
                if (parent.closestTargetInfo == null)
                {
                    fsm.ChangeState(fsm.defaultStateName);
                    return;
                }
            }

            // Leashed to the owner: too far away, it runs back instead.
            if (parent.parentTrans != null && parent.DistanceToParent > parent.maxDistToParent + parent.attackRadius)
            {
                fsm.ChangeState("FollowParent");
                return;
            }

            if (parent.MoveToTargetOrFollowPath(parent.transform.position, parent.closestTargetInfo.transform.position, parent.attackRadius, parent.attackRadius, animName))
            {
                parent.movement.EndMovement();
                fsm.ChangeState(fsm.HasState("Attack") ? "Attack" : fsm.defaultStateName);
            }
        }

        public override void OnExit()
        {
            if (burstMod != null && parent.movement != null)
                parent.movement.moveSpeedStat.Modify(burstMod, false);
        }
    }

    /// <summary>
    /// Default melee strike: faces the target, plays "Attack" with the Attack component set to the
    /// minion's skill, and goes back to chasing when the animation ends.
    /// </summary>
    public class MinionAttackState : State<BasicMinion>
    {
        public string animName = "Attack";

        public MinionAttackState(string newName, FSM newFSM, BasicMinion newEnt) : base(newName, newFSM, newEnt) { }

        public override void OnEnter()
        {
            if (parent.movement != null)
                parent.movement.EndMovement();
            if (IsTargetValid(parent.closestTargetInfo))
                parent.FaceTarget(parent.closestTargetInfo.position, 2);

            if (parent.attack != null)
                parent.attack.SetAttackInfo(parent.skillCategory, parent.skillID, parent.skillLevel, parent.isUltimate);

            parent.anim.Play(animName, -1, 0f);
        }

        public override void Update()
        {
            if (parent.anim.AnimPlayed())
                fsm.ChangeState(fsm.HasState("MoveToEnemy") ? "MoveToEnemy" : fsm.defaultStateName);
        }
    }

    public class MinionHurtState : Entity.HurtState
    {
        protected BasicMinion minion;

        public MinionHurtState(string newName, FSM newFSM, BasicMinion newEnt) : base(newName, newFSM, newEnt)
        {
            minion = newEnt;
        }

        public override void OnEnter()
        {
            // Any walk or recoil in progress stops; the knockback from the hit replaces it.
            if (minion.movement != null)
                minion.movement.EndMovement();

            base.OnEnter();
        }
    }

    /// <summary>
    /// Plays the "Dead" animation with the optional deadAudioID, takes the minion out of the
    /// target lists at once, and removes it when the animation ends.
    /// </summary>
    public class MinionDeadState : Entity.DeadState
    {
        public string deadAudioID = string.Empty;
        protected BasicMinion minion;

        public MinionDeadState(string newName, FSM newFSM, BasicMinion newEnt) : base(newName, newFSM, newEnt)
        {
            minion = newEnt;
        }

        public override void OnEnter()
        {
            minion.isDead = true;
            if (minion.movement != null)
                minion.movement.EndMovement();

            base.OnEnter();

            // The dying minion can no longer be targeted or hit.
            minion.RemoveFromLists();
            if (minion.hurtBoxCollider != null)
                minion.hurtBoxCollider.enabled = false;

            SoundManager.PlayAudioWithDistance("EnemyDead", minion.transform.position);
            if (!string.IsNullOrEmpty(deadAudioID))
                SoundManager.PlayAudioWithDistance(deadAudioID, minion.transform.position);
        }

        public override void Update()
        {
            base.Update();

            if (animPlayed)
                minion.DestroyMinion();
        }
    }

    #endregion
}
