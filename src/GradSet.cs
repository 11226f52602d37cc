/*
 * The combined graduation set, obtainable only by combining. While active it adds +1 platinum,
 * +15% gold under its own "GradGoldUpID" and +100% item drops. On deactivation the gold bonus
 * always comes off. The platinum and item-drop mods come off only if nobody holds GradCap or
 * GradBouquet, since those pieces add mods under the same modIDStr.
 */
using UnityEngine;
using UnityEngine.Events;

public class GradSet : HeadgearItem
{
    public static string staticID = "GradSet";
    public static string modIDStr = "GradSetModID";

    private NumVarStatMod platUpMod;
    private NumVarStatMod goldUpMod;
    private NumVarStatMod itemUpMod;
    
    public GradSet()
    {
        ID = staticID;
        category = Category.Misc;

        combineOnly = true;

        platUpMod = new NumVarStatMod(modIDStr, 1f, 10, VarStatModType.Additive, false);
        goldUpMod = new NumVarStatMod("GradGoldUpID", 0.15f, 10, VarStatModType.Multiplicative, false);
        itemUpMod = new NumVarStatMod(modIDStr, 1f, 10, VarStatModType.Multiplicative, false);
    }

    public override void Activate()
    {
        if (!SetParentAsPlayer())
        {
            return;
        }
        
        base.Activate();

        LootManager.globalPlatModifier.AddMod(platUpMod);
        LootManager.globalGoldModifier.AddMod(goldUpMod);
        LootManager.itemDropModifier.AddMod(itemUpMod);
    }

    public override void Deactivate()
    {
        base.Deactivate();

        // Nothing is removed while both players hold the set.
        if (Inventory.BothPlayersHaveItem(staticID))
        {
            return;
        }
        
        LootManager.globalGoldModifier.RemoveMod(goldUpMod);

        if (!Inventory.EitherPlayerHasItem(GradCap.staticID))
        {
            LootManager.globalPlatModifier.RemoveMod(platUpMod);
        }

        if (!Inventory.EitherPlayerHasItem(GradBouquet.staticID))
        {
            LootManager.itemDropModifier.RemoveMod(itemUpMod);
        }
    }
}
