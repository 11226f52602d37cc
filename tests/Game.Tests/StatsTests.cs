/*
 * Builds a bare Health with its Entity through NewHealth, then drives the inventory on that
 * Entity: adding ArmorUp changes the damage a hit deals and removing it restores the armor stat,
 * while duplicate, unknown and cursed items follow the inventory's add and remove rules.
 */
using UnityEngine;
using Xunit;

// Relics held in an inventory modify their owner's stats.
public class StatsTests
{
	public StatsTests() { TestEnv.Fresh(); }

	static Health NewHealth(float hp)
	{
		// Health and the Entity that items reach it through, on one object, as on a player or enemy.
		GameObject go = new GameObject("Target");
		// Inactive while the stats are set, so the components' Awake sees them already in place.
		go.SetActive(false);
		Entity entity = go.AddComponent<Entity>();
		Health health = go.AddComponent<Health>();
		health.healthStat = new NumVarStat(hp);
		health.armorStat = new SyncedNumVarStat(0f);
		health.evadeStat = new SyncedNumVarStat(0f);
		health.showDamageNumbers = false;
		entity.health = health;
		go.SetActive(true);
		EngineHost.RunFrames(1);
		return health;
	}

	[Fact]
	public void Relic_InInventoryCutsDamageUntilRemoved()
	{
		Health health = NewHealth(1000);
		Inventory inventory = health.GetComponent<Entity>().inventory;

		Assert.True(inventory.AddItem("ArmorUp"));
		health.TakeDamage(new AttackInfo { damage = 100, showDamageEffect = false });
		// With ArmorUp held, a 100-damage hit costs 95, leaving 905 of 1000.
		Assert.Equal(1000 - 95, health.CurrentHealthValue);

		Assert.True(inventory.RemoveItem("ArmorUp"));
		// Armor falls back to the base 0 given in NewHealth, compared to 5 decimal places.
		Assert.Equal(0f, health.armorStat.CurrentValue, 5);
	}

	[Fact]
	public void Inventory_RelicHeldOnce_CursedStaysUnlessForced_UnknownRefused()
	{
		Inventory inventory = NewHealth(100).GetComponent<Entity>().inventory;
		Assert.True(inventory.AddItem("ArmorUp"));
		Assert.False(inventory.AddItem("ArmorUp"));
		Assert.False(inventory.AddItem("NoSuchRelic"));

		Item cursed = Item.CreateItem("ArmorUp");
		// A new ID keeps the copy from being refused as a second ArmorUp.
		cursed.ID = "CursedCopy";
		cursed.isCursed = true;
		Assert.True(inventory.AddItem(cursed));
		Assert.Equal(1, inventory.CursedCount);
		Assert.False(inventory.RemoveItem("CursedCopy"));
		Assert.True(inventory.ContainsItem("CursedCopy"));
		// Only the forced removal takes a cursed item out.
		Assert.True(inventory.RemoveItem("CursedCopy", true));
		Assert.False(inventory.ContainsItem("CursedCopy"));
	}
}
