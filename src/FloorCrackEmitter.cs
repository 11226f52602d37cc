/*
 * Emits a floor crack together with a child sub-emitter. Before each emit, the sub-emitter is
 * rolled back to the snapshot taken in Awake. The same overrides are then applied to it, so the
 * overrides from one emit never build up across later emits.
 */
using Chaos.ParticleSystemExtensions;
using UnityEngine;

public class FloorCrackEmitter : ParticleEffect
{
  private ParticleSystem subEmitter;
  /// <summary>
  /// Recorded once in Awake, and used as the baseline for every emit.
  /// </summary>
  private ParticleSystemSnapshot subEmitterInitialSettings;

  public override void Awake()
  {
    base.Awake();
    this.subEmitter = this.transform.Find("FloorCrackSubEmitter").GetComponent<ParticleSystem>();
    this.subEmitterInitialSettings = this.subEmitter.GetSnapshot();
  }

  public override void Emit(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0.0f, float? sortYOffset = null, Transform followTransform = null, float randomRadius = 0f)
  {
    this.subEmitter.LoadSnapshot(this.subEmitterInitialSettings);
    if (overrides != null)
      this.subEmitter.ApplyOverrides(overrides);
    base.Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset, followTransform, randomRadius);
  }
}
