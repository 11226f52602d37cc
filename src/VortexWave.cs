/*
 * A wave variant that pulses the attack colliders of every wave segment together. A repeating hit
 * stopwatch, with hitCount ticks of hitInterval, enables them during Running and disables them at
 * each Ready tick. When it is Done, it turns them off, clears waveActive and stops the loop sound.
 * While waveActive is set, Update skips the base update and only starts the loop sound once.
 * DestroyWave then shuts down one segment per spawnRate interval, stopping that segment's
 * particles, before the object is destroyed.
 */
using System;
using System.Linq;
using UnityEngine;

public class VortexWave : Wave
{
    private static GameObject prefab;
    private static Vector3 effectOffset = new Vector3(0f, 0.75f, 0f);

    [HideInInspector]
    public int hitCount = 15;
    /// <summary>
    /// With the default count of 15, the pulses last about 15 × 0.125 = 1.875 s.
    /// </summary>
    private float hitInterval = 0.125f;
    private int hitStopwatchID;
    private bool attackActive = false;
    private bool waveActive = false;
    private ParticleSystem[] windEmitters;
    private ParticleSystem[] dustEmitters;
    private AudioSource loopAudio;
    /// <summary>
    /// Used here only as a started flag through IsRunning, so the loop sound is requested once.
    /// </summary>
    private ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.5f);

    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/VortexWave.prefab"));
        }
    }

    public override void Start()
    {
        base.Start();

        hitStopwatchID = ChaosStopwatch.Begin(hitInterval, true, hitInterval, hitCount, 0);
        windEmitters = new ParticleSystem[wavePoolSize];
        dustEmitters = new ParticleSystem[wavePoolSize];

        for (int i = 0; i < wavePoolSize; i++)
        {
            // Every segment transform needs children with these names, because the found
            // components are used without a null check.
            windEmitters[i] = wavePoolTrans[i].Find("WindPartSys").GetComponent<ParticleSystem>();
            dustEmitters[i] = wavePoolTrans[i].Find("DustCircleEmitter").GetComponent<ParticleSystem>();
        }

        waveActive = true;
        layerMaskRadius = 0.05f;    //  to stop from triggering by other walls
    }   //  Start()

    public override void Update()
    {
        if (waveActive)
        {
            if (!audioStopwatch.IsRunning)
            {
                audioStopwatch.IsRunning = true;
                loopAudio = SoundManager.PlayAudioWithDistance("WindVortexLoop", transform.position);
            }
        }
        else
        {
            base.Update();
        }
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        switch (ChaosStopwatch.CheckInterval(hitStopwatchID, true))
        {
            case StopwatchState.Running:
                // attackActive keeps the colliders from being re-enabled on every physics step of
                // one Running phase.
                if (!attackActive)
                {
                    attackActive = true;
                    EnableAttackColliders(attackActive);
                }
                break;
            case StopwatchState.Ready:
                attackActive = false;
                EnableAttackColliders(attackActive);
                break;
            case StopwatchState.Done:
                EnableAttackColliders(false);
                waveActive = false;

                if (loopAudio != null)
                {
                    loopAudio.Stop();
                    loopAudio = null;
                }
                break;
        }   //  switch
    }   //  FixedUpdate()

    public override void ActivateWave()
    {
        base.ActivateWave();

        // When the base wave reports a layer mask hit, the start sound and the effect are skipped.
        if (layerMaskHit)
        {
            return;
        }

        //  vfx
        SoundManager.PlayAudioWithDistance("WindArrowStart", transform.position, null, 24f, -1f, 1.1f);
        // The effect appears 0.75 units above the current segment, tilted at random by up to 15
        // degrees either way.
        PoolManager.GetPoolItem<ParticleEffect>("WindTwirlSmallEffect").Emit(1, wavePoolTrans[waveCount].position + effectOffset,
                        ParticleEffectOverrides.FlipX, new Vector3(0f, 0f, UnityEngine.Random.Range(-15f, 15f)));
    }   //  ActivateWave()

    public override void DestroyWave()
    {
        ChaosStopwatch.Stop(hitStopwatchID);
        ChaosStopwatch.Stop(destroyStopwatchID);

        // The teardown stopwatch is created once, with a zero first delay, an interval of
        // spawnRate, and wavePoolSize ticks.
        if (!destroySequenceStarted)
        {
            destroySequenceStarted = true;
            destroySequenceStopwatchID = ChaosStopwatch.Begin(0f, true, spawnRate, wavePoolSize, 0);
        }

        switch (ChaosStopwatch.CheckInterval(destroySequenceStopwatchID, true))
        {
            case StopwatchState.Done:
                if (!setToDestroy && gameObject != null)
                {
                    setToDestroy = true;
                    Destroy(gameObject, destroyDelay);
                }
                break;
            case StopwatchState.Ready:
                // Each Ready tick moves to the next segment and wraps: with a pool of 4, index 3
                // goes to 0.
                waveCount++;
                waveCount %= wavePoolSize;
                if (wavePoolAttacks[waveCount] != null && wavePoolAttacks[waveCount].collider != null)
                {
                    wavePoolAttacks[waveCount].collider.gameObject.SetActive(false);
                }

                if (wavePoolTrans[waveCount] != null)
                {
                    // The emitter arrays share the segment index filled in Start, so each stops
                    // that segment's own particles.
                    windEmitters[waveCount].Stop();
                    windEmitters[waveCount].Clear();
                    dustEmitters[waveCount].Stop();

                    //  vfx on top
                    PoolManager.GetPoolItem<ParticleEffect>("WindTwirlSmallEffect").Emit(1, wavePoolTrans[waveCount].position + effectOffset,
                                ParticleEffectOverrides.StartColorAlpha0p25, new Vector3(0f, 0f, UnityEngine.Random.Range(-15f, 15f)));
                }
                break;
            case StopwatchState.Running:
                break;
        }   //  switch
    }   //  DestroyWave()

    /// <summary>
    /// Applies the status to every segment collider, skipping missing attacks or colliders.
    /// </summary>
    public void EnableAttackColliders(bool status = true)
    {
        for (int i = 0; i < wavePoolSize; i++)
        {
            if (wavePoolAttacks[i] != null && wavePoolAttacks[i].collider != null)
            {
                wavePoolAttacks[i].collider.enabled = status;
            }
        }
    }   //  EnableAttackColliders()
}
