/*
 * Applies a 20% multiplicative cost reduction to store items that are not priced in platinum. It
 * covers both the items currently listed and any item that spawns while the relic is active. The
 * relic belongs to the discount group; once that group item has been created, activating this
 * relic applies nothing. Deactivation reverses the modifier on the current items and drops the
 * spawn subscription.
 */
using UnityEngine;

public class RelicDiscount : Item
{
    private NumVarStatMod discountMod;
    public static string staticID = "RelicDiscount";

    public RelicDiscount()
    {
        ID = staticID;
        category = Item.Category.Misc;
        parentGroupID = DiscountGroupItem.staticID;
        discountMod = new NumVarStatMod(ID, -0.2f, 10, VarStatModType.Multiplicative, false);
    }

    protected override string ExtraInfo
    {
        get
        {
            return PercentToStr(discountMod, "-");
        }
    }

    public override void Activate()
    {
        SetEventHandlers(true);
    }

    public override void Deactivate()
    {
        SetEventHandlers(false);
    }

    private void SetEventHandlers(bool givenStatus)
    {
        // The group guard applies only to activation; deactivation always removes the modifier
        // from current items and unsubscribes.
        if (givenStatus == true && GroupItemCreated(parentGroupID) == true) { return; }

        ApplyCostMods(givenStatus);
        ItemStoreItem.spawnEventHandlers -= OnItemSpawn;
        if (givenStatus == true)
        {
            ItemStoreItem.spawnEventHandlers += OnItemSpawn;
        }
    }

    private void OnItemSpawn(ItemStoreItem givenItem)
    {
        ApplyDiscountToItem(givenItem, true);
    }

    private void ApplyCostMods(bool givenStatus)
    {
        for (int i = 0; i < ItemStoreItem.currentItems.Count; i++)
        {
            ApplyDiscountToItem(ItemStoreItem.currentItems[i], givenStatus);
        }
    }

    private void ApplyDiscountToItem(StoreItem givenItem, bool givenStatus)
    {
        // Null entries and platinum-priced items are skipped both when applying and when removing,
        // so the two directions stay symmetric.
        if (givenItem == null || givenItem.usePlatinumCost == true) { return; }
        givenItem.costStat.Modify(discountMod, givenStatus);
        // The price is recomputed after every cost-stat change so that the shown price follows the
        // modifier.
        givenItem.UpdatePrice();
    }
}
