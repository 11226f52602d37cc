/*
 * On each basic melee attack, fires two fire arcs from one attack vector ahead of the attack
 * point, one with positiveApproach true and one with it false. Both are aimed along the attack
 * vector with arc range 5 and fly time 0.75, and each emits its own fire burst.
 */
using UnityEngine;

public class OnBasicFireArcItem : OnBasicUseItem
{
	#region Constructor
	public OnBasicFireArcItem() : base(staticID, 0.45f)
	{
	}
	#endregion

	public static string staticID = "OnBasicFireArcItem";

	/// <summary>
	/// Reused for each arc in turn, so after CreateItemEffect it holds the second arc, the one with
	/// positiveApproach false.
	/// </summary>
	private FireArc currentFA;

	public override void CreateItemEffect(Player.MeleeAttackState givenState)
	{
		base.CreateItemEffect(givenState);

		CreateFireArc(true);
		CreateFireArc(false);
	}

	private void CreateFireArc(bool givenArc)
	{
		currentFA = Projectile.CreateProjectile(parentPlayer, FireArc.Prefab, 
			currentAtkPosition + currentVector, Globals.GetRotationQuaternion(currentVector)) as FireArc;

		// Hits are credited to the fire arc skill's ID rather than this item's.
		currentFA.attackBox.SetAttackInfo(parentPlayer.skillCategory, Player.ShootFireArc.staticID, 1);
		currentFA.attackBox.knockbackOverwriteVector = currentVector;
		currentFA.targetVector = currentVector;
		currentFA.positiveApproach = givenArc;

		currentFA.arcRange = 5f;
		currentFA.flyTime = 0.75f;

		PoolManager.GetPoolItem<FireBurst>().
			EmitSingle(3, currentAtkPosition, null, Globals.GetRotationVector(currentVector));
	}
}
