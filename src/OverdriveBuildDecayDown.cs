/*
 * While held by a player, applies an Override mod of 0 to the player's overdrive build decay rate
 * and removes it on deactivation. With no player parent, nothing changes.
 */
using UnityEngine;

public class OverdriveBuildDecayDown : Item
{
	#region Constructor
	public OverdriveBuildDecayDown() : base()
	{
		ID = staticID;
		category = Item.Category.Misc;

		odDecayMod = new NumVarStatMod(ID, 0f, 10, VarStatModType.Override);
	}
	#endregion

	#region Data
	public static string staticID = "OverdriveBuildDecayDown";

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
			parentPlayer.overdriveBuildDecayRate.Modify(odDecayMod, givenStatus);
		}
	}
	#endregion
}
