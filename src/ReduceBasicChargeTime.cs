/*
 * While held, applies a -0.75 multiplicative mod to the charge time of the parent player's skills
 * that pass IsNegBasicSkill, and shows the item's status bar. SetModStatus applies or removes the
 * mod and keeps one handler on skill slot assignment. That handler re-evaluates the bar, so it
 * shows Active when such a skill is equipped and Disabled when none is.
 */
using UnityEngine;

public class ReduceBasicChargeTime : Item
{
    public static string staticID = "ReduceBasicChargeTime";

    private NumVarStatMod chargeMod;
    private bool itemHeld;

    protected override string ExtraInfo { get { return PercentToStr(chargeMod, "-"); } }

    public ReduceBasicChargeTime()
    {
        ID = staticID;
        category = Item.Category.Misc;

        chargeMod = new NumVarStatMod(staticID, -0.75f, 10, VarStatModType.Multiplicative, false);
    }

    public override void Activate()
    {
        SetModStatus(true);
    }

    public override void Deactivate()
    {
        SetModStatus(false);
    }

    private void SetModStatus(bool givenStatus)
    {
        // Only players can hold this item. For any other parent, nothing is changed.
        if (SetParentAsPlayer() == false)
            return;

        itemHeld = givenStatus;
        SetItemBarStatus();

        Player.ModifySkills(parentPlayer, IsNegBasicSkill, ApplyMods, givenStatus);

        parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssigned;

        if (givenStatus == true)
            parentPlayer.assignSkillSlotEventHandlers += OnSkillAssigned;
    }

    /// <summary>
    /// Reached only through ModifySkills with the IsNegBasicSkill filter. A skill of any other type
    /// would throw InvalidCastException on this cast.
    /// </summary>
    private void ApplyMods(Player.SkillState givenSkill, bool givenStatus)
    {
        ((Player.NegMeleeState)givenSkill).chargeTimeStat.Modify(chargeMod, givenStatus);
    }

    private void OnSkillAssigned(Player.SkillState givenSkill, int givenSlot)
    {
        SetItemBarStatus();
    }

    private void SetItemBarStatus()
    {
        // Has three outcomes: removed when not held, Active when the player has a matching skill,
        // and Disabled otherwise.
        if (itemHeld == false)
            RemoveFromItemBar();
        else if (parentPlayer != null && parentPlayer.HasSkillType(IsNegBasicSkill) == true)
            UpdateItemBar(ItemStatusBar.ItemState.Active);
        else
            UpdateItemBar(ItemStatusBar.ItemState.Disabled);
    }
}
