/// <summary>
/// Misc group item known by its static ID, with no behavior of its own.
/// </summary>
public class WithCursedRelicsGroupItem : GroupItem
{
    public static string staticID = "WithCursedRelicsGroupItem";

    public WithCursedRelicsGroupItem()
    {
        ID = staticID;
        category = Item.Category.Misc;
    }
}
