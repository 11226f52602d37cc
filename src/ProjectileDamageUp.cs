/*
 * An item giving a multiplicative 12% damage modifier to the player's projectile skills while
 * held. Activate and Deactivate both go through SetModStatus, which applies or removes the
 * modifier. It also keeps the item bar showing Active only while the player has a projectile
 * skill, and re-checks that whenever a skill is assigned.
 */
using UnityEngine;

public class ProjectileDamageUp : Item {
    public static string staticID = "ProjectileDamageUp";

    private NumVarStatMod damageMod = null;
    private bool itemHeld = false;

    public ProjectileDamageUp() {
        ID = staticID;
        category = Category.Offense;
        damageMod = new NumVarStatMod(ID, 0.12f, 10, VarStatModType.Multiplicative, false);
    }
    protected override string ExtraInfo {
        get {
            return PercentToStr(damageMod, "+");
        }
    }

    public override void Activate() {
        SetModStatus(true);

        //Set inventory bar status
    }
    public override void Deactivate() {
        SetModStatus(false);

        //Set inventory bar status
    }

    //Add and remove effects independent of each other
    private void SetModStatus(bool givenStatus) {
        // Without a player parent nothing changes, itemHeld included.
        if(SetParentAsPlayer() == false) { return; }

        itemHeld = givenStatus;
        SetItemBarStatus();

        Player.ModifySkills(damageMod, parentPlayer, StatData.damageStr, Item.IsProjectileSkill, givenStatus);

        //Handles a proj skill being learned while having this skill
        parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssigned;
        if(givenStatus == true) {
            parentPlayer.assignSkillSlotEventHandlers += OnSkillAssigned;
        }
    }

    private void OnSkillAssigned(Player.SkillState givenSkill, int givenSlot) {
        SetItemBarStatus();
    }

    private void SetItemBarStatus() {
        if(itemHeld == false) {
            RemoveFromItemBar();
        } else {
            // Held without any projectile skill, the icon shows Disabled since the modifier has
            // nothing to affect.
            if(parentPlayer != null && parentPlayer.HasSkillType(Item.IsProjectileSkill) == true) {
                UpdateItemBar(ItemStatusBar.ItemState.Active);
            } else {
                UpdateItemBar(ItemStatusBar.ItemState.Disabled);
            }
        }
    }
}
