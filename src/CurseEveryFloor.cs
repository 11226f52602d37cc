/*
 * Hub-only cursed relic that subscribes to the loading screen's load-complete event. After each
 * load into a non-boss tier scene, it gives one more item from LootManager to every active player
 * who has fewer than 12 cursed items.
 */
using UnityEngine;

public class CurseEveryFloor : Item {
	public static string staticID = "CurseEveryFloor";

	public CurseEveryFloor () {
		ID = staticID;
		category = Category.Misc;
		isCursed = true;
		hubOnly = true;
	}
	
	public override void Activate () {
		SetEventHandlers(true);
	}
	public override void Deactivate () {
		SetEventHandlers(false);
	}
	
	private void SetEventHandlers (bool givenStatus) {
		// Unsubscribing first keeps a repeated activation from adding the handler twice.
		GameController.loadingScreen.loadCompleteEventHandlers -= AddCursedItem;

		if (givenStatus) {
			GameController.loadingScreen.loadCompleteEventHandlers += AddCursedItem;
		}
	}
	
	private void AddCursedItem () {
		foreach (Player player in GameController.activePlayers) {
			if (player != null && player.inventory != null && player.inventory.CursedCount < 12 && NextLevelLoader.InTierScene() && !NextLevelLoader.InBossScene()) {
				player.inventory.AddItem(LootManager.GetAvailableItemID(1), false, false);
			}
		}
	}
}
