/*
 * Remaps the emit rotation before passing every argument on to RockDebrisEmitter.Emit.
 */
using UnityEngine;

public class RockBurstDirectionalEffect : RockDebrisEmitter
{
    public override void Emit(int? particleCount = null, Vector3? position = null, ParticleSystemOverride overrides = null, Vector3? localEulerAngles = null, float delayTime = 0, float? sortYOffset = null, Transform followTransform = null, float randomRadius = 0f)
    {
        if (localEulerAngles != null)
        {
            // Only the z angle is used, so z = 30 gives (-60, -90, 0); a null rotation is passed
            // on unchanged.
            localEulerAngles = new Vector3(-90f + localEulerAngles.Value.z, -90f, 0f);
        }
        base.Emit(particleCount, position, overrides, localEulerAngles, delayTime, sortYOffset, followTransform, randomRadius);
    }
}
