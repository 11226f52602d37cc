/*
 * Cursed item that swaps the player's non-kept items for fresh loot and rewards held cursed items
 * with stat bonuses. Activation recolours the outfit and replaces every item IsKeptItem rejects
 * with a loot-manager pick. It then sets health and move-speed modifiers from the cursed count.
 * After that, each added item either starts another replacement pass or, if kept, refreshes the
 * modifiers. Deactivation restores the outfit colour, unsubscribes and removes both modifiers.
 */
using System;
using UnityEngine;

public class ReplaceNonCursedRelics : Item
{
    private NumVarStatMod hpMod;
    private NumVarStatMod spdMod;
    private Inventory currentInv;
    public static string staticID = "ReplaceNonCursedRelics";

    /// <summary>
    /// Static, so every instance shares it; it is applied as an override through
    /// SetPlayerOutfitColor.
    /// </summary>
    private static NumVarStatMod outfitPaletteMod = new NumVarStatMod(staticID, 21, 3, VarStatModType.Override, false);

    public ReplaceNonCursedRelics()
    {
        ID = staticID;
        category = Item.Category.Misc;
        isCursed = true;
        hpMod = new NumVarStatMod(ID, 0, 10);
        // Both modifiers start at zero, and SetModStatus fills in their values before applying
        // them.
        spdMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Multiplicative, false);
    }

    protected override string ExtraInfo
    {
        get
        {
            // The health bonus is cast to a whole number, e.g. 5 counted items show "+ 50 | "
            // followed by the percentage string for a 0.1 speed modifier.
            return $"+ {(int)hpMod.modValue} | {PercentToStr(spdMod, "+")}";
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
        if (SetParentAsPlayer() == false) { return; }

        SetOutfitStatus(givenStatus);

        // The inventory is cached so that unsubscribing, the handler and IsKeptItem all work on
        // the same inventory.
        currentInv = parentPlayer.inventory;
        currentInv.itemAddEventHandler -= OnInventoryChange;
        if (givenStatus == true)
        {
            ReplaceItems();
            currentInv.itemAddEventHandler += OnInventoryChange;
        }
        else
        {
            SetModStatus(false);
        }
    }

    private void OnInventoryChange(Item givenItem)
    {
        // At 12 or more cursed items the handler does nothing, and the bonuses stay at their
        // capped value.
        if (currentInv.CursedCount >= 12) { return; }
        if (IsKeptItem(givenItem) == false)
        {
            ReplaceItems();
        }
        else
        {
            // A kept item triggers no replacement; it only re-derives the bonuses from the current
            // cursed count.
            SetModStatus(true, currentInv.CursedCount);
        }
    }

    private void ReplaceItems()
    {
        int itemCount = 0;

        foreach (Item currentItem in currentInv.itemDict.Values)
        {
            // Combine-only items that are not in DoctorNpc.itemList are marked cursed first, so
            // they count toward CursedCount and survive the clear.
            if (IsTrueCombineOnly(currentItem))
            {
                currentItem.isCursed = true;
            }
            if (IsKeptItem(currentItem) == true) { continue; }

            // A group item counts as all of its contents, and HandleDrop(true) is called on it
            // before the inventory is cleared.
            if (currentItem.isGroupItem)
            {
                itemCount += (currentItem as GroupItem).Count;
                (currentItem as GroupItem).HandleDrop(true);
            }
            else
            {
                itemCount++;
            }
        }

        // The rejected items are removed in one call after the loop, so itemDict is not changed
        // while it is being enumerated.
        currentInv.ClearInventory(IsKeptItem);
        // Replaced items count toward the bonus together with the kept cursed items, e.g. 4 cursed
        // plus 3 replaced gives 7, so +70 health and a 0.14 speed modifier.
        SetModStatus(true, currentInv.CursedCount + itemCount);

        string currentID;
        // Allows three extra attempts in total for picks that are empty or already owned; after
        // that, a failed pick uses up its slot.
        int backupSpawningCount = 3;
        for (int i = 0; i < itemCount; i++)
        {
            // Stops once the inventory holds 12 items, so some replacement slots can go unused.
            if (currentInv.Count >= 12) { break; }

            currentID = LootManager.GetAvailableItemID(1f);
            if (currentID != string.Empty && currentInv.ContainsItem(currentID) == false)
            {
                currentInv.AddItem(currentID, true, false);
            }
            else
            {
                if (backupSpawningCount > 0)
                {
                    backupSpawningCount--;
                    // Decrementing i retries the same slot, e.g. with itemCount 2 and one
                    // duplicate pick the loop body runs three times.
                    --i;
                }
            }
        }
    }

    private bool IsKeptItem(Item givenItem)
    {
        return (givenItem == null) ||                                                                   // Is null item
               (givenItem.isCursed == true) ||                                                          // Is a cursed item
               (IsTrueCombineOnly(givenItem) == true) ||                                                // Is a "real" combine only item
               (ItemRecipe.RecipeExists(givenItem.ID) == true) ||                                       // Is a base combine recipe item
               (ItemRecipe.RecipeExists(givenItem.parentCombineID) == true &&
                currentInv.ContainsItem(ItemRecipe.GetMissingRecipeItem(givenItem.ID, true)) == true);  // Is partially collected recipe of a cursed item
    }

    private bool IsTrueCombineOnly(Item givenItem)
    {
        return (givenItem != null &&
                givenItem.combineOnly == true &&
                givenItem.isGroupItem == false &&
                DoctorNpc.itemList.Contains(givenItem.ID) == false);
    }

    private void SetModStatus(bool givenStatus, int givenCount = 0)
    {
        if (givenStatus == true)
        {
            // The cap of 12 limits the bonus to +120 health and a 0.24 speed modifier.
            givenCount = Mathf.Min(givenCount, 12);
            hpMod.modValue = givenCount * 10;
            spdMod.modValue = givenCount * 0.02f;
        }

        parentPlayer.health.healthStat.Modify(hpMod, givenStatus);
        parentPlayer.movement.moveSpeedStat.Modify(spdMod, givenStatus);
    }

    private void SetOutfitStatus(bool givenStatus)
    {
        if (parentPlayer == null || parentPlayer.spriteRenderer == null || parentPlayer.playerMarker == null) { return; }
        parentPlayer.SetPlayerOutfitColor(outfitPaletteMod, givenStatus);
    }
}
