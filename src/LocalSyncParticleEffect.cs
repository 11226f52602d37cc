/*
 * A particle effect that behaves like its base, except that when Emit or Play gets no explicit
 * position, the emitter is moved back to its initial local offset under this object. This keeps
 * position-less emissions in line with where the object is now.
 */
using UnityEngine;

public class LocalSyncParticleEffect: ParticleEffect {
    public override void Emit(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0, float? sortYOffset = null, Transform followTransform = null, float randomRadius = 0f) {
        base.Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset, followTransform, randomRadius);

        if(position == null) {
            InitPosition();
        }
    }


    public override void Play(float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null, float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0, bool loop = true, bool stickToOwner = false) {
        base.Play(emissionRate, position, overrides, playTime, followTransform, localEulerAngles, delayTime, loop, stickToOwner);

        if(position == null) {
            InitPosition();
        }
    }

    /// <summary>
    /// The emitter ends at initialSettings.localPosition relative to its own parent.
    /// </summary>
    private void InitPosition() {
        effectEmitter.transform.position = transform.position;
        effectEmitter.transform.localPosition = initialSettings.localPosition;
    }
}
