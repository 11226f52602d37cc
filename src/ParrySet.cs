/*
 * Makes a combine-only parry item, produced from ParryHeal and ParryStun. Each new parry heals 15,
 * shows the heal effect and spawns a stun burst at the player's attack origin. If ParrySidestep is
 * also held when it activates, both merge into ParryTrio.
 */
using System;
using UnityEngine;

public class ParrySet : OnParryItem {
	public ParrySet() { ID = staticID; category = Category.Defense; combineOnly = true; }

	public override void SetHandlers(bool givenStatus) {
		if (!SetParentAsPlayer()) return;

		// In the combine branch, this item's own handlers are not set, because ParryTrio replaces
		// it.
		if (givenStatus && parentPlayer.inventory.ContainsItem(ParrySidestep.staticID)) {
		  parentPlayer.inventory.AddItem(ParryTrio.staticID, false, true);
		  parentPlayer.inventory.RemoveItem(ParrySidestep.staticID, false, false);
		  parentPlayer.inventory.RemoveItem(ParrySet.staticID, false, false);
		}
		else
		base.SetHandlers(givenStatus);
	}

	public override void OnParry(AttackInfo givenInfo, Vector2 givenInputVec) {
		// Unlike ParryHeal, the heal here has no low-health condition.
		if (!IsNewParry) return;

		parentPlayer.health.RestoreHealth(15, showDisplayText: true, playSound: true, fullyRestoreHealth: false, useHealEnterEvent: true);
		UnityEngine.Object.Instantiate(HealthPowerup.EffectPrefab, parentPlayer.transform.position, Quaternion.identity, parentPlayer.transform);
		StunBurst burst = Globals.ChaosInst<StunBurst>(StunBurst.Prefab, null, parentPlayer.attackOriginTrans.position);
		// The burst's attack is tagged with the player's skill category and this item's ID.
		burst.attack.SetAttackInfo(parentPlayer.skillCategory, ID, 1, false);
	}


	public static string staticID = "ParrySet";
}
