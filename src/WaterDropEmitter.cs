/*
 * Emits water drops from pooled emitters and offers lazily built override presets for medium,
 * light medium and large explosions. EmitCircle takes one pooled emitter per point of a circle and
 * emits particleCount drops at each point.
 */
using UnityEngine;

/// <summary>
/// Emits water drop particles.
/// </summary>
public class WaterDropEmitter : ParticleEffect
{
	/// <summary>
	/// Each preset is one shared object, so changing a returned preset changes it for every later
	/// caller of that property.
	/// </summary>
	private static ParticleSystemOverride _medWaterExplosionOverride;
	private static ParticleSystemOverride _medWaterExplosionLightOverride;
	private static ParticleSystemOverride _largeWaterExplosionOverride;

	public static ParticleSystemOverride MedWaterExplosionOverride
	{
		get
		{
			if (_medWaterExplosionOverride == null)
			{
				_medWaterExplosionOverride = new ParticleSystemOverride()
				{
					startSpeed = 40,
				};
			}
			return _medWaterExplosionOverride;
		}
	}
	public static ParticleSystemOverride MedWaterExplosionLightOverride
	{
		get
		{
			if (_medWaterExplosionLightOverride == null)
			{
				_medWaterExplosionLightOverride = new ParticleSystemOverride()
				{
					startSpeed = 40,
					startColor = (Color32)new Color(1, 1, 1, 0.75f),
				};
			}
			return _medWaterExplosionLightOverride;
		}
	}
	public static ParticleSystemOverride LargeWaterExplosionOverride
	{
		get
		{
			if (_largeWaterExplosionOverride == null)
			{
				_largeWaterExplosionOverride = new ParticleSystemOverride()
				{
					startSpeed = 80,
					startLifetime = 0.5f,
				};
			}

			return _largeWaterExplosionOverride;
		}
	}

	/// <summary>
	/// With the defaults, 18 points of 2 drops each give 36 drops. Each point sits at position plus
	/// the vector from Globals.GetCirclePositionVector for index i, scaled by radius 2.
	/// </summary>
	public static void EmitCircle(Vector3 position, int particleCount = 2, int circlePointCount = 18, float radius = 2,
		ParticleSystemOverride overrides = null, float delayTime = 0)
	{
		for (int i = 0; i < circlePointCount; i++)
		{
			// A zero delay omits the delay arguments, so Emit uses its own defaults.
			if (delayTime == 0)
			{
				PoolManager.GetPoolItem<WaterDropEmitter>().Emit(particleCount, position + ((Vector3)Globals.GetCirclePositionVector(circlePointCount, i) * radius), overrides);
			}
			else
			{
				PoolManager.GetPoolItem<WaterDropEmitter>().Emit(particleCount, position + ((Vector3)Globals.GetCirclePositionVector(circlePointCount, i) * radius), overrides, null, delayTime);
			}
		}
	}
}
