/*
 * Runs the final boss fight from setup to ending. Start decides whether the lamp-based super mode
 * can be reached and breaks or hides props to match, and BossIntro plays the torch-lighting walkup
 * and summons the arena. Once bossSpawned is set, Update polls the boss's state machine each
 * frame. When the boss reaches a "Dead" state, Update starts the chaos form, starts the super
 * form, or declares victory and runs BossOutro, which sets bossDespawned so a later frame can open
 * the exit portal. SuperIntro adds the evade penalty in devadeMod and BossOutro takes it off.
 */
using UnityEngine;
using System.Collections;
public class FinalBossRoomEventHandler : BossRoomEventHandler
{
    public Light stageLight;
    public GameObject lightContainer, playerSpawnObj;
    public string bossChaosIntroDialogID, bossSuperIntroDialogID;
    /// <summary>
    /// Assigned at the end of BossIntro in the same step that sets bossSpawned, so Update has it as
    /// soon as it starts checking the boss.
    /// </summary>
    private FinalBoss finalBoss;
    /// <summary>
    /// Each flag makes its form-change coroutine start once, since Update keeps seeing the dead
    /// state while that coroutine runs.
    /// </summary>
    private bool secondFormStarted, thirdFormStarted;
    public GameObject[] superModeLamps;
    /// <summary>
    /// Turned on in BossIntro only when every superModeLamps entry compares equal to null. It
    /// selects the super form, the purple torches and the skipped victory dialog, and it is
    /// recorded in RunData.superSuraDefeated.
    /// </summary>
    private bool superModeAvailable;
    public Torch[] regularModeTorches;
    /// <summary>
    /// Shared WaitForSeconds instances, reused for each dissolve step and each torch pair instead
    /// of allocating one per yield.
    /// </summary>
    private WaitForSeconds waitForSplitSec = new WaitForSeconds(0.025f);
    private WaitForSeconds waitForLamp = new WaitForSeconds(0.07f);
    /// <summary>
    /// SuperIntro applies this modifier to every player's evade stat with -0.8 as a late
    /// multiplier, and BossOutro removes the same instance, so both calls must keep using this one
    /// object.
    /// </summary>
    private NumVarStatMod devadeMod = new NumVarStatMod("SuperSura", -0.8f, 10, VarStatModType.LateMultiplicative);
    public override void Awake()
    {
        base.Awake();

        if (playerSpawnObj != null)
        {
            // The player spawn object is active only in boss rush mode.
            playerSpawnObj.SetActive(Level.isBossRushMode);
        }
    }
    public override void Start()
    {
        base.Start();

        // The boss is found by scene object name and kept invulnerable with hidden damage numbers
        // until an intro coroutine lifts that.
        boss = GameObject.Find("FinalBoss").GetComponent<FinalBoss>();
        boss.health.invulnerable = true;
        boss.health.showDamageNumbers = false;

        // Super mode needs a run outside boss rush on a save where the game is cleared, and then
        // enough unlocked chaos skills.
        bool superModeUnlocked = !Level.isBossRushMode && GameDataManager.GameCleared;
        if (superModeUnlocked)
        {
            int chaosSkillCount = 0;
            foreach (Player player in GameController.activePlayers)
            {
                if (player == null) continue;

                foreach (string skillKey in LootManager.chaosSkillList)
                {
                    if (player.skillsDict.ContainsKey(skillKey) && player.skillsDict[skillKey].isUnlocked)
                    {
                        chaosSkillCount++;
                    }
                }
                // The break stops after the first non-null player, so only that player's skills
                // are counted.
                break;
            }

            // More than 9 means at least 10 unlocked entries from LootManager.chaosSkillList.
            superModeUnlocked = chaosSkillCount > 9; // can't use self from playerrewarditem due to diff level objs
        }

        // When unlocked, the regular torches are broken and the lamps stay. Otherwise the lamps
        // are only deactivated, which leaves them non-null, so BossIntro will not turn
        // superModeAvailable on.
        if (superModeUnlocked)
        {
            for (int i = 0; i < regularModeTorches.Length; i++)
            {
                if (regularModeTorches[i] != null)
                {
                    regularModeTorches[i].Break();
                }
            }
        }
        else
        {
            for (int i = 0; i < superModeLamps.Length; i++)
            {
                if (superModeLamps[i] != null)
                {
                    superModeLamps[i].SetActive(false);
                }
            }
        }
    }
    public override void Update()
    {
        // Nothing happens until an intro coroutine sets bossSpawned, and nothing more once the
        // exit portal has been started.
        if (!bossSpawned || exitSpawned) return;

        // A destroyed boss compares equal to null under Unity's object equality, so it counts as
        // dead too.
        bool isBossDead = boss == null || boss.fsm.currentStateName.Contains("Dead");

        if (isBossDead)
        {
            int playerDeadCount = 0;
            int playerCount = 0;

            foreach (Player player in GameController.activePlayers)
            {
                playerCount++;

                if (player.fsm.currentStateName.Contains("Dead"))
                {
                    playerDeadCount++;
                }
            }

            // Runs only while at least one player is not in a Dead state. Example: two players
            // with one dead gives 1 != 2, so the boss death is handled.
            if (!bossDefeated && playerDeadCount != playerCount)
            {
                if (finalBoss != null)
                {
                    // The chaos form is checked first, then the super form, and only when neither
                    // applies is the fight won. The early returns keep victory from being declared
                    // on the frame a form change starts.
                    if (finalBoss.chaosMode)
                    {
                        if (!secondFormStarted)
                        {
                            secondFormStarted = true;
                            StartCoroutine(ChaosIntro());
                        }
                        return;
                    }
                    if (superModeAvailable && !finalBoss.superMode)
                    {
                        if (!thirdFormStarted)
                        {
                            thirdFormStarted = true;
                            StartCoroutine(SuperIntro());
                        }
                        return;
                    }
                }
                // bossDefeated keeps this block to one run; BossOutro announces victory again
                // itself.
                bossDefeated = true;
                GameController.stageTitleUI.AnnounceVictory();
                StartCoroutine(BossOutro());
                return;
            }
            // The exit waits until BossOutro has set bossDespawned, and HandlePvP holds it back
            // further while it returns true.
            if (!bossDespawned) return;

            if (HandlePvP())
            {
                return;
            }
            if (!exitSpawned)
            {
                exitSpawned = true;
                StartCoroutine(ActivateExitPortal());
            }
        }
    }
    public IEnumerator ChaosIntro()
    {
        boss.health.invulnerable = true;
        boss.health.showDamageNumbers = false;

        if (playBossDialog)
        {
            GameController.PauseAllPlayers(true);

            // HandleDialog is polled every frame until it returns true.
            while (!GameUI.dialogManager.HandleDialog(bossChaosIntroDialogID))
            {
                yield return null;
            }
        }

        boss.fsm.ChangeState("Intro");

        // The boss stays in its Intro state for 3.15 seconds before returning to its default state
        // and becoming damageable.
        yield return new WaitForSeconds(3.15f);

        if (playBossDialog)
        {
            GameController.PauseAllPlayers(false);
        }

        boss.fsm.ChangeState(boss.fsm.defaultStateName);

        boss.health.invulnerable = false;
        boss.health.showDamageNumbers = true;
        bossSpawned = true;
    }
    public IEnumerator SuperIntro()
    {
        boss.health.invulnerable = true;
        boss.health.showDamageNumbers = false;

        // Drops 50 at the boss position in boss rush mode and 25 otherwise.
        LootManager.DropPlat(boss.transform.position, Level.isBossRushMode ? 50 : 25);

        if (playBossDialog)
        {
            GameController.PauseAllPlayers(true);

            while (!GameUI.dialogManager.HandleDialog(bossSuperIntroDialogID))
            {
                yield return null;
            }
        }

        // Checked before the loop below removes OneHPOneDamage from every inventory.
        bool restoreHP = Inventory.EitherPlayerHasItem(OneHPOneDamage.staticID);
        foreach (Player player in GameController.activePlayers)
        {
            if (player == null) continue;
            if (player.health == null) continue;

            // Each player with health gets devadeMod on evade and loses the OneHPOneDamage and
            // FlatDamage items; with restoreHP set, each is also healed by 999.
            player.health.evadeStat.Modify(devadeMod, true);
            player.inventory.RemoveItem(OneHPOneDamage.staticID, true, true);
            player.inventory.RemoveItem(FlatDamage.staticID, true, true);
            if (restoreHP)
            {
                player.health.RestoreHealth(999, true, true, true, true);
            }
        }

        boss.fsm.ChangeState("Intro");

        yield return new WaitForSeconds(3f);

        if (playBossDialog)
        {
            GameController.PauseAllPlayers(false);
        }

        boss.fsm.ChangeState(boss.fsm.defaultStateName);
        boss.health.showDamageNumbers = true;

        bossSpawned = true;
    }
    public IEnumerator SummonArena()
    {
        boss.anim.Play("GroundSlamDownHoodless", -1, 0.0f);

        yield return Globals.waitForQuarter;

        CameraController.ShakeCamera(1, false);

        SoundManager.PlayBGM("FinalBoss");

        SoundManager.PlayAudio("ChaosLightningCrackle");
        SoundManager.PlayAudio("ChaosFormLong");

        // Switches on every child of FinalBossArena and turns off the FinalBossStageObjects root,
        // swapping the walkup scenery for the arena.
        foreach (Transform child in GameObject.Find("FinalBossArena").transform) // turn on bg
        {
            child.gameObject.SetActive(true);
        }

        GameObject.Find("FinalBossStageObjects").SetActive(false);

        SpriteRenderer throneRenderer = GameObject.Find("FinalBossWalkup").GetComponentInChildren<SpriteRenderer>();
        SpriteRenderer throneOverlayRenderer = throneRenderer.transform.Find("FinalBossWalkupOverlay").GetComponentInChildren<SpriteRenderer>();
        // Reading .material gives this renderer its own material instance, so the dissolve and
        // flash values set below affect only the throne sprite.
        Material throneMat = throneRenderer.material;
        throneOverlayRenderer.enabled = false;

        float dissolveAmount = 0;
        throneMat.SetFloat("_FlashAmount", 1);

        if (!playBossDialog)
        {
            // Only when dialog is skipped are players placed 4 units below the spawn point, 8
            // units apart and centred on its x. Example: with 2 players, offsets are (-4, -4) and
            // (4, -4); with 3 players, x offsets are -8, 0 and 8.
            Vector3 axis = Vector3.right * 4;
            Vector3 targetPos = bossSpawnPosition + Vector3.down * 4 - axis * (GameController.activePlayers.Length - 1);
            foreach (Player player in GameController.activePlayers)
            {
                if (player == null) continue;

                player.TeleportToArea(targetPos);
                targetPos += axis * 2;
            }
        }

        yield return waitForSplitSec;

        stageLight.intensity = 0.4f;
        lightContainer.SetActive(false);

        // Each step adds 0.025 and waits 0.025 seconds, so the dissolve takes about 40 steps,
        // roughly one second. Flash is 1 - 4 × dissolve, clamped to 0..1, so it reaches 0 at
        // dissolve 0.25, about ten steps in.
        while (dissolveAmount < 1)
        {
            dissolveAmount += 0.025f; 
            throneMat.SetFloat("_DissolveAmount", dissolveAmount);
            throneMat.SetFloat("_FlashAmount", Mathf.Clamp(1 - dissolveAmount * 4, 0, 1));
            yield return waitForSplitSec;
        }
        // Explicit final values cover float rounding from the repeated additions.
        throneMat.SetFloat("_DissolveAmount", 1);
        throneMat.SetFloat("_FlashAmount", 0);

        boss.anim.Play("StandUpHoodless", -1, 0.0f);
    }
    public override IEnumerator BossIntro()
    {
        ChaosBundle.LoadBGM("FinalBoss");
        CameraController camController = GameController.cameraController;
        Vector3 originalCameraPosition = cameraLockPosition == Vector3.zero ? camController.transform.position : cameraLockPosition;
        bool horiOnly;
        bool vertOnly;
        // With overrideCameraLocks, the flags are the inverted override values; otherwise they are
        // the camera's current settings. They are applied again when the intro ends.
        if (overrideCameraLocks)
        {
            horiOnly = !overrideHoriLockValue;
            vertOnly = !overrideVertLockValue;
        }
        else
        {
            horiOnly = camController.HoriMoveOnly;
            vertOnly = camController.VertMoveOnly;
        }
        int torchCount = 14;
        Torch[] torches = new Torch[torchCount];
        Torch[] finalTorches = new Torch[4];
        GameObject lightsObj = GameObject.Find("Lights");
        finalTorches[0] = lightsObj.transform.Find("TorchCornerL").GetComponent<Torch>();
        finalTorches[1] = lightsObj.transform.Find("TorchCornerR").GetComponent<Torch>();
        finalTorches[2] = lightsObj.transform.Find("WallTorchL").GetComponent<Torch>();
        finalTorches[3] = lightsObj.transform.Find("WallTorchR").GetComponent<Torch>();
        // Fills torches in pairs from TorchRow0L/R through TorchRow6L/R, so index 2k is row k left
        // and 2k+1 is row k right.
        for (int i = 0; i < torchCount; i += 2)
        {
            torches[i] = lightsObj.transform.Find("TorchRow" + i / 2 + "L").GetComponent<Torch>();
            torches[i + 1] = lightsObj.transform.Find("TorchRow" + i / 2 + "R").GetComponent<Torch>();
        }

        // Outside boss rush, the result is also copied onto the FinalBoss component.
        if (!Level.isBossRushMode)
        {
            if (!superModeAvailable)
            {
                // Lamps that Start only deactivated still count as present here.
                bool foundLamp = false;
                for (int i = 0; i < superModeLamps.Length; i++)
                {
                    if (superModeLamps[i] != null)
                    {
                        foundLamp = true;
                        break;
                    }
                }

                if (!foundLamp)
                {
                    superModeAvailable = true;
                }
            }
             
            if (superModeAvailable)
            {
                SoundManager.PlayAudio("WindHowl", 1, false, 0.5f);

                for (int i = 0; i < torchCount; i++)
                {
                    if (torches[i] == null) continue;

                    torches[i].torchColor = Torch.TorchColor.Purple;
                    torches[i].SetColor();

                    // The four corner and wall torches are recoloured in the same loop, during its
                    // first four passes.
                    if (i < 4 && finalTorches[i] != null)
                    {
                        finalTorches[i].torchColor = Torch.TorchColor.Purple;
                        finalTorches[i].SetColor();
                    }
                }
            }

            (boss as FinalBoss).superModeAvailable = superModeAvailable;
        } 

        if (playBossDialog)
        {
            GameController.PauseAllPlayers(true);

            camController.OverrideAndMoveCameraToLocation(null, bossSpawnPosition + bossCameraOffset);

            foreach (Player player in GameController.activePlayers)
            {
                player.anim.Play("RunUp");
            }

            // Lights pairs from the last row inward: i runs 13, 11, ..., 1, toggling (13,12) down
            // to (1,0), with 0.07 seconds after each of the seven pairs.
            for (int i = torchCount - 1; i > 0; i -= 2)
            {
                torches[i].Toggle();
                torches[i - 1].Toggle();

                SoundManager.PlayAudioWithDistance("MageFireballRelease", torches[i].transform.position);

                yield return waitForLamp;
            }

            yield return waitForLamp;

            // The four final torches light with one extra 0.07 second pause after the third; sound
            // plays at row torch positions 0 and 2.
            for (int i = 0; i < 4; i++)
            {
                finalTorches[i].Toggle();

                if (i % 2 == 0)
                {
                    SoundManager.PlayAudioWithDistance("MageFireballRelease", torches[i].transform.position);
                }

                if (i == 2)
                {
                    yield return waitForLamp;
                }
            }

            Vector3[] ogPos = new Vector3[GameController.activePlayers.Length];
            Vector2[] targetPos = new Vector2[GameController.activePlayers.Length];

            for (int i = 0; i < GameController.activePlayers.Length; i++)
            {
                ogPos[i] = GameController.activePlayers[i].transform.position;
                targetPos[i] = GameController.activePlayers[i].transform.position + Vector3.up * 5;
            }

            bool moveDone = false;
            float maxTimeElapsed = 5f;
            float timeElapsed = 0;
            // Ends when the last player's MoveToTarget in the loop returns true, or after 5
            // seconds of frame time.
            while (!moveDone)
            {
                if (timeElapsed >= maxTimeElapsed)
                {
                    moveDone = true;
                    yield return null;
                    break;
                }

                for (int i = 0; i < GameController.activePlayers.Length; i++)
                {
                    moveDone = GameController.activePlayers[i].movement.MoveToTarget(targetPos[i], 0f, 9f);
                }

                timeElapsed += Time.deltaTime;

                yield return null;
            }

            foreach (Player player in GameController.activePlayers)
            {
                player.anim.Play("IdleUp");
            }
        }

        boss.health.invulnerable = true;
        boss.health.showDamageNumbers = false;

        boss.healthBar.SetName(boss.BossDisplayName);
        boss.healthBar.FadeIn();

        yield return null;

        boss.fsm.ChangeState("Intro");

        yield return new WaitForSeconds(bossSpawnDelay);

        if (playBossDialog)
        {
            while (!GameUI.dialogManager.HandleDialog(bossIntroDialogID))
            {
                yield return null;
            }

            yield return Globals.waitForOne;
        }

        // Yielding the enumerator runs SummonArena to completion before the intro continues.
        yield return SummonArena();

        if (playBossDialog)
        {
            // The camera glides to the players' average position, and players stay paused until
            // the camera override finishes.
            camController.OverrideAndMoveCameraToLocation(null, GameController.GetPlayerPositionAverage(), 1.5f, false, true, horiOnly, vertOnly);

            while (camController.overrideCameraUpdate)
            {
                yield return null;
            }

            GameController.PauseAllPlayers(false);
        }
        else
        {
            // Without dialog the camera was never overridden, so only the saved lock flags are put
            // back.
            camController.HoriMoveOnly = horiOnly;
            camController.VertMoveOnly = vertOnly;
        }

        boss.enabled = true;
        yield return null;

        boss.fsm.ChangeState(boss.fsm.defaultStateName);
        boss.health.invulnerable = false;
        boss.health.showDamageNumbers = true;
        bossSpawned = true;
        SoundManager.PlayBGM("FinalBoss");
        finalBoss = boss as FinalBoss;
    }
    public override IEnumerator BossOutro()
    {
        boss.health.invulnerable = true;
        boss.health.showDamageNumbers = false;

        CheckForPerfectFight();

        SetPlayerInvulStatus(true);

        GameController.stageTitleUI.AnnounceVictory();

        yield return Globals.waitForOne;

        SoundManager.PlayBGM("");

        if (playBossDialog)
        {
            GameController.PauseAllPlayers(true);

            // The victory dialog is skipped after a super mode fight.
            if (!superModeAvailable)
            {
                while (!GameUI.dialogManager.HandleDialog(bossVictoryDialogID, true, true, 0.5f))
                {
                    yield return null;
                }

                yield return Globals.waitForHalf;
            }
        }
        else
        {
            // Without dialog, the first active player unlocks the skill key from
            // GetLockedChaosArcana when it is not empty, along with the UnlockThreeChaos
            // achievement.
            string lockedChanosBundle = LootManager.GetLockedChaosArcana();

            if (lockedChanosBundle != "")
            {
                Player player = GameController.activePlayers[0];
                player.HandleSkillUnlock(lockedChanosBundle, player.skillsDict[lockedChanosBundle].hasSignatureVariant);

                AchievementManager.UnlockAchievement(Achievement.UnlockThreeChaos);
            }
        }

        boss.fsm.ChangeState("Outro");

        // Waits until the boss object is destroyed, which Unity's null check reports as null.
        while (boss != null)
        {
            yield return null;
        }

        RunData.superSuraDefeated = superModeAvailable;

        foreach (Player player in GameController.activePlayers)
        {
            if (player == null) continue;
            if (player.health == null) continue;

            // Removes the evade modifier added in SuperIntro.
            player.health.evadeStat.Modify(devadeMod, false);
        }

        yield return Globals.waitForQuarter;

        // Lets Update move on to HandlePvP and the exit portal.
        bossDespawned = true;

        SetPlayerInvulStatus(false);
    }
    public virtual IEnumerator ActivateExitPortal()
    {
        SoundManager.PlayBGM("");

        // After PvP, dead players are reset, and every player's health goes back to the amount
        // stored under their player ID.
        if (pvpStarted)
        {
            GameController.stageTitleUI.AnnounceVictory();
            yield return new WaitForSeconds(1.5f);

            foreach (Player player in GameController.activePlayers)
            {
                if (player.fsm.currentStateName.Contains("Dead"))
                {
                    player.ResetPlayer(false, false, true);
                }

                player.health.healthStat.CurrentValue = playerOriginalHealthAmounts[player.playerID];
                player.spawnGhostOnDeath = true;
            }
        }

        if (pvpAttempted)
        {
            GameController.TogglePvpMode(false);

            yield return Globals.waitForHalf;
        }

        yield return Globals.waitForThreeQts;

        if (!Level.isBossRushMode)
        {
            GameController.overlayEffects.anim.Play("FadeToBlack");
        }

        yield return Globals.waitForQuarter;

        GameController.PauseAllPlayers(true);

        // Each player departs through a randomly rotated portal effect and is hidden, 0.15 seconds
        // apart.
        foreach (Player player in GameController.activePlayers)
        {
            AnimEffect animEffect = PoolManager.GetPoolItem<AnimEffect>("ChaosPortal");
            animEffect.Play(player.hurtBoxTransform.position, "Depart", 0, Vector2.zero, 0.75f, 1, new Vector3(0, 0, Random.Range(0f, 360f)));
            player.Hide();

            SoundManager.PlayAudioWithDistance("Teleport", player.transform.position, null, 24f, 0.075f);

            yield return Globals.waitFor0p15;
        }

        yield return Globals.waitForThreeQts;

        // Boss rush ends with a timestamp, a stopped timer, a saved run history entry and the
        // death summary; a normal run shows the ending summary.
        if (Level.isBossRushMode)
        {
            RunData.AddTimeStamp();
            GameController.pauseTimer = true;
            RunHistoryEntry.Save();
            GameUI.deathSummary.Activate(0f);
        }
        else
        {
            GameController.levelSummary.Activate("Ending");
        }
    }
    private void SetPlayerInvulStatus(bool givenStatus)
    {
        foreach (Player player in GameController.activePlayers)
        {
            // Null and dead players are skipped, so their invulnerability flag is left as it was.
            if (player == null || player.IsDead) continue;

            player.health.invulnerable = givenStatus;

            // Granting invulnerability also clears every damage-over-time effect; revoking it
            // leaves them alone.
            if (givenStatus)
            {
                player.dotManager.RemoveAll(true);
            }
        }
    }
}
