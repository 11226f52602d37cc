/*
 * Charges a fire projectile while it is held, then launches it with damage and speed scaled by the
 * charge. On its first hit, or when a released shot expires, it turns into a stationary vortex
 * that strikes repeatedly before exploding. Update reads currentCharge each frame until released
 * is set, then fixes damage and speed once. OnTargetHit stops the projectile and starts a
 * stopwatch whose ticks in FixedUpdate spend the charge one hit at a time, and when that stopwatch
 * is done ResetProjectile tears down the effects and destroys the object. The ultimate variant
 * uses a larger radius and six orbiting VacuumFlameSmall instances instead of pooled vortex
 * particles.
 */
using UnityEngine;

public class VacuumFlame : Projectile {
    #region Members
    private static GameObject prefab;
    /// <summary>
    /// Loads the prefab from the bundle on first access and reuses the cached reference afterwards.
    /// </summary>
    public static GameObject Prefab {
        get {
            if (prefab == null) {
                prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/VacuumFlame.prefab");
            }
            return prefab;
        }
    }
    public ParticleSystem sunEffect;
    public ParticleSystem flameRing0;
    public ParticleSystem flameRing1;
    public ParticleSystem implosionEffect;
    public GameObject orbitSpriteObj;

    private VacuumFlameSmall curVacuumSmall;
    /// <summary>
    /// Filled only by the ultimate branch of OnTargetHit; ResetProjectile cleans up its entries.
    /// </summary>
    private VacuumFlameSmall[] vacuumSmallArray = new VacuumFlameSmall[VortexCount];
    private const int VortexCount = 6;
    protected VortexParticleEffect[] vortEffects = new VortexParticleEffect[VortexCount];
    protected Vector2[] vortAngles = new Vector2[VortexCount];

    private CircleCollider2D[] circCols;
    private CircleCollider2D attackCollider;

    [HideInInspector]
    public int maxCharge = 10;
    [HideInInspector]
    public int baseDamage;
    private bool releaseVarsSet;
    [HideInInspector]
    public bool released;
    [HideInInspector]
    public int currentCharge;
    [HideInInspector]
    public bool isUltimate;

    private float atkRadius = 3f;

    private float chargeProgress;
    [HideInInspector]
    public bool fullyCharged;

    private bool targetHit;

    /// <summary>
    /// Set in OnTargetHit; the stopwatch's intervals of hitDelay seconds drive the repeated hits in
    /// FixedUpdate.
    /// </summary>
    private int hitStopwatchID;
    private float hitDelay = 0.125f;
    /// <summary>
    /// Set once teardown begins, so ResetProjectile, the orbit loop in Update and the hit ticks in
    /// FixedUpdate stop acting on this projectile again.
    /// </summary>
    private bool destroyQueued;

    public ParticleSystem warmEmitter;
    private ParticleSystem.EmissionModule warmEmitMod;

    #endregion
    public override void Awake() {
        base.Awake();
        for (int i = 0; i < VortexCount; i++) {
            // Angles step by 360/3 = 120 with both components equal, so i = 4 gives (480, 480);
            // entries i and i + 3 differ by exactly 360.
            vortAngles[i] = Vector2.one * i * (360f / 3);
        }

        circCols = GetComponentsInChildren<CircleCollider2D>();
        attackCollider = attackBox.GetComponent<CircleCollider2D>();

        // Colliders stay off while charging; SetReleaseVars turns them back on at release.
        EnableColliders(false);

        warmEmitMod = warmEmitter.emission;
    }
    public override void Start() {
        if (isUltimate) {
            orbitSpriteObj.SetActive(true);

            ((CircleCollider2D)attackBox.collider).radius = 1.25f;
            atkRadius = 4.5f;
        } else {
            atkRadius = 3f;
        }

        base.Start();

        // Taken after base.Start and clamped so it is never negative; SetReleaseVars multiplies it
        // by the charge and OnProjectileCollision divides by it.
        baseDamage = Mathf.Max(0, calculatedDamage);

        // Removing before adding keeps the handler from being subscribed twice.
        attackBox.attackCollisionEventHandlers -= this.OnTargetHit;
        attackBox.attackCollisionEventHandlers += this.OnTargetHit;
    }
    public override void Update() {
        // Until release, the charge is sampled every frame and the method returns early, so
        // base.Update does not move the projectile.
        if (!releaseVarsSet) {
            chargeProgress = LerpValue;

            //Set fully charged 
            fullyCharged = chargeProgress == 1;

            //emitter
            HandleChargeProgress(chargeProgress);

            if (!released) {
                return;
            }
            // Runs once: damage becomes baseDamage × currentCharge and speed is scaled by
            // progress, so a charge of 5 of 10 halves moveSpeed and a charge of 0 leaves it at 0.
            releaseVarsSet = true;
            SetReleaseVars();
            moveSpeed *= chargeProgress;
        }
        // After a hit the projectile stays in place; base.Update only runs while it is still
        // travelling.
        if (!targetHit) {
            base.Update();
        }

        //Blocking vacuum rotate
        if (!destroyQueued && isUltimate) {
            // Re-centres every small vacuum's orbit on this position each frame, skipping any
            // whose components are already gone.
            if (targetHit && transform != null && rigidbody2D != null) {
                for (int i = 0; i < vacuumSmallArray.Length; i++) {
                    if (vacuumSmallArray[i] == null || vacuumSmallArray[i].movement == null || vacuumSmallArray[i].movement.moveSpeedStat == null || vacuumSmallArray[i].movement.rigidbody2D == null) {
                        continue;
                    }
                    vacuumSmallArray[i].movement.OrbitTarget(transform.position);
                }
            }
        }
    }

    private static Vector3 OrbitRotVec = new Vector3(0, 0, 720f);

    public override void HandleRotation() {
        base.HandleRotation();

        if (isUltimate && !targetHit) {
            // Rotates by 720 × fixedDeltaTime per call; with a 0.02 step that is 14.4 degrees
            // about z.
            orbitSpriteObj.transform.Rotate(OrbitRotVec * Time.fixedDeltaTime);
        }
    }
    public override void FixedUpdate() {
        base.FixedUpdate();

        // Each Ready tick spends one charge and enables the attack collider. The tick that brings
        // currentCharge to 0 also spawns the closing explosion, which is larger and at a higher
        // attack level when fullyCharged was true.
        if (targetHit && !destroyQueued) {
            StopwatchState atkCounter = ChaosStopwatch.CheckInterval(hitStopwatchID, true);
            switch (atkCounter) {
                //spawn attack hit
                case StopwatchState.Ready:
                    currentCharge--;
                    SoundManager.PlayWithDistAndSPR("FireWallStart", transform.position, 1);
                    if (currentCharge == 0) {
                        if (fullyCharged) {
                            attackBox.ChangeAttackInfoLevel(isUltimate ? 4 : 3);
                            if (isUltimate) {
                                FireExplosion.SpawnExplosion(transform.position, 2.5f, 1, 150, 150);
                            } else {
                                FireExplosion.SpawnExplosion(transform.position, 2f, 1, 100, 100);
                            }

                            SoundManager.PlayAudioWithDistance("CombustionWaveEnd", transform.position, null, 24f, -1, 1f, false);
                        } else {
                            FireExplosion.SpawnExplosion(transform.position, 2f, 1, 20, 20);
                        }
                    }

                    attackCollider.enabled = true;
                    break;
                //disable collider so only single target attacked
                case StopwatchState.Running:
                    attackCollider.enabled = false;
                    break;
                case StopwatchState.Done:
                    // When the stopwatch finishes, targetHit is already true, so ResetProjectile
                    // goes straight to teardown.
                    ResetProjectile();
                    break;
            }
        }
    }

    public override void OnProjectileCollision(Collider2D other, Projectile otherProjectile, bool doCalculations = true) {
        if (doCalculations) {
            // Damages cancel out: with 50 here and 30 on the other, this keeps 20 and the other
            // drops to -20. The call back passes false so the other side does not subtract again.
            int damage = calculatedDamage - otherProjectile.calculatedDamage;
            otherProjectile.calculatedDamage -= calculatedDamage;
            calculatedDamage = damage;
            otherProjectile.OnProjectileCollision(other, this, false);
        }

        // Above 10 damage the projectile survives and its charge is recomputed from what is left:
        // 20 remaining with baseDamage 8 gives ceil(2.5) = 3, and the other projectile's damage is
        // zeroed. At 10 or below it loses all charge and damage and is handled as a collision.
        if (calculatedDamage > 10) {
            currentCharge = Mathf.CeilToInt(calculatedDamage / (float)this.baseDamage);
            otherProjectile.calculatedDamage = 0;
        } else {
            currentCharge = 0;
            calculatedDamage = 0;
            HandleCollision(other);
        }

        collidedProjectiles.Add(otherProjectile);
    }

    public override void ResetProjectile() {
        // A released projectile that expires without hitting anything still performs the full hit
        // sequence; teardown then happens when that sequence's stopwatch finishes.
        if (!targetHit && released) {
            OnTargetHit(null);
            return;
        }
        if (destroyQueued) {
            return;
        }
        destroyQueued = true;
        warmEmitter.Stop();
        projectileSpriteRenderer.enabled = false;
        projectileLight.SetActive(false);
        // Unsubscribed here as well, because an unreleased projectile reaches teardown without
        // OnTargetHit having run.
        attackBox.attackCollisionEventHandlers -= this.OnTargetHit;
        for (int i = 0; i < vortEffects.Length; i++) {
            if (vortEffects[i] != null) {
                vortEffects[i].Stop();
            }
        }
        if (isUltimate) {
            sunEffect.gameObject.SetActive(false);
            for (int i = 0; i < vacuumSmallArray.Length; i++) {
                if (vacuumSmallArray[i] == null) {
                    continue;
                }
                vacuumSmallArray[i].CleanUp();
            }
            sunEffect.Stop();
            flameRing0.Stop();
            flameRing1.Stop();
            flameRing0.Clear();
            flameRing1.Clear();
            implosionEffect.gameObject.SetActive(true);
        }
        ParticleEffect smokeEmitter = PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter");
        // Five smoke bursts: four at local offsets (±1, ±1.2) around the centre and one at the
        // centre itself.
        smokeEmitter.Emit(4, transform.TransformPoint(Vector3.up * 1.2f + Vector3.left), SmokeEmitter.SmokeMedOverride);
        smokeEmitter.Emit(4, transform.TransformPoint(Vector3.up * 1.2f + Vector3.right), SmokeEmitter.SmokeMedOverride);
        smokeEmitter.Emit(4, transform.TransformPoint(Vector3.down * 1.2f + Vector3.right), SmokeEmitter.SmokeMedOverride);
        smokeEmitter.Emit(4, transform.TransformPoint(Vector3.down * 1.2f + Vector3.left), SmokeEmitter.SmokeMedOverride);
        smokeEmitter.Emit(4, transform.position, SmokeEmitter.SmokeMedOverride);
        attackCollider.enabled = false;
        moveSpeed = 0;
        // Attack and movement stop immediately; the object itself is destroyed one second later.
        Destroy(gameObject, 1f);
    }
    public void EnableColliders(bool status = true) {
        foreach (CircleCollider2D col in circCols) {
            col.enabled = status;
        }
    }

    #region Emitter Handler
    private float LerpValue {
        // Ratio of charge to maxCharge as a float, so 7 of 10 gives 0.7; the value is not clamped.
        get { return currentCharge / (float)maxCharge; }
    }
    private void HandleChargeProgress(float givenValue) {
        // Emission rate grows linearly to 80 at full charge and is truncated, so progress 0.55
        // gives 44.
        warmEmitMod.rateOverTime = (int)Mathf.Lerp(0, 80, givenValue);
    }
    #endregion
    private void SetReleaseVars() {
        EnableColliders(true);
        calculatedDamage = baseDamage * currentCharge;
    }

    #region Target Hit
    private void OnTargetHit(Collider2D col) {
        // Runs at most once per projectile, whether a contact or ResetProjectile calls it.
        if (targetHit) {
            return;
        }
        targetHit = true;
        moveSpeed = 0;
        wallCollider.enabled = false;
        attackCollider.enabled = false;

        // Starts the hit stopwatch with hitDelay as its interval and the current charge as its
        // count argument.
        hitStopwatchID = ChaosStopwatch.Begin(0, true, hitDelay, currentCharge);

        attackBox.ChangeAttackInfoLevel(2);
        ((CircleCollider2D)attackBox.collider).radius = 2.5f;

        ignoreProjectileCollisions = true;

        orbitSpriteObj.SetActive(false);

        if (isUltimate) {
            ((CircleCollider2D)attackBox.collider).radius = atkRadius;

            for (int i = 0; i < vacuumSmallArray.Length; i++) {
                //gets small position init
                curVacuumSmall = Globals.ChaosInst<VacuumFlameSmall>(VacuumFlameSmall.Prefab, null,
                    transform.position);

                vacuumSmallArray[i] = curVacuumSmall;
                // Indices 0 to 2 form an inner ring with radius 3 and speed 6. Indices 3 to 5 form
                // a slower outer ring at 0.75 scale, whose angle indices run 2, 1, 0 as i runs 3,
                // 4, 5.
                if (i <= 2) {
                    curVacuumSmall.movement.orbitRadius = 3;
                    curVacuumSmall.movement.orbitSpeed = 6;
                    curVacuumSmall.movement.InitOrbitAngle(Globals.GetCirclePositionVector(3, i));
                } else {
                    curVacuumSmall.movement.orbitRadius = 4;
                    curVacuumSmall.movement.orbitSpeed = 2;
                    curVacuumSmall.movement.transform.localScale = Globals.ScaleVec0p75;
                    curVacuumSmall.movement.InitOrbitAngle(Globals.GetRotatedCircleVector(3, vacuumSmallArray.Length - 1 - i, Vector3.down));
                }
            }
            projectileSpriteRenderer.transform.localScale = Vector3.one * 1.75f;
            FireExplosion.SpawnExplosion(transform.position, 2.5f, 1, 150, 150);

            flameRing0.gameObject.SetActive(true);
            flameRing1.gameObject.SetActive(true);
        } else {
            for (int i = 0; i < VortexCount; i++) {
                vortEffects[i] = PoolManager.GetPoolItem<VortexParticleEffect>("FireVortexEffect");
                VortexParticleEffect curVortex = vortEffects[i];
                curVortex.startAngleRange = vortAngles[i];
                curVortex.startRadius = atkRadius;
                curVortex.rotationTime = 0.5f;
                // The second argument is 0 for the first three vortices and 0.25 for the last
                // three; all of them start at atkRadius, which is 3 here.
                curVortex.Play(transform, i < (VortexCount / 2) ? 0 : 0.25f);
            }
        }
        attackBox.attackCollisionEventHandlers -= this.OnTargetHit;
    }
    #endregion
    public override void UpdateCalculatedDamage(bool initDamageOverride = false) {
        if (initDamageOverride) {
            attackBox.damageOverride = startAttackBoxDamageOverride;
        }
        projectileStatData = StatManager.GetSkillData(attackBox.atkInfo.skillCategory, attackBox.atkInfo.skillID);
        if (projectileStatData != null) {
            // Uses the attack box override when it is 0 or more, otherwise the level-2 damage
            // stat. The result is then scaled by projectileCollisionModifier and truncated, so a
            // modifier of 1.5 with stat damage 7 gives 10. If no stat data is found,
            // calculatedDamage is left unchanged.
            calculatedDamage = (int)(projectileCollisionModifier * (attackBox.damageOverride >= 0 ? attackBox.damageOverride : Mathf.FloorToInt(projectileStatData.GetValue<int>(StatData.damageStr, 2))));
        }
    }
}
