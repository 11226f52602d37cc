/*
 * An item that sets the holder's health evadeCrit flag while held and clears it on removal.
 * Nothing changes if the item has no parent entity.
 */
using UnityEngine;

public class EvadeCrit : Item
{
    public EvadeCrit()
    {
        ID = staticID;
        category = Item.Category.Defense;
    }
    public static string staticID = "EvadeCrit";

    public override void Activate()
    {
        SetModStatus(true);
    }

    public override void Deactivate()
    {
        SetModStatus(false);
    }

    void SetModStatus(bool givenStatus)
    {
        if (parentEntity != null)
            parentEntity.health.evadeCrit = givenStatus;
    }
}
