/*
 * Runs one shared yes/no confirmation dialog that callers poll once per frame through
 * RequestConfirmation until it returns a choice. All state is static, so every caller shares this
 * single window, and Awake must have run before the first request because it binds the static text
 * and window references. The first poll shows the window with cancel highlighted, the second poll
 * only marks input as reset, and later polls read input through HandleSelection. Once an option is
 * chosen, SetReadyStatus(false) hides the window and that poll returns the choice; mouse callbacks
 * feed the same selection state.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmHandlerUI : MonoBehaviour {
    /// <summary>
    /// Keeps the first instance; later copies destroy themselves in Awake so the static references
    /// stay bound to the first instance's hierarchy.
    /// </summary>
    private static ConfirmHandlerUI instance = null;

    private static Canvas canvas;
    private static GameObject confirmWindow;
    private static Text titleText;
    private static Text cancelText;
    private static Text confirmText;

    private static bool readyStatus;
    private static bool optionSelected;
    private static bool inputReset; //Properly clears input state to prevent any yes or no options from being immediately analyzed
    private static bool confirmationStatus;
    private static bool confirmationRequested;
    public static bool RequestInProgress { get { return confirmationRequested; } } //Is the menu currently displaying

    private void Awake() {
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        } else {
            instance = this;
        }

        DontDestroyOnLoad(gameObject);

        // These child paths must exist under this object, because each Find result is used
        // directly and a missing child makes Awake throw before the dialog is usable.
        canvas = GetComponent<Canvas>();
        confirmWindow = transform.Find("ConfirmWindow").gameObject;
        titleText = confirmWindow.transform.Find("Title/Text").GetComponent<Text>();
        cancelText = confirmWindow.transform.Find("Options/Cancel/Text").GetComponent<Text>();
        confirmText = confirmWindow.transform.Find("Options/Confirm/Text").GetComponent<Text>();

        TextManager.AddUIRef("confirmWindow-title", titleText);
        TextManager.AddUIRef("confirmWindow-cancel", cancelText);
        TextManager.AddUIRef("confirmWindow-confirm", confirmText);

        // The dialog starts hidden and unrequested, with cancel drawn as the highlighted option.
        readyStatus = false;
        cancelText.color = Globals.uiSelectedColor;
        confirmText.color = Globals.uiNotSelectedColor;
        confirmWindow.SetActive(false);
        canvas.enabled = false;
    }

    public static void ForceQuitConfirmation() {
        //Utility used to close the menu
        readyStatus = true;
        SetReadyStatus(false);
    }

    /// <summary>
    /// confirmCount 0 to 3 picks the title key; any other value keeps the previous title. Returns
    /// true only on the poll where confirm is chosen, and false on every other poll, including a
    /// cancel.
    /// </summary>
    public static bool RequestConfirmation(int confirmCount = 0) {
        //Safety confirmation that must be yielded on each frame after calling until resolved
        if (!readyStatus) {
            //Turn on confirmation window, only takes effect once
            switch (confirmCount) {
                case 0: titleText.text = TextManager.GetUIText("confirmWindow-title"); break;
                case 1: titleText.text = TextManager.GetUIText("confirmWindow-titleSecond"); break;
                case 2: titleText.text = TextManager.GetUIText("confirmWindow-titleThird"); break;
                case 3: titleText.text = TextManager.GetUIText("confirmWindow-titleRestart"); break;
            }
            // Each new request starts with cancel preselected, so a stray confirm press yields
            // false.
            SetConfirmStatus(false);
            SetReadyStatus(true);
            SoundManager.PlayConfirmAudio();
            return false;
        }

        //Menu allows time to discard any prior input state
        if (!inputReset) {
            inputReset = true;
            return false;
        }

        // Input is first read on the third poll: poll one opens the window and poll two sets
        // inputReset.
        HandleSelection();
        if (optionSelected) {
            //Menu has concluded, disable it and return output
            SetReadyStatus(false);
            if (confirmationStatus) {
                SoundManager.PlayConfirmAudio();
            }
            return confirmationStatus;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Returns early when the status is unchanged. Showing clears optionSelected and inputReset;
    /// hiding sets both to true.
    /// </summary>
    private static void SetReadyStatus(bool givenStatus) {
        if (readyStatus == givenStatus) {
            return;
        }

        readyStatus = givenStatus;
        if (confirmWindow != null) {
            confirmWindow.SetActive(readyStatus);
            canvas.enabled = readyStatus;
        }
        confirmationRequested = readyStatus;

        optionSelected = !readyStatus;
        inputReset = !readyStatus;
    }

    private static void HandleSelection() {
        //Directional inputs
        if (InputController.GetAnyDeviceDirection(InputDirection.Down)) {
            SetConfirmStatus(true);
            SoundManager.PlayAudio("MenuMove");
        } else if (InputController.GetAnyDeviceDirection(InputDirection.Up)) {
            SetConfirmStatus(false);
            SoundManager.PlayAudio("MenuMove");
        }

        //Confirmation buttons
        //- Allow any device to select
        if (InputController.GetAnyDeviceButtonDown("Confirm") != null) {
            ConfirmSelected();
        } else if (InputController.GetAnyDeviceButtonUp("Cancel") != null) {
            CancelSelected();
        }
    }

    private static void SetConfirmStatus(bool givenStatus) {
        confirmationStatus = givenStatus;
        //Visuals
        SetColors(confirmationStatus);
    }

    private static void SetColors(bool givenStatus) {
        if (givenStatus) {
            cancelText.color = Globals.uiNotSelectedColor;
            confirmText.color = Globals.uiSelectedColor;
        } else {
            cancelText.color = Globals.uiSelectedColor;
            confirmText.color = Globals.uiNotSelectedColor;
        }
    }

    private static void ConfirmSelected() {
        optionSelected = true;
    }
    private static void CancelSelected() {
        optionSelected = true;
        SetConfirmStatus(false);
    }

    //Mouse functions
    public void OptionClicked() {
        ConfirmSelected();
    }
    /// <summary>
    /// Hovering with true highlights confirm, so a following OptionClicked accepts it.
    /// </summary>
    public void OptionHovered(bool givenStatus) {
        SetConfirmStatus(givenStatus);
    }
}
