/*
 * A cursed, hub-only item that, while active, slows every fired projectile to 40% speed and
 * doubles its lifetime and flight time, so its range falls to about 80%.
 */
using UnityEngine;

public class SlowProjectiles : Item
{
	public static string staticID = "SlowProjectiles";

	float speedMultiplier = 0.4f;

	public SlowProjectiles()
	{
		isCursed = true;
		hubOnly = true;

		ID = staticID;
		category = Category.Misc;
	}

	public override void Activate()
	{
		Projectile.projectileShootEvent -= ModifyProjectileSpeed;
		Projectile.projectileShootEvent += ModifyProjectileSpeed;
	}

	public override void Deactivate()
	{
		Projectile.projectileShootEvent -= ModifyProjectileSpeed;
	}

	public void ModifyProjectileSpeed(Projectile proj)
	{
		proj.moveSpeed *= speedMultiplier;
		proj.lifeTime *= 2;
		proj.flyTime *= 2;
		// InitTimers restarts the projectile's timers with the doubled values.
		proj.InitTimers();
	}
}
