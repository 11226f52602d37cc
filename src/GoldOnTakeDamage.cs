/*
 * Drops gold at the holder whenever it actually takes damage, sized at a random 25–50% of the hit.
 * Handlers are not set when the gold group item has been created.
 */
using UnityEngine;
using UnityEngine.Events;

public class GoldOnTakeDamage : OnTakeDamageItem
{
    public static string staticID = "GoldOnTakeDamage";

    private static float minRatio = 0.25f;
    private static float maxRatio = 0.5f;

    private int goldDropAmount;

    public GoldOnTakeDamage()
    {
        ID = staticID;
        category = Category.Misc;
        parentGroupID = GoldGroupItem.staticID;
        activateOnActual = true;
    }
    
    public override void SetHandlers(bool givenStatus)
    {
        if (givenStatus && GroupItemCreated(GoldGroupItem.staticID))
        {
            return;
        }
        
        base.SetHandlers(givenStatus);
    }

    public override void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt) 
    {
        if (parentEntity == null || givenAtkInfo == null)
        {
            return;
        }
        
        // The amount is truncated to an int. Damage 10 with a ratio of 0.3 gives 3 gold. Damage 3
        // with 0.25 gives 0.75, which becomes 0, so nothing drops.
        goldDropAmount = (int)(givenAtkInfo.damage * Random.Range(minRatio, maxRatio));

        if (goldDropAmount > 0)
        {
            LootManager.DropGold(parentEntity.transform.position, goldDropAmount);
        }
    }
}
