/*
 * Manages the items an entity holds: a dictionary keyed by item ID, a separately kept count, and
 * two event delegates raised whenever an item is added or removed. AddItem attaches and activates
 * an item, and RemoveItem detaches and deactivates it. DropItem removes an item and then spawns it
 * as loot, and the two ClearInventory overloads remove many items at once without raising events.
 * The static helpers scan GameController.activePlayers so that game logic can query items across
 * all players. The shared currentItem field is set by RemoveItem and then read by DropItem right
 * after the call, so the two must stay in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Chaos.ArrayExtensions;
using Chaos.ListExtensions;
using UnityEngine;

public class Inventory
{
    /// <summary>
    /// Capacity used by IsFull and AddItem; it also sizes the reusable random-pick buffer.
    /// </summary>
    public const int MaxItemCount = 12;

    public delegate void ItemEventHandler(Item givenItem, bool givenStatus);

    public delegate void SingleEventHandler(Item givenItem);

    public delegate bool SkipConditional(Item givenItem);

    /// <summary>
    /// Kept in step by hand with itemDict: AddItem increments it, RemoveItem decrements it, and
    /// ClearInventory subtracts the number of removed IDs.
    /// </summary>
    private int count;

    private Entity parentEntity;

    public Dictionary<string, Item> itemDict;

    /// <summary>
    /// Scratch slot shared between RemoveItem and DropItem; DropItem reads destroyOnDrop from it
    /// after RemoveItem has set it.
    /// </summary>
    private Item currentItem;

    private string currentItemID = string.Empty;

    /// <summary>
    /// Invoked with true after an add and false after a remove, through AnnounceItemEvent.
    /// </summary>
    public ItemEventHandler inventoryChangeEventHandler;

    public SingleEventHandler itemAddEventHandler;

    /// <summary>
    /// Reused by GetRandomItem on every call; it is cleared first, so it holds no state between
    /// calls.
    /// </summary>
    private List<Item> tempRandList = new List<Item>(MaxItemCount);

    public Inventory(Entity newParentEntity)
    {
        parentEntity = newParentEntity;
        itemDict = new Dictionary<string, Item>();
    }

    public int Count
    {
        get
        {
            return count;
        }
    }

    public bool IsFull
    {
        get
        {
            // Uses the tracked count, not itemDict.Count, so it matches the dictionary only while
            // the two stay in step.
            return Count >= MaxItemCount;
        }
    }

    public int CursedCount
    {
        get
        {
            int cursedCount = 0;
            foreach (Item item in itemDict.Values)
            {
                if (item != null && item.isCursed)
                {
                    cursedCount++;
                }
            }
            return cursedCount;
        }
    }

    /// <summary>
    /// Returns the ID of the first NPC token found among active players, checked in array order, or
    /// an empty string when none holds one.
    /// </summary>
    public static string GetNpcTokenID()
    {
        string result = string.Empty;
        foreach (Player player in GameController.activePlayers)
        {
            if (player == null)
            {
                continue;
            }
            result = player.inventory.GetNpcTokenItemID();
            if (result != string.Empty)
            {
                break;
            }
        }
        return result;
    }

    public static bool EitherPlayerHasItem(string givenItemID)
    {
        foreach (Player player in GameController.activePlayers)
        {
            if (player != null && player.inventory.ContainsItem(givenItemID))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// With one or zero active players this returns false; null player slots are skipped and so do
    /// not count as missing the item.
    /// </summary>
    public static bool BothPlayersHaveItem(string givenItemID)
    {
        if (GameController.activePlayers.Length <= 1)
        {
            return false;
        }
        foreach (Player player in GameController.activePlayers)
        {
            if (player != null && !player.inventory.ContainsItem(givenItemID))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns the item's formatted extra info for the matching player, or an empty string if no
    /// such player holds the item.
    /// </summary>
    public static string GetExtraInfo(int givenPlayerID, string givenItemID)
    {
        foreach (Player player in GameController.activePlayers)
        {
            if (player != null && player.playerID == givenPlayerID && player.inventory.ContainsItem(givenItemID))
            {
                return player.inventory.GetItem(givenItemID).FormattedExtraInfo;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// If givenItemID belongs to any exclusivity group, the call first fails when any member of
    /// that group is held and cursed. Otherwise it drops every member of the group, and members
    /// that are not held just make DropItem return false. Because only the lists that contain
    /// givenItemID are touched, lists it is not in are left alone.
    /// </summary>
    public bool CheckForMutallyExclusiveItems(string givenItemID)
    {
        foreach (List<string> list in LootManager.mutuallyExclusiveItems)
        {
            if (list.Contains(givenItemID))
            {
                int i = 0;
                int count = list.Count;
                while (i < count)
                {
                    if (ContainsItem(list[i]) && itemDict[list[i]].isCursed)
                    {
                        return false;
                    }
                    i++;
                }
                int j = 0;
                int count2 = list.Count;
                while (j < count2)
                {
                    DropItem(list[j]);
                    j++;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// The change handler is invoked for both adds and removes; itemAddEventHandler is invoked on
    /// every call, whatever the status.
    /// </summary>
    public void AnnounceItemEvent(Item givenItem, bool status)
    {
        if (inventoryChangeEventHandler != null)
        {
            inventoryChangeEventHandler(givenItem, status);
        }
        if (itemAddEventHandler != null)
        {
            itemAddEventHandler(givenItem);
        }
    }

    /// <summary>
    /// True if the new item would finish its parent recipe once added to the held IDs, or if its
    /// parent group item, or any member of that group, is already held.
    /// </summary>
    public bool CheckItemCombine(Item newItem)
    {
        if (newItem.parentCombineID != string.Empty)
        {
            List<string> list = itemDict.Keys.ToList<string>();
            list.Add(newItem.ID);
            if (ItemRecipe.RecipeComplete(newItem.parentCombineID, list))
            {
                return true;
            }
        }
        if (newItem.parentGroupID != string.Empty && (itemDict.ContainsKey(newItem.parentGroupID) || (GroupItemManager.groupsDict.ContainsKey(newItem.parentGroupID) && GroupItemManager.groupsDict[newItem.parentGroupID].Any((string x) => itemDict.Keys.Any((string y) => y == x)))))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Order matters: the item is taken off Player.newItems before any check, so this happens even
    /// when the add is rejected. Duplicates and blocked exclusivity groups are rejected next. On a
    /// full inventory the add still goes ahead if the item combines or ignoreMax is set. Otherwise
    /// DropItem("") must free a slot, and because of short-circuiting it is only called when the
    /// first three conditions hold.
    /// </summary>
    public bool AddItem(Item givenItem, bool showNotice = false, bool ignoreMax = false)
    {
        currentItemID = givenItem.ID;
        Player.newItems[givenItem.category].Remove(currentItemID);
        if (ContainsItem(currentItemID))
        {
            return false;
        }
        if (!CheckForMutallyExclusiveItems(currentItemID))
        {
            return false;
        }
        if (itemDict.Count >= MaxItemCount && !CheckItemCombine(givenItem) && !ignoreMax && !DropItem(string.Empty))
        {
            return false;
        }
        // The parent entity must be set before SetParentSkillCategory and Activate, since both
        // read it.
        givenItem.parentEntity = parentEntity;
        givenItem.SetParentSkillCategory();
        itemDict[currentItemID] = givenItem;
        givenItem.Activate();
        if (showNotice && parentEntity is Player)
        {
            ((Player)parentEntity).newItemNoticeUI.Display(TextManager.GetItemName(currentItemID), IconManager.GetItemIcon(currentItemID), null, false, false, false, true);
            if (givenItem.isCursed)
            {
                SoundManager.PlayAudio("BuyCursedRelic", 1f, false, -1f, -1f);
            }
            else
            {
                SoundManager.PlayAudio("Powerup", 1f, false, -1f, -1f);
            }
            if (givenItem.isCursed)
            {
                PoolManager.GetPoolItem<ParticleEffect>("CursedAuraBurstEffect").Play(null, parentEntity.transform.position, null, null, null, null, 0f, false);
            }
        }
        // The count is raised and the event announced only after activation, so listeners see an
        // active item.
        count++;
        AnnounceItemEvent(givenItem, true);
        if (givenItem.isCursed)
        {
            AchievementManager.UnlockAchievement(Achievement.HoldFourCursed, false);
        }
        return true;
    }

    public bool AddItem(string givenItemID, bool showNotice = false, bool ignoreMax = false)
    {
        // Unknown IDs return false before CreateItem, which would otherwise fail on the missing
        // dictionary key.
        return LootManager.completeItemDict.ContainsKey(givenItemID) && AddItem(Item.CreateItem(givenItemID), showNotice, ignoreMax);
    }

    /// <summary>
    /// Cursed items are refused with error audio unless forceOverride is set; a removed item is
    /// deactivated and fully detached before the event is raised.
    /// </summary>
    public bool RemoveItem(string givenItemID, bool forceOverride = false, bool showNotice = false)
    {
        if (!ContainsItem(givenItemID))
        {
            return false;
        }
        currentItem = itemDict[givenItemID];
        if (!forceOverride && currentItem.isCursed)
        {
            SoundManager.PlayErrorAudio();
            return false;
        }
        if (showNotice && parentEntity is Player)
        {
            ((Player)parentEntity).newItemNoticeUI.Display(TextManager.GetItemName(givenItemID), IconManager.GetItemIcon(givenItemID), null, false, false, false, false);
        }
        currentItem.Deactivate();
        currentItem.parentEntity = null;
        currentItem.parentPlayer = null;
        currentItem.parentSkillCategory = string.Empty;
        itemDict.Remove(givenItemID);
        count--;
        AnnounceItemEvent(currentItem, false);
        return true;
    }

    /// <summary>
    /// Dropping is refused outright in the PlayerRoom and Hub scenes. With an empty ID it drops the
    /// first non-cursed held item that RemoveItem accepts. Otherwise it drops the named item. The
    /// loot copy is spawned only when destroyOnDrop is false.
    /// </summary>
    public bool DropItem(string givenItemID = "")
    {
        string a = Application.loadedLevelName;
        if (a == "PlayerRoom" || a == "Hub")
        {
            return false;
        }
        if (givenItemID == string.Empty)
        {
            // GetItemIDList returns a copy of the keys, so removing from itemDict inside this loop
            // does not break the enumeration.
            foreach (string text in GetItemIDList())
            {
                currentItem = itemDict[text];
                if (!(currentItem == null) && !currentItem.isCursed)
                {
                    if (RemoveItem(text, false, false))
                    {
                        if (!currentItem.destroyOnDrop)
                        {
                            LootManager.DropItem(parentEntity.transform.position, 1, text, false, 0.1f);
                        }
                        return true;
                    }
                }
            }
        }
        else if (RemoveItem(givenItemID, false, false))
        {
            // currentItem here was set by the RemoveItem call just above.
            if (!currentItem.destroyOnDrop)
            {
                LootManager.DropItem(parentEntity.transform.position, 1, givenItemID, false, 0.1f);
            }
            return true;
        }
        return false;
    }

    public List<string> GetItemIDList()
    {
        return new List<string>(itemDict.Keys);
    }

    public bool ContainsItem(string givenItemID)
    {
        return itemDict.ContainsKey(givenItemID);
    }

    public Item GetItem(string givenItemID)
    {
        return this.ContainsItem(givenItemID) ? itemDict[givenItemID] : null;
    }

    /// <summary>
    /// Among the available resurrect items, the one with the lowest priority value wins; on a tie
    /// the first one found is kept.
    /// </summary>
    public ResurrectItem GetResurrectItem()
    {
        ResurrectItem result = null;
        foreach (Item item in this.itemDict.Values)
        {
            ResurrectItem resurrectItem = item as ResurrectItem;
            if (resurrectItem != null && resurrectItem.IsAvailable && (result == null || result.priority > resurrectItem.priority))
            {
                result = resurrectItem;
            }
        }
        return result;
    }

    public string GetNpcTokenItemID()
    {
        foreach (Item item in itemDict.Values)
        {
            if (item != null && item is NpcTokenItem)
            {
                return item.ID;
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Each keep flag protects the items that have its property. For example, keepCursed set to
    /// true leaves cursed items in place, and keepRecipe keeps items with a non-empty
    /// parentCombineID. Removed items are deactivated and detached, but no change event is raised.
    /// </summary>
    public void ClearInventory(bool keepHubOnly = false, bool keepCursed = false, bool keepCombine = false, bool keepRecipe = false)
    {
        // IDs are collected first and removed after the loop, because removing from a Dictionary
        // while enumerating its Values throws InvalidOperationException.
        List<string> list = new List<string>();
        foreach (Item item in itemDict.Values)
        {
            if (item != null && (!keepHubOnly || !item.hubOnly) && (!keepCursed || !item.isCursed) && (!keepCombine || !item.combineOnly) && (!keepRecipe || !(item.parentCombineID != string.Empty)))
            {
                list.Add(item.ID);
                if (item.isGroupItem)
                {
                    (item as GroupItem).HandleDrop(true);
                }
                item.Deactivate();
                item.parentEntity = null;
                item.parentPlayer = null;
                item.parentSkillCategory = string.Empty;
            }
        }
        int i = 0;
        int removeCount = list.Count;
        while (i < removeCount)
        {
            itemDict.Remove(list[i]);
            i++;
        }
        count -= list.Count;
    }

    /// <summary>
    /// The conditional returns true for items that should be kept; a null conditional removes
    /// nothing.
    /// </summary>
    public void ClearInventory(SkipConditional GivenConditional)
    {
        List<string> list = new List<string>();
        foreach (Item item in itemDict.Values)
        {
            if (item != null && GivenConditional != null && !GivenConditional(item))
            {
                list.Add(item.ID);
                item.Deactivate();
                item.parentEntity = null;
                item.parentPlayer = null;
                item.parentSkillCategory = string.Empty;
            }
        }
        int i = 0;
        int removeCount = list.Count;
        while (i < removeCount)
        {
            itemDict.Remove(list[i]);
            i++;
        }
        count -= list.Count;
    }

    /// <summary>
    /// Returns null when empty. With excludeCursed set it picks only among non-cursed items, and it
    /// also returns null when every held item is cursed.
    /// </summary>
    public Item GetRandomItem(bool excludeCursed = true)
    {
        if (count == 0)
        {
            return null;
        }
        if (!excludeCursed)
        {
            return itemDict.Values.ToArray<Item>().GetRandomValue(0, -1);
        }
        tempRandList.Clear();
        foreach (Item item in itemDict.Values)
        {
            if (!item.isCursed)
            {
                tempRandList.Add(item);
            }
        }
        return (tempRandList.Count != 0) ? tempRandList.GetRandomValue(0) : null;
    }
}
