/// <summary>
/// Makes the holder ignore one status effect, through the same Health flags as
/// PlayerEnemyStatusImmune. Members of ImmuneGroupItem.
/// </summary>
public abstract class StatusImmuneItem : GroupMemberItem
{
    /// <summary>
    /// Sets the ignore flag to true at priority 5. Mods of one type apply lower first and the last
    /// one decides, so a mod on the same flag at the default priority 10 is applied after this one
    /// and decides over it.
    /// </summary>
    protected BoolVarStatMod ignoreMod;

    protected StatusImmuneItem(string givenID)
    {
        ID = givenID;
        category = Item.Category.Defense;
        parentGroupID = ImmuneGroupItem.staticID;
        ignoreMod = new BoolVarStatMod(givenID, true, 5);
    }

    /// <summary>
    /// The holder's flag for this relic's status effect.
    /// </summary>
    protected abstract BoolVarStat GetIgnoreStat(Health givenHealth);

    protected override void SetModStatus(bool givenStatus)
    {
        // Without a parent entity or its Health there is nothing to change, so the call does
        // nothing and the mod is not kept for later.
        if (parentEntity != null && parentEntity.health != null)
        {
            // One mod object, keyed by the relic's ID, is added on true and removed on false;
            // adding it again replaces it rather than stacking.
            GetIgnoreStat(parentEntity.health).Modify(ignoreMod, givenStatus);
        }
    }
}

public class BurnImmune : StatusImmuneItem
{
    public static string staticID = "BurnImmune";

    public BurnImmune() : base(staticID) { }

    /// <summary>
    /// Each subclass maps the shared mod onto one Health flag, here the burn flag.
    /// </summary>
    protected override BoolVarStat GetIgnoreStat(Health givenHealth) { return givenHealth.ignoreBurn; }
}

public class SlowImmune : StatusImmuneItem
{
    public static string staticID = "SlowImmune";

    public SlowImmune() : base(staticID) { }

    protected override BoolVarStat GetIgnoreStat(Health givenHealth) { return givenHealth.ignoreSlow; }
}

public class PoisonImmune : StatusImmuneItem
{
    public static string staticID = "PoisonImmune";

    public PoisonImmune() : base(staticID) { }

    protected override BoolVarStat GetIgnoreStat(Health givenHealth) { return givenHealth.ignorePoison; }
}

public class ShockImmune : StatusImmuneItem
{
    public static string staticID = "ShockImmune";

    public ShockImmune() : base(staticID) { }

    protected override BoolVarStat GetIgnoreStat(Health givenHealth) { return givenHealth.ignoreShock; }
}

public class FreezeImmune : StatusImmuneItem
{
    public static string staticID = "FreezeImmune";

    public FreezeImmune() : base(staticID) { }

    protected override BoolVarStat GetIgnoreStat(Health givenHealth) { return givenHealth.ignoreFreeze; }
}

/// <summary>
/// Groups the status immunity relics; it holds no stat mods itself.
/// </summary>
public class ImmuneGroupItem : GroupItem
{
    /// <summary>
    /// Matches the parentGroupID that each immunity relic sets in its constructor.
    /// </summary>
    public static string staticID = "ImmuneGroupItem";

    public ImmuneGroupItem()
    {
        ID = staticID;
        category = Item.Category.Defense;
    }
}
