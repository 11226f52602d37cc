/*
 * Raises one earth pillar in timed phases driven from Update. After 20% of spawnDelay it shows
 * either a warning animation or the spawn itself. At spawnDelay it spawns if it was warned, and
 * destroyDelay later it crumbles into debris. Each phase is guarded by a flag so that its effects
 * fire once. Start clears all flags and restarts the spawn stopwatch, which lets Reset reuse a
 * pillar that was deactivated rather than destroyed. With spawnExplosionOnDestroy set, it also
 * creates an EarthExplosion beside the pillar shortly before the crumble.
 */
using System;
using UnityEngine;

public class EarthPillar : MonoBehaviour
{
    private static GameObject _prefab;
    public static GameObject Prefab => _prefab ?? (_prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthPillar.prefab"));

    [HideInInspector] public Animator anim;
    [HideInInspector] public Attack attackBox;

    private SpriteRenderer spriteRenderer;
    private SortSpriteLayer sortSpriteLayer;

    public float destroyDelay = 2f;
    [HideInInspector] public float spawnDelay = 0.5f;
    bool pillarSpawned;
    bool pillarDestroyed;
    int spawnStopwatchID;
    int destroyStopwatchID;

    public bool autoDestroy = true;
    public bool useWarnAnim = true;
    [HideInInspector] public bool playAudio = true;
    public bool spawnExplosionOnDestroy = false;
    bool explosionSpawned;
    bool crackEffectSpawned;
    bool crumbleSoundPlayed;

    ParticleSystemOverride pSysOverride;

    private void Awake()
    {
        anim = GetComponent<Animator>();
        attackBox = transform.Find("AttackBox").GetComponent<Attack>();
        spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        sortSpriteLayer = transform.Find("Sprite").GetComponent<SortSpriteLayer>();

        // This shared override gives every crumble debris burst a start speed of 9.
        pSysOverride = new ParticleSystemOverride();
        pSysOverride.startSpeed = 9;
    }

    void Start()
    {
        pillarSpawned = false;
        pillarDestroyed = false;
        explosionSpawned = false;
        crackEffectSpawned = false;
        crumbleSoundPlayed = false;

        spawnStopwatchID = ChaosStopwatch.Begin(spawnDelay);
        sortSpriteLayer.enabled = false;

        // Flips the pillar horizontally at random, always to an x scale of exactly -1 or 1.
        transform.localScale = new Vector3(UnityEngine.Random.value > 0.5 ? -1 : 1, transform.localScale.y, transform.localScale.z);
    }

    void Update()
    {
        // Until the spawn stopwatch elapses only the warning step can run, and the early return
        // holds back the later phases.
        if (!ChaosStopwatch.Check(spawnStopwatchID))
        {
            // With the default spawnDelay of 0.5 s, this step fires at 0.1 s.
            if (!crackEffectSpawned && ChaosStopwatch.GetTimePercentage(spawnStopwatchID) >= 0.2f)
            {
                crackEffectSpawned = true;

                if (useWarnAnim)
                {
                    anim.Play("Warn", -1, 0);

                    if (spriteRenderer != null)
                    {
                        // The warning sprite is drawn on the TargetLineGround layer and is moved
                        // to the Actor layer when the pillar spawns.
                        spriteRenderer.sortingLayerName = "TargetLineGround";
                    }
                }
                else
                {
                    // Without a warning, the pillar already rises at 20% of spawnDelay, so the
                    // later spawn step only starts the destroy stopwatch.
                    anim.Play("Spawn", -1, 0);
                    sortSpriteLayer.sortOnlyOnce = autoDestroy;
                    sortSpriteLayer.enabled = true;
                    PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, transform.position, ParticleEffectOverrides.StartLifeTime0p75);
                }
            }

            return;
        }

        if (!pillarSpawned)
        {
            pillarSpawned = true;

            if (useWarnAnim)
            {
                if (spriteRenderer != null)
                {
                    spriteRenderer.sortingLayerName = "Actor";
                }

                sortSpriteLayer.sortOnlyOnce = autoDestroy;
                sortSpriteLayer.enabled = true;
                anim.Play("Spawn", -1, 0);

                PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, transform.position, ParticleEffectOverrides.StartLifeTime0p75);
            }

            // The destroy countdown starts at the moment the pillar actually spawns.
            destroyStopwatchID = ChaosStopwatch.Begin(destroyDelay);

            return;
        }

        if (!pillarDestroyed)
        {
            // The explosion has a 1 s warm-up and is created with under 1 s left, so it goes off
            // at about the time of the crumble. With destroyDelay 2 it is created about 1 s after
            // the spawn; with destroyDelay under 1 it is created on the first check.
            if (spawnExplosionOnDestroy && !explosionSpawned && ChaosStopwatch.GetRemainingTime(destroyStopwatchID) < 1f)
            {
                explosionSpawned = true;

                var preset = Instantiate(EarthExplosion.Prefab, transform.position, Quaternion.identity).GetComponent<EarthExplosion>();
                // The explosion's attack takes the pillar's skill category under the
                // EarthExplosion name.
                preset.attackBox.SetAttackInfo(attackBox.atkInfo.skillCategory, "EarthExplosion", 1);
                preset.warmUpTime = 1f;
                // Placed beside the pillar so it outlives the pillar's crumble.
                preset.transform.SetParent(transform.parent);
            }

            if (ChaosStopwatch.Check(destroyStopwatchID))
            {
                pillarDestroyed = true;

                PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(1, transform.position + new Vector3(0, 1), pSysOverride);
                PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(1, transform.position + new Vector3(0, 0.5f), pSysOverride);
                PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, transform.position + new Vector3(0, 2), pSysOverride);


                if (!crumbleSoundPlayed)
                {
                    crumbleSoundPlayed = true;

                    if (playAudio)
                    {
                        SoundManager.PlayAudioWithDistance("EarthCrumble", (Vector2)transform.position, null, 24f, -1f, 1f, false);
                    }
                }

                anim.Play("Crumble", -1, 0);
                // Without autoDestroy the pillar is only deactivated, which stops Update until
                // Reset activates it again.
                if (autoDestroy && gameObject != null)
                {
                    Destroy(gameObject, 0.5f);
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }

    public void EmitDust()
    {
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(10, 0.2f, -1, -1, transform.position);
    }

    /// <summary>
    /// Start is called directly to clear the flags, pick a new flip and begin a new spawn stopwatch
    /// before the object is activated again.
    /// </summary>
    public void Reset()
    {
        Start();
        gameObject.SetActive(true);
        anim.Play("Idle", -1, 0);
    }
}
