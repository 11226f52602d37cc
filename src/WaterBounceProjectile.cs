using UnityEngine;

/// <summary>
/// Water shot that ricochets from target to target of its targetGroup (ricochetAmount times), as
/// thrown by the water bounce skills, the water shot item and the ice boss.
/// </summary>
public class WaterBounceProjectile : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/WaterBounceProjectile.prefab"));

    public override void Awake()
    {
        base.Awake();
        ricochet = true;
    }

    /// <summary>Turns every collider of the shot off (held in the hand before it is thrown).</summary>
    public void DisableAllColliders()
    {
        foreach (Collider2D col in GetComponentsInChildren<Collider2D>())
        {
            col.enabled = false;
        }
    }
}
