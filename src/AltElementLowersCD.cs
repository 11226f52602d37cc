/*
 * When the player enters a skill of a different element from the previously entered skill while
 * waitStopwatch is running, this shortens the previous skill's remaining cooldown by 2 and pings
 * the HUD. The reduction only happens if that cooldown still has time left. Activate and
 * Deactivate attach and detach OnSkillEnter on the parent player's skill-enter event. Every
 * entered skill sets the stopwatch running and becomes prevSkill, so each entry is compared with
 * the one before it.
 */
using UnityEngine;

public class AltElementLowersCD : Item
{
    private Player.SkillState prevSkill;
    private ChaosQuickStopwatch waitStopwatch = new ChaosQuickStopwatch(1.5f);

    public AltElementLowersCD()
    {
        ID = staticID;
        category = Item.Category.Misc;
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
        if (!SetParentAsPlayer()) return;

        // Unsubscribing first keeps a single handler when activation repeats, and leaves none when
        // givenStatus is false.
        parentPlayer.skillEnterEventHandlers -= new Player.SkillEventHandler(OnSkillEnter);

        if (givenStatus)
            parentPlayer.skillEnterEventHandlers += new Player.SkillEventHandler(OnSkillEnter);
    }

    private void OnSkillEnter(Player.SkillState givenSkill)
    {
        if (parentPlayer == null || givenSkill == null) return;

        if (waitStopwatch.IsRunning && prevSkill != null && prevSkill.cooldownRef != null
            && prevSkill.element != givenSkill.element && prevSkill.cooldownRef.RemainingTime > 0f)
        {
            parentPlayer.hud.MiscPing("HourglassUI");
            prevSkill.cooldownRef.ReduceRemainingTime(2f);
        }

        waitStopwatch.IsRunning = true;
        prevSkill = givenSkill;
    }

    public static string staticID = "AltElementLowersCD";
}
