/*
 * The cursed piece of the graduation set. On its own it adds -50% to global gold and +100% to item
 * drops. If the holder already has GradCap, activating it instead adds GradSet and removes both
 * pieces. Its mods carry GradSet.modIDStr as their ID.
 */
using UnityEngine;

public class GradBouquet : Item
{
    public static string staticID = "GradBouquet";

    private NumVarStatMod goldDownMod;
    private NumVarStatMod itemUpMod;

    public GradBouquet()
    {
        ID = staticID;
        
        category = Category.Misc;
        parentCombineID = GradSet.staticID;
        isCursed = true;

        goldDownMod = new NumVarStatMod(GradSet.modIDStr, -.5f, 10, VarStatModType.Multiplicative, false);
        itemUpMod = new NumVarStatMod(GradSet.modIDStr, 1f, 10, VarStatModType.Multiplicative, false);
    }
    
    protected override string ExtraInfo
    {
        get
        {
            return PercentToStr(goldDownMod, "-");
        }
    }
    
    public override void Activate()
    {
        if (!SetParentAsPlayer())
        {
            return;
        }
        
        // When combining, the set is added before both pieces are removed. In that case the
        // bouquet's own mods are never applied.
        if (parentPlayer.inventory.ContainsItem(GradCap.staticID))
        {
            parentPlayer.inventory.AddItem(GradSet.staticID, false, true);
            parentPlayer.inventory.RemoveItem(GradCap.staticID, false, false);
            parentPlayer.inventory.RemoveItem(staticID, true, false);
        }
        else
        {
            LootManager.globalGoldModifier.AddMod(goldDownMod);
            LootManager.itemDropModifier.AddMod(itemUpMod);
        }
    }

    public override void Deactivate()
    {
        // While either player has GradSet, only the gold penalty is removed and the item-drop
        // modifier stays. Otherwise both come off. In either branch, nothing is removed while both
        // players hold the bouquet.
        if (Inventory.EitherPlayerHasItem(GradSet.staticID))
        {
            if (!Inventory.BothPlayersHaveItem(staticID))
            {
                LootManager.globalGoldModifier.RemoveMod(goldDownMod);
            }
        }
        else
        {
            if (!Inventory.BothPlayersHaveItem(staticID))
            {
                LootManager.itemDropModifier.RemoveMod(itemUpMod);
                LootManager.globalGoldModifier.RemoveMod(goldDownMod);
            }
        }
    }
}
