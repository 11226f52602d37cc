/*
 * Cursed item that gives 0.16 additive armor while raising non-platinum store prices with a 0.5
 * multiplicative cost mod. On activation it applies the armor, marks up every skill and item
 * already listed, and subscribes to both stores' spawn events so later stock is marked up too.
 * Deactivation reverts the armor and the listed prices and unsubscribes. ExtraInfo shows only the
 * armor bonus.
 */
using UnityEngine;

public class ArmorUpStorePriceUp : Item
{
	public ArmorUpStorePriceUp()
	{
		ID = staticID;
		category = Category.Defense;
		isCursed = true;
		armorMod = new NumVarStatMod(ID, 0.16f, 10, VarStatModType.Additive);
		costMod = new NumVarStatMod(ID, 0.5f, 10, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo {get {return Globals.PercentToStr(armorMod, "+");}}
	
	public static string staticID = "ArmorUpStorePriceUp";

	private NumVarStatMod armorMod;
	private NumVarStatMod costMod;

	public override void Activate()
	{
		SetEventHandlers(true);
	}

	public override void Deactivate()
	{
		SetEventHandlers(false);
	}

	private void SetEventHandlers(bool givenStatus)
	{
		ApplyArmorMod(givenStatus);
		ApplyPriceModToCurrentItems(givenStatus);
		// Removing before adding keeps a single subscription per store across repeated
		// activations.
		SkillStoreItem.spawnEventHandlers -= OnItemSpawn;
		ItemStoreItem.spawnEventHandlers -= OnItemSpawn;
		if(givenStatus)
		{
			SkillStoreItem.spawnEventHandlers += OnItemSpawn;
			ItemStoreItem.spawnEventHandlers += OnItemSpawn;
		}
	}

	private void ApplyArmorMod(bool givenStatus)
	{
		if(parentEntity != null){parentEntity.health.armorStat.Modify(armorMod, givenStatus);}
	}

	private void ApplyPriceModToCurrentItems(bool givenStatus)
	{
		for(int i = 0; i < SkillStoreItem.currentSkills.Count; i++)
		{
			ApplyPriceModToItem(SkillStoreItem.currentSkills[i], givenStatus);
		}

		for(int i = 0; i < ItemStoreItem.currentItems.Count; i++)
		{
			ApplyPriceModToItem(ItemStoreItem.currentItems[i], givenStatus);
		}
	}

	private void OnItemSpawn(StoreItem givenItem)
	{
		ApplyPriceModToItem(givenItem, true);
	}

	private void ApplyPriceModToItem(StoreItem givenItem, bool givenStatus)
	{
		// Platinum-priced items are skipped both when marking up and when reverting.
		if(givenItem.usePlatinumCost){return;}
		givenItem.costStat.Modify(costMod, givenStatus);
		// Refreshes the shown price after the cost stat changes.
		givenItem.UpdatePrice(null);
	}
}
