/*
 * Applies a single -0.1 multiplicative mod to the "cooldown" stat of every skill in the holder's
 * skill category. Deactivate removes the same mod.
 */
using UnityEngine;

public class ReduceCooldown : Item
{
    public static string staticID = "ReduceCooldown";

    private NumVarStatMod cdMod;

    protected override string ExtraInfo { get { return PercentToStr(cdMod, "-"); } }

    public ReduceCooldown()
    {
        ID = staticID;
        category = Item.Category.Misc;

        cdMod = new NumVarStatMod(ID, -0.1f, 10, VarStatModType.Multiplicative, false);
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
        StatManager.ModifyAllStatData(cdMod, parentSkillCategory, "cooldown", IgnoreStatusConditional, givenStatus);
    }
}
