/*
 * While active, this item slows every fired projectile whose skill category contains "Enemy" to
 * 70% speed, using the projectile shoot event.
 */
using UnityEngine;

public class SlowEnemyProjectiles : Item
{
	public static string staticID = "SlowEnemyProjectiles";

	float speedMultiplier = 0.7f;

	public SlowEnemyProjectiles()
	{
		ID = staticID;
		category = Category.Misc;
	}

	public override void Activate()
	{
		// Removing the handler before adding it keeps a single subscription even if Activate runs
		// twice.
		Projectile.projectileShootEvent -= ModifyProjectileSpeed;
		Projectile.projectileShootEvent += ModifyProjectileSpeed;
	}

	public override void Deactivate()
	{
		Projectile.projectileShootEvent -= ModifyProjectileSpeed;
	}

	public void ModifyProjectileSpeed(Projectile proj)
	{
		if (proj.attackBox.atkInfo.skillCategory.Contains("Enemy"))
			proj.moveSpeed *= speedMultiplier;
	}
}
