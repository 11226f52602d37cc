/*
 * Emits water hit particles through one kept override object. A requested rotation is not passed
 * to the base emitter; it becomes the particles' start rotation and the rotation of a child
 * transform named WaterParticleEffect.
 */
using UnityEngine;

/// <summary>
/// Emits water hit particles.
/// </summary>
public class WaterHitEffect : ParticleEffect
{
	// The explosion looks a caller can pick; the value is the particle count handed to EmitSingle.
	public enum ChosenExplosion { ExplosionA, ExplosionB }

	public Transform secondaryEmitterTrans;
	/// <summary>
	/// This object persists between calls. When no overrides are passed, the last stored object is
	/// reused, including any start rotation set earlier.
	/// </summary>
	private ParticleSystemOverride pSysOverride;

	new public void Awake()
	{
		base.Awake();

		pSysOverride = new ParticleSystemOverride();
		secondaryEmitterTrans = transform.Find("WaterParticleEffect");
	}

	new public void EmitSingle(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0, float? sortYOffset = null)
	{
		SetRotation(overrides, localEulerAngles);
		base.Emit(particleCount, position, pSysOverride, null, delayTime, sortYOffset);
	}
	new public void PlaySingle(float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null,
		float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0, bool loop = true)
	{
		SetRotation(overrides, localEulerAngles);
		base.Play(emissionRate, position, pSysOverride, playTime, followTransform, null, delayTime, loop);
	}
	private void SetRotation(ParticleSystemOverride overrides, Vector3? localEulerAngles)
	{
		if (overrides != null)
		{
			// The caller's object is kept by reference, so the start rotation set below is written
			// into it and stays for later calls.
			pSysOverride = overrides;
		}
		if (localEulerAngles != null)
		{
			Vector3 localEuler = (Vector3)localEulerAngles;
			// Converts degrees to radians with the sign flipped, so z of 90 gives about -1.571.
			pSysOverride.startRotation = (-Mathf.Deg2Rad) * localEuler.z;
			secondaryEmitterTrans.localEulerAngles = localEuler;
		}
	}
}
