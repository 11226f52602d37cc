/*
 * Makes a cursed parry item that spawns a stun burst on each new parry. It also applies a 0.75
 * multiplicative mod to the player's hitStunModifierStat. If ParryHeal is held when it activates,
 * both are replaced by ParrySet.
 */
using UnityEngine;

public class ParryStun : OnParryItem {
	public ParryStun() { ID = staticID; category = Category.Defense; parentCombineID = ParrySet.staticID; isCursed = true; stunMod = new NumVarStatMod(ID, 0.75f, 10, VarStatModType.Multiplicative); }

	public override void SetHandlers(bool givenStatus) {
		if (!SetParentAsPlayer()) return;

		if (givenStatus && parentPlayer.inventory.ContainsItem(ParryHeal.staticID)) {
		  parentPlayer.inventory.AddItem(ParrySet.staticID, false, true);
		  parentPlayer.inventory.RemoveItem(ParryHeal.staticID, false, false);
		  parentPlayer.inventory.RemoveItem(ParryStun.staticID, true, false);
		}
		else {
		  base.SetHandlers(givenStatus);
		  // The stun mod is toggled only in the non-combine branch, together with the parry
		  // handlers, so deactivation removes both.
		  parentPlayer.health.hitStunModifierStat.Modify(stunMod, givenStatus);
		}
	}

	public override void OnParry(AttackInfo givenInfo, Vector2 givenInputVec) {
		if (!IsNewParry) return;

		StunBurst burst = Globals.ChaosInst<StunBurst>(StunBurst.Prefab, null, parentPlayer.attackOriginTrans.position);
		// The burst attack carries the player's skill category and this item's ID.
		burst.attack.SetAttackInfo(parentPlayer.skillCategory, ID, 1, false);
	}

	private NumVarStatMod stunMod;

	public static string staticID = "ParryStun";
}
