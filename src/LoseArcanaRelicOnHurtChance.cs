/*
 * Cursed, hub-only item. While it is held, every store item and skill that isn't platinum-priced
 * gets a -0.75 multiplicative cost modifier, both those already listed and those spawned later. In
 * return, each time the owner actually takes damage there is a 25% chance to remove either a
 * random standard skill or a random inventory item, with a three-second cooldown between losses.
 * SetModStatus applies all of this on activation and withdraws it on deactivation, symmetrically.
 */
using System;
using UnityEngine;

public class LoseArcanaRelicOnHurtChance : Item
{
	public static string staticID = "LoseArcanaRelicOnHurtChance";

	private static float stealChance = 0.25f;

	private Player.SkillState skillToSteal;
	private Item itemToSteal;
	private ChaosQuickStopwatch cdStopwatch = new ChaosQuickStopwatch(3f);
	private NumVarStatMod discountMod;

	public LoseArcanaRelicOnHurtChance()
	{
		ID = staticID;
		category = Item.Category.Misc;

		isCursed = true;
		hubOnly = true;

		discountMod = new NumVarStatMod(ID, -0.75f, 10, VarStatModType.Multiplicative);
	}

	override public void Activate() => SetModStatus(true);

	override public void Deactivate() => SetModStatus(false);

	private void SetModStatus(bool givenStatus)
	{
		if (!SetParentAsPlayer())
		{
			return;
		}

		// Unsubscribes from every active player, then subscribes only the item's owner, on whom losses fall.
		foreach (Player player in GameController.activePlayers)
		{
			if (player == null)
			{
				continue;
			}

			player.health.takeDamageActualHandlers -= OnTakeDamage;

			if (givenStatus && (player == parentPlayer))
			{
				player.health.takeDamageActualHandlers += OnTakeDamage;
			}
		}

		ApplyCostMods(givenStatus);

		// Both store types use the overloaded OnItemSpawn, and each event picks the overload that
		// matches its delegate type. Removing before adding prevents double registration.
		ItemStoreItem.spawnEventHandlers -= OnItemSpawn;
		SkillStoreItem.spawnEventHandlers -= OnItemSpawn;

		if (givenStatus)
		{
			ItemStoreItem.spawnEventHandlers += OnItemSpawn;
			SkillStoreItem.spawnEventHandlers += OnItemSpawn;
		}
	}

	private void OnItemSpawn(ItemStoreItem givenItem)
		=> ApplyDiscountToItem(givenItem, true);

	private void OnItemSpawn(SkillStoreItem givenItem)
		=> ApplyDiscountToItem(givenItem, true);

	private void ApplyCostMods(bool givenStatus)
	{
		for (int i = 0; i < ItemStoreItem.currentItems.Count; i++)
		{
			ApplyDiscountToItem(ItemStoreItem.currentItems[i], givenStatus);
		}

		for (int i = 0; i < SkillStoreItem.currentSkills.Count; i++)
		{
			ApplyDiscountToItem(SkillStoreItem.currentSkills[i], givenStatus);
		}
	}

	private void ApplyDiscountToItem(StoreItem givenItem, bool givenStatus)
	{
		// Platinum-priced entries are skipped both when the modifier is applied and when it is
		// removed, so add and remove calls stay paired.
		if ((givenItem == null) ||
			(givenItem.usePlatinumCost))
		{
			return;
		}

		givenItem.costStat.Modify(discountMod, givenStatus);
		// Refreshes the displayed price after the cost stat changes.
		givenItem.UpdatePrice(null);
	}

	private void OnTakeDamage(AttackInfo givenAtkInfo, Entity attackEntity)
	{
		// Random.value lies in [0, 1], so values above 0.25 return early and about one qualifying
		// hit in four goes on. A dead or zero-health owner loses nothing.
		if ((cdStopwatch.IsRunning) || (parentPlayer == null) ||
			(parentPlayer.health.CurrentHealthValue <= 0) || (parentPlayer.fsm.currentStateName.Contains("Dead")) ||
			(UnityEngine.Random.value > stealChance))
		{
			return;
		}

		skillToSteal = parentPlayer.GetRandomStandardSkill(true, true);
		itemToSteal = parentPlayer.inventory.GetRandomItem(true);

		// Nothing to take: returns before the cooldown starts, so the next hit can roll again.
		if ((skillToSteal == null) && (itemToSteal == null))
		{
			return;
		}
		else if ((skillToSteal != null) && (itemToSteal != null))
		{
			// When both a skill and an item are available, a coin flip keeps exactly one of them.
			if (Globals.RandBool)
			{
				skillToSteal = null;
			}
			else
			{
				itemToSteal = null;
			}
		}

		cdStopwatch.IsRunning = true;

		if (skillToSteal != null)
		{
			parentPlayer.RemoveSkill(skillToSteal);
		}
		else
		{
			parentPlayer.inventory.RemoveItem(itemToSteal.ID, false, true);
		}
	}
}
