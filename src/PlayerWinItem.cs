/*
 * Raises the crit damage of the holder's Chaos-element skills by 0.25 for each Chaos skill the
 * player holds, counting the stock skill. Once the count reaches seven, it also switches on an
 * outfit palette, an outline color and an aura. Activate and Deactivate both go through
 * SetEventHandlers, which applies or removes the crit mod and subscribes or unsubscribes the skill
 * pick-up and slot-assign events. Each of those events triggers CalculateModValue. The same mod
 * object is kept for the item's life, and each recount only rewrites its modValue.
 */
using UnityEngine;

public class PlayerWinItem : Item
{
    public static string staticID = "PlayerWin";

    static string chaosEleStr = "Chaos";
    static float critDmgInc = 0.25f; // 25% per chaos skill

    NumVarStatMod critDmgMod;
    NumVarStatMod outfitPaletteMod;
    NevesAura nevesAura;
    int chaosCounter;
    
    public PlayerWinItem()
    {
        ID = staticID;
        category = Category.Misc;
        combineOnly = true;

        // Starts at 0, and CalculateModValue sets the real value: for example, 3 Chaos skills give
        // 3 * 0.25 = 0.75.
        critDmgMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Additive);
        outfitPaletteMod = new NumVarStatMod(ID, 23, 2, VarStatModType.Override);
    }

    protected override string ExtraInfo
    {
        get
        {
            return PercentToStr(critDmgMod, "+");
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

    void SetEventHandlers(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }

        // Chaos skills give more crit dmg
        StatManager.ModifyAllStatData(critDmgMod, parentSkillCategory, StatData.critDmgStr, ChaosApplyConditional, givenStatus);

        // Removing the handlers first means a repeated activation still leaves only one
        // subscription of each.
        parentPlayer.skillPickUpEventHandlers -= OnPickUpSkill;
        parentPlayer.assignSkillSlotEventHandlers -= OnSkillAssign;

        if (givenStatus)
        {
            parentPlayer.skillPickUpEventHandlers += OnPickUpSkill;
            parentPlayer.assignSkillSlotEventHandlers += OnSkillAssign;
            // Recounts at once, so skills already held when the item is gained count straight
            // away.
            CalculateModValue();
        }
        else
        {
            // Turning the outfit off here also switches the aura off, and the reset below clears
            // it.
            RemoveFromItemBar();
            ToggleOutfit(false);

            if (nevesAura != null)
            {
                nevesAura.Reset();
            }
        }
    }

    void OnPickUpSkill(Player.SkillState ss)
    {
        CalculateModValue();
    }

    void OnSkillAssign(Player.SkillState ss, int num)
    {    
        CalculateModValue();
    }

    void CalculateModValue()
    {
        if (parentPlayer == null || parentPlayer.assignedSkills == null)
        {
            return;
        }

        int counter = 0;
        for (int i = 0; i < parentPlayer.assignedSkills.Length; i++)
        {
            if (IsChaosSkill(parentPlayer.assignedSkills[i]))
            {
                counter++;
            }
        }

        // The stock skill counts too, so the total can exceed the number of assigned slots by one.
        if (IsChaosSkill(parentPlayer.stockSkill))
        {
            counter++;
        }

        critDmgMod.modValue = counter * critDmgInc;

        UpdateItemBar(counter > 0 ? ItemStatusBar.ItemState.Active :
            ItemStatusBar.ItemState.Disabled);

        // Seven Chaos skills are needed, counting the stock skill; any recount below that switches
        // the outfit back off.
        ToggleOutfit(counter >= 7);
    }

    bool IsChaosSkill(Player.SkillState givenSkill)
    {
        return givenSkill != null && givenSkill.element == ElementType.Chaos;
    }

    /// <summary>
    /// Matches only entries whose isStat flag is false and whose element string equals "Chaos".
    /// </summary>
    bool ChaosApplyConditional(StatData givenStatData)
    {
        return !givenStatData.GetValue<bool>(StatData.isStatStr) &&
            givenStatData.GetValue<string>(StatData.eleStr) == chaosEleStr;
    }

    void ToggleOutfit(bool givenStatus)
    {
        parentPlayer.SetPlayerOutfitColor(outfitPaletteMod, givenStatus);
        // While the outfit is on, the disabled outline becomes a faint black with alpha 0.2;
        // otherwise it uses the player default.
        parentPlayer.OutlineColorDisabled = (givenStatus ? 
            new Color(0, 0, 0, 0.2f) : Player.OutlineColorDisabledDefault);

        if (parentPlayer.spriteRenderer != null)
        {
            // The outline color is written to the material only when overdrive is not ready.
            if (!parentPlayer.overdriveReady)
            {
                parentPlayer.spriteRenderer.material.SetColor("_OutlineColor", 
                    parentPlayer.OutlineColorDisabled);
            }

            // The aura is created once, the first time the outfit turns on, and is then reused by
            // SetStatus.
            if (givenStatus && nevesAura == null)
            {
                nevesAura = NevesAura.Create(parentPlayer, 
                    parentPlayer.spriteRenderer.transform, ElementType.Chaos);
            }
        }

        if (nevesAura != null)
        {
            nevesAura.SetStatus(givenStatus);
        }
    }
}
