/*
 * Turns a purchase into a restock while the item is active. A global buy handler replaces a bought
 * ItemStoreItem or SkillStoreItem with a freshly spawned store item at the same spot and parent.
 * The old item's price marker is destroyed. The replacement's sort offset and price-marker
 * settings are copied from the old item. Activate subscribes the handler unless GroupItemCreated
 * reports its parent group, and Deactivate unsubscribes it.
 */
using UnityEngine;

public class StoreRestock : Item
{
    public static string staticID = "StoreRestock";
    private StoreItem currentSI;

    public StoreRestock()
    {
        ID = staticID;
        category = Category.Misc;
        parentGroupID = DiscountGroupItem.staticID;
    }

    public override void Activate()
    {
        if (GroupItemCreated(parentGroupID))
            return;

        // Removing before adding keeps the handler from being subscribed twice when Activate runs
        // again.
        StoreItem.globalBuyEventHandlers -= RestockItem;
        StoreItem.globalBuyEventHandlers += RestockItem;
    }
    public override void Deactivate()
    {
        StoreItem.globalBuyEventHandlers -= RestockItem;
    }

    private void RestockItem(Player player, StoreItem storeItem)
    {
        if (storeItem == null)
            return;

        currentSI = null;
        if (storeItem is ItemStoreItem itemSI)
        {
            // Don't allow free items to be restocked
            if (itemSI.cursedOnly || itemSI.usePlatinumCost || (itemSI.disablePriceMarker && itemSI.Cost == 0))
                return;

            GameObject markerObj = itemSI.priceMarker.gameObject;
            // The replacement creates its own marker in Start, so the sold item's marker is
            // destroyed to avoid leaving two markers.
            Object.Destroy(markerObj);
            currentSI = Globals.ChaosInst<StoreItem>(ItemMerchant.PrefabDict[ItemMerchant.itemPrefabName], itemSI.transform.parent, itemSI.transform.position);
            (currentSI as ItemStoreItem).disableMarkerOffset = itemSI.disableMarkerOffset;
        }
        else if (storeItem is SkillStoreItem skillSI)
        {
            // Don't allow free items to be restocked
            if (skillSI.usePlatinumCost || (skillSI.disablePriceMarker && skillSI.Cost == 0))
                return;

            GameObject markerObj = skillSI.priceMarker.gameObject;
            Object.Destroy(markerObj);
            currentSI = Globals.ChaosInst<StoreItem>(SkillStoreItem.Prefab, skillSI.transform.parent, skillSI.transform.position);
        }

        if (currentSI != null)
        {
            // Copy over the displayer offset of the old store item
            currentSI.GetComponent<SortSpriteLayer>().yValueOffset = storeItem.GetComponent<SortSpriteLayer>().yValueOffset;

            // Start reads both fields when it builds the new marker, so they need to be set before
            // it runs.
            currentSI.disablePriceMarker = storeItem.disablePriceMarker;
            currentSI.priceMarkerYOffset = storeItem.priceMarkerYOffset;
        }
    }
}
