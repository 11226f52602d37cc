using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Job 14: gold and platinum, purchases and prices; the wallet rules they rest on.
public class LootTests
{
	public LootTests() { TestEnv.Fresh(); }

	[Fact]
	public void Job14_PurchaseRefusedWhenGoldIsShort()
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

	[Fact]
	public void Prices_FromDataTimes25_UnknownIdCostsTheBase()
	{
		using (new TestEnv.OwnData().Add("Assets/Data/Loot/StorePrices.json", "{\"storePrices\":[{\"name\":\"ArmorUp\",\"price\":3}]}"))
		{
			Assert.Equal(25, LootManager.GetPrice("NoSuchRelic"));
			Assert.Equal(75, LootManager.GetPrice("ArmorUp"));
			// Platinum: base plus (tier + 1) * 4 for relics; skills add clamp(tier, 1, 4) * 5.
			int tier = 0;
			for (int t = LootManager.maxItemTier - 1; t >= 0; t--) if (LootManager.itemTierDict[t].Contains("ArmorUp")) tier = t;
			Assert.Equal(3 + (tier + 1) * 4, LootManager.GetPlatPrice("ArmorUp"));
			Assert.Equal(1 + 4, LootManager.GetPlatPrice("NoSuchRelic"));
			Assert.Equal(1 + 5, LootManager.GetPlatPrice("NoSuchSkill", false));
		}
	}

	[Fact]
	public void Job14_DropLootRollsEachAmountWithinItsRow_MaxBelowMinDropsTheMin()
	{
		using (new TestEnv.OwnData().Add("Assets/Data/Loot/LootTable.json",
			"{\"dropTableEntries\":[{\"name\":\"Urn\",\"platMin\":2,\"platMax\":4,\"healthMin\":1,\"healthMax\":0}]}"))
		{
			ChaosStopwatch.InitStopwatch();
			GameDataManager.gameData = new GameData();
			// The spawner's pools as a scene would give them: one pickup template per kind.
			Dictionary<ItemSpawner.PoolType, GameObject> templates = new Dictionary<ItemSpawner.PoolType, GameObject>();
			foreach (ItemSpawner.PoolType type in new[] { ItemSpawner.PoolType.Gold, ItemSpawner.PoolType.Platinum, ItemSpawner.PoolType.HealthPowerup, ItemSpawner.PoolType.SkillDrop, ItemSpawner.PoolType.ItemDrop })
			{
				GameObject t = new GameObject(type + "Pickup");
				t.SetActive(false);
				t.AddComponent<PickupItem>();
				templates[type] = t;
			}
			ItemSpawner spawner = TestEnv.Build<ItemSpawner>("ItemSpawner", s =>
			{
				foreach (KeyValuePair<ItemSpawner.PoolType, GameObject> kv in templates)
					s.itemPrefabs.Add(new ItemSpawner.ItemPoolEntry { itemPrefab = kv.Value, itemPoolCount = 8, poolType = kv.Key });
			});
			GameController.itemSpawner = spawner;
			EngineHost.RunFrames(1);
			LootManager.Initialize();
			Random.InitState(11);

			HashSet<int> platCounts = new HashSet<int>();
			for (int drop = 0; drop < 30; drop++)
			{
				LootManager.DropLoot("Urn", Vector2.zero);
				int plat = Active(spawner, ItemSpawner.PoolType.Platinum);
				Assert.InRange(plat, 2, 4);
				platCounts.Add(plat);
				Assert.Equal(1, Active(spawner, ItemSpawner.PoolType.HealthPowerup));
				Assert.Equal(0, Active(spawner, ItemSpawner.PoolType.Gold) + Active(spawner, ItemSpawner.PoolType.SkillDrop) + Active(spawner, ItemSpawner.PoolType.ItemDrop));
				spawner.Reset();
			}
			Assert.Contains(2, platCounts);
			Assert.Contains(4, platCounts); // the max is inclusive

			LootManager.DropLoot("NoSuchRow", Vector2.zero);
			Assert.Equal(0, Active(spawner, ItemSpawner.PoolType.Platinum) + Active(spawner, ItemSpawner.PoolType.HealthPowerup));
		}
	}

	static int Active(ItemSpawner spawner, ItemSpawner.PoolType type)
	{
		int n = 0;
		foreach (PickupItem p in spawner.itemPoolDict[type].itemArray) if (p.gameObject.activeSelf) n++;
		return n;
	}
}
