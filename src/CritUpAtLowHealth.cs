/*
 * Raises critical hit chance by 0.2 while health is at or below the status bar's blink threshold.
 * The mod is attached at value 0 when the item activates and stays attached. The powerup overrides
 * only switch its value between 0 and 0.2 and set the item bar state. Deactivation detaches the
 * mod and removes the bar entry.
 */
using UnityEngine;

public class CritUpAtLowHealth : ModWithHP {
	public static string staticID = "CritUpAtLowHealth";

	public CritUpAtLowHealth () {
		ID = staticID;
		category = Category.Offense;
		comparisonType = IntComparisonType.LessThanEquals;
		HPThreshold = PlayerStatusBar.healthBlinkThreshold;
		statMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Additive);
	}
	
	protected override string ExtraInfo {
		get {
			return PercentToStr(0.2f, "+");
		}
	}

	public override void Activate () {
		SetModStatus(true);
		
		base.Activate();
	}
	public override void Deactivate () {
		base.Deactivate();
		
		SetModStatus(false);
	}

	public override void ActivatePowerup () {
		base.ActivatePowerup();
		
		UpdateMod(true);
		UpdateItemBar(ItemStatusBar.ItemState.Active);
	}

	public override void DeactivatePowerup () {
		base.DeactivatePowerup();
		
		UpdateMod(false);
		UpdateItemBar(ItemStatusBar.ItemState.Disabled);
	}

	private void SetModStatus (bool givenStatus) {
		StatManager.ModifyAllStatData(statMod, parentSkillCategory, "criticalHitChance", IgnoreStatusConditional, givenStatus);
		
		if (givenStatus) {
			UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		}
		else {
			RemoveFromItemBar();
		}
	}

	private void UpdateMod (bool givenStatus) {
		statMod.modValue = givenStatus ? 0.2f : 0;
	}
}
