/// <summary>
/// Cursed fire item that overrides burnChance with 1 on the owner's Fire-element stat data and
/// multiplies the owner's water damage taken. On activation, if the inventory already holds
/// IceStanza, both items are swapped for FrostFlameStanza and no stats change. Otherwise
/// ModifyStats applies the water multiplier and overrides every burnChance entry whose elementType
/// is Fire and which passes IgnoreStatusConditional. Deactivate reverses the same two modifiers.
/// </summary>
public class FireStanza : Item
{
    public static string staticID = "FireStanza";

    private NumVarStatMod burnChanceMod;
    private NumVarStatMod waterDmgTakenMod;

    public FireStanza()
    {
        ID = staticID;
        category = Item.Category.Offense;

        parentCombineID = FrostFlameStanza.staticID;

        isCursed = true;

        burnChanceMod = new NumVarStatMod(ID, 1, 10, VarStatModType.Override);
        waterDmgTakenMod = new NumVarStatMod(ID, 1, 10, VarStatModType.Multiplicative);
    }

    public override void Activate()
    {
        if(parentEntity.inventory.ContainsItem(IceStanza.staticID))
        {
            parentEntity.inventory.AddItem(FrostFlameStanza.staticID);
            parentEntity.inventory.RemoveItem(IceStanza.staticID);
            parentEntity.inventory.RemoveItem(staticID, true);
        }
        else
        {
            ModifyStats(true);
        }
    }

    public override void Deactivate()
    {
        ModifyStats(false);
    }

    private void ModifyStats(bool givenStatus)
    {
        if(parentEntity == null)
        {
            return;
        }

        parentEntity.health.elemModDict[ElementType.Water].Modify(waterDmgTakenMod, givenStatus);
        StatManager.ModifyAllStatData(burnChanceMod, parentSkillCategory, "burnChance", FireConditional, givenStatus);
    }

    private bool FireConditional(StatData givenData)
    {
        return givenData.GetValue<string>("elementType") == "Fire" && IgnoreStatusConditional(givenData);
    }
}
