/*
 * Applies a -0.5 cooldown mod and a -0.35 damage mod to every stat entry in the holder's skill
 * category, in one call that takes a map of stat keys to mods.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReduceCDReduceDamage : Item
{
    public static string staticID = "ReduceCDReduceDamage";

    /// <summary>
    /// Keyed by StatData stat names. ModifyAllStatData applies each mod to the matching stat.
    /// </summary>
    private Dictionary<string, NumVarStatMod> statDict;

    protected override string ExtraInfo { get { return PercentToStr(statDict["damage"], "-"); } }

    public ReduceCDReduceDamage()
    {
        ID = staticID;
        category = Item.Category.Misc;
        isCursed = true;

        statDict = new Dictionary<string, NumVarStatMod>()
        {
            { StatData.cdStr, new NumVarStatMod(ID, -0.5f, 10, VarStatModType.Multiplicative, false) },
            { StatData.damageStr, new NumVarStatMod(ID, -0.35f, 10, VarStatModType.Multiplicative, false) }
        };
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
        StatManager.ModifyAllStatData(statDict, parentSkillCategory, IgnoreStatusConditional, givenStatus);
    }
}
