/*
 * Two combined locators. ExitRoomLocatorItem is a cursed exit compass that absorbs the item-store,
 * skill-store and misc locators and adds their compass types to its own. It takes them both from
 * the player's inventory and from the locator group item. Once all three are found, it replaces
 * itself with PerfectRoomLocatorItem. Both items activate every type in their set on each load and
 * set Level.compassTriggered, and both swap in the current Level.miscType.
 */
using System;
using System.Collections.Generic;

public class ExitRoomLocatorItem : RoomLocatorItem
{
    public static string staticID = "ExitRoomLocatorItem";
    /// <summary>
    /// Compass types activated on load; it starts with Exit and grows as keys are absorbed.
    /// </summary>
    private HashSet<Compass.CompassIndicatorType> compassSet;
    /// <summary>
    /// Item IDs whose addition to the inventory triggers a new absorb pass.
    /// </summary>
    private HashSet<string> keyIDSet;
    private bool itemFound;
    private bool skillFound;
    private bool miscFound;
    /// <summary>
    /// Holds the misc type added on the previous load so it can be swapped out; the initial value
    /// is removed only if that type is in the set.
    /// </summary>
    private Compass.CompassIndicatorType lastMiscType = Compass.CompassIndicatorType.CursedStore;

    public ExitRoomLocatorItem() : base(staticID, Compass.CompassIndicatorType.Exit)
    {
        isCursed = true;
        useSimpleInfo = true;
        compassSet = new HashSet<Compass.CompassIndicatorType>() { Compass.CompassIndicatorType.Exit };
        keyIDSet = new HashSet<string>() { ItemStoreLocatorItem.staticID, SkillStoreLocatorItem.staticID, MiscRoomLocatorItem.staticID };
    }

    protected override string ExtraInfo
    {
        get
        {
            // One line per absorbed locator name; with none found the text is empty.
            return (itemFound == true ? $"+ {TextManager.GetItemName(ItemStoreLocatorItem.staticID)}\n" : string.Empty) +
                   (skillFound == true ? $"+ {TextManager.GetItemName(SkillStoreLocatorItem.staticID)}\n" : string.Empty) +
                   (miscFound == true ? $"+ {TextManager.GetItemName(MiscRoomLocatorItem.staticID)}" : string.Empty);
        }
    }

    public override void SetEventHandlers(bool givenStatus)
    {
        // The base skips its own load subscription when it creates the group, which is removed
        // below, so this item subscribes itself as well.
        base.SetEventHandlers(givenStatus);

        // Both subscriptions are removed before being re-added, so repeated activation never
        // doubles them.
        parentEntity.inventory.inventoryChangeEventHandler -= OnInventoryChange;
        GameController.loadingScreen.loadCompleteEventHandlers -= OnLoadComplete;
        if (givenStatus == true)
        {
            GameController.loadingScreen.loadCompleteEventHandlers += OnLoadComplete;
            parentEntity.inventory.inventoryChangeEventHandler += OnInventoryChange;
            // Group contents are absorbed first and then loose locators, and either step can
            // complete the set at once.
            CheckGroupItem();
            AbsorbAllKeys();
        }
    }

    public override void OnLoadComplete()
    {
        // Set unconditionally, so any single-type locator that handles the same load afterwards
        // skips it.
        Level.compassTriggered = true;
        if (miscFound == true)
        {
            // The misc type is only tracked once the misc locator has been absorbed; the previous
            // load's type is replaced by this level's.
            compassSet.Remove(lastMiscType);
            compassSet.Add(Level.miscType);
            lastMiscType = Level.miscType;
        }
        foreach (Compass.CompassIndicatorType currentType in compassSet)
        {
            ActivateCompass(currentType);
        }
    }

    private void OnInventoryChange(Item givenItem, bool givenStatus)
    {
        // Only additions of one of the three key IDs trigger absorption; removals are ignored.
        if (givenStatus == true && givenItem != null && keyIDSet.Contains(givenItem.ID) == true)
        {
            AbsorbAllKeys();
        }
    }

    private void CheckGroupItem()
    {
        if (parentEntity.inventory.ContainsItem(RoomLocatorGroupItem.staticID) == true)
        {
            // The group's inventory is emptied of locators before HandleDrop(true) and the group's
            // removal.
            GroupItem foundGroupItem = parentEntity.inventory.GetItem(RoomLocatorGroupItem.staticID) as GroupItem;
            CheckInventory(foundGroupItem.itemInven);
            foundGroupItem.HandleDrop(true);
            parentEntity.inventory.RemoveItem(foundGroupItem.ID, true, false);
        }
    }

    private void CheckInventory(Inventory givenInven)
    {
        if (givenInven == null) { return; }
        if (givenInven.ContainsItem(ItemStoreLocatorItem.staticID) == true)
        {
            givenInven.RemoveItem(ItemStoreLocatorItem.staticID, true, true);
            compassSet.Add(Compass.CompassIndicatorType.ItemMerchant);
            itemFound = true;
        }

        if (givenInven.ContainsItem(SkillStoreLocatorItem.staticID) == true)
        {
            givenInven.RemoveItem(SkillStoreLocatorItem.staticID, true, true);
            compassSet.Add(Compass.CompassIndicatorType.SpellMerchant);
            skillFound = true;
        }

        if (givenInven.ContainsItem(MiscRoomLocatorItem.staticID) == true)
        {
            givenInven.RemoveItem(MiscRoomLocatorItem.staticID, true, true);
            // No compass type is added here, because the misc type is only known at load and is
            // added in OnLoadComplete.
            miscFound = true;
        }
    }

    private void AbsorbAllKeys()
    {
        CheckInventory(parentEntity.inventory);

        // The three flags persist on this instance, so the keys can be collected over several
        // passes.
        if (itemFound == true && skillFound == true && miscFound == true)
        {
            parentEntity.inventory.AddItem(PerfectRoomLocatorItem.staticID, false, true);
            parentEntity.inventory.RemoveItem(staticID, true, true);
        }
    }
}

// =====================================
public class PerfectRoomLocatorItem : RoomLocatorItem
{
    public static string staticID = "PerfectRoomLocatorItem";

    private HashSet<Compass.CompassIndicatorType> compassSet;
    private Compass.CompassIndicatorType lastMiscType = Compass.CompassIndicatorType.CursedStore;

    public PerfectRoomLocatorItem() : base(staticID, Compass.CompassIndicatorType.Exit)
    {
        // parentCombineID is cleared because the base constructor set it to this item's own ID;
        // clearing parentGroupID keeps it out of the locator group.
        combineOnly = true;
        parentCombineID = string.Empty;
        parentGroupID = string.Empty;
        // Exit and both merchants are always shown, and the misc type is swapped in on each load.
        compassSet = new HashSet<Compass.CompassIndicatorType>() { Compass.CompassIndicatorType.Exit, Compass.CompassIndicatorType.ItemMerchant, Compass.CompassIndicatorType.SpellMerchant };
    }

    public override void OnLoadComplete()
    {
        Level.compassTriggered = true;
        // If the previous level's misc type was A and this one's is B, A is removed and B added,
        // so old misc indicators are not reactivated.
        compassSet.Remove(lastMiscType);
        compassSet.Add(Level.miscType);
        lastMiscType = Level.miscType;
        foreach (Compass.CompassIndicatorType currentType in compassSet)
        {
            ActivateCompass(currentType);
        }
    }
}
