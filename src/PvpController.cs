/*
 * Runs a two-player arena match in rounds, using the room named by the static selectedRoomName to
 * choose the layout, lighting and one set of stat buffs. Update moves through phases using three
 * flags: playersReady, matchInProgress and matchOver. First it waits until both players are alive
 * and standing on this object's trigger, then runs StartBattle. During the fight it drops skills
 * every few seconds at rotating locations, and when a player dies it runs MatchOver once.
 * MatchOver scores the round and either resets for the next round or, once someone has a majority
 * of wins, asks for Confirm or Cancel. In every phase, players who fall are given a random respawn
 * point.
 */
using UnityEngine;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using Chaos;
using UnityEngine.UI;

public class PvpController: MonoBehaviour
{
    private Player playerCheck;
    /// <summary>
    /// Indexed by playerID, so only IDs 0 to numberOfPlayers-1 fit.
    /// </summary>
    private bool[] playerReadyCheck; // both players (two indexes) check if both in allythreshold
    /// <summary>
    /// False during the pre-fight wait and after ResetStage. Set true when a round starts.
    /// </summary>
    private bool playersReady;
    /// <summary>
    /// Stays true across rounds so later rounds start without the ready check. Cleared only when
    /// MatchOver gets past the round-reset branch.
    /// </summary>
    private bool matchInProgress;
    /// <summary>
    /// Keeps MatchOver from starting more than once per round. ResetStage clears it.
    /// </summary>
    private bool matchOver;
    /// <summary>
    /// True while that player is in a Fall state, so a respawn point is picked only once per fall.
    /// </summary>
    private bool[] playerFallCheck;
    public enum PvPMode
    {
        Round,

    }
    public PvPMode pvpMode;

    /// <summary>
    /// Any name not found among the rooms is replaced by "DefaultRoom" in SetStageLayout.
    /// Substrings of the name also pick the room buffs.
    /// </summary>
    public static string selectedRoomName = string.Empty; // to be set prior to this being initialized.

    private List<Vector3> respawnLocations; // moving into respawnLocation after a fall.
    private List<Vector3> skillSpawnLocations;
    private int skillSpawnStopwatchID;
    private int skillSpawnLocIndex; // random location generation for skills no to be spawn in same place
    private int skillSpawnLocCount;

    public static float pvpOverdriveIncrementModifier = 0f;

    private int numberOfPlayers = 2;
    private int[] playerWinCounts;
    private Transform[] winCountTransform;
    private GameObject winCountTokenPrefab;

    private float skillSpawnTime = 5f;
    private ChaosQuickStopwatch resetSkillStopwatch = new ChaosQuickStopwatch(60f);

    private int roundCounter;
    /// <summary>
    /// A player wins the match at (int)(maxRoundCount * 0.5 + 1) round wins: 5 gives 3, 4 gives 3,
    /// 6 gives 4.
    /// </summary>
    public int maxRoundCount = 5;

    private GameObject buttonPrompts;
    private Image confirmImage;
    private Image cancelImage;

    private Vector3 p1StartPos;
    private Vector3 p2StartPos;

    /// <summary>
    /// Set only when the match is decided with a round winner. MatchOver consumes it once to show
    /// the restart prompt.
    /// </summary>
    private bool requestRestartConfirmation;

    private static readonly string PvpModID = "PVPRoomModID";

    private Room selectedRoom;
    private Dictionary<string, GameObject> availableRoomDict = null;

    public Light stageLight;
    public AirStageCameraEffects airStageEffects;
    public LightningStageCameraEffects lightStageEffects;

    // Buffs after choosing arena
    private bool applyAirRoomBuffs = false;
    /// <summary>
    /// All room mods share PvpModID as their identifier. The air room applies -0.5 multiplicative
    /// to every "cooldown" stat and +0.4 to move speed.
    /// </summary>
    private NumVarStatMod airCDMod = new NumVarStatMod(PvpModID, -0.5f, 10, VarStatModType.Multiplicative, false);
    private NumVarStatMod airMoveMod = new NumVarStatMod(PvpModID, 0.4f, 10, VarStatModType.Multiplicative, false);

    private bool applyEarthRoomBuffs = false;
    /// <summary>
    /// The earth room scales the hit stun modifier stat by -0.9.
    /// </summary>
    private NumVarStatMod earthStunMod = new NumVarStatMod(PvpModID, -0.9f, 10, VarStatModType.Multiplicative, false);

    private bool applyFireRoomBuffs = false;
    /// <summary>
    /// The fire room scales the damage taken stat by +1.
    /// </summary>
    private NumVarStatMod fireDmgMod = new NumVarStatMod(PvpModID, 1f, 10, VarStatModType.Multiplicative, false);

    private bool forceEmpowerDrop = false;
    private float empoweredRate = 0.25f;
    private string droppedSkillID;
    /// <summary>
    /// Rolled again on every read. It is always true in a room whose name contains "Lightning";
    /// otherwise Random.value &lt; 0.25 makes it true about one read in four.
    /// </summary>
    private bool DroppedEmpowered
    {
        get
        {
            return forceEmpowerDrop || Random.value < empoweredRate;
        }
    }

    /// <summary>
    /// True only when every slot from 0 to numberOfPlayers-1 has been marked by OnTriggerStay2D.
    /// </summary>
    private bool BothPlayersReady
    {
        get
        {
            for(int i = 0; i < numberOfPlayers; i++)
            {
                if (!playerReadyCheck[i]) { return false; }
            }
            return true;
        }
    }

    /// <summary>
    /// False if any active player's state name contains "Dead". Otherwise true only when exactly
    /// numberOfPlayers players are active, so it also stays false while players are missing after
    /// ResetStage.
    /// </summary>
    private bool BothPlayersAlive
    {
        get
        {
            foreach(Player player in GameController.activePlayers)
            {
                if (player.fsm.currentStateName.Contains("Dead")) { return false; }
            }
            return GameController.activePlayers.Length == numberOfPlayers;
        }
    }

    // Use this for initialization

    private void Awake()
    {
        // Win-count containers are indexed 0 and 1, matching the clamp in AddWinToken.
        winCountTransform = new Transform[2];
        winCountTransform[0] = transform.Find("PvPUI/P1WinCount");
        winCountTransform[1] = transform.Find("PvPUI/P2WinCount");
        winCountTokenPrefab = ChaosBundle.Get("Assets/Prefabs/PvP/WinCountToken.prefab");

        buttonPrompts = transform.Find("PvPUI/ButtonPrompts").gameObject;
        confirmImage = buttonPrompts.transform.Find("Confirm/Image").GetComponent<Image>(); 
        cancelImage = buttonPrompts.transform.Find("Cancel/Image").GetComponent<Image>();
        TextManager.AddUIRef("pvp-confirm", buttonPrompts.transform.Find("Confirm/Text").GetComponent<Text>(), true);
        TextManager.AddUIRef("pvp-cancel", buttonPrompts.transform.Find("Cancel/Text").GetComponent<Text>(), true);
        // The prompts stay hidden until a decided match asks for restart confirmation.
        buttonPrompts.gameObject.SetActive(false);

        // For second round reset
        p1StartPos = transform.Find("PlayerSpawnLocations/P1Spawn").position;
        // ResetPlayers uses p1StartPos for player ID 0 and p2StartPos for any other ID.
        p2StartPos = transform.Find("PlayerSpawnLocations/P2Spawn").position;
    }

    void Start()
    {
        // This runs first because it sets the room flags that Update reads when the first round
        // starts.
        SetStageLayout();
        GameController.coopOn = true; // important!!!
        GameUI.SetMoneyStatus(false); // Make sure its shown.

        matchOver = false;
        matchInProgress = false;
        playersReady = false;
        playerReadyCheck = new bool[numberOfPlayers];
        playerFallCheck = new bool[numberOfPlayers];
        playerWinCounts = new int[numberOfPlayers];
        for (int i = 0; i < numberOfPlayers; i++)
        {
            playerReadyCheck[i] = false;
            playerFallCheck[i] = false;
            playerWinCounts[i] = 0;
        }

       // Grab respawn locations
        respawnLocations = new List<Vector3>();
        Transform respawnParent = transform.Find("RespawnLocations");
        // GetComponentsInChildren includes the parent itself and all deeper descendants, so the
        // parent is skipped and every descendant position counts.
        foreach (Transform respawnTransform in respawnParent.GetComponentsInChildren<Transform>())
        {
            if (respawnTransform != respawnParent)
            {
                respawnLocations.Add(respawnTransform.position);
            }
        }

        // Get Skill spawn locations
        skillSpawnLocations = new List<Vector3>();
        Transform skillSpawns = transform.Find("SkillSpawnLocations");
        foreach (Transform skillLoc in skillSpawns.GetComponentsInChildren<Transform>())
        {
            if (skillLoc != skillSpawns)
            {
                skillSpawnLocations.Add(skillLoc.position);
            }
        }
        // The count is cached for the modulo rotation in HandleSkillSpawn.
        skillSpawnLocCount = skillSpawnLocations.Count;
        skillSpawnLocIndex = Random.Range(0, skillSpawnLocations.Count); // generate random spawning location for droppped skill

        LootManager.ResetAvailableSkills();

        // Initaitlize first match
        pvpMode = PvPMode.Round;
        // Used in the round announcement. Only decisive rounds advance it.
        roundCounter = 1;

        // Fix UI
        transform.Find("PvPUI").GetComponent<Canvas>().worldCamera = Camera.main;
    }

    private void SetStageLayout()
    {
        // Built once, keyed by GameObject name. A repeated room name makes Dictionary.Add throw.
        if (availableRoomDict == null)
        {
            availableRoomDict = new Dictionary<string, GameObject>();
            GameObject roomParent = GameObject.Find("PvPRooms").gameObject; // get parent
            // Without includeInactive, only active rooms are found. Rebuilding after the
            // deactivation below would therefore miss the hidden rooms.
            foreach (Room room in roomParent.GetComponentsInChildren<Room>())
            {
                availableRoomDict.Add(room.gameObject.name, room.gameObject);
            }
        }

        // If no stage is given, use default stage
        if (!availableRoomDict.ContainsKey(selectedRoomName)) { selectedRoomName = "DefaultRoom"; }
 
        // Each flag is a separate substring test, so a name can set several. Update applies only
        // one buff set, checking air, then earth, then fire.
        forceEmpowerDrop = selectedRoomName.Contains("Lightning");
        applyAirRoomBuffs = selectedRoomName.Contains("Air");
        applyEarthRoomBuffs = selectedRoomName.Contains("Earth");
        applyFireRoomBuffs = selectedRoomName.Contains("Fire");

        lightStageEffects.Toggle(forceEmpowerDrop);
        airStageEffects.Toggle(applyAirRoomBuffs);

        // Only the selected room is activated and all others are hidden. Null entries are skipped.
        foreach (KeyValuePair<string,GameObject> pair in availableRoomDict)
        {
            if(pair.Value != null)
            {
                if(pair.Key == selectedRoomName) 
                {
                    selectedRoom = pair.Value.GetComponent<Room>();
                    pair.Value.SetActive(true);
                } 
                else
                {
                    pair.Value.SetActive(false);
                }
            }

        }

        // It stays null if the selected entry was null, and then no node map or lighting change
        // happens.
        if (selectedRoom != null)
        {
            StartCoroutine(Pathfinder.GenerateNodeMap(selectedRoom.tileGrid));

            // Element types without a case use an intensity of 0.4.
            switch (selectedRoom.element)
            {
                case ElementType.Neutral: stageLight.intensity = 0.6f; break;
                case ElementType.Fire: stageLight.intensity = 0.25f; break;
                case ElementType.Air: stageLight.intensity = 0.55f; break;
                case ElementType.Earth: stageLight.intensity = 0.55f; break;
                case ElementType.Lightning: stageLight.intensity = 0.35f; break;
                case ElementType.Water: stageLight.intensity = 0.30f; break;
                default: stageLight.intensity = 0.4f; break;
            }
        }

    }

    // Update is called once per frame.
    void Update()
    {
        // Pre-fight phase: players are made invulnerable every frame until a round starts.
        if (!playersReady)
        {
            TogglePlayerInvulnerable(true);

            if (BothPlayersAlive)
            {
                // The first round waits for the ready trigger. Later rounds of the same match only
                // wait for both players to be alive, because matchInProgress is still true.
                if(BothPlayersReady || matchInProgress)
                {  
                    ResetPlayers(true);
                    playersReady = true;
                    matchInProgress = true;

                    // Room buffs are applied again at the start of every round.
                    if (applyAirRoomBuffs) { ApplyAirBuffs(); }
                    else if (applyEarthRoomBuffs) { ApplyEarthBuffs(); }
                    else if (applyFireRoomBuffs) { ApplyFireBuffs(); }

                    // StartBattle removes invulnerability at its end.
                    StartCoroutine(StartBattle());
                }
            }
        }
        else
        {
            if (!matchOver)
            {
                // The round ends when a player is dead or the active count no longer matches.
                // matchOver blocks a second MatchOver.
                if (!BothPlayersAlive)
                {
                    StartCoroutine(MatchOver());
                    matchOver = true;

                    // Returning here skips the fall handling for this frame.
                    return;
                }

                HandleSkillSpawn();
            }
        }

        // Fall handling runs in every phase, including the pre-fight wait.
        foreach (Player ply in GameController.activePlayers)
        {
            if(ply.fsm.currentStateName.Contains("Fall"))
            {
                if (!playerFallCheck[ply.playerID])
                {
                    // Random.Range with ints excludes the upper bound, so any respawn location can
                    // be chosen. Both the checkpoint and preFallPos point there.
                    ply.lastCheckpoint = respawnLocations[Random.Range(0, respawnLocations.Count)];
                    ply.fall.preFallPos = ply.lastCheckpoint;
                    playerFallCheck[ply.playerID] = true;
                }
            }
            else if (playerFallCheck[ply.playerID])
            {
                // Cleared once the player leaves the Fall state, so the next fall picks a new
                // point.
                playerFallCheck[ply.playerID] = false;
            }
        }
    }

    private void HandleSkillSpawn()
    {
        // Whenever this stopwatch is not running, it is restarted and the skill pool refilled.
        if (!resetSkillStopwatch.IsRunning)
        {
            resetSkillStopwatch.IsRunning = true;
            LootManager.ResetAvailableSkills();
        }

        // Time to spawn a skill for player(s) to battle for
        if (ChaosStopwatch.Check(skillSpawnStopwatchID))
        {
            // The next drop is scheduled 4 to 6 seconds away, before the skill lookup, so a failed
            // lookup retries at the next interval.
            skillSpawnStopwatchID = ChaosStopwatch.Begin(skillSpawnTime + Random.Range(-1f, 1f), false);
            
            droppedSkillID = LootManager.GetSkillID();
            
            if (droppedSkillID == string.Empty) { return; } 

            // Adding 1 to count-1 and taking the modulo never lands on the current index when
            // there are two or more locations. With 4 locations at index 2, adding 3 gives 5 % 4 =
            // 1.
            skillSpawnLocIndex = (skillSpawnLocIndex + Random.Range(1, skillSpawnLocCount)) % skillSpawnLocCount;  // gets locationIndex, which will not repeat.
            
            Vector3 spawnLocation = skillSpawnLocations[skillSpawnLocIndex];
            Vector3 skillPos = spawnLocation;
            int consumableEffect = 1;
            string skillID = droppedSkillID;
            bool empoweredDrop = DroppedEmpowered;
            LootManager.DropSkill(skillPos, consumableEffect, skillID, 0,0, null, true, empoweredDrop);
          

            // The portal effect is placed half a unit below the drop point.
            spawnLocation.y -= 0.5f;
            Player.SpawnAllyPortal(spawnLocation, 0.5f, true);
        }
    }

    /// <summary>
    /// The cooldown mod goes through StatManager to every "cooldown" stat in the player's skill
    /// category. Null players are skipped.
    /// </summary>
    private void ApplyAirBuffs()
    {
        foreach(Player player in GameController.activePlayers)
        {
            if (player == null) { continue; }
            StatManager.ModifyAllStatData(airCDMod, player.skillCategory, "cooldown");
            player.movement.moveSpeedStat.Modify(airMoveMod);
        }
    }

    private void ApplyEarthBuffs()
    {
        foreach (Player player in GameController.activePlayers)
        {
            if (player != null)
            {
                player.health.hitStunModifierStat.Modify(earthStunMod);
            }
        }
    }

    private void ApplyFireBuffs()
    {
        foreach (Player player in GameController.activePlayers)
        {
            if (player != null)
            {
                player.health.damageTakenStat.Modify(fireDmgMod);
            }
        }
    }

    /// <summary>
    /// Called every frame during the pre-fight wait and once at the start and end of each fight.
    /// </summary>
    private void TogglePlayerInvulnerable(bool status)
    {
        foreach(Player ply in GameController.activePlayers)
        {
            ply.health.invulnerable = status;
        }
    }

    /// <summary>
    /// Each active player is sent back to their start position and origin, then every summon still
    /// alive is ended.
    /// </summary>
    private void ResetPlayers(bool fullReset = false)
    {
        // Make both players idle again.
       foreach(Player player in GameController.activePlayers)
        {
            player.myOrigin = player.playerID == 0 ? p1StartPos : p2StartPos;
            player.lastCheckpoint = player.myOrigin;
            player.ResetPlayer(true, true, true, fullReset);
            Player.SpawnAllyPortal(player.transform.position, 1f);

            // Get ready for second round
            List<GameObject> removalList = new List<GameObject>();
            player.CleanUpPlayerSummonsList();
            foreach (GameObject playerSummonObj in player.playerSummonsList)
            {
                // make sure its not a player or skeleton destroyed it.
                if (playerSummonObj != null && playerSummonObj != player.gameObject)
                {
                    removalList.Add(playerSummonObj);
                }
            }

            foreach (GameObject playerSummonObj in removalList)
            {
                Entity testEntity = playerSummonObj.GetComponent<Entity>();
                // Entities that have a "Dead" state are switched into it, and wards are destroyed
                // through DestroyWard.
                if( testEntity != null && testEntity.fsm.HasState("Dead"))
                {
                    testEntity.fsm.ChangeState("Dead");
                }

                Ward testWard = playerSummonObj.GetComponent<Ward>();
                if(testWard != null)
                {
                    testWard.DestroyWard();
                }
            }
            removalList.Clear();
            // Cleaned again to drop entries removed by the steps above.
            player.CleanUpPlayerSummonsList();
        }
    }

    /// <summary>
    /// Called with false between rounds, keeping win counts, and with true after a decided match,
    /// which also clears tokens, prompts, the skill timer and spawned skills.
    /// </summary>
    private void ResetStage(bool fullReset = false)
    {
        GameUI.BroadcastNoticeMessage(" ", 3f);
        if(fullReset)
        {
            // Remove all win counts
            for (int i = 0; i < numberOfPlayers; i++)
            {
                playerWinCounts[i] = 0;
            }

            foreach (Transform winCountToken in winCountTransform)
            {
                // GetComponentsInChildren includes the container itself, so only its children are
                // destroyed.
                foreach (Transform removalChild in winCountToken.GetComponentsInChildren<Transform>())
                {
                    if (removalChild != winCountToken.transform) { Destroy(removalChild.gameObject); }
                }
            }

            // reset all of pvp meta stats
            buttonPrompts.gameObject.SetActive(false);
            ChaosStopwatch.Stop(skillSpawnStopwatchID);
            LootManager.Reset(); // clear spawned skills
        }

        GameController.itemSpawner.Reset();

        foreach (Player player in GameController.activePlayers)
        {
            // Player objects are destroyed at once. BothPlayersAlive then stays false until
            // activePlayers again holds numberOfPlayers players.
            DestroyImmediate(player.gameObject);
        }

        GameController.p1Joined = false;
        GameController.p2Joined = false;

        ResetPlayers(true);

        // Returns Update to the pre-fight phase. matchInProgress is left alone, so the next round
        // of an undecided match skips the ready trigger.
        playersReady = false;
        matchOver = false;
    }

    /// <summary>
    /// Each token takes a 0.14-wide slot along the x anchor, filling from the left for ID 0 and
    /// from the right otherwise. It must run after the win count increments. With 2 wins, P1's slot
    /// is 0.14 to 0.28 and P2's is 0.72 to 0.86.
    /// </summary>
    private void AddWinToken(int playerID, Color capeColor)
    {
        // Out-of-range IDs are clamped to 0 or 1 so a container always exists.
        playerID = Mathf.Clamp(playerID, 0, 1);

        GameObject winToken = Instantiate(winCountTokenPrefab);
        RectTransform winTokenRectTransform = winToken.GetComponent<RectTransform>();
        winToken.transform.SetParent(winCountTransform[playerID]);

        float verticalPosition = 0.14f * (playerWinCounts[playerID]-1);
        verticalPosition = playerID == 0 ? verticalPosition : 1f - verticalPosition - 0.14f;

        winTokenRectTransform.anchorMin = new Vector2(verticalPosition, 0);
        winTokenRectTransform.anchorMax = new Vector2(verticalPosition + 0.14f, 1);
        winTokenRectTransform.offsetMin = Vector2.zero;
        winTokenRectTransform.offsetMax = Vector2.zero;

        winToken.transform.Find("CapeColor").GetComponent<Image>().color = capeColor * 1.4f;
        // Color multiplication also scales alpha, so alpha is set back to 1 after darkening the
        // circle to 40%. The cape part is brightened 1.4 times.
        capeColor *= 0.4f;
        capeColor.a = 1f;
        winToken.transform.Find("Circle").GetComponent<Image>().color = capeColor;
        winToken.GetComponent<Animator>().Play("Spawn");
    }

    /// <summary>
    /// Runs the round intro as announce ready, round number, fight with a camera shake and bell,
    /// and only then turns PvP mode on and removes invulnerability.
    /// </summary>
    IEnumerator StartBattle()
    {
        LootManager.Reset();

        GameUI.BroadcastNoticeMessage(" ", 3f);
        // The first drop of each round comes a flat skillSpawnTime after the intro starts, while
        // later drops get the random spread.
        skillSpawnStopwatchID = ChaosStopwatch.Begin(skillSpawnTime, false);
        GameController.stageTitleUI.Announce(TextManager.GetUIText("pvp-ready"), 0f, 100, Color.white);

        yield return Globals.waitForOne;

        SoundManager.PlayBGM("Boss");
        if(pvpMode == PvPMode.Round)
        {
            // Shows "final round" only when roundCounter equals maxRoundCount. Double KOs do not
            // advance the counter, so the same number is replayed.
            GameController.stageTitleUI.Announce( (roundCounter != maxRoundCount) ? TextManager.GetUIText("pvp-round") + " " + roundCounter.ToString() : TextManager.GetUIText("pvp-finalRound"), 0f, 100, Color.white);
            SoundManager.PlayAudio("Woosh");
            yield return Globals.waitForTwo;
        }

        GameController.stageTitleUI.AnnounceFight(TextManager.GetUIText("pvp-fight"));
        CameraController.ShakeCamera(0.75f);
        yield return Globals.waitForQuarter;

        SoundManager.PlayAudio("MetalBell");
        GameController.TogglePvpMode(true);
        TogglePlayerInvulnerable(false);
    }

    /// <summary>
    /// Scores the round, shows the result, and either resets for the next round or, once a player
    /// reaches the win threshold, waits for Confirm or Cancel before a full reset.
    /// </summary>
    IEnumerator MatchOver()
    {
        Player winner = null;

        // With no active players it ends at once, without scoring or any reset.
        if(GameController.activePlayers.Length == 0) { yield break; }

        // The first player not in a Dead state wins the round and gets the point. If everyone is
        // dead, nobody scores and roundCounter stays the same.
        if (!GameController.AllPlayersDead())
        {
            winner = null;
            foreach (Player ply in GameController.activePlayers)
            {
                if (!ply.fsm.currentStateName.Contains("Dead"))
                {
                    winner = ply;
                    playerWinCounts[ply.playerID]++;
                    break;
                }
            }
        }

        if (winner != null)
        {
            roundCounter++;
            GameController.stageTitleUI.AnnounceVictory(TextManager.GetUIText("pvp-victory"));
        }
        else // double ko
        {
            GameController.stageTitleUI.Announce(TextManager.GetUIText("pvp-double"), 2.5f, 100, null, null, true, 1f, 0.5f);
        }

        TimeScaleController.StandardFreezeIntoEaseOutTimeScale();
        SoundManager.PlayAudio("Explosion2");
        SoundManager.PlayAudio("FloorVictory");
        yield return Globals.waitForHalf;

        GameController.TogglePvpMode(false);
        yield return Globals.waitForOne;
        yield return Globals.waitForOne;
        SoundManager.PlayAudio("SwordDraw");

        if(winner != null)
        {
            // Called after the increment, as AddWinToken's slot maths requires.
            AddWinToken(winner.playerID, winner.capeColor);
        }

        yield return Globals.waitForTwo;
        bool inputDetected = false;
        int selection = -1;

        // if we're in round mode, check for match result.
        if (pvpMode == PvPMode.Round)
        {
            int winnerExists = -1;
            for (int i = 0; i < numberOfPlayers; i++)
            {
                // The same threshold as noted on maxRoundCount. The first player to reach it is
                // taken.
                if(playerWinCounts[i] >= (int)(maxRoundCount *0.5f + 1f))
                {
                    winnerExists = i;
                    break;
                }
            }

            if(winnerExists != -1)
            {
                roundCounter = 1;
                if (winner != null)
                {
                    GameController.stageTitleUI.Announce(TextManager.GetUIText("playerName-" + winnerExists) + " " + TextManager.GetUIText("pvp-winner"), 3f, 100, null, null, false);
                    requestRestartConfirmation = true;
                    yield return Globals.waitForTwo;
                    
                }
            }
            else
            {
                // The match is undecided: win counts and matchInProgress stay, and Update starts
                // the next round once both players are alive again.
                ResetStage();
                yield break; // end of this coroutine. New one started when both players press start
            }
        }

        if(requestRestartConfirmation)
        {
            requestRestartConfirmation = false;
            // The prompt icons follow the winner's input scheme, but the loop below accepts the
            // buttons from any device.
            confirmImage.sprite = GameUI.GetInputSprite(winner.inputDevice.inputScheme,"Confirm");
            cancelImage.sprite = GameUI.GetInputSprite(winner.inputDevice.inputScheme, "Cancel");
            buttonPrompts.gameObject.SetActive(true);

            GameController.PauseAllPlayers(true); // Just for fun, let's pause the players 
            TogglePlayerInvulnerable(true);

            // Polls once per frame. Confirm reacts on button down and Cancel on button up. If both
            // happen in one frame, Confirm wins.
            while(!inputDetected)
            {
                if (InputController.GetAnyDeviceButtonDown("Confirm") != null)
                {
                    selection = 0;
                    inputDetected = true;
                }
                else if (InputController.GetAnyDeviceButtonUp("Cancel") != null)
                {
                    selection = 1;
                    inputDetected = true;
                }

                yield return null;
            }
        }

        SoundManager.PlayBGM("");
        matchInProgress = false;

        // Confirm fully resets in this scene. Cancel fully resets and then loads the "PvP" level.
        // With no selection, no reset happens.
        if(selection == 0)
        {
            ResetStage(true);
        }
        else if(selection == 1)
        {
            ResetStage(true);
            GameController.LoadLevel("PvP");
        }
    }

    /// <summary>
    /// A player counts as ready while their "AllyFloorContact" collider, whose parent holds the
    /// Player, stays inside this trigger.
    /// </summary>
    public virtual void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.name == "AllyFloorContact")
        {
            if ((playerCheck = col.transform.parent.gameObject.GetComponent<Player>()) != null)
            {
                playerReadyCheck[playerCheck.playerID] = true;
            }
        }
    }

    public virtual void OnTriggerExit2D(Collider2D col)
    {
        // Leaving the trigger clears that player's ready slot again.
        if (col.gameObject.name == "AllyFloorContact")
        {
            if ((playerCheck = col.transform.parent.gameObject.GetComponent<Player>()) != null)
            {
                playerReadyCheck[playerCheck.playerID] = false;
            }
        }
    }
}
