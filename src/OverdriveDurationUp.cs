/*
 * While held by a player, applies an Override mod of 0 to the player's active overdrive decay rate
 * and removes it on deactivation. Without a player parent, nothing changes.
 */
using UnityEngine;

public class OverdriveDurationUp : Item
{
	#region Constructor
	public OverdriveDurationUp() : base()
	{
		ID = staticID;
		category = Item.Category.Misc;

		odDecayMod = new NumVarStatMod(ID, 0f, 10, VarStatModType.Override);
	}
	#endregion

	#region Data
	public static string staticID = "OverdriveDurationUp";

	private NumVarStatMod odDecayMod;
	#endregion

	#region Control Methods
	public override void Activate()
	{
		SetModStatus(true);
	}

	public override void Deactivate()
	{
		SetModStatus(false);
	}

	private void SetModStatus(bool givenStatus)
	{
		if (SetParentAsPlayer())
		{
			parentPlayer.overdriveActiveDecayRate.Modify(odDecayMod, givenStatus);
		}
	}
	#endregion
}
