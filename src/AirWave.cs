/*
 * Drives a wave of air pulses that travels until it meets a wall or obstacle, then comes back the
 * other way. Start fixes where the wave will stop. Each ActivateWave orients and speeds up the
 * pulse at index waveCount and schedules its shockwave and optional chime effects. StopWave hands
 * off to a new AirWave spawned at the stop point and moving in reverse. The new wave carries the
 * same duration stopwatch ID, so the back-and-forth goes on while that shared stopwatch's Check is
 * false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AirWave : Wave {
  public bool useChimes = true;

  private static GameObject prefab;
  /// <summary>
  /// Built on first access and shared by every AirWave: white at 0.1 alpha with a 0.175 second
  /// lifetime.
  /// </summary>
  private static ParticleSystemOverride _secondEmitOverride;
  private WaitForSeconds waitForDelay = new WaitForSeconds(0.02f);

  public int durationStopwatchID;

  private Vector2 startPosition;
  private Vector2 endPosition;
  private AirWave respawnWave;
  private bool respawnQueued;
  
  public static GameObject Prefab => 
      prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/AirWave.prefab"));

  public static ParticleSystemOverride SecondEmitOverride {
    get {
      if (_secondEmitOverride == null) {
        _secondEmitOverride = new ParticleSystemOverride() {
            startColor = new Color(1.0f, 1.0f, 1.0f, 0.1f),
            startLifetime = 0.175f
        };
      }

      return _secondEmitOverride;
    }
  }

  public override void Awake() {
    base.Awake();
    stopLayerMask = ChaosCollisions.layerUpperWallAndObst;
  }

  public override void Start() {
    base.Start();
    startPosition = transform.position;
    // Casts from the start toward the farthest reach, which is spacing times maxWaveCount along
    // moveVector, and stops at the first upper wall or obstacle. It then backs off half a unit so
    // the returning wave starts clear of it.
    endPosition = Globals.GetLinecastVector(
        startPosition, 
        startPosition + moveVector * spacing * maxWaveCount,
        stopLayerMask
    ) - moveVector * 0.5f;
  }
  
  public override void ActivateWave() {
    base.ActivateWave();
    wavePoolAnims[waveCount].speed = 1.25f;
    wavePoolTrans[waveCount].rotation = Globals.GetRotationQuaternion(moveVector);
    // waveCount is passed by value, so the delayed effect targets this pulse even if the count
    // changes during the wait.
    StartCoroutine(EmitShockwave(waveCount, moveVector));
    if (useChimes) SoundManager.PlayAudioWithDistance("Chime", activationPosition, null, 
        24.0f, 0.125f, UnityEngine.Random.Range(0.75f, 1.50f));
  }

  private IEnumerator EmitShockwave(int waveNo, Vector3 moveVec) {
    yield return waitForDelay;
    if (!gameObject.activeSelf 
        || wavePoolTrans[waveNo] == null
        || !wavePoolTrans[waveNo].gameObject.activeSelf) yield break;

    var emit = PoolManager.GetPoolItem<ParticleEffect>("AirWaveShockwave");
    emit.Emit(
        particleCount: 1,
        position: wavePoolTrans[waveNo].position - moveVec * 0.75f,
        overrides: ParticleEffectOverrides.StartColorAlpha0p25,
        localEulerAngles: Globals.GetRotationVector(moveVec)
    );

    if (useChimes) {
      var notes = PoolManager.GetPoolItem<ParticleEffect>("MusicNoteBurstEmitter");
      notes.Emit(particleCount: 1, position: wavePoolTrans[waveNo].position - moveVec * 0.75f);
    }
  }

  public override void StopWave(bool stop = true) {
    // A second call returns early, so each wave spawns at most one replacement and calls
    // base.StopWave once.
    if (respawnQueued) return;
    respawnQueued = true;
    
    if (!ChaosStopwatch.Check(durationStopwatchID)) Respawn();
    base.StopWave(stop);
  }

  private void Respawn() {
    respawnWave = Globals.ChaosInst<AirWave>(Prefab, transform.parent, endPosition);
    respawnWave.SetSkillData(waveSkillCategory, waveSkillID, isUltimate: false, apply: false);

    respawnWave.moveVector = -moveVector;
    respawnWave.spawnRate = spawnRate;
    respawnWave.maxWaveCount = maxWaveCount;
    respawnWave.wavePoolSize = wavePoolSize;
    respawnWave.durationStopwatchID = durationStopwatchID;
  }
}
