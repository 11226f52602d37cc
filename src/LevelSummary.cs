/*
 * Shows the end-of-level score screen and, once the player confirms, loads the next level. A
 * single persistent instance finds its UI children once in Initialize, registers their texts with
 * TextManager, and stays hidden until Activate. Activate pauses time and players, fills every text
 * through SetValues and plays an animation chosen by stage. SetValues also scores each player,
 * decides the co-op winner and hands out win tokens through RunData. Update waits one frame and a
 * button delay before a Confirm release calls Deactivate, which unpauses time, resets the timers
 * and loads the stored level. In two-player co-op, Update also spawns the winner's crown after a
 * short delay.
 */
using Rewired;
using UnityEngine;
using System;
using UnityEngine.UI;

public class LevelSummary : TimeScaleIndependentUpdate
{
    /// <summary>
    /// Holds one player's column of texts and its crown animator. Initialize fills index 0 from
    /// P1StatNumbers and index 1 from P2StatNumbers, and SetValues indexes the array by playerID.
    /// </summary>
    public class PlayerStatRef
    {
        public Text buildName;
        public Text baseStat;
        public Text pvpStat;
        public Text totalStat;
        public Animator crownAnim;
    }

    static LevelSummary instance = null;
    public static LevelSummary Instance { get { return instance; } }

    /// <summary>
    /// Only the first instance is kept: a later copy destroys its own GameObject and returns before
    /// Initialize, so the existing summary and its registered texts stay in use across scenes.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;

        Initialize();

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Returns the screen to its idle state. Initialize and Deactivate both call it, so each
    /// Activate starts with the full 1.5 s button delay, the 0.5 s crown delay and the first-frame
    /// skip still pending.
    /// </summary>
    void Reset()
    {
        activated = false;

        buttonDelayTimer = buttonDelay;

        frameSkipped = false;


        crownAnimPlayed = false;
        crownDelayTimer = crownDelay;
    }

    Text titleText;
    Text timeValue;
    Text mapValue;
    Text goldValue;
    Text platValue;
    Animator anim;
    /// <summary>
    /// Set by Activate and cleared by Reset; Update does nothing while it is false.
    /// </summary>
    [HideInInspector]
    public bool activated = false;

    bool frameSkipped = false;

    float buttonDelay;
    float buttonDelayTimer;

    float crownDelay;
    float crownDelayTimer;
    bool crownAnimPlayed;

    string nextLevelName;

    Action playIdle;

    Image continueImage;

    PlayerStatRef[] playerStatRefs;

    Player currentPlayer;
    int currentPlayerID;

    GameObject p1StatsObj;
    GameObject p2StatsObj;
    GameObject pvpStatsObj;

    /// <summary>
    /// Co-op result from SetValues: 1 when player 1's total is higher, -1 when player 2's is, 0 on
    /// a tie. Update reads it to place crowns and DetermineWinner reads it to give win tokens.
    /// </summary>
    public int player1Wins;
    bool showPvpStat;
    int pvpWinnerID;

    /// <summary>
    /// Scoring constants for SetValues: the PvP winner's flat bonus, the maximum health and gold
    /// bonuses, and the points per defeated enemy.
    /// </summary>
    int pvpPointAmount = 500;
    int healthBonusAmount = 500;
    int goldBonusAmount = 500;
    int enemiesDefeatedMulti = 25;

    /// <summary>
    /// Every lookup assumes the child names shown here exist; a missing child throws during Awake.
    /// Texts registered with an empty key get their content from SetValues, while the others are
    /// registered under a levelSummary key.
    /// </summary>
    void Initialize()
    {
        titleText = transform.Find("TitleText").gameObject.GetComponent<Text>();

        timeValue = transform.Find("SideStats/Time/Value").gameObject.GetComponent<Text>();
        mapValue = transform.Find("SideStats/Map/Value").gameObject.GetComponent<Text>();
        goldValue = transform.Find("SideStats/Gold/Value").gameObject.GetComponent<Text>();
        platValue = transform.Find("SideStats/Plat/Value").gameObject.GetComponent<Text>();

        // Exactly two slots, so SetValues can only index player IDs 0 and 1.
        playerStatRefs = new PlayerStatRef[]
        {
            new PlayerStatRef(), new PlayerStatRef()
        };

        p1StatsObj = transform.Find("P1StatNumbers").gameObject;
        p2StatsObj = transform.Find("P2StatNumbers").gameObject;

        playerStatRefs[0].buildName = p1StatsObj.transform.Find("Title").GetComponent<Text>();
        playerStatRefs[0].baseStat = p1StatsObj.transform.Find("Value").GetComponent<Text>();
        playerStatRefs[0].pvpStat = p1StatsObj.transform.Find("ValuePvp").GetComponent<Text>();
        playerStatRefs[0].totalStat = p1StatsObj.transform.Find("ValueTotal").GetComponent<Text>();
        playerStatRefs[0].crownAnim = p1StatsObj.transform.Find("Crown").GetComponent<Animator>();

        playerStatRefs[1].buildName = p2StatsObj.transform.Find("Title").GetComponent<Text>();
        playerStatRefs[1].baseStat = p2StatsObj.transform.Find("Value").GetComponent<Text>();
        playerStatRefs[1].pvpStat = p2StatsObj.transform.Find("ValuePvp").GetComponent<Text>();
        playerStatRefs[1].totalStat = p2StatsObj.transform.Find("ValueTotal").GetComponent<Text>();
        playerStatRefs[1].crownAnim = p2StatsObj.transform.Find("Crown").GetComponent<Animator>();

        pvpStatsObj = transform.Find("StatTexts/ValuePvp").gameObject;

        anim = GetComponent<Animator>();

        // The delays must be set before Reset, which copies them into the countdown timers;
        // otherwise the timers would start at zero.
        buttonDelay = 1.5f;
        crownDelay = 0.5f;

        playIdle = PlayIdleAnim;

        Reset();

        continueImage = transform.Find("Continue/Icon").GetComponent<Image>();

        TextManager.AddUIRef(string.Empty, titleText);
        TextManager.AddUIRef(string.Empty, timeValue);
        TextManager.AddUIRef(string.Empty, mapValue);
        TextManager.AddUIRef(string.Empty, goldValue);
        TextManager.AddUIRef(string.Empty, platValue);
        TextManager.AddUIRef(string.Empty, playerStatRefs[0].buildName);
        TextManager.AddUIRef(string.Empty, playerStatRefs[0].baseStat);
        TextManager.AddUIRef(string.Empty, playerStatRefs[0].pvpStat);
        TextManager.AddUIRef(string.Empty, playerStatRefs[0].totalStat);
        TextManager.AddUIRef(string.Empty, playerStatRefs[1].buildName);
        TextManager.AddUIRef(string.Empty, playerStatRefs[1].baseStat);
        TextManager.AddUIRef(string.Empty, playerStatRefs[1].pvpStat);
        TextManager.AddUIRef(string.Empty, playerStatRefs[1].totalStat);
        TextManager.AddUIRef("levelSummary-time", transform.Find("SideStats/Time/Title").GetComponent<Text>());
        TextManager.AddUIRef("levelSummary-map", transform.Find("SideStats/Map/Title").GetComponent<Text>());
        TextManager.AddUIRef("levelSummary-gold", transform.Find("SideStats/Gold/Title").GetComponent<Text>());
        TextManager.AddUIRef("levelSummary-plat", transform.Find("SideStats/Plat/Title").GetComponent<Text>());
        TextManager.AddUIRef("levelSummary-statsTitle", transform.Find("StatTexts/Title").GetComponent<Text>());
        TextManager.AddUIRef("levelSummary-statsValue", transform.Find("StatTexts/Value").GetComponent<Text>());
        TextManager.AddUIRef("levelSummary-statsValuePvp", transform.Find("StatTexts/ValuePvp").GetComponent<Text>());
        TextManager.AddUIRef("levelSummary-statsValueTotal", transform.Find("StatTexts/ValueTotal").GetComponent<Text>());
        TextManager.AddUIRef("levelSummary-continue", transform.Find("Continue/Text").GetComponent<Text>());

        // Starts hidden; Activate is the only place in this class that shows it.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Called with the scene name to load after the summary. An open pause menu is toggled closed
    /// first, then time is paused. SetValues runs before the object becomes active, so no stale
    /// numbers are shown.
    /// </summary>
    public void Activate(string nextLevel)
    {
        if (GameUI.pauseMenu != null && GameUI.pauseMenu.paused)
            GameUI.TogglePause();

        TimeScaleController.Pause(true);

        nextLevelName = nextLevel;

        SetValues(GameController.levelTime, Minimap.RevealedPercentage, GameController.levelGold, GameController.levelPlat);

        activated = true;

        gameObject.SetActive(true);

        GameController.PauseAllPlayers(true);

        // The continue icon follows the input scheme of the first active player only, so at least
        // one active player is required here.
        continueImage.sprite = GameUI.GetInputSprite(GameController.activePlayers[0].inputDevice.inputScheme, "Confirm");

        // Boss scenes go straight to the level-4 idle state. Otherwise a stageCount of 1, 2 or 3
        // plays the transition to the next marker, e.g. 2 plays Level2To3, and any other value
        // plays Idle.
        if (Application.loadedLevelName.Contains("Boss"))
        {
            anim.Play("IdleLevel4");
        }
        else
        {
            switch (GameController.stageCount)
            {
                case 1:
                    anim.Play("Level1To2");
                    break;
                case 2:
                    anim.Play("Level2To3");
                    break;
                case 3:
                    anim.Play("Level3To4");
                    break;
                default:
                    anim.Play("Idle");
                    break;
            }
        }
    }

    /// <summary>
    /// Picks the idle state that matches the end of the transition Activate chose for the same
    /// stageCount, e.g. 2 gives IdleLevel3 after Level2To3. It is stored in the playIdle delegate.
    /// </summary>
    void PlayIdleAnim()
    {
        switch (GameController.stageCount)
        {
            case 1:
                anim.Play("IdleLevel2");
                break;
            case 2:
                anim.Play("IdleLevel3");
                break;
            case 3:
                anim.Play("IdleLevel4");
                break;
            default:
                anim.Play("Idle");
                break;
        }
    }

    /// <summary>
    /// Timers are counted down with the inherited deltaTime field rather than Time.deltaTime.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        if (activated)
        {
            // The first update after activation only sets the flag, so neither timer advances on
            // the frame the screen appears.
            if (!frameSkipped)
            {
                frameSkipped = true;
                return;
            }
            // Confirm is ignored until the 1.5 s button delay has run out; after that, a button
            // release from any device triggers Deactivate.
            if (buttonDelayTimer > 0)
            {
                buttonDelayTimer -= deltaTime;
            }
            else
            {
               if  (InputController.GetAnyDeviceButtonUp("Confirm") != null)
                {
                    Deactivate();
                    buttonDelayTimer = buttonDelay;
                }
            }

            // The crown appears once, 0.5 s in, and only in two-player co-op. player1Wins picks
            // player 1, player 2, or both on a tie.
            if (GameController.coopOn && GameController.activePlayers.Length == 2 && !crownAnimPlayed)
            {
                if (crownDelayTimer > 0)
                {
                    crownDelayTimer -= deltaTime;
                }
                else
                {
                    if (player1Wins == 1)
                    {
                        playerStatRefs[0].crownAnim.Play("CrownSpawn");
                    }
                    else if (player1Wins == -1)
                    {
                        playerStatRefs[1].crownAnim.Play("CrownSpawn");
                    }
                    else
                    {
                        playerStatRefs[0].crownAnim.Play("CrownSpawn");
                        playerStatRefs[1].crownAnim.Play("CrownSpawn");
                    }

                    crownAnimPlayed = true;
                }
            }
        }
    }

    /// <summary>
    /// Time is unpaused and state is reset before LoadLevel; OnLevelWasLoaded hides the object
    /// afterwards.
    /// </summary>
    void Deactivate()
    {
        TimeScaleController.Pause(false);

        Reset();

        GameController.LoadLevel(nextLevelName);
    }

    /// <summary>
    /// Gives RunData win tokens using the player1Wins convention: 1 rewards index 0, -1 rewards
    /// index 1, and a tie rewards both.
    /// </summary>
    void DetermineWinner(int winnerValue)
    {
        if (winnerValue == 1)
        {
            RunData.GiveWinToken(0);
        }
        else if (winnerValue == -1)
        {
            RunData.GiveWinToken(1);
        }
        else
        {
            RunData.GiveWinToken(0);
            RunData.GiveWinToken(1);
        }
    }

    /// <summary>
    /// Fills the side stats and scores every active player. The per-player arrays are indexed by
    /// playerID, not by loop position.
    /// </summary>
    void SetValues(float givenTime, string givenMap, int givenGold, int givenPlat)
    {
        timeValue.text = Globals.TimeToString(givenTime);
        // Shows the revealed-map percentage only while the minimap is active; otherwise it shows a
        // dash placeholder.
        mapValue.text = GameController.minimap.IsActive() ? givenMap : "--";
        goldValue.text = givenGold.ToString();
        platValue.text = givenPlat.ToString();

        // The PvP column appears only in co-op on scenes whose name contains BossLevel.
        // pvpWinnerID is refreshed only then, and every later read of it is guarded by
        // showPvpStat.
        showPvpStat = Application.loadedLevelName.Contains("BossLevel") && GameController.coopOn;
        pvpStatsObj.SetActive(showPvpStat);
        if (showPvpStat)
        {
            pvpWinnerID = RunData.GetPvpWinnerID();
        }

        int[] enemiesDefeatedBonus = new int[2] { 0, 0 };
        int[] healthBonus = new int[2] { 0, 0 };
        int[] goldBonus = new int[2] { 0, 0 };
        int[] statBonus = new int[2] { 0, 0 };
        int[] totalStat = new int[2] { 0, 0 };

        int numPlayers = GameController.activePlayers.Length;

        // Total coins spent by all players, used as the divisor of the gold bonus. It is raised to
        // 1 when nobody spent anything, which avoids dividing by zero and gives each player the
        // full 500.
        int gildedCoin = 0;
        foreach (Player player in GameController.activePlayers)
        {
            gildedCoin += player.stats.GetStatValue(PlayerEndStats.Stat.Spent);
        }
        if (gildedCoin == 0)
            gildedCoin = 1;

        foreach (Player player in GameController.activePlayers)
        {
            currentPlayerID = player.playerID;

            // Score parts: basic plus spell stat; 25 points per enemy; a health bonus that drops
            // from 500 as damage taken nears the modified health value, clamped at 0; and a gold
            // bonus based on each player's share of spending. Example: spends of 30 and 10 total
            // 40, so player 0 gets ceil(500 × (1 − 0.75)) = 125 and player 1 gets 375. A lone
            // player who spent anything gets 0.
            statBonus[currentPlayerID] = player.stats.GetStatValue(PlayerEndStats.Stat.Basic) + player.stats.GetStatValue(PlayerEndStats.Stat.Spell);
            enemiesDefeatedBonus[currentPlayerID] = player.stats.GetStatValue(PlayerEndStats.Stat.Enemies) * enemiesDefeatedMulti;
            healthBonus[currentPlayerID] = Mathf.Max(0, Mathf.CeilToInt(healthBonusAmount * (1 - (player.stats.GetStatValue(PlayerEndStats.Stat.Taken) / player.health.healthStat.ModifiedValue))));
            goldBonus[currentPlayerID] = Mathf.CeilToInt(goldBonusAmount * (1 - (player.stats.GetStatValue(PlayerEndStats.Stat.Spent) / (float)gildedCoin)));

            // The total adds the 500 PvP bonus only for the PvP winner and is never below 0.
            totalStat[currentPlayerID] = Mathf.Max(0, statBonus[currentPlayerID] +
                                                      enemiesDefeatedBonus[currentPlayerID] +
                                                      healthBonus[currentPlayerID] +
                                                      goldBonus[currentPlayerID] +
                                                      (showPvpStat && pvpWinnerID == currentPlayerID ? pvpPointAmount : 0));
        }

        // Two-player co-op picks the winner by total and shows player 2's column; a tie leaves
        // player1Wins at 0. DetermineWinner runs once per SetValues, so each Activate hands out
        // tokens once. Any other case hides the second column.
        if (GameController.coopOn && numPlayers == 2)
        {
            player1Wins = 0;
            if (totalStat[0] < totalStat[1])
            {
                player1Wins = -1;
            }
            else if (totalStat[0] > totalStat[1])
            {
                player1Wins = 1;
            }
            DetermineWinner(player1Wins);
            p2StatsObj.SetActive(true);
        }
        else
        {
            p2StatsObj.SetActive(false);
        }

        for (int i = 0; i < numPlayers; ++i)
        {
            currentPlayer = GameController.activePlayers[i];
            currentPlayerID = currentPlayer.playerID;
            // Each column is filled for the player's own ID, so with one player only column 0 is
            // written. The name key ends in 0 for ID 0 and in 1 for any other ID.
            playerStatRefs[currentPlayerID].buildName.text = TextManager.GetUIText("playerName-" + (currentPlayerID == 0 ? "0" : "1"));
            // Five lines: basic, spell, enemy bonus with kill count, health bonus with damage
            // taken, and gold bonus with coins spent.
            playerStatRefs[currentPlayerID].baseStat.text = string.Concat(currentPlayer.stats.GetStatValue(PlayerEndStats.Stat.Basic),
                                                                            '\n',
                                                                            currentPlayer.stats.GetStatValue(PlayerEndStats.Stat.Spell),
                                                                            '\n',
                                                                            enemiesDefeatedBonus[currentPlayerID],
                                                                            " (",
                                                                            currentPlayer.stats.GetStatValue(PlayerEndStats.Stat.Enemies),
                                                                            ')',
                                                                            '\n',
                                                                            healthBonus[currentPlayerID],
                                                                            " (",
                                                                            currentPlayer.stats.GetStatValue(PlayerEndStats.Stat.Taken),
                                                                            ')',
                                                                            '\n',
                                                                            goldBonus[currentPlayerID],
                                                                            " (",
                                                                            currentPlayer.stats.GetStatValue(PlayerEndStats.Stat.Spent),
                                                                            ')');
            // The PvP line shows 500 for the winner and a dash for the other player, and stays
            // empty outside PvP summaries.
            playerStatRefs[currentPlayerID].pvpStat.text = showPvpStat ? (pvpWinnerID == currentPlayerID ? pvpPointAmount.ToString() : "--") : string.Empty;
            playerStatRefs[currentPlayerID].totalStat.text = totalStat[currentPlayerID].ToString();
        }

        // Boss scenes use the boss prefix and suffix; other scenes insert the current stage string
        // between the standard ones.
        titleText.text = Application.loadedLevelName.Contains("Boss") ?
                              TextManager.GetUIText("levelSummary-titlePrefixBoss") + " " + TextManager.GetUIText("levelSummary-titleSuffixBoss") :
                              TextManager.GetUIText("levelSummary-titlePrefixStandard") + " " + GameController.CurrentStageStr + " " + TextManager.GetUIText("levelSummary-titleSuffixStandard");
    }

    /// <summary>
    /// Hides the screen on every scene load, which is how it disappears after the LoadLevel in
    /// Deactivate.
    /// </summary>
    void OnLevelWasLoaded(int level)
    {
        gameObject.SetActive(false);
    }
}
