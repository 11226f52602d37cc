/*
 * Scales cooldown and overdrive progress with the number of cursed items the holder carries. Two
 * mods start at zero and are added once. OnInventoryChange rewrites their values to count × -0.04
 * and count × +0.05 on every inventory change, plus once at activation. Activation does nothing
 * when the WithCursedRelics group item has already been created.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReduceCDWithCursedRelics : Item
{
    public static string staticID = "ReduceCDWithCursedRelics";

    static float cdInc = -0.04f;
    static float odInc = 0.05f;
    NumVarStatMod cdMod;
    NumVarStatMod odMod;
    Dictionary<string, NumVarStatMod> modDict;
    int cursedCount;

    protected override string ExtraInfo { get { return PercentToStr(cdMod, "-") + " | " + PercentToStr(odMod, "+"); } }
    
    public ReduceCDWithCursedRelics()
    {
        ID = staticID;
        category = Item.Category.Misc;
        parentGroupID = WithCursedRelicsGroupItem.staticID;

        // Kept as single instances so later value changes reach the same mods that were added to
        // the stats.
        cdMod = new NumVarStatMod(ID, 0f, 10, VarStatModType.Multiplicative, false);
        odMod = new NumVarStatMod(ID, 0f, 10, VarStatModType.Multiplicative, false);

        modDict = new Dictionary<string, NumVarStatMod>()
        {
            { "cooldown", cdMod },
            { "overdriveProgressMultiplier", odMod }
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
        if (givenStatus == true && GroupItemCreated(WithCursedRelicsGroupItem.staticID) == true)
            return;

        if (parentEntity == null)
            return;

        StatManager.ModifyAllStatData(modDict, parentSkillCategory, IgnoreStatusConditional, givenStatus);

        parentEntity.inventory.inventoryChangeEventHandler -= OnInventoryChange;

        if (givenStatus == true)
        {
            parentEntity.inventory.inventoryChangeEventHandler += OnInventoryChange;
            // Syncs the values right away for items already held. With no handler call here, they
            // would stay at zero until the first inventory change.
            OnInventoryChange(null, false);
        }
    }

    private void OnInventoryChange(Item givenItem, bool givenStatus)
    {
        if (parentEntity == null)
            return;

        cursedCount = parentEntity.inventory.CursedCount;

        // For 3 cursed items, cooldown gets -0.12 and overdrive gets +0.15. With none, both are
        // zero.
        cdMod.modValue = cursedCount * cdInc;
        odMod.modValue = cursedCount * odInc;
    }
}
