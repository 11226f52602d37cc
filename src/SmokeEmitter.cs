/*
 * Holds four lazily created, shared smoke override presets and nothing else. Each keeps start
 * speed 2 and varies radius and start size: small (0.5, 1.5), medium (1, 2), secondary (2, 2) and
 * full (3, 2). Callers that pass one of these to an emit method share the same instance, so a
 * change made to it affects every later use.
 */
using UnityEngine;

public class SmokeEmitter {

	//***********************************************************************************
	// Override Instances
	//***********************************************************************************
	private static ParticleSystemOverride _smokeSmallOverride;
	/// <summary>
	/// Built on the first read; every later read returns the same object.
	/// </summary>
	public static ParticleSystemOverride SmokeSmallOverride{
		get{
			if(_smokeSmallOverride == null){
				_smokeSmallOverride = new ParticleSystemOverride{
					radius = .5f,
					startSpeed = 2f,
					startSize = 1.5f
				};
			}
			return _smokeSmallOverride;
		}
	}

	private static ParticleSystemOverride _smokeMedOverride;
	public static ParticleSystemOverride SmokeMedOverride{
		get{
			if(_smokeMedOverride == null){
				_smokeMedOverride = new ParticleSystemOverride{
					radius = 1f,
					startSpeed = 2f,
					startSize = 2f
				};
			}
			return _smokeMedOverride;
		}
	}

	private static ParticleSystemOverride _smokeOverride;
	public static ParticleSystemOverride SmokeOverride{
		get{
			if(_smokeOverride == null){
				_smokeOverride = new ParticleSystemOverride{
					radius = 3f,
					startSpeed = 2f,
					startSize = 2f
				};
			}
			return _smokeOverride;
		}
	}

	private static ParticleSystemOverride _smokeSecondaryOverride;
	public static ParticleSystemOverride SmokeSecondaryOverride{
		get{
			if(_smokeSecondaryOverride == null){
				_smokeSecondaryOverride = new ParticleSystemOverride{
					radius = 2f,
					startSpeed = 2f,
					startSize = 2f
				};
			}
			return _smokeSecondaryOverride;
		}
	}
	//***********************************************************************************
}
