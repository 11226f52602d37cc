/*
 * Adds 25 overdrive progress on each new parry. If ParrySet is held when it activates, the two
 * combine into ParryTrio.
 */
using UnityEngine;

public class ParrySidestep : OnParryItem {
	public ParrySidestep() { ID = staticID; category = Category.Defense; }

	public override void SetHandlers(bool givenStatus) {
		if (!SetParentAsPlayer()) return;

		// Mirrors ParrySet's check, so the merge happens whichever of the two items arrives
		// second.
		if (givenStatus && parentPlayer.inventory.ContainsItem(ParrySet.staticID)) {
		  parentPlayer.inventory.AddItem(ParryTrio.staticID, false, true);
		  parentPlayer.inventory.RemoveItem(ParrySet.staticID, false, false);
		  parentPlayer.inventory.RemoveItem(ParrySidestep.staticID, false, false);
		}
		else
		base.SetHandlers(givenStatus);
	}

	public override void OnParry(AttackInfo givenInfo, Vector2 givenInputVec) {
		if (!IsNewParry) return;

		parentPlayer.OverdriveProgress += 25f;
	}


	public static string staticID = "ParrySidestep";
}
