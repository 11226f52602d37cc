/// <summary>
/// Raises the max-summon stat of the player's minion skills by an additive 2.0 while active,
/// applying the change through a per-skill callback passed to Player.ModifySkills.
/// </summary>
public class SummonHealthItem : Item
{
    public static string staticID = "SummonHealthItem";
    /// <summary>
    /// Static, so every instance shares this one mod object and its value.
    /// </summary>
    private static NumVarStatMod summonInc = new NumVarStatMod(staticID, 2.0f, 10, VarStatModType.Additive);

    public SummonHealthItem()
    {
        ID = staticID;
        category = Item.Category.Misc;
        parentGroupID = SummonGroupItem.staticID;
    }

    protected override string ExtraInfo
    {
        get
        {
            // Concatenates the raw value, so 2.0f prints as "+ 2".
            return "+ " + summonInc.modValue;
        }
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
        // Same group gate as the other summon items: only enabling is blocked.
        if (givenStatus && GroupItemCreated(SummonGroupItem.staticID))
        {
            return;
        }
        if (!SetParentAsPlayer())
        {
            return;
        }
        Player.ModifySkills(parentPlayer, (Item.IsMinionSkill), new Player.SkillApplyResult(IsMinionSkillApply), givenStatus);
    }

    private void IsMinionSkillApply(Player.SkillState givenSkill, bool givenStatus)
    {
        (givenSkill as Player.UseBaseMinion).maxSummonStat.Modify(summonInc, givenStatus);
    }
}
