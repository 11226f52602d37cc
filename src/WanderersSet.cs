/// <summary>
/// Combine-only signature item carrying the doll's overdrive mods: pause override 0, decay rate 2.5
/// and progress gain 2.0 for its category. It adds a 0.25 multiplicative damage mod on the current
/// signature skill, without the doll's overdrive-damage penalty.
/// </summary>
public class WanderersSet : SignatureModItem
{
    public static string staticID = "WanderersSet";
    private NumVarStatMod odPauseMod;
    private NumVarStatMod odGainMod;
    private NumVarStatMod odDecayMod;
    private NumVarStatMod sigDamageMod;

    public WanderersSet()
    {
        ID = staticID;
        category = Item.Category.Offense;
        combineOnly = true;
        odPauseMod = new NumVarStatMod(ID, 0f, 10, VarStatModType.Override);
        odGainMod = new NumVarStatMod(ID, 2f, 10, VarStatModType.Multiplicative);
        odDecayMod = new NumVarStatMod(ID, 2.5f, 10, VarStatModType.Multiplicative);
        sigDamageMod = new NumVarStatMod(ID, 0.25f, 10, VarStatModType.Multiplicative);
    }

    public override void SetItemStatus(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }
        // Signature tracking runs first, so the damage mod is placed or cleared before the
        // player-wide overdrive changes.
        base.SetItemStatus(givenStatus);
        parentPlayer.SetODPauseValue(odPauseMod, givenStatus);
        parentPlayer.overdriveBuildDecayRate.Modify(odDecayMod, givenStatus);
        StatManager.ModifyAllStatData(odGainMod, parentSkillCategory, StatData.odProgStr, new StatManager.ModApplyConditional(IgnoreStatusConditional), givenStatus);
    }

    public override void SetModStatus(bool givenStatus)
    {
        if (this.currentSig != null)
        {
            // currentSig is set by the base's ApplyMods, so this does nothing until a signature
            // skill exists.
            this.currentSig.skillData.ModifyMod(StatData.damageStr, this.sigDamageMod, givenStatus);
        }
    }
}
