/*
 * Extends the base wave so each pooled wave element is a chaos pillar, copying the wave's timing
 * settings into every pillar at Start with a fixed final attack level of 2.
 */
using UnityEngine;

public class ChaosWave : Wave
{
    private static GameObject prefab;

    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosWave.prefab");
            }
            return prefab;
        }
    }

    //Settings for the ChaosPillar prefabs.
    protected ChaosPillar[] chaosPillars;
    public float readyTime = 0.5f;
    public float attackDuration = 0.75f;
    public float hitInterval = 0.125f;
    public int maxHitCount = 6;

    private ChaosPillar currentCP;

    public override void Awake()
    {
        base.Awake();
        // A layer mask of 0 contains no layers.
        stopLayerMask = 0;
    }

    public override void Start()
    {
        base.Start();
        // Relies on wavePoolTrans holding wavePoolSize entries after base.Start, each carrying a
        // ChaosPillar.
        chaosPillars = new ChaosPillar[wavePoolSize];

        for (int i = 0; i < wavePoolSize; i++)
        {
            currentCP = wavePoolTrans[i].GetComponent<ChaosPillar>();
            currentCP.readyTime = readyTime;
            currentCP.attackDuration = attackDuration;
            currentCP.hitInterval = hitInterval;
            currentCP.maxHitCount = maxHitCount;
            currentCP.finalAttackLevel = 2;
            chaosPillars[i] = currentCP;
        }
    }
}
