/*
 * Multiplies the duration of the player's buff skills by +0.4. The item bar shows Active while a
 * buff skill is assigned and Disabled otherwise, and it is rechecked on each slot assignment.
 */
using UnityEngine;

public class IncreaseBuffDuration : Item
{
    public static string staticID = "IncreaseBuffDuration";
    NumVarStatMod durationMod;
    bool itemHeld;

    public IncreaseBuffDuration()
    {
        ID = staticID;
        category = Category.Misc;
        durationMod = new NumVarStatMod(ID, 0.4f, VarStatModType.Multiplicative);
    }

    protected override string ExtraInfo
    {
        get
        {
            return PercentToStr(durationMod, "+");
        }
    }

    public override void Activate()
    {
        SetModStatus(true);
    }

    public override void Deactivate()
    {
        SetModStatus(false);
    }

    void SetModStatus(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }
        // itemHeld is set before the bar update, so removal goes down the RemoveFromItemBar
        // branch.
        itemHeld = givenStatus;
        SetItemBarStatus();
        // Applies durationMod to the duration field of skills that pass IsBuffConditional.
        Player.ModifySkills(durationMod, parentPlayer, "duration", IsBuffConditional, givenStatus);

        parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssigned;
        if (givenStatus)
        {
            parentPlayer.assignSkillSlotEventHandlers += OnSkillAssigned;
        }
    }

    void OnSkillAssigned(Player.SkillState givenSkill, int givenSlot)
    {
        SetItemBarStatus();
    }

    void SetItemBarStatus()
    {
        if (!itemHeld)
        {
            RemoveFromItemBar();
        }
        else if (HasBuffSkill())
        {
            UpdateItemBar(ItemStatusBar.ItemState.Active);
        }
        else
        {
            UpdateItemBar(ItemStatusBar.ItemState.Disabled);
        }
    }

    bool HasBuffSkill()
    {
        // Only assigned slots are checked. Null slots fail IsBuffConditional.
        for (int i = 0; i < parentPlayer.assignedSkills.Length; i++)
        {
            if (IsBuffConditional(parentPlayer.assignedSkills[i]))
            {
                return true;
            }
        }
        return false;
    }

    bool IsBuffConditional(Player.SkillState givenSkill)
    {
        return givenSkill != null && givenSkill.isBuffSkill;
    }
}
