/*
 * A main chaos ball spawns a ring of sub balls that orbit it, then sends them homing at the first
 * entity it hits. Start on the main ball builds the ring through CreateSubChaosBall. Update either
 * flies the main ball or, on a sub ball, pulses its orbit radius or steers it toward the target.
 * OnTargetHit and ResetProjectile hand the subs over through InitHoming. A sub that loses its
 * target or its main ball sets isMain and flies on as a plain projectile. Ultimate balls with
 * useArc weave side to side in FixedUpdate between two bounds set in Start.
 */
using UnityEngine;
using Chaos;
using Chaos.VectorExtensions;
using System.Collections.Generic;

public class ChaosBall : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ChaosBall.prefab")); }
    }
    /// <summary>
    /// Caps the main ball's lightning burst to one every 0.15 s: Update emits only while this timer
    /// is stopped and then restarts it.
    /// </summary>
    float lightningEffectTime = 0.15f;
    ChaosQuickStopwatch lightningEffectTimer;
    protected Movement movement;
    CircleCollider2D[] circColliders;

    [HideInInspector] public bool isNeedle;
    [HideInInspector] public bool isSubBall;
    public float mainScale = 2f;
    [HideInInspector] public bool isMain = true;
    protected Transform mainTrans;
    ChaosBall subCB;
    public int subProjCount = 5;
    List<ChaosBall> subProjList;
    protected ChaosQuickStopwatch lerpStopwatch;
    protected float lerpValue;
    /// <summary>
    /// Flips each time lerpStopwatch completes, so a sub ball's orbit radius alternately grows from
    /// 1 toward orbitRadius and shrinks back.
    /// </summary>
    protected bool converge;

    Entity targetEntity;
    bool targetHit;
    Transform targetTrans;
    /// <summary>
    /// Weight of the target direction added to moveVector per second while homing; at 60 fps one
    /// frame adds about 25 × 0.0167 ≈ 0.42 of the unit direction before renormalizing.
    /// </summary>
    float homingBias = 25f;
    bool isHoming;
    bool homingStarted;
    int homingStopwatchID;
    [HideInInspector] public float maxHomingDelay = 0.5f;

    public bool isUltimate;
    [HideInInspector] public float orbitRadius = 1.25f;
    [HideInInspector] public float orbitSpeed = 12f;

    public bool useArc;
    public bool posArc = true;
    float arcRange = 8f;
    ChaosQuickStopwatch arcStopwatch;
    Vector2 initMoveVector;
    float accuracyOffset = 1f;
    Vector2 lerpExtVector;
    float rotationalAngle;
    Vector2 rightBound;
    Vector2 leftBound;

    [HideInInspector] public bool spawnChaosPillar;
    AttackInfo subCBAtkInfo;

    public override void Awake()
    {
        base.Awake();
        movement = GetComponent<Movement>();
        circColliders = GetComponentsInChildren<CircleCollider2D>();
        lightningEffectTimer = new ChaosQuickStopwatch(lightningEffectTime);
    }
    public override void Start()
    {
        base.Start();
        if (isMain)
        {
            // disableOnHit is cleared for the main ball; its hit is handled by OnTargetHit, which
            // ends it through ResetProjectile.
            disableOnHit = false;

            transform.localScale *= mainScale;
            // Removing before adding keeps OnTargetHit subscribed once even if the handler is
            // already attached.
            attackBox.entityCollisionEventHandlers -= OnTargetHit;
            attackBox.entityCollisionEventHandlers += OnTargetHit;
            attackBox.transform.localScale *= 3f;

            if (isUltimate)
            {
                transform.localScale *= 1.5f;
                orbitRadius = 2f;
                if (useArc)
                {
                    initMoveVector = moveVector;
                    // Clamped to at least 1 so the sweep time arcRange / moveSpeed stays finite:
                    // moveSpeed 16 gives 0.5 s, and any speed at or under 1 gives 8 s.
                    moveSpeed = Mathf.Max(1f, moveSpeed);
                    arcStopwatch = new ChaosQuickStopwatch(arcRange / moveSpeed);
                    // Signed angle in radians from up to the launch direction; the bounds are unit
                    // vectors at that angle and at that angle plus π, both perpendicular to the
                    // launch direction. Launching along (1, 0) gives -π/2, so rightBound is (0,
                    // -1) and leftBound is (0, 1).
                    rotationalAngle = (Vector3.Angle(Vector3.up, initMoveVector) * Mathf.Deg2Rad) * (initMoveVector.x > 0 ? -1f : 1f);
                    rightBound = new Vector2(Mathf.Cos(rotationalAngle), Mathf.Sin(rotationalAngle));
                    rotationalAngle += Mathf.PI;
                    leftBound = new Vector2(Mathf.Cos(rotationalAngle), Mathf.Sin(rotationalAngle));
                }
            }

            // Read before the loop because CreateSubChaosBall copies it into each sub ball's
            // attack box.
            subCBAtkInfo = attackBox.GetAtkInfoAtLevel(2);
            subProjList = new List<ChaosBall>();

            Vector2 orbitStartVector = Random.insideUnitCircle.normalized;
            for(int i = 0; i < subProjCount; i++)
            {
                subProjList.Add(CreateSubChaosBall(Globals.GetRotatedCircleVector(subProjCount, i, orbitStartVector)));
            }

            SoundManager.PlayAudioWithDistance("ChaosFormLong", transform.position);
            SoundManager.PlayAudioWithDistance("ChaosBall", transform.position);
        }
    }
    public override void UpdateCalculatedDamage(bool initDamageOverride = false)
    {
        base.UpdateCalculatedDamage(initDamageOverride);
        // Each sub ball adds 5 damage, so the default 5 subs add 25; AddSubProjectile calls this
        // again after raising the count.
        calculatedDamage += subProjCount * 5;
    }
    public override void Update()
    {
        if (isMain)
        {
            base.Update();

            // Sub balls promoted to main keep isSubBall, so they fly on without these lightning
            // bursts.
            if(!isSubBall && !isNeedle && !lightningEffectTimer.IsRunning)
            {
                PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(2, transform.position, ParticleEffectOverrides.LayerTrail);
                lightningEffectTimer.IsRunning = true;
            }
        }
        else
        {
            if (isHoming)
            {
                if (!homingStarted)
                {
                    if (ChaosStopwatch.Check(homingStopwatchID))
                    {
                        homingStarted = true;
                        // The 8× boost undoes the 0.25× slowdown from InitHoming, leaving twice
                        // the original speed; colliders, off while orbiting, come back on.
                        moveSpeed *= 8f;
                        flyTime = 0.75f;
                        EnableColliders();
                        RefreshFlightTime();
                        SoundManager.PlayAudioWithDistance("ChaosBall", transform.position, overridePitch: 0.75f);
                    }
                }
                else
                {
                    // A lost or dead target turns the sub into a main ball that flies straight on
                    // through the main branch from the next frame. Start does not run again, so it
                    // spawns no ring of its own.
                    if (targetTrans == null || targetEntity == null || targetEntity.fsm.currentStateName.Contains("Dead"))
                    {
                        isMain = true;
                    }
                    else
                    {
                        moveVector = (moveVector + homingBias * Time.deltaTime * (Vector2)(targetTrans.position - transform.position).normalized).normalized;
                        base.Update();
                    }
                }
            }
            else
            {
                if (mainTrans == null)
                {
                    isMain = true;
                    return;
                }

                lerpValue = lerpStopwatch.TimePercentage;
                // The radius sweeps between 1 and orbitRadius over this sub ball's own random
                // period; converge sets which way the sweep runs.
                movement.orbitRadius = Mathf.Lerp(1f, orbitRadius, converge ? 1f - lerpValue : lerpValue);
                movement.OrbitTarget(mainTrans.position);
                if (lerpValue >= 1f)
                {
                    converge = !converge;
                    lerpStopwatch.IsRunning = true;
                }
            }
        }
    }
    public override void FixedUpdate()
    {
        if (!useArc)
        {
            base.FixedUpdate();         //Perform only on standard projectile
            return;
        }

        // When a sweep finishes, posArc flips so the next sweep runs back the other way between
        // the bounds.
        if (!arcStopwatch.IsRunning)
        {
            posArc = !posArc;
            arcStopwatch.IsRunning = true;
        }

        // The side offset slides between the two bounds; added to the launch direction and
        // normalized, it swings the heading from one side to the other.
        lerpExtVector = accuracyOffset * Vector2.Lerp(rightBound, leftBound, posArc ? arcStopwatch.TimePercentage : 1f - arcStopwatch.TimePercentage);
        moveVector = (initMoveVector + lerpExtVector).normalized;

        base.FixedUpdate();

        transform.localEulerAngles = Globals.GetRotationVector(moveVector);
        if(attackBox != null)
            attackBox.knockbackOverwriteVector = moveVector;
    }
    public override void RefreshFlightTime(bool flyTimeOnly = false)
    {
        base.RefreshFlightTime(flyTimeOnly);
        // Keeps every live sub ball's flight timer in step with the main ball.
        if (isMain && subProjList != null)
            foreach (ChaosBall projectile in subProjList)
                if (projectile != null)
                    projectile.RefreshFlightTime(flyTimeOnly);
    }
    public override void ResetProjectile()
    {
        base.ResetProjectile();

        ChaosBurst.Spawn(transform.position);
        if (isMain)
        {
            // After a hit, OnTargetHit has already sent the subs homing; only a miss releases them
            // here, with no target and no delay timer.
            if (!targetHit)
                ResetSubProjList();
            if (spawnChaosPillar)
                CreateChaosPillar();
        }
    }

    //Other
    private void ResetSubProjList()
    {
        if (subProjList == null)
            return;
        foreach (ChaosBall subProj in subProjList)
            if (subProj != null)
                subProj.InitHoming(null, null, transform.position, moveVector, false);
    }
    void OnTargetHit(Entity givenEnt)
    {
        // Only the first non-destructible entity counts. targetHit is set before ResetProjectile
        // below, so that reset does not release the subs a second time without a target.
        if (targetHit || givenEnt == null || givenEnt is Destructible)
            return;

        targetHit = true;
        targetEntity = givenEnt;
        targetTrans = targetEntity.hurtBoxTransform;
        foreach (ChaosBall subProj in subProjList)
            if (subProj != null)
                subProj.InitHoming(targetEntity, targetTrans, transform.position, moveVector);

        ResetProjectile();
    }

    public ChaosBall CreateSubChaosBall(Vector2 givenVector)
    {
        // Sub balls spawn at the main ball under the same parent and take its owner and the
        // level-2 attack info read in Start.
        subCB = Globals.ChaosInst<ChaosBall>(prefab, transform.parent, transform.position);
        subCB.parentObject = parentObject;
        subCB.parentEntity = parentEntity;
        subCB.attackBox.SetAttackInfo(subCBAtkInfo);
        subCB.goThroughWalls = true;

        subCB.isMain = false;
        subCB.isSubBall = true;
        subCB.mainTrans = transform;

        subCB.movement.InitOrbitAngle(givenVector);
        subCB.movement.orbitSpeed = orbitSpeed;
        subCB.lerpStopwatch = new ChaosQuickStopwatch(Random.Range(0.35f, 1f));
        subCB.lerpStopwatch.IsRunning = true;
        subCB.orbitRadius = orbitRadius;

        // Colliders stay off while orbiting so the ring cannot hit; homing turns them back on.
        subCB.EnableColliders(false);
        subCB.anim.Play("IdleSub");
        return subCB;
    }
    public void EnableColliders(bool status = true)
    {
        foreach (CircleCollider2D col in circColliders)
        {
            col.enabled = status;
        }
    }
    public void InitHoming(Entity givenEntity, Transform givenTrans, Vector2 givenPosition, Vector2 givenVector, bool useTimer = true)
    {
        // Leaves the orbit branch of Update for good; with useTimer, homing starts after a random
        // wait between 0.125 s and maxHomingDelay.
        isHoming = true;
        if (useTimer)
            homingStopwatchID = ChaosStopwatch.Begin(Random.Range(0.125f, maxHomingDelay));

        targetEntity = givenEntity;
        targetTrans = givenTrans;
        // The first heading points from this ball toward a point derived, through Randomize, from
        // the spot 1.5 units behind givenPosition along givenVector.
        moveVector = (givenPosition - givenVector * 1.5f).Randomize(1f, 1f, 1f) - (Vector2)transform.position;
        moveVector = moveVector.normalized;
        moveSpeed *= 0.25f;
        anim.Play("IdleSub");

        RefreshFlightTime();
    }
    public void AddSubProjectile(int givenCount = 1)
    {
        // Needs subProjList and subCBAtkInfo from a main ball's Start; new balls take random orbit
        // directions instead of the index-based ones used in Start.
        subProjCount += givenCount;

        for (int i = 0; i < givenCount; i++)
            subProjList.Add(CreateSubChaosBall(Random.insideUnitCircle.normalized));

        UpdateCalculatedDamage();
    }
    public void SetSubProjOrbitVars(float givenSpeed, float givenRadius)
    {
        // Changes only the existing sub balls; this ball's own orbitSpeed and orbitRadius, which
        // later AddSubProjectile calls copy, stay as they were.
        foreach(ChaosBall subProj in subProjList)
        {
            if(subProj != null)
            {
                subProj.movement.orbitSpeed = givenSpeed;
                subProj.orbitRadius = givenRadius;
            }
        }
    }

    private void CreateChaosPillar()
    {
        // The pillar uses this ball's attack info at level 3 and strikes up to 5 times, 0.125 s
        // apart, with no ready delay or cast circle.
        ChaosPillar chPillar = Globals.ChaosInst<ChaosPillar>(ChaosPillar.Prefab, null, transform.position);
        chPillar.attack.SetAttackInfo(attackBox.atkInfo, 3);
        chPillar.finalAttackLevel = 1;
        chPillar.maxHitCount = 5;
        chPillar.hitInterval = 0.125f;
        chPillar.readyTime = 0f;
        chPillar.useCastCircle = false;
        chPillar.playSFXOnInterval = true;
    }
}
