/*
 * Raises armor by 0.2 when the owner's health is at or below the status bar's blink threshold. It
 * is set up with a less-than-or-equal comparison against that threshold, applies the mod in
 * ActivatePowerup, removes it in DeactivatePowerup, and mirrors the state on the item bar.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class ArmorUpAtLowHealth : ModWithHP
{
	public ArmorUpAtLowHealth()
	{
		ID = staticID;
		category = Category.Defense;
		comparisonType = IntComparisonType.LessThanEquals;
		HPThreshold = PlayerStatusBar.healthBlinkThreshold;
		statMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Additive);
	}

	public static string staticID = "ArmorUpAtLowHealth";

	public override void Activate()
	{
		// The bar starts Disabled on activation; only the powerup path switches it to Active.
		UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		base.Activate();
	}

	public override void Deactivate()
	{
		base.Deactivate();
		RemoveFromItemBar();
	}

	public override void ActivatePowerup()
	{
		base.ActivatePowerup();
		SetModStatus(true);
		UpdateItemBar(ItemStatusBar.ItemState.Active);
	}

	public override void DeactivatePowerup()
	{
		base.DeactivatePowerup();
		SetModStatus(false);
		UpdateItemBar(ItemStatusBar.ItemState.Disabled);
	}

	private void SetModStatus(bool givenStatus)
	{
		if(parentEntity != null){parentEntity.health.armorStat.Modify(statMod, givenStatus);}
	}
}
