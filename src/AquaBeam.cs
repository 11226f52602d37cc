/*
 * Adds water visuals and sound to a beam. Awake builds ten streak effects under the beam. Start
 * launches them from the beam tip, with a splash burst and a looping drop emitter.
 * PlayOnReadyEffect relaunches one streak at a time and jitters the thickness, and LateUpdate
 * stretches the drop particle box to the current range. StopBeam detaches that particle system so
 * it can finish a last burst after the beam is gone.
 */
using System;
using UnityEngine;

public class AquaBeam : Beam {
  private static GameObject prefab;
  private ParticleEffect pEffect;
  private ParticleSystem pSys;
  private ParticleSystem.ShapeModule pSysShapeMod;
  private ParticleSystem.EmissionModule pSysEmMod;
  /// <summary>
  /// Static, so one looping sound is shared by all AquaBeam instances and restarted by whichever
  /// one updates while it is silent.
  /// </summary>
  private static AudioSource beamAudioSource;
  private WaterStreakEffect[] waterStreakEffects;
  private int waterStreakIndex;
  private int waterStreakCount = 10;
  private WaterDropEmitter waterDropEffect;
  private float ogBeamThickness = 1.0f;
  private ParticleSystemOverride waterDropOverride = new ParticleSystemOverride() {
      startSpeed = 18.0f,
      radius = 0.5f
  };

  
  public static GameObject Prefab => 
      prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/AquaBeam.prefab"));

  public override void Awake() {
    base.Awake();
    Transform t = transform.Find("WaterDropEmitter");
    pEffect = t.GetComponent<ParticleEffect>();
    pSys = t.GetComponent<ParticleSystem>();
    pSysShapeMod = pSys.shape;
    pSysEmMod = pSys.emission;

    waterStreakEffects = new WaterStreakEffect[waterStreakCount];
    for (int i = 0; i < waterStreakCount; i++) {
      waterStreakEffects[i] = Globals.ChaosInst<WaterStreakEffect>(WaterStreakEffect.Prefab, transform);
      waterStreakEffects[i].transform.localPosition = Vector3.zero;
      waterStreakEffects[i].transform.localEulerAngles = Vector3.zero;
      waterStreakEffects[i].moveSpeed = travelSpeed * 0.75f;
    }
  }

  public override void Start() {
    base.Start();
    anim.Play("Active", -1, 0.0f);
    SoundManager.PlayAudioWithDistance("AquaBeamStart", null, transform);
    // Taken after base.Start and used as the centre for the thickness jitter in PlayOnReadyEffect.
    ogBeamThickness = beamThickness;
    
    pEffect.Play(loop: true);
    for (int i = 0; i < waterStreakCount; i++) {
      waterStreakEffects[i].Initialize(beamTipTrans);
      waterStreakEffects[i].transform.localScale = widthScaleVec;
    }

    waterDropEffect = PoolManager.GetPoolItem<WaterDropEmitter>();
    waterDropEffect.Emit(particleCount: 14, position: transform.position,
        overrides: WaterDropEmitter.LargeWaterExplosionOverride);
    waterDropEffect.Play(emissionRate: 40.0f, position: transform.position,
        overrides: waterDropOverride, loop: true);
  }

  public override void Update() {
    if ((beamAudioSource == null || !beamAudioSource.isPlaying)) {
      beamAudioSource = SoundManager.PlayAudioWithDistance("AquaBeamLoop", null, transform);
    }
  }

  public override void PlayOnReadyEffect() {
    waterStreakEffects[waterStreakIndex].Initialize(beamTipTrans);
    waterStreakIndex++;
    // Cycles through the streaks in turn: with ten of them, index 9 wraps back to 0 and reuses the
    // oldest streak.
    if (waterStreakIndex >= waterStreakCount) waterStreakIndex = 0;
    
    // Offset of up to 0.125 either way, so a base of 1.0 gives a thickness between 0.875 and
    // 1.125.
    beamThickness = ogBeamThickness + UnityEngine.Random.Range(0.0f, 0.125f) * (UnityEngine.Random.value > 0.5f ? -1 : 1);
  }

  private void LateUpdate() {
    // Emission scales with reach, so a range of 8 gives 96 particles per second. The box is range
    // tall and centred halfway out, so it spans from the origin to the tip.
    pSysEmMod.rateOverTime = 12.0f * currentRange;
    pSysShapeMod.box = new Vector3(beamThickness, currentRange);
    pSys.transform.localPosition = new Vector2(0, currentRange * 0.5f);
  }

  public override void StopBeam() {
    base.StopBeam();
    if (beamAudioSource != null && beamAudioSource.isPlaying) {
      beamAudioSource.Stop();
    }
    
    for (int i = 0; i < waterStreakCount; i++) {
      waterStreakEffects[i].Disable();
    }
    
    if (waterDropEffect != null) waterDropEffect.Stop();
    pSys.Stop();
    // Unparented so it outlives the beam. It emits 5 particles per unit of range (40 at range 8)
    // and is removed a second later.
    pSys.transform.SetParent(null);
    pSys.Emit((int) (5.0f * currentRange));
    Destroy(pSys.gameObject, 1.0f);
  }

  private void OnDestroy() {
    if (waterDropEffect != null) waterDropEffect.Stop();
    if (pEffect != null) pEffect.Stop();

    if (pSys != null) pSys.Stop();
  }
}
