/*
 * Each time the holder's basic melee skill exits with a combo counter of zero, cuts the remaining
 * cooldown of every assigned skill by 10% and pings the HUD hourglass. Activation subscribes
 * OnSkillExit to the player's skill exits, and deactivation unsubscribes it.
 */
using UnityEngine;
using Rewired;

public class ReduceCDWithBasicFinalHit : Item
{
    public static string staticID = "ReduceCDWithBasicFinalHit";

    /// <summary>
    /// Only a cast scratch slot for the current call. No state carries over between calls.
    /// </summary>
    protected Player.MeleeAttackState curState;

    const float reductionAmount = 0.1f;

    public ReduceCDWithBasicFinalHit()
    {
        ID = staticID;
        category = Item.Category.Misc;
    }

    public override void Activate() {
        SetEventHandlers(true);
    }

    public override void Deactivate() {
        SetEventHandlers(false);
    }

    protected override string ExtraInfo { get { return PercentToStr(reductionAmount, "-"); } }

    private void SetEventHandlers(bool givenStatus)
    {
        if (SetParentAsPlayer() == false)
            return;

        parentPlayer.skillExitEventHandlers -= OnSkillExit;

        if (givenStatus == true)
            parentPlayer.skillExitEventHandlers += OnSkillExit;
    }

    public void OnSkillExit(Player.SkillState givenState) {
        // Skips exits from other players, non-basic skills and basics that are not melee attacks.
        if (parentPlayer == null || givenState == null || parentPlayer != givenState.parent || givenState.isBasic == false || (givenState is Player.MeleeAttackState) == false)
            return;

        curState = (Player.MeleeAttackState)givenState;

        // Exits with a combo counter above zero do nothing.
        if (curState.calcComboCounter == 0)
        {
            for (int i = parentPlayer.assignedSkills.Length - 1; i >= 0; i--)
            {
                if (parentPlayer.assignedSkills[i] != null)
                    parentPlayer.assignedSkills[i].cooldownRef.ReduceTimePercentage(reductionAmount);
            }

            parentPlayer.hud.MiscPing("HourglassUI");
        }
    }
}
