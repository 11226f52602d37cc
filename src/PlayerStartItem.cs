/*
 * A miscellaneous item that is never for sale; Activate and Deactivate do nothing, so its only
 * effect is the extra info it shows.
 */
using UnityEngine;

public class PlayerStartItem : Item
{
    public static string staticID = "PlayerStart";
    
    public PlayerStartItem()
    {
        ID = staticID;
        category = Category.Misc;
        notForSale = true;
    }

    public override void Activate()
    {
    }

    public override void Deactivate()
    {
    }

    protected override string ExtraInfo
    {
        get
        {
            // Shows how many times the enemy keyed "FinalBoss" has been defeated, or 0 while game
            // data or its stats are not loaded.
            return (GameDataManager.gameData != null && GameDataManager.gameData.gameStats != null ? 
                GameDataManager.gameData.gameStats.GetEnemyDefeatedCount("FinalBoss") : 0).ToString();
        }
    }
}
