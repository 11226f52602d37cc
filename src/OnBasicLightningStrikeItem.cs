/*
 * On each basic melee attack, spawns a non-ultimate ball lightning at the attack point that
 * already holds its full charge of 5 out of 5. It is marked released and moves along the attack
 * vector.
 */
using UnityEngine;

public class OnBasicLightningStrikeItem : OnBasicUseItem
{
	#region Constructor
	public OnBasicLightningStrikeItem() : base(staticID, 0.45f)
	{
	}
	#endregion

	public static string staticID = "OnBasicLightningStrikeItem";

	private BallLightning currentBL;

	public override void CreateItemEffect(Player.MeleeAttackState givenState)
	{
		base.CreateItemEffect(givenState);

		currentBL = Projectile.CreateProjectile(parentPlayer, BallLightning.Prefab, 
			currentAtkPosition, Globals.GetRotationQuaternion(currentVector)) as BallLightning;

		// Charge and ultimate flags are set before the hit info so the ball starts full instead of
		// charging up.
		currentBL.isUltimate = false;
		currentBL.currentCharge = 5;
		currentBL.maxCharge = 5;
		
		currentBL.attackBox.SetAttackInfo(parentPlayer.skillCategory, staticID, 1);
		currentBL.attackBox.knockbackOverwriteVector = currentVector;
		currentBL.moveVector = currentVector;

		currentBL.released = true;
	}
}
