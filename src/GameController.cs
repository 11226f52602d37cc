/*
 * Persistent singleton that holds the game's shared static state (player and entity lists, stage
 * and loop counters, gold and timers, UI manager references) and moves the game between scenes.
 * Awake loads the asset bundle and skill data, builds the core prefabs at once, and starts
 * coroutines that build the secondary prefabs and effect pools, each group raising a flag when
 * done. LoadLevel runs in two phases: the first call queues a name and shows the loading screen,
 * then Update counts down skipLevelLoadFrames frames and calls it again to save, reset or
 * re-register players and load the scene. OnLevelWasLoaded places the camera and players, then
 * starts level generation or waits on the dependency flags before fading the loading screen;
 * Update also reads pause input and debug keys.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Chaos;
using Rewired;
using Rewired.Data;
using Steamworks;

/// <summary>
/// Only one instance lives across scene loads: Awake keeps the first one and marks it
/// DontDestroyOnLoad, and any later copy destroys its own GameObject before touching static state.
/// </summary>
public class GameController : MonoBehaviour {
    /// <summary>
    /// Set once in Awake by the surviving instance and read through Instance, for example by
    /// OnGameOverlayActivated to start a coroutine.
    /// </summary>
    static GameController instance = null;
    public static GameController Instance {
        get { return instance; }
    }

    // Player Lists
    public readonly static int maxPlayerCount = 2;
    /// <summary>
    /// Indexed by player slot with maxPlayerCount entries; Start and the loading phase of LoadLevel
    /// read slots 0 and 1 to set p1Joined and p2Joined.
    /// </summary>
    public static Player[] playerScripts;
    /// <summary>
    /// Starts as an empty array, so the many foreach loops over it do nothing and the Length checks
    /// in Update, PlayerIsDead and AllPlayersDead see 0 before any player exists.
    /// </summary>
    public static Player[] activePlayers = new Player[0];
    /// <summary>
    /// These entity lists are created in InitEntityLists and emptied in the queueing phase of
    /// LoadLevel, so entities of the old scene do not carry into the next.
    /// </summary>
    public static List<GameObject> players;
    public static List<GameObject> ghosts;
    public static List<GameObject> allies;
    public static List<GameObject> enemies;
    public static List<GameObject> bosses;
    /// <summary>
    /// Filled with every active player during the loading phase of a non-resetting load and cleared
    /// when the next load is queued.
    /// </summary>
    static List<Player> previousPlayers;

    // Level Loading and Info
    public static string prevLevelName = null;
    /// <summary>
    /// Empty means no load is pending; any other value makes Update call LoadLevel again with this
    /// name once curSkipLevelLoadFrame has counted down to zero.
    /// </summary>
    public static string queuedLevelName = null;
    public static string lastTierName = string.Empty;
    public static string currentLevelName = string.Empty;
    /// <summary>
    /// Start sets this to 2; each queued load copies it into curSkipLevelLoadFrame, which Update
    /// lowers by one per frame.
    /// </summary>
    public static int skipLevelLoadFrames = 0;
    public static int curSkipLevelLoadFrame = 0;
    /// <summary>
    /// Per-level values are zeroed by ClearLevelStats on each queued load, while the totals are
    /// zeroed only by a full reset.
    /// </summary>
    public static int levelGold = 0;
    public static int totalGold = 0;
    public static int levelPlat = 0;
    public static int totalPlat = 0;
    /// <summary>
    /// All timers are in seconds of scaled game time, advanced by HandleTimeUpdate from FixedUpdate
    /// while inGameScene is true and pauseTimer is false.
    /// </summary>
    public static float levelTime = 0f;
    /// <summary>
    /// Copied from totalTime when the Ending scene is loaded, before RunHistoryEntry.Save runs.
    /// </summary>
    public static float lastTotalTime = 0f;
    public static float totalTime = 0f;
    public static float timeSinceLastTimeSave = 0f;
    /// <summary>
    /// Stops HandleTimeUpdate from adding time; the loading phase of LoadLevel clears it on every
    /// scene change.
    /// </summary>
    public static bool pauseTimer = false;
    /// <summary>
    /// Recomputed from the loaded scene name in OnLevelWasLoaded; it gates the timer in
    /// FixedUpdate.
    /// </summary>
    public static bool inGameScene = false;
    public static int startingDifficulty = 0;

    public readonly static int stagesPerTier = 1;
    public readonly static int stagesPerRush = 0;
    /// <summary>
    /// Used as the multiplier for loopCount in CurrentDifficulty and CurrentStageStr.
    /// </summary>
    public readonly static int maxBaseTierCount = 3; // doesnt include double boss and final boss rounds
    public static int stageCount = 0;
    public static int tierCount = 0;
    public static int loopCount = 0;
    /// <summary>
    /// Each loop counts as maxBaseTierCount tiers; for example loopCount 1, tierCount 2 and
    /// startingDifficulty 0 give 1 * 3 + 2 + 0 = 5.
    /// </summary>
    public static int CurrentDifficulty {
        get { return (loopCount * maxBaseTierCount) + tierCount + startingDifficulty; }
    }
    public static int MaxTierCount {
        // Boss rush mode allows 5 tiers, any other mode 3.
        get { return Level.isBossRushMode ? 5 : 3; }
    }

    /// <summary>
    /// Maps the scene that is loaded now to a localized title through TextManager; tier scenes use
    /// a stage title key, boss scenes an enemy name key, and any scene not listed gives an empty
    /// string.
    /// </summary>
    public static string CurrentSceneName {
        get {
            switch(Application.loadedLevelName) {
                case "Ice": return TextManager.GetUIText("stageTitle-iceStage");
                case "IceBossLevel": return TextManager.GetUIText("enemyName-bossIce");
                case "Earth": return TextManager.GetUIText("stageTitle-earthStage");
                case "EarthBossLevel": return TextManager.GetUIText("enemyName-bossEarth");
                case "Fire": return TextManager.GetUIText("stageTitle-fireStage");
                case "FireBossLevel": return TextManager.GetUIText("enemyName-bossFire");
                case "Air": return TextManager.GetUIText("stageTitle-airStage");
                case "AirBossLevel": return TextManager.GetUIText("enemyName-bossAir");
                case "Lightning": return TextManager.GetUIText("stageTitle-lightningStage");
                case "LightningBossLevel": return TextManager.GetUIText("enemyName-bossLightning");
                case "FinalBossLevel": return TextManager.GetUIText("enemyName-bossChaos");
                default: return string.Empty;
            }
        }
    }
    public static string CurrentStageStr {
        // Built as "tier-stage", where the tier part counts from 1 across loops; for example
        // loopCount 0, tierCount 1 and stageCount 2 give 0 * 3 + 1 + 1 = 2, so "2-2".
        get { return ((loopCount * maxBaseTierCount + tierCount + 1).ToString() + "-" + stageCount); }
    }
    public static string StageTitle {
        // Prefixes CurrentStageStr with the localized stage title text and a space.
        get { return (TextManager.GetUIText("gameController-stageTitle") + " " + CurrentStageStr); }
    }

    // Various Managers and Controllers
    public static InputManager rewiredInput;
    public static SoundManager soundManager;
    public static CameraController cameraController;
    public static ItemSpawner itemSpawner;
    public static LevelSummary levelSummary;
    public static LoadingScreen loadingScreen;
    public static ChaosLogger logger;
    public static SkillStoreUI skillStoreUI;
    public static CharacterSelectUI characterSelectUI;
    public static ChaosMouseCursor mouseCursor;
    public static StageTitleUI stageTitleUI;
    public static GameUI gameUI;
    public static RunHistoryUI runHistoryUI;
    public static DebugMenu debugMenu;
    public static OptionsMenu optionsMenu;
    public static Minimap minimap;
    public static MinimapFullscreen minimapFullscreen;
    public static UnlockNotifier unlockNotifier;
    public static OverlayEffects overlayEffects;
    public static PlayerStatusBar[] playerStatusBars;
    public static Compass compass;
    public static RunModifier runModifier;

    // Misc Globals
    public static bool hideUI = false;
    public static bool pausePressed = false;
    public static bool pauseQueued = false;
    public static bool loadingPauseQueued = false;
    public static bool resetCameraOnLoadLevel = true;
    public static bool resetGameDataQueued = false;

    public static bool pvp = false;
    public static bool coopOn = false;
    public static bool pvpOn { get { return pvp; } }
    public static bool p1Joined = false;
    public static bool p2Joined = false;

    /// <summary>
    /// Tier scene name to boss scene name; DisplayLoadingScreen checks the values to pick the
    /// simple loading screen for boss scenes.
    /// </summary>
    public static Dictionary<string, string> bossLevelNameDict = new Dictionary<string, string>() {
        {"Ice","IceBossLevel"},
        {"Earth","EarthBossLevel"},
        {"Fire","FireBossLevel"},
        {"Air","AirBossLevel"},
        {"Lightning","LightningBossLevel"}
    };
    /// <summary>
    /// The order of this list is the run's tier order: NextLevelName reads element 0, and the
    /// setter reshuffles it.
    /// </summary>
    public static List<string> levelNameList = new List<string>() {
        "Ice",
        "Earth",
        "Fire",
        "Air",
        "Lightning"
    };
    /// <summary>
    /// Refreshed from the "StageLight" object whenever a loaded scene has one; left as it was when
    /// the scene has none.
    /// </summary>
    public static Light stageLight = null;

    /// <summary>
    /// Reading gives the first entry of levelNameList. Setting shuffles the list, then moves the
    /// given name to the front if it is in the list; an empty or unknown name leaves the plain
    /// shuffle. For example, setting "Fire" after a shuffle to [Air, Ice, Fire, Earth, Lightning]
    /// gives [Fire, Air, Ice, Earth, Lightning].
    /// </summary>
    public static string NextLevelName {
        get { return levelNameList[0]; }
        set {
            Chaos.ListExtensions.ListExtension.Shuffle<string>(levelNameList);
            if (value != string.Empty && levelNameList.Contains(value)) {
                // Removing before inserting keeps each name in the list once.
                levelNameList.Remove(value);
                levelNameList.Insert(0, value);
            }

            // The loading screen or its progress board may not exist yet, so the tier order
            // display is refreshed only when both are present.
            if (loadingScreen != null && loadingScreen.gameProgressBoard != null) {
                loadingScreen.gameProgressBoard.InitializeTierOrders();
            }
        }
    }

    // Loaded Dependencies
    public static bool coreDependenciesLoaded = false;
    /// <summary>
    /// Each flag is set true at the very end of its loading routine; WaitForDependiesToLoad polls
    /// all three before fading out the loading screen.
    /// </summary>
    public static bool secondaryDependenciesLoaded = false;
    public static bool effectsPoolsLoaded = false;

    // Events and EventHandlers
    public static LevelLoadEventHandler levelLoadEventHandlers = null;
    public delegate void LevelLoadEventHandler(string nextLevel, string prevLevelName);

    // Other Misc Vars
    public static bool resetHubVars = false;
    /// <summary>
    /// Holds the Steam overlay callback created in Start for the lifetime of this controller.
    /// </summary>
    protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;
    public static int callbackType = 0;

    //Custom Control Maps
    public static ControllerMap keyboardMap = null;
    public static ControllerMap mouseMap = null;

    #region MonoBehavior

    /// <summary>
    /// Step order matters: the bundle must be loaded before InitializeScene, because
    /// InstantiateIfNotPresent pulls every prefab from ChaosBundle, and the entity lists must exist
    /// before entities in the scene register themselves.
    /// </summary>
    void Awake() {
        if(instance != null && instance != this) {
            Destroy(this.gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this.gameObject);
        if (!ChaosBundle.bundleLoaded) {
            ChaosBundle.LoadBundle();
        }
        ChaosStopwatch.InitStopwatch();

        // Loads the skill data that TogglePvpMode later edits through StatManager.data.
        InitData();
        InitEntityLists();
        InitializeScene();
        LootManager.Initialize();
        ChaosCollisions.InitializeLayermasks();
        // An empty name shuffles levelNameList with no level forced to the front, giving the first
        // run a random tier order.
        NextLevelName = string.Empty;
    }

    void Start() {
        // Starts with no pending load; the 2 set below is the number of frames a queued load waits
        // in Update before its loading phase runs.
        queuedLevelName = string.Empty;
        curSkipLevelLoadFrame = 0;
        skipLevelLoadFrames = 2;

        // Determining player join states, in case game is loaded without
        // passing through player rooms
        if(playerScripts[0] != null) { p1Joined = true; }
        if(playerScripts[1] != null) { p2Joined = true; }

        // Needs a camera tagged as main in the first scene; LoadLevel and OnLevelWasLoaded use
        // this reference afterwards.
        cameraController = Camera.main.GetComponent<CameraController>();

        // Initializing all ui texts
        TextManager.SetAllUITexts();

        // The overlay callback is registered only when the Steam API is up; without it, closing
        // the overlay triggers no resolution refresh.
        if(SteamManager.Initialized) {
            m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
        }
    }

    // Level Load Methods
    public static void TogglePvpMode(bool pvpStatus) {
        pvp = pvpStatus;

        // Toggling allied targeting in all pvp skills
        int maxLevel = SkillStats.maxSkillLevel;
        foreach (Player curPlayer in activePlayers) {

            string curSkillCategory = curPlayer.skillCategory;
            foreach (var skillKeyValue in StatManager.data["Skills"][curSkillCategory]) {
                var skillData = skillKeyValue.Value;

                for (int i = 0; i <= maxLevel; i++) {
                    List<string> targetNamesList = skillData.GetValue<List<string>>("targetNames",i);

                    // The Contains check on the ally string stops a second toggle-on from adding a
                    // duplicate entry.
                    if (pvp) {
                        if (
                            targetNamesList.Contains(Globals.enemyHBStr) &&
                            !targetNamesList.Contains(Globals.allyHBStr)
                        ) {
                            targetNamesList.Add(Globals.allyHBStr);
                        }

                        if (
                            targetNamesList.Contains(Globals.enemyFCStr) &&
                            !targetNamesList.Contains(Globals.allyFCStr)
                        ) {
                            targetNamesList.Add(Globals.allyFCStr);
                        }
                    }
                    else {
                        // Removing a name that is not there does nothing, so toggling off twice
                        // leaves the list as it is.
                        targetNamesList.Remove(Globals.allyHBStr);
                        targetNamesList.Remove(Globals.allyFCStr);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Pauses and hides every player, then picks one of three loading screen setups. Tier scenes,
    /// boss scenes from bossLevelNameDict and any name containing "FinalBoss" get empty texts and
    /// Enable(true); Credits and PlayerRoomTutorial get empty texts and Enable(false); any other
    /// scene shows the localized loading prompt with Enable(false).
    /// </summary>
    public static void DisplayLoadingScreen(string levelName) {
        PauseAllPlayers();
        foreach (Player curPlayer in activePlayers) {
            if (curPlayer == null) { continue; }
            curPlayer.Hide();
        }

        if (
            // Level is a hub world style area
            NextLevelLoader.InTierScene(levelName) ||
            // If its a boss level being queued up
            bossLevelNameDict.Values.Contains(levelName) ||
            levelName.Contains("FinalBoss")
        ) {
            // Display simple loading screen
            loadingScreen.SetPromptText(string.Empty);
            loadingScreen.SetProgressText(string.Empty);
            loadingScreen.Enable(true);
        }
        else if (levelName == "Credits" || levelName == "PlayerRoomTutorial") {
            // Display nothing because its done when in player tutorial
            loadingScreen.SetPromptText(string.Empty);
            loadingScreen.SetProgressText(string.Empty);
            loadingScreen.Enable(false);
        }
        else {
            // Display normal radial loading screen
            loadingScreen.SetPromptText(TextManager.GetUIText("loadingScreen-loading"));
            loadingScreen.SetProgressText(string.Empty);
            loadingScreen.Enable(false);
        }
    }

    public static void Quit() {
        // Ends the process at once, so no further Unity callbacks or game data saves run after it.
        Process.GetCurrentProcess().Kill();
    }

    /// <summary>
    /// Called twice per scene change. With nothing queued it stores the name, starts the frame
    /// countdown, shows the loading screen and clears lists and level stats. Update then calls it
    /// again with the queued name, which runs the loading phase. Any call made while a name is
    /// queued runs the loading phase at once with the name it was given.
    /// </summary>
    public static void LoadLevel(string givenLevelName) {
        // Doing things that happen during the frame of queueing
        if (queuedLevelName == string.Empty) {
            curSkipLevelLoadFrame = skipLevelLoadFrames;
            queuedLevelName = givenLevelName;
            DisplayLoadingScreen(givenLevelName);

            // Clear player lists
            players.Clear();
            ghosts.Clear();
            allies.Clear();
            enemies.Clear();
            bosses.Clear();
            previousPlayers.Clear();

            // Reset level stats, leaving total gold, total commons/plat, and total time
            ClearLevelStats();

            if (itemSpawner != null) {
                itemSpawner.Reset();
            }
        }
        // Doing all the main stuff that happens in the loading frame
        else {

            // Hard resetting some vars
            prevLevelName = Application.loadedLevelName;
            if (overlayEffects != null) {
                overlayEffects.anim.Play("Hidden");
            }
            NextLevelLoader.SetLevelInfo(givenLevelName);

            // Deactivating dialog box for sure
            GameUI.dialogManager.Deactivate(true);

            // Making sure money UI state is correct
            GameUI.SetMoneyStatus(givenLevelName != "Tutorial" && givenLevelName != "Epilogue");

            // Pausing all player states so no updates
            PauseAllPlayers();

            // Saving current game data
            GameDataManager.Save(
                true,
                prevLevelName == "PlayerRoom" ||
                prevLevelName == "PvP"
            );

            // Cleared here so Update does not start another loading phase for the same name.
            queuedLevelName = string.Empty;
            curSkipLevelLoadFrame = 0;

            // Clearing spawned skill and item buckets when leaving a level
            SkillStoreItem.ResetSpawnedSkills();
            ItemStoreItem.ResetSpawnedItems();

            // Clear flags from previous flags and what not
            LootManager.Reset();

            // Restoring camera mods that may have been set in last level
            if (resetCameraOnLoadLevel) {
                cameraController.vertMoveOnly = false;
                cameraController.horiMoveOnly = false;
                cameraController.overrideCameraUpdate = false;
                cameraController.disablePlayerTracking = false;
                cameraController.lockToSpawnPos = false;
            }

            // Updating the starting outfits
            Outfit.UpdateStarterOutfits(givenLevelName);

            // Unpausing the general timer
            pauseTimer = false;

            // Reset branch: the first load, the title screen, tutorials, the epilogue, and
            // PlayerRoom when not coming from Hub throw away the current players and run state.
            // PlayerRoom reached from Hub falls through to the else branch and keeps its players.
            if (
                // First ever loading screen being entered
                givenLevelName == "InitialLoad" ||     
                // Back to the title screen
                givenLevelName == "TitleScreen" || 
                // Returning back to the player room directly
                (givenLevelName == "PlayerRoom" && prevLevelName != "Hub") || 
                // Skipping ahead over to player room from tutorial
                givenLevelName == "Tutorial" || 
                givenLevelName == "PlayerRoomTutorial" ||
                givenLevelName == "Epilogue"
            ) {
                // Remove all old player objects
                foreach (Player curPlayer in activePlayers) {
                    DestroyImmediate(curPlayer.gameObject);
                }
                p1Joined = false;
                p2Joined = false;

                Level.isBossRushMode = false;
                Level.removeAllPits = false;
                Level.resetUsedRooms = true;

                // Resetting some store item and vars related to that
                HealStoreItem.healBuyCount = 0;
                SkillStoreItem.empoweredBuyCount = 0;
                if (Player.goldWallet != null) {
                    Player.goldWallet.balance = 0;
                }
                HubEventHandler.cursePurchased = false;

                // Going back to hub sets progress back to 0 with exception to bonus floor
                if (givenLevelName != "Epilogue") {
                    stageCount = 0;
                    tierCount = 0;
                    loopCount = 0;
                    // Reshuffles the tier order for the next run.
                    NextLevelName = string.Empty;

                    // Clearing all run data
                    RunData.Reset();
                }

                EnemyGlobalStatManager.ResetScaling();
                resetHubVars = true;

            }
            else {
                // Disabling character select, in case loading into level from hub
                // skipping to boss level or other level after loop is won
                characterSelectUI.Disable();

                // Join flags follow which slots still hold a player, since this branch keeps
                // existing players.
                p1Joined = playerScripts[0] != null;
                p2Joined = playerScripts[1] != null;

                // Loads of game scenes count as stages and recompute enemy scaling; lastTierName
                // is updated only for the five tier scenes, so boss scenes leave it on the tier
                // before them. For example, going from stageCount 0 into Ice gives stageCount 1.
                if (Globals.InGameScene(givenLevelName)) {
                    // Update last tier name
                    if (levelNameList.Contains(givenLevelName)) {
                        lastTierName = givenLevelName;
                    }

                    stageCount++;
                    // Random scaling calculation
                    EnemyGlobalStatManager.CalculateScaling();
                }

                LootManager.SetCoopGoldMod = coopOn;

                // Since player vars are being saved, we know this is a stage level
                // that requires a minor camera override so it doesnt get
                // stuck on the anim platform
                bool topBoss = givenLevelName != "FinalBossLevel" && (givenLevelName.Contains("BossLevel") || givenLevelName.Contains("Ending"));
                if(topBoss) {
                    cameraController.transform.position = Vector3.up;
                    cameraController.VertMoveOnly = true;
                }

                // Reactivate all activePlayers, since the players are
                // deactivated at the end of each level
                foreach (Player curPlayer in activePlayers) {
                    previousPlayers.Add(curPlayer);
                    curPlayer.RegisterPlayer();

                    if(topBoss) {
                        curPlayer.myOrigin = Vector3.zero;
                    }

                    curPlayer.lastCheckpoint = Vector2.zero;

                    if (curPlayer.health.healthStat.CurrentValue <= 0) {
                        if (coopOn) {
                            curPlayer.ResetPlayer(true, false, true, true, 0.15f);
                        }
                        else {
                            curPlayer.ResetPlayer(true, true, false, true, 0f);
                        }
                        
                    }
                    else {
                        curPlayer.ResetPlayer(true, false, false, true, 0f);
                    }
                    curPlayer.Hide();

                    // Reloading the same scene keeps each player's position; moving to a different
                    // scene puts them at the origin until OnLevelWasLoaded moves them to the spawn
                    // point.
                    if (prevLevelName != givenLevelName) {
                        curPlayer.transform.position = Vector3.zero;
                    }

                    curPlayer.overheadPrompt.HidePrompt(string.Empty);
                }

                // Any scene other than Hub clears resetHubVars, and any scene other than Hub or
                // PlayerRoom in this branch calls RunData.InitRun.
                if (givenLevelName != "Hub") {
                    resetHubVars = false;

                    if (givenLevelName != "PlayerRoom") {
                        RunData.InitRun();
                    }
                }

                if (Globals.InGameScene(givenLevelName)) {
                    AchievementManager.UnlockAchievement(Achievement.StartCoopRun, false);
                }
            }

            // Final level
            if (givenLevelName == "Ending") {
                RunData.EndRun();

                if (totalTime < 1500f) {
                    AchievementManager.UnlockAchievement(Achievement.SpeedRun, true);
                }

                lastTotalTime = totalTime;

                RunHistoryEntry.Save();
            }

            // Hurt boxes are turned back on for every player that still has one, including players
            // just reset above.
            foreach (Player curPlayer in activePlayers) {
                if (curPlayer != null && curPlayer.hurtBoxObj != null) {
                    curPlayer.hurtBoxObj.SetActive(true);
                }
            }

            // Invoke stage load callbacks once all player/item saving
            // has been done for current level
            if (levelLoadEventHandlers != null) {
                levelLoadEventHandlers(givenLevelName, prevLevelName);
            }
            // Set before the scene loads; Update reads it to keep pause input off in the Credits
            // scene.
            currentLevelName = givenLevelName;
            Application.LoadLevel(givenLevelName);
        }

    }

    /// <summary>
    /// Runs after each scene finishes loading: it sets brightness, scene flags and the cooldown UI,
    /// places the camera and players from marker objects in the new scene, and decides how the
    /// loading screen ends.
    /// </summary>
    void OnLevelWasLoaded(int level) {
        // if the gameobject its attached to was deleted for any
        // particular reason
        if(instance != null && instance != this) { return; }
        {
            // Ambient light is white scaled by the saved brightness setting, for example
            // brightness 0.5 gives mid grey.
            RenderSettings.ambientLight = GameDataManager.gameSettings.brightness * Color.white;
            inGameScene = Globals.InGameScene(Application.loadedLevelName);
            GameUI.RefreshCDUI();

            foreach (Player curPlayer in activePlayers) {
                // Removes the "LevelLoad" entry from each player's ignoreFall modifiers.
                curPlayer.fall.ignoreFall.RemoveMod("LevelLoad");
            }

            // Spawning the camera in the desired position
            GameObject newObject;

            if (cameraController != null) {
                // The camera goes to a "CameraSpawnArea" object when the scene has one, and
                // otherwise to the controller's spawnPos.
                newObject = GameObject.Find("CameraSpawnArea");
                if (newObject != null)
                    cameraController.transform.position = newObject.transform.position;
                else
                    cameraController.transform.position = cameraController.spawnPos;
            }

            // Getting the global stage light object
            newObject = GameObject.Find("StageLight");
            if (newObject != null) {
                stageLight = newObject.GetComponent<Light>();
            }

            // Moving all active players to the player spawn point
            newObject = GameObject.Find("PlayerSpawnArea");
            if (newObject != null) {
                foreach (Player curPlayer in activePlayers) {
                    curPlayer.transform.position = newObject.transform.position;
                }
            }

            /*
             * System to generate procedural levels
             */
            if (NextLevelLoader.InTierScene(string.Empty)) {
                StartCoroutine(LevelGenerator.Generate(this, 512, 512));
            }
            else if (Application.loadedLevelName == "TitleScreen") {
                loadingScreen.FadeOut();
            }
            // A data reset queued from the options clears the save here, then goes on to the title.
            else if (Application.loadedLevelName == "InitialLoad" && resetGameDataQueued) {
                GameDataManager.ResetAllData();
                resetGameDataQueued = false;
                // Starts a new two-phase load from inside this callback, so the title screen
                // follows the reset after the usual frame countdown.
                LoadLevel("TitleScreen");
            }
            else {
                // Waiting for secondary dependiencies to load
                // before turning loading screen off
                StartCoroutine(WaitForDependiesToLoad());
            }

        }
    }

    /// <summary>
    /// Checks the three flags once per frame; when they are already all true the loop body does not
    /// run and FadeOut happens within the first step of StartCoroutine.
    /// </summary>
    private IEnumerator WaitForDependiesToLoad() {
        while (!coreDependenciesLoaded || !secondaryDependenciesLoaded || !effectsPoolsLoaded) {
            yield return null;
        }

        loadingScreen.FadeOut();
    }

    /// <summary>
    /// Runs at the fixed timestep, so the level timers add fixedDeltaTime per step: at 0.02 seconds
    /// per step, 50 steps add one second, and a lower timeScale means fewer steps per real second.
    /// </summary>
    private void FixedUpdate() {
        ChaosStopwatch.Update(Time.time);
        Hazard.HandleGlobalTime();

        // Incrementing or pausing level timer
        if (inGameScene) {
            HandleTimeUpdate(Time.fixedDeltaTime);
        }
    }

    /// <summary>
    /// Per-frame order: debug keys, character select, load countdown, queued pause, then pause
    /// input. A pause applied through pauseQueued returns before input is read that frame.
    /// </summary>
    private void Update() {
        InitDebugOptions();

        // Re-enabled the character select when going back to the hub
        if (activePlayers.Length == 0 && !LoadingScreen.loading && characterSelectUI != null) {
            characterSelectUI.Activate();;
        }

        // skip a few frames before loading level, otherwise the loading screen does not display
        if (queuedLevelName != string.Empty && curSkipLevelLoadFrame == 0) {
            LoadLevel(queuedLevelName);
        }
        else if (curSkipLevelLoadFrame > 0) {
            curSkipLevelLoadFrame--;
        }

        if (pauseQueued) {
            pauseQueued = false;
            GameUI.TogglePause();
            return;
        }
        else if (loadingPauseQueued && !LoadingScreen.loading) {
            loadingPauseQueued = false;
            GameUI.TogglePause();
        }

        // Critical update section that only updates if the game screen is
        // being shown, and not showing a pause or other screen
        if ((levelSummary == null || !levelSummary.activated)) {
            // Disabling loading screen asset once player respawn is enabled

            if (!LoadingScreen.loading && currentLevelName != "Credits") {
                // keyboardPlayerJoined becomes true once any active player exists;
                // controllerPlayerJoined becomes true when any of them reports IsKeyboardInput.
                // The Escape handling below runs only when the first is true and the second false.
                bool keyboardPlayerJoined = false;
                bool controllerPlayerJoined = false;

                // Checking for pause button presses
                foreach (Player curPlayer in activePlayers) {
                    keyboardPlayerJoined = true;

                    if (curPlayer.IsKeyboardInput) {
                        controllerPlayerJoined = true;
                    }

                    // While paused, unpausing waits for a Menu or Cancel release. pausePressed
                    // marks the press that opened the pause: its own release just clears the mark,
                    // and a later release sets pauseQueued so the next Update unpauses. For
                    // example, press Menu to pause, release and stay paused, then press and
                    // release again to unpause.
                    if (GameUI.pauseMenu.paused) {
                        if (
                            curPlayer.inputDevice.GetButtonUp("Menu") ||
                            curPlayer.inputDevice.GetButtonUp("Cancel")
                        ) {
                            // No pause changes are taken when all players are dead and none can be
                            // resurrected.
                            if (AllPlayersDead()) { return; }

                            if (pausePressed) {
                                pausePressed = false;
                            }
                            else {
                                pauseQueued = true;
                                pausePressed = false;
                            }

                            return;
                        }
                    }
                    else if (curPlayer.inputDevice.GetButtonDown("Menu")) {
                        if (AllPlayersDead()) { return; }

                        bool fsmPauseWaitKeyboard = (
                            curPlayer.fsm.currentStateName == "Paused" &&
                            curPlayer.IsKeyboardInput
                        );

                        if (!fsmPauseWaitKeyboard) {
                            GameUI.TogglePause();
                            pausePressed = true;
                            
                            return;
                        }
                    }
                }

                // Whole bunch of copy pasted code cause my "optimization"
                // conditions in the player checks pass on another player's state
                // if the bugfix to allow escape keypresses without breaking
                // the delay on the pausing gets broken, dont want it messing
                // up rewired keybindings
                if (keyboardPlayerJoined && !controllerPlayerJoined && !AllPlayersDead()) {
                    if (GameUI.pauseMenu.paused) {
                        if (Input.GetKeyUp(KeyCode.Escape)) {
                            if (pausePressed) {
                                pausePressed = false;
                            }
                            else {
                                pauseQueued = true;
                                pausePressed = false;
                            }

                            return;
                        }
                    }
                    else if (Input.GetKeyDown(KeyCode.Escape)) {
                        GameUI.TogglePause();
                        pausePressed = true;

                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds the step to the level time, the run total and the time since the last time save, unless
    /// pauseTimer is set.
    /// </summary>
    void HandleTimeUpdate(float givenDeltaTime) {
        if (!pauseTimer) {
            levelTime += givenDeltaTime;
            totalTime += givenDeltaTime;
            timeSinceLastTimeSave += givenDeltaTime;
        }
    }

    /// <summary>
    /// Polled every frame from Update. Backspace or a "Debug" button on any device toggles the
    /// debug menu, except in scenes whose name contains "SFX"; the other keys act in any scene.
    /// </summary>
    public void InitDebugOptions() {
        bool debugCondition = !Application.loadedLevelName.Contains("SFX") && 
            (
                Input.GetKeyDown(KeyCode.Backspace) ||
                InputController.GetAnyDeviceButtonDown("Debug") != null
            );

        if (debugCondition) {
            debugMenu.Toggle();
        }

        // Equals lowers the stored original camera size by 1 and Minus raises it by 1, with no
        // bound in either direction.
        if (Input.GetKeyDown(KeyCode.Equals)) {
            CameraController.originalCameraSize -= 1f;
        }
        if (Input.GetKeyDown(KeyCode.Minus)) {
            CameraController.originalCameraSize += 1f;
        }

        if (Input.GetKeyDown(KeyCode.Alpha1)) {
            debugMenu.MaxDiff();
        }

        if(Input.GetKeyDown(KeyCode.Alpha2)) {
            debugMenu.GodMode();
        }

        // Each press moves timeScale through 1, 0.5, 0.25, 0.15 and 0.05, then back to 1. Exact
        // float comparison works for values set here; any other timeScale, such as 0.8 set
        // elsewhere, goes straight back to 1.
        if(Input.GetKeyDown(KeyCode.Alpha3)) {
            if(Time.timeScale == 1f) {
                Time.timeScale = 0.5f;
                GameUI.BroadcastNoticeMessage("50% Speed", 3f);
            }
            else if(Time.timeScale == 0.5f) {
                Time.timeScale = 0.25f;
                GameUI.BroadcastNoticeMessage("25% Speed", 3f);
            }
            else if(Time.timeScale == 0.25f) {
                Time.timeScale = 0.15f;
                GameUI.BroadcastNoticeMessage("15% Speed", 3f);
            }
            else if(Time.timeScale == 0.15f) {
                Time.timeScale = 0.05f;
                GameUI.BroadcastNoticeMessage("5% Speed", 3f);
            }
            else {
                GameUI.BroadcastNoticeMessage("100% Speed", 3f);
                Time.timeScale = 1f;
            }
        }

        if(Input.GetKeyDown(KeyCode.Alpha4)) {
            if(minimapFullscreen.IsActive) { minimapFullscreen.Disable(); }
            else { minimapFullscreen.Activate(); }
        }

        if (Input.GetKeyDown(KeyCode.Alpha5)) {
        }

        if (Input.GetKeyDown(KeyCode.Alpha6)) {
           
        }

        if (Input.GetKeyDown(KeyCode.Alpha7)) {
            
        }

        if (Input.GetKeyDown(KeyCode.Alpha8)) {
            
        }

        if (Input.GetKeyDown(KeyCode.Alpha9)) {
            
        }
    }

    /// <summary>
    /// Resets each active player's stats with the same fullReset flag and zeroes the per-level
    /// counters; the run totals are zeroed only when fullReset is true.
    /// </summary>
    public static void ClearLevelStats(bool fullReset = false) {
        foreach (Player curPlayer in activePlayers) {
            curPlayer.stats.ResetStats(fullReset);
        }

        levelGold = 0;
        levelPlat = 0;
        levelTime = 0f;

        // Clear all this level's gold, including the player's wallet balance
        if (fullReset) {
            totalGold = 0;
            totalPlat = 0;
            totalTime = 0f;
        }
    }
    #endregion

    #region Initializing
    /// <summary>
    /// Loads the player skill data and five enemy skill sets, one with an empty key and the rest
    /// keyed "FFA", "Only", "Scaled" and "AsAlly".
    /// </summary>
    private void InitData() {
        StatManager.LoadPlayerSkills(string.Empty);
        StatManager.LoadEnemySkills(string.Empty);
        StatManager.LoadEnemySkills("FFA");
        StatManager.LoadEnemySkills("Only");
        StatManager.LoadEnemySkills("Scaled");
        StatManager.LoadEnemySkills("AsAlly");
    }

    /// <summary>
    /// Init players, allies, enemy lists, that way entities can grab it when
    ///   their game objects are instantiated otherwise their list wouldnt be 
    ///   setup properly since this game object/script initiates before
    ///   more important scripts like the player, enemy, and crate scripts
    /// </summary>
    private void InitEntityLists() {
        if (playerScripts == null) { playerScripts = new Player[maxPlayerCount]; }
        if (players == null) { players = new List<GameObject>(); }
        if (ghosts == null) { ghosts = new List<GameObject>(); }
        if (allies == null) { allies = new List<GameObject>(); }
        if (enemies == null) { enemies = new List<GameObject>(); }
        if (bosses == null) { bosses = new List<GameObject>(); }
        if (previousPlayers == null) { previousPlayers = new List<Player>(); }
    }

    /// <summary>
    /// Returns the scene object with the given name if one is found; otherwise instantiates the
    /// prefab from the bundle and renames it, dropping the "(Clone)" suffix, so later lookups by
    /// that name find it.
    /// </summary>
    private GameObject InstantiateIfNotPresent(string gameObjName, string resourcePath) {
        GameObject prevGObj = GameObject.Find(gameObjName);
        if (prevGObj != null) { return prevGObj; }

        GameObject resourcePrefab =  ChaosBundle.Get(resourcePath);

        // Creating a new game object based on the given prefab
        GameObject newGObj = Instantiate(resourcePrefab);
        newGObj.name = gameObjName;

        return newGObj;
    }

    /// <summary>
    /// Skips any lookup when the static reference is already set; otherwise finds or creates the
    /// object and stores its component of type T in the reference, which is then returned.
    /// </summary>
    private T InstantiateIfNotPresent<T>(ref T objRef,string gameObjName, string resourcePath) {
        if (objRef != null) { return objRef; }

        // Creating a new game object based on the given prefab
        GameObject newGObj = InstantiateIfNotPresent(gameObjName, resourcePath);
       
        objRef = newGObj.GetComponent<T>();
        return objRef;
    }

    /// <summary>
    /// Builds the core prefabs at once, so the loading screen, UI and input exist by the end of
    /// Awake. The flag makes later calls return straight away.
    /// </summary>
    void LoadCoreDependencies() {
        if (coreDependenciesLoaded) { return; }

        InstantiateIfNotPresent(ref rewiredInput,"RewiredInput", "Assets/Prefabs/RewiredInput.prefab");
        InstantiateIfNotPresent(ref soundManager,"SoundManager", "Assets/Prefabs/SoundManager.prefab");

        InstantiateIfNotPresent("EventSystem", "Assets/Prefabs/UI/EventSystem.prefab");
        InstantiateIfNotPresent(ref mouseCursor,"MouseCursor", "Assets/Prefabs/UI/ChaosMouseCursor.prefab");
        InstantiateIfNotPresent("ConfirmHandlerUI", "Assets/Prefabs/UI/ConfirmHandlerUI.prefab");

        InstantiateIfNotPresent(ref gameUI,"GameUI", "Assets/Prefabs/UI/GameUI.prefab");
        // The options menu is a child named "OptionsMenu" of GameUI, so GameUI must be created
        // before this lookup.
        optionsMenu = gameUI.transform.Find("OptionsMenu").GetComponent<OptionsMenu>();

        InstantiateIfNotPresent(ref loadingScreen,"LoadingScreen", "Assets/Prefabs/UI/LoadingScreen.prefab");

        InstantiateIfNotPresent(ref minimap,"MinimapCamera", "Assets/Prefabs/Environment/MinimapCamera.prefab");
        InstantiateIfNotPresent(ref minimapFullscreen, "MinimapFullscreenCamera", "Assets/Prefabs/Environment/MinimapFullscreenCamera.prefab");

        InstantiateIfNotPresent(ref runHistoryUI,"RunHistoryUI", "Assets/Prefabs/UI/RunHistoryUI.prefab");

        InstantiateIfNotPresent(ref logger,"Logger", "Assets/Prefabs/Logger.prefab");

        coreDependenciesLoaded = true;
    }

    /// <summary>
    /// Creates the secondary UI and gameplay prefabs. With runAsync each creation waits one frame
    /// after the one before it; with runAsync false there are no yields, so the whole routine
    /// finishes inside StartCoroutine. The flag is set only after the debug menu, the last item,
    /// exists.
    /// </summary>
    IEnumerator LoadSecondaryDependencies(bool runAsync = true) {
        InstantiateIfNotPresent("TimeScaleController", "Assets/Prefabs/TimeScaleController.prefab");

        if (runAsync) { yield return null; }
        InstantiateIfNotPresent(ref itemSpawner,"ItemSpawner", "Assets/Prefabs/Items/ItemSpawner.prefab");

        if (runAsync) { yield return null; }
        InstantiateIfNotPresent(ref runModifier,"RunModifier", "Assets/Prefabs/RunModifier.prefab");

        if (runAsync) { yield return null; }
        InstantiateIfNotPresent(ref characterSelectUI,"CharacterSelectUI", "Assets/Prefabs/UI/CharacterSelectUI.prefab");

        if (runAsync) { yield return null; }
        InstantiateIfNotPresent(ref levelSummary,"LevelSummary", "Assets/Prefabs/UI/LevelSummary.prefab");
        
        if (runAsync) { yield return null; }
        InstantiateIfNotPresent(ref stageTitleUI,"StageTitleUI", "Assets/Prefabs/UI/StageTitleUI.prefab");

        if (runAsync) { yield return null; }
        InstantiateIfNotPresent(ref unlockNotifier,"UnlockNotifier", "Assets/Prefabs/UI/UnlockNotifier.prefab");

        if (runAsync) { yield return null; }
        InstantiateIfNotPresent(ref overlayEffects,"OverlayEffects", "Assets/Prefabs/UI/OverlayEffects.prefab");

        if (runAsync) { yield return null; }
        InstantiateIfNotPresent(ref compass,"Compass", "Assets/Prefabs/UI/Compass.prefab");

        if (runAsync) { yield return null; }
        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/UI/StunRecoverEmote.prefab", 4);

        if (runAsync) { yield return null; }
        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/UI/AlertEmote.prefab", 4);

        if (runAsync) { yield return null; }

        if (runAsync) { 
            Dictionary<string, GameObject> enemyPrefabObjects = Enemy.EnemyPrefabObjects;
        }

        // Both status bars come from the same prefab under different names, so each lookup finds
        // its own object.
        if (playerStatusBars == null) {
            playerStatusBars = new PlayerStatusBar[2];
            playerStatusBars[0] = InstantiateIfNotPresent("PlayerStatusBar1","Assets/Prefabs/UI/PlayerStatusBar.prefab").GetComponent<PlayerStatusBar>();
            playerStatusBars[1] = InstantiateIfNotPresent("PlayerStatusBar2","Assets/Prefabs/UI/PlayerStatusBar.prefab").GetComponent<PlayerStatusBar>();
        }

        if (runAsync) { yield return null; }
        InstantiateIfNotPresent(ref debugMenu,"DebugMenu", "Assets/Prefabs/UI/DebugMenu.prefab");

        secondaryDependenciesLoaded = true;
    }

    /// <summary>
    /// Creates the pooled effect types, each from a prefab path with a fixed pool size, and yields
    /// a frame between pools when runAsync is true. The burn mark and flame ring pools near the
    /// middle are created together with no frame in between.
    /// </summary>
    IEnumerator LoadEffectsPools(bool runAsync = true) {
        PoolManager.CreatePool<DustEmitter>("Assets/Prefabs/Effects/DustEmitter.prefab",20);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<PowerUpEffect>("Assets/Prefabs/Effects/PowerUpEffect.prefab", 10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<OverheadPrompt>(OverheadPrompt.prefabPath, 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<SpawnPortal>(SpawnPortal.prefabPath, 20);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/ReflectEffect.prefab",5);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<StunEffect>("Assets/Prefabs/Effects/StunEffect.prefab", 20);
        if (runAsync) { yield return null; }


        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/SparkleEffect.prefab", 5);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/SparkleAura.prefab", 5);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/HeartEffect.prefab", 2);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ConfettiEffect>("Assets/Prefabs/Effects/ConfettiEffect.prefab",3);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<AnimEffect>("Assets/Prefabs/Effects/LightBeam.prefab", 20);
        if (runAsync) { yield return null; }

        InstantiateIfNotPresent("OverheadNumberPool", "Assets/Prefabs/Effects/OverheadNumberPool.prefab");
        if (runAsync) { yield return null; }

        InstantiateIfNotPresent("CastingCirclePool", "Assets/Prefabs/Effects/CastingCirclePool.prefab");
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<HitSparkEmitter>("Assets/Prefabs/Effects/HitSparkEmitter.prefab", 10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/MetalSparkEmitter.prefab", 2);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/MusicNoteEmitter.prefab", 5);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/MusicNoteBurstEmitter.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/PaperDebrisEmitter.prefab", 2);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<AnimEffect>("Assets/Prefabs/Effects/TeleportEffect.prefab", 5);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<Arcana>("Assets/Prefabs/Items/Arcana.prefab",15);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/MetalDebrisEmitter.prefab", 2);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/ArmorDissipateEffect.prefab", 2);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/GenericSparkEmitter.prefab", 2);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<AttackGeneric>("Assets/Prefabs/AttackGeneric.prefab",60);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/RegenEffect.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/GlassCircleBreakEffect.prefab", 2);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/GlassBreakEffect.prefab", 2);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/GlassBreakEffectLarge.prefab", 2);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<WoodBreakEffect>("Assets/Prefabs/Effects/WoodBreakEffect.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<AirWalkEmitter>("Assets/Prefabs/Effects/AirWalkEmitter.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<FloorCrackEffect>("Assets/Prefabs/Effects/FloorCrackEffect.prefab", 18);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<FloorCrackEmitter>("Assets/Prefabs/Effects/Earth/FloorCrackEmitter.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<EmoteEmitter>("Assets/Prefabs/Effects/UI/EmoteEmitter.prefab", 1);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<VinePull>("Assets/Prefabs/AreaEffects/VinePull.prefab", 20);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Earth/ThornEmitter.prefab", 2);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/IceFloorBurst.prefab", 10);
        if (runAsync) { yield return null; }


        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/SnowEmitter.prefab", 10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Ice/IcicleBreakEffect.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Ice/IcicleFloorBreakEffect.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/SnowDebrisEmitter.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/WaterExplosion.prefab",5);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/BubblePopEffect.prefab", 5);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<WaterHitEffect>("Assets/Prefabs/Effects/WaterHitEffect.prefab",10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<WaterDropEmitter>("Assets/Prefabs/Effects/WaterDropEmitter.prefab", 10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Water/WaterRingEffect.prefab", 2);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<TrailEmitter>("Assets/Prefabs/Effects/WaterDropTrailEmitter.prefab", 5);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<IcicleFormEffect>("Assets/Prefabs/Effects/IcicleFormEffect.prefab", 10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<BlizzardIcicle>("Assets/Prefabs/Effects/Ice/BlizzardIcicle.prefab", 60);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<FrozenOverlay>("Assets/Prefabs/Effects/Ice/FrozenOverlay.prefab", 30);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Water/WaterFormEffect.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<AnimEffect>("Assets/Prefabs/Effects/Water/WaterBombExplosion.prefab", 6);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Water/WaterTwirlFormEffect.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Water/WaterHitSmallEffect.prefab", 4);
        if (runAsync) { yield return null; }


        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/SmokeEmitter.prefab", 10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/SmokeSmallEmitter.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<FireBurst>(FireBurst.prefabPath, 10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<SmallFireballExplosion>("Assets/Prefabs/Effects/SmallFireballExplosion.prefab",5);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/BurnMarkLargeEmitter.prefab", 4);
        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/BurnMarkMedEmitter.prefab", 4);
        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/BurnMarkSmallEmitter.prefab", 4);
        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/BurnMarkXSmallEmitter.prefab", 4);

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/AreaEffects/FlameRing.prefab", 6);
        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/AreaEffects/FlameRingFloor.prefab", 4);
        PoolManager.CreatePool<MeteorStrike>("Assets/Prefabs/AreaEffects/MeteorStrike.prefab",18);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Fire/FlameCircleBurstEmitter.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Fire/FloorFlameBurstEffect.prefab", 1);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<FireExplosion>("Assets/Prefabs/Effects/FireExplosion.prefab", 20);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<FireExplosionEffect>("Assets/Prefabs/Effects/Fire/FireExplosionEffect.prefab", 10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<VortexParticleEffect>("Assets/Prefabs/Effects/Fire/FireVortexEffect.prefab", 20);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Fire/FlameGeiser.prefab", 6);
        if (runAsync) { yield return null; }


        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/TallGrassEmitter.prefab", 5);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/EarthJumpPlatformEmitter.prefab", 3);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/RockFormEffect.prefab", 10);
        if (runAsync) { yield return null; }


        PoolManager.CreatePool<RockDebrisEmitter>("Assets/Prefabs/Effects/RockDebrisEmitter.prefab", 10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<RockMedDebrisEmitter>("Assets/Prefabs/Effects/RockMedDebrisEmitter.prefab", 10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<LeafEmitter>("Assets/Prefabs/Effects/FallingLeafEmitter.prefab", 5);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<LeafEmitter>("Assets/Prefabs/Effects/FallingLeafBurstEmitter.prefab", 5);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<RockBurstDirectionalEffect>("Assets/Prefabs/Effects/Earth/RockBurstDirectionalEffect.prefab", 10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<SectionedTrailEmitter>("Assets/Prefabs/Effects/Earth/FloorRift.prefab", 30);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Earth/VineArc.prefab", 24);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Earth/EarthWaveEffect.prefab", 10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Earth/FloorCrater.prefab", 10);
        if (runAsync) { yield return null; }


        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Earth/FloorCraterMed.prefab", 6);
        if (runAsync) { yield return null; }


        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Earth/FloorCraterLarge.prefab", 6);
        if (runAsync) { yield return null; }


        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Earth/FloorCraterSmall.prefab", 3);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<PoisonCircle>("Assets/Prefabs/Effects/Earth/PoisonCircle.prefab", 16);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Lightning/LightningAuraEffect.prefab", 20);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Lightning/LightningHitEffect.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Lightning/LightningHitEffectLarge.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Lightning/LightningChargeEffect.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<SectionedTrailEmitter>("Assets/Prefabs/Effects/Lightning/LightningSectionedTrail.prefab", 10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<SectionedTrailEmitter>("Assets/Prefabs/Effects/Lightning/LightningCompactTrail.prefab", 10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<LightningBlastEffect>("Assets/Prefabs/Effects/Lightning/LightningBlastEffect.prefab", 4);
        if (runAsync) { yield return null; }


        PoolManager.CreatePool<SectionedTrailEmitter>("Assets/Prefabs/Effects/Lightning/LightningLine.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Lightning/LightningTip.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Lightning/LightningField.prefab", 10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Lightning/LightningStart.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<DashAirBurst>("Assets/Prefabs/Effects/DashAirBurst.prefab", 20);
        if (runAsync) { yield return null; }


        PoolManager.CreatePool<SectionedTrailEmitter>("Assets/Prefabs/Effects/Air/WindTrail.prefab", 10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/WindWallHitEffect.prefab", 6);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/WindBallEffect.prefab", 12);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/WindBallSmallEffect.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/WindBurstEffect.prefab", 8);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/WindDrillEffect.prefab", 10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/WindCuttingBallEffect.prefab", 8);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/WindTwirlEffect.prefab", 16);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/WindTwirlSmallEffect.prefab", 8);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/WindSwirlMed.prefab", 40);
        if (runAsync) { yield return null; }


        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/AirSpinnerBurst.prefab", 8);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/SpinningAirBurst.prefab", 12);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/AirWaveShockwave.prefab", 10);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/AirVortex.prefab", 8);
        if (runAsync) { yield return null; }


        PoolManager.CreatePool<LocalSyncParticleEffect>("Assets/Prefabs/Effects/Air/WindRailEffect.prefab", 10);
        if (runAsync) { yield return null; }


        PoolManager.CreatePool < ParticleEffect >("Assets/Prefabs/Effects/Air/SpinningCircleBurst.prefab", 5);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/Air/MiniTornadoEffect.prefab", 8);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<DustSuctionEffect>("Assets/Prefabs/Effects/Air/DustSuctionEffect.prefab", 5);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/ChaosLaserImpactEffect.prefab", 8);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/ChaosLaserShootEffect.prefab", 8);
        if (runAsync) { yield return null; }

        // Chaos Charging Effect
        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/ChaosChargeEffect.prefab", 20);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/ChaosBlobChargeEffect.prefab", 20);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<SectionedTrailEmitter>("Assets/Prefabs/Effects/ChaosLightningTrail.prefab", 15);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/ChaosLightningBurst.prefab", 5);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<SectionedTrailEmitter>("Assets/Prefabs/Effects/ChaosWireTrail.prefab", 15);
        if (runAsync) { yield return null; }


        PoolManager.CreatePool<CursedAura>("Assets/Prefabs/Effects/CursedAura.prefab", 7);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/CursedAuraBurstEffect.prefab", 2);
        if (runAsync) { yield return null; }


        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/BlobEffect.prefab", 4);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<AnimEffect>("Assets/Prefabs/Effects/ChaosPortal.prefab", 20);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<MiniBossAura>("Assets/Prefabs/Effects/MiniBossAura.prefab", 4);
        if (runAsync) { yield return null; }


        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/AreaEffects/ChaosSwordStraight.prefab", 3);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/AreaEffects/ChaosSwordRight.prefab", 3);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/AreaEffects/ChaosSwordLeft.prefab", 3);
        if (runAsync) { yield return null; }

        PoolManager.CreatePool<ParticleEffect>("Assets/Prefabs/Effects/ChaosGeiser.prefab", 4);
        if (runAsync) { yield return null; }

        effectsPoolsLoaded = true;
    }

    /// <summary>
    /// Data is loaded before the core prefabs are built. Only the TitleScreen and InitialLoad
    /// scenes spread the remaining loading over frames; in any other scene both coroutines run to
    /// completion within this call, so every pool and prefab exists before Awake returns.
    /// </summary>
    void InitializeScene() {
        GameDataManager.LoadInitial(true);

        LoadCoreDependencies();

        bool runAsync = true;
        if (Application.loadedLevelName != "TitleScreen" &&
            Application.loadedLevelName != "InitialLoad") {
            runAsync = false;
        }

        StartCoroutine(LoadSecondaryDependencies(runAsync));
        StartCoroutine(LoadEffectsPools(runAsync));
    }
    #endregion


    #region Other Methods
    /// <summary>
    /// True sets "Paused" as each player's default state, false sets "Idle", and each player is
    /// switched to that state unless the current state name contains "Dead". The equip menu is
    /// blocked while paused. Null entries are skipped.
    /// </summary>
    public static void PauseAllPlayers(bool state = true) {
        if (state) {
            foreach (Player curPlayer in activePlayers) {
                if (curPlayer == null) { continue; }

                curPlayer.lowerHUD.SetEquipMenuAllowed(false);

                curPlayer.fsm.defaultStateName = "Paused"; 
                if (!curPlayer.fsm.currentStateName.Contains("Dead")) {
                    curPlayer.fsm.ChangeState("Paused");
                }
            }
        }
        else {
            foreach (Player curPlayer in activePlayers) {
                if (curPlayer == null) { continue; }

                curPlayer.lowerHUD.SetEquipMenuAllowed(true);

                curPlayer.fsm.defaultStateName = "Idle";
                if (!curPlayer.fsm.currentStateName.Contains("Dead")) {
                    curPlayer.fsm.ChangeState("Idle");
                }
            }
        }

    }

    /// <summary>
    /// True as soon as one active player's state name contains "Dead"; with no players it returns
    /// false.
    /// </summary>
    public static bool PlayerIsDead() {
        if (activePlayers.Length == 0) { return false; }

        foreach (var curPlayer in activePlayers) {
            if (curPlayer.fsm.currentStateName.Contains("Dead")) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True only when every active player is in a "Dead" state and none holds a resurrect item;
    /// with no players it returns false. For example, two dead players where one holds a resurrect
    /// item give false.
    /// </summary>
    public static bool AllPlayersDead() {
        if (activePlayers.Length == 0) { return false; }

        foreach (var curPlayer in activePlayers) {
            if (
                !curPlayer.fsm.currentStateName.Contains("Dead") ||
                curPlayer.inventory.GetResurrectItem() != null
            ) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Counts the active players whose state name does not contain "Dead".
    /// </summary>
    public static int GetAlivePlayerCount() {
        int playerCount = 0;

        foreach (var curPlayer in activePlayers) {
            if (!curPlayer.fsm.currentStateName.Contains("Dead")) {
                playerCount += 1;
            }
        }

        return playerCount;
    }

    /// <summary>
    /// Averages the camera lock positions of living players. With bosses present, the player count
    /// and sum are doubled before boss positions are added, so each living player weighs twice as
    /// much as each boss. For example, one player at 0 and one boss at 6 on x gives (0 + 6) / 3 =
    /// 2. With no living players and no bosses it returns Vector3.zero.
    /// </summary>
    public static Vector3 GetPlayerPositionAverage() {
        Vector3 avgPosition = Vector3.zero;

        int playerCount = 0;
        foreach (var curPlayer in activePlayers) {
            if (curPlayer.fsm.currentStateName.Contains("Dead")) { continue; }

            playerCount++;
            avgPosition += curPlayer.cameraLockTransform.position;
        }

        if(bosses.Count > 0) {
            playerCount *= 2;
            avgPosition *= 2f;

            foreach(var boss in bosses) {
                // Entries of destroyed bosses are skipped and do not add to the count.
                if(boss == null) { continue; }
                playerCount++;
                avgPosition += boss.transform.position;
            }
        }

        return (playerCount == 0) ? Vector3.zero : avgPosition / playerCount;
    }
    #endregion

    #region Event Handling
    /// <summary>
    /// Does nothing when there are no players. On regaining focus it only cancels a pause still
    /// queued from loading. On losing focus while unpaused it pauses at once, or queues the pause
    /// if the loading screen is up.
    /// </summary>
    void HandleLostFocus(bool hasFocus) {
        // Checking to make sure this code only runs in game scene
        if (activePlayers.Length == 0) { return; }

        if (hasFocus) {
            // Pass through the condition below if the player focused back
            // in before the pause was done
            if (loadingPauseQueued) {
                loadingPauseQueued = false;
                return;
            }
        }
        else {
            // Not sure if its best to pause if player loses focus
            // while loading or to just cancel everything cause if the player
            // leaves for a long time the game will hang too long on the
            // loading screen, however if executing this code while
            // loading just down here, it breaks a few things like not being
            // able to pause before the loading screen is gone
            if (!GameUI.pauseMenu.paused) {
                // Queue pause throughout just in case, trying to execute
                // toggle function while not fully loaded can mess stuff up
                if (!LoadingScreen.loading) {
                    GameUI.TogglePause();
                }
                else {
                    loadingPauseQueued = true;
                    UnityEngine.Debug.Log("loading queued");
                }
            }
        }
    }

    /// <summary>
    /// A zero m_bActive starts the resolution refresh on the singleton instance.
    /// </summary>
    private void OnGameOverlayActivated(GameOverlayActivated_t pCallback) {
        // Game Overlay is closed
        if (pCallback.m_bActive == 0) {
            // Fix for the menus and loading UI no longer taking full screen after 
            // closing the steam overlay in certain screen rez configs, as well
            // as any other graphical issues that are supposed to get fixed
            // from closing out the overlay
            Instance.StartCoroutine(DelayedOverlayFix());
        }
    }

    /// <summary>
    /// After 0.25 seconds of scaled time, applies the current width, height and fullscreen mode
    /// again.
    /// </summary>
    IEnumerator DelayedOverlayFix() {
        yield return new WaitForSeconds(0.25f);
        Screen.SetResolution(Screen.width, Screen.height, Screen.fullScreen);
    }
    #endregion

}
