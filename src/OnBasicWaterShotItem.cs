/*
 * On each basic melee attack, spawns a water bounce projectile at the attack point that targets
 * the enemy list. It moves at speed 20 along the attack vector with a ricochet amount of 3, is
 * then shown, and a medium water splash is emitted.
 */
using UnityEngine;

public class OnBasicWaterShotItem : OnBasicUseItem
{
	#region Constructor
	public OnBasicWaterShotItem() : base(staticID, 0.45f)
	{
	}
	#endregion

	public static string staticID = "OnBasicWaterShotItem";

	private WaterBounceProjectile currentWB;

	public override void CreateItemEffect(Player.MeleeAttackState givenState)
	{
		base.CreateItemEffect(givenState);

		currentWB = Projectile.CreateProjectile(parentPlayer, WaterBounceProjectile.Prefab, 
			currentAtkPosition, Globals.GetRotationQuaternion(currentVector)) as WaterBounceProjectile;

		currentWB.targetGroup = GameController.enemies;

		currentWB.moveSpeed = 20f;
		currentWB.ricochetAmount = 3;
		currentWB.attackBox.SetAttackInfo(parentPlayer.skillCategory, staticID, 1);
		currentWB.attackBox.knockbackOverwriteVector = currentVector;
		currentWB.moveVector = currentVector;

		// Show comes only after target, speed, ricochet count, hit info and direction are all set.
		currentWB.Show();

		PoolManager.GetPoolItem<WaterDropEmitter>().
			Emit(3, currentAtkPosition, WaterDropEmitter.MedWaterExplosionOverride);
	}
}
