/*
 * Toggles a boolean stat mod on the owning player's overdriveResetsCD stat when the item is
 * activated or deactivated. It does nothing when the parent is not a player.
 */
using UnityEngine;

public class OverdriveToResetCDs : Item {
	/// <summary>
	/// The mod is created once here, so Activate and Deactivate add and remove the same instance.
	/// </summary>
	public 			OverdriveToResetCDs	() 			{ ID = staticID; category = Category.Misc; odResetsCDMod = new BoolVarStatMod(ID, true); }
	public override	void				Activate	() 			{ SetModStatus(givenStatus: true); }
	public override	void				Deactivate	() 			{ SetModStatus(givenStatus:  false); }
	private			void				SetModStatus(bool givenStatus) { if (SetParentAsPlayer()) parentPlayer.overdriveResetsCD.Modify(odResetsCDMod, givenStatus); }

	private BoolVarStatMod odResetsCDMod;

	public static string staticID = "OverdriveToResetCDs";
}
