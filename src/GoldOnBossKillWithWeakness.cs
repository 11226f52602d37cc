/*
 * An item that drops 250 gold at a dead boss when the last attack's element equals the entry
 * Health.eleWheelDict holds for the boss's element. After paying out, the item removes itself from
 * its holder's inventory, so it rewards once.
 */
using UnityEngine;
using UnityEngine.Events;

public class GoldOnBossKillWithWeakness : Item
{
    public static string staticID = "GoldOnBossKillWithWeakness";

    private static int goldAmount = 250;

    public GoldOnBossKillWithWeakness()
    {
        ID = staticID;
        category = Category.Misc;
    }
    
    protected override string ExtraInfo
    {
        get
        {
            // Shows as "+ 250".
            return "+ " + goldAmount;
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
        Boss.bossDeadEventHandlers -= OnBossDead;

        if (givenStatus)
        {
            Boss.bossDeadEventHandlers += OnBossDead;
        }
    }

    private void OnBossDead(Boss boss)
    {
        // A missing boss, health or last attack, or a boss element with no dictionary entry, skips
        // the reward, and the item stays in the inventory.
        if (boss == null || boss.health == null || boss.health.lastAttack == null || 
            !Health.eleWheelDict.ContainsKey(boss.health.entityElement) || 
             boss.health.lastAttack.elementType != Health.eleWheelDict[boss.health.entityElement])
        {
            return;
        }

        LootManager.DropGold(boss.transform.position, goldAmount);
        
        if (parentEntity != null && parentEntity.inventory != null)
        {
            parentEntity.inventory.RemoveItem(staticID, true, true);
        }
    }
}
