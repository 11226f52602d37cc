/// <summary>
/// Heals the player 3 points for each kill made by a summon skill, with enabling skipped when the
/// summon group item is reported created.
/// </summary>
public class SummonVampiricItem : ModWithKills
{
    public static string staticID = "SummonVampiricItem";

    public SummonVampiricItem()
    {
        ID = staticID;
        category = Item.Category.Misc;
        parentGroupID = SummonGroupItem.staticID;
    }

    public override void SetModStatus(bool givenStatus)
    {
        if (givenStatus && GroupItemCreated(SummonGroupItem.staticID))
        {
            return;
        }
        base.SetModStatus(givenStatus);
    }

    public override void HandleKillEvent(Entity givenEntity, AttackInfo givenInfo)
    {
        // ContainsKey guards the lookup, so kills from skill IDs the player lacks are ignored
        // instead of throwing.
        if (parentPlayer != null && givenInfo != null && parentPlayer.skillsDict.ContainsKey(givenInfo.skillID) && parentPlayer.skillsDict[givenInfo.skillID].isSummonSkill)
        {
            parentPlayer.health.RestoreHealth(3, true, true, false, true);
        }
    }
}
