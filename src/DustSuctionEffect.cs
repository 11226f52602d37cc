/*
 * Extends a ParticleEffect with two child emitters, debris and lines, that track the main effect's
 * emission. Awake records each child's rate as a ratio of the main emitter's rate. Play restarts
 * both children at the caller's rate times that ratio, Emit gives them the same one-shot count,
 * and Stop turns their emission off. Play and Emit both add 45 degrees to any requested Z rotation
 * before passing it to the base.
 */
using UnityEngine;

public class DustSuctionEffect : ParticleEffect
{
    Vector3 convertedLocalEulerAngles;

    public ParticleSystem debrisEmitter;
    ParticleSystem.EmissionModule debrisEmissionMod;
    ParticleSystem.ShapeModule debrisShapeMod;

    public ParticleSystem lineEmitter;
    ParticleSystem.EmissionModule lineEmissionMod;
    ParticleSystem.ShapeModule lineShapeMod;

    float originalEmitRate = 1;
    float adjustedEmitRate = 1;
    float debrisEmissionRatio = 1;
    float lineEmissionRatio = 1;

    //---------------------

    public override void Awake()
    {
        base.Awake();

        originalEmitRate = emissionMod.rateOverTime.constantMax;

        // The ratios keep the authored proportions. A main rate of 20 and a debris rate of 10 give
        // 0.5, so a later Play at 40 runs the debris at 20.
        debrisEmissionRatio = debrisEmitter.emissionRate / effectEmitter.emissionRate;
        debrisEmissionMod = debrisEmitter.emission;
        debrisShapeMod = debrisEmitter.shape;

        lineEmissionRatio = lineEmitter.emissionRate / effectEmitter.emissionRate;
        lineEmissionMod = lineEmitter.emission;
        lineShapeMod = lineEmitter.shape;
    }

    void SetSubEmitterProperties(float? emissionRate = null, int? particleCount = null)
    {
        if (emissionRate != null)
        {
            // The module is re-enabled because Stop disables it; otherwise a child stopped earlier
            // would play with no emission over time.
            debrisEmissionMod.enabled = true;
            debrisEmitter.emissionRate = emissionRate.Value * debrisEmissionRatio;
            debrisEmitter.Play();

            lineEmissionMod.enabled = true;
            lineEmitter.emissionRate = emissionRate.Value * lineEmissionRatio;
            lineEmitter.Play();
        }

        // Each child gets the full count, so Emit(5) spawns 5 debris and 5 line particles on top
        // of the main effect's own.
        if (particleCount != null)
        {
            debrisEmitter.Emit(particleCount.Value);
            lineEmitter.Emit(particleCount.Value);
        }
    }

    public override void Stop()
    {
        base.Stop();
        debrisEmissionMod.enabled = false;
        debrisEmitter.Stop();

        lineEmissionMod.enabled = false;
        lineEmitter.Stop();
    }

    public override void Play(float? emissionRate = null, Vector3? position = null, ParticleSystemOverride overrides = null, float? playTime = null, Transform followTransform = null, Vector3? localEulerAngles = null, float delayTime = 0, bool loop = true, bool stickToOwner = false)
    {
        if (localEulerAngles != null)
        {
            convertedLocalEulerAngles = localEulerAngles.Value;
            // Only Z changes: a requested (0, 0, 30) reaches the base as (0, 0, 75).
            localEulerAngles = new Vector3(convertedLocalEulerAngles.x, convertedLocalEulerAngles.y, convertedLocalEulerAngles.z + 45);
        }
        // With no rate given, the children are left alone and keep whatever rate they last had.
        SetSubEmitterProperties(emissionRate);
        base.Play(emissionRate, position, overrides, playTime, followTransform, localEulerAngles, delayTime, loop, stickToOwner);
    }

    public override void Emit(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0, float? sortYOffset = null, Transform followTransform = null, float randomRadius = 0f)
    {
        if (localEulerAngles != null)
        {
            convertedLocalEulerAngles = localEulerAngles.Value;
            localEulerAngles = new Vector3(convertedLocalEulerAngles.x, convertedLocalEulerAngles.y, convertedLocalEulerAngles.z + 45);
        }
        SetSubEmitterProperties(null, particleCount);
        base.Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset, followTransform, randomRadius);
    }
}
