/*
 * Defense item that adds one fixed multiplicative modifier to the loot manager's shared maximum
 * health-drop stat while active. The same instance is created once in the constructor, so it can
 * be removed again.
 */
using Chaos;
using UnityEngine;

public class HealDropBoostItem : Item
{
    public static string staticID = "HealDropBoostItem";
    private NumVarStatMod boostMod;

    public HealDropBoostItem()
    {
        ID = staticID;
        category = Category.Defense;
        boostMod = new NumVarStatMod(ID, 0.5f, 10, VarStatModType.Multiplicative, false);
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
        LootManager.maxHealthDropStat.Modify(boostMod, givenStatus);
    }
}
