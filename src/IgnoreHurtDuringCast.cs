/*
 * Gives the player ignore-hurt only while a skill is in progress. Handlers attached on activation
 * turn the mod on when a skill is entered and off when it is exited.
 */
using UnityEngine;

public class IgnoreHurtDuringCast : Item
{
    public static string staticID = "IgnoreHurtDuringCast";
    BoolVarStatMod hurtMod;

    public IgnoreHurtDuringCast()
    {
        ID = staticID;
        category = Category.Defense;
        hurtMod = new BoolVarStatMod(ID, true);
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
        {
            return;
        }

        // Both handlers are detached first, so reactivation never subscribes them twice.
        parentPlayer.skillEnterEventHandlers -= OnSkillEnterEvent;
        parentPlayer.skillExitEventHandlers -= OnSkillExitEvent;
        if (givenStatus)
        {
            parentPlayer.skillEnterEventHandlers += OnSkillEnterEvent;
            parentPlayer.skillExitEventHandlers += OnSkillExitEvent;
        }
        else
        {
            // The mod is also cleared on removal, because once the exit handler is detached it can
            // no longer clear the mod if the item leaves mid-skill.
            parentPlayer.health.ToggleIgnoreHurt(hurtMod, false);
        }
    }

    void OnSkillEnterEvent(Player.SkillState givenSkill)
    {
        if (parentPlayer != null)
        {
            parentPlayer.health.ToggleIgnoreHurt(hurtMod, true);
        }
    }

    void OnSkillExitEvent(Player.SkillState givenSkill)
    {
        if (parentPlayer != null)
        {
            parentPlayer.health.ToggleIgnoreHurt(hurtMod, false);
        }
    }
}
