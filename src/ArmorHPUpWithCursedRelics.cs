/*
 * Grants armor and max health that scale with the number of cursed items in the owner's inventory.
 * Activation applies both mods and subscribes to inventory changes, so each later change recounts
 * cursed items and re-applies the mods with fresh values. Deactivation removes the mods and the
 * subscription. When the cursed-relics group item exists, activation is skipped.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class ArmorHPUpWithCursedRelics : Item
{
	public ArmorHPUpWithCursedRelics()
	{
		ID = staticID;
		category = Category.Defense;
		parentGroupID = WithCursedRelicsGroupItem.staticID;
		armorMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Additive);
		healthMod = new NumVarStatMod(ID, 0, 10, VarStatModType.Additive);
	}

	protected override string ExtraInfo { get {return Globals.PercentToStr(armorMod, "+") + " | + " + (int)healthMod.modValue;} }

	public static string staticID = "ArmorHPUpWithCursedRelics";
	private static float armorIncrease = 0.01f;
	private static int healthIncrease = 15;

	private NumVarStatMod armorMod;
	private NumVarStatMod healthMod;
	private int cursedCount;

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
		// Only activation is blocked by the group item; deactivation still goes through.
		if(givenStatus && GroupItemCreated(WithCursedRelicsGroupItem.staticID)){return;}
		if(parentEntity == null){return;}
		ApplyMod(givenStatus);
		// Removing the handler first keeps it from being attached twice if Activate runs
		// repeatedly.
		parentEntity.inventory.inventoryChangeEventHandler -= OnInventoryChange;
		if(givenStatus){parentEntity.inventory.inventoryChangeEventHandler += OnInventoryChange;}
	}

	private void OnInventoryChange(Item givenItem, bool givenStatus)
	{
		ApplyMod(true);
	}

	private void ApplyMod(bool givenStatus)
	{
		if(parentEntity == null){return;}
		if(givenStatus)
		{
			cursedCount = parentEntity.inventory.CursedCount;
			// With three cursed items, armor becomes 0.01 * 3 = 0.03 and health 15 * 3 = 45.
			armorMod.modValue = armorIncrease * cursedCount;
			healthMod.modValue = healthIncrease * cursedCount;
		}
		parentEntity.health.armorStat.Modify(armorMod, givenStatus);
		parentEntity.health.healthStat.Modify(healthMod, givenStatus);
	}
}
