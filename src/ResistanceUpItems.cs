/// <summary>
/// Lowers the damage that the holder takes from one element by 25% (a multiplicative mod on the
/// holder's elemModDict entry). Members of ResistanceUpGroupItem.
/// </summary>
public abstract class ResistanceUpItem : GroupMemberItem
{
    /// <summary>
    /// Key into the holder's health.elemModDict. Only that element's entry is ever changed.
    /// </summary>
    protected ElementType element;
    protected NumVarStatMod resistMod;

    protected ResistanceUpItem(string givenID, ElementType givenElement)
    {
        ID = givenID;
        category = Item.Category.Defense;
        parentGroupID = ResistanceUpGroupItem.staticID;
        element = givenElement;
        // One mod object per item. SetModStatus adds and removes this same instance.
        resistMod = new NumVarStatMod(givenID, -0.25f, 10, VarStatModType.Multiplicative, false);
    }

    /// <summary>
    /// The extra info is built from resistMod with a "+" prefix.
    /// </summary>
    protected override string ExtraInfo { get { return PercentToStr(resistMod, "+"); } }

    protected override void SetModStatus(bool givenStatus)
    {
        // With no holder, no health or no entry for this element, nothing happens, so the mod is
        // neither added nor removed.
        if (parentEntity != null && parentEntity.health != null && parentEntity.health.elemModDict.ContainsKey(element))
        {
            // Passing true adds resistMod to the element's entry, and passing false takes it off
            // again.
            parentEntity.health.elemModDict[element].Modify(resistMod, givenStatus);
        }
    }
}

/// <summary>
/// Each concrete item only fixes its ID and element; all of its behaviour comes from
/// ResistanceUpItem.
/// </summary>
public class FireResistanceUp : ResistanceUpItem
{
    public static string staticID = "FireResistanceUp";

    public FireResistanceUp() : base(staticID, ElementType.Fire) { }
}

public class AirResistanceUp : ResistanceUpItem
{
    public static string staticID = "AirResistanceUp";

    public AirResistanceUp() : base(staticID, ElementType.Air) { }
}

public class EarthResistanceUp : ResistanceUpItem
{
    public static string staticID = "EarthResistanceUp";

    public EarthResistanceUp() : base(staticID, ElementType.Earth) { }
}

public class LightningResistanceUp : ResistanceUpItem
{
    public static string staticID = "LightningResistanceUp";

    public LightningResistanceUp() : base(staticID, ElementType.Lightning) { }
}

public class WaterResistanceUp : ResistanceUpItem
{
    public static string staticID = "WaterResistanceUp";

    public WaterResistanceUp() : base(staticID, ElementType.Water) { }
}

/// <summary>
/// Groups the elemental resistance relics; it holds no stat mods itself.
/// </summary>
public class ResistanceUpGroupItem : GroupItem
{
    public static string staticID = "ResistanceUpGroupItem";

    public ResistanceUpGroupItem()
    {
        // Uses staticID as its ID, the same string that each member stores as its parentGroupID.
        ID = staticID;
        category = Item.Category.Defense;
    }
}
