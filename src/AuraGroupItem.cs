/*
 * Offense-category group item identified by its static ID, with no behavior of its own here.
 */
using System.Runtime.CompilerServices;

public class AuraGroupItem : GroupItem
{
	public AuraGroupItem()
	{
		ID = staticID;
		category = Category.Offense;
	}
	
	public static string staticID = "AuraGroupItem";
}
