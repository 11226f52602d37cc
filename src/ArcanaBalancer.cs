/*
 * A cursed offensive item that trades empowerment for stats. On activation it strips the default
 * empowerment from each non-signature assigned or stock skill and adds 5% to a damage mod for each
 * stripped skill. For each skill that wasn't empowered, it takes 4% off a cooldown mod instead. It
 * then applies both mods through StatManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArcanaBalancer : Item
{
    public static string staticID = "ArcanaBalancer";

    private NumVarStatMod dmgMod, cdMod;

    private Dictionary<string, NumVarStatMod> modDict;

    public ArcanaBalancer()
    {
        ID = staticID;
        category = Item.Category.Offense;

        isCursed = true;

        dmgMod = new NumVarStatMod(ID, 0f, 10, VarStatModType.Multiplicative, false);
        cdMod = new NumVarStatMod(ID, 0f, 10, VarStatModType.Multiplicative, false);

        modDict = new Dictionary<string, NumVarStatMod>()
        {
            { StatData.damageStr, dmgMod },
            { StatData.cdStr, cdMod },
        };
    }

    protected override string ExtraInfo
    {
        get { return PercentToStr(dmgMod, "+") + " | " + PercentToStr(cdMod, "-"); }
    }

    public override void Activate()
    {
        SetModStatus(true);
    }

    public override void Deactivate()
    {
        SetModStatus(false);
    }

    public virtual void SetModStatus(bool givenStatus)
    {
        if (!SetParentAsPlayer())
            return;

        if (givenStatus)
        {
            // Reset before recounting so repeated activation doesn't stack values; for example,
            // three empowered skills and one plain skill give 0.15 damage and -0.04 cooldown.
            dmgMod.modValue = 0f;
            cdMod.modValue = 0f;
            for (int i = parentPlayer.assignedSkills.Length - 1; i >= 0; i--)
            {
                CalculateSkill(parentPlayer.assignedSkills[i]);
            }
            CalculateSkill(parentPlayer.stockSkill);
            GameUI.RefreshCDUI();
        }
        
        // Also runs on deactivation, removing the mods with whatever values they last held.
        StatManager.ModifyAllStatData(modDict, parentSkillCategory, IgnoreStatusConditional, givenStatus);
    }

    private void CalculateSkill(Player.SkillState givenSS)
    {
        if (givenSS == null)
            return;
        
        if (givenSS.isSignature)
            return;

        if (givenSS.empoweredStat.GetModIndex(EmpowerStatMods.DefaultEmpowerMod.ID) > -1)
        {
            givenSS.SetEmpowered(false, EmpowerStatMods.DefaultEmpowerMod);
            dmgMod.modValue += 0.05f;
        }
        else
        {
            cdMod.modValue -= 0.04f;
        }
    }
}
