/*
 * Drives an earth wave that stretches one box attack along the wave's path as each segment
 * activates. On a fixed interval it toggles that collider so targets inside it can be hit again.
 * Start sets up vine effects, the churn sound and the interval stopwatch. ActivateWave grows and
 * rotates the collider. OnDestroy stops the sound and any vine effects still held.
 */
using UnityEngine;

public class ChurningEarth : Wave
{
    private static GameObject prefab;

    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChurningEarth.prefab");
            }
            return prefab;
        }
    }

    private int flipStopwatchID;
    [HideInInspector]
    public int hitCount = 24;
    [HideInInspector]
    public float hitInterval = 0.25f;
    [HideInInspector]
    public bool playChurnAudio = true;

    [HideInInspector]
    public Attack attack;
    private BoxCollider2D attackCollider;
    private Vector2 attackColModVector;

    private float crackFadeTime;

    [HideInInspector]
    public bool skipCameraShake;

    private AudioSource churningAudio;
    private ParticleEffect[] vineEffects;

    public override void Awake()
    {
        base.Awake();
        attack = transform.Find("AttackBox").GetComponent<Attack>();
        // Expects a child named AttackBox carrying both the Attack and a BoxCollider2D.
        attackCollider = attack.transform.GetComponent<BoxCollider2D>();
    }

    public override void Start()
    {
        base.Start();
        // Indexed by waveCount in ActivateWave, so it is sized by the maximum wave count, not by
        // the pool size.
        vineEffects = new ParticleEffect[maxWaveCount];
        flipStopwatchID = ChaosStopwatch.Begin(0f, true, hitInterval, hitCount);

        if (playChurnAudio)
        {
            churningAudio = SoundManager.PlayAudioWithDistance("ChurningEarth", null, transform);
        }

        attack.SetAttackInfo(waveSkillCategory, waveSkillID, 1);
        // With defaults, 24 × 0.25 − 0.25 gives 5.75 seconds.
        crackFadeTime = hitCount * hitInterval - 0.25f;

        for (int i = 0; i < wavePoolSize; i++)
        {
            wavePoolTrans[i].localEulerAngles = new Vector3(-130f, 0f, 0f);
        }
    }

    public override void Update()
    {
        base.Update();

        switch (ChaosStopwatch.CheckInterval(flipStopwatchID, true))
        {
            case StopwatchState.Running:
                break;
            case StopwatchState.Ready:
                // Each Ready step turns the collider off and on. Unity then reports contacts as
                // new, so a target that stays in the box is hit once per interval.
                FlipAttackCollider();
                break;
            case StopwatchState.Done:
                break;
            default:
                break;
        }
    }

    public override void ActivateWave()
    {
        base.ActivateWave();

        // Effects and resizing run only when the base activation was not stopped by a layer hit, a
        // queued destroy or a spawning stop.
        if (!layerMaskHit && !destroyQueued && !stopSpawning)
        {
            vineEffects[waveCount] = PoolManager.GetPoolItem<ParticleEffect>("VineArc");
            vineEffects[waveCount].Emit(3, activationPosition, ParticleEffectOverrides.StartLifeTime0p5);
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, activationPosition, RockDebrisEmitter.FloorExplosionOverrideShort);
            // The box grows with the number of segments so far. With spacing 1 and 4 segments, the
            // size is 1.5 by 4.5 and the y offset is 2.5, so it spans 0.25 to 4.75 along its local
            // axis.
            attackCollider.size = new Vector2(1.5f, spacing * wavesElapsed + 0.5f);
            attackCollider.offset = new Vector2(0f, (spacing * wavesElapsed * 0.5f) + 0.5f);
            // Turns the box to face moveVector so its length follows the wave's path.
            attackCollider.transform.localEulerAngles = Globals.GetRotationVector(moveVector);
            vineEffects[waveCount].Play(8f, activationPosition);

            if (!skipCameraShake)
            {
                CameraController.ShakeCamera(0.25f);
            }
        }
    }

    public void FlipAttackCollider()
    {
        attackCollider.enabled = false;
        attackCollider.enabled = true;
    }

    private void OnDestroy()
    {
        if (churningAudio != null && churningAudio.isPlaying)
        {
            churningAudio.Stop();
        }
        if (vineEffects == null)
        {
            return;
        }
        // Entries can be null for wave indices that never activated, so each entry is checked.
        for (int i = 0; i < vineEffects.Length; i++)
        {
            if (vineEffects[i] != null)
            {
                vineEffects[i].Stop();
            }
        }
    }
}
