/*
 * An item that adds 0.08 to the holder's evade stat as an additive mod while held, and removes the
 * same mod object on deactivation.
 */
using UnityEngine;

public class EvadeUp : Item
{
    public EvadeUp()
    {
        ID = staticID;
        category = Item.Category.Defense;
        evadeMod = new NumVarStatMod(ID, 0.08f, 10, VarStatModType.Additive);
    }
    public static string staticID = "EvadeUp";
    NumVarStatMod evadeMod;

    protected override string ExtraInfo
    {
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
        // Without a parent entity neither call touches the stat, so adding and removing stay
        // paired only if the parent is set both times.
        if (parentEntity != null)
            parentEntity.health.evadeStat.Modify(evadeMod, givenStatus);
    }
}
