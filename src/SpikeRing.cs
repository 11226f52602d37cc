/*
 * Produces an expanding ground-slam ring. Each wave places spike effects on a circle whose radius
 * grows by ringRadiusIncrement per elapsed wave, and sets the wave's circular trigger to half a
 * unit beyond that circle. Start plays the slam sound and floor crack. When isEmpowered, Start
 * first draws maxWaveCount - 1 rings at once and cuts the wave setup to a single wave before
 * base.Start is called.
 */
using System;
using Chaos;
using UnityEngine;

public class SpikeRing : Wave
{
	private static GameObject ringPrefab;
	public float initRingRadius = 1.5f;
	public float ringRadiusIncrement = 0.625f;
	public bool offsetSpawn;
	public int initSpawnCount = 7;
	public bool useFloorCrack = true;
	public bool addWavesElapsed = true;
	private float currentRadius;
	private CircleCollider2D waveCollider;
	public bool isEmpowered;
	private ParticleSystemOverride pSysOverride = new ParticleSystemOverride
	{
		startLifetime = 0.4f
	};

	public static GameObject Prefab => ringPrefab ?? (ringPrefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/SpikeRing.prefab"));

	public override void Start()
	{
		stopLayerMask = 0;
		if (isEmpowered)
		{
			// Ring n has radius initRingRadius + ringRadiusIncrement * n, so with the defaults
			// rings 0, 1 and 2 sit at 1.5, 2.125 and 2.75.
			for (wavesElapsed = 0; wavesElapsed < maxWaveCount - 1; wavesElapsed++)
			{
				currentRadius = initRingRadius + ringRadiusIncrement * wavesElapsed;
				CreateSpikeRing();
			}
			maxWaveCount = 1;
			wavePoolSize = 1;
		}
		base.Start();
		SoundManager.PlayWithDistAndSPR("GroundSlam", base.transform.position);
		if (useFloorCrack)
		{
			PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, base.transform.position);
		}
	}

	public override GameObject CreateWaveCollisionDetector(Transform parentTrans)
	{
		GameObject gameObject = new GameObject("WaveCollisionDetector");
		gameObject.transform.SetParent(parentTrans);
		gameObject.transform.localPosition = Vector3.zero;
		gameObject.AddComponent<WaveCollisionDetector>().waveCollisionEventHandler += OnWaveCollision;
		waveCollider = gameObject.AddComponent<CircleCollider2D>();
		waveCollider.isTrigger = true;
		waveCollider.enabled = false;
		return gameObject;
	}

	public override void ActivateWave()
	{
		if (wavePoolAttacks[waveCount].collider != null)
		{
			wavePoolAttacks[waveCount].collider.enabled = false;
		}
		currentRadius = initRingRadius + ringRadiusIncrement * wavesElapsed;
		CreateSpikeRing();
		base.ActivateWave();
		// The trigger reaches half a unit past the spikes, so ring 0 at radius 1.5 gets a 2.0
		// trigger radius.
		currentRadius += 0.5f;
		if (wavePoolAttacks[waveCount].collider != null)
		{
			((CircleCollider2D)wavePoolAttacks[waveCount].collider).radius = currentRadius;
		}
		waveCollider.radius = currentRadius;
		waveCollider.enabled = true;
		CameraController.ShakeCamera(0.5f);
		// This slot's object is destroyed 0.2 s after activation.
		UnityEngine.Object.Destroy(wavePoolTrans[waveCount].gameObject, 0.2f);
	}

	private void CreateSpikeRing()
	{
		// Stepping i by 2 uses every other slot, so num / 2 spikes are placed. With 7 spawns and 2
		// waves elapsed, num is 18 and 9 spikes go at slots 0, 2, ..., 16; offsetSpawn shifts them
		// to the odd slots in between. Without addWavesElapsed the count stays fixed and
		// offsetSpawn flips on each call, so consecutive rings alternate.
		int num = initSpawnCount * 2;
		if (addWavesElapsed)
		{
			num += wavesElapsed * 2;
		}
		else
		{
			offsetSpawn = !offsetSpawn;
		}
		Vector3 position;
		for (int i = offsetSpawn ? 1 : 0; i < num; i += 2)
		{
			position = (Vector3)Globals.GetCirclePositionVector(num, i) * currentRadius + base.transform.position;
			// Effects only appear where IsCircleClear passes at that point.
			if (Globals.IsCircleClear(position, 0.25f, ChaosCollisions.layerAll))
			{
				PoolManager.GetPoolItem<ParticleEffect>("EarthWaveEffect").Emit(1, position, useFloorCrack ? null : pSysOverride);
				if (useFloorCrack)
				{
					PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, position);
				}
			}
		}
	}
}
