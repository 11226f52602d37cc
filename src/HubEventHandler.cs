/*
 * Unity component for the hub level. On Start it shows or hides areas based on save data, then
 * either disables itself or stays active for a one-time knight cutscene. When the player's ally
 * floor contact enters its 2D trigger, the cutscene coroutine pauses players, waits for a dialog
 * to finish, unpauses and disables the component. When the game is cleared it also subscribes to
 * level loads to reset the static cursePurchased flag, and it unsubscribes on destroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Chaos;
using UnityEngine;

public class HubEventHandler : MonoBehaviour
{
    private void Start()
    {
        this.ToggleNoxArea();
        this.ToggleBossRushArea();
        // The component stays active only after PlayerRoomTutorial or when the static override is
        // set; otherwise the trigger is switched off.
        if (GameController.prevLevelName == "PlayerRoomTutorial" || HubEventHandler.playCutSceneOverride)
        {
            return;
        }
        this.Disable();
    }

    private void ToggleBossRushArea()
    {
        int num = 0;
        // Defeat counts are summed across all five bosses, so three defeats of one boss also reach
        // the threshold of 3.
        foreach (string bossName in this.bossNameList)
        {
            if (GameDataManager.gameData != null && GameDataManager.gameData.gameStats != null)
            {
                num += GameDataManager.gameData.gameStats.GetEnemyDefeatedCount(bossName);
            }
        }
        if (num >= 3 || GameDataManager.GameCleared)
        {
            this.bossRushCrates.SetActive(false);
            this.bossRushArea.SetActive(true);
            return;
        }
        this.bossRushArea.SetActive(false);
        this.bossRushCrates.SetActive(true);
    }

    private void ToggleNoxArea()
    {
        if (GameDataManager.GameCleared)
        {
            this.noxArea.SetActive(true);
            this.jewelerArea.SetActive(false);
            GameController.levelLoadEventHandlers += this.OnLevelLoad;
            return;
        }
        this.noxArea.SetActive(false);
        this.jewelerArea.SetActive(true);
    }

    private void Disable()
    {
        base.enabled = false;
        base.gameObject.SetActive(false);
    }

    public void OnTriggerEnter2D(Collider2D other)
    {
        if (other.gameObject.tag != "Player" || !other.gameObject.name.Contains("AllyFloorContact"))
        {
            return;
        }
        base.StartCoroutine(this.LanovaKnightCutScene());
    }

    public IEnumerator LanovaKnightCutScene()
    {
        HubEventHandler.playCutSceneOverride = false;
        for (int i = 0; i < this.knightPositions.Length; i++)
        {
            // Each alert sits at its knight position plus emoteOffset; for example, (34.5, -25.25)
            // becomes (-3.5, 7.25).
            PoolManager.GetPoolItem<EmoteEmitter>().Emit(EmoteType.Alert, new int?(1), new Vector3?(this.knightPositions[i] + this.emoteOffset), null, null, 0f, null, null);
        }
        GameController.PauseAllPlayers(true);
        yield return Globals.waitForQuarter;
        // HandleDialog is polled once per frame until it returns true.
        while (!GameUI.dialogManager.HandleDialog("HumanKnight0-HubIntro", true, false, 0f))
        {
            yield return null;
        }
        GameController.PauseAllPlayers(false);
        this.Disable();
        yield break;
    }

    private void OnDestroy()
    {
        // This also runs when OnLevelLoad was never added; removing a handler that is not present
        // leaves the delegate unchanged.
        GameController.levelLoadEventHandlers -= this.OnLevelLoad;
    }

    public void OnLevelLoad(string nextLevel, string prevLevelName)
    {
        // Any move to a level other than PlayerRoom clears the flag. Being static, the flag
        // outlives this component.
        if (nextLevel != "PlayerRoom")
        {
            HubEventHandler.cursePurchased = false;
        }
    }

    public GameObject noxArea;

    public GameObject jewelerArea;

    public GameObject bossRushArea;

    public GameObject bossRushCrates;

    private Vector3 emoteOffset = new Vector3(-38f, 32.5f, 0f);

    private Vector3[] knightPositions = new Vector3[]
    {
        new Vector3(34.5f, -25.25f, 0f),
        new Vector3(41.5f, -25.25f, 0f),
        new Vector3(27.5f, -8f, 0f),
        new Vector3(48.5f, -8f, 0f)
    };

    public static bool cursePurchased = false;

    public static bool playCutSceneOverride = false;

    private List<string> bossNameList = new List<string>
    {
        "EarthBoss",
        "FireBoss",
        "IceBoss",
        "AirBoss",
        "LightningBoss"
    };
}
