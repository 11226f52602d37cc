/*
 * Makes a cursed item that empties overdrive progress by the damage of each hit the player takes.
 * In exchange, it applies a multiplicative mod to overdriveProgressMultiplier across the player's
 * skill stat data. Hit handling comes from the OnTakeDamageItem base, with activateOnActual set.
 */
using UnityEngine;

public class OverdriveUpEmptyOnHurt : OnTakeDamageItem {
	/// <summary>
	/// Progress drops by the raw damage value, so a 12-damage hit removes 12 progress.
	/// </summary>
	public override		void		OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt) { if (parentPlayer != null && givenAtkInfo != null) parentPlayer.OverdriveProgress -= givenAtkInfo.damage; }
	protected override	string		ExtraInfo								{ get { return PercentToStr(odGainMod, "+"); } }

	public override void SetHandlers(bool givenStatus) {
		if (!SetParentAsPlayer()) return;

		// The base handlers and the gain mod are toggled together, so deactivation undoes both.
		base.SetHandlers(givenStatus);
		StatManager.ModifyAllStatData(odGainMod, parentSkillCategory, "overdriveProgressMultiplier", IgnoreStatusConditional, givenStatus);
	}

	public		 			 		OverdriveUpEmptyOnHurt	() 		{ ID = staticID; category = Category.Misc; isCursed = true; activateOnActual = true; odGainMod = new NumVarStatMod(ID, 0.3f, 10, VarStatModType.Multiplicative); }
	private NumVarStatMod odGainMod;


	public static string staticID = "OverdriveUpEmptyOnHurt";
}
