/*
 * An arrow that emits one small fire-element explosion where it ended, after the base reset; its
 * prefab is loaded once and cached.
 */
using UnityEngine;

public class FireArrow : Projectile
{
    private static GameObject _prefab;
    public static GameObject Prefab => _prefab ?? (_prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/FireArrow.prefab"));

    public override void ResetProjectile()
    {
        base.ResetProjectile();
        PoolManager.GetPoolItem<SmallFireballExplosion>().EmitSingle(null, transform.position, null, null, 0.0f, null, ElementType.Fire);
    }
}
