/*
 * Extends Wave with casting circles that foreshadow each strike. After the base Start, FixedUpdate
 * spawns one circle per castInterval along the wave's path until the interval stopwatch reports
 * Done. Circles are kept in ccList in spawn order, so index wavesElapsed pairs with the wave being
 * activated; ActivateWave resets that circle, and DestroyWave resets and forgets them all.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanceWave : Wave
{
	public int paletteIndex;

	private static GameObject prefab;

	private int castStopwatchID;

	private float castInterval;

	private Vector2 castVector;

	private bool castCompleted;

	private int castCounter;

	private List<CastingCircle> ccList = new List<CastingCircle>();

	public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LanceWave.prefab"));

	public override void Awake()
	{
		base.Awake();
		// Only walls stop this wave.
		stopLayerMask = ChaosCollisions.layerAllWall;
	}

	public override void Start()
	{
		base.Start();
		if (paletteIndex != 0)
		{
			// The palette goes to every pooled strike up front, since the strikes are reused.
			for (int i = 0; i < wavePoolSize; i++)
			{
				wavePoolTrans[i].GetComponent<LanceStrike>().SetPaletteIndex(paletteIndex);
			}
		}
		// Spreads maxWaveCount casts evenly over initSpawnRate; the same value is passed to each
		// circle as its draw time.
		castInterval = initSpawnRate / maxWaveCount;
		castStopwatchID = ChaosStopwatch.Begin(0f, true, castInterval, maxWaveCount);
		castVector = moveVector * spacing;
		castCounter = 0;
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();
		if (castCompleted)
		{
			return;
		}
		switch (ChaosStopwatch.CheckInterval(castStopwatchID, true))
		{
		case StopwatchState.NotRunning:
		case StopwatchState.Running:
			break;
		case StopwatchState.Ready:
			// Circle n sits n spacing-steps from origin along moveVector.
			ccList.Add(CastingCirclePool.Spawn("Draw", origin + castVector * castCounter, true, base.gameObject, overrideColor: false, overridePosition: false, 0f, 1.5f, 0f, CastingCircle.enemyColor, castInterval));
			castCounter++;
			break;
		case StopwatchState.Done:
			castCompleted = true;
			break;
		}
	}

	public override void ActivateWave()
	{
		// The bounds check covers a wave that activates before its circle was cast, and the null
		// check covers a circle Unity has already destroyed.
		if (ccList.Count > wavesElapsed && ccList[wavesElapsed] != null)
		{
			ccList[wavesElapsed].Reset();
		}
		base.ActivateWave();
		// Randomly mirrors the newly activated strike horizontally.
		if (Globals.RandBool)
		{
			wavePoolTrans[waveCount].localScale = new Vector3(-1f, 1f, 1f);
		}
	}

	public override void DestroyWave()
	{
		base.DestroyWave();
		for (int i = 0; i < ccList.Count; i++)
		{
			if (ccList[i] != null)
			{
				ccList[i].Reset();
			}
		}
		// Clearing after the resets keeps wavesElapsed indexing from reaching old circles.
		ccList.Clear();
	}
}
