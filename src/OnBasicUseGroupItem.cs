/*
 * Group item with its own ID, placed in the offense category and adding no behavior of its own.
 */
using UnityEngine;

public class OnBasicUseGroupItem : GroupItem
{
	#region Constructors
	public OnBasicUseGroupItem()
	{
		ID = staticID;
		category = Item.Category.Offense;
	}
	#endregion

	public static string staticID = "OnBasicUseGroupItem";
}
