/*
 * A plain projectile that, whenever it resets, also leaves a ChaoticBurst at its final position.
 */
using UnityEngine;
using Chaos;

public class ChaosHado : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/ChaosHado.prefab")); }
    }

    public override void ResetProjectile()
    {
        base.ResetProjectile();

        ChaoticBurst.CreateBurst(transform.position, string.Empty, string.Empty, 1, 1.25f);
    }
}
