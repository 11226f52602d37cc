/*
 * Shop heal item that, when bought, revives dead active players, heals living ones by a share of
 * health that shrinks with each purchase in the run, and destroys all ghosts. It then raises the
 * static buy event and destroys itself. The purchase count, live item list, decrease stat and
 * spawn and buy delegates are static, so they are shared by every instance and by subscribers such
 * as HealRestock.
 */
using Chaos;
using Chaos.ListExtensions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HealStoreItem : StoreItem
{
    public delegate void SpawnEventHandler(HealStoreItem item);
    public delegate void BuyEventHandler(HealStoreItem item);
    /// <summary>
    /// A zero step makes the cost modifier added in Start zero whatever the purchase count.
    /// </summary>
    private const int healCostIncrease = 0;
    public float healPercentage;
    public static int healBuyCount = 0;
    private static float healDecrease = 0.05f;
    public static SyncedNumVarStat healDecreaseStat = new SyncedNumVarStat(healDecrease);
    public static List<HealStoreItem> healItemList = new List<HealStoreItem>();
    public static SpawnEventHandler spawnEventHandlers;
    public static BuyEventHandler buyEventHandlers;

    public bool disableMarkerOffset;
    public bool allowRestock = true;
    private GameObject ghostObj;
    public override void Awake()
    {
        TextManager.SetUITextByScale(itemText = transform.Find("Canvas/ItemName").GetComponent<Text>());
        base.Awake();
    }
    public override void Start()
    {
        overheadPromptHeight = 2.875f;
        costStat.AddMod(new NumVarStatMod("HealCostIncrease", healCostIncrease * healBuyCount));
        base.Start();
        itemText.text = TextManager.GetItemName("HealingPotion");

        // Destroyed items are purged before this one is added, so the list only holds live items.
        healItemList.RemoveNullValues();
        healItemList.Add(this);
        if (spawnEventHandlers != null)
        {
            spawnEventHandlers(this);
        }
        if (!disableMarkerOffset)
        {
            priceMarker.OffsetSortValue(priceMarkerYOffset);
        }
    }
    public override bool Buy(Player player)
    {
        if (!base.Buy(player))
        {
            return false;
        }

        foreach (Player curPlayer in GameController.activePlayers)
        {
            if (curPlayer == null)
            {
                continue;
            }
            if (curPlayer.fsm.currentStateName.Contains("Dead"))
            {
                curPlayer.ResetPlayer(false, false, true);
                curPlayer.TeleportToPartner();
            }
            else if (curPlayer.health.CurrentHealthValue > 0)
            {
                curPlayer.health.RestoreHealth(GetHealValue(curPlayer), true, true);
                // Only players with health above zero are healed; dead ones are revived and
                // teleported to their partner instead.
                Instantiate(HealthPowerup.EffectPrefab, curPlayer.transform.position, Quaternion.identity);
            }
        }
        for (int i = GameController.ghosts.Count - 1; i >= 0; i--)
        {
            ghostObj = GameController.ghosts[i];
            if (ghostObj != null && ghostObj.GetComponent<Ghost>() != null)
            {
                ghostObj.GetComponent<Ghost>().DestroyGhost();
            }
        }

        RunData.reqItemStoreFound = true;
        // Incremented after healing, so the first purchase uses the full percentage.
        healBuyCount++;
        if (buyEventHandlers != null)
        {
            buyEventHandlers(this);
        }
        Destroy(this.gameObject);
        return true;
    }
    public override void HandleGoldEndStat(Player givenPlayer = null)
    {
        int playerCount = GameController.activePlayers.Length;
        // Spending is split evenly and floored: a cost of 25 with 2 players records 12 each.
        int costPerPlayer = Mathf.FloorToInt(Cost / (float)playerCount);
        foreach (Player player in GameController.activePlayers)
        {
            if (player != null)
            {
                player.stats.ModifyValue(PlayerEndStats.Stat.Spent, costPerPlayer);
            }
        }
    }

    private int GetHealValue(Player givenPlayer)
    {
        // ceil(health stat × (healPercentage − purchases × decrease)), never below 50. With 200,
        // 0.5, 2 prior purchases and 0.05 this is 200 × 0.4 = 80; even if the factor turns
        // negative, the heal is still 50.
        return Mathf.Max(50, Mathf.CeilToInt(givenPlayer.health.healthStat.ModifiedValue * (healPercentage - healBuyCount * healDecreaseStat.CurrentValue)));
    }


}
