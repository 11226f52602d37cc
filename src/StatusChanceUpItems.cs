/// <summary>
/// Adds or removes a relic's mod on one field of the relic's skills (parentSkillCategory) of one
/// element, leaving out status-effect stat data.
/// </summary>
public static class ElementSkillMod
{
    public static void Modify(Item givenItem, NumVarStatMod givenMod, string givenFieldStr, ElementType givenElement, bool givenStatus)
    {
        StatManager.ModifyAllStatData(givenMod, givenItem.parentSkillCategory, givenFieldStr, givenData => givenData.GetValue<string>(StatData.eleStr) == givenElement.ToString() && givenItem.IgnoreStatusConditional(givenData), givenStatus);
    }
}

/// <summary>
/// Adds 8 points of a status effect's chance (additive, as CritChanceUp) to the holder's skills of
/// the element that causes it. Members of StatusChanceUpGroupItem.
/// </summary>
public abstract class StatusChanceUpItem : GroupMemberItem
{
    protected ElementType element;
    protected string chanceFieldStr;
    protected NumVarStatMod chanceMod;

    protected StatusChanceUpItem(string givenID, ElementType givenElement, string givenFieldStr)
    {
        ID = givenID;
        category = Item.Category.Offense;
        parentGroupID = StatusChanceUpGroupItem.staticID;
        element = givenElement;
        chanceFieldStr = givenFieldStr;
        chanceMod = new NumVarStatMod(givenID, 0.08f, 10, VarStatModType.Additive);
    }

    protected override string ExtraInfo { get { return PercentToStr(chanceMod, "+"); } }

    protected override void SetModStatus(bool givenStatus)
    {
        ElementSkillMod.Modify(this, chanceMod, chanceFieldStr, element, givenStatus);
    }
}

public class BurnChanceUp : StatusChanceUpItem
{
    public static string staticID = "BurnChanceUp";

    public BurnChanceUp() : base(staticID, ElementType.Fire, StatData.burnChStr) { }
}

public class SlowChanceUp : StatusChanceUpItem
{
    public static string staticID = "SlowChanceUp";

    public SlowChanceUp() : base(staticID, ElementType.Air, StatData.slowChStr) { }
}

public class PoisonChanceUp : StatusChanceUpItem
{
    public static string staticID = "PoisonChanceUp";

    public PoisonChanceUp() : base(staticID, ElementType.Earth, StatData.psnChStr) { }
}

public class ShockChanceUp : StatusChanceUpItem
{
    public static string staticID = "ShockChanceUp";

    public ShockChanceUp() : base(staticID, ElementType.Lightning, StatData.shockChStr) { }
}

public class FreezeChanceUp : StatusChanceUpItem
{
    public static string staticID = "FreezeChanceUp";

    public FreezeChanceUp() : base(staticID, ElementType.Water, StatData.frzChStr) { }
}

/// <summary>
/// Groups the status chance relics; it holds no stat mods itself.
/// </summary>
public class StatusChanceUpGroupItem : GroupItem
{
    public static string staticID = "StatusChanceUpGroupItem";

    public StatusChanceUpGroupItem()
    {
        ID = staticID;
        category = Item.Category.Offense;
    }
}

/// <summary>
/// Raises a damage-over-time status effect's level by one on the holder's skills of the element
/// that causes it.
/// </summary>
public abstract class StatusLevelUpItem : Item
{
    protected ElementType element;
    protected string levelFieldStr;
    protected NumVarStatMod levelMod;

    protected StatusLevelUpItem(string givenID, ElementType givenElement, string givenFieldStr)
    {
        ID = givenID;
        category = Item.Category.Offense;
        element = givenElement;
        levelFieldStr = givenFieldStr;
        levelMod = new NumVarStatMod(givenID, 1, 10, VarStatModType.Additive);
    }

    protected override string ExtraInfo { get { return "+" + (int)levelMod.modValue; } }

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
        ElementSkillMod.Modify(this, levelMod, levelFieldStr, element, givenStatus);
    }
}

public class BurnLevelUp : StatusLevelUpItem
{
    public static string staticID = "BurnLevelUp";

    public BurnLevelUp() : base(staticID, ElementType.Fire, StatData.burnLvStr) { }
}

public class PoisonLevelUp : StatusLevelUpItem
{
    public static string staticID = "PoisonLevelUp";

    public PoisonLevelUp() : base(staticID, ElementType.Earth, StatData.psnLvStr) { }
}

public class ShockLevelUp : StatusLevelUpItem
{
    public static string staticID = "ShockLevelUp";

    public ShockLevelUp() : base(staticID, ElementType.Lightning, StatData.shockLvStr) { }
}
