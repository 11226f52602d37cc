/// <summary>
/// Scales the duration stat of the player's summon skills by a 0.50 multiplicative mod while
/// active, and ExtraInfo shows it as a percentage with a plus sign.
/// </summary>
public class SummonDurationItem : Item
{
    public static string staticID = "SummonDurationItem";
    private NumVarStatMod durationMod;

    public SummonDurationItem()
    {
        ID = staticID;
        category = Item.Category.Misc;
        parentGroupID = SummonGroupItem.staticID;
        durationMod = new NumVarStatMod(ID, 0.50f, 10, VarStatModType.Multiplicative);
    }

    protected override string ExtraInfo
    {
        get
        {
            return PercentToStr(durationMod, "+");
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
        // When the summon group item is reported created, enabling is skipped; disabling is never
        // blocked by this check, so the mod can still be removed.
        if (givenStatus && GroupItemCreated(SummonGroupItem.staticID))
        {
            return;
        }
        if (!SetParentAsPlayer())
        {
            return;
        }
        Player.ModifySkills(durationMod, parentPlayer, StatData.durStr, (Item.IsSummonSkill), givenStatus);
    }
}
