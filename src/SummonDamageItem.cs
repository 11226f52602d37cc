/// <summary>
/// Item that increases the damage of summon skills.
/// </summary>
public class SummonDamageItem : Item
{
    public static string staticID = "SummonDamageItem";
    private NumVarStatMod damageMod;

    public SummonDamageItem()
    {
        ID = staticID;
        category = Category.Misc;
        parentGroupID = SummonGroupItem.staticID;
        // A 0.2 modifier on the damage stat of summon skills.
        damageMod = new NumVarStatMod(ID, 0.2f);
    }

    protected override string ExtraInfo => PercentToStr(damageMod, "+");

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
        // Like the other summon items, applying is skipped when GroupItemCreated reports the
        // summon group, while removal always goes through.
        if (givenStatus && GroupItemCreated(SummonGroupItem.staticID))
            return;

        if (!SetParentAsPlayer())
            return;

        Player.ModifySkills(damageMod, parentPlayer, StatData.damageStr, IsSummonSkillConditional, givenStatus);
    }
    /// <summary>
    /// Null-safe, so empty skill entries are skipped.
    /// </summary>
    private bool IsSummonSkillConditional(Player.SkillState givenSkill)
    {
        return givenSkill != null && givenSkill.isSummonSkill;
    }
}
