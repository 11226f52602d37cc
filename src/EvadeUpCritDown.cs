/*
 * A cursed item that adds 0.15 additive evade to the holder. It also applies a -0.5
 * late-multiplicative mod to criticalHitChance on the holder's skill stats, skipping those
 * rejected by IgnoreStatusConditional.
 */
using UnityEngine;

public class EvadeUpCritDown : Item
{
    public EvadeUpCritDown()
    {
        ID = staticID;
        category = Item.Category.Defense;
        isCursed = true;

        evadeMod = new NumVarStatMod(ID, 0.15f, 10, VarStatModType.Additive);
        critMod = new NumVarStatMod(ID, -0.5f, 10, VarStatModType.LateMultiplicative);
    }
    public static string staticID = "EvadeUpCritDown";
    NumVarStatMod evadeMod;
    NumVarStatMod critMod;

    protected override string ExtraInfo
    {
        // Only the evade gain is shown; the crit loss is not listed.
        get { return PercentToStr(evadeMod, "+"); }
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
        // With no parent entity neither mod is applied or removed.
        if (parentEntity == null)
            return;

        parentEntity.health.evadeStat.Modify(evadeMod, givenStatus);

        StatManager.ModifyAllStatData(critMod, parentSkillCategory, "criticalHitChance",
            IgnoreStatusConditional, givenStatus);
    }
}
