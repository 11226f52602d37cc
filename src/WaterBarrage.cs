using UnityEngine;

/// <summary>
/// Water pod of the ice boss's barrage. A pooled pod is placed on a ring around followTrans and
/// recycled; it then circles that transform (clockwise or not), harmless until windupTime has
/// passed, until Release sends it straight at a target. A released ultimate pod announces its
/// position to ultResetEventHandlers when it bursts, so the boss can spray shards from there.
/// </summary>
public class WaterBarrage : Projectile
{
    public delegate void UltResetEventHandler(Vector2 givenPosition);

    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/WaterBarrage.prefab")); }
    }

    [HideInInspector] public bool clockwise;
    [HideInInspector] public bool isUltimate;
    [HideInInspector] public Transform followTrans;
    [HideInInspector] public float windupTime;
    /// <summary>Degrees per second while circling followTrans.</summary>
    [HideInInspector] public float orbitSpeed = 180f;

    public UltResetEventHandler ultResetEventHandlers;

    bool released;
    bool attackEnabled;
    int windupStopwatchID = -1;
    Vector2 orbitOffset;

    public override void Update()
    {
        // Before release the flight and life timers are kept full so the pod cannot expire while
        // it circles, unless it is flagged for reset or forced to return.
        if (!released && !flagForReset && !forcedReturn)
        {
            RefreshFlightTime(false);

            // The attack turns on once the windup is over.
            if (!attackEnabled && ChaosStopwatch.Check(windupStopwatchID))
                SetAttackActive(true);

            return;
        }

        base.Update();
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (released || followTrans == null)
            return;

        // Circles the follow transform at the spawn distance.
        orbitOffset = Quaternion.Euler(0f, 0f, (clockwise ? -orbitSpeed : orbitSpeed) * Time.fixedDeltaTime) * orbitOffset;
        transform.position = (Vector2)followTrans.position + orbitOffset;
    }

    /// <summary>
    /// Leaves the ring and flies straight at the given position.
    /// </summary>
    public void Release(Vector3 targetPosition)
    {
        released = true;
        SetAttackActive(true);
        if (wallCollider != null)
            wallCollider.gameObject.SetActive(true);

        moveVector = ((Vector2)(targetPosition - transform.position)).normalized;
        // A target exactly at the pod falls back to flying straight out of the ring.
        if (moveVector == Vector2.zero)
            moveVector = orbitOffset.normalized;

        RefreshFlightTime(false);
    }

    /// <summary>
    /// Puts a pod back on its ring: the position, followTrans, windupTime and the other settings
    /// must already be set. It starts circling, harmless, until windupTime has passed.
    /// </summary>
    public override void RecycleProjectile()
    {
        base.ResetProjectile();

        released = false;
        moveVector = Vector2.zero;
        orbitOffset = followTrans != null ? (Vector2)(transform.position - followTrans.position) : Vector2.zero;

        // Start runs again to refresh the timers and damage for this use.
        Start();

        gameObject.SetActive(true);

        SetAttackActive(false);
        if (wallCollider != null)
            wallCollider.gameObject.SetActive(false);
        windupStopwatchID = ChaosStopwatch.Begin(windupTime);
    }

    /// <summary>
    /// A released pod bursts into droplets; an ultimate pod also tells its listeners where.
    /// </summary>
    public override void ResetProjectile()
    {
        if (released)
        {
            released = false;
            Vector2 burstPosition = transform.position;

            WaterDropEmitter.EmitCircle(burstPosition, 1, 8, 0.25f);
            if (!LoadingScreen.loading)
                SoundManager.PlayAudioWithDistance("WaterArcBasic", burstPosition);

            if (isUltimate && ultResetEventHandlers != null)
                ultResetEventHandlers(burstPosition);
        }

        ChaosStopwatch.Stop(windupStopwatchID);
        base.ResetProjectile();
    }

    void SetAttackActive(bool givenStatus)
    {
        attackEnabled = givenStatus;
        if (attackBox != null)
            attackBox.gameObject.SetActive(givenStatus);
    }
}
