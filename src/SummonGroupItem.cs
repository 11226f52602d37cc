/// <summary>
/// Misc group item whose ID the summon items use as parentGroupID.
/// </summary>
public class SummonGroupItem : GroupItem
{
    public static string staticID = "SummonGroupItem";

    public SummonGroupItem()
    {
        ID = staticID;
        category = Item.Category.Misc;
    }
}
