/*
 * Kill modifier that restores 3 health to the player when a kill from an attack in the player's
 * skill category lands on an entity whose previous state name contains Fall.
 */
using UnityEngine;

public class HealWithPitKill : ModWithKills
{
    public static string staticID = "HealWithPitKill";
    public HealWithPitKill()
    {
        ID = staticID;
        category = Category.Defense;
    }
    public override void HandleKillEvent(Entity givenEntity, AttackInfo givenInfo)
    {
        if (givenEntity == null || givenEntity.fsm == null || parentPlayer == null)
        {
            return;
        }
        if (!givenEntity.fsm.previousStateName.Contains("Fall") || givenInfo.skillCategory != parentPlayer.skillCategory)
        {
            return;
        }
        parentPlayer.health.RestoreHealth(3, true, true);
    }
}
