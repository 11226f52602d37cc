/*
 * Earth wave whose base spawning waits waveStartDelay seconds, with an optional enemy casting
 * circle shown meanwhile. Start sets up each pooled segment's EarthFloorSpike so that the wave,
 * not the spike's own timers or particles, drives it. Update and FixedUpdate skip the base logic
 * until the start stopwatch fires; ChangeInterval then begins the spawn cycle and the circle is
 * cleared. Each ActivateWave adds dust and may raise the current spike, and only the first
 * collision is handled.
 */
using UnityEngine;

public class EarthWave : Wave
{
    private static GameObject prefab;
    public static GameObject Prefab { get { prefab = prefab ?? ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthWave.prefab"); return prefab; } }

    private int startStopwatchID;
    private bool started = false;
    private bool stopped = false;

    [HideInInspector]
    public float waveStartDelay = 0.5f;

    public bool disableCastingCircle = false;

    public bool singleHitOnly = false;

    private CastingCircle castCircle;
    private EarthFloorSpike[] earthFloorSpikes;

    public override void Awake() 
    {
        base.Awake();
        // Uses the all-wall layer mask as the wave's stop mask.
        stopLayerMask = ChaosCollisions.layerAllWall;
    }

    public override void Start()
    {
        base.Start();
        startStopwatchID = ChaosStopwatch.Begin(waveStartDelay);
        started = false;
        stopped = false;
        // The circle's last argument is 75% of the start delay, so the default 0.5 s gives 0.375
        // s.
        if (!disableCastingCircle) castCircle = CastingCirclePool.Spawn("Draw", transform.position, true, gameObject, true, false, 0f, 1.5f, 1.5f, CastingCircle.enemyColor, waveStartDelay * 0.75f);

        // One spike per pooled segment, stored at the same index as wavePoolTrans, because
        // ActivateWave indexes both with waveCount; each pooled transform must carry an
        // EarthFloorSpike.
        earthFloorSpikes = new EarthFloorSpike[wavePoolSize];
        for (int i = 0; i < wavePoolSize; i++)
        {
            EarthFloorSpike tempSpike = wavePoolTrans[i].GetComponent<EarthFloorSpike>();
            tempSpike.shakeOnSpawn = false;
            tempSpike.autoDestroy = false;
            tempSpike.useFloorCollider = false;
            tempSpike.useDuration = false;
            tempSpike.breakDelay = -1;
            tempSpike.spawnParticleCount = 0;
            tempSpike.breakPrimaryParticleCount = 0;
            tempSpike.breakSeconaryParticleCount = 0;
            tempSpike.lifeTimeOverride = 0.7f;
            tempSpike.floorCrackLifeTimeOverride = 0.8f;
            earthFloorSpikes[i] = tempSpike;
        }
    }

    public override void Update()
    {
        // Returning early keeps base.Update from running until the start delay has passed; after
        // that the started flag lets every frame through.
        if (!started)
        {
            if (ChaosStopwatch.Check(startStopwatchID))
            {
                ChangeInterval(spawnRate, maxWaveCount);
                started = true;
                if (castCircle != null)
                {
                    castCircle.Reset();
                    castCircle = null;
                }
            }
            else return;
        }
        base.Update();
    }

    public override void FixedUpdate()
    {
        if (!started) return;
        base.FixedUpdate();
    }

    public override void ActivateWave()
    {
        base.ActivateWave();

        PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(1, 0f, 0.2f, -1f, -1f, wavePoolTrans[waveCount].position);
        // A spike rises unless the wave has hit its stop mask, except on the first elapsed wave,
        // where it rises regardless.
        if (!hitStopLayerMask || wavesElapsed == 1) 
        {
            earthFloorSpikes[waveCount].Activate(true, false);
        }
    }

    public override void HandleCollision(Collider2D other)
    {
        // The stopped flag lets only the first collision reach the base handler and play the
        // explosion sound.
        if (stopped) return;
        stopped = true;
        base.HandleCollision(other);

        SoundManager.PlayAudioWithDistance("ExplosionShort", transform.position, null, 24f, -1f, UnityEngine.Random.Range(0.9f, 1.1f));

        // With head-only collision and singleHitOnly both set, every segment attack is deactivated
        // after that first hit.
        if (waveCollideOnlyAtHead && singleHitOnly)
            for (int i = 0; i < wavePoolSize; i++)
                if (wavePoolAttacks[i] != null) wavePoolAttacks[i].gameObject.SetActive(false);
    }

    public override void StopWave(bool status = true)
    {
        base.StopWave(status);
        if (castCircle != null)
        {
            castCircle.Reset();
            castCircle = null;
        }
    }

}
