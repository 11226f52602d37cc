/// <summary>
/// Raise the damage of the holder's skills of one element by 15% (see ElementalDamageUp).
/// </summary>
public class FireDamageUp : ElementalDamageUp
{
    public static string staticID = "FireDamageUp";

    /// <summary>
    /// 0.15 is the multiplicative share, so Fire skills deal 115% damage.
    /// </summary>
    public FireDamageUp() : base(staticID, ElementType.Fire, 0.15f) { }
}

/// <summary>
/// The other four classes differ only in ID and element.
/// </summary>
public class AirDamageUp : ElementalDamageUp
{
    public static string staticID = "AirDamageUp";

    public AirDamageUp() : base(staticID, ElementType.Air, 0.15f) { }
}

public class EarthDamageUp : ElementalDamageUp
{
    public static string staticID = "EarthDamageUp";

    public EarthDamageUp() : base(staticID, ElementType.Earth, 0.15f) { }
}

public class LightningDamageUp : ElementalDamageUp
{
    public static string staticID = "LightningDamageUp";

    public LightningDamageUp() : base(staticID, ElementType.Lightning, 0.15f) { }
}

public class WaterDamageUp : ElementalDamageUp
{
    public static string staticID = "WaterDamageUp";

    public WaterDamageUp() : base(staticID, ElementType.Water, 0.15f) { }
}
