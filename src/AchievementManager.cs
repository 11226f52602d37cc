using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Achievements that do NOT rely on a stat that needs to be incremented live
public class AchievementManager
{
    /// <summary>
    /// Each check returns true once its condition is met; it is polled again on every
    /// UnlockAchievement call for that achievement.
    /// </summary>
    private delegate bool ReqPassed();

    /// <summary>
    /// Holds only achievements not yet unlocked; entries are removed once reported, so each one is
    /// set at most once per run.
    /// </summary>
    private static Dictionary<Achievement, ReqPassed> reqDict = null;
    private static Dictionary<Achievement, string> achKeyDict;

    private static bool initQueued;
    private static bool initSuccess;

    public const int ComboCountReq = 50;

    /// <summary>
    /// Needs a live MonoBehaviour to host the coroutine; calling again does nothing unless
    /// forceOverride is set.
    /// </summary>
    public static void Initialize(MonoBehaviour givenMono, bool forceOverride = false)
    {
        givenMono.StartCoroutine(Init(forceOverride));
    }

    private static IEnumerator Init(bool forceOverride = false)
    {
        // initQueued is set before the Steam wait, so a second call during the wait also returns
        // early.
        if (initQueued && !forceOverride)
            yield break;

        initQueued = true;

        InitDictionaries();

        // Keeps waiting each frame only while Steam is not initialized and the stats request
        // fails; either one succeeding ends the loop.
        while (!SteamManager.Initialized && !Steamworks.SteamUserStats.RequestCurrentStats())
            yield return null;

        // Set before the startup sweep, so the sweep sets what the save already earns.
        initSuccess = true;

        // To check for achievements we have not unlocked yet
        var keyList = reqDict.Keys.ToList();
        // Walks a copied key list backwards because UnlockAchievement removes entries from reqDict
        // as they pass.
        for (var i = keyList.Count - 1; i >= 0; i--)
        {
            UnlockAchievement(keyList[i]);
        }
    }

    private static void InitDictionaries()
    {
        // For checking whether achievements have been completed
        // AKA the Requirements Dictionary
        if (reqDict != null)
            reqDict.Clear();

        // Rebuilt from scratch on every init, so achievements removed earlier are checked again
        // after a forced reinit.
        reqDict = new Dictionary<Achievement, ReqPassed>
        {
            { Achievement.CompleteTutorial, CompletedTutorial },
            { Achievement.StartCoopRun, StartedCoopRun },
            { Achievement.DefeatFireBoss, DefeatedFireBoss },
            { Achievement.DefeatEarthBoss, DefeatedEarthBoss },
            { Achievement.DefeatIceBoss, DefeatedIceBoss },
            { Achievement.DefeatFinalBoss, DefeatedFinalBoss },
            { Achievement.HitSpellCombo, HitSpellComboCount },
            { Achievement.PerfectBoss, BossPerfected },
            { Achievement.UnlockHalfArcana, UnlockedHalfArcana },
            { Achievement.UnlockAllArcana, UnlockedAllArcana },
            { Achievement.UnlockHalfRelics, UnlockedHalfRelics },
            { Achievement.UnlockAllRelics, UnlockedAllRelics },
            { Achievement.UnlockAllOutfits, UnlockedAllOutfits },
            { Achievement.DefeatPinata, DefeatedPinata },
            { Achievement.MaxGems, MaxedGems },
            { Achievement.DestroyPaintings, DestroyedPaintings },
            { Achievement.SpeedRun, SuperSpeed },
            { Achievement.HoldFourCursed, HoldingFourCursed },
            { Achievement.UnlockThreeChaos, UnlockedThreeChaos }
        };


        // Dictionary for matching the new achievement enum with the old "serial number"
        if (achKeyDict != null)
            achKeyDict.Clear();

        // The string values are the storefront achievement API names and must match them exactly.
        achKeyDict = new Dictionary<Achievement, string>
        {
            { Achievement.CompleteTutorial, "COMPLETE_TUTORIAL" },
            { Achievement.StartCoopRun, "START_COOP" },
            { Achievement.DefeatFireBoss, "DEFEAT_FIREBOSS" },
            { Achievement.DefeatEarthBoss, "DEFEAT_EARTHBOSS" },
            { Achievement.DefeatIceBoss, "DEFEAT_ICEBOSS" },
            { Achievement.DefeatFinalBoss, "DEFEAT_FINALBOSS" },
            { Achievement.HitSpellCombo, "ULTRA_COMBO" },
            { Achievement.PerfectBoss, "DEFEAT_BOSS_PERFECT" },
            { Achievement.UnlockHalfArcana, "UNLOCK_ARCANA_50" },
            { Achievement.UnlockAllArcana, "UNLOCK_ARCANA_99" },
            { Achievement.UnlockHalfRelics, "UNLOCK_RELIC_50" },
            { Achievement.UnlockAllRelics, "UNLOCK_RELIC_99" },
            { Achievement.UnlockAllOutfits, "UNLOCK_OUTFIT_9" },
            { Achievement.DefeatPinata, "DEFEAT_PINATA_5" },
            { Achievement.MaxGems, "COLLECT_GEMS_999" },
            { Achievement.DestroyPaintings, "DESTROY_PAINTINGS_99" },
            { Achievement.SpeedRun, "SPEED_RUN" },
            { Achievement.HoldFourCursed, "COLLECT_CURSED_4" },
            { Achievement.UnlockThreeChaos, "UNLOCK_ARCANA_CHAOS_5" }
        };
    }

    /// <summary>
    /// forceUnlock skips the requirement check but still needs init done and the achievement still
    /// pending.
    /// </summary>
    public static void UnlockAchievement(Achievement givenAC, bool forceUnlock = false)
    {
        // Does nothing before init or once an achievement has already been reported and removed.
        if (initSuccess && achKeyDict.ContainsKey(givenAC) && reqDict.ContainsKey(givenAC))
        {
            if (forceUnlock || reqDict[givenAC]())
            {
                // StoreStats sends the change to the service; SetAchievement alone only marks it
                // locally.
                Steamworks.SteamUserStats.SetAchievement(achKeyDict[givenAC]);
                Steamworks.SteamUserStats.StoreStats();
                reqDict.Remove(givenAC);
            }
        }
    }


    // COMPLETE_TUTORIAL - Complete the tutorial!
    private static bool CompletedTutorial() { return (Application.loadedLevelName == "PlayerRoomTutorial"); }

    /// <summary>
    /// minCount defaults to 1, so a single recorded defeat counts.
    /// </summary>
    private static bool DefeatedEnemy(string givenStr, int minCount = 1) { return (GameDataManager.gameData.gameStats.GetEnemyDefeatedCount(givenStr) >= minCount); }


    // DEFEAT_ICEBOSS - Defeat the Ice Worm for the first time
    private static bool DefeatedIceBoss() { return DefeatedEnemy("IceBoss"); }


    // DEFEAT_EARTHBOSS - Defeat the Earth Giant for the first time
    private static bool DefeatedEarthBoss() { return DefeatedEnemy("EarthBoss"); }


    // DEFEAT_FIREBOSS - Defeat the Fire Vixen for the first time.
    private static bool DefeatedFireBoss() { return DefeatedEnemy("FireBoss"); }


    // DEFEAT_FINALBOSS - Defeat the final boss (Kaboom Soul) for the first time
    private static bool DefeatedFinalBoss() { return DefeatedEnemy("FinalBoss"); }


    // DEFEAT_PINATA_5 - Defeat 5 Pinatas over the course of the game
    private static bool DefeatedPinata() { return (GameDataManager.gameData.gameStats.GetEnemyDefeatedCount("Pinata") >= 5); }


    // UNLOCK_ARCANA_99 - Unlock 99 Arcana Skills
    private static bool UnlockedAllArcana() { return (GameDataManager.gameData.GetUnlockedSkillCount() >= 99); }

    // UNLOCK_ARCANA_50 - Unlock 50 Arcana Skills
    private static bool UnlockedHalfArcana() { return (GameDataManager.gameData.GetUnlockedSkillCount() >= ComboCountReq); }
    /// <summary>
    /// Reuses no shared constant; the key name says 5, but this requires 3.
    /// </summary>
    private static bool UnlockedThreeChaos() { return (GameDataManager.gameData.GetUnlockedChaosCountCount() >= 3); }


    // UNLOCK_RELIC_99 - Unlock 99 Relics
    private static bool UnlockedAllRelics() { return (GameDataManager.gameData.GetUnlockedItemCount() >= 99); }

    // UNLOCK_RELIC_50 - Unlock 50 Relics
    private static bool UnlockedHalfRelics() { return (GameDataManager.gameData.GetUnlockedItemCount() >= ComboCountReq); }

    // COLLECT_CURSED_4 - Hold 4 Unlocked Cursed Scrolls at once
    private static bool HoldingFourCursed()
    {
        // Empty or null player slots are skipped; any one player holding more than 3 is enough.
        for (var p = 0; p < GameController.activePlayers.Length; p++)
        {
            if (GameController.activePlayers[p] != null && GameController.activePlayers[p].inventory != null)
            {
                if (GameController.activePlayers[p].inventory.CursedCount > 3)
                    return true;
            }
        }

        return false;
    }

    // UNLOCK_OUTFIT_9 - Unlocked all outfits
    private static bool UnlockedAllOutfits() { return (GameDataManager.gameData.GetUnlockedOutfitCount() >= 9); }


    // START_COOP - Start Co-Op for the first time
    private static bool StartedCoopRun()
    {
        // Also passes when a player holds the friendship buff item, so co-op is detected even if
        // coopOn is false.
        if (GameController.coopOn)
            return true;

        for (var p = 0; p < GameController.activePlayers.Length; p++)
        {
            // Unlike HoldingFourCursed, this does not check inventory for null.
            if (GameController.activePlayers[p] != null && GameController.activePlayers[p].inventory.ContainsItem(BuffWithFriendship.staticID))
                return true;
        }

        return false;
    }

    // ULTRA_COMBO - Cast 50 arcana skills in a single combo.
    private static bool HitSpellComboCount()
    {
        // Always false, so this achievement never unlocks through its requirement; only
        // forceUnlock can set it.
        return false;
    }

    // DESTROY_PAINTINGS_99 - Destroy 99 paintings in a rampage
    private static bool DestroyedPaintings() { return (GameDataManager.gameData.gameStats.GetIntStatValue(GameData.Stat.Painting) >= 99); }

    // DEFEAT_BOSS_PERFECT - Defeat an arcana soul without taking damage.
    private static bool BossPerfected()
    {
        return false;
    }

    // SPEED_RUN
    private static bool SuperSpeed()
    {
        return false;
    }

    // COLLECT_GEMS_999 - Collect 999 Gems
    private static bool MaxedGems() { return (GameDataManager.gameData.GetPlatinumBalance() >= 999); }
}
