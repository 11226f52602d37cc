/*
 * Gives 0.01 armor per item in the owner's inventory. The count is redone and the mod re-applied
 * whenever the inventory changes. Activation applies the mod and subscribes; deactivation removes
 * both.
 */
using UnityEngine;

public class ArmorUpWithInventoryCount : Item
{
	public ArmorUpWithInventoryCount()
	{
		ID = staticID;
		category = Category.Defense;
		armorMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Additive);
	}

	protected override string ExtraInfo {get {return Globals.PercentToStr(armorMod, "+");}}

	public static string staticID = "ArmorUpWithInventoryCount";

	private NumVarStatMod armorMod;
	private int currentCount;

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
		if(parentEntity == null){return;}
		ApplyArmorMod(givenStatus);
		parentEntity.inventory.inventoryChangeEventHandler -= OnInventoryChange;
		if(givenStatus){parentEntity.inventory.inventoryChangeEventHandler += OnInventoryChange;}
	}

	private void OnInventoryChange(Item givenItem, bool givenStatus)
	{
		if(parentEntity != null){ApplyArmorMod(true);}
	}

	private void ApplyArmorMod(bool givenStatus)
	{
		if(givenStatus)
		{
			currentCount = 0;
			// Items that stand for several entries count by their own totals: the clear-inventory
			// damage item by its itemCount and group items by their Count. Every other item counts
			// once.
			foreach(Item item in parentEntity.inventory.itemDict.Values)
			{
				if(item.ID == DamageUpClearInventory.staticID)
				{
					currentCount += (item as DamageUpClearInventory).itemCount;
				}
				else if(item.isGroupItem)
				{
					currentCount += (item as GroupItem).Count;
				}
				else
				{
					currentCount++;
				}
			}
			// Eight counted items give 8 * 0.01 = 0.08 armor.
			armorMod.modValue = currentCount * 0.01f;
		}
		parentEntity.health.armorStat.Modify(armorMod, givenStatus);
	}
}
