/*
 * Plays or emits rock-debris particles in one of three looks (default, light and dark). It swaps
 * the main renderer's material, and it also changes the child's material and start color when a
 * child named MiniRockDebrisEmitter exists. Awake caches the renderers. PlaySingle and EmitSingle
 * copy any shared preset override, let SetRockDebrisType write a start color into that copy, then
 * pass it to the base Play or Emit. The static properties lazily build shared override presets for
 * floor and circle bursts, which differ only in speed, radius, cone angle and lifetime. The
 * materials are set on the renderers, so a look stays on the emitter until another call changes
 * it.
 */
using UnityEngine;

public class RockMedDebrisEmitter : ParticleEffect {

	public Material defaultMaterial, lightMaterial;
	/// <summary>
	/// These child references stay null when Awake finds no MiniRockDebrisEmitter child, so every
	/// use of them below is guarded by a null check.
	/// </summary>
	private RockDebrisEmitter subRockDebrisEmitter;
	private ParticleSystemRenderer subPSysRenderer;
	private ParticleSystem subPSys;
	private ParticleSystemRenderer pSysRenderer;

	//***********************************************************************************
	// Override Instances
	//***********************************************************************************
	private static ParticleSystemOverride _floorExplosionOverride;
	/// <summary>
	/// Created on first read and then shared by every caller. PlaySingle and EmitSingle copy it
	/// when IsStaticOverride recognizes it, so per-call writes such as startColor do not leak into
	/// the preset.
	/// </summary>
	public static ParticleSystemOverride FloorExplosionOverride{
		get{
			if(_floorExplosionOverride == null){
				_floorExplosionOverride = new ParticleSystemOverride{
					startSpeed = 25f,
					radius = 0.5f,
					angle = 40f,
					startLifetime = 0.4f
				};
			}
			return _floorExplosionOverride;
		}
	}

	private static ParticleSystemOverride _floorExplosionOverrideR1p5;
	/// <summary>
	/// Same floor burst (speed 25, 40-degree cone, 0.4 s lifetime) with radius 1.5. The R1 and R2
	/// presets below change only the radius, to 1 and 2.
	/// </summary>
	public static ParticleSystemOverride FloorExplosionOverrideR1p5{
		get{
			if(_floorExplosionOverrideR1p5 == null){
				_floorExplosionOverrideR1p5 = new ParticleSystemOverride{
					startSpeed = 25f,
					radius = 1.5f,
					angle = 40f,
					startLifetime = 0.4f
				};
			}
			return _floorExplosionOverrideR1p5;
		}
	}

	private static ParticleSystemOverride _floorExplosionOverrideR1;
	public static ParticleSystemOverride FloorExplosionOverrideR1{
		get{
			if(_floorExplosionOverrideR1 == null){
				_floorExplosionOverrideR1 = new ParticleSystemOverride{
					startSpeed = 25f,
					radius = 1f,
					angle = 40f,
					startLifetime = 0.4f
				};
			}
			return _floorExplosionOverrideR1;
		}
	}

	private static ParticleSystemOverride _floorExplosionOverrideR2;
	public static ParticleSystemOverride FloorExplosionOverrideR2{
		get{
			if(_floorExplosionOverrideR2 == null){
				_floorExplosionOverrideR2 = new ParticleSystemOverride{
					startSpeed = 25f,
					radius = 2f,
					angle = 40f,
					startLifetime = 0.4f
				};
			}
			return _floorExplosionOverrideR2;
		}
	}

	private static ParticleSystemOverride _CircleExplosionOverride;
	/// <summary>
	/// Doubles the cone to 80 degrees and uses speed 27 with radius 0.6, so the burst spreads much
	/// wider than the floor presets.
	/// </summary>
	public static ParticleSystemOverride CircleExplosionOverride{
		get{
			if(_CircleExplosionOverride == null){
				_CircleExplosionOverride = new ParticleSystemOverride{
					startSpeed = 27f,
					radius = 0.6f,
					angle = 80f,
					startLifetime = 0.4f
				};
			}
			return _CircleExplosionOverride;
		}
	}

	private static ParticleSystemOverride _SmallCircleExplosionOverride;
	/// <summary>
	/// Smaller, slower version of the circle burst: speed 15, radius 0.25, lifetime 0.35.
	/// </summary>
	public static ParticleSystemOverride SmallCircleExplosionOverride{
		get{
			if(_SmallCircleExplosionOverride == null){
				_SmallCircleExplosionOverride = new ParticleSystemOverride{
					startSpeed = 15f,
					radius = 0.25f,
					angle = 80f,
					startLifetime = 0.35f
				};
			}
			return _SmallCircleExplosionOverride;
		}
	}
	//***********************************************************************************

	public override void Awake(){
		base.Awake();
		// effectEmitter is set up by base.Awake, so that call must come first. pSysRenderer is
		// later used without a null check, so the main emitter needs a ParticleSystemRenderer.
		pSysRenderer = effectEmitter.GetComponent<ParticleSystemRenderer>();
		// Find searches only direct children by name. If this child is missing, only the main
		// emitter changes look.
		Transform subEmitterTransform = transform.Find("MiniRockDebrisEmitter");
		if(subEmitterTransform!=null){
			subPSysRenderer = subEmitterTransform.GetComponent<ParticleSystemRenderer>();
			subPSys = subEmitterTransform.GetComponent<ParticleSystem>();
			subRockDebrisEmitter = subEmitterTransform.GetComponent<RockDebrisEmitter>();
		}
	}

	public void PlaySingle(RockDebrisType debrisType, float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null, float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0f, bool loop = true){
		// A null override becomes a fresh one, so SetRockDebrisType has an object to write
		// startColor into. A shared preset is copied so that the write stays local to this call.
		if (overrides == null) overrides = new ParticleSystemOverride();
		else if (ParticleEffectOverrides.IsStaticOverride(overrides)) overrides = new ParticleSystemOverride(overrides);
		SetRockDebrisType(debrisType, overrides);
		// Runs after SetRockDebrisType, so the material and start color are already in place when
		// the system starts.
		base.Play(emissionRate, position, overrides, playTime, followTransform, localEulerAngles);
	}

	public void EmitSingle(RockDebrisType debrisType, int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0f, float? sortYOffset = null){
		if (overrides == null) overrides = new ParticleSystemOverride();
		else if (ParticleEffectOverrides.IsStaticOverride(overrides)) overrides = new ParticleSystemOverride(overrides);
		SetRockDebrisType(debrisType, overrides);
		base.Emit (particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
	}
		
	/// <summary>
	/// Overloads for no RockDebrisType
	/// </summary>
	public void PlaySingle(float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null, float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0f, bool loop = true){
		// Falls back to RockDebrisType.Default, which gives the default material and a white start
		// color.
		PlaySingle(RockDebrisType.Default, emissionRate, position, overrides, playTime, followTransform, localEulerAngles);
	}
	public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0f, float? sortYOffset = null){
		EmitSingle(RockDebrisType.Default, particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
	}

	public void SetRockDebrisType(RockDebrisType debrisType, ParticleSystemOverride overrides){
		// PlaySingle and EmitSingle already pass a copy of a static override, so the color set below
		// reaches their Play or Emit; this copy only keeps a direct call from writing into the preset.
		if(ParticleEffectOverrides.IsStaticOverride(overrides)) overrides = new ParticleSystemOverride(overrides);
		// White is the baseline and only Dark replaces it, so Light and default differ from each
		// other only by material.
		overrides.startColor = Color.white;
		switch(debrisType){
		case RockDebrisType.Light:
			pSysRenderer.material = lightMaterial;
			// The child takes its materials from its own RockDebrisEmitter component. Unity's bool
			// test on that component is also false once the component has been destroyed.
			if(subPSysRenderer!=null && subRockDebrisEmitter){
				subPSysRenderer.material = subRockDebrisEmitter.lightMaterial;
				if(subPSys != null) subPSys.startColor = Color.white;
			}
			break;
		case RockDebrisType.Dark:
			// Dark reuses the light material and tints it half grey (0.5, 0.5, 0.5, alpha 1) on
			// both the main and the child systems.
			pSysRenderer.material = lightMaterial;
			overrides.startColor = new Color(.5f,.5f,.5f,1f);
			if(subPSysRenderer!=null && subRockDebrisEmitter){
				subPSysRenderer.material = subRockDebrisEmitter.lightMaterial;
				if(subPSys != null) subPSys.startColor = new Color(.5f,.5f,.5f,1f);
			}
			break;
		default:
			pSysRenderer.material = defaultMaterial;
			if(subPSysRenderer!=null && subRockDebrisEmitter){
				subPSysRenderer.material = subRockDebrisEmitter.defaultMaterial;
				if(subPSys != null) subPSys.startColor = Color.white;
			}
			break;
		}
	}

	/// <summary>
	/// Restores the default look on the main and child systems, like the default branch of
	/// SetRockDebrisType, but it touches no override.
	/// </summary>
	void ResetEmitters(){
		pSysRenderer.material = defaultMaterial;
		if(subPSysRenderer!=null && subRockDebrisEmitter){
			subPSysRenderer.material = subRockDebrisEmitter.defaultMaterial;
			if(subPSys != null) subPSys.startColor = Color.white;
		}
	}
}
