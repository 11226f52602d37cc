/*
 * Store offer that picks the item it sells when it starts and handles buying it, in three modes
 * set by usePlatinumCost and cursedOnly: a platinum unlock, a platinum-priced cursed offer, and
 * ordinary or cursed offers paid through base.Buy. Static lists and flags shared by all offers
 * track the items on display, open cursed offers and one-time events until ResetSpawnedItems
 * clears them. An offer whose ID comes out empty destroys itself before registering. Buy checks
 * the mode's conditions, charges, grants the item and, for platinum unlocks and the restock item,
 * places a fresh offer in the same spot.
 */
using Chaos;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemStoreItem : StoreItem
{
    private string itemID = string.Empty;
    private static GameObject prefab;

    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Items/ItemStoreItem.prefab"));

    public string ID => itemID;

    /// <summary>
    /// Later offers read these in Start; until cleared, IDs from earlier offers stay excluded, and
    /// the mimic spawn, the purchase voice line and the boss-rush item count as used.
    /// </summary>
    public static void ResetSpawnedItems()
    {
        currentItemIDs.Clear();
        currentItems.Clear();
        cursedItems.Clear();
        mimiSpawned = false;
        audioPlayed = false;
        brdtSpawned = false;
    }

    public override void Start()
    {
        base.Start();
        if (descText != null && canvasBG != null)
        {
            // The background is stretched to 1.12 times the description text's x scale, e.g. a
            // text scale of 1 gives 1.12.
            canvasBG.transform.localScale = new Vector3(descText.transform.localScale.x * 1.12f, canvasBG.transform.localScale.y, 1f);
        }
        transform.Find("ItemShadow").GetComponent<SortSpriteLayer>().yValueOffset = transform.GetComponent<SortSpriteLayer>().yValueOffset;
        if (usePlatinumCost)
        {
            if (cursedOnly)
            {
                // Once a platinum cursed offer has been bought, any further one destroys itself at
                // once.
                if (HubEventHandler.cursePurchased)
                {
                    if (priceMarker != null)
                        priceMarker.SetText("x");
                    Destroy(gameObject);
                    return;
                }
                // The ID remembered by a platinum cursed purchase is reused once and then cleared,
                // so later offers draw a new item.
                if (lastUsedCursedHubItemID != string.Empty)
                {
                    itemID = lastUsedCursedHubItemID;
                    lastUsedCursedHubItemID = string.Empty;
                    LootManager.RemoveIDFromAvailableList(itemID);
                }
                else
                {
                    itemID = LootManager.GetAvailableItemID(1f, true);
                }
                PoolManager.GetPoolItem<CursedAura>("CursedAura").Play(gameObject, new Vector3(0f, -0.25f, 0f));
                EnableCursedLight();
                cursedItems.Add(this);
            }
            else
            {
                itemID = LootManager.GetLockedItemID();
                // A locked ID already on display is dropped, which later makes this offer destroy
                // itself rather than show a duplicate.
                if (currentItemIDs.Contains(itemID)) itemID = string.Empty;
            }
        }
        else if (cursedOnly)
        {
            // On the first stage of tier 0 in boss rush, the DoubleTrouble item is offered once
            // per reset and removed from the available pool.
            if (Level.isBossRushMode && !brdtSpawned && GameController.tierCount == 0 && GameController.stageCount == 1)
            {
                brdtSpawned = true;
                itemID = DoubleTrouble.staticID;
                LootManager.RemoveIDFromAvailableList(itemID);
            }
            else
            {
                itemID = GetCombinedID(true);
            }
            if (itemID == string.Empty)
            {
                itemID = LootManager.GetAvailableItemID(1f, false);
            }
            PoolManager.GetPoolItem<CursedAura>("CursedAura").Play(gameObject, new Vector3(0f, -0.25f, 0f));
            EnableCursedLight();
            cursedItems.Add(this);
        }
        else
        {
            itemID = GetCombinedID(false);
            if (itemID == string.Empty)
            {
                itemID = LootManager.GetAvailableItemID(-1f, false);
            }
        }
        if (!usePlatinumCost && !cursedOnly && !disableMarkerOffset)
        {
            priceMarker.OffsetSortValue(priceMarkerYOffset);
        }
        // Any branch can end with no ID; such an offer shows "x" and removes itself before joining
        // the shared lists or being announced.
        if (itemID == string.Empty)
        {
            CurrentOverheadPrompt = null;
            priceMarker.SetText("x");
            if (gameObject != null)
                Destroy(gameObject);
            return;
        }
        itemSpriteRenderer.sprite = IconManager.GetItemIcon(itemID);
        itemText.text = TextManager.GetItemName(itemID);
        if (descText != null)
        {
            descText.text = TextManager.GetItemDescription(itemID, -1);
        }
        overheadPromptHeight = 1f;
        if (usePlatinumCost)
        {
            // Cursed platinum offers always cost 25; others cost their platinum price but at least
            // 10, e.g. a price of 6 becomes 10.
            costStat.Initialize(cursedOnly ? CursedPlatCost : Mathf.Max(10, LootManager.GetPlatPrice(itemID)), true);
            topText.text = string.Empty;
        }
        else
        {
            costStat.Initialize(LootManager.GetPrice(itemID), true);
            // Only non-cursed offers can go on sale, each with probability saleChance.
            isOnSale = !cursedOnly && UnityEngine.Random.value < saleChance;
            if (isOnSale)
            {
                costStat.AddMod(StoreItem.SaleMod);
                topText.color = saleColor;
                topText.text = TextManager.GetUIText("storeItem-sale");
            }
            else
            {
                topText.text = string.Empty;
            }
        }
        // A free cursed offer hides its price marker; the SetText below still runs on it.
        if (cursedOnly && Cost == 0)
        {
            priceMarker.gameObject.SetActive(false);
        }
        priceMarker.SetText(Cost.ToString());
        // Registration comes last, so only offers that finished setup block duplicate IDs and are
        // closed by curse purchases.
        currentItems.Add(this);
        currentItemIDs.Add(itemID);
        AnnounceSpawnEvent();
    }

    public void PlayDenyBuyEffects()
    {
        SoundManager.PlayAudio("MenuError", 1f, false);
        if (parentNpc != null)
        {
            parentNpc.PlayEmote(EmoteType.No);
        }
    }

    /// <summary>
    /// inRun false records the purchase on HubEventHandler and remembers the ID for the next
    /// platinum cursed offer; in both cases every other open cursed offer is closed, so one cursed
    /// item is taken per set.
    /// </summary>
    private void CurseBuyEvent(bool inRun = true)
    {
        SoundManager.PlayAudio("CursedMerchant0", 1f, false);
        if (inRun)
        {
            RunData.miscCursedStoreFound = true;
        }
        else
        {
            HubEventHandler.cursePurchased = true;
            lastUsedCursedHubItemID = itemID;
        }
        foreach(ItemStoreItem item in cursedItems)
        {
            if (item != null && item.transform != null && item != this && item.gameObject != null)
            {
                if (item.priceMarker != null)
                    item.priceMarker.SetText("x");
                Destroy(item.gameObject);
            }
        }
    }

    private bool BuyWithPlat()
    {
        // The balance is checked before withdrawing, so a refused purchase leaves the wallet
        // untouched.
        if (Player.platWallet.balance < Cost)
        {
            SoundManager.PlayAudio("MenuError", 1f, false);
            if (parentNpc != null)
            {
                parentNpc.PlayEmote(EmoteType.No);
            }
            return false;
        }
        Player.platWallet.Withdraw(Cost);
        SoundManager.PlayAudio("MenuBuy", 1f, false);
        CurrentOverheadPrompt = null;
        priceMarker.SetText("x");
        return true;
    }

    public override bool Buy(Player player)
    {
        // Platinum cursed: refused if the item is owned or the inventory is full, then charged,
        // then added.
        if (usePlatinumCost && cursedOnly)
        {
            if (player.inventory.ContainsItem(itemID) || player.inventory.IsFull)
            {
                PlayDenyBuyEffects();
                return false;
            }
            if (!this.BuyWithPlat())
            {
                return false;
            }
            if (!player.inventory.AddItem(Item.CreateItem(itemID)))
            {
                PlayDenyBuyEffects();
                return false;
            }
            CurseBuyEvent(false);
        }
        else if (usePlatinumCost)
        {
            if (!this.BuyWithPlat())
            {
                return false;
            }
            Item.IsUnlocked(itemID, true);
            GameController.unlockNotifier.Notify(itemID, UnlockNotifier.NoticeType.Relic);
            // Records the unlocked item under its category in the new-items lists; the first
            // unlock after a reset also runs SpawnMimi.
            Player.newItems[LootManager.completeItemDict[itemID].category].Add(itemID);
            if (!mimiSpawned)
            {
                mimiSpawned = true;
                SpawnMimi();
            }
        }
        else
        {
            // Refused once the player holds 12 cursed items; the checks below run in order and
            // stop at the first failure: already owned, base.Buy, then adding the item.
            if (player.inventory.CursedCount >= 12)
            {
                PlayDenyBuyEffects();
                return false;
            }
            if (player.inventory.ContainsItem(itemID) || !base.Buy(player) || !player.inventory.AddItem(Item.CreateItem(itemID)))
            {
                PlayDenyBuyEffects();
                return false;
            }
            if (cursedOnly)
            {
                CurseBuyEvent();
            }
            else
            {
                RunData.reqItemStoreFound = true;
            }
        }
        if (!cursedOnly && !audioPlayed)
        {
            audioPlayed = true;
            SoundManager.PlayAudio(Globals.RandBool ? "Artisan0" : "Artisan1", 1f, false);
        }
        // && binds tighter than ||, so this means a platinum unlock, or the restock item in any
        // mode; the fresh offer copies this one's mode and layout and picks its own item in Start.
        if (usePlatinumCost && !cursedOnly || itemID == StoreRestock.staticID)
        {
            ItemStoreItem newInstance = Globals.ChaosInst<ItemStoreItem>(ItemStoreItem.Prefab, transform.parent, transform.position);
            newInstance.usePlatinumCost = usePlatinumCost;
            newInstance.cursedOnly = cursedOnly;
            newInstance.priceMarkerYOffset = priceMarkerYOffset;
            if (transform.GetComponent<SortSpriteLayer>() != null)
            {
                newInstance.GetComponent<SortSpriteLayer>().yValueOffset = transform.GetComponent<SortSpriteLayer>().yValueOffset;
            }
            newInstance.parentNpc = parentNpc;
            if (priceMarker != null && priceMarker.gameObject != null)
            {
                Destroy(priceMarker.gameObject);
            }
        }
        if (parentNpc != null)
        {
            parentNpc.PlayDefaultEmote();
        }
        if (gameObject != null)
            Destroy(gameObject);
        return true;
    }

    public void EnableCursedLight()
    {
        if (lightAux == null)
        {
            return;
        }
        lightAux.enabled = true;
        lightAux.color = new Color32(92, 0, 0, 255);
        lightAux.intensity = 4f;
        lightAux.range = 3f;
        lightAux.transform.position = new Vector3(lightAux.transform.position.x, lightAux.transform.position.y, -0.5f);
    }

    public delegate void SpawnEventHandler(ItemStoreItem item);

    /// <summary>
    /// Static multicast delegate that AnnounceSpawnEvent calls for each offer that finished setup,
    /// so subscribers hear about every offer.
    /// </summary>
    public static SpawnEventHandler spawnEventHandlers;

    public void AnnounceSpawnEvent()
    {
        if (spawnEventHandlers != null)
            spawnEventHandlers(this);
    }

    /// <summary>
    /// Runs with probability 0.03, returning empty whenever the random value exceeds
    /// CombinedItemChance. Otherwise it scans active players' items that have a parentCombineID and
    /// asks ItemRecipe for each missing partner. It returns the first partner that is not on
    /// display and whose cursed status matches findCursed, after removing it from the available
    /// pool.
    /// </summary>
    public string GetCombinedID(bool findCursed = false)
    {
        if (UnityEngine.Random.value > CombinedItemChance)
        {
            return string.Empty;
        }
        string _itemId = string.Empty;
        foreach (Player player in GameController.activePlayers)
        {

            if (player == null) continue;

            if (player.inventory == null)
                continue;

            foreach (Item item in player.inventory.itemDict.Values)
            {
                if (item != null)
                {
                    if (item.parentCombineID != string.Empty)
                    {
                        _itemId = ItemRecipe.GetMissingRecipeItem(item.ID, findCursed);
                        if (currentItemIDs.Contains(_itemId) || findCursed != Item.IsCursedItem(_itemId))
                        {
                            _itemId = string.Empty;
                            continue;
                        }
                        LootManager.RemoveIDFromAvailableList(_itemId);
                        return _itemId;
                    }
                }
            }
        }
        return string.Empty;
    }

    public static void SpawnMimi()
    {
        // Fixed world position where the teleport effect, the mimic and a 4x-scaled circle attack
        // appear; the attack is destroyed after 0.25 seconds.
        Vector2 spawnPosition = new Vector2(-14f, 8f);
        PoolManager.GetPoolItem<AnimEffect>("TeleportEffect").Play(spawnPosition);
        Globals.ChaosInst<MimicNpc>(MimicNpc.Prefab, null, spawnPosition);
        Attack circleAttack = Globals.ChaosInst<Attack>(Attack.CirclePrefab, null, spawnPosition);
        circleAttack.SetAttackInfo("Player", Player.ShootFireball.staticID, 1, false);
        circleAttack.transform.localScale = Vector3.one * 4f;
        Destroy(circleAttack.gameObject, 0.25f);
    }

    public bool disableMarkerOffset;
    /// <summary>
    /// Set by a platinum cursed purchase and consumed by the next platinum cursed offer's Start.
    /// </summary>
    private static string lastUsedCursedHubItemID = string.Empty;
    private static List<string> currentItemIDs = new List<string>();
    public static List<ItemStoreItem> currentItems = new List<ItemStoreItem>();
    public static List<ItemStoreItem> cursedItems = new List<ItemStoreItem>();
    public static bool mimiSpawned = false;
    public static bool audioPlayed = false;
    public bool cursedOnly;
    private static bool brdtSpawned = false;
    public Light lightAux;
    private const int CursedPlatCost = 25;
    private const float CombinedItemChance = 0.03f;
}
