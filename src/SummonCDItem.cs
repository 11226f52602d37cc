/// <summary>
/// Item that decreases the cooldown of summon skills.
/// </summary>
public class SummonCDItem : Item
{
    public static string staticID = "SummonCDItem";
    private NumVarStatMod cdMod;

    public SummonCDItem()
    {
        ID = staticID;
        category = Category.Misc;
        parentGroupID = SummonGroupItem.staticID;
        // Value -0.25 applied to the cooldown stat of summon skills.
        cdMod = new NumVarStatMod(ID, -0.25f);
    }

    protected override string ExtraInfo => PercentToStr(cdMod, "-");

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
        // The group check blocks only applying. Removal always runs, so deactivating still takes
        // the mod off.
        if (givenStatus && GroupItemCreated(SummonGroupItem.staticID))
            return;

        if (!SetParentAsPlayer())
            return;

        Player.ModifySkills(cdMod, parentPlayer, StatData.cdStr, IsSummonSkillConditional, givenStatus);
    }
    /// <summary>
    /// Null-safe, so empty skill slots are skipped.
    /// </summary>
    private bool IsSummonSkillConditional(Player.SkillState givenSkill)
    {
        return givenSkill != null && givenSkill.isSummonSkill;
    }
}
