using UnityEngine;

/// <summary>
/// Water wave thrown by the basic water arc: it weaves side to side around targetVector, one sweep
/// per arcRange units, like FireArc, and bursts into spray where it ends. spawnPos is where it was
/// thrown from; an empowered arc bursts wider.
/// </summary>
public class WaterArcProjectile : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/WaterArc.prefab"));

    [HideInInspector] public Vector2 targetVector;
    [HideInInspector] public float arcRange = 5f;
    [HideInInspector] public bool positiveApproach = true;
    [HideInInspector] public float accuracyOffset = 0.707f;
    [HideInInspector] public Vector3 spawnPos;
    [HideInInspector] public bool isEmpowered;

    public SortSpriteLayer sortSpriteLayer;

    private Vector2 initMoveVector;
    private Vector2 boundVector;
    private ChaosQuickStopwatch arcStopwatch = new ChaosQuickStopwatch(1f);

    public override void Awake()
    {
        base.Awake();
        if (sortSpriteLayer == null)
            sortSpriteLayer = GetComponentInChildren<SortSpriteLayer>();
    }

    public override void Start()
    {
        base.Start();
        initMoveVector = targetVector;
        // At least 1 keeps the sweep time finite when moveSpeed is zero.
        moveSpeed = Mathf.Max(1f, moveSpeed);
        arcStopwatch.SetDelay(arcRange / moveSpeed, false, false);
        boundVector = Globals.GetPerpendicular(initMoveVector, true);
    }

    public override void FixedUpdate()
    {
        // Each finished sweep turns the weave the other way.
        if (!arcStopwatch.IsRunning)
        {
            positiveApproach = !positiveApproach;
            arcStopwatch.IsRunning = true;
        }

        Vector2 lerpExtVector = accuracyOffset * Vector2.Lerp(-boundVector, boundVector, positiveApproach ? arcStopwatch.TimePercentage : 1f - arcStopwatch.TimePercentage);
        moveVector = (initMoveVector + lerpExtVector).normalized;

        base.FixedUpdate();

        transform.localEulerAngles = Globals.GetRotationVector(moveVector);
        if (attackBox != null)
            attackBox.knockbackOverwriteVector = moveVector;
    }

    public override void ResetProjectile()
    {
        Vector3 currentPosition = transform.position;
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(isEmpowered ? 30 : 15, isEmpowered ? 1f : 0.5f, -1f, -1f, currentPosition);
        SoundManager.PlayAudioWithDistance("WaterExplosion", currentPosition);
        base.ResetProjectile();
    }
}
