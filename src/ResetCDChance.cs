/*
 * Gives each started cooldown of a skill that is not basic and not a dash a 20% chance to be reset
 * at once. It listens to the parent player's cooldown-start event. On a successful roll it resets
 * that cooldown, pings the hourglass on the HUD and queues a cooldown ping for that skill.
 */
using System;
using UnityEngine;

public class ResetCDChance : Item
{
    private static float resetChance = 0.2f;
    public static string staticID = "ResetCDChance";

    public ResetCDChance()
    {
        ID = staticID;
        category = Item.Category.Misc;
    }

    protected override string ExtraInfo
    {
        get
        {
            return PercentToStr(resetChance, string.Empty);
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
        if (SetParentAsPlayer() == false) { return; }
        // Unsubscribing first prevents a second activation from rolling twice for each cooldown
        // start.
        parentPlayer.cooldownManager.startCDEventHandlers -= ResetCD;
        if (givenStatus == true)
        {
            parentPlayer.cooldownManager.startCDEventHandlers += ResetCD;
        }
    }

    private void ResetCD(string givenID)
    {
        // Random.value lies in [0, 1], so any roll above 0.2 fails and roughly one start in five
        // resets. IDs missing from skillsDict are ignored.
        if (parentPlayer.skillsDict.ContainsKey(givenID) == false || parentPlayer.skillsDict[givenID].isBasic == true || parentPlayer.skillsDict[givenID].isDash == true || UnityEngine.Random.value > resetChance) { return; }
        parentPlayer.cooldownManager.ResetCooldown(givenID);
        parentPlayer.hud.MiscPing("HourglassUI");
        parentPlayer.cooldownManager.cooldowns[givenID].queueCDPing = true;
    }
}
