/*
 * Runs the title screen as a three-state machine driven from Update. Standby lets the player cycle
 * the background art until any button opens the menu. Menu moves a wrapping highlight over six
 * text options and acts on Confirm, and Options hands control to the shared options menu until
 * that menu releases it. Start puts the camera, audio mixer and shared game UI into a title-only
 * setup, and StartGame undoes that before loading a level. The background index is written into
 * game vars on every change, saved when the menu opens and read back in Start.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class TitleScreen : MonoBehaviour {
    public enum TitleScreenState {
        Standby,
        Menu,
        Options
    }

    /// <summary>
    /// Number of background sprites the title cycles through; SetectBGIndex wraps indexes into the
    /// range 0 to bgCount - 1.
    /// </summary>
    public static int bgCount = 14;

    private int currentBGIndex;
    /// <summary>
    /// While this stopwatch reports running, HandleBGChange ignores left and right, so the
    /// background changes at most once per run of the stopwatch.
    /// </summary>
    private ChaosQuickStopwatch bgStopwatch = new ChaosQuickStopwatch(0.75f);
    /// <summary>
    /// Tracks which of the two stacked background images is faded in. SetectBGIndex flips it before
    /// loading the new sprite, so starting at true means the first call loads into bgImages[1].
    /// </summary>
    private bool bgImageIndexZero = true;
    private Image[] bgImages;

    private Animator anim;
    public AudioMixer masterMixer;
    private Text[] menuTextOpts;
    /// <summary>
    /// Index into menuTextOpts; the cases in ConfirmMenuOption depend on the order in which Awake
    /// fills that array.
    /// </summary>
    public int currentMenuIndex;
    public int disabledFontSize;
    public int enabledFontSize;
    private GameObject titleMenu;
    private Image overlayImage;
    private Image logoImage;

    private int frameSkip;
    private Graphic[] graphicComps;

    private float contestantSpawnInterval;
    private int contestantStopwatchID;

    private GameObject enemyPortalPrefab;
    private Contestant p1Contestant;
    private Contestant p2Contestant;
    private float[] menuOptionYVal;

    private Image extraLogo;
    private Text extraTwitter;
    private Text extraWebsite;
    private Text extraVersion;

    public TitleScreenState currentState;

    /// <summary>
    /// Menu positions that need a second controller. ConfirmMenuOption checks the same positions
    /// with the literals 1 and 2, so these values must stay in step with it.
    /// </summary>
    public int multiplayerOptIndex;
    public int versusOptIndex;

    /// <summary>
    /// Set at the end of Start, so the selection made during Start plays no MenuMove sound.
    /// </summary>
    private bool startCompleted;

    /// <summary>
    /// Caches child components by fixed hierarchy paths and registers each menu label with
    /// TextManager under its text key. A renamed or missing child makes the Find and GetComponent
    /// chain throw here.
    /// </summary>
    private void Awake() {
        currentState = TitleScreenState.Standby;
        frameSkip = 2;
        currentMenuIndex = 0;

        TextManager.AddUIRef("titleScreen-startPrompt", transform.Find("BGImage/StartPrompt/Text").GetComponent<Text>());

        // The array order defines the menu index: 0 single player, 1 two players, 2 versus, 3
        // options, 4 credits, 5 exit.
        menuTextOpts = new Text[6];
        menuTextOpts[0] = transform.Find("TitleMenu/SinglePlayer").GetComponent<Text>();
        TextManager.AddUIRef("titleScreen-onePlayer", menuTextOpts[0]);
        menuTextOpts[1] = transform.Find("TitleMenu/TwoPlayers").GetComponent<Text>();
        TextManager.AddUIRef("titleScreen-twoPlayers", menuTextOpts[1]);
        menuTextOpts[2] = transform.Find("TitleMenu/Versus").GetComponent<Text>();
        TextManager.AddUIRef("titleScreen-versus", menuTextOpts[2]);
        menuTextOpts[3] = transform.Find("TitleMenu/Options").GetComponent<Text>();
        TextManager.AddUIRef("titleScreen-options", menuTextOpts[3]);
        menuTextOpts[4] = transform.Find("TitleMenu/Credits").GetComponent<Text>();
        TextManager.AddUIRef("titleScreen-credits", menuTextOpts[4]);
        menuTextOpts[5] = transform.Find("TitleMenu/Exit").GetComponent<Text>();
        TextManager.AddUIRef("titleScreen-exit", menuTextOpts[5]);

        multiplayerOptIndex = 1;
        versusOptIndex = 2;

        overlayImage = transform.Find("BGImage/Overlay").GetComponent<Image>();
        logoImage = transform.Find("Logo").GetComponent<Image>();

        // Two stacked images let the old background cross-fade into the new one.
        bgImages = new Image[2];
        bgImages[0] = transform.Find("BGImage/Background0").GetComponent<Image>();
        bgImages[1] = transform.Find("BGImage/Background1").GetComponent<Image>();

        Transform extraTrans = transform.Find("BGImage/ExtraInfo");
        extraLogo = extraTrans.Find("Garsazo").GetComponent<Image>();
        extraTwitter = extraTrans.Find("Twitter").GetComponent<Text>();
        extraWebsite = extraTrans.Find("Website").GetComponent<Text>();
        extraVersion = extraTrans.Find("Version").GetComponent<Text>();
        extraVersion.text = "V1.23.4a";

        graphicComps = GetComponentsInChildren<Graphic>();

        titleMenu = transform.Find("TitleMenu").gameObject;
        anim = GetComponent<Animator>();
    }

    /// <summary>
    /// Puts the systems that outlive this scene into title mode: it snaps the mixer to the
    /// TitleScreen snapshot, pins the camera at the spawn position with player tracking off, and
    /// hides both character-select panels. It also turns off co-op and PvP and hides the money
    /// display. StartGame reverses the camera and money settings.
    /// </summary>
    private void Start() {
        Vector3 titleCamPos = new Vector3(0, 0, -10);
        masterMixer.FindSnapshot("TitleScreen").TransitionTo(0.0f);
        Camera.main.transform.position = titleCamPos;
        GameController.cameraController.spawnPos = titleCamPos;
        GameController.cameraController.disablePlayerTracking = true;
        GameController.cameraController.lockToSpawnPos = true;

        if (CharacterSelectUI.P1CharacterSelectUI != null) {
            CharacterSelectUI.P1CharacterSelectUI.Disable(true);
        }
        if (CharacterSelectUI.P2CharacterSelectUI != null) {
            CharacterSelectUI.P2CharacterSelectUI.Disable(true);
        }
        GameController.coopOn = false;
        GameController.TogglePvpMode(false);
        GameUI.BroadcastNoticeMessage(" ", 3f);
        if (GameController.stageTitleUI != null) {
            GameController.stageTitleUI.StopAnnounce();
        }
        GameUI.SetMoneyStatus(false);

        SelectMenuIndex(currentMenuIndex);

        // Restores the background shown last time; SetectBGIndex also flips the visible image and
        // writes the value back.
        currentBGIndex = GameDataManager.gameVars.GetIntValue(GameVarsKey.TitleBG);
        SetectBGIndex(currentBGIndex);

        startCompleted = true;
        AchievementManager.Initialize(GameController.Instance, true);
    }

    /// <summary>
    /// Runs the state machine, then re-checks the two multiplayer options every frame. Connecting
    /// or removing a controller therefore recolours the highlighted option at once, and the colour
    /// comparisons keep an unchanged style from being re-applied.
    /// </summary>
    private void Update() {
        HandleMenuStates();

        if (currentMenuIndex == multiplayerOptIndex || currentMenuIndex == versusOptIndex) {
            if (!AllowMultiplayer() && menuTextOpts[currentMenuIndex].color != Globals.uiNotSelectedColor) {
                ToggleMenuOption(menuTextOpts[currentMenuIndex], true, true);
            } else if (AllowMultiplayer() && menuTextOpts[currentMenuIndex].color != Globals.uiSelectedColor) {
                ToggleMenuOption(menuTextOpts[currentMenuIndex], true);
            }
        }
    }

    /// <summary>
    /// exitOptions is applied after the switch, so the return to Menu happens only after the
    /// Options case has shown the menu again. If a game-data reset was queued, the InitialLoad
    /// scene is loaded instead of staying on the title.
    /// </summary>
    public void HandleMenuStates() {
        bool exitOptions = false;
        switch (currentState) {
            case TitleScreenState.Menu:
                HandleNavigation();
                break;
            case TitleScreenState.Standby:
                HandleBGChange();
                // Any of these ten actions on any device leaves Standby; directions alone only
                // change the background.
                bool anyButtonPressed = InputController.GetAnyDeviceButtonDown("Confirm") != null ||
                                        InputController.GetAnyDeviceButtonDown("Skill0") != null ||
                                        InputController.GetAnyDeviceButtonDown("Skill1") != null ||
                                        InputController.GetAnyDeviceButtonDown("Skill2") != null ||
                                        InputController.GetAnyDeviceButtonDown("Skill3") != null ||
                                        InputController.GetAnyDeviceButtonDown("Skill4") != null ||
                                        InputController.GetAnyDeviceButtonDown("Skill5") != null ||
                                        InputController.GetAnyDeviceButtonDown("Cancel") != null ||
                                        InputController.GetAnyDeviceButtonDown("Interact") != null ||
                                        InputController.GetAnyDeviceButtonDown("Menu") != null;
                if (anyButtonPressed) {
                    anim.Play("Menu", -1, 0.0f);
                    SoundManager.PlayConfirmAudio();
                    currentState = TitleScreenState.Menu;
                    // Persists the TitleBG value that SetectBGIndex stored while the player
                    // browsed backgrounds.
                    GameDataManager.SaveGameVars();
                    // Brings back the logo and info text that a background change faded out.
                    FadeLogoAndExtra(false);
                }
                break;
            case TitleScreenState.Options:
                if (GameController.optionsMenu.releaseControlToParent) {
                    GameController.optionsMenu.gameObject.SetActive(false);
                    Show();
                    SoundManager.BGMPaused = false;
                    exitOptions = true;
                    if (GameController.resetGameDataQueued) {
                        GameController.LoadLevel("InitialLoad");
                    }
                }
                break;
        }
        if (exitOptions) {
            currentState = TitleScreenState.Menu;
        }
    }

    /// <summary>
    /// Down wins over Up within one frame, and Confirm wins over Cancel. The index steps by one and
    /// SelectMenuIndex wraps it, e.g. Up from 0 gives -1, which becomes 5.
    /// </summary>
    public void HandleNavigation() {
        if (InputController.GetAnyDeviceDirection(InputDirection.Down, true)) {
            currentMenuIndex++;
            SelectMenuIndex(currentMenuIndex, true);
        } else if (InputController.GetAnyDeviceDirection(InputDirection.Up, true)) {
            currentMenuIndex--;
            SelectMenuIndex(currentMenuIndex, true);
        }
        if (InputController.GetAnyDeviceButtonDown("Confirm") != null) {
            ConfirmMenuOption();
        } else if (InputController.GetAnyDeviceButtonDown("Cancel") != null) {
            // Returns to Standby, where left and right change the background again.
            anim.Play("CancelMenu", -1, 0.0f);
            currentState = TitleScreenState.Standby;
        }
    }

    /// <summary>
    /// Changes the background by one step per directional press while the stopwatch is idle. Each
    /// change also fades out the logo and extra info so the art can be seen, until a button opens
    /// the menu again.
    /// </summary>
    public void HandleBGChange() {
        if (bgStopwatch.IsRunning) {
            return;
        }

        if (InputController.GetAnyDeviceDirection(InputDirection.Left, true)) {
            bgStopwatch.IsRunning = true;
            currentBGIndex--;
            SetectBGIndex(currentBGIndex);
            FadeLogoAndExtra(true);
            return;
        }
        if (InputController.GetAnyDeviceDirection(InputDirection.Right, true)) {
            bgStopwatch.IsRunning = true;
            currentBGIndex++;
            SetectBGIndex(currentBGIndex);
            FadeLogoAndExtra(true);
            return;
        }
    }

    /// <summary>
    /// fadeOut true fades to alpha 0 and false fades back to 1, both over half a second.
    /// </summary>
    private void FadeLogoAndExtra(bool fadeOut) {
        float endVal = fadeOut ? 0 : 1;
        logoImage.CrossFadeAlpha(endVal, 0.5f, false);
        extraLogo.CrossFadeAlpha(endVal, 0.5f, false);
        extraTwitter.CrossFadeAlpha(endVal, 0.5f, false);
        extraWebsite.CrossFadeAlpha(endVal, 0.5f, false);
        extraVersion.CrossFadeAlpha(endVal, 0.5f, false);
    }

    public void Show() {
        titleMenu.SetActive(true);
        logoImage.CrossFadeAlpha(1f, 0.5f, false);
        foreach (Text opt in menuTextOpts) {
            opt.CrossFadeAlpha(1f, 0.5f, false);
        }
    }

    /// <summary>
    /// The fades start before the menu object is deactivated. Show reverses the order, activating
    /// the menu first and then fading the logo and options in.
    /// </summary>
    public void Hide() {
        logoImage.CrossFadeAlpha(0, 0.3f, false);
        foreach (Text opt in menuTextOpts) {
            opt.CrossFadeAlpha(0f, 0.3f, false);
        }
        titleMenu.SetActive(false);
    }

    /// <summary>
    /// A call with one argument binds to this overload, which counts as input that did not come
    /// from a direction.
    /// </summary>
    public void SelectMenuIndex(int newIndex) {
        SelectMenuIndex(newIndex, false);
    }

    /// <summary>
    /// Non-directional selection is ignored while the mouse cursor is hidden, and every selection
    /// is ignored outside the Menu state. Any index at or past the end becomes 0 and any negative
    /// index becomes 5. The chosen option gets the selected style, or the greyed colour if it needs
    /// a missing second controller; every other option is restyled as unselected.
    /// </summary>
    public void SelectMenuIndex(int newIndex, bool dirInput = false) {
        if (GameController.mouseCursor.Hidden && !dirInput) {
            return;
        }
        if (currentState != TitleScreenState.Menu) {
            return;
        }
        currentMenuIndex = newIndex;
        if (currentMenuIndex >= menuTextOpts.Length) {
            currentMenuIndex = 0;
        } else if (currentMenuIndex < 0) {
            currentMenuIndex = menuTextOpts.Length - 1;
        }
        for (int i = 0; i < menuTextOpts.Length; ++i) {
            if (currentMenuIndex == i) {
                if (currentMenuIndex == multiplayerOptIndex && !AllowMultiplayer()) {
                    ToggleMenuOption(menuTextOpts[i], true, true);
                } else if (currentMenuIndex == versusOptIndex && !AllowMultiplayer()) {
                    ToggleMenuOption(menuTextOpts[i], true, true);
                } else {
                    ToggleMenuOption(menuTextOpts[i], true, false);
                }
            } else {
                ToggleMenuOption(menuTextOpts[i], false, false);
            }
        }

        if (startCompleted) {
            SoundManager.PlayAudio("MenuMove");
        }
    }

    /// <summary>
    /// Wraps with (givenIndex + bgCount) % bgCount, valid for givenIndex from -bgCount upward; with
    /// bgCount 14, -1 becomes 13 and 14 becomes 0. The new sprite goes into the image that is
    /// currently hidden, which then fades in while the other fades out.
    /// </summary>
    public void SetectBGIndex(int givenIndex) {
        currentBGIndex = (givenIndex + bgCount) % bgCount;
        GameDataManager.gameVars.SetValue(GameVarsKey.TitleBG, currentBGIndex);
        bgImageIndexZero = !bgImageIndexZero;
        bgImages[bgImageIndexZero ? 0 : 1].sprite = IconManager.GetBGSprite(currentBGIndex);
        if (bgImageIndexZero) {
            bgImages[0].CrossFadeAlpha(1.0f, 0.5f, false);
            bgImages[1].CrossFadeAlpha(0.0f, 0.5f, false);
        } else {
            bgImages[0].CrossFadeAlpha(0.0f, 0.5f, false);
            bgImages[1].CrossFadeAlpha(1.0f, 0.5f, false);
        }
    }

    /// <summary>
    /// With disableSelected, the option keeps the enlarged selected font but takes the not-selected
    /// colour, marking an option that has the cursor but cannot be chosen. Both font sizes pass
    /// through TextManager's adjustment.
    /// </summary>
    public void ToggleMenuOption(Text menuOpt, bool enable = true, bool disableSelected = false) {
        if (enable) {
            menuOpt.color = Globals.uiSelectedColor;
            menuOpt.fontSize = TextManager.GetAdjustedFontSize(enabledFontSize);
            if (disableSelected) {
                menuOpt.color = Globals.uiNotSelectedColor;
            }
        } else {
            menuOpt.color = Globals.uiNotSelectedColor;
            menuOpt.fontSize = TextManager.GetAdjustedFontSize(disabledFontSize);
        }
    }

    /// <summary>
    /// Co-op and versus require two or more controllers as counted by Rewired.
    /// </summary>
    public bool AllowMultiplayer() {
        return ReInput.controllers.controllerCount > 1;
    }

    /// <summary>
    /// The cases follow the menuTextOpts order set in Awake. A multiplayer choice without a second
    /// controller plays an error sound and shows a dialog instead of starting.
    /// </summary>
    public void ConfirmMenuOption() {
        if (currentState != TitleScreenState.Menu) {
            return;
        }
        switch (currentMenuIndex) {
            case 0:
                SoundManager.PlayConfirmAudio();
                StartGame();
                break;
            case 1:
                if (!AllowMultiplayer()) {
                    SoundManager.PlayAudio("MenuError");
                    GlobalDialog.Display("titleScreen-connect2ndController", 1f);
                    return;
                }
                SoundManager.PlayConfirmAudio();
                StartGame();
                GameController.coopOn = true;
                break;
            case 2:
                if (!AllowMultiplayer()) {
                    SoundManager.PlayAudio("MenuError");
                    GlobalDialog.Display("titleScreen-connect2ndController", 1f);
                    return;
                }
                SoundManager.PlayConfirmAudio();
                StartGame(true);
                GameController.coopOn = true;
                break;
            case 3:
                // Clearing releaseControlToParent makes the Options branch of HandleMenuStates
                // wait until the options menu sets it again.
                currentState = TitleScreenState.Options;
                GameController.optionsMenu.gameObject.SetActive(true);
                GameController.optionsMenu.releaseControlToParent = false;
                Hide();
                SoundManager.PlayConfirmAudio();
                break;
            case 4:
                Credits.transitionToTitle = true;
                GameController.LoadLevel("Credits");
                SoundManager.PlayConfirmAudio();
                break;
            case 5:
                SoundManager.PlayConfirmAudio();
                GameController.Quit();
                break;
        }
    }

    /// <summary>
    /// Reverses the title-mode settings from Start: it restores the Default mixer snapshot over 0.3
    /// seconds, re-enables camera tracking, unlocks the camera from the spawn position and clears
    /// level stats. The money display stays hidden for PvP. Other starts go to Tutorial until it
    /// has been cleared, and to PlayerRoom after that.
    /// </summary>
    public void StartGame(bool loadPvP = false) {
        masterMixer.FindSnapshot("Default").TransitionTo(0.3f);
        GameController.cameraController.disablePlayerTracking = false;
        GameController.cameraController.spawnPos = new Vector3(0, 0, -10);
        GameController.cameraController.lockToSpawnPos = false;
        GameController.ClearLevelStats();
        GameUI.SetMoneyStatus(!loadPvP);
        if (loadPvP) {
            GameController.LoadLevel("PvP");
        } else {
            if (!GameDataManager.gameData.tutorialCleared) {
                GameController.LoadLevel("Tutorial");
            } else {
                GameController.LoadLevel("PlayerRoom");
            }
        }
    }
}
