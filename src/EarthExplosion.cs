/*
 * Runs one timed ground explosion. During warmUpTime it can show a casting circle in the enemy
 * colour and warm-up particles while it tracks followTransform. Then it enables the circular hit
 * collider, emits explosion and dust particles, shakes the camera and plays the sound once per
 * wave. The collider stays on for attackActiveTime, and the object destroys itself destroyTime
 * later. Two stopwatches started together in Start drive every phase from Update, and the exploded
 * flag keeps the burst to a single frame.
 */
using UnityEngine;

public class EarthExplosion : MonoBehaviour
{
    private static GameObject prefab;
    /// <summary>
    /// Loads the prefab from the bundle on first access and caches it in the static field for later
    /// calls.
    /// </summary>
    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthExplosion.prefab"));

    [HideInInspector] public Attack attackBox;
    private Collider2D attackCol;
    [HideInInspector] public float warmUpTime = 1f;
    private float attackActiveTime = 0.125f;
    private float destroyTime = 1f;

    private ParticleEffect warmUpEmitter;
    private ParticleEffect explosionEmitter;
    private SpriteRenderer shadowSprite;
    private CastingCircle castingCircle;

    public int waveCount = 1;
    public int spikeCount = 4;
    public float spawnRange = 1f;
    public float attackRadius = 1.5f;
    public float floorCrackAnimDuration = 0.2f;
    public bool showCastingCircle = true;
    /// <summary>
    /// A value of -1 in the three override fields, or 0 in dustEmitStartSizeOverride, keeps the
    /// default computed in Update.
    /// </summary>
    public int emitCountOverride = -1;
    public float emitRadiusOverride = -1;
    public int dustEmitCountOverride = -1;
    public float dustEmitStartSizeOverride = 0f;
    public Transform followTransform;
    public bool useWarmUpEmitter;

    int warmUpStopwatchID;
    int attackStopwatchID;
    bool exploded;

    bool soundPlayed;
    private int waveCounter = 0;

    private void Awake()
    {
        var attackBoxObj = transform.Find("AttackBox").gameObject;
        attackBox = attackBoxObj.GetComponent<Attack>();
        attackCol = attackBoxObj.GetComponent<Collider2D>();
        // The collider starts disabled so nothing is hit during the warm-up.
        attackCol.enabled = false;

        warmUpEmitter = transform.Find("WarmUpEmitter").GetComponent<ParticleEffect>();
        explosionEmitter = transform.Find("ExplosionEmitter").GetComponent<ParticleEffect>();
        shadowSprite = transform.Find("ShadowSprite").GetComponent<SpriteRenderer>();

        exploded = false;
        soundPlayed = false;
    }

    void Start()
    {
        warmUpStopwatchID = ChaosStopwatch.Begin(warmUpTime);
        attackStopwatchID = ChaosStopwatch.Begin(warmUpTime + attackActiveTime);
        // Destruction is scheduled for the sum of all three phases, for example 1 + 0.125 + 1 =
        // 2.125 s with the defaults, so the object outlives the hit window by destroyTime.
        Destroy(gameObject, warmUpTime + attackActiveTime + destroyTime);

        if (showCastingCircle)
        {
            // The circle's draw time is three quarters of the warm-up, which is 0.75 s for the
            // default 1 s.
            castingCircle = CastingCirclePool.Spawn("Draw", transform.position, true, gameObject, true, false, 0f, attackRadius, attackRadius, CastingCircle.enemyColor, warmUpTime * 0.75f);
        }

        (attackCol as CircleCollider2D).radius = attackRadius;

        if (useWarmUpEmitter && warmUpTime > 0)
        {
            // The particle count scales with the radius against a base of 1.5: radius 1.5 gives 25
            // particles and radius 3 gives 50.
            warmUpEmitter.Play((int)(25 * attackRadius / 1.5f), transform.position, new ParticleSystemOverride { radius = attackRadius });
        }
    }

    void Update()
    {
        // Past 60% of the warm-up the warm-up particles stop, which leaves a gap before the blast.
        if (ChaosStopwatch.GetTimePercentage(warmUpStopwatchID) > 0.6f)
        {
            warmUpEmitter.Stop();
        }

        if (!exploded && ChaosStopwatch.Check(warmUpStopwatchID))
        {
            // CreateRing runs once per wave in the same frame, so a waveCount of 3 plays the
            // explosion sound three times.
            for (int i = 0; i < waveCount; i++)
            {
                CreateRing(i == 0, i);
            }
            exploded = true;

            if (emitCountOverride != -1)
                explosionEmitter.Emit(emitCountOverride, transform.position, new ParticleSystemOverride { radius = emitRadiusOverride == -1 ? attackRadius : emitRadiusOverride });
            else
                explosionEmitter.Emit((int)(20 * attackRadius / 1.5f), transform.position, new ParticleSystemOverride { radius = emitRadiusOverride == -1 ? attackRadius : emitRadiusOverride });

            if (castingCircle != null)
            {
                castingCircle.Reset();
            }

            // The collider is enabled here and turned off by the attack stopwatch, which ends
            // attackActiveTime after the warm-up stopwatch.
            attackCol.enabled = true;
            CameraController.ShakeCamera(1f);

            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(dustEmitCountOverride == -1 ? 200 : dustEmitCountOverride, 1f, -1, dustEmitStartSizeOverride == 0 ? 1.5f : dustEmitStartSizeOverride, transform.position);
            shadowSprite.enabled = false;
        }

        // This check runs every frame after the explosion as well; its only effect is to keep the
        // collider off.
        if (ChaosStopwatch.Check(attackStopwatchID))
        {
            attackCol.enabled = false;
        }
    }

    private void OnDestroy()
    {
        // Releases the casting circle if the object is destroyed before the explosion has cleared
        // it.
        if (castingCircle != null)
        {
            castingCircle.Reset();
        }
    }

    void LateUpdate()
    {
        // The explosion follows the target only until it goes off, so the blast stays where it
        // happened.
        if (!exploded)
        {
            if (followTransform != null) transform.position = followTransform.position;
        }
    }

    private void CreateRing(bool isFirst, int currentWaveCount)
    {
        int zoneCount = 3;
        // The circle is split into three zones per spike. For example, spikeCount 4 gives 12
        // points, and a random start of 1 picks points 1, 4, 7 and 10.
        int spawnPointCount = zoneCount * spikeCount;

        for (int i = Random.Range(0, zoneCount); i < spawnPointCount; i += zoneCount)
        {
            // Each later wave sits one unit further out: wave 0 is at spawnRange and wave 1 is at
            // spawnRange + 1.
            Vector3 location = transform.position + (Vector3)Globals.GetCirclePositionVector(spawnPointCount, i) * (spawnRange + currentWaveCount);
        }

        SoundManager.PlayAudioWithDistance("EarthExplosion", (Vector2)transform.position, null, 24f, -1f, 1f, false);
    }
}
