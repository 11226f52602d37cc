/// <summary>
/// Trades health for damage. While active, the parent entity's health stat carries a -0.3
/// multiplicative mod, and every damage stat of the owner's skill category carries a +0.2
/// multiplicative mod. The same SetModStatus applies both mods or removes both.
/// </summary>
public class GlassCannon : Item {
    public static string staticID = "GlassCannon";

    private NumVarStatMod damageMod;
    private NumVarStatMod healthMod;

    public GlassCannon() {
        ID = GlassCannon.staticID;
        category = Category.Offense;
        isCursed = true;

        damageMod = new NumVarStatMod(ID, 0.2f, 10, VarStatModType.Multiplicative, false);
        healthMod = new NumVarStatMod(ID, -0.3f, 10, VarStatModType.Multiplicative, false);
    }

    // extra info -------------------------------------------------------------

    protected override string ExtraInfo { get { return(PercentToStr(damageMod, "+")); } }

    // methods ----------------------------------------------------------------

    public override void Activate() { SetModStatus(true); }
    public override void Deactivate() { SetModStatus(false); }

    private void SetModStatus(bool givenStatus) {
        // It relies on parentEntity directly instead of SetParentAsPlayer, and does nothing while
        // it is null.
        if (parentEntity == null) { return; }

        parentEntity.health.healthStat.Modify(healthMod, givenStatus);
        StatManager.ModifyAllStatData(damageMod, parentSkillCategory, "damage", IgnoreStatusConditional, 
                                      givenStatus);
    }
}
