/*
 * When the player parent takes actual damage above 0, adds that damage to overdrive progress; for
 * example, a 12-damage hit adds 12.
 */
using UnityEngine;

public class OverdriveOnTakeDamage : OnTakeDamageItem
{
	#region Constructor
	public OverdriveOnTakeDamage() : base()
	{
		ID = staticID;
		category = Item.Category.Misc;
		activateOnActual = true;
	}
	#endregion

	#region Data
	public static string staticID = "OverdriveOnTakeDamage";
	#endregion

	#region Control Methods
	public override void Activate()
	{
		SetParentAsPlayer();
		base.Activate();
	}

	public override void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt)
	{
		if (parentPlayer != null && givenAtkInfo.damage > 0f)
		{
			parentPlayer.OverdriveProgress += givenAtkInfo.damage;
		}
	}
	#endregion
}
