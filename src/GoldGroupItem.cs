/*
 * Declares the group item that gold-related items use as their parentGroupID, in the Misc
 * category.
 */
using UnityEngine;
using UnityEngine.Events;

public class GoldGroupItem : GroupItem
{
    public static string staticID = "GoldGroupItem";

    public GoldGroupItem()
    {
        ID = staticID;
        category = Category.Misc;
    }
}
