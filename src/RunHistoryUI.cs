/*
 * Shows a persistent panel of the best recorded run for each of three game modes and lets the
 * player wipe that history. A single instance survives scene loads; Toggle shows it for a player
 * and shelf, and Update hides it again once that player moves more than 4 units away. Pressing
 * Interact pauses the player and starts a confirmation dialog that must be accepted three times in
 * a row before entries are cleared, saved and redrawn. Run data lives in static fields so it can
 * be loaded before the panel is shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RunHistoryUI : MonoBehaviour
{
	public static RunHistoryUI Instance
	{
		get
		{
			return RunHistoryUI.instance;
		}
	}

	public static GameObject Prefab
	{
		get
		{
			// Loaded from the bundle on first access, then cached.
			return RunHistoryUI.prefab ?? (RunHistoryUI.prefab = ChaosBundle.Get("Assets/Prefabs/UI/RunHistoryUI.prefab"));
		}
	}

	private void Awake()
	{
		// A second copy destroys itself so only the first instance stays registered.
		if (RunHistoryUI.instance != null && RunHistoryUI.instance != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		RunHistoryUI.instance = this;
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		for (int i = 0; i < this.entries.Length; i++)
		{
			this.entries[i] = new RunHistoryEntryUI();
			// Panels LogEntry0 to LogEntry2 map to slots 0 to 2, the order Load uses for Standard,
			// Speed and Endless.
			this.entries[i].LoadRefs(base.transform.Find("HistoryLog/LogEntry" + i));
		}
		// Cached so Toggle can fade every graphic at once.
		this.graphicComps = base.GetComponentsInChildren<Graphic>();
		this.resetText = base.transform.Find("HistoryLog/ResetPrompt/ResetText").GetComponent<Text>();
		this.resetImage = base.transform.Find("HistoryLog/ResetPrompt/ResetImage").GetComponent<Image>();
		TextManager.AddUIRef("runHistoryUI-resetData", this.resetText, true);
	}

	private void Start()
	{
		RunHistoryUI.LoadData();
		this.Toggle(false, null, null);
	}

	private void Update()
	{
		if (!this.isActive || GameUI.pauseMenu.paused)
		{
			return;
		}
		// Moving farther than 4 units from where the panel opened, or losing the player, closes
		// it.
		if (this.currentPlayer == null || Vector2.Distance(this.currentPlayer.transform.position, this.activationPosition) > 4f)
		{
			this.Toggle(false, null, null);
		}
		else if (this.confirmationRequested)
		{
			this.HandleConfirm();
		}
		else
		{
			if (this.inputDev != null && this.currentPlayer != null)
			{
				if (this.inputDev.GetButtonDown("Interact"))
				{
					// The player stays paused until HandleConfirm returns it to its default state.
					this.currentPlayer.fsm.ChangeState("Paused", false);
					ConfirmHandlerUI.RequestConfirmation(this.confirmCount);
					this.confirmationRequested = true;
					this.confirmationStatus = false;
					return;
				}
			}
		}
	}

	/// <summary>
	/// While the dialog is open, each frame stores its latest answer; when it closes, a yes
	/// advances confirmCount and asks again until it reaches resetConfirmReq: three yeses in a row
	/// clear history, and any no resets the count to zero.
	/// </summary>
	private void HandleConfirm()
	{
		if (!this.confirmationRequested)
		{
			return;
		}
		if (ConfirmHandlerUI.RequestInProgress)
		{
			this.confirmationStatus = ConfirmHandlerUI.RequestConfirmation(0);
			return;
		}
		this.confirmationRequested = false;
		if (this.confirmationStatus)
		{
			this.confirmCount++;
			if (this.confirmCount < this.resetConfirmReq)
			{
				ConfirmHandlerUI.RequestConfirmation(this.confirmCount);
				this.confirmationRequested = true;
				this.confirmationStatus = false;
				return;
			}
			this.ResetRunHistory();
			SoundManager.PlayAudio("Equip", 1f, false, -1f, -1f);
		}
		this.confirmCount = 0;
		this.confirmationRequested = false;
		this.confirmationStatus = false;
		this.currentPlayer.fsm.ChangeState(this.currentPlayer.fsm.defaultStateName, false);
	}

	private void ResetRunHistory()
	{
		// Clears, saves, then reloads the static data so the shelf and panels redraw from the
		// emptied record.
		GameDataManager.gameVars.ClearRunEntries();
		GameDataManager.SaveGameVars();
		RunHistoryUI.LoadData();
		if (this.shelfRef != null)
		{
			this.shelfRef.UpdateTrophies();
		}
		this.Load();
	}

	public static void LoadData()
	{
		RunHistoryUI.runEntryData = GameDataManager.gameVars.GetRunEntries();
	}

	/// <summary>
	/// Each entry goes to the slot for its game mode; a later entry of the same mode overwrites an
	/// earlier one.
	/// </summary>
	private void Load()
	{
		this.ResetEntries();
		for (int i = 0; i < RunHistoryUI.runEntryData.Length; i++)
		{
			if (RunHistoryUI.runEntryData[i] != null)
			{
				switch (RunHistoryUI.runEntryData[i].gameMode)
				{
				case GameMode.Standard:
					this.entries[0].Load(RunHistoryUI.runEntryData[i], this);
					this.entries[0].newRecordMarker.enabled = RunHistoryUI.newRecordFlags[0];
					break;
				case GameMode.Speed:
					this.entries[1].Load(RunHistoryUI.runEntryData[i], this);
					this.entries[1].newRecordMarker.enabled = RunHistoryUI.newRecordFlags[1];
					break;
				case GameMode.Endless:
					this.entries[2].Load(RunHistoryUI.runEntryData[i], this);
					this.entries[2].newRecordMarker.enabled = RunHistoryUI.newRecordFlags[2];
					break;
				}
			}
		}
	}

	public void Toggle(bool show = true, Player givenPlayer = null, TrophyShelf givenShelf = null)
	{
		if (show)
		{
			this.Load();
			// Falls back to the first active player when none is given.
			if (givenPlayer == null && GameController.activePlayers.Length > 0)
			{
				givenPlayer = GameController.activePlayers[0];
			}
			if (givenPlayer != null)
			{
				this.currentPlayer = givenPlayer;
				this.activationPosition = givenPlayer.transform.position;
				this.inputDev = givenPlayer.inputDevice;
				this.resetImage.sprite = GameUI.GetInputSprite(this.inputDev.inputScheme, "Interact");
			}
			if (givenShelf != null)
			{
				this.shelfRef = givenShelf;
			}
			this.isActive = true;
			if (base.gameObject != null)
			{
				base.gameObject.SetActive(true);
			}
			foreach (Graphic graphic in this.graphicComps)
			{
				// Shown graphics fade in over 0.18 seconds; hiding sets alpha to zero at once so
				// the next show fades from zero.
				graphic.CrossFadeAlpha(1f, 0.18f, false);
			}
		}
		else
		{
			this.currentPlayer = null;
			this.activationPosition = Vector2.zero;
			this.inputDev = null;
			this.isActive = false;
			if (base.gameObject != null)
			{
				base.gameObject.SetActive(false);
			}
			foreach (Graphic graphic2 in this.graphicComps)
			{
				graphic2.CrossFadeAlpha(0f, 0f, false);
			}
			// Closing also ends any confirmation dialog still open.
			ConfirmHandlerUI.ForceQuitConfirmation();
		}
	}

	private void ResetEntries()
	{
		for (int i = 0; i < this.entries.Length; i++)
		{
			if (this.entries[i] != null)
			{
				this.entries[i].Reset();
			}
		}
	}

	private static RunHistoryUI instance = null;

	private static GameObject prefab;

	/// <summary>
	/// Indexed by the same slot as entries: 0 Standard, 1 Speed, 2 Endless.
	/// </summary>
	public static bool[] newRecordFlags = new bool[3];

	public static RunHistoryEntry[] runEntryData = new RunHistoryEntry[3];

	public static Color itemBGColor = new Color(0.177f, 0.177f, 0.177f);

	public static Color arcanaDisabledBGColor = new Color(0.8f, 0.8f, 0.8f);

	public static Color cursedItemBGColor = new Color(0.51f, 0.11f, 0.11f, 0.3f);

	public static Color cursedItemOutlineColor = new Color(0.18431f, 0.11373f, 0.11373f);

	private bool confirmationRequested = true;

	private bool confirmationStatus;

	private Vector2 activationPosition = Vector2.zero;

	private RunHistoryEntryUI[] entries = new RunHistoryEntryUI[3];

	private TrophyShelf shelfRef;

	private Graphic[] graphicComps;

	public Sprite[] arcanaSprites;

	public Sprite[] runModSprites;

	private bool isActive;

	private Player currentPlayer;

	private ChaosInputDevice inputDev;

	public Text resetText;

	public Image resetImage;

	/// <summary>
	/// Number of consecutive yes answers needed before history is cleared.
	/// </summary>
	private int resetConfirmReq = 3;

	private int confirmCount;
}
