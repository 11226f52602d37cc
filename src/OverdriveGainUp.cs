/*
 * Adds a multiplicative 0.15 mod to overdriveProgressMultiplier on all stat data in the parent
 * skill category. The description shows it through PercentToStr with a plus sign.
 */
using UnityEngine;

public class OverdriveGainUp : Item
{
	#region Constructor
	public OverdriveGainUp() : base()
	{
		ID = staticID;
		category = Item.Category.Misc;
		odGainMod = new NumVarStatMod(ID, 0.15f, 10, VarStatModType.Multiplicative);
	}
	#endregion

	#region Descriptor Vars
	protected override string ExtraInfo { get { return PercentToStr(odGainMod, "+"); } }
	#endregion

	#region Data
	public static string staticID = "OverdriveGainUp";

	private NumVarStatMod odGainMod;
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
		// The same call with false removes the mod, so Activate and Deactivate must be paired.
		StatManager.ModifyAllStatData(odGainMod, parentSkillCategory, "overdriveProgressMultiplier", IgnoreStatusConditional, givenStatus);
	}
	#endregion
}
