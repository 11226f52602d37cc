/*
 * Boomerang projectile that flies out, turns around when its fly stopwatch expires, and homes back
 * to the transform given to Init, speeding up as it goes. Init must run before Start, because
 * Start reads positiveArc to mirror the sprite and reverse the spin. Update performs the one-time
 * turn and ends the throw near the owner. FixedUpdate steers, ramps the speed and pulses the
 * attack collider. OnTargetHit shortens the outward flight after the first real hit. An ultimate
 * throw hovers in place before homing and waits longer before it may end.
 */
using UnityEngine;
using Chaos;

public class IceBoomerang : Projectile
{
    public SpriteRenderer spriteActual;
    public Sprite largeSprite;
    public Transform atkTrans;
    public Transform trailTrans;

    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/IceBoomerang.prefab")); }
    }

    private Transform parentTrans;
    private bool isEmpowered;
    private bool isUltimate;
    private bool positiveArc;
    private float maxSpeed = 1;
    private float minSpeed;
    private Vector3 minRoteVec;
    private Vector3 maxRoteVec;
    private float lerpValue;
    private bool targetHit;
    private Collider2D atkCollider;
    private bool atkActive;
    private bool ultStarted;
    private bool ultCompleted;

    /// <summary>
    /// For an ultimate throw, the return delay grows from 0.75 to 2.5 seconds.
    /// </summary>
    public void Init(Transform givenTrans, bool isEmp, bool isUlt, bool givenArc)
    {
        parentTrans = givenTrans;
        isEmpowered = isEmp;
        isUltimate = isUlt;
        positiveArc = givenArc;

        if (isUltimate)
        {
            // Controls delay between throwing and retrieving.
            retStopwatch.SetDelay(2.5f);
        }
    }

    public override void Awake()
    {
        base.Awake();

        atkCollider = attackBox.GetComponent<Collider2D>();
    }

    public override void Start()
    {
        if (positiveArc)
        {
            projectileSpriteRenderer.transform.localScale = new Vector3(-1, 1, 1);
            rotationsPerSecond = -rotationsPerSecond;
        }

        base.Start();

        // Removing the handler before adding it keeps a single subscription even if Start runs
        // more than once.
        attackBox.entityCollisionEventHandlers -= OnTargetHit;
        attackBox.entityCollisionEventHandlers += OnTargetHit;

        // Return speed ramps from 0 up to twice the outward speed, and spin from half to 1.5 times
        // the outward rotation; a moveSpeed of 10 gives a return range of 0 to 20.
        maxSpeed = moveSpeed * 2;
        minSpeed = 0;
        maxRoteVec = rotationVector * 1.5f;
        minRoteVec = rotationVector * 0.5f;

        SoundManager.PlayWithDistAndSPR("IceSwordSwing", transform.position);
    }

    /// <summary>
    /// retStopwatch sets the minimum return time before snapping home, and atkStopwatch sets the
    /// period of collider pulses. audioStopwatch is static, so the spin sound plays at most every
    /// 0.125 seconds across all boomerangs. ultStopwatch sets the ultimate's hover time.
    /// </summary>
    ChaosQuickStopwatch retStopwatch = new ChaosQuickStopwatch(0.75f);
    ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.125f);
    static ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.125f);
    ChaosQuickStopwatch ultStopwatch = new ChaosQuickStopwatch(1.5f);

    public override void Update()
    {
        if (CheckMaxLifeTime())
        {
            return;
        }

        if (ChaosStopwatch.Check(flyStopwatchID))
        {
            // The turn-around runs once, guarded by boomerangReturning. Later frames only check
            // whether the boomerang may end.
            if (!boomerangReturning)
            {
                boomerangReturning = true;
                goThroughWalls = true;
                moveVector = -moveVector;
                moveSpeed = minSpeed;
                rotationVector = minRoteVec;

                attackBox.ChangeAttackInfoLevel(isUltimate ? 4 : 3);
                attackBox.damageOverride = -1;
                projectileStatData = null;

                atkStopwatch.IsRunning = true;
                retStopwatch.IsRunning = true;

                if (isEmpowered)
                {
                    spriteActual.sprite = largeSprite;

                    atkTrans.localScale = new Vector3(1.25f, 1.25f, 1f);
                    trailTrans.localScale = new Vector3(1.5625f, 1.5625f, 1f);
                }

                SoundManager.PlayWithDistAndSPR("IceSolidify", transform.position);
                PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect")
                    .Emit(8, transform.position);
            }

            // The boomerang ends once the return delay has passed and the owner is either gone or
            // within returningSnapDistance.
            if (!retStopwatch.IsRunning && (!parentTrans || Vector2.Distance(transform.position,
                parentTrans.position) < returningSnapDistance))
            {
                ResetProjectile();
                return;
            }
        }

        if (attackBox)
        {
            attackBox.knockbackOverwriteVector = moveVector;
        }

        if (!audioStopwatch.IsRunning)
        {
            audioStopwatch.IsRunning = true;

            SoundManager.PlayWithDistAndSPR("StandardSpinSingle", transform.position);
        }
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (boomerangReturning && parentTrans)
        {
            // Squaring the life-timer fraction makes the ramp start slowly. At half the life time,
            // lerpValue is 0.25, so speed is a quarter of maxSpeed.
            lerpValue = Mathf.Pow(ChaosStopwatch.GetTimePercentage(lifeStopwatchID), 2);

            moveSpeed = Mathf.Lerp(minSpeed, maxSpeed, lerpValue);
            rotationVector = Vector3.Lerp(minRoteVec, maxRoteVec, lerpValue);

            // An ultimate boomerang first stops for 1.5 seconds, then refreshes its flight time
            // once. After that it takes the homing branch like a normal throw.
            if (isUltimate && !ultCompleted)
            {
                if (!ultStarted)
                {
                    ultStarted = true;
                    ultStopwatch.IsRunning = true;

                    moveVector = Vector2.zero;
                }

                if (!ultStopwatch.IsRunning)
                {
                    ultCompleted = true;

                    RefreshFlightTime(false);
                }
            }
            else
            {
                // Adding the offset to the unit direction and renormalizing bends the path toward
                // the owner gradually instead of snapping to it.
                moveVector = (moveVector + (Vector2)(parentTrans.position - transform.position)).normalized;
            }

            // Each pulse lasts one fixed step. The collider is turned off again on the step after
            // it was re-enabled.
            if (atkActive)
            {
                atkActive = false;
                atkCollider.enabled = false;
            }

            // Turning the collider off and on every 0.125 seconds re-triggers contacts, so the
            // returning boomerang can hit the same targets again.
            if (!atkStopwatch.IsRunning)
            {
                atkStopwatch.IsRunning = true;
                atkCollider.enabled = false;
                atkCollider.enabled = true;
                atkActive = true;
            }
        }
    }

    public override void ResetProjectile()
    {
        SoundManager.PlayAudioWithDistance("IceFormQuick", transform.position);
        SoundManager.PlayAudioWithDistance("Shatter", transform.position);

        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect")
            .Emit(15, transform.position);

        attackBox.entityCollisionEventHandlers -= OnTargetHit;

        base.ResetProjectile();
    }

    void OnTargetHit(Entity givenEnt)
    {
        // Only the first outward hit on a non-destructible entity counts.
        if (targetHit || boomerangReturning || !givenEnt || givenEnt is Destructible)
        {
            return;
        }

        targetHit = true;
        // The fly timer drops to 0.05 seconds, so the boomerang turns almost at once. The life
        // timer restarts, so the return ramp begins from zero.
        ChaosStopwatch.Refresh(flyStopwatchID, 0.05f);
        ChaosStopwatch.Refresh(lifeStopwatchID, lifeTime);
    }
}
