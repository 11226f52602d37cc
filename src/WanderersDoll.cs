/// <summary>
/// Cursed signature item with two outcomes. If WanderersFigurine is held when it is enabled, the
/// two merge into WanderersSet. Otherwise it overrides the overdrive pause value with 0, applies
/// 2.5 to overdrive decay rate and 2.0 to overdrive progress for its category, and puts a -0.50 mod
/// on the current signature skill's overdrive damage.
/// </summary>
public class WanderersDoll : SignatureModItem
{
    public static string staticID = "WanderersDoll";
    private NumVarStatMod odPauseMod;
    private NumVarStatMod odGainMod;
    private NumVarStatMod odDecayMod;
    private NumVarStatMod odDamageMod;

    public WanderersDoll()
    {
        ID = staticID;
        category = Item.Category.Misc;
        parentCombineID = WanderersSet.staticID;
        isCursed = true;
        odPauseMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Override);
        odGainMod = new NumVarStatMod(ID, 2.0f, 10, VarStatModType.Multiplicative);
        odDecayMod = new NumVarStatMod(ID, 2.5f, 10, VarStatModType.Multiplicative);
        odDamageMod = new NumVarStatMod(ID, -0.50f, 10, VarStatModType.Multiplicative);
    }
    public override void SetItemStatus(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }
        // On enable with the figurine held, the pair becomes WanderersSet, and the return skips
        // all of this item's mods.
        if (givenStatus && parentPlayer.inventory.ContainsItem(WanderersFigurine.staticID))
        {
            parentPlayer.inventory.AddItem(WanderersSet.staticID, false, true);
            parentPlayer.inventory.RemoveItem(WanderersFigurine.staticID, false, false);
            parentPlayer.inventory.RemoveItem(staticID, true, false);
            return;
        }
        // On disable, the base clears the signature mod through SetModStatus before dropping
        // currentSig, and the player-wide mods below are removed afterwards.
        base.SetItemStatus(givenStatus);
        parentPlayer.SetODPauseValue(odPauseMod, givenStatus);
        parentPlayer.overdriveBuildDecayRate.Modify(odDecayMod, givenStatus);
        StatManager.ModifyAllStatData(odGainMod, parentSkillCategory, StatData.odProgStr, new StatManager.ModApplyConditional(IgnoreStatusConditional), givenStatus);
    }

    public override void SetModStatus(bool givenStatus)
    {
        // Null until a signature skill has been seen, so nothing is applied before then.
        if (this.currentSig != null)
        {
            this.currentSig.skillData.ModifyMod(StatData.odDmgStr, this.odDamageMod, givenStatus);
        }
    }
}
