/*
 * Dash-triggered item: on each dash its base class reports, it adds 0.001 to the owning player's
 * overdrive progress, if a player parent is set.
 */
using UnityEngine;

public class KeepSigOnDash : OnDashUseItem
{
	#region Constructor
	public KeepSigOnDash()
	{
		ID = staticID;
		category = Item.Category.Misc;
	}
	#endregion

	public static string staticID = "KeepSigOnDash";

	#region Proc Methods
	public override void OnDashUse(Player.BaseDashState givenDash)
	{
		if(parentPlayer != null)
		{
			parentPlayer.OverdriveProgress += 0.001f;
		}
	}
	#endregion
}
