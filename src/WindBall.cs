/*
 * Chargeable wind ball that waits until released, then flies with speed and damage scaled by its
 * charge and, on hitting a target or being reset in flight, becomes a stationary vortex that
 * strikes repeatedly. Until release, Update only maps currentCharge over maxCharge to particle
 * emission. OnTargetHit starts an interval stopwatch whose ticks FixedUpdate uses to pulse the
 * attack collider and spend one charge each. Clashes with other projectiles trade calculatedDamage
 * and recompute the charge, and the final ResetProjectile stops the effects and destroys the
 * object a second later.
 */
using UnityEngine;

public class WindBall : Projectile {
    static GameObject prefab;

    public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/WindBall.prefab")); } }

    /// <summary>
    /// Every CircleCollider2D on the ball and its children; off from Awake until release.
    /// </summary>
    CircleCollider2D[] circCols;

    /// <summary>
    /// Damage per charge point; at release calculatedDamage becomes baseDamage × currentCharge,
    /// e.g. 6 × 5 = 30.
    /// </summary>
    [HideInInspector] public int baseDamage = 0;

    [HideInInspector] public int maxCharge = 10;
    [HideInInspector] public int currentCharge = 5;

    /// <summary>
    /// Set on the first Update after released turns true, so the release scaling applies only once.
    /// </summary>
    bool releaseVarsSet = false;

    [HideInInspector] public bool released = false;

    float impactRadius = 4f;

    ParticleEffect[] windBallEffects = new ParticleEffect[7];

    float chargeProgress = 0f;

    [HideInInspector] public bool fullyCharged = false;

    [HideInInspector] public float hitDelay = 0.125f;
    bool targetHit = false;
    int hitStopwatchID;

    /// <summary>
    /// Makes the teardown in ResetProjectile run only once.
    /// </summary>
    bool destroyQueued = false;

    #region references
    CircleCollider2D attackCollider;
    public ParticleSystem windPartSys0;
    public ParticleSystem windPartSys1;
    private ParticleSystem.EmissionModule windEmitMod;

    ParticleEffect airSpinnerBurstEffect;
    ParticleEffect windTwirlEffect;

    const int windEffectCount = 7;
    Vector2 effectRandomSeed;
    Vector2 effectPosition;
    float effectDistance;

    static ParticleSystemOverride _airVortexOverride0;
    static ParticleSystemOverride AirVortexOverride0 { get {
        if(_airVortexOverride0 == null) _airVortexOverride0 = new ParticleSystemOverride() {
            startColor = new Color(1f, 1f, 1f, 0.5f),
            startLifetime = 0.5f
        };
        return _airVortexOverride0;
    }}
    #endregion

    /// <summary>
    /// Charge fraction, e.g. 5 / 10 = 0.5; the cast avoids integer division, which would give 0.
    /// </summary>
    private float LerpValue { get { return currentCharge / (float)maxCharge; } }

    AudioSource loopAudio = null;

    public void EnableColliders(bool status = true) {
        foreach(CircleCollider2D circCol in circCols) {
            circCol.enabled = status;
        }
    }

    public override void Awake() {
        base.Awake();
        attackCollider = attackBox.transform.GetComponent<CircleCollider2D>();
        circCols = GetComponentsInChildren<CircleCollider2D>();
        EnableColliders(false);
    }

    public override void Start() {
        base.Start();
        attackBox.attackCollisionEventHandlers += OnTargetHit;        
    }

    public override void Update() {
        // Before release this returns every frame, so base.Update never runs and the ball stays
        // put. On release moveSpeed is scaled once by the charge fraction (0.5 halves it), and
        // fullyCharged holds only at exactly maxCharge.
        if(!releaseVarsSet) {
            chargeProgress = LerpValue;
            fullyCharged = chargeProgress == 1f;
            HandleChargeProgress(chargeProgress);

            if(released) {
                moveSpeed *= chargeProgress;

                releaseVarsSet = true;
                SetReleaseVars();
            } else {
                return;
            }
        }

        // After a hit the ball stays in place because base movement no longer runs.
        if(!targetHit) {
            base.Update();
        }
    }

    public override void FixedUpdate() {
        base.FixedUpdate();

        if(targetHit) {
            // Running: collider off and the tornado loop kept playing. Ready: one charge is spent
            // and the collider turns on for a strike. Done: ResetProjectile, which now tears down
            // because targetHit is set.
            switch(ChaosStopwatch.CheckInterval(hitStopwatchID, true)) {
                case StopwatchState.Running:
                    attackCollider.enabled = false;

                    loopAudio = SoundManager.PlayIfNotPlaying("TornadoLoop", loopAudio, transform, true);
                    break;
                case StopwatchState.Ready:
                    currentCharge--;
                    attackCollider.enabled = true;
                    if(fullyCharged) {
                        // Vortex particles grow as charge is spent: with maxCharge 10 and
                        // currentCharge 4, floor(6 × 0.5) = 3; a fully charged ball ends with a
                        // WindBurst when charge reaches zero.
                        PoolManager.GetPoolItem<ParticleEffect>("AirVortex").Emit(Mathf.FloorToInt((maxCharge - currentCharge) * 0.5f), transform.position, AirVortexOverride0);

                        if(currentCharge == 0) {
                            SoundManager.PlayAudioWithDistance("TornadoEnd", transform.position);
                            WindBurst.CreateBurst(transform.position, attackBox.atkInfo.skillCategory, attackBox.atkInfo.skillID, 3, attackCollider.radius);
                        }
                    }
                    break;
                case StopwatchState.Done:
                    ResetProjectile();
                    break;
            }
        }
    }

    public override void OnProjectileCollision(Collider2D other, Projectile otherProjectile, bool doCalculations = true) {
        if(doCalculations) {
            // Each side loses the other's damage: 50 against 20 leaves this ball 30 and the other
            // -30. The other is then called with doCalculations false so it does not subtract
            // again.
            int remainingDamage = calculatedDamage - otherProjectile.calculatedDamage;
            otherProjectile.calculatedDamage -= calculatedDamage;
            calculatedDamage = remainingDamage;

            otherProjectile.OnProjectileCollision(other, this, false);
        }

        // Above 10 damage the ball survives with its charge recomputed, e.g. 30 / baseDamage 10 =
        // 3, and the other projectile's damage is zeroed; otherwise charge and damage drop to zero
        // and normal collision handling runs.
        if(calculatedDamage > 10) {
            currentCharge = Mathf.CeilToInt((float)calculatedDamage / baseDamage);
            otherProjectile.calculatedDamage = 0;
        } else {
            currentCharge = 0;
            calculatedDamage = 0;
            HandleCollision(other);
        }

        collidedProjectiles.Add(otherProjectile);
    }

    public override void ResetProjectile() {
        // A released ball that has not hit anything turns the reset into a vortex through
        // OnTargetHit with a null collider instead of ending.
        if(!targetHit && released) {
            OnTargetHit(null);
            return;
        }

        if(destroyQueued) return;
        destroyQueued = true;

        if(windPartSys0 != null) windPartSys0.Stop();
        if(windPartSys1 != null) windPartSys1.Stop();
        
        if(windTwirlEffect != null) windTwirlEffect.Stop();
        for(int i = 0; i < windEffectCount; i++) {
            if(windBallEffects[i] != null) {
                windBallEffects[i].Stop();
            }
        }

        attackCollider.enabled = false;
        moveSpeed = 0;

        // Effects and the collider stop now; the object itself is destroyed one second later.
        Destroy(gameObject, 1f);

        if(loopAudio != null) {
            loopAudio.Stop();
        }
        loopAudio = null;

        SoundManager.PlayWithDistAndSPR("WindArrowStart", transform.position);
    }

    void SetReleaseVars() {
        EnableColliders();
        calculatedDamage = baseDamage * currentCharge;
    }

    public void OnTargetHit(Collider2D col) {
        // Guarded by targetHit so it runs once, whether called by the attack box or by
        // ResetProjectile with null.
        if(targetHit) return;
        
        targetHit = true;
        moveSpeed = 0f;

        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(150, 2f, -1f, -1f, transform.position + Vector3.down);

        effectRandomSeed = Random.insideUnitCircle.normalized;
        effectPosition = transform.position;
        // Ring radius follows charge within 1 to 2.5: fraction 0.2 gives 0.5, raised to 1; full
        // charge gives 2.5.
        effectDistance = Mathf.Clamp(LerpValue * 2.5f, 1f, 2.5f);
        
        // Effect 0 sits at the centre; the other six sit along directions from
        // Globals.GetRotatedCircleVector over six slots and the random seed, scaled by
        // effectDistance.
        for(int i = 0; i < windEffectCount; i++) {
            windBallEffects[i] = PoolManager.GetPoolItem<ParticleEffect>("WindBallEffect");
            if(i == 0) {
                windBallEffects[0].Play(25f, effectPosition, null, 3f);
            } else {
                windBallEffects[i].Play(10f, effectPosition + (Globals.GetRotatedCircleVector(windEffectCount - 1, i, effectRandomSeed) * effectDistance), ParticleEffectOverrides.StartColorAlpha0p25, 3f);
            }
        }

        windTwirlEffect = PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect");
        windTwirlEffect.Play(3f, transform.position, null, 3f);

        // First tick after half a hitDelay, then every hitDelay, with currentCharge passed as the
        // count; FixedUpdate spends one charge on each Ready.
        hitStopwatchID = ChaosStopwatch.Begin(hitDelay * 0.5f, true, hitDelay, currentCharge);
        
        SetAttackAndEmitVars(LerpValue);

        if(windPartSys0 != null) windPartSys0.Stop();
        if(windPartSys1 != null) windPartSys1.Stop();

        attackBox.ChangeAttackInfoLevel(2);

        // The vortex no longer takes part in projectile clashes.
        ignoreProjectileCollisions = true;

        SoundManager.PlayAudioWithDistance("WindArrowEnd", transform.position, null, 24f, -1, 0.8f);
    }

    void HandleChargeProgress(float givenValue) {
        if(windPartSys0 != null) {
            windEmitMod = windPartSys0.emission;
            // Emission rate runs from 2 to 80 by charge fraction, truncated to int: 0.5 gives 41.
            windEmitMod.rateOverTime = (int)Mathf.Lerp(2, 80, givenValue);
        }
    }

    void SetAttackAndEmitVars(float givenValue) {
        // Attack radius grows from 2 to 4 with the charge fraction, e.g. 0.5 gives 3.
        attackCollider.radius = Mathf.Lerp(2f, 4f, givenValue);
    }
}
