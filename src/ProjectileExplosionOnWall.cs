/*
 * A cursed, hub-only item that, while held, listens to the global projectile wall-collision event.
 * Wherever an attacking projectile hits a wall, it creates an explosive burst with sound, smoke
 * and a camera shake.
 */
using UnityEngine;

public class ProjectileExplosionOnWall : Item
{
    public static string staticID = "ProjectileExplosionOnWall";
    
    public ProjectileExplosionOnWall()
	{
        ID = staticID;
        category = Category.Misc;
        isCursed = true;
        hubOnly = true;
	}

    public override void Activate()
    {
        SetModStatus(true);
    }

    public override void Deactivate()
    {
        SetModStatus(false);
    }

    void SetModStatus(bool givenStatus)
    {
        // The handler is always removed first, so activating again never subscribes twice.
        Projectile.globalProjectileWallCollisionEvents -= OnWallHit;
        if (givenStatus)
        {
            Projectile.globalProjectileWallCollisionEvents += OnWallHit;
        }
    }

    void OnWallHit(Projectile proj)
    {
        // Projectiles without attack info are skipped, so only attacking projectiles explode.
        if (proj.attackBox == null || proj.attackBox.atkInfo == null)
        {
            return;
        }

        FlameBurst.CreateBurst(proj.transform.position, "EnemyScaled",
            "HazardExplosiveBarrel", 1, 1.5f, true);

        SoundManager.PlayAudioWithDistance("BlazingBlitzEnd", proj.transform.position,
            null, 24, -1, SoundManager.StandardPitchRange);

        // Emits 6 smoke particles from the pooled emitter at the impact point.
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(6, proj.transform.position);

        CameraController.ShakeCamera(0.25f);
    }
}
