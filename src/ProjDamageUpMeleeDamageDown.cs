/*
 * A cursed item that multiplies the damage of the player's projectile skills by +0.15 and of melee
 * skills by -0.15 while held. Its item-bar entry is Active only while the player has a projectile
 * skill, and Disabled otherwise. Slot assignments recheck this, and deactivation removes the
 * entry.
 */
using UnityEngine;

public class ProjDamageUpMeleeDamageDown : Item
{
    public static string staticID = "ProjDamageUpMeleeDamageDown";

    NumVarStatMod projMod;
    NumVarStatMod meleeMod;
    bool itemHeld;

    public ProjDamageUpMeleeDamageDown()
    {
        ID = staticID;
        category = Category.Offense;
        isCursed = true;

        projMod = new NumVarStatMod(ID, 0.15f, 10, 
            VarStatModType.Multiplicative);

        meleeMod = new NumVarStatMod(ID, -0.15f, 10,
            VarStatModType.Multiplicative);
    }

    protected override string ExtraInfo
    {
        get
        {
            return PercentToStr(projMod, "+") + " | " + PercentToStr(meleeMod, "-");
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
        if (!SetParentAsPlayer()) {
            return;
        }

        // itemHeld is set before the bar update, so deactivation removes the entry rather than
        // marking it Disabled.
        itemHeld = givenStatus;
        SetItemBarStatus();

        Player.ModifySkills(projMod, parentPlayer, "damage", IsProjectileSkill, givenStatus);
        Player.ModifySkills(meleeMod, parentPlayer, "damage", IsMeleeSkill, givenStatus);

        // Unsubscribing first keeps a single handler across repeated activations.
        parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssigned;
        if (givenStatus)
        {
            parentPlayer.assignSkillSlotEventHandlers += OnSkillAssigned;
        }
    }

    void OnSkillAssigned(Player.SkillState givenSkill, int givenSlot)
    {
        // A slot change can add or remove the last projectile skill, so the bar state is
        // recomputed here.
        SetItemBarStatus();
    }

    void SetItemBarStatus()
    {
        if (!itemHeld)
        {
            RemoveFromItemBar();
        }
        else if (parentPlayer != null && parentPlayer.HasSkillType(IsProjectileSkill))
        {
            UpdateItemBar(ItemStatusBar.ItemState.Active);
        }
        else
        {
            UpdateItemBar(ItemStatusBar.ItemState.Disabled);
        }
    }
}
