/*
 * A cursed offence item. Each kill adds 0.25% to damage, up to 50%, and half that to cooldown, up
 * to 25%. Enabling or disabling resets the count to zero and registers or removes both mods across
 * the parent skill category's stats through StatManager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class HalfHammer : ModWithKills
{
    public static string staticID = "HalfHammer";

    private static int maxCount = 201;

    private int currCount;
    
    private float modValue;
    
    private Dictionary<string, NumVarStatMod> modDict;
    
    private NumVarStatMod dmgMod;
    private NumVarStatMod cdMod;

    public HalfHammer()
    {
        ID = staticID;
        category = Category.Offense;
        isCursed = true;

        dmgMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Multiplicative, false);
        cdMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Multiplicative, false);
        modDict = new Dictionary<string, NumVarStatMod>
        {
            { StatData.damageStr, dmgMod }, { StatData.cdStr, cdMod }
        };
    }
    
    protected override string ExtraInfo
    {
        get 
        {
            return PercentToStr(dmgMod, "+") + " | " + PercentToStr(cdMod, "+");
        }
    }
    
    public override void SetExtraMods(bool givenStatus)
    {
        currCount = 0;
        UpdateModValue();
        StatManager.ModifyAllStatData(modDict, parentSkillCategory, IgnoreStatusConditional, givenStatus);
    }

    public override void HandleKillEvent(Entity givenEnt, AttackInfo givenInfo)
    {
        // Counting stops at 201 kills, one kill past the point where the 50% cap is reached.
        if(currCount >= maxCount)
        {
            return;
        }
        
        currCount++;
        UpdateModValue();
    }

    private void UpdateModValue()
    {
        // After 80 kills damage is 0.2 and cooldown 0.1. The cap of 0.5 is reached at 200 kills.
        modValue = Mathf.Min(.5f, currCount * 0.0025f);

        // The values are written into the same mod instances that modDict holds, without another
        // ModifyAllStatData call.
        dmgMod.modValue = modValue;
        cdMod.modValue = modValue * 0.5f;
    }
}
