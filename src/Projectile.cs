/*
 * Drives a pooled 2D projectile. It moves by setting its rigidbody velocity each physics step and
 * expires on two stopwatch timers, one for flight and one for lifetime. It reacts to hits reported
 * by its child Attack, by wall detectors and by trigger contact with other projectiles. When
 * flight ends, it either resets or, as a boomerang, turns back toward its parent object until it
 * comes within returningSnapDistance. Reset deactivates or destroys the object, and OnEnable
 * restores per-use state so the same instance can be fired again.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Projectile : MonoBehaviour
{
    [HideInInspector]
    public Rigidbody2D rigidbody2D;
    public Animator anim;

    public GameObject parentObject;
    public Entity parentEntity;
    public Collider2D wallCollider;

    public bool updateVelocity = true;
    public float moveSpeed = 1f;
    public Vector2 moveVector = Vector2.zero;

    public bool pointTowardMoveVector;
    public bool flipPointTowardMoveVector;
    public bool isPointedAtMoveVector = false;
    public bool rotation;
    [HideInInspector]
    public Vector3 rotationVector;
    private float rotateZ;
    private Vector2 rotateDiff;
    public float rotationsPerSecond = 1f;

    public float lifeTime = 10f;
    /// <summary>
    /// Handle of the lifetime stopwatch started in InitTimers; once it reports done,
    /// CheckMaxLifeTime resets the projectile whatever else is happening.
    /// </summary>
    protected int lifeStopwatchID;

    /// <summary>
    /// Set by ForceProjectileToReturn. While true, RefreshFlightTime does nothing; ResetProjectile
    /// clears it.
    /// </summary>
    public bool forcedReturn = false;

    public float flyTime = 1f;
    [HideInInspector]
    public int flyStopwatchID;
    [HideInInspector]
    public float thickness;
    public bool boomerang;
    public bool boomerangReturning = false;
    public bool resetAttackOnBoomerangReturn = true;
    public float returningSnapDistance = 0.5f;

    public bool ricochet;
    public float ricochetRadius = 8f;
    public int ricochetAmount = 8;
    /// <summary>
    /// Ricochets done in the current chain; reset to zero when the chain ends.
    /// </summary>
    protected int ricochetCounter = 0;

    [HideInInspector]
    public List<GameObject> targetGroup;

    private List<GameObject> targetsHitList;
    [HideInInspector]
    public List<GameObject> TargetsHitList { get { return targetsHitList ?? (targetsHitList = new List<GameObject>()); } }
    [HideInInspector]
    public TargetInfo nextTargetInfo;

    public bool goThroughWalls = false;
    public bool ignoreReflect = false;
    public bool ignoreNegate = false;
    public bool particleEffectOnReset = false;
    public string particleEffectName;
    public int particleEmitCount;
    public Vector3 particleEmitOffset;

    [HideInInspector]
    public List<Projectile> collidedProjectiles;
    public bool disableOnHit = true;
    public bool returnOnHit;
    public bool destroyOnDisable;

    public bool ignoreProjectileCollisions = false;
    public bool alwaysWinCollision;

    [HideInInspector]
    public Attack attackBox;
    [HideInInspector]
    public GameObject projectileSprite;
    [HideInInspector]
    public SpriteRenderer projectileSpriteRenderer;
    [HideInInspector]
    public GameObject projectileLight;
    /// <summary>
    /// Deferred reset request set by HandleCollision; the next CheckMaxLifeTime performs it on
    /// Update rather than inside the collision callback.
    /// </summary>
    public bool flagForReset = false;
    public string impactAudioID;

    // Calculated Damage
    [HideInInspector]
    public int calculatedDamage = 0;
    protected int calcDamageActual;
    protected int calcDamageDiff;
    protected StatData projectileStatData;
    /// <summary>
    /// The attack box's damageOverride as first seen in Start; restored whenever damage is
    /// recalculated with initDamageOverride.
    /// </summary>
    protected int startAttackBoxDamageOverride = -1;
    /// <summary>
    /// Holds back OnEnable's recalculation until Start has stored startAttackBoxDamageOverride.
    /// </summary>
    private bool started = false;
    public float projectileCollisionModifier = 1f;

    public delegate void ProjectileShootEvent(Projectile projectile);
    public delegate void ProjectileSpawnEvent(Projectile projectile);
    public delegate void GlobalProjectileCollisionEvent(Projectile proj, Projectile otherProjectile);
    public delegate void GlobalProjectileWallCollisionEvent(Projectile projectile);
    public delegate void WallCollisionEvent(Projectile projectile);

    /// <summary>
    /// Static hooks are shared by every Projectile instance, so subscribers see all of them.
    /// </summary>
    public static ProjectileSpawnEvent projectileSpawnEvent;
    public static ProjectileShootEvent projectileShootEvent;
    [HideInInspector]
    public bool shootAnnounced = false;
    public static GlobalProjectileCollisionEvent globalProjectileCollisionEvents;
    public static GlobalProjectileWallCollisionEvent globalProjectileWallCollisionEvents;
    /// <summary>
    /// Per instance, unlike the global wall event; both fire on each wall hit.
    /// </summary>
    public WallCollisionEvent wallCollisionEvents;

    /// <summary>
    /// Requires a child named ProjectileSprite; ProjectileLight and WallCollider are optional. The
    /// attack box's collision events are routed to HandleCollision, so entity hits follow the same
    /// hit rules.
    /// </summary>
    public virtual void Awake()
    {
        anim = GetComponent<Animator>();
        rigidbody2D = GetComponent<Rigidbody2D>();

        attackBox = transform.GetComponentInChildren<Attack>();
        if (attackBox != null)
            attackBox.attackCollisionEventHandlers += HandleCollision;

        collidedProjectiles = new List<Projectile>();

        projectileSprite = transform.Find("ProjectileSprite").gameObject;
        projectileSpriteRenderer = projectileSprite.GetComponent<SpriteRenderer>();
        if (transform.Find("ProjectileLight") != null)
            projectileLight = transform.Find("ProjectileLight").gameObject;

        // Projectiles that align to their move vector start hidden; HandlePointTowardMoveVector
        // shows them once aimed.
        if (pointTowardMoveVector)
            Hide();

        OffsetSortingLayer();

        thickness = 0f;
        var wallColTrans = transform.Find("WallCollider");
        if (wallColTrans != null) {
            var wallCol = wallColTrans.gameObject.GetComponent<CircleCollider2D>();
            if (wallCol != null) {
                // Circle thickness is radius times the larger scale axis, e.g. radius 0.25 at
                // scale (2, 1) gives 0.5.
                thickness = wallCol.radius * (transform.localScale.x > transform.localScale.y ? transform.localScale.x : transform.localScale.y);
                wallCollider = wallCol;
            } else {
                var wallColSq = wallColTrans.gameObject.GetComponent<BoxCollider2D>();
                if (wallColSq != null) {
                    // Box thickness uses only the width and the x scale.
                    thickness = wallColSq.size.x * transform.localScale.x;
                    wallCollider = wallColSq;
                }
            }
        }
        // Non-zero thickness is raised to at least 1/16; zero stays zero.
        if (thickness > 0f && thickness < 1f / 16f) { thickness = 1f / 16f; }
    }

    public virtual void InitTimers()
    {
        flyStopwatchID = ChaosStopwatch.Begin(flyTime, false);
        lifeStopwatchID = ChaosStopwatch.Begin(lifeTime, false);
    }

    public virtual void Start()
    {
        // Recovers the owning Entity from the parent object when only the object was assigned.
        if (parentObject != null && parentEntity == null) {
            parentEntity = parentObject.GetComponentInParent<Entity>();
        }

        InitTimers();

        // Start requires an attack box child; it is dereferenced here without a check.
        startAttackBoxDamageOverride = attackBox.damageOverride;
        UpdateCalculatedDamage(true);
        started = true;

        // Degrees per second around z, e.g. 1.5 rotations per second gives 540.
        rotationVector = new Vector3(0f, 0f, rotationsPerSecond * 360f);

        if (projectileSpawnEvent != null)
            projectileSpawnEvent.Invoke(this);
    }

    public void Show()
    {
        visualsOn = true;
        projectileSpriteRenderer.enabled = true;
        if (projectileLight != null)
            projectileLight.SetActive(true);
    }
    public void Hide()
    {
        visualsOn = false;
        projectileSpriteRenderer.enabled = false;
        if (projectileLight != null)
            projectileLight.SetActive(false);
    }
    private bool visualsOn = true;

    /// <summary>
    /// Prepares a pooled instance for reuse. Unity runs Awake before the first OnEnable, so
    /// collidedProjectiles already exists, and damage is only recalculated once Start has stored
    /// the starting override.
    /// </summary>
    private void OnEnable()
    {
        targetGroup = GameController.enemies;
        shootAnnounced = false;
        collidedProjectiles.Clear();
        TargetsHitList.Clear();
        if (started)
            UpdateCalculatedDamage(true);
        InitTimers();
    }

    private void OnDisable()
    {
        CallOnDisable();
    }

    /// <summary>
    /// With moveVector cleared, a reused instance has no motion until it is given a new direction,
    /// and clearing isPointedAtMoveVector makes it re-aim.
    /// </summary>
    public virtual void CallOnDisable()
    {
        moveVector = Vector2.zero;
        isPointedAtMoveVector = false;
    }

    /// <summary>
    /// Returns true when the projectile was reset during this call, so callers must stop their
    /// frame; a pending flagForReset is handled here too.
    /// </summary>
    public virtual bool CheckMaxLifeTime() {
        if (ChaosStopwatch.Check(lifeStopwatchID) || flagForReset) {
            ResetProjectile();
            return true;
        } else { return false; }
    }

    public virtual void Update()
    {
        // Announces the shot once per enable, on the first frame it actually has speed and
        // direction.
        if (!shootAnnounced && moveSpeed > 0f && moveVector != Vector2.zero && projectileShootEvent != null) {
            projectileShootEvent.Invoke(this);
            shootAnnounced = true;
        }

        if (CheckMaxLifeTime())
            return;

        // Plain projectiles reset here. A boomerang without a parent stops being a boomerang.
        // Otherwise the first expiry frame switches to returning, and later frames on which the
        // check passes steer home.
        if (ChaosStopwatch.Check(flyStopwatchID))
        {
            if (!boomerang)
            {
                ResetProjectile();
                return;
            }
            else
            {
                if (parentObject == null) {
                    boomerang = false;
                    Debug.Log(this.gameObject.name + " has no parent, but is set to boomerang.");
                    return;
                }
                else if (!boomerangReturning)
                {
                    boomerangReturning = true;
                    // Returning right away keeps the attack box off for this frame; following
                    // frames turn it back on and steer.
                    OnBoomerangReturn();
                    return;
                }
                else
                {
                    if (attackBox != null && resetAttackOnBoomerangReturn)
                        attackBox.gameObject.SetActive(true);
                    HandleBoomerang();
                }
            }
        }

        // While returning, coming within returningSnapDistance of the parent, or losing the
        // parent, ends the flight.
        if (boomerangReturning)
        {
            if (parentObject == null ||
                Vector2.Distance(transform.position, parentObject.transform.position) < returningSnapDistance)
            {
                ResetProjectile();
            }
            return;
        }
    }

    public virtual void FixedUpdate()
    {
        // Velocity is overwritten each step, e.g. moveVector (0.6, 0.8) at moveSpeed 5 gives (3,
        // 4); turning this off leaves velocity to other code.
        if (updateVelocity)
        {
            rigidbody2D.velocity = moveVector * moveSpeed;
        }

        HandleRotation();

        HandlePointTowardMoveVector();
    }

    public virtual void HandleRotation()
    {
        // Spins only the sprite child, leaving the root's rotation unchanged; at 1 rotation per
        // second and a 0.02 s step this adds 7.2 degrees.
        if (rotation)
            projectileSprite.transform.Rotate(rotationVector * Time.fixedDeltaTime);
    }

    /// <summary>
    /// Aims the root once per change of direction; ricochet, reflect and disable clear
    /// isPointedAtMoveVector to request a new aim.
    /// </summary>
    public void HandlePointTowardMoveVector()
    {
        // If the projectile always points toward its move vector, set its rotation to point toward its target pos
        if (pointTowardMoveVector && moveVector != Vector2.zero && !isPointedAtMoveVector)
        {
            Vector2 rotateGoal;

            // Flipped projectiles face away from their travel direction.
            if (flipPointTowardMoveVector)
                rotateGoal = (Vector2)transform.position - moveVector;
            else
                rotateGoal = (Vector2)transform.position + moveVector;

            RotateTowardsTarget(rotateGoal);

            isPointedAtMoveVector = true;
        }

        // On first aim, the hidden sprite is revealed already facing the right way.
        if (pointTowardMoveVector && isPointedAtMoveVector && !visualsOn)
            Show();
    }

    /// <summary>
    /// True when other is the parent object or its direct child, any entity in the same skill
    /// category, or the parent entity. Needs other to have a transform parent; HandleCollision
    /// checks that before calling.
    /// </summary>
    public bool IsParentObject(GameObject other)
    {
        Entity otherEntity = other.GetComponentInParent<Entity>();
        return
            (other == parentObject ||
            other.transform.parent.gameObject == parentObject) ||
            (otherEntity != null && otherEntity.skillCategory == attackBox.atkInfo.skillCategory) ||
            (parentEntity != null &&
            otherEntity == parentEntity);
    }

    public virtual void OnTriggerEnter2D(Collider2D other)
    {
        HandleProjectileCollision(other);
    }

    public virtual void HandleProjectileCollision(Collider2D other)
    {
        colProj = other.GetComponentInParent<Projectile>();

        // Each side records the other in OnProjectileCollision. So when the second projectile's
        // own trigger fires, it finds the first in its list and skips, giving one exchange per
        // contact.
        if ((colProj == null || ignoreProjectileCollisions || colProj.ignoreProjectileCollisions || // neither are ignoring projectile collisions & none of them is null
            collidedProjectiles.Contains(colProj) || // we havent hit this projectile before
            attackBox.atkInfo == null || colProj.attackBox.atkInfo == null || // attack info is not null
            attackBox.atkInfo.skillCategory == colProj.attackBox.atkInfo.skillCategory || // categories are not the same, avoids enemy colliding with enemy and player colliding with player
            (!GameController.pvpOn && parentEntity is Player && colProj.parentEntity is Player))// we cant have player vs player
        )
            return;

        // Only this side runs with doCalculations true and applies the result to both projectiles.
        OnProjectileCollision(other, colProj);
        if (globalProjectileCollisionEvents != null)
            globalProjectileCollisionEvents.Invoke(this, colProj);
        
        PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Large, other.transform.position, attackBox.transform.position);
        CameraController.ShakeCamera(0.25f);
    }

    /// <summary>
    /// Result is modifier times base. Base is the attack box override when non-negative, else
    /// atkInfo.damage, else the stat damage. E.g. override -1, atkInfo.damage 40 and modifier 1.5
    /// give 60. Nothing changes when no stat data is found.
    /// </summary>
    public virtual void UpdateCalculatedDamage(bool initDamageOverride = false)
    {
        if (initDamageOverride)
            attackBox.damageOverride = startAttackBoxDamageOverride;

        projectileStatData = StatManager.GetSkillData(attackBox.atkInfo.skillCategory, attackBox.atkInfo.skillID);
        if (projectileStatData != null) {
            calculatedDamage = (int)(projectileCollisionModifier * (attackBox.damageOverride >= 0 ? attackBox.damageOverride : (attackBox.atkInfo == null ? Mathf.FloorToInt(projectileStatData.GetValue<int>(StatData.damageStr)) : attackBox.atkInfo.damage)));
        }
    }

    public virtual void OnBoomerangReturn()
    {
        if (attackBox != null && resetAttackOnBoomerangReturn)
        {
            attackBox.gameObject.SetActive(false);
            UpdateCalculatedDamage(true);
        }
    }

    public virtual void HandleBoomerang()
    {
        if (parentObject != null)
            moveVector = (parentObject.transform.position - transform.position).normalized;
    }

    /// <summary>
    /// Each side loses the other's strength, e.g. 30 against 20 leaves 10 and 0, and the 0 side
    /// falls below minCollisionDiff. An alwaysWinCollision side zeroes its opponent instead; two
    /// such sides zero each other.
    /// </summary>
    public virtual void OnProjectileCollision(Collider2D other, Projectile otherProjectile, bool doCalculations = true)
    {
        if (doCalculations) {
            if (!alwaysWinCollision && !otherProjectile.alwaysWinCollision) {
                calcDamageDiff = calculatedDamage - otherProjectile.calculatedDamage;
                otherProjectile.calculatedDamage = Mathf.Max(0, otherProjectile.calculatedDamage - calculatedDamage);
                calculatedDamage = Mathf.Max(0, calcDamageDiff);
            } else {
                if (alwaysWinCollision)
                    otherProjectile.calculatedDamage = 0;
                if (otherProjectile.alwaysWinCollision)
                    calculatedDamage = 0;
            }
            // The call with false runs only the steps below on the other projectile, so the
            // subtraction isn't applied twice.
            otherProjectile.OnProjectileCollision(other, this, false);
        }

        // Below the threshold the projectile is spent unless it alone always wins; its damage
        // becomes 0, so HandleCollision, if the collider passes the owner checks there, flags it
        // for reset.
        if (calculatedDamage < minCollisionDiff) {
            if (!alwaysWinCollision || otherProjectile.alwaysWinCollision) {
                calculatedDamage = 0;
                HandleCollision(other);
            }
        }

        // Converts back to unscaled damage, rounding up: 10 at modifier 1.5 gives 7.
        calcDamageActual = Mathf.CeilToInt(calculatedDamage / projectileCollisionModifier);
        // The attack box only gets an override when the worn damage is below the skill's stat
        // damage; -1 leaves normal damage in place.
        attackBox.damageOverride = (projectileStatData == null ? -1 : (projectileStatData.GetValue<int>("damage") > calcDamageActual ? calcDamageActual : -1));

        collidedProjectiles.Add(otherProjectile);

        SoundManager.PlayAudioWithDistance("ImpactNegate", transform.position, null, 24.0f);
    }
    /// <summary>
    /// Remaining calculatedDamage below this ends the projectile after a projectile collision.
    /// </summary>
    public const int minCollisionDiff = 10;

    /// <summary>
    /// Non-boomerangs run hit handling and reset at once; boomerangs stop their flight timer so the
    /// next Update starts the return. Both wall events fire whether or not the wall stops the
    /// projectile.
    /// </summary>
    public virtual void HandleWallCollision(Collider2D other) {
        if (wallCollider != null)
            PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Small, wallCollider.transform.position, wallCollider.transform.position);
        else
            PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Small, transform.position, transform.position);

        if (!goThroughWalls) {
            if (boomerang)
                ChaosStopwatch.Stop(flyStopwatchID);
            else {
                HandleCollision(other);
                ResetProjectile();
            }
        }

        if (globalProjectileWallCollisionEvents != null) {
            globalProjectileWallCollisionEvents.Invoke(this);
        }
        if (wallCollisionEvents != null) {
            wallCollisionEvents.Invoke(this);
        }

        // Boomerangs get hit handling after the events, since they weren't reset above.
        if (!goThroughWalls && boomerang)
            HandleCollision(other);
    }

    /// <summary>
    /// Only colliders with a transform parent that aren't on this projectile's side count. The
    /// first matching rule wins: disable or zero damage flags a reset, returnOnHit ends the flight,
    /// ricochet retargets.
    /// </summary>
    public virtual void HandleCollision(Collider2D other)
    {
        if (other.transform.parent != null && !IsParentObject(other.gameObject))
        {
            if (impactAudioID != string.Empty)
                SoundManager.PlayAudioWithDistance(impactAudioID, transform.position, null, 24.0f);

            if (disableOnHit || this.calculatedDamage == 0)
            {
                flagForReset = true;
                return;
            }
            else if (returnOnHit)
            {
                // Ending the flight timer lets Update start the boomerang return, or reset a
                // non-boomerang.
                ChaosStopwatch.Stop(flyStopwatchID);
                return;
            }
            else if (ricochet && ricochetAmount > 0 && !boomerangReturning)
            {
                ricochetCounter++;
                boomerangReturning = false;
                // The hit target's root is left out of later searches, so a chain doesn't revisit
                // it until the list is cleared on enable.
                TargetsHitList.Add(other.transform.parent.gameObject);

                // Update our ricochet target
                nextTargetInfo = Entity.GetClosestTarget(targetGroup, this.transform.position, ricochetRadius, false, TargetsHitList, null, true, ChaosCollisions.layerUpperWallAndObst);
                
                // E.g. with ricochetAmount 8, the eighth ricochet ends the chain even if targets
                // remain.
                if (ricochetCounter >= ricochetAmount || nextTargetInfo == null)
                {
                    ChaosStopwatch.Stop(flyStopwatchID);
                    ricochetCounter = 0;
                    return;
                }
                else
                {
                    OnRicochet();
                    
                    // Each bounce gets a full flight time to reach the next target.
                    ChaosStopwatch.Refresh(flyStopwatchID, flyTime);
                    moveVector = (Vector2)(nextTargetInfo.hurtBoxPosition - transform.position).normalized;
                    isPointedAtMoveVector = false;
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Stops both timers, clears return state and either destroys the object or deactivates it;
    /// deactivation triggers OnDisable, which clears the move vector.
    /// </summary>
    public virtual void ResetProjectile() {
        ChaosStopwatch.Stop(flyStopwatchID);
        ChaosStopwatch.Stop(lifeStopwatchID);

        if (particleEffectOnReset && particleEffectName != null && particleEffectName != string.Empty)
            PoolManager.GetPoolItem<ParticleEffect>(particleEffectName).Emit(particleEmitCount, transform.position + particleEmitOffset);

        if (projectileSprite != null)
            projectileSprite.transform.rotation = Quaternion.identity;

        boomerangReturning = false;
        flagForReset = false;
        forcedReturn = false;

        if (gameObject != null)
        {
            if (destroyOnDisable) {
                Destroy(gameObject);
            } else {
                gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Seconds since the flight started, e.g. flyTime 1 with 0.3 remaining gives 0.7.
    /// </summary>
    public float GetFlightTime()
    {
        return flyTime - ChaosStopwatch.GetRemainingTime(flyStopwatchID);
    }

    /// <summary>
    /// Restarts flight and, by default, lifetime, unless a forced return is in progress.
    /// </summary>
    public virtual void RefreshFlightTime(bool flyTimeOnly=false)
    {
        if (forcedReturn)
            return;

        ChaosStopwatch.Refresh(flyStopwatchID, flyTime);
        if (!flyTimeOnly)
            ChaosStopwatch.Refresh(lifeStopwatchID, lifeTime);
    }

    /// <summary>
    /// Stopping the flight timer makes the next Update treat the flight as over; without a parent
    /// object it isn't marked returning, so the normal expiry path handles it.
    /// </summary>
    public virtual void ForceProjectileToReturn()
    {
        forcedReturn = true;
        ChaosStopwatch.Stop(flyStopwatchID);
        if (parentObject != null)
            boomerangReturning = true;
    }

    /// <summary>
    /// Atan2 gives the heading in degrees from +x, and subtracting 90 turns the sprite's up axis
    /// toward the target; a target straight to the right gives z rotation -90.
    /// </summary>
    private void RotateTowardsTarget(Vector2 targetPosition)
    {
        rotateDiff = (targetPosition - (Vector2)transform.position).normalized;
        rotateZ = Mathf.Atan2(rotateDiff.y, rotateDiff.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.Euler(0.0f, 0.0f, rotateZ - 90.0f);
    }

    /// <summary>
    /// Called once from Awake, so the -0.5 sorting offset isn't stacked when a pooled instance is
    /// reused.
    /// </summary>
    public void OffsetSortingLayer()
    {
        foreach (var sortComp in (GetComponentsInChildren<SortSpriteLayer>()))
            sortComp.yValueOffset += -0.5f;
        foreach (var sortComp in (GetComponentsInChildren<SortParticleLayer>()))
            sortComp.yValueOffset += -0.5f;
    }

    /// <summary>
    /// Hook for subclasses, called just before a ricochet changes direction.
    /// </summary>
    public virtual void OnRicochet() { }
    /// <summary>
    /// Sends the projectile along the new direction with no owner, so the parent checks in
    /// IsParentObject no longer match the former owner; knockback follows the new direction. With
    /// ignoreReflect set, returns false and changes nothing.
    /// </summary>
    public virtual bool OnReflect(Vector2 reflectedMoveVector, float damageModifer)
    {
        if (ignoreReflect) {
            return false;
        }
        moveVector = reflectedMoveVector.normalized;
        if (pointTowardMoveVector)
            isPointedAtMoveVector = false;
        parentEntity = null;
        parentObject = null;
        attackBox.damageModifier = damageModifer;
        attackBox.atkInfo.knockbackVector = moveVector;
        attackBox.knockbackOverwriteVector = moveVector;
        return true;
    }
    protected Projectile colProj;

    /// <summary>
    /// Makes walls passable for givenTime seconds, then sets goThroughWalls false regardless of its
    /// earlier value.
    /// </summary>
    public virtual void SetTimedIgnoreWalls(float givenTime)
    {
        StartCoroutine(TimedIgnoreWalls(givenTime));
    }

    private IEnumerator TimedIgnoreWalls(float givenTime)
    {
        goThroughWalls = true;
        yield return new WaitForSeconds(givenTime);
        goThroughWalls = false;
    }

    public virtual void RecycleProjectile()
    {
        
    }

    /// <summary>
    /// Spawns from the prefab with identity rotation when none is given and links the result to the
    /// parent entity and its GameObject.
    /// </summary>
    public static Projectile CreateProjectile(Entity parentEntity, GameObject givenPrefab, Vector3? givenPosition, Quaternion? givenQuaternion = null, Transform givenTrans = null)
    {
        Projectile newProj = Globals.ChaosInst<Projectile>(givenPrefab,
            givenTrans, givenPosition, givenQuaternion.HasValue ? givenQuaternion.Value : Quaternion.identity);
        newProj.parentEntity = parentEntity;
        if (parentEntity != null)
            newProj.parentObject = parentEntity.gameObject;

        return newProj;
    }
}
