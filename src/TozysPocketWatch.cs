/*
 * Applies two multiplicative reductions while active: -0.20 to cooldown and -0.25 to overdrive
 * progress. Both mods sit in a dictionary keyed by stat name, which is passed as a whole to
 * StatManager for the item's skill category.
 */
using System.Collections.Generic;

public class TozysPocketWatch : Item
{
    public static string staticID = "TozysPocketWatch";
    private Dictionary<string, NumVarStatMod> statDict;

    public TozysPocketWatch()
    {
        ID = staticID;
        category = Item.Category.Misc;
        statDict = new Dictionary<string, NumVarStatMod>()
        {
            { StatData.cdStr, new NumVarStatMod(ID, -0.20f, 10, VarStatModType.Multiplicative) },
            { StatData.odProgStr, new NumVarStatMod(ID, -0.25f, 10, VarStatModType.Multiplicative) }
        };
    }

    protected override string ExtraInfo
    {
        get
        {
            return PercentToStr(statDict[StatData.cdStr], "-") + " | " + PercentToStr(statDict[StatData.odProgStr], "-");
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

    private void SetModStatus(bool givenStatus)
    {
        // No player lookup happens here; the mods go through StatManager, filtered by
        // parentSkillCategory and IgnoreStatusConditional.
        StatManager.ModifyAllStatData(statDict, parentSkillCategory, new StatManager.ModApplyConditional(IgnoreStatusConditional), givenStatus);
    }
}
