/*
 * Runs a menu flow across five child windows: element choice, skill list, option menu, info panel
 * and equip panel. Focus changes are never applied at once. QueueFocusChange records a target, and
 * HandleFocusChange applies it at the start of the next Update. HandleFocusChange also records
 * prevFocusWindow, so each window case loads its child only on the first frame after it gains
 * focus. Child windows report clicks through public flags that this class polls. Those clicks
 * count only for keyboard players, while gamepad players use Confirm and Cancel. Cancelling from
 * the element window returns the player's state machine to its default state and disables this
 * object.
 */
using UnityEngine;
using UnityEngine.UI;


public class MainWindow : MonoBehaviour {
	/// <summary>
	/// Set by the back button handler and cleared whenever a queued change is applied, so one click
	/// steps back one window.
	/// </summary>
	public bool backButtonWasClicked = false;
	public Window focusWindow;
	/// <summary>
	/// The focus before this frame's HandleFocusChange; when it differs from focusWindow, this is
	/// the first frame in a new window.
	/// </summary>
	Window prevFocusWindow;
	Window queuedFocusWindow;
	bool focusQueued = false;

	public Player currentPlayer;

	CurrentGoldUI currentGold;
	ElementSelectionUI elementSelection;
	SkillSelectionUI skillSelection;
	OptionsWindowUI optionsWindow;
	SkillInfoWindowUI skillInfo;
	EquipWindowUI equipWindow;

	Image backButtonImage;
	Text backButtonText;

	/// <summary>
	/// Cleared on every enable, so the back button icon is refreshed once per opening.
	/// </summary>
	bool inputDevFound = false;


	public enum Window {
		Element,
		Skill,
		Options,
		Info,
		Equip,
		None
	}

	public enum Option {
		Buy,
		Equip,
		Ultimate,
		Info
	}


	/// <summary>
	/// Starting from None and queueing Element makes the first Update switch to Element with
	/// prevFocusWindow None, which triggers LoadElements.
	/// </summary>
	void OnEnable () {
		focusWindow = Window.None;
		QueueFocusChange (Window.Element);
		inputDevFound = false;
	}


	void OnDisable () {
		if (skillSelection != null) {
			skillSelection.gameObject.SetActive (false);
		}
		if (skillInfo != null) {
			skillInfo.gameObject.SetActive (false);
		}
	}


	/// <summary>
	/// Child windows are found by fixed child names; all but the element window start hidden.
	/// </summary>
	void Start () {
		currentGold = transform.Find ("CurrentGold").GetComponent<CurrentGoldUI> ();
		elementSelection = transform.Find ("ElementSelection").GetComponent<ElementSelectionUI> ();
		skillSelection = transform.Find ("SkillSelection").GetComponent<SkillSelectionUI> ();
		skillSelection.gameObject.SetActive (false);
		optionsWindow = transform.Find ("MenuOptionsWindow").GetComponent<OptionsWindowUI> ();
		optionsWindow.gameObject.SetActive (false);
		skillInfo = transform.Find ("SkillInfoWindow").GetComponent<SkillInfoWindowUI> ();
		skillInfo.gameObject.SetActive (false);
		equipWindow = transform.Find ("EquipWindow").GetComponent<EquipWindowUI> ();
		equipWindow.gameObject.SetActive (false);

		backButtonImage = transform.Find ("BackButton/BackIcon/Image").GetComponent<Image> ();
	}


	void Update () {
		if (inputDevFound == false) {
			SetUIButtonsToMatchInputDev ();
			inputDevFound = true;
		}

		// Assigned every frame, so the gold display follows whichever player is current.
		currentGold.currentPlayer = currentPlayer;

		// Runs before the switch, so a change queued this frame takes effect on the next frame.
		HandleFocusChange ();

		// windows navigated to through clicking buttons
		switch (focusWindow) {
		case Window.Element:
			if (prevFocusWindow != Window.Element) {
				elementSelection.currentPlayer = currentPlayer;
				elementSelection.LoadElements ();
			}

			if (currentPlayer.inputDevice.GetButton("Confirm") || (elementSelection.elementClicked == true && currentPlayer.IsKeyboardInput)) {
				// A confirm with no element selected does nothing.
				if (elementSelection.selectedElement != null) {
					QueueFocusChange (Window.Skill);
				}
			}

			if (currentPlayer.inputDevice.GetButtonUp("Cancel") || (backButtonWasClicked == true && currentPlayer.IsKeyboardInput)) {
				// Cancel at the top level closes the whole menu.
				currentPlayer.fsm.ChangeState (currentPlayer.fsm.defaultStateName, false);
				gameObject.SetActive (false);
			}
			break;
		case Window.Skill:
			if (prevFocusWindow != Window.Skill) {
				skillSelection.currentPlayer = currentPlayer;
				// This relies on selectedElement, which the Element case checks before queueing
				// Skill.
				skillSelection.elementType = elementSelection.selectedElement.name;
				skillSelection.elementSprite = elementSelection.elementSprites[skillSelection.elementType];
				// The flag is false when arriving fresh from the element window and true when
				// returning from a deeper window.
				if (prevFocusWindow == Window.Element) {
					skillSelection.LoadSkills (false);
				} else {
					skillSelection.LoadSkills (true);
				}
			}
				
			if (currentPlayer.inputDevice.GetButtonUp("Cancel") || (backButtonWasClicked == true && currentPlayer.IsKeyboardInput)) {
				QueueFocusChange (Window.Element);
			}

			if (currentPlayer.inputDevice.GetButtonDown("Confirm") || (skillSelection.skillClicked == true && currentPlayer.IsKeyboardInput)) {
				QueueFocusChange (Window.Options);
			}
			break;
		case Window.Options:
			if (prevFocusWindow != Window.Options) {
				optionsWindow.currentPlayer = currentPlayer;
				// Updating mode keeps the highlighted option when returning from Info or Equip;
				// arriving from the skill list resets it to Buy.
				if (prevFocusWindow == Window.Info || prevFocusWindow == Window.Equip) {
					optionsWindow.LoadMenu (skillSelection.selectedSkill, true);
				} else {
					optionsWindow.LoadMenu (skillSelection.selectedSkill, false);
				}
			}

			if (currentPlayer.inputDevice.GetButtonUp("Cancel") || (backButtonWasClicked == true && currentPlayer.IsKeyboardInput)) {
				QueueFocusChange (Window.Skill);
			}

			if (currentPlayer.inputDevice.GetButtonDown("Confirm") || (optionsWindow.optionWasClicked == true && currentPlayer.IsKeyboardInput)) {
				// The click flag is cleared first, so one click triggers one action.
				optionsWindow.optionWasClicked = false;
				switch (optionsWindow.selectedOption) {
				// A successful purchase returns to the skill list; a failed one stays here.
				case Option.Buy:
					// if the skill is bought, queue a focus change
					if (optionsWindow.BuySkill (skillSelection.selectedSkill) == true) {
						QueueFocusChange (Window.Skill);
					}
					break;
				case Option.Equip:
					// Level 0 means the skill is not owned, so it cannot be equipped.
					if (skillSelection.selectedSkill.currentLevel > 0) {
						QueueFocusChange (Window.Equip);
					} else {
						SoundManager.PlayAudio ("MenuError", 1f, false, -1f, -1f);
					}
					break;
				case Option.Ultimate:
					equipWindow.currentPlayer = currentPlayer;
					// If DesignateUltimate returns false, the skill is not in a slot. The equip
					// window then opens with equipAsUlt set, so the skill becomes ultimate once it
					// is placed.
					if (equipWindow.DesignateUltimate (skillSelection.selectedSkill) == true) {
						QueueFocusChange (Window.Skill);
					} else {
						equipWindow.equipAsUlt = true;
						QueueFocusChange (Window.Equip);
					}
					break;
				case Option.Info:
					QueueFocusChange (Window.Info);
					break;
				default:
					break;
				}

				// Redraws the menu so new level, gold and ultimate colors show, while the cursor
				// position is kept.
				optionsWindow.LoadMenu (skillSelection.selectedSkill, true);
				// clear the highlight of the selected option when leaving the options menu
				if (queuedFocusWindow != Window.Options) {
					optionsWindow.MakeSelectionTransparent ();
				}
			}
			break;
		case Window.Info:
			if (prevFocusWindow != Window.Info) {
				skillInfo.LoadInfo (skillSelection.selectedSkill);
			}

			if (currentPlayer.inputDevice.GetButtonUp("Cancel") || (backButtonWasClicked == true && currentPlayer.IsKeyboardInput)) {
				QueueFocusChange (Window.Options);
			}
			break;
		case Window.Equip:
			if (prevFocusWindow != Window.Equip) {
				equipWindow.currentPlayer = currentPlayer;
				equipWindow.LoadEquipWindow (skillSelection.selectedSkill);
			}

			// Leaves once the equip delay has run out, or on a keyboard back click.
			if (equipWindow.equippingFinished == true || (backButtonWasClicked == true && currentPlayer.IsKeyboardInput)) {
				QueueFocusChange (Window.Skill);
			}
			break;
		default:
			break;
		}
	}


	/// <summary>
	/// If several changes are queued in one frame, only the last target is applied; the move sound
	/// plays at queue time.
	/// </summary>
	void QueueFocusChange (Window nextFocus) {
		focusQueued = true;
		queuedFocusWindow = nextFocus;
		SoundManager.PlayAudio ("MenuMove", 1f, false, -1f, -1f);
	}


	void HandleFocusChange () {
		// Updated every frame, so it equals focusWindow on all but the first frame after a switch.
		prevFocusWindow = focusWindow;

		if (focusQueued == false) {
			return;
		}

		focusWindow = queuedFocusWindow;
		focusQueued = false;

		// Each case removes focus from the windows above it and hides the deeper ones; Info and
		// Equip open over the options window without hiding it.
		switch (focusWindow) {
		case Window.Element:
			elementSelection.hasFocus = true;
			skillSelection.gameObject.SetActive (false);
			optionsWindow.gameObject.SetActive (false);
			skillInfo.gameObject.SetActive (false);
			equipWindow.gameObject.SetActive (false);
			break;
		case Window.Skill:
			elementSelection.hasFocus = false;
			skillSelection.hasFocus = true;
			skillSelection.gameObject.SetActive (true);
			optionsWindow.gameObject.SetActive (false);
			skillInfo.gameObject.SetActive (false);
			equipWindow.gameObject.SetActive (false);
			break;
		case Window.Options:
			elementSelection.hasFocus = false;
			skillSelection.hasFocus = false;
			optionsWindow.hasFocus = true;
			optionsWindow.gameObject.SetActive (true);
			skillInfo.gameObject.SetActive (false);
			equipWindow.gameObject.SetActive (false);
			break;
		case Window.Info:
			elementSelection.hasFocus = false;
			skillSelection.hasFocus = false;
			optionsWindow.hasFocus = false;
			skillInfo.hasFocus = true;
			skillInfo.gameObject.SetActive (true);
			break;
		case Window.Equip:
			elementSelection.hasFocus = false;
			skillSelection.hasFocus = false;
			optionsWindow.hasFocus = false;
			equipWindow.gameObject.SetActive (true);
			break;
		}

		backButtonWasClicked = false;
	}


	public void BackButtonClick () {
		backButtonWasClicked = true;
	}


	/// <summary>
	/// Chosen once per enable; a device change during an open menu is not picked up.
	/// </summary>
	void SetUIButtonsToMatchInputDev () {
		if (currentPlayer.IsKeyboardInput == true) {
			backButtonImage.sprite = GameUI.KeyboardKeyIcons["Escape"];
		} else {
			backButtonImage.sprite = GameUI.UIButtonIcons["GamepadButtonRed"];
		}
	}
}
