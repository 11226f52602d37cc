using UnityEngine;

/// <summary>
/// Water shot of the water minion: a plain projectile that flies along moveVector and splashes
/// where it ends.
/// </summary>
public class WaterMinionProjectile : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/WaterMinionProjectile.prefab"));

    public override void ResetProjectile()
    {
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(10, 0.25f, -1f, -1f, transform.position);
        base.ResetProjectile();
    }
}
