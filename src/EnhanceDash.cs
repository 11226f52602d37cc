/*
 * An item that empowers the holder's dash and cuts dash cooldowns with a -0.4 mod. prevDash
 * records the one skill that holds empMod. SetEmpStatus first clears empowerment from prevDash and
 * then sets it on the given dash, so at most one dash is empowered at a time. Activation hooks the
 * player's pickup, drop, remove and slot-assign events and empowers the first dash among the
 * assigned skills. It also changes the cooldown of every stat whose ID contains "Dash".
 * Deactivation unhooks the events and un-empowers both prevDash and the first dash it finds.
 */
using UnityEngine;

public class EnhanceDash : Item
{
    public EnhanceDash()
    {
        ID = staticID;
        category = Item.Category.Defense;

        empMod = new BoolVarStatMod(ID, true);
        cdMod = new NumVarStatMod(ID, -0.4f);
    }
    public static string staticID = "EnhanceDash";
    Player.SkillState prevDash;
    BoolVarStatMod empMod;
    NumVarStatMod cdMod;

    protected override string ExtraInfo
    {
        get { return PercentToStr(cdMod, "-"); }
    }

    public override void Activate()
    {
        SetEventHandlers(true);
    }

    public override void Deactivate()
    {
        SetEventHandlers(false);
    }

    void SetEventHandlers(bool givenStatus)
    {
        if (!SetParentAsPlayer())
            return;

        parentPlayer.skillDropEventHandlers -= OnSkillLose;
        parentPlayer.skillRemoveEventHandlers -= OnSkillLose;
        parentPlayer.skillPickUpEventHandlers -= OnSkillGain;
        parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssign;

        if (givenStatus)
        {
            parentPlayer.skillDropEventHandlers += OnSkillLose;
            parentPlayer.skillRemoveEventHandlers += OnSkillLose;
            parentPlayer.skillPickUpEventHandlers += OnSkillGain;
            parentPlayer.assignSkillSlotEventHandlers += OnSkillAssign;
        }

        // The loop stops at the first dash skill, because SetEmpStatus returns true only for
        // dashes.
        foreach (Player.SkillState assignedSkill in parentPlayer.assignedSkills)
        {
            if (SetEmpStatus(assignedSkill, givenStatus))
                break;
        }

        StatManager.ModifyAllStatData(cdMod, parentSkillCategory, "cooldown",
            IsDashConditional, givenStatus);
    }

    void OnSkillGain(Player.SkillState givenSkill)
    {
        SetEmpStatus(givenSkill, true);
    }

    void OnSkillLose(Player.SkillState givenSkill)
    {
        // Losing a skill other than the tracked dash leaves the empowerment where it is.
        if (givenSkill == prevDash)
            SetEmpStatus(givenSkill, false);
    }

    void OnSkillAssign(Player.SkillState givenSkill, int givenSlot)
    {
        SetEmpStatus(givenSkill, true);
    }

    bool SetEmpStatus(Player.SkillState givenSkill, bool givenStatus)
    {
        if (givenSkill == null || !givenSkill.isDash)
            return false;

        // Clearing the previous dash first is what limits empMod to one skill, even when the same
        // skill is passed again.
        if (prevDash != null)
            prevDash.SetEmpowered(false, empMod);

        givenSkill.SetEmpowered(givenStatus, empMod);
        prevDash = givenSkill;
        GameUI.RefreshCDUI();
        return true;
    }

    public bool IsDashConditional(StatData givenStatData)
    {
        // This is a case-sensitive substring test, so any ID containing "Dash" gets the cooldown
        // change.
        return givenStatData.GetValue<string>("ID").Contains("Dash");
    }
}
