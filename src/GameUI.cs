using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's main UI canvas, created once by GameController from the GameUI prefab and kept
/// across scenes. Its children hold the pause menu, the options menu, the death summary, the
/// dialog box, the two players' lower HUDs, the notice line and the money display; they are
/// reached through the static members here. It also keeps the button icons shown for each input
/// (keyboard keys and gamepad buttons), rebuilt by LoadInputButtonSprites when bindings or the
/// gamepad type change.
/// </summary>
public class GameUI : MonoBehaviour
{
    /// <summary>
    /// A sprite dictionary whose indexer gives null for a missing name instead of throwing, so a
    /// missing icon leaves an image blank.
    /// </summary>
    public class SpriteDict : Dictionary<string, Sprite>
    {
        public new Sprite this[string key]
        {
            get
            {
                Sprite sprite;
                return key != null && TryGetValue(key, out sprite) ? sprite : null;
            }
            set { base[key] = value; }
        }
    }

    public const string keyboardKeysPath = "Assets/Sprites/UI/KeyboardKeys.png";
    public const string uiButtonsPath = "Assets/Sprites/UI/UIButtons.png";

    private static GameUI instance;

    public static DialogManager dialogManager;
    public static PauseMenuUI pauseMenu;
    public static DeathSummaryUI deathSummary;
    public static LowerHUD P1Hud;
    public static LowerHUD P2Hud;

    // Gamepad icon family, set from the options; with neither set, the generic (Xbox-style)
    // icons are shown.
    public static bool psGamepad = false;
    public static bool switchGamepad = false;

    public static SpriteDict KeyboardKeyIcons = new SpriteDict();
    public static SpriteDict UIButtonIcons = new SpriteDict();

    // Button name (as asked of GetInputSprite) -> icon, one table per input scheme.
    private static SpriteDict keyboardInputSprites = new SpriteDict();
    private static SpriteDict gamepadInputSprites = new SpriteDict();

    // Keyboard: button name -> Rewired action whose bound key is shown.
    private static readonly Dictionary<string, string> keyboardActionNames = new Dictionary<string, string>()
    {
        { "Slot0", "Skill0" }, { "Slot1", "Skill1" }, { "Slot2", "Skill2" },
        { "Slot3", "Skill3" }, { "Slot4", "Skill4" }, { "Slot5", "Skill5" },
        { "Interact", "Interact" }, { "EquipMenu", "EquipMenu" }, { "Map", "Map" }
    };

    // Keyboard: buttons that are not rebindable, shown with a fixed key.
    private static readonly Dictionary<string, string> keyboardFixedKeys = new Dictionary<string, string>()
    {
        { "Confirm", "Space" }, { "Cancel", "Escape" }
    };

    // Gamepad: button name -> icon name in UIButtonIcons. The slots follow the equip window's
    // order: blue, green, yellow, red, left and right bumper.
    private static readonly Dictionary<string, string> gamepadIconNames = new Dictionary<string, string>()
    {
        { "Slot0", "GamepadButtonBlue" }, { "Slot1", "GamepadButtonGreen" }, { "Slot2", "GamepadButtonYellow" },
        { "Slot3", "GamepadButtonRed" }, { "Slot4", "LeftButton" }, { "Slot5", "RightButton" },
        { "Confirm", "GamepadButtonGreen" }, { "Cancel", "GamepadButtonRed" },
        { "Interact", "RightTrigger" }, { "EquipMenu", "LeftTrigger" }, { "Map", "Select" }
    };

    private Text noticeText;
    private float noticeTimer;
    private GameObject moneyStatusObj;
    private Text goldText;
    private Text platText;

    void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        dialogManager = GetComponentInChildren<DialogManager>(true);
        pauseMenu = GetComponentInChildren<PauseMenuUI>(true);
        deathSummary = GetComponentInChildren<DeathSummaryUI>(true);

        // The first lower HUD belongs to player 1 and the second to player 2.
        LowerHUD[] huds = GetComponentsInChildren<LowerHUD>(true);
        P1Hud = huds.Length > 0 ? huds[0] : null;
        P2Hud = huds.Length > 1 ? huds[1] : P1Hud;

        Transform child = transform.Find("NoticeMessage");
        noticeText = child != null ? child.GetComponentInChildren<Text>(true) : null;
        if (noticeText != null)
        {
            noticeText.text = string.Empty;
        }

        child = transform.Find("MoneyStatus");
        if (child != null)
        {
            moneyStatusObj = child.gameObject;
            Transform textTrans = child.Find("GoldText");
            goldText = textTrans != null ? textTrans.GetComponent<Text>() : null;
            textTrans = child.Find("PlatText");
            platText = textTrans != null ? textTrans.GetComponent<Text>() : null;
        }

        LoadInputButtonSprites();
    }

    void Update()
    {
        // Counted in real time so a notice also runs out while the game is paused.
        if (noticeTimer > 0f)
        {
            noticeTimer -= Time.unscaledDeltaTime;
            if (noticeTimer <= 0f && noticeText != null)
            {
                noticeText.text = string.Empty;
            }
        }

        if (moneyStatusObj != null && moneyStatusObj.activeSelf)
        {
            if (goldText != null && Player.goldWallet != null)
            {
                goldText.text = Player.goldWallet.balance.ToString();
            }
            if (platText != null && Player.platWallet != null)
            {
                platText.text = Player.platWallet.balance.ToString();
            }
        }
    }

    /// <summary>
    /// Shows the message on the notice line for duration seconds; a new message replaces the
    /// one showing, so " " clears it.
    /// </summary>
    public static void BroadcastNoticeMessage(string message, float duration = 3f)
    {
        if (instance == null || instance.noticeText == null)
        {
            return;
        }
        instance.noticeText.text = message;
        instance.noticeTimer = duration;
    }

    /// <summary>
    /// Shows or hides the gold and platinum totals.
    /// </summary>
    public static void SetMoneyStatus(bool status)
    {
        if (instance == null || instance.moneyStatusObj == null)
        {
            return;
        }
        instance.moneyStatusObj.SetActive(status);
    }

    /// <summary>
    /// Opens the pause menu if it is closed, closes it if it is open.
    /// </summary>
    public static void TogglePause()
    {
        if (pauseMenu == null)
        {
            return;
        }
        if (!pauseMenu.paused)
        {
            pauseMenu.gameObject.SetActive(true);
            pauseMenu.TogglePause();
        }
        else
        {
            pauseMenu.TogglePause();
            pauseMenu.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Player 0 takes the first lower HUD and every other player the second.
    /// </summary>
    public static LowerHUD ClaimLowerHUD(Player newPlayer)
    {
        LowerHUD hud = GetLowerHUD(newPlayer.playerID);
        if (hud != null)
        {
            hud.Claim(newPlayer);
        }
        return hud;
    }

    /// <summary>
    /// Hides or shows the lower HUD of the given player while a full-screen menu is open; a HUD
    /// no player holds stays hidden.
    /// </summary>
    public static void ToggleLowerHud(bool show, int playerID)
    {
        LowerHUD hud = GetLowerHUD(playerID);
        if (hud == null || hud.player == null)
        {
            return;
        }
        if (!show && hud.EquipMenuOpen)
        {
            hud.SetEquipMenuStatus(false);
        }
        hud.gameObject.SetActive(show);
        if (show && hud.cooldownUI != null)
        {
            hud.cooldownUI.RefreshEntries();
        }
    }

    private static LowerHUD GetLowerHUD(int playerID)
    {
        return playerID == 0 ? P1Hud : P2Hud;
    }

    /// <summary>
    /// Redraws every claimed cooldown bar, e.g. after skills, bindings or icons changed.
    /// </summary>
    public static void RefreshCDUI()
    {
        foreach (LowerHUD hud in new LowerHUD[] { P1Hud, P2Hud })
        {
            if (hud != null && hud.player != null && hud.cooldownUI != null)
            {
                hud.cooldownUI.RefreshEntries();
            }
        }
    }

    /// <summary>
    /// The icon of a button ("Confirm", "Cancel", "Interact", "EquipMenu", "Map", "Slot0" to
    /// "Slot5") for the given input scheme; null when there is none.
    /// </summary>
    public static Sprite GetInputSprite(ChaosInputDevice.InputScheme inputScheme, string buttonName)
    {
        if (KeyboardKeyIcons.Count == 0 && UIButtonIcons.Count == 0)
        {
            LoadInputButtonSprites();
        }
        return inputScheme == ChaosInputDevice.InputScheme.Keyboard ? keyboardInputSprites[buttonName] : gamepadInputSprites[buttonName];
    }

    /// <summary>
    /// Loads the key and button icon sheets (once) and rebuilds both button tables: keyboard
    /// icons follow the current key bindings, gamepad icons the chosen gamepad family.
    /// </summary>
    public static void LoadInputButtonSprites()
    {
        if (KeyboardKeyIcons.Count == 0)
        {
            AddSprites(KeyboardKeyIcons, keyboardKeysPath);
        }
        if (UIButtonIcons.Count == 0)
        {
            AddSprites(UIButtonIcons, uiButtonsPath);
        }

        keyboardInputSprites.Clear();
        foreach (KeyValuePair<string, string> kvp in keyboardActionNames)
        {
            keyboardInputSprites[kvp.Key] = KeyboardKeyIcons[GetKeyIconName(InputMapHelper.GetActionKeyCode(kvp.Value, false))];
        }
        foreach (KeyValuePair<string, string> kvp in keyboardFixedKeys)
        {
            keyboardInputSprites[kvp.Key] = KeyboardKeyIcons[kvp.Value];
        }

        gamepadInputSprites.Clear();
        string familyPrefix = psGamepad ? "PS" : switchGamepad ? "Switch" : string.Empty;
        foreach (KeyValuePair<string, string> kvp in gamepadIconNames)
        {
            // A family's own icon is used where the sheet has one, the generic icon otherwise.
            Sprite icon = familyPrefix != string.Empty ? UIButtonIcons[familyPrefix + kvp.Value] : null;
            gamepadInputSprites[kvp.Key] = icon ?? UIButtonIcons[kvp.Value];
        }
    }

    private static void AddSprites(SpriteDict dict, string sheetPath)
    {
        Sprite[] sprites = ChaosBundle.GetWithSubAssets<Sprite>(sheetPath);
        if (sprites == null)
        {
            return;
        }
        foreach (Sprite sprite in sprites)
        {
            if (sprite != null)
            {
                dict[sprite.name] = sprite;
            }
        }
    }

    /// <summary>
    /// Mouse buttons are named M1, M2, M3...; every other key by its KeyCode name (Space, Q,
    /// Escape...).
    /// </summary>
    private static string GetKeyIconName(KeyCode keyCode)
    {
        switch (keyCode)
        {
            case KeyCode.Mouse0: return "M1";
            case KeyCode.Mouse1: return "M2";
            case KeyCode.Mouse2: return "M3";
            case KeyCode.Mouse3: return "M4";
            case KeyCode.Mouse4: return "M5";
            case KeyCode.Mouse5: return "M6";
        }
        return keyCode.ToString();
    }
}
