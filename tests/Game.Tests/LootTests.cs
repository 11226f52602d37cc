using UnityEngine;
using Xunit;

// Gold and platinum, purchases and prices; the wallet rules they rest on.
public class LootTests
{
	public LootTests() { TestEnv.Fresh(); }

	[Fact]
	public void Purchase_RefusedWhenGoldIsShort()
	{
		Player.goldWallet = new GoldWallet(50);
		int spent = 0;
		Player.goldWallet.withdrawEventHandlers += a => spent += a;

		Assert.False(StoreUI.TryPurchase(null, 60));
		Assert.Equal(50, Player.goldWallet.balance);
		Assert.Equal(0, spent);

		Assert.True(StoreUI.TryPurchase(null, 50));
		Assert.Equal(0, Player.goldWallet.balance);
		Assert.Equal(50, spent);
	}

	[Fact]
	public void Wallet_DepositTrimmedAtCap_PreDepositHandlersFirst_WithdrawIfAnyTakesRest()
	{
		PlatWallet plat = new PlatWallet(990);
		int deposited = -1;
		plat.depositEventHandlers += a => deposited = a;
		plat.preDepositEventHandlers += (ref int a) => a *= 2;
		Assert.True(plat.Deposit(10)); // doubled to 20, trimmed to 9
		Assert.Equal(999, plat.balance);
		Assert.Equal(9, deposited);
		Assert.False(plat.Deposit(1)); // full
		Assert.True(plat.WithdrawIfAny(5000));
		Assert.Equal(0, plat.balance);
		Assert.False(plat.WithdrawIfAny(1));
	}
}

// Loot and money in the booted game, on the shipped loot table, price table and pickup views.
public class BootLootTests
{
	[Fact]
	public void KilledBlobAndOpenedChestDropWithinTheirRows_GoldPickedUpIntoTheWallet()
	{
		Player p = Booted.JoinedPlayer();
		ItemSpawner spawner = GameController.itemSpawner;
		spawner.Reset();
		Vector3 spot = p.transform.position + new Vector3(6f, 0f, 0f);
		Enemy blob = Booted.SpawnBlob(p, 6f, true);
		blob.health.TakeDamage(Booted.Hit(100000, p));
		Assert.True(EngineHost.RunUntil(() => Active(spawner, ItemSpawner.PoolType.Platinum) > 0, 120), "no platinum dropped");

		// The Blob row: gold 1-5 (as coins of 1, 5 and 10), platinum 1-2.
		int gold = GoldOut(spawner);
		Assert.InRange(gold, 1, 5);
		Assert.InRange(Active(spawner, ItemSpawner.PoolType.Platinum), 1, 2);

		// The coins land within 1.5 of the spot and fly to a player within 3 of them.
		int before = Player.goldWallet.balance;
		p.transform.position = spot;
		Assert.True(EngineHost.RunUntil(() => Player.goldWallet.balance == before + gold, 300), "the coins never reached the wallet");

		// A plain chest, spawned from its prefab as the game spawns one, opens to a hit: the TreasureChest row gives gold 10-20, platinum 2-4.
		spawner.Reset();
		TreasureChest chest = Globals.ChaosInst<TreasureChest>(TreasureChest.Prefab, null, spot + new Vector3(10f, 0f, 0f));
		chest.lootTableName = "TreasureChest";
		chest.preventElemental = chest.preventMimic = true;
		EngineHost.RunFrames(5);
		chest.health.TakeDamage(Booted.Hit(1, p));
		Assert.True(EngineHost.RunUntil(() => Active(spawner, ItemSpawner.PoolType.Platinum) > 0, 120), "the chest never opened");
		Assert.InRange(GoldOut(spawner), 10, 20);
		Assert.InRange(Active(spawner, ItemSpawner.PoolType.Platinum), 2, 4);
	}

	[Fact]
	public void Prices_ShippedBaseTimes25_UnknownIdCostsTheBase()
	{
		Booted.Title();
		// StorePrices.json gives each relic and arcana a base price of 4.
		Assert.Equal(100, LootManager.GetPrice("ArmorUp"));
		Assert.Equal(100, LootManager.GetPrice(Player.ShootFireball.staticID));
		Assert.Equal(25, LootManager.GetPrice("NoSuchRelic"));
		// Platinum: base plus (tier + 1) * 4 for relics; skills add clamp(tier, 1, 4) * 5.
		int tier = 0;
		for (int t = LootManager.maxItemTier - 1; t >= 0; t--) if (LootManager.itemTierDict[t].Contains("ArmorUp")) tier = t;
		Assert.Equal(4 + (tier + 1) * 4, LootManager.GetPlatPrice("ArmorUp"));
		Assert.Equal(1 + 4, LootManager.GetPlatPrice("NoSuchRelic"));
		Assert.Equal(1 + 5, LootManager.GetPlatPrice("NoSuchSkill", false));
	}

	static int GoldOut(ItemSpawner spawner)
	{
		int gold = 0;
		foreach (PickupItem coin in spawner.itemPoolDict[ItemSpawner.PoolType.Gold].itemArray)
			if (coin.gameObject.activeSelf) gold += ((Gold)coin).value;
		return gold;
	}

	static int Active(ItemSpawner spawner, ItemSpawner.PoolType type)
	{
		int n = 0;
		foreach (PickupItem p in spawner.itemPoolDict[type].itemArray) if (p.gameObject.activeSelf) n++;
		return n;
	}
}
