/*
 * Keeps the run's loot catalog and drop pools, prices items and skills, and spawns the pickups
 * that loot-table entries call for. Initialize loads the loot table from JSON, passes every
 * catalog item to CheckItemDataEntry, builds the full skill list and then calls Reset, which
 * rebuilds the item and skill pools from unlock state and from what the active players own or have
 * equipped. DropLoot looks up a named entry and hands its amounts to the Drop methods, which spawn
 * through GameController.itemSpawner. Each random draw removes its ID from the pools, so an ID
 * drawn once is not drawn again until the next Reset. Prices come from a separate JSON file that
 * is loaded on first use and then cached.
 */
using UnityEngine;
using Chaos.ListExtensions;
using System.Collections.Generic;

/// <summary>
/// All state lives in static fields, so every caller shares the same pools, and the in-place
/// shuffles below permanently reorder the static tier lists themselves.
/// </summary>
public static class LootManager
{
    /// <summary>
    /// Catalog of every item, keyed by ID, with one instance per entry whose flags (isCursed,
    /// hubOnly, combineOnly, notForSale) ResetAvailableItems reads to sort IDs into pools. A
    /// collection initializer goes through Add, so a repeated key throws while the class
    /// initializes. The token entries use literal string keys, and the same literals appear in
    /// itemTierDict and mutuallyExclusiveItems, so renaming one means changing every copy.
    /// </summary>
    public static Dictionary<string, Item> completeItemDict = new Dictionary<string, Item>()
    {
        // Items
        { DamageUp.staticID, new DamageUp() },

        { EmpowerAllArcanaAtMaxHealth.staticID, new EmpowerAllArcanaAtMaxHealth() },

        { DamageUpAtMaxHealth.staticID, new DamageUpAtMaxHealth() },
        { DamageUpAtLowHealth.staticID, new DamageUpAtLowHealth() },
        { DamageUpWhenHurt.staticID, new DamageUpWhenHurt() },
         { DamageUpWithMapReveal.staticID, new DamageUpWithMapReveal() },
          { DamageUpWithSameElement.staticID, new DamageUpWithSameElement() },
          { DamageUpWithDiffElement.staticID, new DamageUpWithDiffElement() },
        { DamageUpWithGold.staticID, new DamageUpWithGold() },
         { DamageUpWithInventoryCount.staticID, new DamageUpWithInventoryCount() },
         { DamageUpWithKills.staticID, new DamageUpWithKills() },
         { DamageUpWithBossPerfect.staticID, new DamageUpWithBossPerfect() },
        { ProjectileDamageUp.staticID, new ProjectileDamageUp() },
         { DamageUpWithDash.staticID, new DamageUpWithDash() },
         { MovementSkillDamageUp.staticID, new MovementSkillDamageUp() },
        { BaseJumpSkillDamageUp.staticID, new BaseJumpSkillDamageUp() },
        { DamageUpWithCC.staticID, new DamageUpWithCC() },
        { DamageCritUpWithCursedRelics.staticID, new DamageCritUpWithCursedRelics() },
        { EmpowerBasicItem.staticID, new EmpowerBasicItem() },
        { EmpowerArcanaOnStageLoad.staticID, new EmpowerArcanaOnStageLoad() },
          { MagicianHat.staticID, new MagicianHat() },
        { DamageUpWithPlatCount.staticID, new DamageUpWithPlatCount() },
        { EnemyHPBars.staticID, new EnemyHPBars() },
         { BlackWolfCoat.staticID, new BlackWolfCoat() },

        { FireDamageUp.staticID, new FireDamageUp() },
         { AirDamageUp.staticID, new AirDamageUp() },
         { EarthDamageUp.staticID, new EarthDamageUp() },
         { LightningDamageUp.staticID, new LightningDamageUp() },
         { WaterDamageUp.staticID, new WaterDamageUp() },
        { IceStanza.staticID, new IceStanza() },

        { BurnChanceUp.staticID, new BurnChanceUp() },
         { SlowChanceUp.staticID, new SlowChanceUp() },
         { PoisonChanceUp.staticID, new PoisonChanceUp() },
         { ShockChanceUp.staticID, new ShockChanceUp() },
         { FreezeChanceUp.staticID, new FreezeChanceUp() },
         { AoEStatusEffects.staticID, new AoEStatusEffects() },
         { BurnLevelUp.staticID, new BurnLevelUp() },
         { PoisonLevelUp.staticID, new PoisonLevelUp() },
         { ShockLevelUp.staticID, new ShockLevelUp() },

        { CritChanceUp.staticID, new CritChanceUp() },
         { CritDamageUp.staticID, new CritDamageUp() },
         { LaserSightItem.staticID, new LaserSightItem() },
        { MeleeCritChanceUp.staticID, new MeleeCritChanceUp() },
        { BasicCancelIncreasesCrit.staticID, new BasicCancelIncreasesCrit() },
         { CritAfterEvade.staticID, new CritAfterEvade() },
         { CritUpAtLowHealth.staticID, new CritUpAtLowHealth() },
         { OutOfCombatCrit.staticID, new OutOfCombatCrit() },
         { SuperCritChance.staticID, new SuperCritChance() },

        { WanderersFigurine.staticID, new WanderersFigurine() },
         { ODIncreaseOnUse.staticID, new ODIncreaseOnUse() },
         { IncreaseWaveSize.staticID, new IncreaseWaveSize() },
         { WaveDamageUp.staticID, new WaveDamageUp() },
         { OverdriveDoubler.staticID, new OverdriveDoubler() },
         { BuffWithOverdrive.staticID, new BuffWithOverdrive() },

        { OnBasicFireArcItem.staticID, new OnBasicFireArcItem() },
         { OnBasicAirTwisterItem.staticID, new OnBasicAirTwisterItem() },
         { OnBasicEarthDrillItem.staticID, new OnBasicEarthDrillItem() },
         { OnBasicLightningStrikeItem.staticID, new OnBasicLightningStrikeItem() },
         { OnBasicWaterShotItem.staticID, new OnBasicWaterShotItem() },

        { DoubleAttackChance.staticID, new DoubleAttackChance() },

        { FireAuraItem.staticID, new FireAuraItem() },
         { WindAuraItem.staticID, new WindAuraItem() },
         { PoisonAura.staticID, new PoisonAura() },
         { LightningAura.staticID, new LightningAura() },
         { FrostAura.staticID, new FrostAura() },

        {  BuffWithFriendship.staticID, new BuffWithFriendship() },
        { ExplosionOnKillChance.staticID, new ExplosionOnKillChance() },
        { FreezeOnKillChance.staticID, new FreezeOnKillChance() },

        { FireArcanaCountItem.staticID, new FireArcanaCountItem() },
         { LightningArcanaCountItem.staticID, new LightningArcanaCountItem() },
         { SevenFlushFire.staticID, new SevenFlushFire() },
         { SevenFlushLightning.staticID, new SevenFlushLightning() },

        { HealthUp.staticID, new HealthUp() },
        { MaxHealthUpOnHeal.staticID, new MaxHealthUpOnHeal() },
        { MaxHealthUpOnTakeDamage.staticID, new MaxHealthUpOnTakeDamage() },
        { HealthUpWithEmpowered.staticID, new HealthUpWithEmpowered() },
        { HealthUpWithMoveArcana.staticID, new HealthUpWithMoveArcana() },
         { HealthUpWithDefRelics.staticID, new HealthUpWithDefRelics() },
        { HealOnPlatPickup.staticID, new HealOnPlatPickup() },
         { HealOnCrit.staticID, new HealOnCrit() },
         { HealWithPitKill.staticID, new HealWithPitKill() },
         { HealWithMapReveal.staticID, new HealWithMapReveal() },
         { OverdriveToHealth.staticID, new OverdriveToHealth() },
         { ArmorHPUpWithCursedRelics.staticID, new ArmorHPUpWithCursedRelics() },

        { ArmorUp.staticID, new ArmorUp() },
         { ArmorUpAtLowHealth.staticID, new ArmorUpAtLowHealth() },
         { DefenseUpOnTakeDamage.staticID, new DefenseUpOnTakeDamage() },
         { ArmorUpWithGold.staticID, new ArmorUpWithGold() },
         { ArmorUpWithInventoryCount.staticID, new ArmorUpWithInventoryCount() },
         { ArmorUpWithPlatCount.staticID, new ArmorUpWithPlatCount() },

        { MoveSpeedUp.staticID, new MoveSpeedUp() },
         { MoveSpeedUpPerCD.staticID, new MoveSpeedUpPerCD() },
         { HorseMaskItem.staticID, new HorseMaskItem() },
         { EnhanceDash.staticID, new EnhanceDash() },
         { IgnorePits.staticID, new IgnorePits() },
         { DashInvulnerability.staticID, new DashInvulnerability() },

        { EvadeUp.staticID, new EvadeUp() },
         { EvadeCrit.staticID, new EvadeCrit() },
         { EvadeUpAtLowHealth.staticID, new EvadeUpAtLowHealth() },
         { EvadeUpOnHurt.staticID, new EvadeUpOnHurt() },
         { InvulnerableOnMultiHurt.staticID, new InvulnerableOnMultiHurt() },
         { IgnoreHurtDuringCast.staticID, new IgnoreHurtDuringCast() },
         { OverdriveDefense.staticID, new OverdriveDefense() },
         { OverhealGrantsShield.staticID, new OverhealGrantsShield() },
         { ShieldWithOverdriveTimeOut.staticID, new ShieldWithOverdriveTimeOut() },
         { ProjectileNegateShieldItem.staticID, new ProjectileNegateShieldItem() },
         { ReflectProjectileShield.staticID, new ReflectProjectileShield() },

        { ElementalResistanceUpOnHurt.staticID, new ElementalResistanceUpOnHurt() },
         { FireResistanceUp.staticID, new FireResistanceUp() },
         { AirResistanceUp.staticID, new AirResistanceUp() },
         { EarthResistanceUp.staticID, new EarthResistanceUp() },
         { LightningResistanceUp.staticID, new LightningResistanceUp() },
         { WaterResistanceUp.staticID, new WaterResistanceUp() },
         { ElementalResistanceWithArcana.staticID, new ElementalResistanceWithArcana() },

        { BurnImmune.staticID, new BurnImmune() },
         { SlowImmune.staticID, new SlowImmune() },
         { PoisonImmune.staticID, new PoisonImmune() },
         { ShockImmune.staticID, new ShockImmune() },
         { FreezeImmune.staticID, new FreezeImmune() },
         { StatueCamo.staticID, new StatueCamo() },

        { PreventHealDecrease.staticID, new PreventHealDecrease() },
         { HealDropBoostItem.staticID, new HealDropBoostItem() },
         { CritHealChanceUpLow.staticID, new CritHealChanceUpLow() },

        { RetributionHeal.staticID, new RetributionHeal() },
        { SequenceDefense.staticID, new SequenceDefense() },
         { PaperDefense.staticID, new PaperDefense() },
         { MindControlOnHurt.staticID, new MindControlOnHurt() },

        { StunShield.staticID, new StunShield() },
        { RootShield.staticID, new RootShield() },
        { ShockShield.staticID, new ShockShield() },
        { DestroyEnemyProjectilesOnHit.staticID, new DestroyEnemyProjectilesOnHit() },
        { BurstOnDotItem.staticID, new BurstOnDotItem() },
        { PotionPack.staticID, new PotionPack() },
        { ResurrectArcanaLoss.staticID, new ResurrectArcanaLoss() },
        { DeathProofCrown.staticID, new DeathProofCrown() },
         { IgnoreDeathChance.staticID, new IgnoreDeathChance() },

        { ParryHeal.staticID, new ParryHeal() },
         { ParrySidestep.staticID, new ParrySidestep() },

        { CapDamageItem.staticID, new CapDamageItem() },
         { LimitedGuard.staticID, new LimitedGuard() },
        { AirArcanaCountItem.staticID, new AirArcanaCountItem() },
         { EarthArcanaCountItem.staticID, new EarthArcanaCountItem() },
         { SevenFlushAir.staticID, new SevenFlushAir() },
         { SevenFlushEarth.staticID, new SevenFlushEarth() },

        { PlayerStartItem.staticID, new PlayerStartItem() },
         { ReduceCooldown.staticID, new ReduceCooldown() },
         { TozysPocketWatch.staticID, new TozysPocketWatch() },
         { SpeedBoostOnSurvivalClear.staticID, new SpeedBoostOnSurvivalClear() },
         { DashCancelLowersCD.staticID, new DashCancelLowersCD() },
         { AltElementLowersCD.staticID, new AltElementLowersCD() },
         { ResetCDChance.staticID, new ResetCDChance() },
         { FreeCooldownsAtLowHealth.staticID, new FreeCooldownsAtLowHealth() },
         { OverdriveToResetCDs.staticID, new OverdriveToResetCDs() },
         { KillsLowerCDs.staticID, new KillsLowerCDs() },
         { FreeDashChargesOnKillChance.staticID, new FreeDashChargesOnKillChance() },
         { ReduceCDWithCursedRelics.staticID, new ReduceCDWithCursedRelics() },

        { OverdriveGainUp.staticID, new OverdriveGainUp() },
         { OverdriveMaxAtLowHealth.staticID, new OverdriveMaxAtLowHealth() },
         { KeepSigOnDash.staticID, new KeepSigOnDash() },
         { HealOverdriveItem.staticID, new HealOverdriveItem() },
         { OverdriveOnTakeDamage.staticID, new OverdriveOnTakeDamage() },
         { BuffOnProjectileNegate.staticID, new BuffOnProjectileNegate() },
         { OverdriveBuildDecayDown.staticID, new OverdriveBuildDecayDown() },
         { OverdriveDurationUp.staticID, new OverdriveDurationUp() },
        { ExtraSkillCharge.staticID, new ExtraSkillCharge() },
         { IncreaseBuffDuration.staticID, new IncreaseBuffDuration() },

        { KnockbackUp.staticID, new KnockbackUp() },

        { StageMap.staticID, new StageMap() },

        { ExtraBasicCombo.staticID, new ExtraBasicCombo() },
         { AutoBasicCombo.staticID, new AutoBasicCombo() },
         { ReduceBasicChargeTime.staticID, new ReduceBasicChargeTime() },
         { MeleeBasicNegatesProjectiles.staticID, new MeleeBasicNegatesProjectiles() },
         { AlwaysWinProjectiles.staticID, new AlwaysWinProjectiles() },
         { SlowEnemyProjectiles.staticID, new SlowEnemyProjectiles() },

        { SummonDamageItem.staticID, new SummonDamageItem() },
         { SummonHealthItem.staticID, new SummonHealthItem() },
         { SummonCDItem.staticID, new SummonCDItem() },
         { SummonDurationItem.staticID, new SummonDurationItem() },

        { SummonCountItem.staticID, new SummonCountItem() },
         { SummonVampiricItem.staticID, new SummonVampiricItem() },

        { FireChargeFamiliarItem.staticID, new FireChargeFamiliarItem() },
         { AirChargeFamiliarItem.staticID, new AirChargeFamiliarItem() },
         { EarthChargeFamiliarItem.staticID, new EarthChargeFamiliarItem() },
         { LightningChargeFamiliarItem.staticID, new LightningChargeFamiliarItem() },
         { WaterChargeFamiliarItem.staticID, new WaterChargeFamiliarItem() },

        { RainbowTrail.staticID, new RainbowTrail() },

        { GoldUp.staticID, new GoldUp() },
         { GoldOnTakeDamage.staticID, new GoldOnTakeDamage() },
         { GoldOnKillStreak.staticID, new GoldOnKillStreak() },
         { GoldOnBossKillWithWeakness.staticID, new GoldOnBossKillWithWeakness() },
         { BuyWithHP.staticID, new BuyWithHP() },
         { StoreRestock.staticID, new StoreRestock() },
         { RelicDiscount.staticID, new RelicDiscount() },
         { SpellDiscount.staticID, new SpellDiscount() },
         { FreePurchaseChance.staticID, new FreePurchaseChance() },

        { RandomRelicChest.staticID, new RandomRelicChest() },
         { RandomArcanaChest.staticID, new RandomArcanaChest() },
         { PortableTreasure.staticID, new PortableTreasure() },

        { ItemStoreLocatorItem.staticID, new ItemStoreLocatorItem() },
         { SkillStoreLocatorItem.staticID, new SkillStoreLocatorItem() },
         { MiscRoomLocatorItem.staticID, new MiscRoomLocatorItem() },
         { PlatFinderItem.staticID, new PlatFinderItem() },

        { GradCap.staticID, new GradCap() },

        { "TokenCursed", new TokenCursed() },
         { "TokenShuffler", new TokenShuffler() },
         { "TokenDoctor", new TokenDoctor() },
         { "TokenTailor", new TokenTailor() },
         { "TokenCollector", new TokenCollector() },
         { "TokenBanker", new TokenBanker() },
         { "TokenPinata", new TokenPinata() },

        { PlateEnemyPreventSkills.staticID, new PlateEnemyPreventSkills() },
         { LeatherEnemyPreventSkills.staticID, new LeatherEnemyPreventSkills() },
         { ClothEnemyPreventSkills.staticID, new ClothEnemyPreventSkills() },

        { WaterArcanaCountItem.staticID, new WaterArcanaCountItem() },
         { SevenFlushWater.staticID, new SevenFlushWater() },

        { PlayerWinItem.staticID, new PlayerWinItem() },

        { DoctorPrescription.staticID, new DoctorPrescription() },
         { DoctorPlacebo.staticID, new DoctorPlacebo() },
         { DoctorDiscount.staticID, new DoctorDiscount() },
         { DoctorVial.staticID, new DoctorVial() },
         { CritHealChanceUp.staticID, new CritHealChanceUp() },
         { HealRestock.staticID, new HealRestock() },
         { DoctorHpDamage.staticID, new DoctorHpDamage() },

        { FrostFlameStanza.staticID, new FrostFlameStanza() },

        { WanderersSet.staticID, new WanderersSet() },
         { GradSet.staticID, new GradSet() },
         { MagicianSet.staticID, new MagicianSet() },
         { VampireSet.staticID, new VampireSet() },
         { MaxHealthUpRegen.staticID, new MaxHealthUpRegen() },
         { UnicornMask.staticID, new UnicornMask() },
         { ParrySet.staticID, new ParrySet() },
         { ParryTrio.staticID, new ParryTrio() },
         { PerfectRoomLocatorItem.staticID, new PerfectRoomLocatorItem() },

        //Group Items
        { StatusChanceUpGroupItem.staticID, new StatusChanceUpGroupItem() },
         { OnBasicUseGroupItem.staticID, new OnBasicUseGroupItem() },
         { ChargeFamiliarGroupItem.staticID, new ChargeFamiliarGroupItem() },
         { AuraGroupItem.staticID, new AuraGroupItem() },
         { ResistanceUpGroupItem.staticID, new ResistanceUpGroupItem() },
         { ImmuneGroupItem.staticID, new ImmuneGroupItem() },
         { DiscountGroupItem.staticID, new DiscountGroupItem() },
         { WithCursedRelicsGroupItem.staticID, new WithCursedRelicsGroupItem() },
         { RoomLocatorGroupItem.staticID, new RoomLocatorGroupItem() },
         { GoldGroupItem.staticID, new GoldGroupItem() },
         { ArcanaCountGroupItem.staticID, new ArcanaCountGroupItem() },
         { SummonGroupItem.staticID, new SummonGroupItem() },

        //Set Items
        { FireStanza.staticID, new FireStanza() },
         { WanderersDoll.staticID, new WanderersDoll() },
         { GradBouquet.staticID, new GradBouquet() },
         { MagicianWand.staticID, new MagicianWand() },
         { ParryStun.staticID, new ParryStun() },

        //PostItemRehash2
        { GlassCannon.staticID, new GlassCannon() },
        { Vampiricism.staticID, new Vampiricism() },
        { HalfGlass.staticID, new HalfGlass() },
        { MaxHPDownRegenAtLowHP.staticID, new MaxHPDownRegenAtLowHP() },
        { ResurrectRing.staticID, new ResurrectRing() },
        { DoubleToil.staticID, new DoubleToil() },
        { DoubleTrouble.staticID, new DoubleTrouble() },
        { CursedSeal.staticID, new CursedSeal() },
        { AttackSpeedItem.staticID, new AttackSpeedItem() },
        { IgnoreDashSlide.staticID, new IgnoreDashSlide() },
        { BasicDamageUpOtherDamageDown.staticID, new BasicDamageUpOtherDamageDown() },
        { DamageUpNoOverdrive.staticID, new DamageUpNoOverdrive() },
        { DamageUpVsBoss.staticID, new DamageUpVsBoss() },
        { DamageUpStorePriceUp.staticID, new DamageUpStorePriceUp() },
        { ArmorUpStorePriceUp.staticID, new ArmorUpStorePriceUp() },
        { ArmorUpDamageDown.staticID, new ArmorUpDamageDown() },
        { ArmorUpLoseGoldOnHit.staticID, new ArmorUpLoseGoldOnHit() },
        { PlayerEnemyCritChanceUp.staticID, new PlayerEnemyCritChanceUp() },
        { EvadeUpEnemyDamageUp.staticID, new EvadeUpEnemyDamageUp() },
        { HealOnStartZeroGold.staticID, new HealOnStartZeroGold() },
        { BankLoan.staticID, new BankLoan() },
        { NoPlatinumAllGold.staticID, new NoPlatinumAllGold() },
        { ArcanaBalancer.staticID, new ArcanaBalancer() },
        { ReduceCDReduceDamage.staticID, new ReduceCDReduceDamage() },
        { FirstHitDamageUp.staticID, new FirstHitDamageUp() },
        { DamageUpSkillsCostGold.staticID, new DamageUpSkillsCostGold() },
        { DamageUpClearInventory.staticID, new DamageUpClearInventory() },
        { OverdriveUpEmptyOnHurt.staticID, new OverdriveUpEmptyOnHurt() },
        { DamageUpNoEnemyKnockback.staticID, new DamageUpNoEnemyKnockback() },
        { HealthToGold.staticID, new HealthToGold() },
        { EmpoweredDamageUp.staticID, new EmpoweredDamageUp() },
        { ReplaceNonCursedRelics.staticID, new ReplaceNonCursedRelics() },
        { CritChanceDownDamageUp.staticID, new CritChanceDownDamageUp() },
        { HalfHammer.staticID, new HalfHammer() },
        { EvadeUpCritDown.staticID, new EvadeUpCritDown() },
        { ExitRoomLocatorItem.staticID, new ExitRoomLocatorItem() },
        { ProjDamageUpMeleeDamageDown.staticID, new ProjDamageUpMeleeDamageDown() },
        { BasicChargeTimeUp.staticID, new BasicChargeTimeUp() },
        { MaxHPDownDamageUpPercent.staticID, new MaxHPDownDamageUpPercent() },
        { SummonDamageDurationUpCooldownUp.staticID, new SummonDamageDurationUpCooldownUp() },
        { CritDamageUpDamageDown.staticID, new CritDamageUpDamageDown() },
        { NoPlatinumDamageUp.staticID, new NoPlatinumDamageUp() },
        { BuyWithPlat.staticID, new BuyWithPlat() },
        { DamageOnStageLoad.staticID, new DamageOnStageLoad() },
        { SignatureOnStageLoad.staticID, new SignatureOnStageLoad() },
        { FullHPOnStartNoHeals.staticID, new FullHPOnStartNoHeals() },
        { EnemyHealthDownEnemyDamageUp.staticID, new EnemyHealthDownEnemyDamageUp() },
        { EnemyHealthDownPlayerHealthDown.staticID, new EnemyHealthDownPlayerHealthDown() },
        { FlatDamage.staticID, new FlatDamage() },
        { NoRandomPits.staticID, new NoRandomPits() },
        { RandomSkillAfterUse.staticID, new RandomSkillAfterUse() },
        { OneHPOneDamage.staticID, new OneHPOneDamage() },
        { RandomExplosiveBarrels.staticID, new RandomExplosiveBarrels() },
        { LoseArcanaRelicOnHurtChance.staticID, new LoseArcanaRelicOnHurtChance() },
        { ReduceCDPlayerEnemy.staticID, new ReduceCDPlayerEnemy() },
        { EnemyPlayerMoveSpeedUp.staticID, new EnemyPlayerMoveSpeedUp() },
        { RandomElementalEnemies.staticID, new RandomElementalEnemies() },
        { VampireSoul.staticID, new VampireSoul() },
        { RandomDisasters.staticID, new RandomDisasters() },
        { ExplosionOnKill.staticID, new ExplosionOnKill() },
        { EnemyCountUp.staticID, new EnemyCountUp() },
        { CurseEveryFloor.staticID, new CurseEveryFloor() },
        { PlayerEnemyStatusImmune.staticID, new PlayerEnemyStatusImmune() }
    };

    /// <summary>
    /// Number of tiers that GetItemTier and ResetAvailableItems scan; both index itemTierDict with
    /// 0 to maxItemTier - 1, so raising this without adding matching keys throws
    /// KeyNotFoundException.
    /// </summary>
    public static int maxItemTier = 5;
    /// <summary>
    /// Item IDs grouped by tier, keyed 0 to 4 while the comments count from 1. GetItemTier returns
    /// the first key whose list holds an ID, and GetPlatPrice adds (tier + 1) * 4, so key 0 adds 4
    /// and key 4 adds 20. ResetAvailableItems shuffles these lists in place and takes locked IDs
    /// only from them. IDs that appear in no tier, such as the set and group items, are read as
    /// tier 0.
    /// </summary>
    public static Dictionary<int, List<string>> itemTierDict = new Dictionary<int, List<string>>()
    {
        // TIER 1
        {
            0,
            new List<string>()
            {
                    PlayerStartItem.staticID,
                    BuffWithFriendship.staticID,
                    WaterChargeFamiliarItem.staticID,

                    DamageUp.staticID,

                    BurnChanceUp.staticID,
                    SlowChanceUp.staticID,
                    PoisonChanceUp.staticID,
                    ShockChanceUp.staticID,
                    FreezeChanceUp.staticID,

                    CritChanceUp.staticID,

                    HealthUp.staticID,
                    HealOnCrit.staticID,

                    ArmorUp.staticID,

                    MoveSpeedUp.staticID,
                    EnhanceDash.staticID,

                    EvadeUp.staticID,

                    HealDropBoostItem.staticID,

                    ReduceCooldown.staticID,

                    OverdriveBuildDecayDown.staticID,

                    ExtraSkillCharge.staticID,

                    KnockbackUp.staticID,

                    ExtraBasicCombo.staticID,

                    AirChargeFamiliarItem.staticID,

                    GoldUp.staticID,
                    PlatFinderItem.staticID
            }
        },
        // TIER 2
        {
            1,
            new List<string>()
            {
                    DamageUpAtMaxHealth.staticID,
                    DamageUpWithPlatCount.staticID,
                    DamageUpWithKills.staticID,

                    ProjectileDamageUp.staticID,
                    EmpowerBasicItem.staticID,

                    FireDamageUp.staticID,
                    AirDamageUp.staticID,
                    EarthDamageUp.staticID,
                    LightningDamageUp.staticID,
                    WaterDamageUp.staticID,

                    MeleeCritChanceUp.staticID,

                    OnBasicFireArcItem.staticID,

                    MaxHealthUpOnTakeDamage.staticID,

                    HealWithPitKill.staticID,

                    ArmorUpWithPlatCount.staticID,

                    HorseMaskItem.staticID,

                    ReflectProjectileShield.staticID,

                    FireResistanceUp.staticID,
                    AirResistanceUp.staticID,
                    EarthResistanceUp.staticID,
                    LightningResistanceUp.staticID,
                    WaterResistanceUp.staticID,

                    StunShield.staticID,
                    ShockShield.staticID,

                    TozysPocketWatch.staticID,
                    FreeCooldownsAtLowHealth.staticID,

                    OverdriveGainUp.staticID,
                    OverdriveDurationUp.staticID,

                    MeleeBasicNegatesProjectiles.staticID,

                    SummonHealthItem.staticID,

                    EarthChargeFamiliarItem.staticID,

                    GoldOnBossKillWithWeakness.staticID,

                    RelicDiscount.staticID,
                    SpellDiscount.staticID,

                    GradCap.staticID,

                    "TokenBanker"
            }
        },
         // TIER 3
        {
            2,
            new List<string>()
            {
                    DamageUpWithSameElement.staticID,
                    DamageUpWithDiffElement.staticID,
                    MovementSkillDamageUp.staticID,

                    DamageCritUpWithCursedRelics.staticID,

                    EmpowerAllArcanaAtMaxHealth.staticID,

                    BlackWolfCoat.staticID,

                    IceStanza.staticID,

                    OutOfCombatCrit.staticID,

                    WaveDamageUp.staticID,

                    WanderersFigurine.staticID,

                    IncreaseWaveSize.staticID,

                    OnBasicWaterShotItem.staticID,

                    FireArcanaCountItem.staticID,
                    LightningArcanaCountItem.staticID,

                    HealthUpWithEmpowered.staticID,

                    HealOnPlatPickup.staticID,
                    ArmorHPUpWithCursedRelics.staticID,

                    ArmorUpWithInventoryCount.staticID,

                    PreventHealDecrease.staticID,
                    CritHealChanceUpLow.staticID,

                    SequenceDefense.staticID,
                    PaperDefense.staticID,

                    RootShield.staticID,

                    PotionPack.staticID,

                    DeathProofCrown.staticID,
                    IgnoreDeathChance.staticID,

                    AirArcanaCountItem.staticID,
                    EarthArcanaCountItem.staticID,

                    ResetCDChance.staticID,

                    KillsLowerCDs.staticID,

                    HealOverdriveItem.staticID,

                    StageMap.staticID,

                    AutoBasicCombo.staticID,
                    ReduceBasicChargeTime.staticID,

                    SummonCDItem.staticID,
                    SummonDurationItem.staticID,

                    FireChargeFamiliarItem.staticID,

                    PortableTreasure.staticID,

                    "TokenShuffler",
                    "TokenDoctor",

                    WaterArcanaCountItem.staticID
            }
        },
        // TIER 4
        {
            3,
            new List<string>()
            {
                    DamageUpWithInventoryCount.staticID,
                    DamageUpWithBossPerfect.staticID,
                    DamageUpWithDash.staticID,

                    AoEStatusEffects.staticID,
                    BurnLevelUp.staticID,
                    PoisonLevelUp.staticID,
                    ShockLevelUp.staticID,

                    BasicCancelIncreasesCrit.staticID,

                    ODIncreaseOnUse.staticID,
                    OverdriveDoubler.staticID,

                    OnBasicAirTwisterItem.staticID,
                    OnBasicEarthDrillItem.staticID,

                    HealthUpWithDefRelics.staticID,

                    IgnorePits.staticID,
                    DashInvulnerability.staticID,

                    IgnoreHurtDuringCast.staticID,

                    OverhealGrantsShield.staticID,
                    ShieldWithOverdriveTimeOut.staticID,

                    ElementalResistanceUpOnHurt.staticID,

                    ResurrectArcanaLoss.staticID,

                    ParryHeal.staticID,
                    ParrySidestep.staticID,

                    CapDamageItem.staticID,
                    LimitedGuard.staticID,

                    DashCancelLowersCD.staticID,

                    KeepSigOnDash.staticID,

                    SummonDamageItem.staticID,

                    LightningChargeFamiliarItem.staticID,

                    GoldOnKillStreak.staticID,
                    BuyWithHP.staticID,

                    RandomRelicChest.staticID,
                    RandomArcanaChest.staticID,

                    "TokenCursed",
                    "TokenTailor",
                    "TokenCollector",
                    "TokenPinata"
            }
        },
        // TIER 5
        {
            4,
            new List<string>()
            {
                     DamageUpAtLowHealth.staticID,
                     DamageUpWhenHurt.staticID,
                     DamageUpWithMapReveal.staticID,
                     DamageUpWithGold.staticID,
                     BaseJumpSkillDamageUp.staticID,
                     DamageUpWithCC.staticID,

                     EmpowerArcanaOnStageLoad.staticID,
                     MagicianHat.staticID,

                     EnemyHPBars.staticID,

                     CritDamageUp.staticID,
                     LaserSightItem.staticID,

                     CritAfterEvade.staticID,
                     CritUpAtLowHealth.staticID,
                     SuperCritChance.staticID,

                     BuffWithOverdrive.staticID,

                     OnBasicLightningStrikeItem.staticID,

                     DoubleAttackChance.staticID,

                     FireAuraItem.staticID,
                     WindAuraItem.staticID,
                     PoisonAura.staticID,
                     LightningAura.staticID,
                     FrostAura.staticID,

                     ExplosionOnKillChance.staticID,
                     FreezeOnKillChance.staticID,

                     SevenFlushFire.staticID,
                     SevenFlushLightning.staticID,

                     MaxHealthUpOnHeal.staticID,
                     HealthUpWithMoveArcana.staticID,

                     HealWithMapReveal.staticID,
                     OverdriveToHealth.staticID,

                     ArmorUpAtLowHealth.staticID,
                     DefenseUpOnTakeDamage.staticID,

                     ArmorUpWithGold.staticID,

                     MoveSpeedUpPerCD.staticID,

                     EvadeCrit.staticID,
                     EvadeUpAtLowHealth.staticID,
                     EvadeUpOnHurt.staticID,

                     InvulnerableOnMultiHurt.staticID,

                     OverdriveDefense.staticID,

                     ProjectileNegateShieldItem.staticID,

                     ElementalResistanceWithArcana.staticID,

                     BurnImmune.staticID,
                     SlowImmune.staticID,
                     PoisonImmune.staticID,
                     ShockImmune.staticID,
                     FreezeImmune.staticID,
                     StatueCamo.staticID,

                     RetributionHeal.staticID,

                     MindControlOnHurt.staticID,
                     DestroyEnemyProjectilesOnHit.staticID,
                     BurstOnDotItem.staticID,

                     SevenFlushAir.staticID,
                     SevenFlushEarth.staticID,

                     SpeedBoostOnSurvivalClear.staticID,
                     AltElementLowersCD.staticID,
                     OverdriveToResetCDs.staticID,
                     FreeDashChargesOnKillChance.staticID,
                     ReduceCDWithCursedRelics.staticID,

                     OverdriveMaxAtLowHealth.staticID,
                     OverdriveOnTakeDamage.staticID,
                     BuffOnProjectileNegate.staticID,

                     IncreaseBuffDuration.staticID,

                     AlwaysWinProjectiles.staticID,
                     SlowEnemyProjectiles.staticID,

                     SummonCountItem.staticID,
                     SummonVampiricItem.staticID,

                     RainbowTrail.staticID,

                     GoldOnTakeDamage.staticID,
                     StoreRestock.staticID,
                     FreePurchaseChance.staticID,

                     ItemStoreLocatorItem.staticID,
                     SkillStoreLocatorItem.staticID,
                     MiscRoomLocatorItem.staticID,

                     PlateEnemyPreventSkills.staticID,
                     LeatherEnemyPreventSkills.staticID,
                     ClothEnemyPreventSkills.staticID,

                     SevenFlushWater.staticID
            }
        }
    };

    public static List<List<string>> mutuallyExclusiveItems = new List<List<string>>()
    {
        new List<string>() { PlateEnemyPreventSkills.staticID, LeatherEnemyPreventSkills.staticID, ClothEnemyPreventSkills.staticID },
        new List<string>() { "TokenCursed", "TokenShuffler", "TokenDoctor", "TokenTailor", "TokenCollector", "TokenBanker", "TokenPinata" }
    };

    /// <summary>
    /// Maps an owned item to IDs that stop dropping while any active player holds it:
    /// ResetAvailableItems adds the listed IDs to the exclusion set and removes them from the
    /// cursed set. For example, owning ParryTrio removes ParryStun, ParryHeal and ParrySidestep
    /// from the next pools. The rule runs one way only, so owning ParryHeal does not exclude
    /// ParryTrio.
    /// </summary>
    public static Dictionary<string, List<string>> excludeItemDict = new Dictionary<string, List<string>>()
    {
        { FrostFlameStanza.staticID, new List<string>() { FireStanza.staticID, IceStanza.staticID } },

        { WanderersSet.staticID, new List<string>() { WanderersDoll.staticID, WanderersFigurine.staticID } },

        { GradSet.staticID, new List<string>() { GradBouquet.staticID, GradCap.staticID } },

        { MagicianSet.staticID, new List<string>() { MagicianWand.staticID, MagicianHat.staticID} },

        { VampireSet.staticID, new List<string>() { Vampiricism.staticID, HealOnCrit.staticID } },

        { MaxHealthUpRegen.staticID, new List<string>() { MaxHPDownRegenAtLowHP.staticID, MaxHealthUpOnTakeDamage.staticID } },

        { UnicornMask.staticID, new List<string>() { RainbowTrail.staticID, HorseMaskItem.staticID } },

        { ParrySet.staticID, new List<string>() { ParryStun.staticID, ParryHeal.staticID } },
        { ParryTrio.staticID, new List<string>() { ParryStun.staticID, ParryHeal.staticID, ParrySidestep.staticID } },

        { PerfectRoomLocatorItem.staticID, new List<string>() { ExitRoomLocatorItem.staticID, ItemStoreLocatorItem.staticID, SkillStoreLocatorItem.staticID, MiscRoomLocatorItem.staticID } }
    };

    /// <summary>
    /// Chaos skill IDs that GetLockedChaosArcana searches in its main pass after shuffling this
    /// list in place; a skill is returned when a player has it and either the skill or its
    /// signature variant is still locked.
    /// </summary>
    public static List<string> chaosSkillList = new List<string>()
    {
        Player.UseChaosScytheBasic.staticID, Player.UseChaosBasic.staticID, Player.UsePhantomRoguesBasic.staticID,
        Player.ChaosDashState.staticID, Player.ChaosCloneDash.staticID, Player.PhantomMageDash.staticID,

        Player.UseChaosWeapons.staticID, Player.UseVoidShift.staticID, Player.UseChaosDrop.staticID, Player.UseChaosLunge.staticID,
        Player.UseMortalCoil.staticID, Player.UseChaosBall.staticID, Player.UseChaosBeam.staticID, Player.UseChaosSwordSummon.staticID,
        Player.UseChaosSwordStorm.staticID, Player.UseChaosCluster.staticID, Player.UsePhantomKnights.staticID, Player.UsePhantomLancers.staticID,
        Player.UsePhantomArchers.staticID, Player.UsePhantomSummoners.staticID, Player.UseDragonGrade.staticID, Player.UseChaosMinion.staticID,
        Player.UseChaosWard.staticID, Player.UseChaosEraser.staticID
    };

    /// <summary>
    /// Subset of chaosSkillList that is searched first when GetLockedChaosArcana gets prefStandard;
    /// that pass checks only isUnlocked and ignores the signature flag.
    /// </summary>
    private static List<string> chaosStandardList = new List<string>()
    {
        Player.UseChaosScytheBasic.staticID, Player.UseChaosBasic.staticID, Player.UsePhantomRoguesBasic.staticID,
        Player.ChaosDashState.staticID, Player.ChaosCloneDash.staticID, Player.PhantomMageDash.staticID,

        Player.UseChaosWeapons.staticID, Player.UsePhantomLancers.staticID,
         Player.UsePhantomArchers.staticID, Player.UsePhantomSummoners.staticID, Player.UseDragonGrade.staticID, Player.UseChaosWard.staticID
    };

    /// <summary>
    /// Tier count for InitializeSkillList, GetSkillTier and ResetAvailableSkills, each of which
    /// indexes skillTierDict from 0 to this value minus 1.
    /// </summary>
    public static int maxSkillTier = 5;

    /// <summary>
    /// Skill IDs by tier, keyed 0 to 4. ResetAvailableSkills shuffles each list in place before
    /// reading it, and GetPlatPrice clamps the tier to 1..4 before multiplying by 5, so tiers 0 and
    /// 1 both add 5. InitializeSkillList copies every list into completeSkillList in key order.
    /// </summary>
    public static Dictionary<int, List<string>> skillTierDict = new Dictionary<int, List<string>>()
    {
        // TIER 1
        {
            0,
            new List<string>()
            {
                    Player.ShootFireArc.staticID, Player.ShootFireball.staticID,
                     Player.WindSlashBasic.staticID,
                    Player.DashState.staticID, Player.UseFrostFan.staticID, Player.SummonIceWaveState.staticID,

                    Player.FlameStrikeBasic.staticID, Player.ShootArrowState.staticID,
                    Player.SwordThrowState.staticID,

                    Player.EarthSpikeBasic.staticID, Player.UseDragonStomp.staticID,
                    Player.SummonChurningEarth.staticID,

                    Player.BoltRailBasic.staticID,
                    Player.SummonThunderWaveState.staticID,

                    Player.UseIonSpike.staticID,

                    Player.WaterArcBasic.staticID,
                    Player.ThrowIceLance.staticID
            }
        },
        // TIER 2
        {
            1,
            new List<string>()
            {
                    Player.FireDashState.staticID, Player.BerserkState.staticID,
                    Player.SummonHomingMissilesState.staticID, Player.SummonFireWall.staticID, Player.UseFlameTrap.staticID, Player.UseFlameSeekers.staticID,
                    Player.UseBabylonScales.staticID, Player.UseHeroicLeap.staticID, Player.UseSlicingBarrage.staticID, Player.UseVortexWave.staticID, Player.UseMindControlCloud.staticID,
                    Player.UseWindSeekers.staticID,
                    Player.UseChessPiece.staticID, Player.SummonBoulderShield.staticID, Player.UseGraspingEarth.staticID, Player.UseEarthJump.staticID,
                    Player.UseWhirlingAxe.staticID, Player.UseEarthSeekers.staticID,
                    Player.UseElectricAura.staticID, Player.UseMagSphere.staticID, Player.TeleStrikeState.staticID, Player.UseShockLace.staticID, Player.UseShockSpear.staticID,
                    Player.UseThunderSeekers.staticID,
                    Player.IceDashState.staticID, Player.UseAquaCooling.staticID, Player.UseCreepingTendril.staticID, Player.UseAquaBlitz.staticID, Player.SummonSwordStorm.staticID, Player.SummonIceSeekersState.staticID
            }
        },
        // TIER 3
        {
            2,
            new List<string>()
            {
                    Player.UseFireOrbBasic.staticID, Player.FlameCrossBasic.staticID,
                    Player.UseFlameSwirl.staticID, Player.UseBlazingBlitz.staticID, Player.UseFlameReturner.staticID, Player.UseCombustionWave.staticID,
                     Player.AirSpinBasic.staticID, Player.AirDartBasic.staticID,
                    Player.SummonTumbleFistState.staticID, Player.SummonTornadoState.staticID, Player.UseWhirlwind.staticID, Player.UseTwister.staticID,
                    Player.VineWhipBasic.staticID, Player.UseRockThrowBasic.staticID,
                    Player.PoisonDash.staticID, Player.UseShatterStone.staticID, Player.UseEarthDrill.staticID, Player.UseEarthCascade.staticID,
                    Player.ShockTouchBasic.staticID, Player.ThunderOrbBasic.staticID,
                    Player.ChainedDash.staticID, Player.UseThunderDrop.staticID, Player.UseCurrentBurst.staticID, Player.ShootBallLightningState.staticID,
                    Player.AquaCrestBasic.staticID,
                    Player.WaterDash.staticID, Player.UseWaterBlast.staticID, Player.FreezingLungeState.staticID, Player.UseAquaPrison.staticID, Player.SummonBlizzardState.staticID
            }
        },
        // TIER 4
        {
            3,
            new List<string>()
            {
                    Player.FireBounceBasic.staticID, Player.FlameShieldDash.staticID,
                    Player.MagmaBombDash.staticID, Player.FireMineDash.staticID, Player.UseFireBlastState.staticID, Player.UseCircleBurner.staticID, Player.UseFlameLeap.staticID,
                    Player.UseFireMinion.staticID,
                    Player.UseAirStreakBasic.staticID, Player.AirChannelDash.staticID, Player.SlicingFieldDash.staticID, Player.UseAeroRipple.staticID, Player.UseWindSlam.staticID,
                    Player.ShootVacuumShot.staticID, Player.MultiShotState.staticID, Player.UseWindMinion.staticID,
                    Player.UseEarthAxeBasic.staticID,
                    Player.EarthDashState.staticID, Player.VineDash.staticID, Player.UseEarthEnhance.staticID, Player.UsePoisonBolas.staticID, Player.UseEarthWheel.staticID, Player.UseEarthAxe.staticID, Player.UseEarthMinion.staticID,
                    Player.UseLightningFistBasic.staticID,
                    Player.ThunderDash.staticID, Player.LightningDashState.staticID, Player.UseShockNova.staticID, Player.UsePiercingShock.staticID, Player.UseLightningShuriken.staticID, Player.UseThunderAnchor.staticID, Player.UseLightningMinion.staticID,
                    Player.IceDaggerBasic.staticID, Player.BubbleDash.staticID, Player.FrostWingDash.staticID, Player.UseIceChakram.staticID, Player.UseIceBoomerang.staticID, Player.UseWaterBall.staticID, Player.UseAquaBeam.staticID, Player.UseWaterMinion.staticID
            }
        },
        // TIER 5
        {
            4,
            new List<string>()
            {
                    Player.UseRisingDragon.staticID, Player.UseFlamePunch.staticID,
                    Player.UseExplosiveCharge.staticID, Player.UseFlameWolf.staticID, Player.UseBlazingCombo.staticID, Player.UseFireBeam.staticID, Player.UseFlakField.staticID, Player.UseFlameSlash.staticID, Player.UseFlameBuster.staticID, Player.UseVacuumFlame.staticID, Player.UseFireBombard.staticID, Player.SummonMeteorStrikeState.staticID, Player.UseFireWard.staticID,
                    Player.AirTrapDash.staticID, Player.UseWindDefense.staticID, Player.UseAeroRing.staticID, Player.UseVortexOrbital.staticID, Player.UseDragonBreath.staticID, Player.UseTornadoKick.staticID, Player.UseWindFalcon.staticID, Player.UseAirSentry.staticID, Player.UseWindBall.staticID, Player.UseSonicBoom.staticID, Player.UseAirWave.staticID, Player.UseWindWard.staticID,
                    Player.VinePullDash.staticID, Player.UseEarthRebound.staticID, Player.UseVineJump.staticID, Player.UseSpikeRing.staticID, Player.UseHammerThrow.staticID, Player.UseShieldCharge.staticID, Player.UseEarthBoomerang.staticID, Player.UseThrowBoulder.staticID,  Player.UseExplodingBoulder.staticID, Player.UseDrillFan.staticID, Player.UseVineWave.staticID, Player.UsePlantBarrage.staticID, Player.UseEarthWard.staticID,
                    Player.LightningShadowDash.staticID, Player.UseLightningFist.staticID, Player.UseLightningSword.staticID, Player.UseShockWhip.staticID, Player.UseVoltSplinter.staticID, Player.UseLightningXStrike.staticID, Player.UseShockBoomerang.staticID, Player.UseShockVolley.staticID, Player.ShootBoltClaymore.staticID, Player.UseThunderFan.staticID, Player.UseShockLine.staticID, Player.UseShockDragon.staticID, Player.UseLightningWard.staticID,
                    Player.UseIceChargeSwordBasic.staticID, Player.UseFrostBlock.staticID, Player.CircleStrikeState.staticID, Player.UseWhirlpool.staticID, Player.UseFrostSurf.staticID, Player.UseFrostSwing.staticID, Player.UseWaterSlam.staticID, Player.UseWaterBounce.staticID, Player.SummonBubbleBarrageState.staticID, Player.SummonShark.staticID, Player.UseAquaDragon.staticID, Player.UseWaterWard.staticID
            }
        }
    };

    /// <summary>
    /// Sentinel ID: when DropSkill or DropItem end up with this value, whether passed in or taken
    /// from a loot-table entry by DropLoot, that drop is skipped in the same way as an empty ID.
    /// </summary>
    public static readonly string noDropID = "DoNotDrop";

    /// <summary>
    /// Regular item pool built by ResetAvailableItems: unlocked, non-cursed, non-combineOnly,
    /// for-sale items plus the locked IDs chosen during that reset, minus anything the active
    /// players own or exclude. GetAvailableItemID removes each ID it returns, so a drawn ID is not
    /// drawn again before the next reset.
    /// </summary>
    static List<string> availableItemIDList = new List<string>();
    /// <summary>
    /// Locked tier items gathered by ResetAvailableItems; GetLockedItemID draws from this list and
    /// removes what it returns.
    /// </summary>
    static List<string> lockedItemIDList = new List<string>();
    /// <summary>
    /// Cursed items that are neither notForSale nor hubOnly and are not owned or excluded by an
    /// active player; unlock state is not checked for them. GetAvailableItemID draws from here when
    /// its cursed roll succeeds and hubOnly is false.
    /// </summary>
    static List<string> cursedItemIDList = new List<string>();
    /// <summary>
    /// Cursed items flagged hubOnly, collected before the ownership and sale checks run;
    /// GetAvailableItemID draws from this list when the cursed roll succeeds and hubOnly is true.
    /// </summary>
    static List<string> cursedHubOnlyItemIDList = new List<string>();

    public static SyncedNumVarStat itemDropModifier = new SyncedNumVarStat(1f);

    /// <summary>
    /// Skills that can still drop, rebuilt by ResetAvailableSkills, including the locked ones;
    /// GetSkillID removes whatever it returns from this list and from both locked lists.
    /// </summary>
    private static List<string> availableSkillList = new List<string>();
    /// <summary>
    /// Skills from the scanned tiers whose CheckSkillDataEntry returned false; every ID here is
    /// also in availableSkillList.
    /// </summary>
    private static List<string> lockedSkillList = new List<string>();
    /// <summary>
    /// Non-chaos skills of the first active player that have a signature variant not yet unlocked;
    /// GetSkillID uses only this list whenever a signature is requested.
    /// </summary>
    private static List<string> lockedSigList = new List<string>();
    /// <summary>
    /// IDs in any active player's assignedSkills at the last reset; ResetAvailableSkills keeps them
    /// out of both skill pools.
    /// </summary>
    private static List<string> currentPlayerSkills = new List<string>();
    /// <summary>
    /// Every skill ID across all tiers, in tier order, filled by InitializeSkillList.
    /// </summary>
    private static List<string> completeSkillList = new List<string>();

    /// <summary>
    /// Appends each tier list to completeSkillList in key order. AddRange copies the current
    /// elements, so the later in-place shuffles of skillTierDict do not change the order of this
    /// list.
    /// </summary>
    static void InitializeSkillList()
    {
        for(int i = 0; i < maxSkillTier; i++)
        {
            completeSkillList.AddRange(skillTierDict[i]);
        }
    }

    /// <summary>
    /// Linear search over the tiers in order that returns the first index whose list holds the ID.
    /// An ID found in no tier also returns 0, so GetPlatPrice prices it like a tier-0 item. For
    /// example, GoldUp returns 0 and FireDamageUp returns 1.
    /// </summary>
    static int GetItemTier(string givenID)
    {
        for (int i = 0; i < maxItemTier; i++)
        {
            if (itemTierDict[i].Contains(givenID))
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Same search over skillTierDict; an unlisted skill returns 0, which GetPlatPrice's clamp then
    /// raises to 1.
    /// </summary>
    static int GetSkillTier(string givenID)
    {
        for (int i = 0; i < maxSkillTier; i++)
        {
            if (skillTierDict[i].Contains(givenID))
            {
                return i;
            }
        }

        return 0;
    }

    /// <summary>
    /// Gold multiplier stat starting at 1; SetCoopGoldMod passes coopGoldMod and a flag to its
    /// Modify method.
    /// </summary>
    public static SyncedNumVarStat globalGoldModifier = new SyncedNumVarStat(1f);
    /// <summary>
    /// Multiplicative modifier named CoopGoldMod, reached only through SetCoopGoldMod.
    /// </summary>
    static NumVarStatMod coopGoldMod = new NumVarStatMod("CoopGoldMod", 0.1f, 10, VarStatModType.Multiplicative, false);

    /// <summary>
    /// Write-only property: the assigned value becomes the flag argument of
    /// globalGoldModifier.Modify together with coopGoldMod.
    /// </summary>
    public static bool SetCoopGoldMod
    {
        set { globalGoldModifier.Modify(coopGoldMod, value); }
    }

    /// <summary>
    /// Rate at which GoldCompensationVal's interpolation factor falls per unit of gold: 200 gold
    /// takes the factor from 1 to 0, and 400 takes it to -1.
    /// </summary>
    static float targetGoldPerStageMulti = 0.005f;
    /// <summary>
    /// Floor of GoldCompensationVal, and the value HealthDropCompensationVal returns when no living
    /// player is below full health.
    /// </summary>
    const float minMaxCompVal = 0.5f;
    /// <summary>
    /// GoldCompensationVal stays at 1 until Level.EnemyDefeatedPercentage reaches this fraction of
    /// the stage's enemies.
    /// </summary>
    const float minPercentageForCompensation = 0.5f;

    // Keeps track of gold gained that isn't affected by modifiers such as compensation or player paying for things
    public static float nonCompensatedGoldVal;

    /// <summary>
    /// Returns a multiplier that shrinks as levelGold exceeds nonCompensatedGoldVal. With D as that
    /// difference and f = 1 - D * 0.005, the result is Lerp(1, 1.5, f) for f &gt;= 0 and Lerp(1,
    /// 0.5, -f) for f &lt; 0. Mathf.Lerp clamps t to 0..1, so the result stays within 0.5..1.5. D =
    /// 0 gives 1.5, D = 100 gives 1.25, D = 200 gives 1, D = 300 gives 0.75, and D of 400 or more
    /// gives 0.5. A negative D stays at 1.5.
    /// </summary>
    public static float GoldCompensationVal
    {
        get
        {
            // While fewer than half the enemies are defeated, the multiplier is neutral no matter
            // how much gold has been gained.
            if (Level.EnemyDefeatedPercentage < minPercentageForCompensation)
            {
                return 1f;
            }
            float compPercentage = 1f - ((GameController.levelGold - nonCompensatedGoldVal) * targetGoldPerStageMulti);
            // Both branches give 1 at f = 0, so the curve has no jump where the sign of f changes.
            return compPercentage < 0f ? Mathf.Lerp(1f, minMaxCompVal, -compPercentage) : Mathf.Lerp(1f, 1.5f, compPercentage);
        }
    }

    public static SyncedNumVarStat globalPlatModifier = new SyncedNumVarStat(0f);

    /// <summary>
    /// Difficulty times 0.25, capped at 1: difficulty 2 gives 0.5, and difficulty 4 or higher gives
    /// 1.
    /// </summary>
    public static float PlatPerStageMultiplier
    {
        get
        {
            return Mathf.Min(GameController.CurrentDifficulty * 0.25f, 1f);
        }
    }

    /// <summary>
    /// Upper end of HealthDropCompensationVal, approached as the lowest living player's health
    /// nears 0%; its CurrentValue is read afresh on each call.
    /// </summary>
    public static SyncedNumVarStat maxHealthDropStat = new SyncedNumVarStat(1.75f);

    /// <summary>
    /// Scratch value that each HealthDropCompensationVal read resets to 1; it carries nothing
    /// meaningful between calls.
    /// </summary>
    static float lowesthealthPercentage;

    /// <summary>
    /// Interpolates from maxHealthDropStat.CurrentValue down to 0.5 by the lowest health fraction
    /// among living players. With the base 1.75, a lowest player at 50% gives 1.125 and one at 20%
    /// gives 1.5. If every living player is at or above 100%, or no player is alive, the factor
    /// stays 1 and the result is 0.5.
    /// </summary>
    public static float HealthDropCompensationVal
    {
        get
        {
            lowesthealthPercentage = 1f;
            //Ignore currently dead players hp
            foreach (Player plyr in GameController.activePlayers)
            {
                // Only fractions strictly between 0 and the running lowest count, so a value of 1
                // or more never replaces the starting 1, and null entries are passed over.
                if (plyr != null && plyr.health.HealthPercentage > 0f && plyr.health.HealthPercentage < lowesthealthPercentage)
                {
                    lowesthealthPercentage = plyr.health.HealthPercentage;
                }
            }
            return Mathf.Lerp(maxHealthDropStat.CurrentValue, minMaxCompVal, lowesthealthPercentage);
        }
    }

    private static bool ChaosSpellsAvailable
    {
        get
        {
            // Reads the chaosSpellsAvailable flag from the saved game data on every access.
            return (GameDataManager.gameData.chaosSpellsAvailable);
        }
    }

    /// <summary>
    /// Cache of base prices by ID, built by PriceDict on first access and never reloaded
    /// afterwards.
    /// </summary>
    private static Dictionary<string, int> priceDict;

    /// <summary>
    /// On first access, loads StorePrices.json through ChaosBundle, parses it with JsonUtility into
    /// a StorePrices object and copies each name and price pair into the cache. Later reads return
    /// the cached dictionary without touching the file again.
    /// </summary>
    private static Dictionary<string, int> PriceDict
    {
        get
        {
            if (priceDict == null)
            {
                priceDict = new Dictionary<string, int>();

                string filePath = "Assets/Data/Loot/StorePrices.json";
                var jsonString = ChaosBundle.Get<TextAsset>(filePath).text;
                StorePrices newTable = JsonUtility.FromJson<StorePrices>(jsonString);

                for (int i = 0; i < newTable.storePrices.Length; i++)
                {
                    // Indexer assignment instead of Add, so a name listed twice keeps the last
                    // price in the file rather than throwing.
                    priceDict[newTable.storePrices[i].name] = newTable.storePrices[i].price;
                }
            }
            return priceDict;

        }
    }

    static int GetBasePrice(string givenID)
    {
        // An ID missing from the price file gets a base price of 1.
        return PriceDict.ContainsKey(givenID) ? PriceDict[givenID] : 1;
    }

    public static int GetPrice(string givenID)
    {
        // The gold price is 25 times the base: a base of 4 costs 100, and an unlisted ID costs 25.
        return GetBasePrice(givenID) * 25;
    }

    public static int GetPlatPrice(string givenID, bool isItem = true)
    {
        // Adds a tier surcharge to the base price. Items add (tier + 1) * 4, so an item with base
        // 3 at tier index 2 costs 3 + 12 = 15. Skills add the tier clamped to 1..4 times 5, so
        // tiers 0 and 1 both add 5 and tier 4 adds 20. An ID listed in no tier reads as tier 0 and
        // pays the lowest surcharge.
        return GetBasePrice(givenID) + (isItem ? (GetItemTier(givenID) + 1) * 4 : Mathf.Clamp(GetSkillTier(givenID), 1, 4) * 5);
    }

    /// <summary>
    /// Loot-table entries by name. The field stays null until Initialize creates it, so DropLoot
    /// cannot be called earlier.
    /// </summary>
    private static Dictionary<string, DropTableEntry> lootDropTable;

    /// <summary>
    /// Entry most recently looked up by DropLoot; each call overwrites it and reads it only within
    /// that call.
    /// </summary>
    private static DropTableEntry currentEntry;

    /// <summary>
    /// Has to run before any drop or pool query. Loads LootTable.json, lets each entry compute its
    /// maximums with SetMaxValues and stores it by name, then calls CheckItemDataEntry for every
    /// catalog item, fills completeSkillList, and finally runs Reset to build the first pools from
    /// the players active at that moment.
    /// </summary>
    public static void Initialize()
    {
        lootDropTable = new Dictionary<string, DropTableEntry>();

        string filePath = "Assets/Data/Loot/LootTable.json";
        var jsonString = ChaosBundle.Get<TextAsset>(filePath).text;
        LootTable newTable = JsonUtility.FromJson<LootTable>(jsonString);

        for (int i = 0; i < newTable.dropTableEntries.Length; i++)
        {
            DropTableEntry entry = newTable.dropTableEntries[i];
            // SetMaxValues runs before the entry is stored, so every entry DropLoot fetches later
            // has already had it applied.
            entry.SetMaxValues();
            // Add throws on a repeated name, so entry names in the JSON must be unique.
            lootDropTable.Add(entry.name, entry);
        }

        //"Items"
        foreach (string key in completeItemDict.Keys)
        {
            GameDataManager.gameData.CheckItemDataEntry(key);
        }

        InitializeSkillList();

        Reset();
    }

    /// <summary>
    /// Rebuilds both drop pools from the current players and unlock state and zeroes
    /// nonCompensatedGoldVal, the value GoldCompensationVal subtracts from levelGold. IDs drawn
    /// since the last reset become drawable again.
    /// </summary>
    public static void Reset()
    {
        ResetAvailableItems();
        ResetAvailableSkills();
        nonCompensatedGoldVal = 0f;
    }

    /// <summary>
    /// Rebuilds the skill pools. Skills assigned to any active player are collected first and left
    /// out, and locked signatures are read from the first active player's skillsDict only. Each
    /// tier is then shuffled, and every remaining skill goes into availableSkillList; those whose
    /// CheckSkillDataEntry returns false also go into lockedSkillList.
    /// </summary>
    public static void ResetAvailableSkills()
    {
        currentPlayerSkills.Clear();
        lockedSigList.Clear();

        // Makes the signature scan run once, for the first player in GameController.activePlayers
        // only.
        bool processedSignatures = false;
        foreach (Player plyr in GameController.activePlayers)
        {
            for (int i = 0; i < plyr.assignedSkills.Length; i++)
            {
                // Empty skill slots are null and are skipped.
                if (plyr.assignedSkills[i] != null)
                {
                    currentPlayerSkills.Add(plyr.assignedSkills[i].skillID);
                }
            }

            if (!processedSignatures)
            {
                processedSignatures = true;

                foreach (Player.SkillState skillState in plyr.skillsDict.Values)
                {
                    // Chaos skills are left out here; GetLockedChaosArcana checks their signature
                    // state on its own.
                    if (skillState != null && skillState.element != ElementType.Chaos && skillState.hasSignatureVariant && !skillState.signatureUnlocked)
                    {
                        lockedSigList.Add(skillState.skillID);
                    }
                }
            }
        }

        availableSkillList.Clear();
        lockedSkillList.Clear();
        string skillID;
        for (int i = 0; i < maxSkillTier; i++)
        {
            // Shuffle reorders the shared tier list itself, so every later reader of skillTierDict
            // sees the new order.
            skillTierDict[i].Shuffle();

            // Walks each tier from its end; after the shuffle the direction has no effect on which
            // skills are picked.
            for (int idx = skillTierDict[i].Count - 1; idx >= 0; idx--)
            {
                skillID = skillTierDict[i][idx];

                // A skill that a player already has assigned enters neither pool.
                if (currentPlayerSkills.Contains(skillID))
                {
                    continue;
                }

                availableSkillList.Add(skillID);
                if (!GameDataManager.gameData.CheckSkillDataEntry(skillID))
                {
                    lockedSkillList.Add(skillID);
                }
            }

            // The test runs only after a whole tier is processed. Once 24 or more locked skills
            // are gathered, the later tiers are skipped, and their skills enter neither list until
            // the next reset. For example, with 10 locked skills in tier 0 and 15 in tier 1, tiers
            // 2 to 4 are not added.
            if (lockedSkillList.Count >= 24)
            {
                break;
            }
        }

    }

    /// <summary>
    /// Rebuilds the three item pools and the locked list. The catalog, minus the starting and win
    /// items, is split into a cursed set and a regular set. The regular set keeps unlocked items
    /// that are not combineOnly, and the cursed set loses notForSale and hubOnly items. The chosen
    /// locked IDs then rejoin the regular set, and notForSale items, every item owned by an active
    /// player, its excludeItemDict entries and the contents of owned group items are removed before
    /// the sets are copied into lists.
    /// </summary>
    public static void ResetAvailableItems()
    {
        HashSet<string> completeItemSet = new HashSet<string>(completeItemDict.Keys);
        HashSet<string> cursedItemSet = new HashSet<string>();
        HashSet<string> exclusionSet = new HashSet<string>();

        // The starting item and the win item never enter any pool.
        completeItemSet.Remove(Globals.startingItemID);
        completeItemSet.Remove(PlayerWinItem.staticID);

        lockedItemIDList.Clear();
        for (int i = 0; i < maxItemTier; i++)
        {
            // The shuffle reorders the shared tier list in place. Because each tier is always
            // scanned in full, it changes only the order of lockedItemIDList, not which IDs it
            // contains.
            itemTierDict[i].Shuffle();

            for (int j = 0; j < itemTierDict[i].Count; j++)
            {
                if (!Item.IsUnlocked(itemTierDict[i][j]))
                {
                    lockedItemIDList.Add(itemTierDict[i][j]);
                }
            }

            // As with skills, the count is tested after each full tier. Once 24 or more locked
            // items are listed, higher tiers are not scanned, so their locked items can neither be
            // drawn by GetLockedItemID nor join the regular pool this reset.
            if (lockedItemIDList.Count >= 24)
            {
                break;
            }
        }

        cursedHubOnlyItemIDList.Clear();

        foreach (string itemID in completeItemSet)
        {
            // Cursed items leave the regular set whatever their unlock state; the hub-only ones
            // are also recorded for the hub pool.
            if (completeItemDict[itemID].isCursed)
            {
                cursedItemSet.Add(itemID);
                exclusionSet.Add(itemID);

                if (completeItemDict[itemID].hubOnly)
                {
                    cursedHubOnlyItemIDList.Add(itemID);
                }

                continue;
            }
            // A non-cursed item that is locked, or is flagged combineOnly, leaves the regular set.
            if (!Item.IsUnlocked(itemID) || completeItemDict[itemID].combineOnly)
            {
                exclusionSet.Add(itemID);
                continue;
            }
        }

        completeItemSet.ExceptWith(exclusionSet);
        exclusionSet.Clear();

        foreach (string itemID in cursedItemSet)
        {
            // Cursed items that are not for sale or are hub-only leave the general cursed pool;
            // the hub-only ones remain in cursedHubOnlyItemIDList.
            if (completeItemDict[itemID].notForSale || completeItemDict[itemID].hubOnly)
            {
                exclusionSet.Add(itemID);
            }
        }
        cursedItemSet.ExceptWith(exclusionSet);
        exclusionSet.Clear();

        //Exclude already owned items
        completeItemSet.UnionWith(lockedItemIDList);
        // The regular set has just regained the locked IDs gathered above, and any item in it
        // flagged notForSale, locked or not, is queued for removal.
        foreach (string itemID in completeItemSet)
        {
            if (completeItemDict[itemID].notForSale)
            {
                exclusionSet.Add(itemID);
            }
        }

        string exItemID;
        // An item owned by any active player is removed from both the regular and the cursed sets,
        // together with everything its excludeItemDict entry lists.
        foreach (Player plyr in GameController.activePlayers)
        {
            foreach (Item ownedItem in plyr.inventory.itemDict.Values)
            {
                // Null values in the inventory dictionary are skipped.
                if (ownedItem == null) { continue; }

                exItemID = ownedItem.ID;
                exclusionSet.Add(exItemID);
                cursedItemSet.Remove(exItemID);

                if (excludeItemDict.ContainsKey(exItemID))
                {
                    exclusionSet.UnionWith(excludeItemDict[exItemID]);
                    cursedItemSet.ExceptWith(excludeItemDict[exItemID]);
                }

                // Items held inside an owned group item are queued for removal from the regular
                // set only; cursedItemSet is not checked against them.
                if (ownedItem.isGroupItem)
                {
                    GroupItem gItem = (ownedItem as GroupItem);
                    foreach (string gID in gItem.itemInven.GetItemIDList())
                    {
                        exclusionSet.Add(gID);
                    }
                }
            }
        }

        // The exclusion set collected since the last Clear is applied only here, while the cursed
        // removals above took effect directly.
        completeItemSet.ExceptWith(exclusionSet);

        availableItemIDList.Clear();
        // HashSet enumeration order is not defined, but every draw picks a random index, so the
        // order of the list does not matter.
        availableItemIDList = new List<string>(completeItemSet);

        //Curses
        cursedItemIDList.Clear();
        cursedItemIDList = new List<string>(cursedItemSet);

        //Clear them
        completeItemSet.Clear();
        cursedItemSet.Clear();
        exclusionSet.Clear();
    }

    /// <summary>
    /// Spawns everything a named loot-table entry provides at location, in the order soul, gold,
    /// platinum, health, skills, items. An unknown name drops nothing. The Vector2 converts
    /// implicitly to the Vector3 the drop methods take, with z set to 0.
    /// </summary>
    public static void DropLoot(string entryName, Vector2 location)
    {
        if (!lootDropTable.ContainsKey(entryName))
        {
            return;
        }

        currentEntry = lootDropTable[entryName];

        // Souls drop only in co-op while some player is dead.
        if (GameController.PlayerIsDead() && GameController.coopOn)
        {
            DropSoul(location, currentEntry.SoulAmount);
        }

        DropGold(location, currentEntry.GoldAmount);
        DropPlat(location, currentEntry.PlatAmount);
        DropHealth(location, currentEntry.HealthAmount);
        // The entry's SkillID, when not empty, fixes every skill drop in the call, while a
        // non-empty ItemID fixes only the first item drop.
        DropSkill(location, currentEntry.SkillAmount, currentEntry.SkillID,
            currentEntry.lockedSkillDropRate, currentEntry.signatureSkillDropRate, currentEntry.SkillElementSet);
        DropItem(location, currentEntry.ItemAmount, currentEntry.ItemID);
    }

    /// <summary>
    /// Spawns amount soul pickups. The ghost's alert emote plays only for a positive amount while a
    /// ghost exists, but the spawn call is made even when amount is 0.
    /// </summary>
    public static void DropSoul(Vector3 spawnLocation, int amount)
    {
        GameController.itemSpawner.SpawnItemWithCount(ItemSpawner.PoolType.SoulPowerup, spawnLocation, amount);

        if (amount > 0 && Ghost.currentGhost != null)
        {
            Ghost.currentGhost.emoteEmitter.Emit(EmoteType.Alert, null, null, ParticleEffectOverrides.LayerOverlayDoodad, null, 0f, null, Ghost.currentGhost.emoteTrans);
        }
    }

    public static void DropGold(Vector3 spawnLocation, int amount)
    {
        // Gold is passed to SpawnGoldValue as a total value, not as a pickup count.
        GameController.itemSpawner.SpawnGoldValue(amount, spawnLocation);
    }

    public static void DropPlat(Vector3 spawnLocation, int amount)
    {
        GameController.itemSpawner.SpawnItemWithCount(ItemSpawner.PoolType.Platinum, spawnLocation, amount, true, 3f);
    }

    public static void DropHealth(Vector3 spawnLocation, int amount)
    {
        GameController.itemSpawner.SpawnItemWithCount(ItemSpawner.PoolType.HealthPowerup, spawnLocation, amount);
    }

    /// <summary>
    /// Finds a chaos skill that an active player has but has not fully unlocked, or returns an
    /// empty string. With prefStandard, the shuffled standard list is tried first and accepts only
    /// skills whose base form is locked. Otherwise, or when that pass finds nothing, the shuffled
    /// full list is searched and also accepts skills whose signature variant is still locked. Both
    /// shuffles reorder the static lists in place, so repeated calls can return different matching
    /// skills.
    /// </summary>
    public static string GetLockedChaosArcana(bool prefStandard = false)
    {
        if (prefStandard)
        {
            chaosStandardList.Shuffle();
            foreach (string chaosSkill in chaosStandardList)
            {
                foreach (Player plyr in GameController.activePlayers)
                {
                    // Checking ContainsKey first skips skills this player lacks instead of
                    // throwing KeyNotFoundException on the lookup.
                    if (plyr.skillsDict.ContainsKey(chaosSkill) && !plyr.skillsDict[chaosSkill].isUnlocked)
                    {
                        return chaosSkill;
                    }
                }
            }
        }

        chaosSkillList.Shuffle();
        foreach (string chaosSkill in chaosSkillList)
        {
            foreach (Player plyr in GameController.activePlayers)
            {
                if (plyr.skillsDict.ContainsKey(chaosSkill))
                {
                    if (!plyr.skillsDict[chaosSkill].isUnlocked || (plyr.skillsDict[chaosSkill].hasSignatureVariant
                        && !plyr.skillsDict[chaosSkill].signatureUnlocked))
                    {
                        return chaosSkill;
                    }
                }
            }
        }

        // Callers must read the empty string as no matching skill.
        return string.Empty;
    }

    /// <summary>
    /// Draws one skill ID at random and removes it from all three skill lists, so it cannot drop
    /// again before the next reset. A true signature overrides locked and reads only lockedSigList;
    /// otherwise locked reads lockedSkillList and the default reads availableSkillList. If the
    /// chosen list is empty, the result is an empty string with no fallback to the other lists.
    /// </summary>
    public static string GetSkillID(bool locked = false, bool signature = false)
    {
        string retID = string.Empty;
        if (signature)
        {
            if (lockedSigList.Count > 0)
            {
                // Random.Range with int arguments excludes the upper bound, so every index from 0
                // to Count - 1 can come up.
                retID = lockedSigList[Random.Range(0, lockedSigList.Count)];
            }
        }
        else
        {
            if (locked)
            {
                if (lockedSkillList.Count > 0)
                {
                    retID = lockedSkillList[Random.Range(0, lockedSkillList.Count)];
                }
            }
            else if (availableSkillList.Count > 0)
            {
                retID = availableSkillList[Random.Range(0, availableSkillList.Count)];
            }
        }

        // Removing from every list keeps them consistent, since a locked skill is also in
        // availableSkillList.
        if (retID != string.Empty)
        {
            lockedSigList.Remove(retID);
            lockedSkillList.Remove(retID);
            availableSkillList.Remove(retID);
        }

        return retID;
    }

    /// <summary>
    /// Spawns up to amount skill drops. tryForSig is rolled once and applies to every drop in the
    /// call. A non-empty skillID is used on every pass; otherwise each drop tries, in order, a
    /// locked pick when lockedSkillDropRate beats Random.value, then a pick with the same signature
    /// flag, then a plain pick from availableSkillList.
    /// </summary>
    public static void DropSkill(Vector3 spawnLocation, int amount, string skillID = "", float lockedSkillDropRate = 0f, float signatureSkillDropRate = 0f, HashSet<ElementType> elementSet = null, bool useLifeTime = false, bool isEmpowered = false)
    {
        // A rate of 0 never tries for a signature; Random.value lies in 0..1 inclusive, so a rate
        // above 1 always tries.
        bool tryForSig = (signatureSkillDropRate > 0f && signatureSkillDropRate > Random.value) ? true : false;

        for (int i = 0; i < amount; i++)
        {
            string dropID = string.Empty;
            if (skillID != string.Empty)
            {
                dropID = skillID;
            }
            else
            {
                // Try to find a locked skill first
                if (lockedSkillDropRate > Random.value)
                {
                    // When tryForSig is true, this call and the next both read lockedSigList
                    // because GetSkillID gives signature precedence; only the third call reaches
                    // availableSkillList.
                    dropID = GetSkillID(true, tryForSig);
                }
                // If no locked skill found or random value to try for locked skill doesn't pass
                if (dropID == string.Empty)
                {
                    dropID = GetSkillID(false, tryForSig);
                }
                // If still no skill found, try getting normally
                if (dropID == string.Empty)
                {
                    dropID = GetSkillID();
                }

                // Shouldn't be null unless no more skills in list
            }

            // Skip if we got a nodrop skill
            if (dropID == string.Empty || dropID == noDropID)
            {
                // Skipped drops still count toward amount, so fewer than amount skills can appear.
                continue;
            }

            bool returnedSkillIsEmpowered = false;
            Player.SkillState skill;
            // The first active player who owns the skill decides the suffix. With tryForSig, a
            // skill that has a signature variant becomes its ID plus Signature and one without
            // becomes its ID plus Empowered, and isEmpowered alone also appends Empowered. For
            // example, X with tryForSig and a variant spawns as XSignature.
            foreach (Player plyr in GameController.activePlayers)
            {
                if (plyr.skillsDict.ContainsKey(dropID))
                {
                    skill = plyr.skillsDict[dropID];
                    if (tryForSig)
                    {
                        if (skill.hasSignatureVariant)
                        {
                            dropID += "Signature";
                        }
                        else
                        {
                            dropID += "Empowered";
                        }
                    }
                    else if (isEmpowered)
                    {
                        dropID += "Empowered";
                    }

                    // This flag is set for any player who owns the skill, whether or not a suffix
                    // was added, and it is what allows the spawn below.
                    returnedSkillIsEmpowered = true;
                }

                // If one player has this skill then everyone does
                if (returnedSkillIsEmpowered)
                {
                    break;
                }
            }

            // Only drop if one player has this or one of its variants
            if (returnedSkillIsEmpowered)
            {
                // A skill that no active player has is not spawned, though GetSkillID has already
                // removed it from the pools.
                GameController.itemSpawner.SpawnItem(ItemSpawner.PoolType.SkillDrop, spawnLocation, true, 1.5f, dropID, true, useLifeTime);
                SoundManager.PlayAudio("DropSpell");
            }
        }
    }

    /// <summary>
    /// Uses the regular pool when Random.value exceeds givenCursedChance and a cursed pool
    /// otherwise, the hub-only one when hubOnly is set. The default of -1 always picks the regular
    /// pool, and 0.1 sends about one draw in ten to a cursed pool. The returned ID is removed from
    /// its list. If the chosen list is empty the result is an empty string, even when the other
    /// list still has items.
    /// </summary>
    public static string GetAvailableItemID(float givenCursedChance = -1f, bool hubOnly = false)
    {
        List<string> itemIDList = Random.value > givenCursedChance ? availableItemIDList : hubOnly ? cursedHubOnlyItemIDList : cursedItemIDList;
        string retID = string.Empty;
        if (itemIDList.Count > 0)
        {
            retID = itemIDList[Random.Range(0, itemIDList.Count)];
            itemIDList.Remove(retID);
        }

        return retID;
    }

    /// <summary>
    /// Spawns up to amount items. A given itemID is used only for the first drop; every later drop,
    /// and the first one when itemID is empty, is drawn by GetAvailableItemID with curseChance.
    /// With amount 3 and itemID A, A drops once, followed by two random items. A given itemID is
    /// not removed from the pools here.
    /// </summary>
    public static void DropItem(Vector3 spawnLocation, int amount, string itemID = "", bool randomLoc = true, float curseChance = 0.1f)
    {
        for (int i = 0; i < amount; i++)
        {
            // Without the i > 0 test, a given itemID would spawn amount times.
            if(itemID == string.Empty || i > 0)
            {
                itemID = GetAvailableItemID(curseChance);
            }
            // Skip if we got a nodrop Item
            if (itemID == string.Empty || itemID == noDropID)
            {
                continue;
            }

            GameController.itemSpawner.SpawnItem(ItemSpawner.PoolType.ItemDrop, spawnLocation, randomLoc, 1.5f, itemID, true);
            SoundManager.PlayAudio("DropItem");
        }
    }

    /// <summary>
    /// Draws and removes a random locked item. The ID stays in availableItemIDList, which can also
    /// hold it after a reset; RemoveIDFromAvailableList is what takes it out of the drop pools.
    /// </summary>
    public static string GetLockedItemID()
    {
        string retID = string.Empty;
        if (lockedItemIDList.Count > 0)
        {
            retID = lockedItemIDList[Random.Range(0, lockedItemIDList.Count)];
            lockedItemIDList.Remove(retID);
        }

        return retID;
    }

    /// <summary>
    /// Removes an ID from the regular pool and from both cursed pools, leaving lockedItemIDList
    /// unchanged. List.Remove ignores IDs that are not present.
    /// </summary>
    public static void RemoveIDFromAvailableList(string givenID)
    {
        cursedHubOnlyItemIDList.Remove(givenID);
        cursedItemIDList.Remove(givenID);
        availableItemIDList.Remove(givenID);
    }

}
