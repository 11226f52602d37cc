/*
 * Provides shared, lazily built particle overrides for lightning auras. Each getter creates its
 * override on the first call and returns that same instance on every later call, so a change made
 * through any caller is seen by all the others. The small aura variants share a 0.01 radius and
 * differ in lifetime. The layer variants only set a sorting layer and, for the Effect layer, an
 * order.
 */
using UnityEngine;

public class LightningAuraEffect
{
	private static ParticleSystemOverride _smallAuraOverride;

	private static ParticleSystemOverride _smallFGAuraOverride;

	private static ParticleSystemOverride _smallMedAuraOverride;

	private static ParticleSystemOverride _smallLongAuraOverride;

	private static ParticleSystemOverride _trailLayerOverride;

	private static ParticleSystemOverride _effectBGOverride;

	private static ParticleSystemOverride _effectFGOverride;

	public static ParticleSystemOverride SmallAuraOverride
	{
		get
		{
			// Built on first access only; the null check is the only guard.
			if (_smallAuraOverride == null)
			{
				_smallAuraOverride = new ParticleSystemOverride
				{
					radius = 0.01f,
					startLifetime = 0.1f
				};
			}
			return _smallAuraOverride;
		}
	}

	public static ParticleSystemOverride SmallFGAuraOverride
	{
		get
		{
			if (_smallFGAuraOverride == null)
			{
				_smallFGAuraOverride = new ParticleSystemOverride
				{
					radius = 0.01f,
					startLifetime = 0.1f,
					sortingLayer = "Effect",
					sortingOrder = 1
				};
			}
			return _smallFGAuraOverride;
		}
	}

	/// <summary>
	/// The same as SmallAuraOverride except that particles live twice as long, 0.2 s.
	/// </summary>
	public static ParticleSystemOverride SmallMedAuraOverride
	{
		get
		{
			if (_smallMedAuraOverride == null)
			{
				_smallMedAuraOverride = new ParticleSystemOverride
				{
					radius = 0.01f,
					startLifetime = 0.2f
				};
			}
			return _smallMedAuraOverride;
		}
	}

	public static ParticleSystemOverride SmallLongAuraOverride
	{
		get
		{
			if (_smallLongAuraOverride == null)
			{
				// At 0.3 s this is the longest-lived small aura, and its zero start speed makes
				// particles stay where they spawn instead of drifting.
				_smallLongAuraOverride = new ParticleSystemOverride
				{
					radius = 0.01f,
					startLifetime = 0.3f,
					startSpeed = 0f
				};
			}
			return _smallLongAuraOverride;
		}
	}

	public static ParticleSystemOverride TrailLayerOverride
	{
		get
		{
			if (_trailLayerOverride == null)
			{
				// Sets only the layer, so every other property comes from the particle system
				// itself.
				_trailLayerOverride = new ParticleSystemOverride
				{
					sortingLayer = "Trail"
				};
			}
			return _trailLayerOverride;
		}
	}

	public static ParticleSystemOverride EffectBGOverride
	{
		get
		{
			if (_effectBGOverride == null)
			{
				// An order of -1 draws behind effects at order 0 on the Effect layer;
				// EffectFGOverride uses 1 to draw in front of them.
				_effectBGOverride = new ParticleSystemOverride
				{
					sortingLayer = "Effect",
					sortingOrder = -1
				};
			}
			return _effectBGOverride;
		}
	}

	public static ParticleSystemOverride EffectFGOverride
	{
		get
		{
			if (_effectFGOverride == null)
			{
				_effectFGOverride = new ParticleSystemOverride
				{
					sortingLayer = "Effect",
					sortingOrder = 1
				};
			}
			return _effectFGOverride;
		}
	}
}
