/// <summary>
/// Ice damage bonus of 0.15 built on ElementalDamageUp with useSubElement set. If FireStanza is
/// already held, activation replaces both items with FrostFlameStanza instead of applying the base
/// bonus.
/// </summary>
public class IceStanza : ElementalDamageUp
{
    public static string staticID = "IceStanza";

    public IceStanza() : base(staticID, ElementType.Ice, 0.15f)
    {
        useSubElement = true;
        parentCombineID = FrostFlameStanza.staticID;
    }

    public override void Activate()
    {
        if(parentEntity.inventory.ContainsItem(FireStanza.staticID))
        {
            parentEntity.inventory.AddItem(FrostFlameStanza.staticID);
            parentEntity.inventory.RemoveItem(FireStanza.staticID, true);
            parentEntity.inventory.RemoveItem(staticID);
        }
        else
        {
            base.Activate();
        }
    }
}
