/*
 * Headgear piece of the graduation set. On its own it adds +1 to the global platinum modifier. If
 * GradBouquet is already held, activating it swaps both pieces for GradSet. The headgear prefab is
 * loaded from the asset bundle once and cached in a static field that all instances share.
 */
using UnityEngine;

public class GradCap : HeadgearItem
{
    public static string staticID = "GradCap";

    private static GameObject _prefab;

    private NumVarStatMod platUpMod;
    
    public GradCap()
    {
        ID = staticID;
        
        category = Category.Misc;
        parentCombineID = GradSet.staticID;
        
        // Reading Prefab here means the first GradCap constructed triggers the bundle load.
        headgearPrefab = Prefab;

        platUpMod = new NumVarStatMod(GradSet.modIDStr, 1f, 10, VarStatModType.Additive, false);
    }
    
    public static GameObject Prefab
    {
        get
        {
            // Loads the prefab on first access and reuses the cached object after that.
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Headgear/GradCap.prefab");
            }
            
            return _prefab;
        }
    }

    public override void Activate()
    {
        if (!SetParentAsPlayer())
        {
            return;
        }
        
        base.Activate();
        
        if (parentPlayer.inventory.ContainsItem(GradBouquet.staticID))
        {
            parentPlayer.inventory.AddItem(GradSet.staticID, false, true);
            parentPlayer.inventory.RemoveItem(GradBouquet.staticID, true, false);
            parentPlayer.inventory.RemoveItem(staticID, false, false);
        }
        else
        {
            LootManager.globalPlatModifier.AddMod(platUpMod);
        }
    }

    public override void Deactivate()
    {
        base.Deactivate();

        // The platinum bonus stays while both players hold the cap or anyone holds GradSet, which
        // adds its own +1 platinum under the same modIDStr.
        if (!Inventory.BothPlayersHaveItem(staticID) && !Inventory.EitherPlayerHasItem(GradSet.staticID))
        {
            LootManager.globalPlatModifier.RemoveMod(platUpMod);
        }
    }
}
