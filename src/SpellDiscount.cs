/*
 * Gives a 20% multiplicative discount on skill store cards that are not priced in platinum. It
 * changes the cards already listed and subscribes to the spawn event for cards created later, and
 * deactivation undoes both. Activation does nothing while GroupItemCreated reports the parent
 * group item.
 */
using UnityEngine;

public class SpellDiscount : Item
{
	public static string staticID = "SpellDiscount";

	NumVarStatMod discountMod;

	public SpellDiscount() : base()
	{
		ID = staticID;
		category = Category.Misc;
		parentGroupID = DiscountGroupItem.staticID;
		discountMod = new NumVarStatMod(ID, -0.2f, 10, VarStatModType.Multiplicative);
	}

	protected override string ExtraInfo { get { return PercentToStr(discountMod, "-"); } }

	public override void Activate()
	{
		SetEventHandlers(true);
	}

	public override void Deactivate()
	{
		SetEventHandlers(false);
	}

	void SetEventHandlers(bool givenStatus)
	{
		// The group check applies only to activation, so deactivation always removes the mods and
		// the subscription.
		if (givenStatus && GroupItemCreated(parentGroupID))
			return;

		// Set cost mods
		ApplyCostMods(givenStatus);

		// Set event subs
		SkillStoreItem.spawnEventHandlers -= OnItemSpawn;
		if (givenStatus)
			SkillStoreItem.spawnEventHandlers += OnItemSpawn;
	}

	void OnItemSpawn(SkillStoreItem givenItem)
	{
		ApplyDiscountToItem(givenItem, true);
	}

	void ApplyCostMods(bool givenStatus)
	{
		for (int i = 0; i < SkillStoreItem.currentSkills.Count; i++)
		{
			ApplyDiscountToItem(SkillStoreItem.currentSkills[i], givenStatus);
		}
	}

	void ApplyDiscountToItem(StoreItem givenItem, bool givenStatus)
	{
		// Platinum-priced cards and null entries are skipped.
		if (givenItem == null || givenItem.usePlatinumCost)
			return;

		givenItem.costStat.Modify(discountMod, givenStatus);
		// UpdatePrice is called after the mod changes so the shown price follows the new cost.
		givenItem.UpdatePrice();
	}
}
