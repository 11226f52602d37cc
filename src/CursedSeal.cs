/*
 * Cursed relic whose damage, hit-stun and speed mods scale with the number of cursed items the
 * holder carries. Activation attaches the three mods, subscribes to inventory changes and runs the
 * recount once. Each later inventory change rebuilds the mod values from CursedCount. Example: 3
 * cursed items give 0.15 damage, 0.75 hit stun and -0.15 speed.
 */
using System.Collections.Generic;
using UnityEngine;

public class CursedSeal : Item {
	public static string staticID = "CursedSeal";

	private float dmgIncPerCurse = 0.05f;
	private float stunIncPerCurse = 0.25f;
	private float spdDecPerCurse = -0.05f;

	private NumVarStatMod damageMod, hitStunMod, speedMod;
	private Dictionary<string, NumVarStatMod> modDict;

	/// <summary>
	/// curseCount is the count the mod values were last built from; calcCount holds the fresh count
	/// for comparison.
	/// </summary>
	private int curseCount, calcCount;
	
	public CursedSeal () {
		ID = staticID;
		category = Category.Offense;
		isCursed = true;

		damageMod = new NumVarStatMod(staticID, dmgIncPerCurse, 5, VarStatModType.Multiplicative);
		hitStunMod = new NumVarStatMod(staticID, stunIncPerCurse, 5, VarStatModType.Additive);
		speedMod = new NumVarStatMod(staticID, spdDecPerCurse, 5, VarStatModType.Multiplicative);
		
		modDict = new Dictionary<string, NumVarStatMod>{
			{StatData.damageStr, damageMod},
			{StatData.stunDurStr, hitStunMod}
		};
	}

	protected override string ExtraInfo {
		get {
			return PercentToStr(damageMod, "+") + " | " + PercentToStr(speedMod, "-");
		}
	}
	
	public override void Activate () {
		SetEventHandlers(true);
	}
	public override void Deactivate () {
		SetEventHandlers(false);
	}
	
	private void SetEventHandlers (bool givenStatus) {
		if (parentEntity == null) {
			return;
		}
		
		// Resetting to 0 makes the OnInventoryChange call below recompute whenever the holder
		// carries any cursed item.
		curseCount = 0;
		StatManager.ModifyAllStatData(modDict, parentSkillCategory, IgnoreStatusConditional, givenStatus);
		parentEntity.movement.moveSpeedStat.Modify(speedMod, givenStatus);
		
		parentEntity.inventory.inventoryChangeEventHandler -= OnInventoryChange;
		
		if (givenStatus) {
			parentEntity.inventory.inventoryChangeEventHandler += OnInventoryChange;
			
			OnInventoryChange(null, false);
		}
	}
		
	private void OnInventoryChange (Item givenItem, bool givenStatus) {
		calcCount = parentEntity.inventory.CursedCount;
		
		if (calcCount == curseCount) {
			return;
		}
		
		curseCount = calcCount;
		
		damageMod.modValue = dmgIncPerCurse * curseCount;
		hitStunMod.modValue = stunIncPerCurse * curseCount;
		speedMod.modValue = spdDecPerCurse * curseCount;
		
		// Only the speed mod is re-applied to moveSpeedStat after a value change; the damage and
		// hit-stun mods keep the same objects with new values.
		parentEntity.movement.moveSpeedStat.Modify(speedMod, true);
	}
}
