/*
 * While active, listens for minimap reveals. Each real reveal outside boss-rush mode has a 2%
 * chance to drop one platinum at the parent entity and show an alert emote one unit above it.
 */
using System;
using UnityEngine;

public class PlatFinderItem : Item {
	public				PlatFinderItem		() 				{ ID = staticID; category = Category.Misc; }
	/// <summary>
	/// Removing the handler before adding it keeps at most one subscription to the static event.
	/// </summary>
	private				void				SetEventHandlers	(bool givenStatus) { MinimapSection.minimapRevealEventHandlers -= OnMinimapReveal; if (givenStatus) MinimapSection.minimapRevealEventHandlers += OnMinimapReveal; }
	/// <summary>
	/// Returns when Random.value is above 0.02, so roughly 1 reveal in 50 pays out.
	/// </summary>
	private 				void				OnMinimapReveal		(bool isRealReveal) { if (Level.isBossRushMode || !isRealReveal || parentEntity == null || UnityEngine.Random.value > 0.02f) return; LootManager.DropPlat(parentEntity.transform.position, 1); PoolManager.GetPoolItem<EmoteEmitter>().Emit(EmoteType.Alert, 1, parentEntity.transform.position + Vector3.up); }

	public override		void				Activate			() { SetEventHandlers(true); }
	public override		void				Deactivate			() { SetEventHandlers(false); }

	public static string staticID = "PlatFinderItem";
}
