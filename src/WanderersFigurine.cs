/// <summary>
/// Signature item that adds a 0.20 multiplicative damage mod to the player's current signature
/// skill. If WanderersDoll is already held when it is enabled, both are replaced by WanderersSet
/// instead. Only signature damage is touched here.
/// </summary>
public class WanderersFigurine : SignatureModItem
{
    public static string staticID = "WanderersFigurine";
    private NumVarStatMod damageMod;

    public WanderersFigurine()
    {
        ID = staticID;
        category = Item.Category.Offense;
        parentCombineID = WanderersSet.staticID;
        damageMod = new NumVarStatMod(ID, 0.20f, 10, VarStatModType.Multiplicative);
    }

    protected override string ExtraInfo
    {
        get
        {
            return PercentToStr(damageMod, "+");
        }
    }

    public override void SetItemStatus(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }
        // The same merge check sits in WanderersDoll, so whichever of the two is enabled second
        // performs the swap.
        if (givenStatus && parentPlayer.inventory.ContainsItem(WanderersDoll.staticID))
        {
            parentPlayer.inventory.AddItem(WanderersSet.staticID, false, true);
            parentPlayer.inventory.RemoveItem(WanderersDoll.staticID, true, false);
            parentPlayer.inventory.RemoveItem(staticID, false, false);
            return;
        }
        base.SetItemStatus(givenStatus);
    }

    public override void SetModStatus(bool givenStatus)
    {
        // Stays idle until the base has recorded a signature skill.
        if (this.currentSig != null)
        {
            this.currentSig.skillData.ModifyMod(StatData.damageStr, this.damageMod, givenStatus);
        }
    }
}
