/*
 * Extends Wave into a fire wall whose segments pulse their attack colliders on and off on a
 * repeating stopwatch. The first wave activation starts a looping sound at the middle segment and
 * each activation spawns fire bursts and optional burn marks. DestroyWave stops segments one by
 * one in sequence with smoke, then destroys the object once the sequence is done. lowParticleMode
 * cuts each segment emitter's rate when the wall starts.
 */
using UnityEngine;

public class FireWall : Wave {
	public static GameObject Prefab { get { return prefab ??= ChaosBundle.Get("Assets/Prefabs/AreaEffects/FireWall.prefab"); } }
	private static GameObject prefab;

	[HideInInspector]
	public int hitCount = 30;
	[HideInInspector]
	public float hitInterval = 0.2f;

	int hitStopwatch;
	bool colliderFlip;

	int middleWave;
	ParticleSystem[] fireWallEmitters;

	[HideInInspector]
	public bool lowParticleMode;

	ParticleSystem.EmissionModule emitMod;
	ParticleSystem.MinMaxCurve emitValue;

	Vector2 effectVec;
	float soundInterval = 1;
	int soundStopwatchID = -1;
	AudioSource audioSource;

	bool waveActive = false;

	public override void Start() {
		base.Start();
		// Repeating stopwatch: every hitInterval, up to hitCount times, used to toggle hit
		// colliders.
		hitStopwatch = ChaosStopwatch.Begin(hitInterval, true, hitInterval, hitCount);
		// Index of the sound source segment, e.g. pool size 5 gives 3 and size 4 gives 2.
		middleWave = Mathf.CeilToInt(wavePoolSize * 0.5f);
		fireWallEmitters = new ParticleSystem[wavePoolSize];
		for(int i = 0; i < wavePoolSize; i++) {
			fireWallEmitters[i] = wavePoolTrans[i].Find("FireEmitter").GetComponent<ParticleSystem>();
			if(lowParticleMode) {
				emitMod = fireWallEmitters[i].emission;
				emitValue = emitMod.rateOverTime;
				// Scales the constant rate to 60 percent, e.g. 50 per second becomes 30.
				emitValue.constant *= 0.6f;
				emitMod.rateOverTime = emitValue;
			}
		}
	}

	public override void Update() {
		base.Update();

		// Sound and hit pulsing wait until a wave has actually activated.
		if(!waveActive)
			return;
		
		if(ChaosStopwatch.Check(soundStopwatchID)) {
			if(audioSource == null || !audioSource.isPlaying) {
				// The loop restarts only when it has stopped and the middle segment still exists.
				if(wavePoolTrans[middleWave] != null) {
					soundStopwatchID = ChaosStopwatch.Begin(soundInterval);
					audioSource = SoundManager.PlayAudioWithDistance("FireWallLoop", wavePoolTrans[middleWave].position);
				}
			}
		}

		switch(ChaosStopwatch.CheckInterval(hitStopwatch, true)) {
			case StopwatchState.Running:
				// Enables all colliders once on entering the running state rather than every
				// frame.
				if(!colliderFlip) {
					colliderFlip = true;
					EnableAttackColliders(colliderFlip);
				}
				break;
			case StopwatchState.Ready:
				colliderFlip = false;
				// Turning colliders off at each interval tick lets targets be hit again on the
				// next running phase.
				EnableAttackColliders(colliderFlip);
				break;
			case StopwatchState.Done:
				break;
		}
	}

	public override void ActivateWave() {
		base.ActivateWave();
		// When the layer mask was hit, the base activation still runs but this wall neither goes
		// active nor spawns effects.
		if(layerMaskHit)
			return;
		
		waveActive = true;

		effectVec = wavePoolTrans[waveCount].position;
		PoolManager.GetPoolItem<FireBurst>().EmitDouble(3, effectVec, null, Globals.GetRotationVector(Vector2.up));

		// Burn marks are skipped where the spot overlaps a pit, and last 1.5 s longer than
		// destroyDelay.
		if(Globals.IsCircleClear(effectVec, 0.5f, ChaosCollisions.layerPit)) {
			PoolManager.GetPoolItem<ParticleEffect>("BurnMarkMedEmitter").Emit(1, effectVec, new() { startLifetime = destroyDelay + 1.5f });
		}
	}

	public override void DestroyWave() {
		ChaosStopwatch.Stop(destroyStopwatchID);

		if(setToDestroy) {
			if(audioSource != null) {
				audioSource.Stop();
			}
		}

		if(destroyInSequence) {
			if(!destroySequenceStarted) {
				// Ticks every spawnRate for wavePoolSize steps, so each segment is stopped once.
				destroySequenceStopwatchID = ChaosStopwatch.Begin(0, true, spawnRate, wavePoolSize);
				destroySequenceStarted = true;
			}
		}

		switch(ChaosStopwatch.CheckInterval(destroySequenceStopwatchID, true)) {
			case StopwatchState.Running:
				break;
			case StopwatchState.Ready:
				waveCount++;
				// Wraps the index, e.g. size 5 and count 4 moves to 0.
				waveCount %= wavePoolSize;
				if(wavePoolAttacks[waveCount] != null && wavePoolAttacks[waveCount].collider != null) {
					wavePoolAttacks[waveCount].collider.gameObject.SetActive(false);
				}
				if(wavePoolTrans[waveCount] != null) {
					fireWallEmitters[waveCount].Stop();
					if(waveActive) { //Prevent first loop smoke particles
						PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(4, wavePoolTrans[waveCount].position + Vector3.up * 1.5f, SmokeEmitter.SmokeSmallOverride);
					}
				}
				if(wavePoolColDetectors[waveCount] != null) {
					wavePoolColDetectors[waveCount].SetActive(false);
				}
				break;
			case StopwatchState.Done:
				// setToDestroy keeps Destroy from being scheduled twice across repeated calls.
				if(!setToDestroy && gameObject != null) {
					setToDestroy = true;
					Destroy(gameObject, 1);
				}
				break;
		}
	}

	/// <summary>
	/// Null checks cover segments whose attack or collider was already removed.
	/// </summary>
	public void EnableAttackColliders(bool status = true) {
		for(int i = 0; i < wavePoolSize; i++) {
			if(wavePoolAttacks[i] != null && wavePoolAttacks[i].collider != null) {
				wavePoolAttacks[i].collider.enabled = status;
			}
		}
	}
}
