/*
 * Runs the pause menu. TogglePause flips the paused state: it freezes time, blurs the camera,
 * disables player scripts and blocks both HUD equip menus, and on pausing it resets the highlight
 * to the first of four options. Each paused frame, Update first waits out any pending confirmation
 * dialog, then polls Confirm, acts on the highlighted option and handles up/down navigation. Title
 * screen and quit need a yes from ConfirmHandlerUI. Options hands focus to the shared options menu
 * until that menu sets releaseControlToParent. hasFocus gates all input, and the Text references
 * are found lazily on the first toggle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;


public class PauseMenuUI : MonoBehaviour
{
    public bool hasFocus = false;

    public bool paused = false;

    private int currentIndex = 0;
    private int previousIndex = 0;
    private int optionsCount = 0;
    private bool inputReceived = false;
    private bool optionClicked = false;
    private int inputVal = 0;

    private bool refsFound = false;
    private OptionsMenu optionsMenu = null;

    private bool confirmationRequested = false;
    private bool confirmationStatus = false;
    private List<Text> pauseMenuOptions = new List<Text>();

    private Text titleScreenText;

    private void GetOptionRefs()
    {
        Text resumeText = transform.Find("Resume/Text").GetComponent<Text>();
        Text optionsText = transform.Find("Options/Text").GetComponent<Text>();
        Text quitText = transform.Find("Quit/Text").GetComponent<Text>();
        titleScreenText = transform.Find("TitleScreen/Text").GetComponent<Text>();

        TextManager.AddUIRef("pauseMenu-title", transform.Find("Title").GetComponent<Text>());
        TextManager.AddUIRef("pauseMenu-resume", resumeText);
        TextManager.AddUIRef("pauseMenu-titleScreen", titleScreenText);
        TextManager.AddUIRef("pauseMenu-options", optionsText);
        TextManager.AddUIRef("pauseMenu-quit", quitText);

        // This order fixes the indices used by the switch in Update: 0 resume, 1 title screen, 2
        // options, 3 quit.
        pauseMenuOptions.Add(resumeText);
        pauseMenuOptions.Add(titleScreenText);
        pauseMenuOptions.Add(optionsText);
        pauseMenuOptions.Add(quitText);

        optionsMenu = GameController.optionsMenu;
        refsFound = true;
    }

    public void TogglePause()
    {
        if (!refsFound) GetOptionRefs();

        // Registers the second option's Text again on each toggle, under a key that depends on
        // museum mode.
        TextManager.AddUIRef(Globals.IsMuseum ? "pauseMenu-skip" : "pauseMenu-titleScreen", titleScreenText);

        paused = !paused;

		// Drops any half-finished confirmation, so a new pause starts with none pending.
		confirmationRequested = false;
		confirmationStatus = false;
        GameUI.P1Hud.SetEquipMenuAllowed(!paused);
        GameUI.P2Hud.SetEquipMenuAllowed(!paused);
        SoundManager.BGMPaused = paused;
        if (paused)
        {
            hasFocus = true;
            GameController.cameraController.blur.enabled = true;

            foreach (var opt in pauseMenuOptions) opt.color = Globals.uiNotSelectedColor;
            optionsCount = 4;
            previousIndex = 0;
            currentIndex = 0;
            optionClicked = false;
            // Starting armed means a direction already held when the menu opens is ignored until
            // it is released.
            inputReceived = true;
            SelectOption(currentIndex);
            TimeScaleController.Pause(true);
            int idx = -1;
            foreach (var script in GameController.playerScripts)
            {
                idx += 1;
                if (script == null)
                    continue;
                script.enabled = false;
            }

        }
        else
        {
            TimeScaleController.Pause(false);
            int idx = -1;
            foreach (var script in GameController.playerScripts)
            {
                idx += 1;
                if (script == null)
                    continue;
                script.enabled = true;
            }

            GameController.cameraController.blur.enabled = false;
        }
    }

    /// <summary>
    /// Closes the options menu with control released and forces any open confirmation shut, so
    /// neither outlives the pause menu.
    /// </summary>
    void OnDisable()
    {
        if (optionsMenu != null)
        {
            optionsMenu.releaseControlToParent = true;
            optionsMenu.gameObject.SetActive(false);
        }
        ConfirmHandlerUI.ForceQuitConfirmation();
    }


    void Update()
    {
        if (!paused) return;
        // Returns false while a confirmation dialog is still in progress, which skips all input
        // for this frame.
        if (!HandleConfirmationProgress()) return;
        HandleConfirmInput();


        if (optionClicked)
        {
            switch (currentIndex)
            {
                case (0):
                    TogglePause();
                    gameObject.SetActive(false);
                    break;
                case (1):
                    if (!HandleConfirmationRequest())
                        return;
                    TogglePause();
                    gameObject.SetActive(false);
                    if (Globals.IsTutorial)
                        GameController.LoadLevel("PlayerRoom");
                    else
                        GameController.LoadLevel("TitleScreen");
                    break;
                case (2):
                    // Options is handled in two phases. The first click opens the options menu and
                    // gives up focus. optionClicked then stays true, so later frames return here
                    // and wait until the options menu sets releaseControlToParent. At that point
                    // the menu is closed and focus comes back.
                    if (!optionsMenu.gameObject.activeSelf)
                    {
                        optionsMenu.gameObject.SetActive(true); ;
                        optionsMenu.releaseControlToParent = false;
                        hasFocus = false;
                        SoundManager.PlayConfirmAudio();
                    }
                    else if (optionsMenu.releaseControlToParent)
                    {
                        SoundManager.BGMPaused = true;
                        optionClicked = false;
                        optionsMenu.gameObject.SetActive(false);
                        hasFocus = true;
                        // If the options menu queued a data reset, the game unpauses and reloads
                        // from InitialLoad.
                        if (GameController.resetGameDataQueued)
                        {
                            TogglePause();
                            gameObject.SetActive(false);
                            GameController.LoadLevel("InitialLoad");
                        }
                    }
                    else
                        return;
                    break;
                case (3):
                    if (!HandleConfirmationRequest())
                        return;
                    GameController.Quit();
                    break;
            }
        }
        HandleNavigation();
    }

    // Handles Confirm button for any of the inputs
    private void HandleConfirmInput() {
        if (!hasFocus) return;
        if (InputController.GetAnyDeviceButtonDown("Confirm") != null || Input.GetKeyDown(KeyCode.Space))
        {
            optionClicked = true;
        }
    }

    private void HandleNavigation()
    {
        if (!hasFocus) return;

        // Down maps to +1 and Up to -1. Down is checked first, so it wins if both are held.
        inputVal = InputController.GetAnyDeviceDirection(InputDirection.Down, true) ? 1 :
            InputController.GetAnyDeviceDirection(InputDirection.Up, true) ? -1 : 0;

        if (inputVal == 0) inputReceived = false;
        else if (!inputReceived)
        {
            inputReceived = true;
            previousIndex = currentIndex;
            currentIndex += inputVal;

            // Wraps around. With optionsCount 4, Up from 0 gives -1, which becomes 3; Down from 3
            // gives 4, which becomes 0.
            if (currentIndex < 0)
                currentIndex = optionsCount - 1;
            else if (currentIndex >= optionsCount)
                currentIndex = 0;

            SelectOption(currentIndex);
        }
    }


    public void SelectOption(int index)
    {
        if (!hasFocus) return;
        // The old highlight is cleared first, so previousIndex must always be a valid index into
        // pauseMenuOptions.
        pauseMenuOptions[previousIndex].color = Globals.uiNotSelectedColor;
        previousIndex = index;
        currentIndex = index;
        pauseMenuOptions[index].color = Globals.uiSelectedColor;
        SoundManager.PlayAudio("MenuMove", 1f, true);
    }

    public void OptionWasClicked() {
        if (!hasFocus) return;
        optionClicked = true;
    }

    /// <summary>
    /// The first call opens the dialog, clears the click, drops focus and returns false.
    /// HandleConfirmationProgress then stores the result each frame. When the dialog ends, a yes
    /// sets optionClicked again, so the same case is re-entered, this method returns true and the
    /// action runs. A no leaves the click cleared.
    /// </summary>
    private bool HandleConfirmationRequest()
    {
        if (confirmationStatus) return true;

        ConfirmHandlerUI.RequestConfirmation();
        confirmationRequested = true;
        optionClicked = false;
        hasFocus = false;
        return false;
    }

    private bool HandleConfirmationProgress()
    {
        if (confirmationRequested)
        {
            if (ConfirmHandlerUI.RequestInProgress)
            {
                confirmationStatus = ConfirmHandlerUI.RequestConfirmation();
                return false;
            }

            confirmationRequested = false;
            optionClicked = confirmationStatus;
            hasFocus = true;
        }

        return true;
    }
}
