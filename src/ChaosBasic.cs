/*
 * A chaos bolt that brakes to a stop, shrinks, and then either bursts or fires off fast.
 * FixedUpdate runs the phases in order: over 0.1 s moveSpeed eases from its start value to zero.
 * Shrink then opens a 0.35 s phase that narrows the attack circle to 0.4 and dims the light. The
 * end of that phase chooses between ResetProjectile and a level-2 shot at speed 40 lasting 0.35 s.
 */
using UnityEngine;
using Chaos;

public class ChaosBasic : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ChaosBasic.prefab")); }
    }
    /// <summary>
    /// These durations set the length of each phase; Start begins the brake timer and Shrink begins
    /// the shrink timer.
    /// </summary>
    ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0.1f);
    ChaosQuickStopwatch shrinkStopwatch = new ChaosQuickStopwatch(0.35f);

    public Light chaosLight;
    public CircleCollider2D attackCollider;

    public bool resetOnShrink;

    bool moveStopped;
    float moveLerpValue;
    float baseMoveSpeed;

    bool shrinkCompleted;
    float shrinkLerpValue;

    float shootSpeed = 40f;
    float shootTime = 0.35f;

    float baseAtkRadius = 1f;
    float shrinkAtkRadius = 0.4f;

    public override void Start()
    {
        base.Start();

        // The prefab's collider radius and speed are captured here as the starting points of the
        // two lerps.
        baseAtkRadius = attackCollider.radius;
        baseMoveSpeed = moveSpeed;

        moveStopwatch.IsRunning = true;

        SoundManager.PlayAudioWithDistance("ChaosBeamStart", transform.position, null, 24f, 0.2f, Random.Range(1.1f, 1.2f));
        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(1, transform.position + (Vector3)moveVector, darkChaosOverride);
    }
    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (!moveStopped)
        {
            moveLerpValue = moveStopwatch.TimePercentage;
            moveSpeed = Mathf.Lerp(baseMoveSpeed, 0f, moveLerpValue);
            // Latches true once the brake finishes, so Shrink is called a single time.
            moveStopped = moveLerpValue >= 1f;

            if (moveStopped)
                Shrink();
        }
        else if (!shrinkCompleted)
        {
            shrinkLerpValue = shrinkStopwatch.TimePercentage;
            attackCollider.radius = Mathf.Lerp(baseAtkRadius, shrinkAtkRadius, shrinkLerpValue);
            // Light falls from intensity 5 to 1 across the shrink; halfway through it is 3.
            chaosLight.intensity = Mathf.Lerp(5f, 1f, shrinkLerpValue);
            shrinkCompleted = shrinkLerpValue >= 1f;

            if (shrinkCompleted)
            {
                // A bolt that may fire on does so only when its shrunken circle is clear of upper
                // walls; otherwise it resets.
                if (resetOnShrink || !Globals.IsCircleClear(transform.position, shrinkAtkRadius, ChaosCollisions.layerUpperWall))
                {
                    ResetProjectile();
                }
                else
                {
                    attackBox.ChangeAttackInfoLevel(2);
                    attackCollider.enabled = true;
                    // The fired shot stops at walls and has its collider back on, which Shrink had
                    // turned off.
                    goThroughWalls = false;
                    moveSpeed = shootSpeed;
                    flyTime = shootTime;
                    RefreshFlightTime();
                    ChaosBurst.Spawn(transform.position);
                    PoolManager.GetPoolItem<DashAirBurst>().Burst(transform.position + (Vector3)moveVector * 0.25f, moveVector, true);
                    SoundManager.PlayWithDistAndSPR("ChaosBall", transform.position);
                }
            }
        }
    }
    public override void ResetProjectile()
    {
        base.ResetProjectile();

        ChaosBurst.Spawn(transform.position, 2);
        SoundManager.PlayAudioWithDistance("EnemyDead", transform.position, overridePitch: Random.Range(1.1f, 1.2f));
    }

    //Other
    void Shrink()
    {
        shrinkCompleted = false;
        shrinkStopwatch.IsRunning = true;
        // With resetOnShrink the collider stays on through the shrink, since that bolt will reset
        // rather than fire.
        if(!resetOnShrink)
            attackCollider.enabled = false;
        ChaosBurst.Spawn(transform.position);
    }

    public static ParticleSystemOverride darkChaosOverride = new ParticleSystemOverride
    {
        startColor = new Color32(85, 40, 180, 255),
        radius = 0.25f,
        startSpeed = 0.1f
    };
}
