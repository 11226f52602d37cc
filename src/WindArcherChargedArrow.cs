/*
 * Charged wind arrow that can wait in a forming pose before launching, then, on its first
 * non-destructible entity hit, slows down and strikes repeatedly on a timer before ending. Create
 * sets up an instance from Projectile.CreateProjectile and sets spawnDelay before Start runs;
 * Start parks the movement vector during the delay, and Update launches the arrow once the delay
 * timer stops. OnTargetHit starts an interval stopwatch that FixedUpdate polls to switch the
 * attack box on for each strike and to reset the arrow when it finishes. RecycleProjectile
 * restores per-shot defaults so the same instance can fly again.
 */
using UnityEngine;

public class WindArcherChargedArrow : Projectile {
    private static GameObject prefab = null;

    /// <summary>
    /// Loaded from the asset bundle on first access and cached in the static field for every later
    /// call.
    /// </summary>
    public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/WindArcherChargedArrow.prefab")); } }

    /// <summary>
    /// Counts down spawnDelay; Update treats the arrow as still forming while this IsRunning.
    /// </summary>
    private ChaosQuickStopwatch spawnDelayTimer = new ChaosQuickStopwatch(0f);
    float spawnDelay = 0f;

    /// <summary>
    /// Holds the launch direction while the arrow forms, because Start zeroes moveVector until the
    /// delay ends.
    /// </summary>
    Vector2 spawnMoveVector = Vector2.zero;
    bool spawnDelayDone = false;

    /// <summary>
    /// Strike count after the first hit; Create overwrites it (default 4) and RecycleProjectile
    /// restores 5.
    /// </summary>
    public int hitCount = 5;
    /// <summary>
    /// Seconds between strikes; with 0.125 and hitCount 5, OnTargetHit sets flyTime to 0.625.
    /// </summary>
    float hitDelay = 0.125f;
    int hitCDStopwatchID;

    /// <summary>
    /// Set once by OnTargetHit; from then on FixedUpdate drives the strike cycle.
    /// </summary>
    bool targetHit = false;

    GameObject atkObj = null;

    public bool isLarge;

    public bool useLight = true;
    public Light light;

    public override void Awake() {
        base.Awake();
        // Removing before adding keeps the handler registered only once, even when the same
        // instance subscribes again.
        attackBox.entityCollisionEventHandlers -= OnTargetHit;
        attackBox.entityCollisionEventHandlers += OnTargetHit;
        atkObj = attackBox.gameObject;
    }

    public override void Start() {
        base.Start();
        // With a delay the arrow stays still with its light off and plays Form; the real direction
        // waits in spawnMoveVector for Update to restore.
        if (spawnDelay > 0) {
            light.enabled = false;
            spawnMoveVector = moveVector;
            moveVector = Vector2.zero;
            spawnDelayTimer.SetDelay(spawnDelay, false, false);
            spawnDelayTimer.IsRunning = true;
            anim.Play("Form");
        } else {
            HandleLight();
        }
    }

    /// <summary>
    /// Applies useLight to the light, doing nothing when no Light is assigned.
    /// </summary>
    void HandleLight() {
        if(light == null) return;
        light.enabled = useLight;
    }

    public override void Update() {
        // While forming, base.Update is skipped entirely, so the arrow neither moves nor runs its
        // base logic; on the first frame after the timer stops it launches with its restored
        // direction, a fresh flight time and launch effects, and spawnDelayDone keeps this from
        // repeating.
        if(spawnDelay > 0f && !spawnDelayDone) {
            if(!spawnDelayTimer.IsRunning) {
                HandleLight();
                moveVector = spawnMoveVector;
                RefreshFlightTime(false);
                Release();
                spawnDelayDone = true;

                PoolManager.GetPoolItem<DashAirBurst>().Burst(transform.position, moveVector, true);
                PoolManager.GetPoolItem<ParticleEffect>("AirWaveShockwave").Emit(new int?(1), transform.position, ParticleEffectOverrides.StartLifeTime0p5, Globals.GetRotationVector(moveVector), 0);
                SoundManager.PlayWithDistAndSPR("ChargedArrowShoot", transform.position, 1.1f);
            } else {
                return;
            }
        }
        base.Update();
    }

    public override void FixedUpdate() {
        base.FixedUpdate();
        
        if(targetHit) {
            // Running keeps the attack box off between strikes; Ready turns it on for a strike;
            // Done ends the arrow through ResetProjectile's end effects.
            switch(ChaosStopwatch.CheckInterval(hitCDStopwatchID, true)) {
                case StopwatchState.Running:
                    SetAttackCol(false);
                    break;
                case StopwatchState.Ready:
                    SetAttackCol(true);
                    CreateSpinEffect();
                    
                    // Once the interval is no longer active, this Ready is the final strike, which
                    // adds a camera shake and a higher attack level.
                    if(!ChaosStopwatch.IntervalIsActive(hitCDStopwatchID)) {
                        CameraController.ShakeCamera(0.25f, false);
                        attackBox.ChangeAttackInfoLevel(2);   
                    }
                    
                    break;
                case StopwatchState.Done:
                    SetAttackCol(false);
                    ResetProjectile();
                    break;
            }
        }
    }

    public override void ResetProjectile() {
        PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(3, transform.position);
        PoolManager.GetPoolItem<ParticleEffect>("WindWallHitEffect").Emit(1, transform.position, null, Globals.GetRotationVector(moveVector));
        SoundManager.PlayAudioWithDistance("TornadoEnd", transform.position);

        base.ResetProjectile();
    }

    /// <summary>
    /// Calls base.ResetProjectile directly, skipping this class's end effects, then restores each
    /// per-shot field, resubscribes OnTargetHit (removed after a hit), clears the stopwatch ID and
    /// rotations, and reactivates the object.
    /// </summary>
    public override void RecycleProjectile() {
        base.ResetProjectile();

        targetHit = false;
        useLight = true;
        isLarge = false;
        hitCount = 5;
        hitDelay = 0.125f;       
        atkObj = attackBox.gameObject;
        SetAttackCol(true);
        attackBox.entityCollisionEventHandlers -= OnTargetHit;
        attackBox.entityCollisionEventHandlers += OnTargetHit;
        hitCDStopwatchID = -1;
        pointTowardMoveVector = false;
        isPointedAtMoveVector = false;

        transform.localEulerAngles = Vector3.zero;
        projectileSprite.transform.localEulerAngles = Vector3.zero;

        spawnDelayTimer.IsRunning = false;
        spawnDelay = 0f;
        spawnDelayDone = false;

        // Start runs again so a reused arrow restarts its timers and light state; spawnDelay is
        // set only by Create, on a new arrow, before its first Start.
        Start();

        gameObject.SetActive(true);
    }
    

    void OnTargetHit(Entity givenEnt) {
        // Only the first hit on a non-null, non-Destructible entity counts; unsubscribing stops
        // further entity callbacks until RecycleProjectile adds the handler back.
        if(targetHit || givenEnt == null || givenEnt is Destructible) return;
        targetHit = true;

        attackBox.entityCollisionEventHandlers -= OnTargetHit;
        hitCDStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, hitCount - 1);
        
        CreateSpinEffect();
        // The arrow drifts at speed 5 while striking; flyTime covers every strike, e.g. 0.125 × 4
        // = 0.5 seconds with Create's default count.
        moveSpeed = 5f;
        flyTime = hitDelay * hitCount;
        RefreshFlightTime(false);
        
        // Stays off until FixedUpdate's first Ready tick turns it back on.
        SetAttackCol(false);
    }

    public void Release() {
        // Starts the flying animation, the large variant when isLarge is set.
        anim.Play(isLarge ? "IdleLarge" : "Idle");
    }

    void SetAttackCol(bool givenStatus) {
        // Calls SetActive only when the state actually changes.
        if(atkObj != null && atkObj.activeSelf != givenStatus) {
            atkObj.SetActive(givenStatus);
        }
    }

    void CreateSpinEffect() {
        PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, transform.position, null, Globals.GetRotationVector(moveVector));
    }

    /// <summary>
    /// Builds the arrow rotated toward moveVector with knockback along the same vector. Release
    /// runs here only without a delay; a delayed arrow is released by Update when its timer stops.
    /// </summary>
    public static WindArcherChargedArrow Create(Entity givenEntity, Vector2 spawnPos, string givenCat, string givenID, int givenLv, Vector2 moveVector, float moveSpeed = 40f, float flyTime = 0.5f, int hitCount = 4, float spawnDelay = 0) {
        
        WindArcherChargedArrow arrowInst = (WindArcherChargedArrow)Projectile.CreateProjectile(givenEntity, Prefab, spawnPos, Globals.GetRotationQuaternion(moveVector));
        arrowInst.attackBox.SetAttackInfo(givenCat, givenID, givenLv, false);
        arrowInst.attackBox.knockbackOverwriteVector = moveVector;
        arrowInst.moveVector = moveVector;
        arrowInst.moveSpeed = moveSpeed;
        arrowInst.flyTime = flyTime;
        arrowInst.hitCount = hitCount;
        arrowInst.spawnDelay = spawnDelay;

        arrowInst.Show();
        if(spawnDelay == 0f) {
            arrowInst.Release();
        }

        return arrowInst;
    }
}
