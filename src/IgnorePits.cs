/*
 * Lets an entity ignore pits. Activation sets the fall component's flag and ignoreFall mod and
 * deactivates preventFallCollider's object. Deactivation reverses all three.
 */
using UnityEngine;

public class IgnorePits : Item
{
    public static string staticID = "IgnorePits";
    BoolVarStatMod ignorePitsMod;

    public IgnorePits()
    {
        ID = staticID;
        category = Category.Defense;
        ignorePitsMod = new BoolVarStatMod(ID, true);
    }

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
        if (parentEntity == null || parentEntity.fall == null)
        {
            return;
        }
        parentEntity.fall.hasIgnorePitsItem = givenStatus;
        parentEntity.fall.ignoreFall.Modify(ignorePitsMod, givenStatus);
        // The collider is optional. When it is present, its object is active only while the item
        // is not held.
        if (parentEntity.preventFallCollider != null)
        {
            parentEntity.preventFallCollider.gameObject.SetActive(!givenStatus);
        }
    }
}
