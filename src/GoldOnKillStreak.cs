/*
 * A kill-counting mod that drops 25 gold, with confetti and a sound, on every fifth kill in a row.
 * Any actual damage the parent player takes resets the streak.
 */
using UnityEngine;
using UnityEngine.Events;

public class GoldOnKillStreak : ModWithKills
{
    public static string staticID = "GoldOnKillStreak";
    
    private int killStreak;
    
    public GoldOnKillStreak()
    {
        ID = staticID;
        category = Category.Misc;
        parentGroupID = GoldGroupItem.staticID;
    }
    
    public override void SetModStatus(bool givenStatus)
    {
        // Only enabling is skipped once the gold group item exists; disabling still goes through
        // to the base.
        if (givenStatus && GroupItemCreated(GoldGroupItem.staticID))
        {
            return;
        }
        
        base.SetModStatus(givenStatus);
    }
    
    public override void SetExtraMods(bool givenStatus)
    {
        parentPlayer.health.takeDamageActualHandlers -= OnTakeDamageActual;

        if (givenStatus)
        {
            parentPlayer.health.takeDamageActualHandlers += OnTakeDamageActual;
        }
    }

    private void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt)
    {
        killStreak = 0;
    }

    public override void HandleKillEvent(Entity givenEntity, AttackInfo givenInfo)
    {
        killStreak++;

        // Kills one to four only count. The fifth drops gold and resets the streak to 0, so the
        // next drop needs five more kills.
        if (killStreak >= 5)
        {
            killStreak = 0;
            
            LootManager.DropGold(givenEntity.transform.position, 25);
            
            PoolManager.GetPoolItem<ConfettiEffect>().EmitSingle(50, givenEntity.transform.position);
            SoundManager.PlayAudio("PopSnap");
        }
    }
}
