/*
 * Builds a fire explosion from several pooled effects. It emits this effect and subEffect with the
 * same arguments, then adds a dust ring, two debris bursts, two delayed smoke puffs and an
 * explosion. Last, it places four large burn marks around the point, all rotated by one shared
 * random direction.
 */
using UnityEngine;

public class FireExplosionEffect : ParticleEffect
{
  /// <summary>
  /// Must be assigned, because EmitSingle calls it without a null check.
  /// </summary>
  public ParticleEffect subEffect;

  public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0.0f, float? sortYOffset = null)
  {
    this.Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
    this.subEffect.Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
    DustEmitter poolItem1 = PoolManager.GetPoolItem<DustEmitter>();
    poolItem1.EmitCircle(100, 2f, -1f, -1f, position, new Vector3?());
    PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(new int?(10), position, RockDebrisEmitter.FloorExplosionOverrideR3, new Vector3?(), 0.0f, new float?());
    PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(new int?(20), position, RockDebrisEmitter.CircleExplosionOverride, new Vector3?(), 0.0f, new float?());
    // The smoke is raised 1 and 2 units above the point, and the second puff starts later (0.25 s
    // against 0.15 s). When position is null, the smoke receives null as well.
    Vector3? smokePosition = position.HasValue ? new Vector3?(position.Value + Vector3.up) : new Vector3?();
    PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(new int?(50), smokePosition, SmokeEmitter.SmokeOverride, new Vector3?(), 0.15f, new float?());
    Vector3? secondarySmokePosition = position.HasValue ? new Vector3?(position.Value + Vector3.up * 2f) : new Vector3?();
    PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(new int?(30), secondarySmokePosition, SmokeEmitter.SmokeSecondaryOverride, new Vector3?(), 0.25f, new float?());
    // The cast to Vector2 drops z. A null position puts the explosion and burn marks at the world
    // origin.
    Vector2 center = position.HasValue ? (Vector2) position.Value : Vector2.zero;
    FireExplosion.SpawnExplosion((Vector3) center, 2f, 0.5f, 5, 5);
    Vector2 normalized = Random.insideUnitCircle.normalized;
    for (int number = 0; number < 4; ++number)
      PoolManager.GetPoolItem<ParticleEffect>("BurnMarkLargeEmitter").Emit(new int?(1), new Vector3?((Vector3) (center + Globals.GetRotatedCircleVector(12, number * 3, normalized) * 0.75f)), ParticleEffectOverrides.StartLifeTimeTwo);
  }
}
