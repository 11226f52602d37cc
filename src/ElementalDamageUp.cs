/// <summary>
/// Raises the damage of the holder's skills of one element by a share (e.g. 0.15 for +15%).
/// With useSubElement the skills' sub-element (subEleFieldStr) is checked instead of their element.
/// </summary>
public class ElementalDamageUp : Item
{
    public ElementType element;
    public bool useSubElement = false;

    protected string elementFieldStr = "elementType";
    protected string subEleFieldStr = "subElementType";

    protected NumVarStatMod damageMod;

    public ElementalDamageUp(string givenID, ElementType givenElement, float givenValue)
    {
        ID = givenID;
        category = Item.Category.Offense;
        element = givenElement;
        damageMod = new NumVarStatMod(givenID, givenValue, 10, VarStatModType.Multiplicative);
    }

    public override void Activate()
    {
        ModifyStats(true);
    }

    public override void Deactivate()
    {
        ModifyStats(false);
    }

    private void ModifyStats(bool givenStatus)
    {
        StatManager.ModifyAllStatData(damageMod, parentSkillCategory, StatData.damageStr, ElementConditional, givenStatus);
    }

    private bool ElementConditional(StatData givenData)
    {
        return givenData.GetValue<string>(useSubElement ? subEleFieldStr : elementFieldStr) == element.ToString();
    }
}
