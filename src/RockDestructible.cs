/*
 * A rock destructible that defaults its break sound to RockExplode and, after the base break,
 * emits debris of its type at each configured offset.
 */
using UnityEngine;

public class RockDestructible : Destructible
{
    public RockDebrisType rockDebrisType;
    public ParticleEmitPos[] particleEmitPos;

    public override void Awake()
    {
        base.Awake();

        // Only an empty field gets the default; a set sound ID is kept.
        if (destroyedAudioID == string.Empty)
        {
            destroyedAudioID = "RockExplode";
        }     
    }

    public override void Break()
    {
        base.Break();

        if (particleEmitPos == null)
        {
            return;
        }

        for (int i = 0; i < particleEmitPos.Length; i++)
        {
            // Offsets are relative to the hurt box position, not the root transform.
            PoolManager.GetPoolItem<RockDebrisEmitter>("RockDebrisEmitter").EmitSingle(rockDebrisType, particleEmitPos[i].emitCount, hurtBoxTransform.position + particleEmitPos[i].emitPos, RockDebrisEmitter.SmallCircleExplosionOverride);
        }
    }
}
