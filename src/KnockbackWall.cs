/*
 * An earth wall that appears after a cast delay, sits rooted for a while, and can then be struck
 * by an attack and flung as a projectile whose damage falls as it slows. Awake hides the visuals
 * and hooks OnImpact. Start begins the life, root and cast stopwatches together. Update reveals
 * the wall once casting ends and adds it to the shared static list. GetClosestWall hands out
 * listed walls near a point and marks them claimed for a short time. The Hurt state turns an
 * incoming hit into WallStruck, which launches the wall, and HandleDecay rescales its damage each
 * frame until it stops, breaks or its life runs out.
 */
using Chaos;
using Chaos.ListExtensions;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KnockbackWall : Destructible
{
    /// <summary>
    /// Minimum gap in seconds between trail emissions, enforced through emitTimer.
    /// </summary>
    private static float emitInterval = 0.008f;
    private ChaosQuickStopwatch emitTimer;

    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Destructibles/KnockbackWall.prefab")); }
    }

    private static GameObject prefab;
    /// <summary>
    /// Shared by every wall: created by the first Awake, joined when casting finishes, and left
    /// when under one second of life remains or on Break.
    /// </summary>
    public static List<KnockbackWall> knockbackWallList;

    public static string skillID = "KnockbackWall";
    private static string explosionSkillID = "EarthExplosion";
    public float lifeTime = 20;
    public float rootTime = 2;
    /// <summary>
    /// Scratch values used only inside GetClosestWall; being static, they keep the last search's
    /// results between calls.
    /// </summary>
    private static float closestDist;
    private static float currentDist;
    private static KnockbackWall closestWall;

    /// <summary>
    /// Speed at or below which a launched wall stops counting as moving, after which HandleDecay
    /// keeps its attack collider off.
    /// </summary>
    private float minMagnitudeForDmg = 1f;

    /// <summary>
    /// Returns the nearest unclaimed wall within range on the XY plane and claims it, or null. Ties
    /// keep the earlier list entry because the test is strictly less than. Example: unclaimed walls
    /// 3 and 5 units away with range 4 give the 3-unit wall; with range 2 the result is null.
    /// </summary>
    public static KnockbackWall GetClosestWall(Vector3 position, float range)
    {
        if (knockbackWallList == null || range <= 0)
        {
            return null;
        }

        // Starting bound for the search, so a wall 9999 or more units away is never chosen,
        // whatever the range.
        closestDist = 9999;
        currentDist = 0;
        closestWall = null;

        knockbackWallList.RemoveNullValues();

        foreach (KnockbackWall wall in knockbackWallList)
        {
            // Skipping claimed walls means two searches within claimDuration get different walls.
            if (wall.wallClaimed)
            {
                continue;
            }

            currentDist = Vector2.Distance(position, wall.transform.position);

            if (currentDist <= range && currentDist < closestDist)
            {
                closestDist = currentDist;
                closestWall = wall;
            }
        }

        if (closestWall == null)
        {
            return null;
        }
        else
        {
            closestWall.ClaimWall();
            return closestWall;
        }
    }

    [HideInInspector]
    public int lifeStopwatchID;
    private int rootStopwatchID;
    private bool isMoving;
    private bool isRooted;
    /// <summary>
    /// Rooting also makes the body kinematic, so forces and collisions do not push the wall while
    /// it is rooted.
    /// </summary>
    public bool IsRooted
    {
        get
        {
            return isRooted;
        }
        set
        {
            isRooted = value;
            rigidbody2D.isKinematic = value;
        }
    }

    private SpriteRenderer rootSprite;
    private SpriteRenderer wallSprite;

    /// <summary>
    /// Launch force in WallStruck is clamped to this range; defaultForce applies when no positive
    /// override is given.
    /// </summary>
    private const float minForce = 100;
    private const float maxForce = 1000;
    private const float defaultForce = 100;
    private float currentMagnitude;
    /// <summary>
    /// Starts at one so the damage ratio in HandleDecay has a non-zero divisor; WallStruck replaces
    /// it with the launch speed.
    /// </summary>
    private float initMagnitude = 1;
    private float initDamage;

    [HideInInspector]
    public float castTime = 0.5f;
    private int castStopwatchID;
    /// <summary>
    /// False until castTime has elapsed; until then Update only waits for the cast.
    /// </summary>
    private bool summoned;
    private bool removedFromList;
    public bool showCastingCircle = true;

    public bool ignoreWallToWallCollisions;

    public bool spawnExplosionOnDestroy;
    private bool explosionSpawned;

    /// <summary>
    /// Category and skill ID given to the attack in WallStruck; the category is replaced by the
    /// striking attack's category.
    /// </summary>
    private string currentSkillCategory = "EnemyScaled";
    private string currentSkillID = "KnockbackWall";

    public bool IgnoreWallToWallCollisions
    {
        get { return ignoreWallToWallCollisions; }
        set
        {
            ignoreWallToWallCollisions = value;
            // Walls set to ignore wall-to-wall hits attack under a different ID, so a wall they
            // strike does not match KnockbackWall.skillID in its Hurt state and is knocked back
            // instead of killed.
            currentSkillID = ignoreWallToWallCollisions ? "KnockbackWallTargetOnly" : skillID;
        }
    }

    public bool destroyOnImpact = true;

    private bool wallClaimed;
    /// <summary>
    /// Seconds a wall stays reserved after GetClosestWall picks it, unless WallStruck releases it
    /// sooner.
    /// </summary>
    private float claimDuration = 1.5f;

    public override void Awake()
    {
        if (knockbackWallList == null)
        {
            knockbackWallList = new List<KnockbackWall>();
        }

        base.Awake();

        isMoving = false;

        // Both child objects must exist in the prefab; Find returns null otherwise and the
        // GetComponent call throws.
        rootSprite = transform.Find("RootSprite").GetComponent<SpriteRenderer>();
        wallSprite = transform.Find("WallSprite").GetComponent<SpriteRenderer>();
        // Everything visible and collidable stays off until the cast time ends and Update enables
        // it.
        rootSprite.enabled = false;
        wallSprite.enabled = false;
        shadowSprite.enabled = false;
        hurtBoxCollider.enabled = false;
        floorContact.SetActive(false);

        attack.attackCollisionEventHandlers += OnImpact;
    }

    public override void Start()
    {
        base.Start();

        // All three stopwatches start together, so root and life time count from spawn, not from
        // when the wall appears. With castTime 0.5 and rootTime 2, the wall is visible and rooted
        // for 1.5 seconds.
        lifeStopwatchID = ChaosStopwatch.Begin(lifeTime);
        rootStopwatchID = ChaosStopwatch.Begin(rootTime);
        castStopwatchID = ChaosStopwatch.Begin(castTime);
        emitTimer = new ChaosQuickStopwatch(emitInterval);

        // Re-applying the serialized flag through the setter brings currentSkillID in line with
        // it.
        IgnoreWallToWallCollisions = ignoreWallToWallCollisions;

        SoundManager.PlayAudioWithDistance("EarthCrumble", transform.position, maxDistFromListener: 24f);

        // The attack collider stays off until WallStruck, so an idle wall deals no damage.
        attack.collider.enabled = false;
        summoned = false;
        removedFromList = false;
    }

    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";

        // add states
        fsm.AddState(new DestructibleIdleState("Idle", fsm, this));
        fsm.AddState(new DestructibleDeadState("Dead", fsm, this));
        fsm.AddState(new KnockbackWallHurtState("Hurt", fsm, this));

        // set initial state
        fsm.ChangeState(fsm.defaultStateName);
    }

    public override void Update()
    {
        // Emits at most once per emitInterval: setting IsRunning starts the quick stopwatch, and
        // nothing is emitted while it runs.
        if (isMoving && fsm.currentStateName != "Dead" && !emitTimer.IsRunning)
        {
            // emit smoke trail when we are knocked through the air
            PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, transform.position);
            emitTimer.IsRunning = true;
        }

        // Before the cast ends, the early return skips base.Update, unrooting, decay and life
        // expiry.
        if (!summoned)
        {
            if (ChaosStopwatch.Check(castStopwatchID))
            {
                // show wall after casting time is over
                knockbackWallList.Add(this);
                summoned = true;
                // Rooting on appearance makes the body kinematic until rootTime has passed since
                // spawn.
                IsRooted = true;

                SoundManager.PlayAudioWithDistance("ExplosionShort", transform.position, maxDistFromListener: 24f);

                if (Random.value > 0.5f)
                {
                    wallSprite.transform.localScale = new Vector3(-wallSprite.transform.localScale.x, wallSprite.transform.localScale.y, wallSprite.transform.localScale.z);
                }

                wallSprite.enabled = true;
                shadowSprite.enabled = true;
                hurtBoxCollider.enabled = true;
                floorContact.SetActive(true);

                // emit debris
                PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, transform.position + new Vector3(0, 0.5f, 0));
                PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, transform.position);
            }
            return;
        }

        if (IsRooted && ChaosStopwatch.Check(rootStopwatchID))
        {
            IsRooted = false;
        }

        base.Update();

        HandleDecay();

        if (!destroyed)
        {
            // Nothing happens until the life stopwatch ends, and expiry is also held back while a
            // state whose name contains Fall is current.
            if (!ChaosStopwatch.Check(lifeStopwatchID) || fsm.currentStateName.Contains("Fall"))
            {
                return;
            }

            fsm.ChangeState("Dead");
            // explosionSpawned limits the burst to one even if this branch runs again while
            // destroyed is still false.
            if (spawnExplosionOnDestroy && !explosionSpawned)
            {
                explosionSpawned = true;
                EarthBurst.CreateBurst(transform.position, currentSkillCategory, skillID, 1, 2.5f);
            }
        }
    }

    private void HandleDecay()
    {
        // Leaving the list one second early keeps GetClosestWall from handing out a wall about to
        // expire; removedFromList stops a second removal here and in Break.
        if (!removedFromList && ChaosStopwatch.GetRemainingTime(lifeStopwatchID) < 1)
        {
            // leave the list shortly before despawning
            removedFromList = true;
            knockbackWallList.Remove(this);
        }

        // A wall that is not moving cannot hurt anything, so the attack collider is forced off
        // every frame.
        if (!isMoving)
        {
            attack.collider.enabled = false;
            return;
        }

        currentMagnitude = rigidbody2D.velocity.magnitude;

        // Once speed falls to minMagnitudeForDmg or less, the next frame takes the branch above
        // and disables the attack.
        isMoving = currentMagnitude > minMagnitudeForDmg;

        // The crack emit in Update starts emitTimer first, so this dust only fires in frames where
        // that branch did not, such as while Dead is current.
        if (!emitTimer.IsRunning)
        {
            // emit dust to look like smoke trail
            PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(3, Globals.GetRotationVector(-movement.moveVector).z, 1f, 1.25f, -1f, transform.position);
        }

        if (initMagnitude > 0)
        {
            // Damage scales with the share of launch speed left, rounded up, and knockback uses
            // the same number. Example: initDamage 10, launch speed 8 and current speed 4 give
            // ceil(10 * 4 / 8) = 5.
            attack.damageOverride = Mathf.CeilToInt(initDamage * currentMagnitude / initMagnitude);
            attack.knockbackMultiplierOverride = attack.damageOverride;
        }
    }

    public void ClaimWall()
    {
        StartCoroutine(HandleClaimDuration());
    }

    /// <summary>
    /// The claim lasts until claimDuration passes or WallStruck clears wallClaimed, checked once
    /// per frame.
    /// </summary>
    public IEnumerator HandleClaimDuration()
    {
        var claimStopwatchID = ChaosStopwatch.Begin(claimDuration);

        wallClaimed = true;

        while (wallClaimed && !ChaosStopwatch.Check(claimStopwatchID))
        {
            yield return null;
        }

        wallClaimed = false;
    }

    public void OnImpact(Collider2D other)
    {
        // Turning the collider off at once limits a launched wall to one impact.
        attack.collider.enabled = false;

        // Either stops and breaks the wall, or halves its speed and lets it keep sliding without
        // its attack collider.
        if (destroyOnImpact)
        {
            rigidbody2D.velocity = Vector2.zero;
            Break();
        }
        else
        {
            rigidbody2D.velocity *= 0.5f;
        }
    }

    /// <summary>
    /// Launches the wall along newMoveVector; a zero vector is ignored and leaves the wall as it
    /// was.
    /// </summary>
    public void WallStruck(Vector2 newMoveVector, string newCategory, int damageOverride, float forceOverride = -1)
    {
        if (newMoveVector == Vector2.zero)
        {
            return;
        }

        isMoving = true;
        // Unrooting first clears kinematic mode so the push below can move the body.
        IsRooted = false;
        attack.collider.enabled = true;
        currentSkillCategory = newCategory;
        attack.SetAttackInfo(currentSkillCategory, currentSkillID, 1, false);
        initDamage = damageOverride;
        // Non-positive overrides fall back to defaultForce, then the value is clamped. Example: -1
        // gives 100, 50 gives 100, 5000 gives 1000.
        forceOverride = Mathf.Clamp(forceOverride > 0 ? forceOverride : defaultForce, minForce, maxForce);
        movement.moveVector = newMoveVector;
        movement.MoveToMoveVector(forceOverride);
        // Launch speed read after the push is the baseline for HandleDecay's damage ratio.
        initMagnitude = rigidbody2D.velocity.magnitude;

        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, transform.position + new Vector3(0, 1.25f, 0));

        // Clears any claim so GetClosestWall can pick this wall again.
        wallClaimed = false;
    }

    public override void Break()
    {
        health.CurrentHealthValue = 0;

        // Skips the removal if HandleDecay already took the wall off the list.
        if (!removedFromList)
        {
            knockbackWallList.Remove(this);
        }

        rigidbody2D.isKinematic = false;

        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(3, transform.position + new Vector3(0, 1.25f, 0));
        SoundManager.PlayAudioWithDistance("EarthCrumble", transform.position, maxDistFromListener: 24f);

        base.Break();
    }

    /// <summary>
    /// Hurt state that turns a hit into a launch, or into death when another wall strikes it.
    /// </summary>
    public class KnockbackWallHurtState : DestructibleHurtState
    {
        private AttackInfo incomingAttack;
        public KnockbackWall parent;

        public KnockbackWallHurtState(string stateName, FSM parentFSM, KnockbackWall parentEntity)
            : base(stateName, parentFSM, parentEntity)
        {
            parent = parentEntity;
        }

        public override void OnEnter()
        {
            // Rooted walls and hits with no recorded attack do nothing here, so a wall cannot be
            // launched during rootTime.
            if (!parent.IsRooted && parent.health.lastAttack != null)
            {
                incomingAttack = parent.health.lastAttack;

                // A hit carrying the plain KnockbackWall ID destroys this wall unless it ignores
                // wall-to-wall hits.
                if (incomingAttack.skillID == KnockbackWall.skillID && !parent.IgnoreWallToWallCollisions)
                {
                    fsm.ChangeState("Dead");
                    return;
                }

                // Ends any current movement before WallStruck applies the new push; the attack's
                // knockbackMultiplier becomes the launch force, so values of zero or less use
                // defaultForce.
                parent.movement.EndMovement();
                parent.WallStruck(incomingAttack.knockbackVector, incomingAttack.skillCategory, incomingAttack.damage, incomingAttack.knockbackMultiplier);
            }
        }
    }
}
