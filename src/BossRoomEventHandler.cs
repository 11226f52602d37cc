using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Runs one boss room: closes it on entry, plays the intro, watches for the boss's death, runs
/// optional co-op PvP, then spawns the chest and exit portal.
/// </summary>
public class BossRoomEventHandler : MonoBehaviour
{
    public delegate void BossPerfectEventHandler();
    public static BossPerfectEventHandler bossPerfectEventHandlers;
    private static string bossTreasureChestID = "TreasureChestBoss";
    private static string bossRushTreasureChestID = "TreasureChestBossRush";

    public Vector3 cameraLockPosition = Vector3.zero;
    public bool overrideCameraLocks = false;
    public bool overrideVertLockValue = false;
    public bool overrideHoriLockValue = false;
    public string triggerSFX = string.Empty;

    //Boss variables
    public string bossID = "IceBoss";
    private Dictionary<string, string> bossPrefabFilePaths = new Dictionary<string, string>()
    {
        { "IceBoss", "Assets/Prefabs/Bosses/IceBoss.prefab" },
        { "FireBoss", "Assets/Prefabs/Bosses/FireBoss.prefab" },
        { "EarthBoss", "Assets/Prefabs/Bosses/EarthBoss.prefab" },
        { "AirBoss", "Assets/Prefabs/Bosses/AirBoss.prefab" },
        { "LightningBoss", "Assets/Prefabs/Bosses/LightningBoss.prefab" },
        { "FinalBoss", "Assets/Prefabs/Bosses/FinalBoss.prefab" }
    };
    public Vector3 bossCameraOffset;
    protected Collider2D triggerCollider;
    protected GameObject triggerWall;
    protected GameObject bossPrefab;
    protected Vector3 triggeredPosition;
    protected Vector3 bossSpawnPosition;
    protected GameObject exitPortalPrefab;
    protected Vector3 exitPosition;
    protected Boss boss;
    protected bool bossSpawned = false;
    protected bool bossDefeated = false;
    protected bool bossDespawned = false;
    public float bossSpawnDelay = 0f;
    public string bossIntroDialogID = string.Empty;
    public string bossVictoryDialogID = string.Empty;
    public bool useTriggerWall = true;

    protected int alivePlayerCount = 0;
    protected bool pvpAttempted = false;
    protected bool pvpStarted = false;
    protected bool pvpActive = false;
    protected Dictionary<int, int> playerOriginalHealthAmounts;
    public Vector3[] playerPvpStartLoc;

    protected bool exitSpawned = false;
    protected int[] playerStartHealthValues;

    protected bool playBossDialog = true;

    public virtual void Awake()
    {
        //Find the Prefabs of everything we need to spawn
        exitPortalPrefab = ChaosBundle.Get("Assets/Prefabs/Environment/ExitPortal.prefab");
    }

    public virtual void Start()
    {
        triggerCollider = GetComponent<Collider2D>();
        //trigger wall graphic
        triggerWall = transform.Find("TriggerWall").gameObject;
        triggerWall.SetActive(false);
        exitPosition = transform.Find("ExitPosition").position;

        //boss object
        bossPrefab = ChaosBundle.Get(bossPrefabFilePaths[bossID]);
        bossSpawnPosition = transform.Find("BossSpawnPosition").position;

        // Dialog only plays outside boss rush and on the first loop (loopCount 0).
        playBossDialog = !Level.isBossRushMode && GameController.loopCount < 1;

        ChaosBundle.LoadBGM("Boss");
    }

    //Lock the player inside a block of walls when they step in and the battle starts.
    public virtual void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "Player" && (col.gameObject.name == "AllyFloorContact" || col.gameObject.name == "IgnoreFloorContact"))
        {
            triggeredPosition = col.transform.position;

            // The player's position is recorded on every contact, even after the trigger has fired
            // once.
            if (!triggerCollider.enabled)
            {
                return;
            }

            // Disabling the collider makes the intro run only once; later contacts return early
            // above.
            triggerCollider.enabled = false;

            //play sfx if set
            if (triggerSFX != string.Empty)
            {
                SoundManager.PlayAudio(triggerSFX);
            }

            //turn on the trigger wall to close in players
            if (useTriggerWall == true)
            {
                triggerWall.SetActive(true);
            }

            // Indexed by playerID, so IDs are assumed to run from 0 to activePlayers.Length - 1.
            playerStartHealthValues = new int[GameController.activePlayers.Length];

            int playerTransferID = col.transform.parent.gameObject.GetComponent<Player>().playerID; //holds the ID of the player triggering the boss event
            foreach (Player player in GameController.activePlayers)
            {
                //force player(s) to catch up to other players
                if (player.playerID != playerTransferID && ! player.fsm.currentStateName.Contains("Dead"))
                {
                    //try to teleport to partner first (skip cam)
                    if ( !player.TeleportToPartner(playerTransferID, true, true))
                    {
                        //if can't teleport to partner, teleport without fancy visuals
                        player.TeleportToPartner(playerTransferID, true, false);
                    }
                }

                //Set spawn point to just under boss.
                player.lastCheckpoint = bossSpawnPosition + Vector3.down;

                // Baseline for CheckForPerfectFight; any player ending the fight below this value
                // spoils the perfect run.
                playerStartHealthValues[player.playerID] = player.health.CurrentHealthValue;
            }

            //disable dialog if in debug mode
            if ( DebugMenu.godModeOn )
            {
                playBossDialog = false;
            }
            StartCoroutine(BossIntro());
        }
    }

    public virtual void Update()
    {
        if (bossSpawned == false || exitSpawned == true)
        {
            return;
        }

        // A destroyed boss (null) or one in a Dead state both count as beaten.
        if (boss == null || boss.fsm.currentStateName.Contains("Dead"))
        {
            //Need to check for final boss co-op death.
            int deadPlayerCount = 0;
            int totalPlayerCount = 0;
            foreach(Player player in GameController.activePlayers)
            {
                totalPlayerCount++;
                // A player counts as dead by FSM state or by health at or below zero, unless
                // holding a resurrect item.
                if (player.fsm.currentStateName.Contains("Dead") || player.health.CurrentHealthValue <= 0)
                {
                    //check if player has resurrect item, this is to avoid erroneous bountifall
                    if (player.inventory.GetResurrectItem() == null)
                    {
                        deadPlayerCount++;
                    }
                }
            }

            // When every player is dead the outro is withheld, so a wiped party cannot win.
            // bossDefeated keeps the outro to a single start.
            if ( !bossDefeated && deadPlayerCount != totalPlayerCount) //try to check if both players are actually dead
            {
                bossDefeated = true;

                //remove active DoTs both players
                foreach (Player player in GameController.activePlayers)
                {
                    player.dotManager.RemoveAll(true);
                }

                StartCoroutine(BossOutro());
                return;
            }

            // PvP and the exit wait until BossOutro has seen the boss object destroyed.
            if (bossDespawned == true)
            {
                // While PvP is running the exit portal is held back.
                if (HandlePvP() == true)
                {
                    return;
                }

                //spawn exit portal; only once
                if (exitSpawned == false)
                {
                    // Set before the coroutine starts so later frames return early at the top of
                    // Update.
                    exitSpawned = true;
                    StartCoroutine(ActivateExitPortal());
                }
            }
        }
    }
    ///<summary>Updates the PvP system.
    ///Returns True if PvP is active and boss and exit should not spawn.</summary>
    public virtual bool HandlePvP()
    {
        //make sure this is not boss rush mode, coop is enabled, friendship buff not possessed by either player, and pvp hasn't been tried
        if (Level.isBossRushMode == true || GameController.coopOn == false || (pvpAttempted == true && pvpActive == false))
        {
            // PvP is skipped in boss rush, without co-op, and once an attempt has ended or found
            // too few players.
            return false;
        }
        else if (pvpAttempted == false && Inventory.EitherPlayerHasItem(BuffWithFriendship.staticID) == true)
        {
            // The friendship buff blocks PvP only before the first attempt; a fight already
            // running is not stopped by it.
            return false;
        }

        alivePlayerCount = 0;
        foreach (Player player in GameController.activePlayers)
        {
            if (player.fsm.currentStateName.Contains("Dead") == false)
            {
                alivePlayerCount++;
            }
        }

        // The first call decides once whether PvP happens; later calls only track an active fight.
        if (pvpAttempted == false)
        {
            //Record PvP tried (don't need to try it again)
            pvpAttempted = true;

            // Needs at least two living players. Original health is stored so ActivateExitPortal
            // can restore it after the fight.
            if (alivePlayerCount > 1)
            {
                //record player starting health
                playerOriginalHealthAmounts = new Dictionary<int, int>();
                foreach (Player player in GameController.activePlayers)
                {
                    playerOriginalHealthAmounts[player.playerID] = (int)player.health.healthStat.CurrentValue;
                }

                StartCoroutine(StartPvP());
                //Start Friendless PvP mode
                pvpStarted = true;
                pvpActive = true;
            }
            else //while we are here we should disable  "if PvP won, give reward" mechanic
            {
                //sets this value to -1 so that the code internal to the boss will treat it as someone losing (more generic)
                RunData.SetPvpWinner(-1);
            }
        }
        else if (pvpActive == true)
        {
            //turn off PvP if one player is left
            if (alivePlayerCount < 2)
            {
                // The fight ends once fewer than two are alive; the first living player in
                // activePlayers is recorded as winner.
                pvpActive = false;
                TimeScaleController.StandardFreezeIntoEaseOutTimeScale();
                //send message to UI
                foreach (Player player in GameController.activePlayers)
                {
                    if (player.fsm.currentStateName.Contains("Dead") == false)
                    {
                        RunData.SetPvpWinner(player.playerID);
                        break;
                    }
                }
            }
        }

        // True keeps Update from spawning the chest and exit this frame.
        return pvpActive;
    }

    public virtual IEnumerator BossIntro()
    {
        CameraController camController = GameController.cameraController; //cache

        //Parse cameraLockPosition if it is not empty store true position in a local variable
        Vector3 originalCameraPosition = cameraLockPosition == Vector3.zero ? camController.transform.position : cameraLockPosition;

        //get whether camera should move on horizontal axis only or camera follows regular horizontal move only option
        bool horiOnly = overrideCameraLocks ? !overrideHoriLockValue : camController.HoriMoveOnly;
        //get whether camera should move on vertical axis only or camera follows regular vertical move only option
        bool vertOnly = overrideCameraLocks ? !overrideVertLockValue : camController.VertMoveOnly;

        if (playBossDialog == true)
        {
            //disable players
            GameController.PauseAllPlayers(true);

            //Smoothly move the camera to the location of the boss
            camController.OverrideAndMoveCameraToLocation(null, bossSpawnPosition + bossCameraOffset, 2f, false, true, true, true);
            yield return Globals.waitForOne;
        }

        //instantiate boss
        boss = GameObject.Instantiate(bossPrefab, bossSpawnPosition, Quaternion.identity).GetComponent<Boss>();

        //make boss immortal until after dialog
        boss.health.invulnerable = true;
        boss.health.showDamageNumbers = false;
        yield return null;

        if (playBossDialog == true)
        {
            //Wait a little longer before triggering the boss dialog to let him get into place
            yield return new WaitForSeconds(bossSpawnDelay);

            //trigger the boss dialog and wait until it completes
            while (GameUI.dialogManager.HandleDialog(bossIntroDialogID, true, false) == false)
            {
                yield return null;
            }
            boss.ExitIntro();
            yield return Globals.waitForHalf;

            //move camera back to original position over two seconds
            camController.OverrideAndMoveCameraToLocation(null, originalCameraPosition, 2f, false, true, horiOnly, vertOnly);
            yield return Globals.waitForOne;

            //wait for camera to finish
            while (camController.overrideCameraUpdate == true)
            {
                yield return null;
            }


            //re-enable players
            GameController.PauseAllPlayers(false);
        }
        else
        {
            yield return Globals.waitForOne;

            boss.ExitIntro();

            // Without dialog the camera returns in 0.25s, snapping only when neither axis is
            // locked.
            camController.OverrideAndMoveCameraToLocation(null, originalCameraPosition, 0.25f, !horiOnly && !vertOnly, true, horiOnly, vertOnly);
            yield return Globals.waitForHalf;
        }

        //make boss vulnerable
        yield return null;
        boss.fsm.ChangeState(boss.bossReadyState.name);
        boss.health.invulnerable = false;
        boss.health.showDamageNumbers = true;

        //Set boss to spawned so the FSM system can run
        bossSpawned = true;
        SoundManager.PlayBGM("Boss");

        yield break;
    }

    ///<summary>Plays the boss victory sequence and the boss's iconic death.  Boss will despawn at the end of this.</summary>
    public virtual IEnumerator BossOutro()
    {
        // Prevents further damage to the boss while the victory sequence plays.
        boss.health.invulnerable = true;
        boss.health.showDamageNumbers = false;

        // Checked first, before the victory delays, to compare against the health stored on entry.
        CheckForPerfectFight();

        GameController.stageTitleUI.AnnounceVictory();
        yield return Globals.waitForOne;

        //end bos BGM
        SoundManager.PlayBGM(string.Empty);

        //Dialog
        if (playBossDialog == true)
        {
            while (GameUI.dialogManager.HandleDialog(bossVictoryDialogID, true, true) == false)
            {
                yield return null;
            }
        }

        boss.fsm.ChangeState("Outro");

        // The boss's Outro state is expected to destroy its object; the despawn flag waits for
        // that.
        while (boss != null)
        {
            yield return null;
        }

        bossDespawned = true;
        yield break;
    }

    public virtual IEnumerator StartPvP()
    {
        GameController.stageTitleUI.Announce(TextManager.GetUIText("bossRoom-pvpWait"), 2f, 60, Color.red, null, false, 1f, 0f, false, StageTitleUI.redOutlineColor);
        // Waits out any time-scale freeze before the countdown begins.
        while (TimeScaleController.delayInProgress == true)
        {
            yield return null;
        }
        yield return new WaitForSeconds(3f);
        GameUI.BroadcastNoticeMessage(" ");
        GameController.stageTitleUI.Announce(TextManager.GetUIText("bossRoom-pvpReady"), 2f, 60, Color.red, null, false, 1f, 0f, false, StageTitleUI.redOutlineColor);

        GameController.cameraController.disablePlayerTracking = true;
        
        
        // The camera is placed at the average of the PvP start points, keeping its own z. Two
        // points (0,0) and (4,2) give (2,1), then one unit up.
        Vector3 loc = new Vector3(0, 0, GameController.cameraController.transform.position.z);
        Int32 count = 0;
        // Get center point
        foreach (var pos in playerPvpStartLoc)
        {
            ++count;
            loc.x += pos.x;
            loc.y += pos.y;
        }
        // Guards against dividing by zero when no start points are set.
        if (count > 0)
        {
            loc.x = loc.x / count;
            loc.y = loc.y / count;
        }
        //shift camera a little more
        loc = loc + Vector3.up;
        GameController.cameraController.transform.position = loc;
        
        Int32 i = 0;
        foreach (Player player in GameController.activePlayers)
        {
            // Players are invulnerable and paused through the countdown; both are lifted only
            // after the FIGHT announcement.
            player.health.invulnerable = true;
            player.health.RestoreHealth(1, false);
            player.spawnGhostOnDeath = false;
            player.OverdriveProgress = 0f;
            player.ToggleOverdriveEffects(false);
            player.ResetPlayerCooldowns();
            // Even-indexed players face west and odd ones east so they face each other.
            player.facingDirection = i % 2 == 0 ? FacingDirection.Left : FacingDirection.Right; //flip players around
            // Needs one start location per active player; fewer entries throw here.
            player.transform.position = playerPvpStartLoc[i];

            Player.SpawnAllyPortal(playerPvpStartLoc[i]);
            i++;
        }

        GameController.PauseAllPlayers(true);
       
        yield return new WaitForSeconds(3f);

        GameController.stageTitleUI.Announce("3", 0f, 90, Color.white, null, false, 1f, 0f, true);
        SoundManager.PlayAudio("Woosh");
        
        yield return Globals.waitForOne;

        GameController.stageTitleUI.Announce("2", 0f, 100, Color.white, null, false, 1f, 0f, true);
        SoundManager.PlayAudio("Woosh");
        yield return new WaitForSeconds(0.4f);
        foreach (Player player in GameController.activePlayers)
        {
            player.anim.Play("ForehandRight", -1, 0f);
        }

        yield return new WaitForSeconds(0.6f);

        //Show '1' and play the backhand animation
        GameController.stageTitleUI.Announce("1", 0f, 110, Color.white, null, false, 1f, 0f, true);
        foreach (Player player in GameController.activePlayers)
        {
            player.anim.Play("BackhandRight", -1, 0f);
        }

        //Play the Woosh audio FX
        SoundManager.PlayAudio("Woosh");

        yield return Globals.waitForOne;

        SoundManager.PlayBGM("Boss");

        //Show 'FIGHT!' and let the players take over
        GameController.stageTitleUI.AnnounceFight();

        CameraController.ShakeCamera(0.75f, false);

        yield return Globals.waitForQuarter;

        //wait until announcement is done
        while (GameController.stageTitleUI.AnimIsPlaying(0.8f))
        {
            yield return null;
        }

        foreach (Player player in GameController.activePlayers)
        {
            player.health.invulnerable = false;
        }
        GameController.PauseAllPlayers(false);

        GameController.cameraController.disablePlayerTracking = false;

        SoundManager.PlayAudio("MetalBell");

        GameController.TogglePvpMode(true);
    }

    public virtual IEnumerator ActivateExitPortal()
    {
        //disable boss music
        SoundManager.PlayBGM(string.Empty);

        UnityEngine.Object.Instantiate(TreasureChest.Prefab, bossSpawnPosition, Quaternion.identity).GetComponent<TreasureChest>().lootTableName = Level.isBossRushMode == true ? bossRushTreasureChestID : bossTreasureChestID;

        //trigger victory jingle
        SoundManager.PlayAudio("StageVictory");

        //handle PvP if it happened
        if (pvpStarted == true)
        {
            GameController.stageTitleUI.AnnounceVictory();
            yield return new WaitForSeconds(1.5f);

            //show winner and put them up
            foreach (Player player in GameController.activePlayers)
            {
                // Dead PvP losers are revived, then every player's health is set back to the value
                // saved before the fight.
                if (player.fsm.currentStateName.Contains("Dead") == true)
                {
                    player.ResetPlayer();
                }
                player.health.healthStat.CurrentValue = playerOriginalHealthAmounts[player.playerID];

                player.spawnGhostOnDeath = true;
            }
        }

        // PvP mode is cleared whenever an attempt was made, even if the fight never started.
        if (pvpAttempted == true)
        {
            GameController.TogglePvpMode(false);
        }

        //spawn exit portal AFTER powers are restored
        float exitSpawnTime = 1.5f;
        CastingCirclePool.Spawn("Draw", exitPosition, false, null, true, true,
          exitSpawnTime, 0f, 0f, null, exitSpawnTime);

        // The portal appears only after the casting circle's draw time has passed.
        yield return new WaitForSeconds(exitSpawnTime);

        UnityEngine.Object.Instantiate(exitPortalPrefab, exitPosition, Quaternion.identity);

        //teleport effect
        AnimEffect effect = PoolManager.GetPoolItem<AnimEffect>("TeleportEffect");
        effect.Play(exitPosition, string.Empty, 0.125f, default(Vector2), 1f, 1.5f, null);
        yield return null;

        yield break;
    }

    public virtual void CheckForPerfectFight()
    {
        //Enable cool custom particles when the player flawlessly beats the boss
        bool perfectBoss = false;

        foreach (Player player in GameController.activePlayers)
        {
            // A player below their entry health ends the check; perfect stays true only if every
            // player is at or above it. With no players it stays false.
            if (player.health.CurrentHealthValue < playerStartHealthValues[player.playerID])
            {
                perfectBoss = false;
                break;
            }
            else
            {
                perfectBoss = true;
            }
        }

        if (perfectBoss)
        {
            AchievementManager.UnlockAchievement(Achievement.PerfectBoss, true);
            if (bossPerfectEventHandlers != null)
            {
                bossPerfectEventHandlers();
            }
        }
    }
}
