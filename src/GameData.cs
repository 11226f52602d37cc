/*
 * Keeps a player's saved progress in one serializable object: skill, item, outfit and NPC unlock
 * flags, per-player loadouts, stat counters and a platinum balance. Live state sits on the active
 * players and on static registries such as Outfit.OutfitDict and Player.platWallet. The Push
 * methods copy that live state in, and the Pull methods copy saved flags back out. UpdateData runs
 * the play-time and push steps in one go. ResetData restores defaults and then re-pulls outfits,
 * and skills too when player scripts exist. The constructor allocates every collection before
 * ResetData, because ResetSkillData clears elementUsage and walks skillDataDictionary without null
 * checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class GameData
 {
    [Serializable]
    public class StoredSkillData
    {
        public StoredSkillData()
        {
            Reset();
        }

        public bool isUnlocked;
        public bool signatureUnlocked;
        public int useCount;
        /// <summary>
        /// Counts only the uses that UpdateSkillDataEntry records with overdrive set;
        /// TotalOverdriveCount sums this field across all entries.
        /// </summary>
        public int overdriveCount;

        public void Reset()
        {
            isUnlocked = false;
            signatureUnlocked = false;
            useCount = 0;
            overdriveCount = 0;
        }
    }

    [Serializable]
    public class StoredItemData
    {
        public StoredItemData()
        {
            Reset();
        }

        public bool isUnlocked;

        public void Reset()
        {
            isUnlocked = false;
        }
    }

    [Serializable]
    public class GameStats
    {
        public GameStats() {
            Reset();
        }

        public float totalPlayTime;

        /// <summary>
        /// Adds the time GameController has gathered since the last fold, then zeroes it so each
        /// slice is counted once; a second call with no new time adds nothing.
        /// </summary>
        public void UpdatePlayTime()
        {
            totalPlayTime += GameController.timeSinceLastTimeSave;
            GameController.timeSinceLastTimeSave = 0;
        }

        /// <summary>
        /// Scratch values used only inside UpdateIntStatValue; what they hold between calls means
        /// nothing.
        /// </summary>
        private int tempStatVal;
        private int tempValue;

        /// <summary>
        /// Keyed by the int value of Stat rather than the enum itself.
        /// </summary>
        private Dictionary<int, int> intStatsDictionary;
        public Dictionary<string, int> enemiesDefeatedDictionary;

        public int GetIntStatValue(Stat givenStat)
        {
            return (intStatsDictionary.ContainsKey((int)givenStat)) ? intStatsDictionary[(int)givenStat] : -1;
        }

        public void UpdateIntStatValue(Stat givenStat, int givenAmount = 1)
        {
            if (!Globals.InGameScene(string.Empty) || givenAmount < 1)
            {
                return;
            }

            tempStatVal = (int)givenStat;

            if (!intStatsDictionary.ContainsKey(tempStatVal))
            {
                intStatsDictionary.Add(tempStatVal, 0);
            }

            tempValue = intStatsDictionary[tempStatVal];

            // Clamps the sum at maxStatValue: a counter at 99999990 that is given 20 ends at
            // 99999999.
            intStatsDictionary[tempStatVal] = Math.Min(maxStatValue, tempValue + givenAmount);
        }

        public void EnemyDefeated(string name)
        {
            if (!enemiesDefeatedDictionary.ContainsKey(name))
            {
                enemiesDefeatedDictionary.Add(name, 0);
            }
            enemiesDefeatedDictionary[name]++;
        }

        public int GetEnemyDefeatedCount(string givenName)
        {
            // Unknown names give 0 here, unlike the -1 that GetIntStatValue returns for a missing
            // stat.
            return (enemiesDefeatedDictionary.ContainsKey(givenName)) ? enemiesDefeatedDictionary[givenName] : 0;
        }

        public void Reset()
        {
            totalPlayTime = 0f;
            InitEnemiesDefeatedDictionary();
            InitIntStatsDictionary();
        }

        /// <summary>
        /// Clears an existing dictionary in place and allocates only when the field is null;
        /// InitIntStatsDictionary follows the same pattern.
        /// </summary>
        private void InitEnemiesDefeatedDictionary()
        {
            if (enemiesDefeatedDictionary == null)
            {
                enemiesDefeatedDictionary = new Dictionary<string, int>();
            }
            enemiesDefeatedDictionary.Clear();
        }

        private void InitIntStatsDictionary()
        {
            if (intStatsDictionary == null)
            {
                intStatsDictionary = new Dictionary<int, int>();
            }
            intStatsDictionary.Clear();
            intStatsDictionary.Add((int)Stat.Gold, 0);
            intStatsDictionary.Add((int)Stat.Plat, 0);
            intStatsDictionary.Add((int)Stat.Death, 0);
            intStatsDictionary.Add((int)Stat.Spike, 0);
            intStatsDictionary.Add((int)Stat.Fall, 0);
            intStatsDictionary.Add((int)Stat.Damage, 0);
            intStatsDictionary.Add((int)Stat.Destructible, 0);
            intStatsDictionary.Add((int)Stat.Painting, 0);
        }
    }

    /// <summary>
    /// The stat counters are stored under these int values: Death 0, Gold 1, Spike 2, Fall 3,
    /// Damage 5, Destructible 6, Plat 7, Painting 8, with 4 skipped. Renumbering a member would
    /// attach saved counts to a different stat.
    /// </summary>
    public enum Stat
    {
        Death,
        Gold,
        Spike,
        Fall,
        Damage = 5,
        Destructible,
        Plat,
        Painting
    }

    public bool tutorialCleared;
    public bool chaosSpellsAvailable;
    public GameStats gameStats;
    public PlayerData[] playerData;

    public Dictionary<ElementType, int> elementUsage;
    public Dictionary<string, StoredSkillData> skillDataDictionary;
    public Dictionary<string, bool> outfitDataDictionary;
    public Dictionary<string, bool> npcDataDictionary;

    public Wallet platinumWallet;

    /// <summary>
    /// Recomputed on every read by summing overdriveCount over all skill entries.
    /// </summary>
    public int TotalOverdriveCount
    {
        get
        {
            int val = 0;
            foreach (StoredSkillData a in skillDataDictionary.Values)
            {
                val += a.overdriveCount;
            }
            return val;
        }
    }

    private Dictionary<string, StoredItemData> itemDataDictionary;

    /// <summary>
    /// Creates the dictionary on first access when the field is null, so item methods go through
    /// this property rather than the field.
    /// </summary>
    public Dictionary<string, StoredItemData> ItemDataDict
    {
        get
        {
            return itemDataDictionary ?? (itemDataDictionary = new Dictionary<string, StoredItemData>());
        }
    }

    /// <summary>
    /// Upper bound applied to every Stat counter in UpdateIntStatValue.
    /// </summary>
    private const int maxStatValue = 99999999;

    /// <summary>
    /// Gives playerData one filled slot for each possible player, as GameController.maxPlayerCount
    /// sets it.
    /// </summary>
    public GameData()
    {
        gameStats = new GameStats();
        playerData = new PlayerData[GameController.maxPlayerCount];
        for (int i = 0; i < playerData.Length; i++)
        {
            playerData[i] = new PlayerData();
        }
        outfitDataDictionary = new Dictionary<string, bool>();
        npcDataDictionary = new Dictionary<string, bool>();

        skillDataDictionary = new Dictionary<string, StoredSkillData>();
        itemDataDictionary = new Dictionary<string, StoredItemData>();

        elementUsage = new Dictionary<ElementType, int>();

        ResetData();
    }

    /// <summary>
    /// Order matters for a save: play time is folded first, then skill unlocks, outfit flags and
    /// the platinum balance are copied from live state.
    /// </summary>
    public void UpdateData()
    {
        gameStats.UpdatePlayTime();

        PushSkillData();
        PushOutfitData();
        PushPlatinumBalance();
    }

    public void ResetData()
    {
        tutorialCleared = false;
        chaosSpellsAvailable = false;
        gameStats.Reset();
        ResetPlayerData();
        ResetOutfitData();
        ResetNPCData();
        ResetSkillData();
        ResetItemData();
        ResetPlatinumBalance();
    }

    /// <summary>
    /// Only sets unlock flags and never clears counters. It repeats the starting unlocks that
    /// ResetSkillData and ResetItemData also apply, and starting overdrive IDs get their signature
    /// flag as well.
    /// </summary>
    public void UnlockStartingSkillsAndItems()
    {
        foreach (string skillID in Globals.startingSkillIDList)
        {
            if (!skillDataDictionary.ContainsKey(skillID))
            {
                skillDataDictionary[skillID] = new StoredSkillData();
            }
            skillDataDictionary[skillID].isUnlocked = true;
        }

        foreach (string overdriveID in Globals.startingOverdriveIDList)
        {
            if (!skillDataDictionary.ContainsKey(overdriveID))
            {
                skillDataDictionary[overdriveID] = new StoredSkillData();
            }
            skillDataDictionary[overdriveID].isUnlocked = true;
            skillDataDictionary[overdriveID].signatureUnlocked = true;
        }
        // Unlock Familiars
        UpdateItemDataEntry(PlayerStartItem.staticID, true);
        UpdateItemDataEntry(BuffWithFriendship.staticID, true);
        UpdateItemDataEntry(WaterChargeFamiliarItem.staticID, true);
    }

    #region GameStats
    public int GetIntStat(Stat givenStat)
    {
        // Uses the same -1 sentinel as a missing stat when gameStats is null.
        return (gameStats != null) ? gameStats.GetIntStatValue(givenStat) : -1;
    }

    public void UpdateIntStat(Stat givenStat, int givenAmount = 1)
    {
        if (gameStats != null)
        {
            gameStats.UpdateIntStatValue(givenStat, givenAmount);
        }
    }

    public void PushPlatinumBalance()
    {
        // Copies the live balance only when a runtime wallet exists; the achievement call below
        // runs either way.
        if (Player.platWallet != null)
        {
            platinumWallet.balance = Player.platWallet.balance;
        }

        AchievementManager.UnlockAchievement(Achievement.MaxGems, false);
    }

    public void ResetPlatinumBalance()
    {
        // Replaces both the saved and the runtime wallet, and seeds the runtime one from the saved
        // balance so the two start equal.
        platinumWallet = new Wallet(0, 999);
        Player.platWallet = new PlatWallet(platinumWallet.balance);
    }

    public int GetPlatinumBalance()
    {
        return platinumWallet.balance;
    }
    #endregion

    #region PlayerData     
    /// <summary>
    /// For each non-null active player, records the outfit, the four loadout skills with the
    /// signature slot, and the familiar. The same index is used for activePlayers and playerData,
    /// so playerData needs at least as many slots as activePlayers.
    /// </summary>
    public void SavePlayerData()
    {
		Player player;

        for (int playerID = 0; playerID < GameController.activePlayers.Length; playerID++)
        {
            player = GameController.activePlayers[playerID];


            if (player == null)
            {
                // Skip
                continue;
            }
            if (playerData[playerID] == null)
            {
                playerData[playerID] = new PlayerData();
            }

            // Collect Data from skills, and reorder
            playerData[playerID].outfitName = player.outfitID;

            // The four categories are basic, dash, standard and signature, in that order; index 3
            // marks the signature category.
            int skillLength = 4;
            int signatureIndex = skillLength - 1;
            Player.SkillState bSkill;

            bool[] validSkillStatus = new bool[skillLength];
            int[] playerSkillIndex = new int[skillLength];
            string[] chosenSkillIDs = new string[skillLength];

            for (int i = 0; i < skillLength; i++)
            {
                bSkill = null;

                switch (i)
                {
                    case 0:
                        bSkill = player.GetBasicSkill();
                        break;
                    case 1:
                        bSkill = player.GetDashSkill();
                        break;
                    case 2:
                        bSkill = player.GetAnyStandardSkill();
                        break;
                    case 3:
                        bSkill = player.GetSignatureSkill();
                        break;
                }

                validSkillStatus[i] = bSkill != null;

                if (validSkillStatus[i])
                {
                    // SetSkillSlot's return value becomes this skill's slot index in the saved
                    // skills array.
                    playerSkillIndex[i] = bSkill.SetSkillSlot();
                    chosenSkillIDs[i] = bSkill.skillID;
                }
                else
                {
                    // Use Defaults
                    switch (i)
                    {
                        case 0:
                            chosenSkillIDs[i] = Player.WindSlashBasic.staticID;
                            break;
                        case 1:
                            chosenSkillIDs[i] = Player.DashState.staticID;
                            break;
                        case 2:
                            chosenSkillIDs[i] = Player.ShootFireArc.staticID;
                            break;
                        case 3:
                            chosenSkillIDs[i] = Player.ShootFireball.staticID;
                            break;
                    }
                }
            }

            // Set all to blank slate
            for (int i = 0; i < playerData[playerID].skills.Length; i++)
            {
                // Empty strings mark open slots, and the default-filling loop below looks for
                // exactly this marker.
                playerData[playerID].skills[i] = string.Empty;
            }

            // First set all valid skills
            for (int i = 0; i < skillLength; i++)
            {
                // Real skills are placed first at their own slot indices, so defaults can't take a
                // slot a real skill owns.
                if (validSkillStatus[i])
                {
                    playerData[playerID].skills[playerSkillIndex[i]] = chosenSkillIDs[i];

                    if (i == signatureIndex)
                    {
                        playerData[playerID].signatureSkillIndex = playerSkillIndex[i];
                    }
                }
            }

            // Now fill in default skills if needed
            for (int i = 0; i < skillLength; i++)
            {
                // Example: real basic, standard and signature skills sit in slots 0, 2 and 3 and
                // the dash is missing, so DashState fills slot 1. If a signature default is
                // placed, signatureSkillIndex is set to the slot it lands in. When no empty slot
                // is left, the default is not written.
                if (!validSkillStatus[i])
                {
                    // first open slot mark signature index if needed, then move on
                    for (int j = 0; j < playerData[playerID].skills.Length; j++)
                    {
                        if (playerData[playerID].skills[j] == string.Empty)
                        {
                            playerData[playerID].skills[j] = chosenSkillIDs[i];
                            if (i == signatureIndex)
                            {
                                playerData[playerID].signatureSkillIndex = j;
                            }

                            break;
                        }
                    }
                }
            }

            // Store Familiar
            playerData[playerID].designatedItemName = player.designatedItemID;
            // A null or empty familiar ID is saved as "Default".
            if(playerData[playerID].designatedItemName == null || playerData[playerID].designatedItemName == string.Empty)
            {
                playerData[playerID].designatedItemName = "Default";
            }

        }
    }

    public PlayerData GetPlayerData(int playerID)
    {
        // No range check: an ID outside the array throws IndexOutOfRangeException.
        return playerData[playerID];
    }

    public void ResetPlayerData()
    {
        // Existing slots are reset in place and only null slots get a new PlayerData.
        for (int i = 0; i < playerData.Length; i++)
        {
            if (playerData[i] == null)
            {
                playerData[i] = new PlayerData();
            }
            else
            {
                playerData[i].Reset();
            }
        }
    }
    #endregion

    #region NPC
    public bool CheckNPCStatus(string givenNPCName)
    {
        // Looking up an unknown name also records it as false, so checks grow the dictionary.
        if (npcDataDictionary.ContainsKey(givenNPCName))
        {
            return npcDataDictionary[givenNPCName];
        }
        npcDataDictionary[givenNPCName] = false;
        return false;
    }

    public void SetNPCStatus(string givenNPCName, bool givenStatus)
    {
        npcDataDictionary[givenNPCName] = givenStatus;
    }

    public void ResetNPCData()
    {
        // Replaces the dictionary instead of clearing it, then marks "Ward" as true.
        npcDataDictionary = new Dictionary<string, bool>();
        npcDataDictionary["Ward"] = true;
    }
    #endregion

    #region Outfit
    public void PushOutfitData()
    {
        // A null registry entry is saved as locked; saved keys no longer in OutfitDict are left
        // untouched.
        foreach (var outfit in Outfit.OutfitDict)
        {
            outfitDataDictionary[outfit.Key] = (outfit.Value == null) ? false : outfit.Value.unlocked;
        }
    }

    public void PullOutfitData()
    {
        // Applies saved flags to registered outfits. A saved normalID that is missing from the
        // registry but stored as true calls SetNormal instead, and other unknown keys are ignored.
        foreach (var outfitData in outfitDataDictionary)
        {
            if (Outfit.OutfitDict.ContainsKey(outfitData.Key))
            {
                Outfit.OutfitDict[outfitData.Key].unlocked = outfitData.Value;
            }
            else if (outfitData.Key == Outfit.normalID && outfitData.Value)
            {
                Outfit.SetNormal();
            }
        }
    }

    public void ResetOutfitData()
    {
        outfitDataDictionary = new Dictionary<string, bool>();
        foreach (string outfitName in Outfit.OutfitDict.Keys)
        {
            outfitDataDictionary.Add(outfitName, false);
        }

        // Hard CODE these since 0 and 2 cannot quick swap - will be checked when player re-enters
        outfitDataDictionary["Hope"] = true;
        outfitDataDictionary["Patience"] = true;

        // Pushes the fresh defaults into the outfit registry so live state matches the saved
        // flags.
        PullOutfitData();
    }
    #endregion

    #region Skills
    /// <summary>
    /// Merges live flags into saved data one way only: a flag that is already true stays true. For
    /// example, a saved isUnlocked of true with a live false stays true. Skill IDs not yet saved
    /// get a new locked entry first.
    /// </summary>
    public void PushSkillData()
    {
        foreach (Player player in GameController.activePlayers)
        {
            if (player == null) continue;
            foreach (Player.SkillState skillState in player.skillsDict.Values)
            {
                if (skillState == null)
                {
                    continue;
                }

                if (!skillDataDictionary.ContainsKey(skillState.skillID))
                {
                    skillDataDictionary.Add(skillState.skillID, new StoredSkillData());
                }
                if (!skillDataDictionary[skillState.skillID].isUnlocked)
                {
                    skillDataDictionary[skillState.skillID].isUnlocked = skillState.isUnlocked;
                }
                if (!skillDataDictionary[skillState.skillID].signatureUnlocked)
                {
                    skillDataDictionary[skillState.skillID].signatureUnlocked = skillState.signatureUnlocked;
                }
            }
        }
    }

    /// <summary>
    /// Overwrites live flags for skills present both here and on a player; the same saved values go
    /// to every active player, and saved IDs a player lacks are skipped.
    /// </summary>
    public void PullSkillData()
    {
        foreach (Player player in GameController.activePlayers)
        {
            if (player == null) continue;
            foreach (KeyValuePair<string, StoredSkillData> pair in skillDataDictionary)
            {
                if (player.skillsDict.ContainsKey(pair.Key) && player.skillsDict[pair.Key] != null)
                {
                    player.skillsDict[pair.Key].isUnlocked = pair.Value.isUnlocked;
                    player.skillsDict[pair.Key].signatureUnlocked = pair.Value.signatureUnlocked;
                }
            }
        }
    }

    /// <summary>
    /// Resets entries in place, so skill IDs keep their keys but lose flags and counts, and element
    /// totals are cleared. Starting skills and overdrives are then unlocked again.
    /// </summary>
    public void ResetSkillData()
    {
        elementUsage.Clear();

        foreach (StoredSkillData storedSkillData in skillDataDictionary.Values)
        {
            storedSkillData.Reset();
        }


        // Unlock Starting Skills and Signatures
        foreach (string skillID in Globals.startingSkillIDList)
        {
            if (!skillDataDictionary.ContainsKey(skillID))
            {
                skillDataDictionary[skillID] = new StoredSkillData();
            }
            skillDataDictionary[skillID].isUnlocked = true;
        }

        foreach (string overdriveID in Globals.startingOverdriveIDList)
        {
            if (!skillDataDictionary.ContainsKey(overdriveID))
            {
                skillDataDictionary[overdriveID] = new StoredSkillData();
            }
            skillDataDictionary[overdriveID].isUnlocked = true;
            skillDataDictionary[overdriveID].signatureUnlocked = true;
        }

        // ResetSkillData also runs from the constructor, so the pull is skipped while
        // GameController.playerScripts is null.
        if (GameController.playerScripts != null)
        {
            PullSkillData();
        }
    }

    public bool CheckSkillDataEntry(string givenID, bool signature = false)
    {
        // An unknown ID gets a locked entry, so the result is false; signature picks which flag is
        // read.
        if (!skillDataDictionary.ContainsKey(givenID))
        {
            skillDataDictionary[givenID] = new StoredSkillData();
        }
        return (signature) ? skillDataDictionary[givenID].signatureUnlocked : skillDataDictionary[givenID].isUnlocked;
    }
	
    // regular spell or familiar
    public void UpdateSkillDataEntry(string skillID, ElementType element, int useCountIncrement = 0, bool overdrive = false)
    {
        // Skips PlayerRoom, Hub, any level whose name contains "PvP", and increments of 0 or
        // below, so only real play is counted.
        if (UnityEngine.Application.loadedLevelName == "PlayerRoom" || UnityEngine.Application.loadedLevelName == "Hub" || UnityEngine.Application.loadedLevelName.Contains("PvP") || useCountIncrement <= 0)
        {
            // player room
            return;
        }

        if (!skillDataDictionary.ContainsKey(skillID))
        {
            skillDataDictionary.Add(skillID, new StoredSkillData());
        }

        // One increment feeds up to three totals: 2 uses with overdrive set add 2 to useCount, 2
        // to overdriveCount and 2 to this element's usage.
        skillDataDictionary[skillID].useCount += useCountIncrement;
        if (overdrive)
        {
            skillDataDictionary[skillID].overdriveCount += useCountIncrement;
        }

        if (!elementUsage.ContainsKey(element))
        {
            elementUsage.Add(element, 0);
        }
        elementUsage[element] += useCountIncrement;
    }
    #endregion

    #region Items
    public bool CheckItemDataEntry(string givenItemID)
    {
        // An unknown item gets a locked entry, so the check returns false.
        if (!ItemDataDict.ContainsKey(givenItemID))
        {
            ItemDataDict.Add(givenItemID, new StoredItemData());
        }
        return ItemDataDict[givenItemID].isUnlocked;
    }

    public void UpdateItemDataEntry(string givenItemID, bool status = true)
    {
        if (!ItemDataDict.ContainsKey(givenItemID))
        {
            ItemDataDict.Add(givenItemID, new StoredItemData());
        }
        // status can also lock an item, not only unlock it.
        ItemDataDict[givenItemID].isUnlocked = status;
    }

    public void ResetItemData()
    {
        // Entries are reset in place and their keys kept; the three familiar items are then
        // unlocked again, the same three that UnlockStartingSkillsAndItems unlocks.
        foreach (StoredItemData item in ItemDataDict.Values)
        {
            item.Reset();
        }

        UpdateItemDataEntry(PlayerStartItem.staticID, true);
        UpdateItemDataEntry(BuffWithFriendship.staticID, true);
        UpdateItemDataEntry(WaterChargeFamiliarItem.staticID, true);
    }
    #endregion

    public int GetUnlockedChaosCountCount()
    {
        int count = 0;

        foreach (KeyValuePair<string, StoredSkillData> pair in skillDataDictionary)
        {
            // Counts unlocked saved skills whose ID is listed in LootManager.chaosSkillList.
            if (pair.Value != null && pair.Value.isUnlocked && LootManager.chaosSkillList.Contains(pair.Key))
            {
                count++;
            }
        }

        return count;
    }

    public int GetUnlockedSkillCount(bool signaturesOnly = false)
    {
        int count = 0;

        foreach (StoredSkillData sc in skillDataDictionary.Values)
        {
            if (sc != null && sc.isUnlocked)
            {
                // With signaturesOnly set, an entry must have both flags set to be counted.
                if (!signaturesOnly || sc.signatureUnlocked)
                {
                    count++;
                }
            }
        }


        return count;
    }

    public int GetUnlockedItemCount()
    {
        int count = 0;

        foreach (StoredItemData item in ItemDataDict.Values)
        {
            if (item.isUnlocked)
            {
                count++;
            }
        }

        return count;
    }

    public int GetUnlockedOutfitCount()
    {
        int count = 0;
        foreach (bool b in outfitDataDictionary.Values)
        {
            if (b)
            {
                count++;
            }
        }
        return count;
    }

    public bool IsValid()
    {
        // Checks the fields other methods use without null checks; itemDataDictionary is left out
        // because ItemDataDict recreates it.
        return (playerData != null && skillDataDictionary != null && elementUsage != null && platinumWallet != null && npcDataDictionary != null && outfitDataDictionary != null && gameStats != null && gameStats.enemiesDefeatedDictionary != null);
    }

    /// <summary>
    /// Builds one multi-line report and sends it to Unity's debug log in a single call.
    /// </summary>
    public void PrintData()
    {
        string printString = "** Game Data **";

        printString += "\n\nElement Use Data:";

        foreach (var elemUsage in elementUsage)
        {
            printString += "\n  " + elemUsage.Key + " element spells used: " + elemUsage.Value;
        }

        printString += "\n\nSpells Unlocked:";

        // Lists only unlocked skills with their use count, and adds " - " with the overdrive count
        // only when it is above zero.
        foreach (var skillPair in skillDataDictionary)
        {
            if (skillPair.Value.isUnlocked)
            {
                printString += "\n  " + skillPair.Key + " : " + skillPair.Value.useCount;

                if (skillPair.Value.overdriveCount > 0)
                {
                    printString += " - " + skillPair.Value.overdriveCount;
                }
            }
        }
        printString += "\nTotal Overdrive Count: " + TotalOverdriveCount;

        printString += "\n\nOther Stats:";
        printString += "\n  Total Play Time: " + Globals.TimeToString(gameStats.totalPlayTime);

        printString += "\n  Total Damage Dealt: " + gameStats.GetIntStatValue(Stat.Damage);
        printString += "\n  Total Deaths: " + gameStats.GetIntStatValue(Stat.Death);
        printString += "\n  Total Gold Collected: " + gameStats.GetIntStatValue(Stat.Gold);
        printString += "\n  Total Plat Collected: " + gameStats.GetIntStatValue(Stat.Plat);
        printString += "\n  Total Destructibles Destroyed: " + gameStats.GetIntStatValue(Stat.Destructible);
        printString += "\n  Total Paintings Destroyed: " + gameStats.GetIntStatValue(Stat.Painting);
        printString += "\n  Total Spikes Stepped On: " + gameStats.GetIntStatValue(Stat.Spike);
        printString += "\n  Total Falls into Pits: " + gameStats.GetIntStatValue(Stat.Fall);

        printString += "\n\n  Enemies Defeated Data:";
        foreach (var pair in gameStats.enemiesDefeatedDictionary)
        {
            printString += "\n    " + pair.Key + " : " + pair.Value.ToString();
        }

        printString += "\n";

        UnityEngine.Debug.Log(printString);
    }
}
