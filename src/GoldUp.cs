/*
 * While held, adds a 15% multiplicative bonus to LootManager's global gold modifier, unless the
 * gold group item has been created.
 */
using UnityEngine;
using UnityEngine.Events;

public class GoldUp : Item
{
    public static string staticID = "GoldUp";

    private NumVarStatMod goldMod;

    public GoldUp()
    {
        ID = staticID;
        category = Category.Misc;
        parentGroupID = GoldGroupItem.staticID;

        goldMod = new NumVarStatMod(ID, 0.15f, 10, VarStatModType.Multiplicative, false);
    }
    
    protected override string ExtraInfo
    {
        get
        {
            return PercentToStr(goldMod, "+");
        }
    }
    
    public override void Activate()
    {
        if (GroupItemCreated(GoldGroupItem.staticID))
        {
            return;
        }
        
        LootManager.globalGoldModifier.AddMod(goldMod);
    }

    public override void Deactivate()
    {
        // The bonus is left in place whenever Inventory reports that both players hold this item.
        if (!Inventory.BothPlayersHaveItem(staticID))
        {
            LootManager.globalGoldModifier.RemoveMod(goldMod);
        }
    }
}
