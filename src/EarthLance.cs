/*
 * Runs a short lance strike through three chained phases timed by quick stopwatches. First comes a
 * 0.35 s cast with a casting circle in the enemy colour, then a 0.125 s window with the circular
 * hit collider on, then a 0.25 s pause. After the pause, Reset destroys the object and scatters
 * debris. FixedUpdate returns early while the current phase's stopwatch is running, so each phase
 * starts only after the previous one ends, and the whole strike takes about 0.725 s.
 */
using System;
using UnityEngine;

public class EarthLance : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthLance.prefab"));

    public Animator anim;
    public Attack attack;
    public CircleCollider2D attackCol;

    private ChaosQuickStopwatch castStopwatch = new ChaosQuickStopwatch(.35f);
    private ChaosQuickStopwatch attackStopwatch = new ChaosQuickStopwatch(.125f);
    private ChaosQuickStopwatch breakStopwatch = new ChaosQuickStopwatch(.25f);

    private CastingCircle castingCircle;
    private bool castCompleted = false;
    private bool attackCompleted = false;
    private Vector2 spawnPosition;

    void Start()
    {
        spawnPosition = transform.position;
        // Only the cast stopwatch starts here; FixedUpdate starts each of the others when the
        // phase before it ends.
        castStopwatch.IsRunning = true;

        castingCircle = CastingCirclePool.Spawn("Draw", transform.position, true, gameObject, true, false, 0f, attackCol.radius, 0, CastingCircle.enemyColor, 0.1f);

        SoundManager.PlayAudioWithDistance("EarthRumble", (Vector2)transform.position, null, 24f, -1f, 1f, false);
    }

    private void FixedUpdate()
    {
        if (!castCompleted)
        {
            // Returning here also skips the later phases until the cast is over.
            if (castStopwatch.IsRunning) return;

            castCompleted = true;

            if (castingCircle != null)
            {
                castingCircle.Reset();
            }

            attackCol.enabled = true;
            attackStopwatch.IsRunning = true;

            anim.Play("Spawn", -1, 0);

            // The position is read again at the end of the cast, so the effects and the later
            // debris use where the object stands now.
            spawnPosition = transform.position;
            PoolManager.GetPoolItem<FloorCrackEffect>().Crack(spawnPosition, 0.125f, 1f, 0.5f, FloorCrackEffectType.Default);
            PoolManager.GetPoolItem<ParticleEffect>("EarthWaveEffect").Emit(1, spawnPosition);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(20, 0.25f, -1, -1, spawnPosition);

            SoundManager.PlayWithDistAndSPR("RockExplode", spawnPosition, 1f);
            SoundManager.PlayWithDistAndSPR("ThrowBoulder", spawnPosition, 1.25f);
        }

        if (!attackCompleted)
        {
            if (attackStopwatch.IsRunning) return;

            attackCompleted = true;

            // The hit window closes here and the break delay begins.
            attackCol.enabled = false;
            breakStopwatch.IsRunning = true;
        }

        if (!breakStopwatch.IsRunning)
        {
            Reset();
        }
    }

    private void Reset()
    {
        // Destroy takes effect only after the current frame, so the debris and sound below still
        // run.
        if (gameObject != null)
            Destroy(gameObject);

        var medEmitter = PoolManager.GetPoolItem<RockMedDebrisEmitter>();
        medEmitter.EmitSingle(1, spawnPosition);
        for (int i = 0; i < 3; i++)
        {
            medEmitter.EmitSingle(2, spawnPosition + Vector2.up * UnityEngine.Random.Range(0.25f, 1.25f));
        }

        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, spawnPosition + Vector2.up * 2);
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, spawnPosition + Vector2.up * 2.5f);

        SoundManager.PlayWithDistAndSPR("EarthPebble", spawnPosition, 1f);
    }
}
