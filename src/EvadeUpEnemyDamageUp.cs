/*
 * A cursed item that adds 0.45 additive evade to the holder and applies a mod of 1 to the holder's
 * damageTakenStat. Both mods are applied or removed together, and only when a parent entity
 * exists.
 */
using UnityEngine;

public class EvadeUpEnemyDamageUp : Item
{
    public EvadeUpEnemyDamageUp()
    {
        ID = staticID;
        category = Item.Category.Defense;
        isCursed = true;

        evadeMod = new NumVarStatMod(ID, 0.45f, 10, VarStatModType.Additive);
        damageMod = new NumVarStatMod(ID, 1f);
    }
    public static string staticID = "EvadeUpEnemyDamageUp";
    NumVarStatMod evadeMod;
    NumVarStatMod damageMod;

    protected override string ExtraInfo
    {
        // The text shows only the evade gain, not the damage-taken change.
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
        if (parentEntity == null)
            return;

        parentEntity.health.evadeStat.Modify(evadeMod, givenStatus);
        parentEntity.health.damageTakenStat.Modify(damageMod, givenStatus);
    }
}
