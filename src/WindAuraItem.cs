/*
 * Spawns a wind field parented to the player while active and destroys it on deactivation, unless
 * the aura group item is reported created.
 */
using System;
using UnityEngine;

public class WindAuraItem : Item
{
    public static string staticID = "WindAuraItem";
    private WindField currentWF;

    public WindAuraItem()
    {
        ID = staticID;
        category = Item.Category.Offense;
        parentGroupID = AuraGroupItem.staticID;
    }

    public override void Activate()
    {
        if (GroupItemCreated(AuraGroupItem.staticID))
        {
            return;
        }
        if (!SetParentAsPlayer())
        {
            return;
        }
        // Parenting to the player's transform keeps the field moving with them; it is initialized
        // with the player's skill category and this item's ID.
        currentWF = Globals.ChaosInst<WindField>(WindField.Prefab, parentPlayer.transform, new Vector3?(parentPlayer.transform.position), default(Quaternion?)); 
        currentWF.Initialize(parentPlayer, parentPlayer.skillCategory, staticID);
    }

    public override void Deactivate()
    {
        // Clearing the reference after destroying lets a later Activate spawn a fresh field.
        if (currentWF != null && currentWF.gameObject != null)
        {
            UnityEngine.Object.Destroy(currentWF.gameObject);
            currentWF = null;
        }
    }
}
