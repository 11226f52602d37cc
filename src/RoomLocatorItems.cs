// =====================================
public class ItemStoreLocatorItem : RoomLocatorItem
{
    public static string staticID = "ItemStoreLocatorItem";
    /// <summary>
    /// Points at the item merchant; the combine and group IDs come from the base constructor.
    /// </summary>
    public ItemStoreLocatorItem() : base(staticID, Compass.CompassIndicatorType.ItemMerchant) { }
}

// =====================================
public class SkillStoreLocatorItem : RoomLocatorItem
{
    public static string staticID = "SkillStoreLocatorItem";
    public SkillStoreLocatorItem() : base(staticID, Compass.CompassIndicatorType.SpellMerchant) { }
}

// =====================================
public class MiscRoomLocatorItem : RoomLocatorItem
{
    public static string staticID = "MiscRoomLocatorItem";
    public MiscRoomLocatorItem() : base(staticID, Compass.CompassIndicatorType.MiscRoom) { }

    /// <summary>
    /// The misc room's type is only known per level, so it is read from Level.miscType at every
    /// load and replaces the MiscRoom type from the constructor.
    /// </summary>
    public override void OnLoadComplete()
    {
        compassType = Level.miscType;
        base.OnLoadComplete();
    }
}

// =====================================
public class RoomLocatorGroupItem : GroupItem
{
    public static string staticID = "RoomLocatorGroupItem";
    /// <summary>
    /// ExitRoomLocatorItem looks for this group in the inventory, absorbs the locators in its
    /// inventory and then removes it.
    /// </summary>
    public RoomLocatorGroupItem()
    {
        ID = staticID;
        category = Item.Category.Misc;
    }
}
