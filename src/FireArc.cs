/*
 * A fire projectile that weaves from side to side. Each physics step blends the base heading with
 * a sideways offset that sweeps across and back on a timer lasting arcRange over moveSpeed, and
 * the projectile turns to face the result. It spawns fire explosions on every hit and on reset,
 * and when recycled it restarts with a short spell of passing through walls.
 */
using Chaos;
using UnityEngine;

public class FireArc : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/FireArc.prefab"));

    [HideInInspector]
    public Vector2 targetVector;
    private Vector2 initMoveVector;
    private Vector2 lerpExtVector;
    private Vector2 boundVector;
    [HideInInspector]
    public float arcRange = 5f;
    [HideInInspector]
    public bool positiveApproach = true;
    [HideInInspector]
    public float accuracyOffset = 0.707f;

    private ChaosQuickStopwatch arcStopwatch = new ChaosQuickStopwatch(1f);
    private ChaosQuickStopwatch wallStopwatch = new ChaosQuickStopwatch(0.25f);

    private Vector3 spriteRotation;

    private Vector2 currentPosition;

    public override void Awake()
    {
        base.Awake();
        spriteRotation = projectileSprite.transform.localEulerAngles;
    }

    public override void Start()
    {
        base.Start();
        initMoveVector = targetVector;
        // A floor of 1 keeps the sweep delay finite; arcRange 5 at speed 10 gives 0.5 s per sweep.
        moveSpeed = Mathf.Max(1f, moveSpeed);
        arcStopwatch.SetDelay(arcRange / moveSpeed, false, false);

        boundVector = Globals.GetPerpendicular(initMoveVector, true);

        FlipSprite(initMoveVector);

        attackBox.entityCollisionEventHandlers -= OnTargetHit;
        attackBox.entityCollisionEventHandlers += OnTargetHit;

        SoundManager.PlayAudioWithDistance("FireArcStart", null, transform, 24f, -1f, SoundManager.StandardPitchRange, false);

        // A projectile created with goThroughWalls keeps it for 0.25 s, after which Update clears
        // it.
        wallStopwatch.IsRunning = goThroughWalls;
    }

    public override void Update()
    {
        base.Update();

        if(goThroughWalls)
        {
            if (!wallStopwatch.IsRunning)
                goThroughWalls = false;
        }
    }

    public override void FixedUpdate()
    {
        if (!arcStopwatch.IsRunning)
        {
            // Each time the sweep timer stops, the direction reverses and the timer restarts, so
            // the heading swings back and forth.
            positiveApproach = !positiveApproach;
            arcStopwatch.IsRunning = true;
        }

        // The offset runs from -boundVector to +boundVector, scaled by accuracyOffset; halfway
        // through a sweep it is zero, so the arc points along initMoveVector.
        lerpExtVector = accuracyOffset * Vector2.Lerp(-boundVector, boundVector, positiveApproach ? arcStopwatch.TimePercentage : 1f - arcStopwatch.TimePercentage);
        moveVector = (initMoveVector + lerpExtVector).normalized;

        base.FixedUpdate();

        transform.localEulerAngles = Globals.GetRotationVector(moveVector);

        // Knockback follows the current heading.
        if(attackBox != null)
            attackBox.knockbackOverwriteVector = moveVector;
    }

    private void OnTargetHit(Entity hitEnt)
    {
        FireExplosion.SpawnExplosion(transform.position, 0.5f, 0.5f, 4, 4);
    }

    public override void ResetProjectile()
    {
        currentPosition = transform.position;

        FireExplosion.SpawnExplosion(currentPosition, 0.5f, 0.5f, 8, 8);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(3, currentPosition + moveVector * 0.5f);
        SoundManager.PlayAudioWithDistance("FireArcEnd", currentPosition, null, 24f, -1f, SoundManager.StandardPitchRange, false);

        base.ResetProjectile();
    }

    public override bool OnReflect(Vector2 reflectedMoveVector, float damageMod)
    {
        if (!base.OnReflect(reflectedMoveVector.normalized, damageMod))
            return false;

        // The sweep now centres on the reflected heading.
        initMoveVector = reflectedMoveVector.normalized;
        FlipSprite(initMoveVector);
        return true;
    }

    public void FlipSprite(Vector2 givenVector)
    {
        Vector3 tempVector = projectileSprite.transform.localScale;
        // The sprite is mirrored vertically while heading left.
        tempVector.y = (givenVector.x < 0) ? -1f : 1f;
        projectileSprite.transform.localScale = tempVector;
    }

    public override void RecycleProjectile()
    {
        // This calls the base reset, skipping this class's end explosion and sound. Start then
        // rebuilds initMoveVector from targetVector and re-adds the hit handler only once.
        base.ResetProjectile();
        goThroughWalls = true;
        Start();
        gameObject.SetActive(true);

        projectileSprite.transform.localEulerAngles = spriteRotation;
    }
}
