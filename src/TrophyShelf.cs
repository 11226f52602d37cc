using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shelf in the hub that holds one trophy per game mode (children Trophy0, Trophy1, Trophy2
/// for Standard, Speed and Endless); a trophy shows once a run of that mode is on record. A player
/// standing at the shelf opens the run history board with Interact; the board is handed the shelf
/// so a history reset can clear the trophies.
/// </summary>
public class TrophyShelf : MonoBehaviour
{
    private GameObject[] trophies;
    private readonly List<Player> playersInRange = new List<Player>();

    void Awake()
    {
        List<GameObject> found = new List<GameObject>();
        int loopNum = 0;
        Transform trophy = transform.Find("Trophy" + loopNum);
        while (trophy != null)
        {
            found.Add(trophy.gameObject);
            loopNum++;
            trophy = transform.Find("Trophy" + loopNum);
        }
        trophies = found.ToArray();
    }

    void Start()
    {
        RunHistoryUI.LoadData();
        UpdateTrophies();
    }

    public void UpdateTrophies()
    {
        if (trophies == null)
        {
            return;
        }
        bool[] earned = new bool[trophies.Length];
        foreach (RunHistoryEntry entry in RunHistoryUI.runEntryData)
        {
            if (entry != null && (int)entry.gameMode >= 0 && (int)entry.gameMode < earned.Length)
            {
                earned[(int)entry.gameMode] = true;
            }
        }
        for (int i = 0; i < trophies.Length; i++)
        {
            trophies[i].SetActive(earned[i]);
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        Player player = GetPlayer(col);
        if (player != null && !playersInRange.Contains(player))
        {
            playersInRange.Add(player);
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        Player player = GetPlayer(col);
        if (player != null && playersInRange.Remove(player) && player.overheadPrompt != null)
        {
            player.overheadPrompt.HidePrompt("Interact");
        }
    }

    private static Player GetPlayer(Collider2D col)
    {
        if (col.gameObject.tag != "Player" || col.transform.parent == null)
        {
            return null;
        }
        return col.transform.parent.GetComponent<Player>();
    }

    void Update()
    {
        playersInRange.RemoveAll(p => p == null);
        RunHistoryUI board = RunHistoryUI.Instance;
        if (board == null || GameUI.pauseMenu == null || GameUI.pauseMenu.paused || board.gameObject.activeSelf)
        {
            return;
        }

        foreach (Player player in playersInRange)
        {
            if (player.fsm.currentStateName == "Paused" || player.fsm.currentStateName.Contains("Dead"))
            {
                continue;
            }
            player.overheadPrompt.DisplayPrompt("Interact");
            // Opens on release: the board itself starts a history reset on an Interact press, so
            // the press that opens it must not also count there.
            if (player.inputDevice.GetButtonUp("Interact"))
            {
                player.overheadPrompt.HidePrompt("Interact");
                SoundManager.PlayAudio("MenuMove");
                board.Toggle(true, player, this);
                return;
            }
        }
    }
}
