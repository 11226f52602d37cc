/*
 * On each basic melee attack, spawns an earth drill projectile at the attack point, jittered by up
 * to 0.25 units, which faces and moves along the attack vector.
 */
using UnityEngine;

public class OnBasicEarthDrillItem : OnBasicUseItem
{
	#region Constructor
	public OnBasicEarthDrillItem() : base(staticID, 0.45f)
	{
	}
	#endregion

	public static string staticID = "OnBasicEarthDrillItem";

	private EarthDrillProjectile currentED;

	public override void CreateItemEffect(Player.MeleeAttackState givenState)
	{
		// The base call runs first because it sets currentAtkPosition and currentVector, which the
		// spawn below reads.
		base.CreateItemEffect(givenState);

		currentED = Projectile.CreateProjectile(parentPlayer, EarthDrillProjectile.Prefab, 
			currentAtkPosition + (Random.insideUnitCircle * 0.25f), 
			Globals.GetRotationQuaternion(currentVector)) as EarthDrillProjectile;

		currentED.attackBox.SetAttackInfo(parentPlayer.skillCategory, staticID, 1);
		currentED.attackBox.knockbackOverwriteVector = currentVector;
		currentED.moveVector = currentVector;
	}
}
