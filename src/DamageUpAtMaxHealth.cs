/*
 * Relic that heals the player on activation and adds 0.2 damage only while health is full, using
 * GreaterThanEquals against 1. The damage mod is attached in ActivatePowerup and detached in
 * DeactivatePowerup rather than staying attached. Dropping destroys the item, and deactivation
 * shows a new-item notice with its name and icon.
 */
using UnityEngine;

public class DamageUpAtMaxHealth : ModWithHP {
	public static string staticID = "DamageUpAtMaxHealth";

	private NumVarStatMod damageMod;
	
	public DamageUpAtMaxHealth () {
		ID = staticID;
		category = Category.Offense;
		destroyOnDrop = true;
		comparisonType = IntComparisonType.GreaterThanEquals;
		HPThreshold = 1;
		
		damageMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo {
		get {
			return PercentToStr(damageMod, "+");
		}
	}

	public override void Activate () {
		if (SetParentAsPlayer()) {
			parentPlayer.health.RestoreHealth(0, true, true, true, true);
			// The heal effect is parented to the player's transform so it moves with the player.
			Object.Instantiate(HealthPowerup.EffectPrefab, parentPlayer.transform.position, Quaternion.identity, parentPlayer.transform);
		}
		
		UpdateItemBar(ItemStatusBar.ItemState.Disabled);

		base.Activate();
	}
	
	public override void Deactivate () {
		base.Deactivate();
		
		RemoveFromItemBar();
		
		if (parentPlayer != null) {
			parentPlayer.newItemNoticeUI.Display(TextManager.GetItemName(ID), IconManager.GetItemIcon(ID));
		}
	}

	public override void ActivatePowerup () {
		base.ActivatePowerup();
		
		UpdateItemBar(ItemStatusBar.ItemState.Active);
		
		SetModStatus();
	}

	public override void DeactivatePowerup () {
		base.DeactivatePowerup();
		
		UpdateItemBar(ItemStatusBar.ItemState.Disabled);
		
		SetModStatus(false);
	}

	private void SetModStatus (bool givenStatus = true) {
		StatManager.ModifyAllStatData(damageMod, parentSkillCategory, StatData.damageStr, IgnoreStatusConditional, givenStatus);
	}
}
