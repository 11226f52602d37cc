/*
 * Ice dagger projectile. Start attaches a pooled snow emitter that follows it for lifeTime and
 * plays a forming sound. ResetProjectile emits break particles, plays an explosion sound and stops
 * the trail before the base reset.
 */
using UnityEngine;

public class IceDaggerProjectile : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/IceDagger.prefab")); }
    }

    ParticleEffect snowEffect;

    public override void Start()
    {
        base.Start();

        snowEffect = PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter");
        snowEffect.reqFollowTrans = true;
        snowEffect.followTransform = transform;
        // The trail runs for lifeTime, the same duration as the projectile.
        snowEffect.Play(35f, default(Vector3?), null, lifeTime);

        SoundManager.PlayAudioWithDistance("IceFormQuick", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
    }

    public override void ResetProjectile()
    {
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect")
            .Emit(14, transform.position);

        SoundManager.PlayAudioWithDistance("IceExplode", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);

        // Cease trailing snow.
        if (snowEffect != null)
        {
            snowEffect.Stop();
        }

        base.ResetProjectile();
    }
}
