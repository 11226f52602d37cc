using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dialog box of the game UI (a child of GameUI, reached through GameUI.dialogManager). It
/// holds every conversation script of the current language by ID (dialogDict), the speakers that
/// the messages name (speakerDict) and their portrait sprites (portraitSprites), and shows one
/// message at a time, written out letter by letter ("ghost write").
///
/// Two ways to drive it:
/// - NPCs and other scripts call DisplayDialog to show the next message of a script (it returns
///   false once the script has ended), then ResetDialog and Deactivate when they are done;
/// - cut scenes poll HandleDialog once a frame: it opens the script, advances it when a player
///   presses Confirm or Interact (or the spell key) and returns true once it has closed again.
///
/// The box is made of optional children, looked up by name: "DialogBox" (the object shown and
/// hidden; without it the manager's own object), "MessageBox" (Image), "MessageText" (Text),
/// "LeftSpeaker" and "RightSpeaker" (each with "Portrait", "Border" and "Fill" Images and a
/// "Name" Text) and "Options" (with "ConfirmText" and "CancelText" Texts).
/// </summary>
public class DialogManager : MonoBehaviour
{
    /// <summary>
    /// The ID of the script on screen; empty while the box is closed.
    /// </summary>
    public static string currentDialogID = string.Empty;
    /// <summary>
    /// True from the first message shown until the box is deactivated.
    /// </summary>
    public static bool dialogInProgress = false;

    // Dialog scripts and speaker files, one per language: the path plus Globals.langSubStrDict's
    // suffix (e.g. "Assets/Data/Dialog/Dialog_eng.json").
    private static string dialogAssetPath = "Assets/Data/Dialog/Dialog";
    private static string speakerAssetPath = "Assets/Data/Dialog/Speakers";
    public const string portraitsPath = "Assets/Sprites/UI/Portraits.png";

    private static Dictionary<string, DialogEntry> _dialogDict;
    private static Dictionary<string, DialogSpeakerInfo> _speakerDict;
    private static Dictionary<string, Sprite> _portraitSprites;
    private static bool dialogsLoaded;
    private static bool speakersLoaded;

    /// <summary>
    /// Every script by ID, loaded for TextManager.currentLanguage on first use; InitDialogDicts
    /// reloads it for another language.
    /// </summary>
    public static Dictionary<string, DialogEntry> dialogDict
    {
        get
        {
            // The files are read once the core bundle is loaded; until then the dictionary is empty.
            if (_dialogDict == null || !dialogsLoaded)
            {
                LoadDialogs(TextManager.currentLanguage);
            }
            return _dialogDict;
        }
    }

    /// <summary>
    /// Every speaker by ID. The players add their own speakers here (Player0, Player1); a reload
    /// for another language keeps them.
    /// </summary>
    public static Dictionary<string, DialogSpeakerInfo> speakerDict
    {
        get
        {
            if (_speakerDict == null)
            {
                _speakerDict = new Dictionary<string, DialogSpeakerInfo>();
            }
            if (!speakersLoaded)
            {
                LoadSpeakers(TextManager.currentLanguage);
            }
            return _speakerDict;
        }
    }

    /// <summary>
    /// Portrait and border sprites by name, from the portraits sheet.
    /// </summary>
    public static Dictionary<string, Sprite> portraitSprites
    {
        get
        {
            // Read from the core bundle once it is loaded; until then there are none.
            if (!ChaosBundle.bundleLoaded)
            {
                return new Dictionary<string, Sprite>();
            }
            if (_portraitSprites == null)
            {
                _portraitSprites = new Dictionary<string, Sprite>();
                Sprite[] sprites = ChaosBundle.GetWithSubAssets<Sprite>(portraitsPath);
                if (sprites != null)
                {
                    foreach (Sprite sprite in sprites)
                    {
                        if (sprite != null)
                        {
                            _portraitSprites[sprite.name] = sprite;
                        }
                    }
                }
            }
            return _portraitSprites;
        }
    }

    /// <summary>
    /// Letters written per second (unscaled time, so it also writes while the game is paused).
    /// </summary>
    public float ghostWriteSpeed = 40f;

    private bool active;
    private bool uiFound;
    private GameObject boxObj;
    private Image messageBox;
    private Text messageText;
    private SpeakerPanel leftPanel;
    private SpeakerPanel rightPanel;
    private GameObject optionsObj;
    private Text confirmText;
    private Text cancelText;

    // Ghost write state.
    private string fullMessage = string.Empty;
    private float lettersShown;
    private bool ghostWriting;

    // HandleDialog state: the script it runs, whether it waits for its start delay, whether it
    // paused the players.
    private string handledDialogID;
    private bool handleWaitingForStart;
    private float handleStartTimer;
    private bool handlePausedPlayers;

    public bool IsActive
    {
        get { return active; }
    }

    void Awake()
    {
        FindUI();
        if (!active && boxObj != null && boxObj != gameObject)
        {
            boxObj.SetActive(false);
        }
    }

    void Update()
    {
        if (!active || !ghostWriting)
        {
            return;
        }

        lettersShown += Time.unscaledDeltaTime * ghostWriteSpeed;
        int shownLength = VisibleLength(fullMessage, (int)lettersShown);
        if (shownLength >= fullMessage.Length)
        {
            EndGhostWrite();
        }
        else if (messageText != null)
        {
            messageText.text = fullMessage.Substring(0, shownLength);
        }
    }

    /// <summary>
    /// Loads the scripts and speakers of the given language (after a language change).
    /// </summary>
    public void InitDialogDicts(ChaosLang givenLang)
    {
        LoadDialogs(givenLang);
        if (_speakerDict == null)
        {
            _speakerDict = new Dictionary<string, DialogSpeakerInfo>();
        }
        LoadSpeakers(givenLang);
    }

    /// <summary>
    /// Shows a message of the script dialogID and opens the box. With index -1 it is the script's
    /// next message, else the message at index (the script then goes on from there). Returns false,
    /// showing nothing new, when the script is unknown, the index out of range or the script has
    /// ended. "{0}", "{1}" and "{2}" in the text are replaced by the three strings (the first is the
    /// player's name); instantText shows the whole text at once instead of writing it out.
    /// </summary>
    public bool DisplayDialog(string dialogID, int index = -1, string replace0 = "", string replace1 = "", string replace2 = "", bool instantText = false)
    {
        if (dialogID == null || !dialogDict.ContainsKey(dialogID))
        {
            Debug.Log("Dialog ID not found: " + dialogID);
            return false;
        }

        DialogEntry entry = dialogDict[dialogID];
        if (entry.messages == null)
        {
            return false;
        }
        if (index >= 0 && !entry.ResetToIndex(index))
        {
            return false;
        }

        DialogMessage message = entry.GetMessage();
        if (message == null)
        {
            return false;
        }

        currentDialogID = dialogID;
        dialogInProgress = true;
        ShowMessage(message, ReplaceArgs(message.message, replace0, replace1, replace2), instantText);
        return true;
    }

    /// <summary>
    /// Moves the script's cursor back to index (the first message by default); an unknown ID or an
    /// index out of range changes nothing.
    /// </summary>
    public void ResetDialog(string dialogID, int index = 0)
    {
        if (dialogID != null && dialogDict.ContainsKey(dialogID) && dialogDict[dialogID].messages != null)
        {
            dialogDict[dialogID].ResetToIndex(index);
        }
    }

    /// <summary>
    /// Closes the box. forceClose (a level load, a portal) also rewinds the script on screen and
    /// drops a cut scene's HandleDialog run, whose coroutine is gone by then.
    /// </summary>
    public void Deactivate(bool forceClose = false)
    {
        if (forceClose)
        {
            ResetDialog(currentDialogID);
            handledDialogID = null;
            handleWaitingForStart = false;
        }

        active = false;
        ghostWriting = false;
        dialogInProgress = false;
        currentDialogID = string.Empty;

        FindUI();
        if (boxObj != null)
        {
            boxObj.SetActive(false);
        }
    }

    /// <summary>
    /// If a message is still being written out, shows it whole and returns true (the press that
    /// asked for it is used up); otherwise returns false.
    /// </summary>
    public bool EndGhostWrite()
    {
        if (!active || !ghostWriting)
        {
            return false;
        }

        ghostWriting = false;
        lettersShown = fullMessage.Length;
        if (messageText != null)
        {
            messageText.text = fullMessage;
        }
        return true;
    }

    /// <summary>
    /// Runs the script dialogID for a cut scene; call it once a frame until it returns true. The
    /// first call rewinds the script and, after startDelay seconds (unscaled), shows its first
    /// message; later calls advance it when any active player presses Confirm or Interact (or,
    /// with useSpellKey, the first arcana key), a press during the writing only completing the
    /// text. When the script has ended (or the box was closed by others) it rewinds the script,
    /// closes the box and returns true. pausePlayers pauses the players for the length of it.
    /// </summary>
    public bool HandleDialog(string dialogID, bool useSpellKey = false, bool pausePlayers = false, float startDelay = 0f)
    {
        if (handledDialogID != dialogID)
        {
            handledDialogID = dialogID;
            handlePausedPlayers = pausePlayers;
            if (pausePlayers)
            {
                GameController.PauseAllPlayers(true);
            }
            ResetDialog(dialogID);
            handleWaitingForStart = true;
            handleStartTimer = startDelay;
        }

        if (handleWaitingForStart)
        {
            if (handleStartTimer > 0f)
            {
                handleStartTimer -= Time.unscaledDeltaTime;
                return false;
            }

            handleWaitingForStart = false;
            if (!DisplayDialog(dialogID))
            {
                return FinishHandledDialog(dialogID);
            }
            return false;
        }

        if (!active || currentDialogID != dialogID)
        {
            return FinishHandledDialog(dialogID);
        }

        if (!AdvancePressed(useSpellKey) || EndGhostWrite())
        {
            return false;
        }

        if (DisplayDialog(dialogID))
        {
            return false;
        }

        return FinishHandledDialog(dialogID);
    }

    private bool FinishHandledDialog(string dialogID)
    {
        ResetDialog(dialogID);
        // Only close the box if it still shows this script.
        if (currentDialogID == dialogID || !dialogInProgress)
        {
            Deactivate();
        }
        if (handlePausedPlayers)
        {
            GameController.PauseAllPlayers(false);
        }
        handledDialogID = null;
        handlePausedPlayers = false;
        return true;
    }

    private static bool AdvancePressed(bool useSpellKey)
    {
        foreach (Player player in GameController.activePlayers)
        {
            if (player == null || player.inputDevice == null)
            {
                continue;
            }
            if (player.inputDevice.GetButtonDown("Confirm") || player.inputDevice.GetButtonDown("Interact")
                || (useSpellKey && player.inputDevice.GetButtonDown("Skill0")))
            {
                return true;
            }
        }
        return false;
    }

    private void ShowMessage(DialogMessage message, string text, bool instantText)
    {
        FindUI();

        if (!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
        if (boxObj != null)
        {
            boxObj.SetActive(true);
        }
        active = true;

        DialogSpeakerInfo leftSpeaker = message.leftActive ? message.LeftSpeaker : null;
        DialogSpeakerInfo rightSpeaker = message.rightActive ? message.RightSpeaker : null;
        leftPanel.Show(leftSpeaker);
        rightPanel.Show(rightSpeaker);

        // The box takes the colour of the speaker shown, the left one first.
        DialogSpeakerInfo boxSpeaker = leftSpeaker ?? rightSpeaker;
        if (messageBox != null && boxSpeaker != null)
        {
            messageBox.color = boxSpeaker.messageBoxColor;
        }

        if (optionsObj != null)
        {
            optionsObj.SetActive(message.showOptions > 0);
        }
        if (message.showOptions > 0)
        {
            if (confirmText != null)
            {
                confirmText.text = message.confirmText;
            }
            if (cancelText != null)
            {
                cancelText.text = message.cancelText;
            }
        }

        fullMessage = text ?? string.Empty;
        lettersShown = 0f;
        ghostWriting = true;
        if (instantText || fullMessage.Length == 0)
        {
            EndGhostWrite();
        }
        else if (messageText != null)
        {
            messageText.text = string.Empty;
        }
    }

    private void FindUI()
    {
        if (uiFound)
        {
            return;
        }
        uiFound = true;

        Transform box = transform.Find("DialogBox");
        // Without a box child the manager's own object is the box, unless it sits on the GameUI
        // object itself, which must stay up.
        boxObj = box != null ? box.gameObject : (GetComponent<GameUI>() == null ? gameObject : null);
        Transform root = box != null ? box : transform;

        messageBox = FindComponent<Image>(root, "MessageBox");
        messageText = FindComponent<Text>(root, "MessageText");
        leftPanel = new SpeakerPanel(root.Find("LeftSpeaker"));
        rightPanel = new SpeakerPanel(root.Find("RightSpeaker"));
        Transform options = root.Find("Options");
        optionsObj = options != null ? options.gameObject : null;
        confirmText = FindComponent<Text>(options, "ConfirmText");
        cancelText = FindComponent<Text>(options, "CancelText");
    }

    private static T FindComponent<T>(Transform parent, string childName) where T : Component
    {
        if (parent == null)
        {
            return null;
        }
        Transform child = parent.Find(childName);
        return child != null ? child.GetComponent<T>() : null;
    }

    /// <summary>
    /// Replaces "{0}", "{1}" and "{2}" by the given strings; null strings leave their token.
    /// </summary>
    private static string ReplaceArgs(string text, string replace0, string replace1, string replace2)
    {
        if (text == null)
        {
            return string.Empty;
        }
        if (replace0 != null)
        {
            text = text.Replace("{0}", replace0);
        }
        if (replace1 != null)
        {
            text = text.Replace("{1}", replace1);
        }
        if (replace2 != null)
        {
            text = text.Replace("{2}", replace2);
        }
        return text;
    }

    /// <summary>
    /// The length of the start of text that holds the given number of letters; rich text tags
    /// (&lt;color=...&gt;) count as no letters and are never cut in half.
    /// </summary>
    private static int VisibleLength(string text, int letters)
    {
        int i = 0;
        int count = 0;
        while (i < text.Length)
        {
            if (text[i] == '<')
            {
                int close = text.IndexOf('>', i);
                if (close > i)
                {
                    i = close + 1;
                    continue;
                }
            }
            if (count >= letters)
            {
                break;
            }
            count++;
            i++;
        }
        return i;
    }

    private static void LoadDialogs(ChaosLang givenLang)
    {
        _dialogDict = new Dictionary<string, DialogEntry>();
        dialogsLoaded = ChaosBundle.bundleLoaded;
        if (!dialogsLoaded)
        {
            return;
        }
        TextAsset asset = GetLanguageAsset(dialogAssetPath, givenLang);
        if (asset == null)
        {
            return;
        }

        DialogEntries entries = JsonUtility.FromJson<DialogEntries>(asset.text);
        if (entries == null || entries.entries == null)
        {
            return;
        }
        foreach (DialogEntry entry in entries.entries)
        {
            if (entry == null || entry.ID == null || entry.messages == null)
            {
                continue;
            }
            entry.Initialize();
            entry.Reset();
            _dialogDict[entry.ID] = entry;
        }
    }

    private static void LoadSpeakers(ChaosLang givenLang)
    {
        speakersLoaded = ChaosBundle.bundleLoaded;
        if (!speakersLoaded)
        {
            return;
        }
        TextAsset asset = GetLanguageAsset(speakerAssetPath, givenLang);
        if (asset == null)
        {
            return;
        }

        DialogSpeakers speakers = JsonUtility.FromJson<DialogSpeakers>(asset.text);
        if (speakers == null || speakers.speakers == null)
        {
            return;
        }
        foreach (DialogSpeakerInfo speaker in speakers.speakers)
        {
            if (speaker != null && speaker.speakerID != null)
            {
                _speakerDict[speaker.speakerID] = speaker;
            }
        }
    }

    /// <summary>
    /// The file of the language at path + suffix, or the English one when that language has none.
    /// </summary>
    private static TextAsset GetLanguageAsset(string path, ChaosLang givenLang)
    {
        TextAsset asset = null;
        if (Globals.langSubStrDict.ContainsKey(givenLang))
        {
            asset = ChaosBundle.Get<TextAsset>(path + Globals.langSubStrDict[givenLang]);
        }
        if (asset == null && givenLang != ChaosLang.English)
        {
            asset = ChaosBundle.Get<TextAsset>(path + Globals.langSubStrDict[ChaosLang.English]);
        }
        return asset;
    }

    /// <summary>
    /// One side of the box: portrait, border, fill and name of a speaker.
    /// </summary>
    private class SpeakerPanel
    {
        private GameObject panelObj;
        private Image portrait;
        private Image border;
        private Image fill;
        private Text nameText;

        public SpeakerPanel(Transform panel)
        {
            if (panel == null)
            {
                return;
            }
            panelObj = panel.gameObject;
            portrait = FindComponent<Image>(panel, "Portrait");
            border = FindComponent<Image>(panel, "Border");
            fill = FindComponent<Image>(panel, "Fill");
            nameText = FindComponent<Text>(panel, "Name");
        }

        /// <summary>
        /// Shows the speaker, or hides the side for null.
        /// </summary>
        public void Show(DialogSpeakerInfo speaker)
        {
            if (panelObj == null)
            {
                return;
            }
            panelObj.SetActive(speaker != null);
            if (speaker == null)
            {
                return;
            }

            if (portrait != null)
            {
                portrait.sprite = speaker.portraitSprite;
            }
            if (border != null)
            {
                border.sprite = speaker.borderSprite;
            }
            if (fill != null)
            {
                fill.color = speaker.fillColor;
            }
            if (nameText != null)
            {
                nameText.text = speaker.displayName;
                nameText.color = speaker.nameColor;
            }
        }
    }
}
