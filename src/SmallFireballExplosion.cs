/*
 * Picks which child particle system performs the explosion from an element, then emits through the
 * base class. Awake maps Neutral and Fire to the blast systems under two child objects.
 * InitElementType points effectEmitter at the matching one, or at Neutral for any unmapped
 * element, and EmitSingle calls it before base.Emit.
 */
using UnityEngine;
using System.Collections.Generic;

public class SmallFireballExplosion : ParticleEffect {

	private Dictionary<ElementType, ParticleSystem> elementParticleSys;
	
	public override void Awake(){
		base.Awake();
		elementParticleSys = new Dictionary<ElementType, ParticleSystem>();
		// Both child paths must exist. A missing one makes Find return null, and the GetComponent
		// call on it then fails.
		elementParticleSys[ElementType.Neutral] = transform.Find("PurpleExplosion/FirePrimaryBlast").GetComponent<ParticleSystem>();
		elementParticleSys[ElementType.Fire] = transform.Find("RedExplosion/FirePrimaryBlast").GetComponent<ParticleSystem>();
	}

	public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0f, float? sortYOffset = null, ElementType element = ElementType.Neutral)
	{
		InitElementType(element);
		base.Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset);
	}
	
	/// <summary>
	/// Overload for no ElementType
	/// </summary>
	public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0f, float? sortYOffset = null)
	{
		// Calls the element overload with Neutral, so the purple blast system is used.
		EmitSingle(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset, ElementType.Neutral);
	}

	public void InitElementType(ElementType element)
	{
		// Set the Element corresponds to particle emitter
		if (elementParticleSys.ContainsKey(element))
			effectEmitter = elementParticleSys[element];
		else
			effectEmitter = elementParticleSys[ElementType.Neutral];
	}
}
