/// <summary>
/// Item that increases the spawn count of summon skills.
/// </summary>
public class SummonCountItem : Item
{
    public static string staticID = "SummonCountItem";
    private NumVarStatMod countMod;

    public SummonCountItem()
    {
        ID = staticID;
        category = Category.Misc;
        parentGroupID = SummonGroupItem.staticID;
        // An additive +1 to the spawn stat of each summon skill.
        countMod = new NumVarStatMod(ID, 1f, statReason: VarStatModType.Additive);
    }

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
        if (givenStatus && GroupItemCreated(SummonGroupItem.staticID))
            return;

        // This overload hands each matching skill to ApplyMods instead of taking a stat key.
        if (SetParentAsPlayer())
            Player.ModifySkills(parentPlayer, IsSummonSkillConditional, ApplyMods, givenStatus);
    }
    private bool IsSummonSkillConditional(Player.SkillState givenSkill)
    {
        return givenSkill != null && givenSkill.isSummonSkill;
    }
    /// <summary>
    /// Adds or removes countMod on the skill's spawn stat, as givenStatus says.
    /// </summary>
    private void ApplyMods(Player.SkillState givenSkill, bool givenStatus)
    {
        givenSkill.skillData.ModifyMod(StatData.spawnStr, countMod, givenStatus);
    }
}
