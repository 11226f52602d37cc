/*
 * Configures the EarthFloorSpike on each pooled wave object for wave use. Spawn shake, auto
 * destruction, the floor collider, duration and particle bursts are turned off and short lifetime
 * overrides are set. Each wave then activates its slot's spike.
 */
using UnityEngine;

public class SpikeWave : Wave
{
	private static GameObject prefab;
    private EarthFloorSpike[] earthFloorSpikes;

    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/SpikeWave.prefab"));

    public override void Start()
    {
        // Runs first because the loop reads wavePoolSize and wavePoolTrans.
        base.Start();
        earthFloorSpikes = new EarthFloorSpike[wavePoolSize];
        for (int i = 0; i < wavePoolSize; i++)
        {
            EarthFloorSpike component = wavePoolTrans[i].GetComponent<EarthFloorSpike>();
            component.shakeOnSpawn = false;
            component.autoDestroy = false;
            component.useFloorCollider = false;
            component.useDuration = false;
            component.breakDelay = -1f;
            component.spawnParticleCount = 0;
            component.breakPrimaryParticleCount = 0;
            component.breakSeconaryParticleCount = 0;
            component.lifeTimeOverride = 0.7f;
            component.floorCrackLifeTimeOverride = 0.8f;
            earthFloorSpikes[i] = component;
        }
    }

    public override void ActivateWave()
    {
        base.ActivateWave();
        // Spikes rise on every wave unless hitStopLayerMask is set; in that case they rise only
        // when wavesElapsed is 1.
        if (!hitStopLayerMask || wavesElapsed == 1)
        {
            earthFloorSpikes[waveCount].Activate(true, false);
        }
    }
}
