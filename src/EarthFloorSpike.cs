/*
 * Plays a single ground spike. Activate emits the spawn debris, the wave effect and the floor
 * crack, and sets which colliders are on. PostSpawnCallback then starts the short hit window and
 * schedules Break. FixedUpdate ends the hit window by turning only the attack collider off once
 * the stopwatch elapses, and it leaves the floor collider as it is. Break throws debris and, when
 * autoDestroy is set, destroys the spike 0.3 s later.
 */
using UnityEngine;

public class EarthFloorSpike : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthFloorSpike.prefab"));

    public Attack attack;

    private Collider2D floorCollider;
    private Collider2D attackCollider;

    public bool shakeOnSpawn = true;
    public int spawnParticleCount = 1;
    public float hitDuration = 0.1f;
    bool hitBoxActive;
    /// <summary>
    /// This stays -1 until PostSpawnCallback starts the stopwatch.
    /// </summary>
    public int hitDurationStopwatchID = -1;
    public bool useDuration = true;
    public bool useAttackBox = true;
    public bool useFloorCollider = true;
    public float breakDelay = 0.5f;
    public bool autoDestroy = true;
    public float lifeTimeOverride = -1;
    public float floorCrackLifeTimeOverride = -1;
    public int breakPrimaryParticleCount;
    public int breakSeconaryParticleCount;
    Vector2 currentPosition;

    private void Awake()
    {
        attack = transform.Find("AttackBox").GetComponent<Attack>();

        floorCollider = transform.Find("FloorContact").GetComponent<Collider2D>();
        attackCollider = attack.transform.GetComponent<Collider2D>();
    }

    public void Activate(bool useAttackBox = true, bool useFloorCollider = true)
    {
        currentPosition = transform.position;

        if (spawnParticleCount > 0) PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(spawnParticleCount, currentPosition + new Vector2(0, 0.5f), RockDebrisEmitter.SmallCircleExplosionOverride);
        // A life-time override of -1 passes null, so the effects keep their own settings.
        PoolManager.GetPoolItem<ParticleEffect>("EarthWaveEffect").Emit(1, currentPosition, lifeTimeOverride == -1 ? null : new ParticleSystemOverride { startLifetime = lifeTimeOverride });
        PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, currentPosition, floorCrackLifeTimeOverride == -1 ? null : new ParticleSystemOverride { startLifetime = floorCrackLifeTimeOverride });  //ground cracks

        // The choice is stored so that PostSpawnCallback applies the same collider setup again.
        this.useAttackBox = useAttackBox;
        this.useFloorCollider = useFloorCollider;
        attackCollider.enabled = useAttackBox;
        floorCollider.enabled = useFloorCollider;
    }

    private void FixedUpdate()
    {
        // hitBoxActive makes the collider switch-off happen only once per hit window.
        if (useDuration && hitBoxActive && ChaosStopwatch.Check(hitDurationStopwatchID))
        {
            hitBoxActive = false;
            attackCollider.enabled = false;
        }
    }

    void Break()
    {
        // Secondary debris starts half a unit above the spike, and primary debris starts one unit
        // above it.
        if (breakSeconaryParticleCount > 0) PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(breakSeconaryParticleCount, transform.position + new Vector3(0, 0.5f));
        if (breakPrimaryParticleCount > 0) PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(breakPrimaryParticleCount, transform.position + new Vector3(0, 1));

        if (autoDestroy)
            Destroy(gameObject, 0.3f);
    }

    public void PostSpawnCallback()
    {
        if (shakeOnSpawn) CameraController.ShakeCamera(0.125f);

        // A breakDelay of -1 skips the timed break.
        if (breakDelay != -1)
            Invoke("Break", breakDelay);

        if (useDuration)
        {
            hitBoxActive = true;

            hitDurationStopwatchID = ChaosStopwatch.Begin(hitDuration);
            attackCollider.enabled = useAttackBox;
            floorCollider.enabled = useFloorCollider;
        }
        else
        {
            // Without a duration, the spike breaks at once and has no active colliders.
            Break();
            attackCollider.enabled = false;
            floorCollider.enabled = false;
        }
    }
}
