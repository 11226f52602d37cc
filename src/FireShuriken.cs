/*
 * A shuriken variant that plays a fire sound on start and spawns a small fire explosion at its
 * position after the base reset.
 */
using UnityEngine;

public class FireShuriken : Shuriken
{
    private static GameObject prefab;
    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/FireShuriken.prefab"));

    public override void Start()
    {
        base.Start();
        SoundManager.PlayWithDistAndSPR("FireBlastODEnd", transform.position);
    }

    public override void ResetProjectile()
    {
        base.ResetProjectile();
        FireExplosion.SpawnExplosion(transform.position, 0.5f, 0.5f, 0, 0);
    }
}
