/*
 * Turns Wave into a line of lightning strikes that stops at walls. Start sets up one
 * LightningStrike per pooled wave element. Each ActivateWave places the current element, pulls it
 * back to the wall hit point when the wave is blocked, and mirrors it at random.
 */
using UnityEngine;

public class ThunderWave : Wave
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ThunderWave.prefab"));
        }
    }

    public float burstScale = 1.5f;
    private Vector2 prevPosition;
    private LightningStrike[] waveStrikes;

    public override void Awake()
    {
        base.Awake();

        stopLayerMask = ChaosCollisions.layerAllWall;
    }

    public override void Start()
    {
        base.Start();

        waveStrikes = new LightningStrike[wavePoolSize];
        for (int i = 0; i < wavePoolSize; i++)
        {
            waveStrikes[i] = wavePoolTrans[i].GetComponent<LightningStrike>();
            waveStrikes[i].spawnLightningBurst = true;
            waveStrikes[i].lightningBurstScale = burstScale;
            // With playSoundOnce set, only indices 1, 5, 9 and so on play audio, so a pool of 8
            // sounds twice; otherwise every strike plays audio.
            waveStrikes[i].playAudio = playSoundOnce ? i % 4 == 1 : true;
        }
    }

    public override void ActivateWave()
    {
        // This is captured before base.ActivateWave runs, so the wall linecast starts from the
        // position held before this activation.
        prevPosition = lastWavePosition;

        base.ActivateWave();

        if (layerMaskHit)
        {
            wavePoolTrans[waveCount].position = Globals.GetLinecastVector(prevPosition, activationPosition, stopLayerMask);
            wavePoolTrans[waveCount].gameObject.SetActive(true);
        }

        if (Globals.RandBool)
        {
            wavePoolTrans[waveCount].localScale = Globals.Vector3NegativeX;
        }
    }
}
