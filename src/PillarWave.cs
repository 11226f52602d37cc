/*
 * Wave variant that raises an earth pillar for each wave segment. Start caches one EarthPillar per
 * pooled wave transform and turns off its own audio and auto-destroy. ActivateWave resets the
 * pillar at waveCount unless the base wave hit its layer mask, and ResetWave restores spawning
 * through the stop layer mask.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PillarWave : Wave
{
	static GameObject prefab;
	public static GameObject Prefab { get { return prefab != null ? prefab : prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/PillarWave.prefab"); } }
	EarthPillar[] earthPillars;
	EarthPillar currentEP;
	bool pillarSpawned = false;
	[HideInInspector] public float pillarSpawnDelay = 0.5f;
	[HideInInspector] public float pillarDestroyDelay = 0.5f;
	public override void Start()
	{
		base.Start();
		earthPillars = new EarthPillar[wavePoolSize];
		for(int i = 0; i < wavePoolSize; i++)
		{
			currentEP = wavePoolTrans[i].GetComponent<EarthPillar>();
			currentEP.spawnDelay = pillarSpawnDelay;
			currentEP.destroyDelay = pillarDestroyDelay;
			currentEP.playAudio = false;
			currentEP.autoDestroy = false;
			earthPillars[i] = currentEP;
		}
	}
	public override void ActivateWave()
	{
		base.ActivateWave();
		if(layerMaskHit) return;
		// The pillar for the current segment gets the current delays again, because
		// pillarSpawnDelay and pillarDestroyDelay can change after Start.
		currentEP = earthPillars[waveCount];
		currentEP.spawnDelay = pillarSpawnDelay;
		currentEP.destroyDelay = pillarDestroyDelay;
		currentEP.Reset();
		// After the first pillar spawns, the wave no longer spawns through the stop layer mask
		// until ResetWave.
		spawnWaveThroughStopLayermask = false;
	}
	public override void ResetWave ()
	{
		base.ResetWave();
		spawnWaveThroughStopLayermask = true;
	}
}
