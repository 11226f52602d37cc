/*
 * While held by a player, applies one true bool mod to both overdriveForceInstead and
 * overdriveHealsInstead, and removes it from both on deactivation.
 */
using UnityEngine;

public class OverdriveToHealth : Item
{
	#region Constructor
	public OverdriveToHealth() : base()
	{
		ID = staticID;
		category = Item.Category.Defense;

		odHealMod = new BoolVarStatMod(ID, true, 10);
	}
	#endregion

	#region Data
	public static string staticID = "OverdriveToHealth";

	private BoolVarStatMod odHealMod;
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
		if(SetParentAsPlayer())
		{
			parentPlayer.overdriveForceInstead.Modify(odHealMod, givenStatus);
			parentPlayer.overdriveHealsInstead.Modify(odHealMod, givenStatus);
		}
	}
	#endregion
}
