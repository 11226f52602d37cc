/*
 * Holds the settings for one named extra particle effect as serializable data, so it can be filled
 * in from the inspector or built in code.
 */
using UnityEngine;
using System;

[Serializable]
public class AuxParticleEffect {
	public string effectName;
	public int particleCount = 10;
	public ParticleSystemOverride overrides;
	public Vector3 localEulerAngles;
	public float delayTime;
	public float sortYOffset;
	public Vector3 positionOffset;
	public Transform followTransform;

	/// <summary>
	/// Only non-null arguments overwrite the field defaults, so particleCount stays 10 when
	/// omitted. delayTime is always assigned.
	/// </summary>
	public AuxParticleEffect(string effectName, int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0f, float? sortYOffset = null, Vector3? positionOffset = null, Transform followTransform = null) {
		this.effectName = effectName;
		if (particleCount != null) this.particleCount = particleCount.Value;
		if (overrides != null) this.overrides = overrides;
		if (localEulerAngles != null) this.localEulerAngles = localEulerAngles.Value;
		this.delayTime = delayTime;
		if (sortYOffset != null) this.sortYOffset = sortYOffset.Value;
		if (positionOffset != null) this.positionOffset = positionOffset.Value;
		if (followTransform != null) this.followTransform = followTransform;
	}
}
