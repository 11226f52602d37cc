/*
 * Low-health item built on ModWithHP, with a less-than-or-equal comparison against the status
 * bar's blink threshold. One multiplicative mod on overdriveProgressMultiplier stays registered
 * from Activate to Deactivate. ActivatePowerup and DeactivatePowerup only change its value,
 * between 0.3 and 0, and switch the item bar between Active and Disabled to match.
 */
using UnityEngine;

public class OverdriveMaxAtLowHealth : ModWithHP
{
	#region Constructor
	public OverdriveMaxAtLowHealth() : base()
	{
		ID = staticID;
		category = Item.Category.Misc;
		comparisonType = IntComparisonType.LessThanEquals;
		HPThreshold = PlayerStatusBar.healthBlinkThreshold;
		statMod = new NumVarStatMod(ID, 0f, 10, VarStatModType.Multiplicative);
	}
	#endregion

	#region Descriptor Vars
	protected override string ExtraInfo { get { return PercentToStr(incValue, "+"); } }
	#endregion

	#region Data
	public static string staticID = "OverdriveMaxAtLowHealth";
	private static string fieldID = "overdriveProgressMultiplier";
	private static float incValue = 0.3f;
	#endregion

	#region Control Methods
	public override void Activate()
	{
		// The bar starts Disabled because the mod's value starts at 0.
		UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		SetModStatus(true);
		base.Activate();
	}

	public override void Deactivate()
	{
		// Teardown runs in the reverse order of Activate: the base first, then the mod is removed,
		// then the bar entry.
		base.Deactivate();
		SetModStatus(false);
		RemoveFromItemBar();
	}

	public override void ActivatePowerup()
	{
		base.ActivatePowerup();
		UpdateMod(true);
		UpdateItemBar(ItemStatusBar.ItemState.Active);
	}

	public override void DeactivatePowerup()
	{
		base.DeactivatePowerup();
		UpdateMod(false);
		UpdateItemBar(ItemStatusBar.ItemState.Disabled);
	}

	private void SetModStatus(bool givenStatus)
	{
		StatManager.ModifyAllStatData(statMod, parentSkillCategory, fieldID, IgnoreStatusConditional, givenStatus);
	}

	private void UpdateMod(bool givenStatus)
	{
		// The value is changed in place on the mod that is already registered, so no
		// re-registration is needed.
		statMod.modValue = givenStatus ? incValue : 0f;
	}
	#endregion
}
