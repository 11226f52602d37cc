/*
 * A chest that, when broken, picks one random entry of dropSets and drops skills from its first
 * list and items from its second. It also drops health pickups and plays confetti and an open
 * sound. CalculateVars fills the shared randList, selectedArr and calcCount for one list at a
 * time, so Break must call it right before each drop loop. It shuffles candidate indices and
 * removes any that an active player already owns. droppedCount adds up across both calls to cap
 * combined skill and item drops at maxDropCount.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Chaos.ListExtensions;


public class TreasureChestParty : TreasureChest
{
	private static GameObject prefab;
	/// <summary>
	/// Cap on skills plus items from one opening. The health drops are not counted against it.
	/// </summary>
	private static int maxDropCount = 8;
	private static int healthDropCount = 3;
	/// <summary>
	/// Chance that each dropped skill comes out empowered.
	/// </summary>
	private static float empChance = 0.35f;
	/// <summary>
	/// Each tuple pairs skill IDs (First) with item IDs (Second). A null side means that set drops
	/// nothing of that kind. Some IDs appear in several sets.
	/// </summary>
	private static Tuple<string[], string[]>[] dropSets = 
		new Tuple<string[], string[]>[] {
		new Tuple<string[], string[]>(
			new string[] { Player.ShootFireArc.staticID, Player.UseDragonBreath.staticID, Player.UseDragonStomp.staticID, Player.UseShockDragon.staticID, Player.UseAquaDragon.staticID},
			null
		),
		new Tuple<string[], string[]>(
			new string[] { Player.SummonHomingMissilesState.staticID, Player.UseVortexOrbital.staticID, Player.SummonBoulderShield.staticID, Player.UseVoltSplinter.staticID, Player.SummonSwordStorm.staticID},
			null
		),
		new Tuple<string[], string[]>(
			new string[] { Player.UseFlameReturner.staticID, Player.SwordThrowState.staticID, Player.UseEarthBoomerang.staticID, Player.UseShockBoomerang.staticID, Player.UseIceBoomerang.staticID},
			null
		),
		new Tuple<string[], string[]>(
			new string[] { Player.UseVacuumFlame.staticID, Player.UseWindBall.staticID, Player.UseExplodingBoulder.staticID, Player.ShootBallLightningState.staticID, Player.UseWaterBall.staticID},
			null
		),
		new Tuple<string[], string[]>(
			new string[] { Player.UseFlamePunch.staticID, Player.UseSlicingBarrage.staticID, Player.UseEarthRebound.staticID, Player.UseAquaBlitz.staticID, Player.TeleStrikeState.staticID},
			null
		),
		new Tuple<string[], string[]>(
			new string[] { Player.UseCircleBurner.staticID, Player.SummonTornadoState.staticID, Player.UseSpikeRing.staticID, Player.UseShockNova.staticID, Player.CircleStrikeState.staticID},
			null
		),
		new Tuple<string[], string[]>(
			null,
			new string[] { OnBasicFireArcItem.staticID, OnBasicAirTwisterItem.staticID, OnBasicEarthDrillItem.staticID, OnBasicLightningStrikeItem.staticID, OnBasicWaterShotItem.staticID }
		),
		new Tuple<string[], string[]>(
			null,
			new string[] { FireAuraItem.staticID, WindAuraItem.staticID, PoisonAura.staticID, LightningAura.staticID, FrostAura.staticID }
		),
		new Tuple<string[], string[]>(
			null,
			new string[] { HealthUp.staticID, MaxHealthUpOnHeal.staticID, MaxHealthUpOnTakeDamage.staticID, HealthUpWithEmpowered.staticID, HealthUpWithMoveArcana.staticID, HealthUpWithDefRelics.staticID }
		),
		new Tuple<string[], string[]>(
			null,
			new string[] { HealOnPlatPickup.staticID, HealOnCrit.staticID, HealWithPitKill.staticID, HealWithMapReveal.staticID, OverdriveToHealth.staticID, ArmorUpWithPlatCount.staticID, RetributionHeal.staticID, PotionPack.staticID }
		),
		new Tuple<string[], string[]>(
			null,
			new string[] { EvadeUpOnHurt.staticID, InvulnerableOnMultiHurt.staticID, StunShield.staticID, RootShield.staticID, ShockShield.staticID }
		),
		new Tuple<string[], string[]>(
			null,
			new string[] { FireChargeFamiliarItem.staticID, AirChargeFamiliarItem.staticID, EarthChargeFamiliarItem.staticID, LightningChargeFamiliarItem.staticID, WaterChargeFamiliarItem.staticID }
		),
		new Tuple<string[], string[]>(
			null,
			new string[] { FireArcanaCountItem.staticID, AirArcanaCountItem.staticID, EarthArcanaCountItem.staticID, LightningArcanaCountItem.staticID, WaterArcanaCountItem.staticID }
		),
		new Tuple<string[], string[]>(
			null,
			new string[] { DamageUpWithPlatCount.staticID, ArmorUpWithPlatCount.staticID, PlatFinderItem.staticID, GradCap.staticID, PortableTreasure.staticID, "TokenBanker" }
		),
		new Tuple<string[], string[]>(
			null,
			new string[] { DamageUpWithGold.staticID, ArmorUpWithGold.staticID, GoldUp.staticID, GoldOnTakeDamage.staticID, GoldOnKillStreak.staticID, NoPlatinumAllGold.staticID }
		),
		new Tuple<string[], string[]>(
			null,
			new string[] { CapDamageItem.staticID, BuyWithHP.staticID, StoreRestock.staticID, RelicDiscount.staticID, SpellDiscount.staticID, FreePurchaseChance.staticID, MaxHPDownRegenAtLowHP.staticID }
		),
		new Tuple<string[], string[]>(
			null,
			new string[] { DamageUpWithMapReveal.staticID, ArmorUpWithInventoryCount.staticID, HealWithMapReveal.staticID, StageMap.staticID }
		),
		new Tuple<string[], string[]>(
			null,
			new string[] { DamageCritUpWithCursedRelics.staticID, ArmorHPUpWithCursedRelics.staticID, ReduceCDWithCursedRelics.staticID, "TokenCursed", CursedSeal.staticID }
		),
		new Tuple<string[], string[]>(
			null,
			new string[] { DoubleTrouble.staticID, DoubleToil.staticID, EvadeUpEnemyDamageUp.staticID }
		),
		new Tuple<string[], string[]>(
			null,
			new string[] { OverdriveDurationUp.staticID, OverdriveBuildDecayDown.staticID, ODIncreaseOnUse.staticID, WanderersFigurine.staticID, OverdriveMaxAtLowHealth.staticID, OverdriveGainUp.staticID }
		),
		new Tuple<string[], string[]>(
			new string[] { Player.FlameStrikeBasic.staticID, Player.UseAirStreakBasic.staticID, Player.UseEarthAxeBasic.staticID, Player.UseLightningFistBasic.staticID, Player.UseIceChargeSwordBasic.staticID },
			new string[] { AutoBasicCombo.staticID, ReduceBasicChargeTime.staticID, MeleeBasicNegatesProjectiles.staticID }
		),
		new Tuple<string[], string[]>(
			new string[] { Player.UseFlameLeap.staticID, Player.UseWindSlam.staticID, Player.UseEarthJump.staticID, Player.UseThunderDrop.staticID, Player.UseWaterSlam.staticID, Player.UseRisingDragon.staticID, Player.UseHeroicLeap.staticID, Player.UseWhirlpool.staticID },
			new string[] { BaseJumpSkillDamageUp.staticID, MovementSkillDamageUp.staticID, SpeedBoostOnSurvivalClear.staticID }
		),
		new Tuple<string[], string[]>(
			new string[] { Player.UseFlameWolf.staticID, Player.UseTornadoKick.staticID, Player.UseEarthDrill.staticID, Player.UsePiercingShock.staticID, Player.FreezingLungeState.staticID },
			new string[] { MovementSkillDamageUp.staticID, SpeedBoostOnSurvivalClear.staticID, DamageUpWithDash.staticID }
		),
		new Tuple<string[], string[]>(
			new string[] { Player.BerserkState.staticID, Player.UseWindDefense.staticID, Player.UseEarthEnhance.staticID, Player.UseElectricAura.staticID, Player.UseAquaCooling.staticID },
			new string[] { IncreaseBuffDuration.staticID, EmpowerBasicItem.staticID, ExtraBasicCombo.staticID, AutoBasicCombo.staticID, DoubleAttackChance.staticID, BasicDamageUpOtherDamageDown.staticID }
		),
		new Tuple<string[], string[]>(
			new string[] { Player.UseFireMinion.staticID, Player.UseWindMinion.staticID, Player.UseEarthMinion.staticID, Player.UseLightningMinion.staticID, Player.UseWaterMinion.staticID },
			new string[] { SummonDamageItem.staticID, SummonHealthItem.staticID, SummonCDItem.staticID, SummonDurationItem.staticID, SummonCountItem.staticID, SummonVampiricItem.staticID }
		),
		new Tuple<string[], string[]>(
			new string[] { Player.UseFlameSeekers.staticID, Player.UseWindSeekers.staticID, Player.UseEarthSeekers.staticID, Player.UseThunderSeekers.staticID, Player.SummonIceSeekersState.staticID },
			new string[] { SummonDamageItem.staticID, SummonCDItem.staticID, SummonCountItem.staticID, SummonVampiricItem.staticID }
		),
		new Tuple<string[], string[]>(
			new string[] { Player.UseFlameSlash.staticID, Player.UseAeroRipple.staticID, Player.UsePoisonBolas.staticID, Player.UseThunderFan.staticID, Player.UseFrostFan.staticID },
			new string[] { DamageUpWithCC.staticID, BurnLevelUp.staticID, PoisonLevelUp.staticID, ShockLevelUp.staticID, AoEStatusEffects.staticID }
		),
		new Tuple<string[], string[]>(
			new string[] { Player.UseFireWard.staticID, Player.UseWindWard.staticID, Player.UseEarthWard.staticID, Player.UseLightningWard.staticID, Player.UseWaterWard.staticID },
			new string[] { HealOnCrit.staticID, OutOfCombatCrit.staticID, SummonVampiricItem.staticID, SuperCritChance.staticID, Vampiricism.staticID }
		),
		new Tuple<string[], string[]>(
			new string[] { Player.ShootFireball.staticID, Player.UseThrowBoulder.staticID, Player.UseShockSpear.staticID, Player.ThrowIceLance.staticID, Player.UseAirSentry.staticID },
			new string[] { AlwaysWinProjectiles.staticID, ProjectileDamageUp.staticID, BuffOnProjectileNegate.staticID }
		)
	};
	/// <summary>
	/// randList holds shuffled, unowned indices into selectedArr. calcCount is how many of its
	/// leading entries Break drops, or -1 when the list was null or empty.
	/// </summary>
	private List<int> randList = new List<int>();
	private string[] selectedArr;
	private int calcCount = -1;
	/// <summary>
	/// Running total over both CalculateVars calls, compared with maxDropCount.
	/// </summary>
	private int droppedCount;

	public static GameObject Prefab
	{
		get => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Destructibles/TreasureChestParty.prefab"));
	}

	/// <summary>
	/// Does not call base.Start. The played state name is the prefix plus the enum name, e.g.
	/// "SpawningParty" or "OpenIdleParty".
	/// </summary>
	public override void Start()
	{
		chestType = TreasureChestType.Party;
		if (opened)
			anim.Play("OpenIdle" + chestType, -1, 0.0f);
		else
		{
			anim.Play("Spawning" + chestType, -1, 0.0f);
			SoundManager.PlayAudioWithDistance("StandardChestSpawn", new Vector2?((Vector2)transform.position));
		}
	}

	public override void Break()
	{
		// The chest counts as destroyed even when dropLoot is off.
		destroyed = true;
		if (!dropLoot)
			return;
		spawnLocation = (Vector2)transform.position;
		// One set is chosen uniformly, and its skill list and item list are used together.
		int index = UnityEngine.Random.Range(0, dropSets.Length);
		// Skills are counted first, so when the cap bites it is the item count that gets trimmed.
		CalculateVars(dropSets[index].First, true);
		for (int index1 = 0; index1 < calcCount; ++index1)
		{
			Vector3 dropPosition = (Vector3)this.spawnLocation;
			int greaterCount = 1;
			// randList[index1] maps the drop slot to a shuffled index of a skill no active player
			// has.
			string skillType = selectedArr[randList[index1]];
			bool empowered = UnityEngine.Random.value < empChance;
			LootManager.DropSkill(dropPosition, greaterCount, skillType, 0.0f, 0.0f, null, false, empowered);
		}
		// This overwrites randList, selectedArr and calcCount, so the skill loop must finish
		// first. A null item list sets calcCount to -1 and the loop below does nothing.
		CalculateVars(dropSets[index].Second, false);
		for (int index1 = 0; index1 < calcCount; ++index1)
			LootManager.DropItem((Vector3)spawnLocation, 1, selectedArr[randList[index1]], true, 0.1f);
		// Health drops every time, whatever was capped above.
		LootManager.DropHealth((Vector3)spawnLocation, healthDropCount);
		spawnLocation.y += 1.2f;
		PoolManager.GetPoolItem<ConfettiEffect>().EmitSingle(50, (Vector3)spawnLocation, new ParticleSystem.MinMaxGradient?(), null, new Vector3?(), 0.0f, new float?());
		SoundManager.PlayAudioWithDistance("StandardChestOpen", new Vector2?(spawnLocation));
	}

	/// <summary>
	/// Builds the drop plan for one list. It lists every index, shuffles them, drops indices an
	/// active player already owns, then takes a random 3 to 5 of what remains, limited by the
	/// shared cap. Example: a five-skill list with one owned leaves 4 indices, and a roll of 5
	/// gives calcCount 4.
	/// </summary>
	private void CalculateVars(string[] givenArr, bool isArcanaCheck)
	{
		if (givenArr == null || givenArr.Length == 0)
		{
			calcCount = -1;
		}
		else
		{
			selectedArr = givenArr;
			int length = givenArr.Length;
			randList.Clear();
			for (int index = 0; index < length; ++index)
				randList.Add(index);
			// Shuffling happens before removal, so the surviving indices stay in random order.
			randList.Shuffle();
			if (isArcanaCheck)
			{
				// Remove(index) removes the value, not the position, so an owned entry leaves
				// wherever the shuffle put it. Removing an already-removed value does nothing, so
				// several players owning the same entry is harmless.
				foreach (Player player in GameController.activePlayers)
				{
					for (int index = 0; index < length; ++index)
					{
						if (player.HasSkill(selectedArr[index]))
							randList.Remove(index);
					}
				}
			}
			else
			{
				foreach(Player player in GameController.activePlayers)
				{
					for (int index = 0; index < length; ++index)
					{
						if (player.inventory.ContainsItem(selectedArr[index]))
							randList.Remove(index);
					}
				}
			}
			// Range(3, 6) on ints excludes 6, so the roll is 3, 4 or 5, further limited by how
			// many candidates remain.
			calcCount = Mathf.Min(randList.Count, UnityEngine.Random.Range(3, 6));
			droppedCount += calcCount;
			// Example: 5 skills then 5 items gives droppedCount 10 > 8, so the item count drops by
			// 2 to 3. With 4 skills and 4 items the total is 8 and nothing is trimmed.
			if (droppedCount <= maxDropCount)
				return;
			calcCount -= droppedCount - maxDropCount;
		}
	}
}
