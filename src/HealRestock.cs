/*
 * Combine-only item that reacts to heal store purchases. When a restockable item with a merchant
 * is bought, it removes the price marker and spawns a replacement at the same spot under the
 * merchant's parent, with sparkles. The replacement has allowRestock false, so each original
 * restocks at most once.
 */
using Chaos;
using UnityEngine;

public class HealRestock : Item
{
    public static string staticID = "HealRestock";
    private ItemMerchant curItemMerchant;
    private HealStoreItem newHealItem;
    public HealRestock()
    {
        ID = staticID;
        category = Category.Misc;
        combineOnly = true;
    }
    public override void Activate()
    {
        HealStoreItem.buyEventHandlers -= OnBuyEvent;
        HealStoreItem.buyEventHandlers += OnBuyEvent;
    }
    public override void Deactivate()
    {
        HealStoreItem.buyEventHandlers -= OnBuyEvent;
    }

    private void OnBuyEvent(HealStoreItem healItem)
    {
        if (healItem == null || !healItem.allowRestock || healItem.parentNpc == null)
        {
            return;
        }
        if (healItem.priceMarker != null && healItem.priceMarker.gameObject != null)
        {
            Object.Destroy(healItem.priceMarker.gameObject);
        }
        // HealStoreItem.Buy raises this event before destroying itself, so healItem's position and
        // merchant are still readable here.
        newHealItem = ItemMerchant.PrefabDict[ItemMerchant.healPrefabName].ChaosInst<HealStoreItem>(healItem.parentNpc.transform.parent, healItem.transform.position);
        newHealItem.parentNpc = healItem.parentNpc;
        newHealItem.allowRestock = false;
        PoolManager.GetPoolItem<ParticleEffect>("SparkleAura").Emit(5, newHealItem.transform.position);
    }
}
