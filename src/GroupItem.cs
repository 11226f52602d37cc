/*
 * Base for items that absorb their member items. While active, every addition to the player's
 * inventory triggers a pass that moves each listed child in GroupItemManager.groupsDict for this
 * ID out of the player's inventory into a private inventory. Events from that private inventory
 * are re-announced through the player's. Deactivating drops or discards the stored children. The
 * info text is rebuilt only after membership changes.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroupItem : Item
{
    /// <summary>
    /// Created on the first SetStatus call and tied to the parent player.
    /// </summary>
    public Inventory itemInven;
    
    private bool updateInfoStr = true;
    
    private string infoStr = string.Empty;
    
    public GroupItem() 
    {
        combineOnly = true;
        isGroupItem = true;
        destroyOnDrop = true;
        useSimpleInfo = true;
    }
    
    public int Count
    {
        get
        {
            return itemInven.Count;
        }
    }

    public string InfoStr
    {
        get
        {
            // The cached list is rebuilt only when grouping or dropping has marked it stale.
            if (updateInfoStr)
            {
                updateInfoStr = false;

                infoStr = string.Empty;

                if (GroupItemManager.groupsDict.ContainsKey(ID))
                {
                    foreach (string childID in GroupItemManager.groupsDict[ID])
                    {
                        if (itemInven.ContainsItem(childID))
                        {
                            infoStr += "+ " + TextManager.GetItemName(childID) + "\n";
                        }
                    }
                }
            }

            return infoStr;
        }
    }

    protected override string ExtraInfo
    {
        get
        {
            return InfoStr;
        }
    }

    public string CompletionProgStr
    {
        get
        {
            // For a group of 4 with 2 held this gives "  (2/4)", with all 4 held " ★", and for an
            // ID not in groupsDict an empty string.
            return GroupItemManager.groupsDict.ContainsKey(ID) ? (GroupItemManager.groupsDict[ID].Count == itemInven.Count ? " ★" : "  (" + itemInven.Count + "/" + GroupItemManager.groupsDict[ID].Count + ")") : string.Empty;
        }
    }

    public override void Activate()
    {
        SetStatus(true);
    }
    
    public override void Deactivate()
    {
        SetStatus(false);
    }

    public virtual void SetStatus(bool givenStatus) 
    {
        if (!SetParentAsPlayer())
        {
            return;
        }

        if (itemInven == null)
        {
            itemInven = new Inventory(parentPlayer);
        }

        // Both handlers are removed before any re-adding, so repeated activation never subscribes
        // twice.
        parentPlayer.inventory.inventoryChangeEventHandler -= HandleGrouping;
        itemInven.inventoryChangeEventHandler -= OnInternalInvenChange;
        
        if (givenStatus)
        {
            parentPlayer.inventory.inventoryChangeEventHandler += HandleGrouping;
            itemInven.inventoryChangeEventHandler += OnInternalInvenChange;
            // Runs one pass right away, so children the player already holds are absorbed when the
            // group activates.
            HandleGrouping(null, true);
        }
        else
        {
            HandleDrop();
        }
    }

    public virtual void OnInternalInvenChange(Item givenItem, bool givenStatus)
    {
        parentPlayer.inventory.AnnounceItemEvent(givenItem, givenStatus);
    }
    
    public virtual void HandleGrouping(Item givenItem, bool givenStatus)
    {
        // Only additions trigger grouping; removals are ignored.
        if (!givenStatus || !GroupItemManager.groupsDict.ContainsKey(ID))
        {
            return;
        }
        
        foreach (string childID in GroupItemManager.groupsDict[ID])
        {
            if (parentPlayer.inventory.ContainsItem(childID))
            {
                // The child always leaves the player's inventory, but it is stored only if the
                // group does not already have it, so duplicates are taken without being kept.
                parentPlayer.inventory.RemoveItem(childID, false, false);

                // If internal group inventory does not have this child yet
                if (!itemInven.ContainsItem(childID))
                {
                    itemInven.AddItem(childID, false, false);
                    updateInfoStr = true;
                }
            }
        }
    }

    public virtual void HandleDrop(bool ignoreDrop = false)
    {
        if (!GroupItemManager.groupsDict.ContainsKey(ID))
        {
            return;
        }
        
        updateInfoStr = true;

        // Children are dropped into the world only when ignoreDrop is false and the player is
        // alive. Otherwise the clear below simply discards them.
        if (!ignoreDrop && !parentPlayer.IsDead)
        {
            string curItemID = string.Empty;
            List<string> itemIDList = itemInven.GetItemIDList();

            for (int i = itemIDList.Count - 1; i >= 0; i--)
            {
                curItemID = itemIDList[i];
                itemInven.DropItem(itemIDList[i]);
            }
        }
        
        itemInven.ClearInventory(false, false, false, false);
    }
}
