/*
 * Implements a chargeable lightning ball. The caller sets maxCharge and raises currentCharge while
 * the ball is held, and each frame the charge ratio sets its transparency, light, particle rate
 * and knockback. Once released is set, the ball turns on its colliders, scales damage and speed by
 * the charge, and starts flying. On first contact it pins itself to the target in LateUpdate,
 * spends its remaining charge as repeated damage ticks driven by a stopwatch, then resets. An
 * ultimate ball also spawns eight secondary balls that fly outward, share one converge stopwatch,
 * then turn back toward the hit point.
 */
using UnityEngine;

public class BallLightning : Projectile
{
    private static GameObject   prefab;
    public static GameObject Prefab
    {
        get { 
            if (prefab == null)
                prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/BallLightning.prefab");

            return prefab; }
    }

    [HideInInspector]
    public int maxCharge = 1;
    [HideInInspector]
    public bool released;
    [HideInInspector]
    public int currentCharge;
    
    private CircleCollider2D[]  circColliders;
    
    private Color               spriteColor;
    private Light               spriteLight;
    private ParticleEffect      lightningEmitter;
    private ParticleEffect      lstEmitter;
    private int                 baseDamage;
    [HideInInspector]
    public bool isUltimate;

    private bool                releaseVarsSet;

    [HideInInspector]
    public float chargeProgress;
    /// <summary>
    /// Charge ratio; for example, 3 of 5 gives 0.6.
    /// </summary>
    private float LerpValue { get { return currentCharge / (float)maxCharge; } }

    /// <summary>
    /// Knockback multiplier read in Start. Later knockback values are this times a charge ratio.
    /// </summary>
    private float calcKBMultiplier;

    private Entity  targetEntity;
    private bool    targetHit;
    private float   hitDelay = 0.1f;
    private int     hitStopwatchID;

    private bool isSecondary;
    private int secondaryCount = 8;
    private float convergeDelay = 0.25f;

    private int convergeStopwatchID;
    private bool secondaryPrimed;

    [HideInInspector]
    public Vector3 convergePosition;

    [HideInInspector]
    public Vector3 relativeOffset;

    public override void Awake()
    {
        base.Awake();

        spriteLight = transform.Find("ProjectileLight").GetComponent<Light>();

        spriteColor = projectileSpriteRenderer.color;
        spriteColor.a = 0;
        projectileSpriteRenderer.color = spriteColor;

        circColliders = GetComponentsInChildren<CircleCollider2D>();

        // Colliders stay off while charging, and SetReleaseVars turns them on.
        EnableColliders(false);
    }

    public override void Start()
    {
        base.Start();
        // Damage per charge, read after base.Start. Release damage is this times currentCharge.
        baseDamage = Mathf.Max(0, calculatedDamage);

        attackBox.entityCollisionEventHandlers += OnTargetHit;

        if (isUltimate)
            attackBox.knockbackMultiplierOverride = 0f;

        calcKBMultiplier = attackBox.atkInfo.knockbackMultiplier;

        lightningEmitter = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
        lightningEmitter.Play(null, transform.position, LightningAuraEffect.EffectBGOverride, null, transform, null, 0, true);
    }

    public override void Update()
    {
        // The charging block runs only for the primary ball, and only until the release has been
        // processed once.
        if (!isSecondary && !releaseVarsSet)
        {
            chargeProgress = LerpValue;

            HandleChargeProgress(chargeProgress);

            // Not yet released, so the ball does not move this frame.
            if (!released)
                return;

            releaseVarsSet = true;

            SetReleaseVars();

            // Speed scales with charge: a ratio of 0.6 gives 0.85 times the speed, and full charge
            // gives 1.25 times.
            moveSpeed *= 0.25f + chargeProgress;

            lightningEmitter.Stop();
            lightningEmitter.Play(10, transform.position, LightningAuraEffect.EffectBGOverride, null, transform, null, 0, true);

            lstEmitter = PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningSectionedTrail");
            lstEmitter.followTransform = transform;
            lstEmitter.reqFollowTrans = true;
            lstEmitter.Play(20,
                null,
                new ParticleSystemOverride()
                {
                    startRotation = Globals.GetRotationVector(moveVector).z + -90f,
                    startLifetime = 0.12f,
                },
                null,
                null, null, 0, true);
        }

        if (!targetHit)
        {
            if (isSecondary)
                HandleConverge();
            
            base.Update();
        }
        else
        {
            // Each Ready interval spends one charge and deals the attack box's damage while the
            // target lives. Done resets the ball.
            switch (ChaosStopwatch.CheckInterval(hitStopwatchID))
            {
                case StopwatchState.Running: break;

                case StopwatchState.Ready:
                {
                    currentCharge--;

                    if (targetEntity != null && targetEntity.health != null && targetEntity.health.CurrentHealthValue > 0)
                        targetEntity.health.TakeDamage(attackBox.atkInfo);
                    
                } break;

                case StopwatchState.Done:
                {
                    ResetProjectile();
                } break;
            }
        }
    }

    /// <summary>
    /// targetEntity is set only in OnTargetHit, so this pinning happens only after a hit.
    /// </summary>
    private void LateUpdate()
    {
        if (targetEntity != null && targetEntity.hurtBoxTransform != null)
            rigidbody2D.MovePosition(targetEntity.hurtBoxTransform.position);
    }

    public override void OnProjectileCollision(Collider2D other, Projectile otherProjectile, bool doCalculations = true)
    {
        // Only the projectile that starts the collision trades damage. It then calls the other
        // with doCalculations false so the subtraction is not repeated. Example: 30 against 12
        // leaves this ball at 18 and the other at -18.
        if (doCalculations)
        {
            int temp = calculatedDamage - otherProjectile.calculatedDamage;

            otherProjectile.calculatedDamage -= calculatedDamage;
            calculatedDamage = temp;

            otherProjectile.OnProjectileCollision(other, this, false);
        }

        // Above 10 damage the ball survives. Its charge is recomputed from the remaining damage
        // (18 with a base of 10 gives 2), the other projectile loses its damage, and knockback is
        // rescaled. Otherwise this ball is spent and handled as a collision.
        if (calculatedDamage > 10)
        {
            currentCharge = Mathf.CeilToInt((float)calculatedDamage / baseDamage);
            otherProjectile.calculatedDamage = 0;
            attackBox.atkInfo.knockbackMultiplier = calcKBMultiplier * LerpValue;
        }
        else
        {
            currentCharge = 0;
            calculatedDamage = 0;
            HandleCollision(other);
        }

        collidedProjectiles.Add(otherProjectile);
    }

    public override void ResetProjectile()
    {
        base.ResetProjectile();

        if (lstEmitter != null)
            lstEmitter.Stop();

        if (lightningEmitter != null)
            lightningEmitter.Stop();

        // The end sound and burst play only when no target was hit.
        if (!targetHit)
        {
            SoundManager.PlayAudioWithDistance("BallLightningEnd", transform.position, null, 24, -1, SoundManager.StandardPitchRange);

            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(
                5, transform.position);
        }
    }

    private void OnTargetHit(Entity hitEntity)
    {
        // Only the first non-null entity starts the tick sequence.
        if (targetHit || hitEntity == null) return;

        targetHit = true;
        targetEntity = hitEntity;
        updateVelocity = false;

        rigidbody2D.velocity = Vector2.zero;

        if (isUltimate)
            CreateSecondaryBallLightnings(hitEntity.hurtBoxTransform);

        // Knockback is zeroed so the repeated ticks do not push the pinned target.
        attackBox.atkInfo.knockbackVector = Vector2.zero;
        attackBox.atkInfo.knockbackMultiplier = 0f;

        // The contact counts as one charge, and the rest become the interval count. A ball with 4
        // charges passes 3.
        currentCharge--;
        hitStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, currentCharge);

        // Colliders go off so nothing else is touched while the ball is pinned.
        EnableColliders(false);
    }

    private void CreateSecondaryBallLightnings(Transform givenTrans)
    {
        BallLightning newBL;

        // Secondaries spawn around the target's hurt box, or around this ball if that transform is
        // null, and later converge back on that point.
        Vector2 spawnPos = givenTrans == null ? transform.position : givenTrans.position;
        Vector2 moveVec;

        // One stopwatch is shared by all secondaries, so they all turn back together after 0.25 s.
        convergeStopwatchID = ChaosStopwatch.Begin(convergeDelay, false);


        for (int i = 0; i < secondaryCount; i++)
        {
            // The same vector serves as both the spawn offset and the outward direction for index
            // i of secondaryCount.
            moveVec = Globals.GetCirclePositionVector(secondaryCount, i);

            newBL = Instantiate(prefab,
                spawnPos + moveVec,
                Quaternion.identity,
                transform.parent).GetComponent<BallLightning>();

            newBL.parentObject = parentObject;
            newBL.parentEntity = parentEntity;

            newBL.isSecondary = true;

            newBL.moveVector = moveVec;
            newBL.attackBox.SetAttackInfo(attackBox.atkInfo.skillCategory, attackBox.atkInfo.skillID, 3);
            // Each secondary starts with this ball's maxCharge as its charge and uses attack level
            // 3. It flies for 0.75 s at speed 12, through walls and past other projectiles.
            newBL.currentCharge = this.maxCharge;

            newBL.moveSpeed = 12;
            newBL.flyTime = 0.75f;

            newBL.goThroughWalls = true;
            newBL.ignoreProjectileCollisions = true;

            newBL.convergePosition = spawnPos;
            newBL.convergeStopwatchID = convergeStopwatchID;

            // Each secondary gets its own trail that follows its transform.
            lstEmitter = PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningSectionedTrail");
            lstEmitter.followTransform = newBL.transform;
            lstEmitter.reqFollowTrans = true;
            lstEmitter.Play(16,
                null,
                new ParticleSystemOverride()
                {
                    startRotation = Globals.GetRotationVector(moveVec).z + -90f,
                    startLifetime = 0.12f,
                },
                null,
                null, null, 0, true);
        }
    }

    public void EnableColliders(bool status = true)
    {
        foreach (CircleCollider2D col in circColliders)
            col.enabled = status;
    }
    
    private void HandleChargeProgress(float givenValue)
    {
        spriteColor.a = givenValue;
        projectileSpriteRenderer.color = spriteColor;
        spriteLight.intensity = givenValue * 2f;

        // Emission rate runs from 0 to 30 for a primary ball and from 2 to 8 for a secondary; a
        // ratio of 0.5 gives 15 or 5.
        lightningEmitter.effectEmitter.emissionRate = Mathf.Lerp(isSecondary ? 2 : 0, isSecondary ? 8 : 30, givenValue);

        // Skipped for ultimate balls, whose knockback override is set to 0 in Start.
        if (!isUltimate)
            attackBox.atkInfo.knockbackMultiplier = calcKBMultiplier * givenValue;
    }

    private void SetReleaseVars()
    {
        EnableColliders(true);
        calculatedDamage = baseDamage * currentCharge;

        // Only a full charge switches the attack box to level 2.
        if (currentCharge == maxCharge)
            attackBox.ChangeAttackInfoLevel(2);
    }


    public void HandleConverge()
    {
        // Runs until the shared stopwatch finishes, and never again after that.
        if (secondaryPrimed)
            return;

        // While converging, the visuals fade in with the stopwatch's elapsed fraction.
        HandleChargeProgress(ChaosStopwatch.GetTimePercentage(convergeStopwatchID));

        if (ChaosStopwatch.Check(convergeStopwatchID))
        {
            secondaryPrimed = true;
            // When the stopwatch expires, the secondary aims at the converge point and arms itself
            // the same way a released primary does.
            moveVector = (convergePosition - transform.position).normalized;
            SetReleaseVars();
        }
    }
}
