using UnityEngine;

/// <summary>
/// Water ball charged in the hand and then thrown. Its damage grows with the charge; once it hits
/// (or its flight ends) it stays in place as a whirlpool that hits once per charge, then bursts
/// unless disableBlast is set.
/// </summary>
public class WaterBallProjectile : Projectile {
    static GameObject prefab;

    public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/WaterBallProjectile.prefab")); } }

    CircleCollider2D[] circCols;

    [HideInInspector] public int baseDamage = 0;

    [HideInInspector] public int maxCharge = 10;
    [HideInInspector] public int currentCharge = 5;
    [HideInInspector] public bool isUltimate = false;

    [HideInInspector] public bool released = false;
    bool releaseVarsSet = false;

    /// <summary>Set when the ball has landed: the whirlpool ticks on hitStopwatchID.</summary>
    [HideInInspector] public bool targetHit = false;
    [HideInInspector] public int hitStopwatchID;
    [HideInInspector] public float hitDelay = 0.125f;

    /// <summary>No burst when the whirlpool ends.</summary>
    [HideInInspector] public bool disableBlast = false;

    bool destroyQueued = false;

    /// <summary>Moves the ball after the holder (e.g. the ultimate whirlpool); may be absent.</summary>
    [HideInInspector] public Movement movement;

    public ParticleSystem waterPartSys;
    [HideInInspector] public ParticleSystem.ShapeModule partSysShapeMod;

    CircleCollider2D attackCollider;

    private float LerpValue { get { return maxCharge > 0 ? Mathf.Clamp01(currentCharge / (float)maxCharge) : 1f; } }

    public void EnableColliders(bool status = true) {
        if (circCols == null) return;
        foreach (CircleCollider2D circCol in circCols) {
            circCol.enabled = status;
        }
    }

    /// <summary>Finds the ball's particle system and its shape module, so the holder can size it.</summary>
    public void InitParticleSystem() {
        if (waterPartSys == null) {
            waterPartSys = GetComponentInChildren<ParticleSystem>();
        }
        if (waterPartSys != null) {
            partSysShapeMod = waterPartSys.shape;
        }
    }

    public override void Awake() {
        base.Awake();
        attackCollider = attackBox != null ? attackBox.transform.GetComponent<CircleCollider2D>() : null;
        circCols = GetComponentsInChildren<CircleCollider2D>();
        if (movement == null) {
            movement = GetComponent<Movement>();
        }
        InitParticleSystem();
        EnableColliders(false);
    }

    public override void Start() {
        base.Start();
        if (attackBox != null) {
            attackBox.attackCollisionEventHandlers += OnTargetHit;
        }
    }

    public override void Update() {
        if (!releaseVarsSet) {
            if (released) {
                releaseVarsSet = true;
                SetReleaseVars();
            } else {
                // An unreleased ball does not move or run base projectile logic.
                return;
            }
        }

        // Once landed the ball stays put and the whirlpool runs from FixedUpdate.
        if (!targetHit) {
            base.Update();
        }
    }

    public override void FixedUpdate() {
        base.FixedUpdate();

        if (!targetHit) return;

        switch (ChaosStopwatch.CheckInterval(hitStopwatchID, true)) {
            case StopwatchState.Running:
                if (attackCollider != null) attackCollider.enabled = false;
                break;
            case StopwatchState.Ready:
                // Each tick spends one charge and lets the attack hit again.
                currentCharge--;
                if (attackCollider != null) attackCollider.enabled = true;
                break;
            case StopwatchState.Done:
                ResetProjectile();
                break;
        }
    }

    public override void ResetProjectile() {
        // The first reset of a released ball is its landing, which starts the whirlpool; the real
        // teardown happens on a later reset.
        if (!targetHit && released) {
            OnTargetHit(null);
            return;
        }

        if (destroyQueued) return;
        destroyQueued = true;

        if (waterPartSys != null) waterPartSys.Stop();
        if (attackCollider != null) attackCollider.enabled = false;
        moveSpeed = 0f;

        if (!disableBlast) {
            PoolManager.GetPoolItem<ParticleEffect>("WaterExplosion").Emit(1, transform.position);
            SoundManager.PlayAudioWithDistance("WaterExplosion", transform.position);
        }

        if (destroyOnDisable) {
            // The short delay lets the stopping effects finish before the object goes.
            Destroy(gameObject, 0.5f);
        } else {
            destroyQueued = false;
            released = false;
            releaseVarsSet = false;
            targetHit = false;
            base.ResetProjectile();
        }
    }

    void SetReleaseVars() {
        EnableColliders();
        if (baseDamage > 0) {
            calculatedDamage = baseDamage * currentCharge;
        }
        // A fuller ball flies faster, e.g. 5 of 10 charge halves the set speed.
        moveSpeed *= Mathf.Max(LerpValue, 0.1f);
    }

    public void OnTargetHit(Collider2D col) {
        if (targetHit) return;

        targetHit = true;
        moveSpeed = 0f;
        if (rigidbody2D != null) rigidbody2D.velocity = Vector2.zero;

        // One whirlpool hit per remaining charge, the first after half a hitDelay.
        hitStopwatchID = ChaosStopwatch.Begin(hitDelay * 0.5f, true, hitDelay, Mathf.Max(1, currentCharge));

        if (attackBox != null) attackBox.ChangeAttackInfoLevel(2);

        // A landed whirlpool no longer trades damage with other projectiles.
        ignoreProjectileCollisions = true;

        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 1f, -1f, -1f, transform.position + Vector3.down);
    }
}
