/*
 * Makes a parry item that heals 10 on a new parry, but only while the player's health is at or
 * below the status bar's blink threshold. If ParryStun is already held when this item activates,
 * both are swapped for the combined ParrySet instead of this item wiring its own handlers.
 */
using System;
using UnityEngine;

public class ParryHeal : OnParryItem {
	public ParryHeal() { ID = staticID; category = Category.Defense; parentCombineID = ParrySet.staticID; }

	public override void SetHandlers(bool givenStatus) {
		if (!SetParentAsPlayer()) return;

		// In the combine branch, this item's handlers are never set, since ParrySet takes over the
		// effect.
		if (givenStatus && parentPlayer.inventory.ContainsItem(ParryStun.staticID)) {
		  parentPlayer.inventory.AddItem(ParrySet.staticID, false, true);
		  parentPlayer.inventory.RemoveItem(ParryStun.staticID, true, false);
		  parentPlayer.inventory.RemoveItem(ParryHeal.staticID, false, false);
		}
		else
		base.SetHandlers(givenStatus);
	}
	public override void OnParry(AttackInfo givenInfo, Vector2 givenInputVec) {
		// Returns unless the parry is new and health is low enough. Above the threshold, nothing
		// happens.
		if (!IsNewParry || parentPlayer.health.HealthPercentage > PlayerStatusBar.healthBlinkThreshold) return;

		parentPlayer.health.RestoreHealth(10, showDisplayText: true, playSound: true, fullyRestoreHealth: false, useHealEnterEvent: true);
		// The heal effect is parented to the player so it follows them.
		UnityEngine.Object.Instantiate(HealthPowerup.EffectPrefab, parentPlayer.transform.position, Quaternion.identity, parentPlayer.transform);
	}

	
	public static string staticID = "ParryHeal";
}
