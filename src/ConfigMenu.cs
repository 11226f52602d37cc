/*
 * Runs the key rebinding menu. It finds its UI texts under fixed child paths, moves a highlight
 * through them, and rebinds one action at a time by waiting for a key press. LoadMenu restores the
 * default maps and then reapplies the keys stored in InputSettings. While the rebind window is
 * open, Update only watches for Escape or a bindable key; otherwise it handles navigation, Cancel
 * and Confirm. Leaving with saving writes the current key codes back into InputSettings and
 * persists them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class ConfigMenu : MonoBehaviour {
	/// <summary>
	/// RefreshFields uses only its keys, as a filter. MouseAim and MouseDash are left out, so their
	/// texts are never overwritten with a key name.
	/// </summary>
	public Dictionary<CInput, string> inputToHandleDict = new Dictionary<CInput, string> () {
		{ CInput.MoveUp, "Vertical" }, { CInput.MoveDown, "Vertical" }, { CInput.MoveLeft, "Horizontal" }, { CInput.MoveRight, "Horizontal" },
		{ CInput.Skill0, "Skill0" }, { CInput.Skill1, "Skill1" }, { CInput.Skill2, "Skill2" }, { CInput.Skill3, "Skill3" },
		{ CInput.Skill4, "Skill4" }, { CInput.Skill5, "Skill5" }, { CInput.Map, "Map" },
		{ CInput.Interact, "Interact" }, { CInput.Menu, "LeftTrigger" }
	};

	/// <summary>
	/// The two directions of each axis share one action. The pole chosen in RefreshFields,
	/// AssignKeyToInput and SaveSettings tells the two halves apart.
	/// </summary>
	public static Dictionary<CInput, string> InputToActionName = new Dictionary<CInput, string> () {
		{ CInput.MoveUp, "MoveVertical" }, { CInput.MoveDown, "MoveVertical" }, { CInput.MoveLeft, "MoveHorizontal" }, { CInput.MoveRight, "MoveHorizontal" },
		{ CInput.Skill0, "Skill0" }, { CInput.Skill1, "Skill1" }, { CInput.Skill2, "Skill2" }, { CInput.Skill3, "Skill3" },
		{ CInput.Skill4, "Skill4" }, { CInput.Skill5, "Skill5" }, { CInput.Map, "Map" },
		{ CInput.Interact, "Interact" }, { CInput.Menu, "EquipMenu" }
	};

	/// <summary>
	/// Keyed by the names stored in InputSettings.inputKeyDict, where the Menu entry is stored as
	/// LeftTrigger. SaveSettings skips any stored name that is missing here.
	/// </summary>
	public static Dictionary<string, string> InputStrToActionName = new Dictionary<string, string> () {
		{ "MoveUp", "MoveVertical" }, { "MoveDown", "MoveVertical" }, { "MoveLeft", "MoveHorizontal" }, { "MoveRight", "MoveHorizontal" },
		{ "Skill0", "Skill0" }, { "Skill1", "Skill1" }, { "Skill2", "Skill2" }, { "Skill3", "Skill3" },
		{ "Skill4", "Skill4" }, { "Skill5", "Skill5" }, { "Map", "Map" },
		{ "Interact", "Interact" }, { "LeftTrigger", "EquipMenu" }
	};

	#region Object References
	//Helper class for holding object references that reference or bind to something
	private class ConfigMenuObjectReferences {
		public Dictionary<CInput, Text> fieldNameDict;
		public Dictionary<CInput, Text> fieldValueDict;
		public List<CInput> inputList;
		public GameObject confirmationWindow;
		public Image mouseAimFill;
		public Image mouseDashFill;

		public ConfigMenuObjectReferences() {
			fieldNameDict = new Dictionary<CInput, Text> ();
			fieldValueDict = new Dictionary<CInput, Text>();
			inputList = new List<CInput> ();
		}

		/// <summary>
		/// Each call appends to inputList, so the order of calls fixes each entry's menu index. The
		/// Text and FieldValue children are optional; a missing child leaves no dictionary entry,
		/// and HighlightOption and RefreshFields check for that.
		/// </summary>
		public void SetRef(CInput givenCInput, Transform givenTrans) {
			inputList.Add (givenCInput);

			Transform fieldNameTrans = givenTrans.Find ("Text");
			if (fieldNameTrans != null) {
				fieldNameDict [givenCInput] = fieldNameTrans.GetComponent<Text>();
				TextManager.AddUIRef (string.Empty, fieldNameDict [givenCInput]);
			}

			Transform fieldValueTrans = givenTrans.Find ("FieldValue");
			if (fieldValueTrans != null) {
				fieldValueDict [givenCInput] = fieldValueTrans.GetComponent<Text>();
				TextManager.AddUIRef (string.Empty, fieldValueDict [givenCInput]);
			}
		}
	}
	#endregion

	public enum CInput {
		MoveUp, MoveDown, MoveLeft, MoveRight,
		Skill0, Skill1, Skill2, Skill3, Skill4, Skill5, Interact,
		Menu, MouseAim, MouseDash, Reset, Back, Map
	}

	//Used for iterating through all the possible keycodes users can press
	static KeyCode[] keyCodeValues;

	public bool isActive;

	ConfigMenuObjectReferences cmRef;

	int currentIndex;
	CInput currentCInput;

	bool inConfirmWindow;
	bool exitConfirmWindow;
	bool navLocked;
	bool firstFrame;

	/// <summary>
	/// Enum.GetValues runs once, and the result is cached for every later key scan.
	/// </summary>
	static KeyCode[] KeyCodeValues {
		get {
			if (keyCodeValues == null) {
				keyCodeValues = (KeyCode[])System.Enum.GetValues (typeof(KeyCode));
			}
			return keyCodeValues;
		}
	}

	//Object Methods
	#region UnityMethods
	void Awake () {
		SetObjectReferences ();
	}
	#endregion

	#region Set Object References
	/// <summary>
	/// This gives the menu indices: MoveUp to MoveRight are 0 to 3, Skill0 to Skill5 are 4 to 9,
	/// then Interact 10, Menu 11, Map 12, MouseAim 13, MouseDash 14, Reset 15 and Back 16.
	/// FieldHovered's int refers to these indices. The paths are fixed, so a renamed child gives a
	/// null transform and the calls on it throw.
	/// </summary>
	void SetObjectReferences() {
		cmRef = new ConfigMenuObjectReferences();
		//Movement
		cmRef.SetRef (CInput.MoveUp, this.transform.Find ("Movement/Move0"));
		cmRef.SetRef (CInput.MoveDown, this.transform.Find ("Movement/Move1"));
		cmRef.SetRef (CInput.MoveLeft, this.transform.Find ("Movement/Move2"));
		cmRef.SetRef (CInput.MoveRight, this.transform.Find ("Movement/Move3"));
		//Spells
		cmRef.SetRef (CInput.Skill0, this.transform.Find ("Spells/Skill0"));
		cmRef.SetRef (CInput.Skill1, this.transform.Find ("Spells/Skill1"));
		cmRef.SetRef (CInput.Skill2, this.transform.Find ("Spells/Skill2"));
		cmRef.SetRef (CInput.Skill3, this.transform.Find ("Spells/Skill3"));
		cmRef.SetRef (CInput.Skill4, this.transform.Find ("Spells/Skill4"));
		cmRef.SetRef (CInput.Skill5, this.transform.Find ("Spells/Skill5"));
		//Other
		cmRef.SetRef (CInput.Interact, this.transform.Find ("Other/Interact"));
		cmRef.SetRef (CInput.Menu, this.transform.Find ("Other/Menu"));
		cmRef.SetRef (CInput.Map, this.transform.Find ("Other/Map"));
		cmRef.SetRef (CInput.MouseAim, this.transform.Find ("Other/MouseAim"));
		cmRef.mouseAimFill = this.transform.Find ("Other/MouseAim/ButtonToggle/Fill").GetComponent<Image>();
		cmRef.SetRef (CInput.MouseDash, this.transform.Find ("Other/MouseDash"));
		cmRef.mouseDashFill = this.transform.Find ("Other/MouseDash/ButtonToggle/Fill").GetComponent<Image>();

		//Reset
		cmRef.fieldNameDict[CInput.Reset] = this.transform.Find ("ResetText").GetComponent<Text> ();
		// Reset and Back get only a name text and no value field, and they come after every
		// binding row.
		cmRef.inputList.Add (CInput.Reset);
		//Back
		cmRef.fieldNameDict[CInput.Back] = this.transform.Find ("BackText").GetComponent<Text> ();
		cmRef.inputList.Add (CInput.Back);


		cmRef.confirmationWindow = this.transform.Find ("PressAnyKey").gameObject;
		TextManager.AddUIRef("keyConfigMenu-anyKey", this.transform.Find("PressAnyKey/Text").GetComponent<Text>());
		cmRef.confirmationWindow.SetActive (false);

		TextManager.AddUIRef ("keyConfigMenu-title", this.transform.Find("Title").GetComponent<Text>());
		TextManager.AddUIRef ("keyConfigMenu-moveUp", cmRef.fieldNameDict[CInput.MoveUp]);
		TextManager.AddUIRef ("keyConfigMenu-moveDown", cmRef.fieldNameDict[CInput.MoveDown]);
		TextManager.AddUIRef ("keyConfigMenu-moveLeft", cmRef.fieldNameDict[CInput.MoveLeft]);
		TextManager.AddUIRef ("keyConfigMenu-moveRight", cmRef.fieldNameDict[CInput.MoveRight]);
		TextManager.AddUIRef ("keyConfigMenu-spell0", cmRef.fieldNameDict[CInput.Skill0]);
		TextManager.AddUIRef ("keyConfigMenu-spell1", cmRef.fieldNameDict[CInput.Skill1]);
		TextManager.AddUIRef ("keyConfigMenu-spell2", cmRef.fieldNameDict[CInput.Skill2]);
		TextManager.AddUIRef ("keyConfigMenu-spell3", cmRef.fieldNameDict[CInput.Skill3]);
		TextManager.AddUIRef ("keyConfigMenu-spell4", cmRef.fieldNameDict[CInput.Skill4]);
		TextManager.AddUIRef ("keyConfigMenu-spell5", cmRef.fieldNameDict[CInput.Skill5]);
		TextManager.AddUIRef ("keyConfigMenu-interact", cmRef.fieldNameDict[CInput.Interact]);
		TextManager.AddUIRef ("keyConfigMenu-menu", cmRef.fieldNameDict[CInput.Menu]);
		TextManager.AddUIRef ("keyConfigMenu-map", cmRef.fieldNameDict[CInput.Map]);
		TextManager.AddUIRef ("keyConfigMenu-mouseAim", cmRef.fieldNameDict[CInput.MouseAim]);
		TextManager.AddUIRef ("optionsMenu-dashToMouse", cmRef.fieldNameDict[CInput.MouseDash]);
		TextManager.AddUIRef ("keyConfigMenu-setDefaults", cmRef.fieldNameDict[CInput.Reset]);
		TextManager.AddUIRef ("keyConfigMenu-goBack", cmRef.fieldNameDict[CInput.Back]);
	}
	#endregion

	/// <summary>
	/// The index and the first-frame skip are reset only when the menu opens from closed. A call
	/// while it is already open, as Reset makes, keeps the current highlight.
	/// </summary>
	public void LoadMenu() {
		if (!isActive) {
			currentIndex = 0;
			firstFrame = true;
		}
		inConfirmWindow = false;
		exitConfirmWindow = false;
		isActive = true;

		//Load Settings
		LoadSettings();

		this.gameObject.SetActive (true);
		HighlightOption (currentIndex);
		RefreshFields ();
	}

	/// <summary>
	/// Saving is on by default, so both Cancel and Back save.
	/// </summary>
	public void ExitMenu(bool saveSettings = true) {
		if (saveSettings) {
			SaveSettings ();
		}

		isActive = false;
		this.gameObject.SetActive (false);
	}

	#region General Menu Processes
	void Update () {
		//Check to block from doing anything on the first frame
		if (firstFrame) {
			// Skips the first Update after opening, so input from that frame does not act on the
			// menu.
			firstFrame = false;
			return;
		}

		if (inConfirmWindow) {
			//Wait until user registers either the ESC button to back out or a key to rebind
			if (exitConfirmWindow) {
				// Leaving the window takes two frames. The frame that takes a key hides the
				// window, and the next frame returns to navigation with navLocked set, so a held
				// direction must be released before the highlight moves.
				exitConfirmWindow = false;
				inConfirmWindow = false;
				navLocked = true;
				return;
			} else if (Input.GetKeyUp (KeyCode.Escape) || InputKeyRecorded (currentCInput)) {				
				exitConfirmWindow = true;
				cmRef.confirmationWindow.SetActive (false);
				RefreshFields ();
			}
		} else {
			//Menu Navigation
			HandleNavigation();
			if (InputController.GetAnyDeviceButtonUp ("Cancel") != null)
				CancelSelected ();
			if (InputController.GetAnyDeviceButtonDown ("Confirm") != null) {
				ConfirmSelected();
			}
				
		}
	}

	void RefreshFields() {
		//Refresh Field Information
		cmRef.mouseAimFill.enabled = ChaosInputDevice.allowMouseAim;
		cmRef.mouseDashFill.enabled = ChaosInputDevice.allowMouseDash;

		foreach (KeyValuePair<CInput,Text> entry in cmRef.fieldValueDict) {

			//Skip over the not included inputs
			if (entry.Value == null || !inputToHandleDict.ContainsKey(entry.Key))
				continue;

			if (entry.Key.ToString ().Contains ("Move")) {
				//Up and Right read the positive pole of the axis, Down and Left the negative one
				entry.Value.text = InputMapHelper.GetActionElementName(InputToActionName[entry.Key], true, (entry.Key == CInput.MoveUp || entry.Key == CInput.MoveRight));
			} else {
				//While other buttons are key-pressed
				entry.Value.text = InputMapHelper.GetActionElementName(InputToActionName[entry.Key]);
			}
		}
	}
	#endregion

	#region Input Methods
	/// <summary>
	/// Returns true on the first frame a bindable key goes down, binding the first match in KeyCode
	/// order. Escape and Return are skipped, so they cannot be bound, and so is every joystick
	/// code.
	/// </summary>
	bool InputKeyRecorded(CInput givenInput) {
		//Iterate through keyCodes to know which was pressed
		if (Input.anyKeyDown) {
			foreach (KeyCode keyCode in KeyCodeValues) {
				//Skip KeyCodes that are not inputted from user e.g. Joystick netural button states
				if (keyCode == KeyCode.Escape || keyCode == KeyCode.Return || keyCode.ToString().Contains("Joystick"))
					continue;
				
				if (Input.GetKeyDown (keyCode)) {
					AssignKeyToInput(givenInput, keyCode);
					SoundManager.PlayConfirmAudio();
					return true;
				}
			}
		}
		return false;
	}

	void AssignKeyToInput(CInput givenInput, KeyCode givenKey) {
		// Down and Left bind the negative pole of their axis and all others the positive one; for
		// example, MoveLeft binds to the negative side of MoveHorizontal.
		InputMapHelper.CreateElementMapForAll(InputToActionName[givenInput], givenKey, givenInput == CInput.MoveDown || givenInput == CInput.MoveLeft ? Pole.Negative : Pole.Positive);
	}
	#endregion

	#region Menu Functionality
	void RequestConfirm() {
		inConfirmWindow = true;
		cmRef.confirmationWindow.SetActive (true);
	}

	void ConfirmSelected() {
		currentCInput = cmRef.inputList [currentIndex];
		switch (currentCInput) {
		case CInput.MouseAim:
			// Dash depends on aim. With both on, toggling aim turns both off; with both off,
			// toggling dash turns both on.
			ChaosInputDevice.allowMouseAim = !ChaosInputDevice.allowMouseAim;
			//Turn off dash to mouse entirely
			if (!ChaosInputDevice.allowMouseAim)
				ChaosInputDevice.allowMouseDash = false;
			RefreshFields ();
			SoundManager.PlayConfirmAudio ();
			break;
		case CInput.MouseDash:
			ChaosInputDevice.allowMouseDash = !ChaosInputDevice.allowMouseDash;
			//Force allow mouse aim to mouse dash
			if (ChaosInputDevice.allowMouseDash)
				ChaosInputDevice.allowMouseAim = true;
			RefreshFields ();
			SoundManager.PlayConfirmAudio ();
			break;
		case CInput.Reset:
			// LoadMenu then rebuilds the maps from the reset settings, and because the menu is
			// still active it keeps the highlight on Reset.
			GameDataManager.gameSettings.inputSettings.Reset();
			LoadMenu ();
			RefreshFields ();
			SoundManager.PlayConfirmAudio ();
			break;
		case CInput.Back:
			ExitMenu (true);
			break;
		default:
			// Every binding row opens the press-any-key window, and currentCInput, set above, is
			// what InputKeyRecorded later binds.
			RequestConfirm ();
			break;
		}
	}

	void CancelSelected() {
		ExitMenu ();
	}

	/// <summary>
	/// An index of -1 means no hover, and a hovered index equal to the current one falls through to
	/// reading a direction. Navigation wraps: Up from 0 goes to 16, and Down from 16 goes to 0.
	/// After a step navLocked stays set until a frame with no Up or Down; the default branch then
	/// clears it and returns without re-highlighting.
	/// </summary>
	void HandleNavigation(int givenIndex = -1) {
		//Either have specified index or handle input
		if (givenIndex != -1 && givenIndex != currentIndex) {
			currentIndex = givenIndex;
		} else {
			switch (GetInputDirection ()) {
			case (InputDirection.Up):
				if (!navLocked) {
					currentIndex--;
					if (currentIndex < 0) {
						currentIndex = cmRef.inputList.Count - 1;
					}
				}
				break;
			case (InputDirection.Down):
				if (!navLocked) {
					currentIndex++;
					if (currentIndex >= cmRef.inputList.Count) {
						currentIndex = 0;
					}
				}
				break;
			default:
				navLocked = false;
				return;
			}
		}

		// While locked, a held direction changes nothing and a hovered index changes silently. The
		// sound plays only on the step that takes the lock.
		if (!navLocked) {
			SoundManager.PlayAudio ("MenuMove", 1.0f);
		}
		HighlightOption (currentIndex);
		navLocked = true;
	}

	void HighlightOption(int givenIndex) {
		for (int i = 0; i < cmRef.inputList.Count; i++) {
			CInput currInput = cmRef.inputList [i];
			if (i == givenIndex) {
				if (cmRef.fieldNameDict.ContainsKey (currInput))
					cmRef.fieldNameDict [cmRef.inputList [i]].color = Globals.uiSelectedColor;
				if (cmRef.fieldValueDict.ContainsKey (currInput))
					cmRef.fieldValueDict [cmRef.inputList [i]].color = Globals.uiSelectedColor;
			} else {
				if (cmRef.fieldNameDict.ContainsKey (currInput))
					cmRef.fieldNameDict [cmRef.inputList [i]].color = Globals.uiNotSelectedColor;
				if (cmRef.fieldValueDict.ContainsKey (currInput))
					cmRef.fieldValueDict [cmRef.inputList [i]].color = Globals.uiNotSelectedColor;
			}
		}
	}

	InputDirection GetInputDirection() {
		// Down is checked first, so it wins when both directions are reported in the same frame.
		if (InputController.GetAnyDeviceDirection (InputDirection.Down, true)) {
			return InputDirection.Down;
		} else if (InputController.GetAnyDeviceDirection(InputDirection.Up, true)) {
			return InputDirection.Up;
		} else {
			return InputDirection.None;
		}
	}
	#endregion

	#region Event Listeners
	//Event Listeners
	public void FieldHovered(int value){
		// Ignored while the rebind window is open; value is an inputList index laid out by
		// SetObjectReferences.
		if (!inConfirmWindow)
			HandleNavigation(value);
	}
	public void FieldClicked() {
		if (!inConfirmWindow)
			ConfirmSelected ();
	}
	#endregion

	#region Save/Load
	/// <summary>
	/// Defaults load first and saved keys are laid over them, so an action with no stored key keeps
	/// its default. With no InputSettings, only defaults apply and the mouse flags keep their
	/// current values. Stored names that match no case are ignored.
	/// </summary>
	public void LoadSettings() {
		InputSettings iSettings = GameDataManager.gameSettings.inputSettings;
		InputController.LoadDefaultMaps ();

		if (iSettings != null) {
			ChaosInputDevice.allowMouseAim = iSettings.useMouseAim;
			ChaosInputDevice.allowMouseDash = iSettings.useMouseDash;

			foreach (KeyValuePair<string,KeyCode> keyKvp in iSettings.inputKeyDict) {
				switch (keyKvp.Key) {
				case "MoveUp":
					AssignKeyToInput (CInput.MoveUp, keyKvp.Value);
					break;
				case "MoveDown":
					AssignKeyToInput (CInput.MoveDown, keyKvp.Value);
					break;
				case "MoveLeft":
					AssignKeyToInput (CInput.MoveLeft, keyKvp.Value);
					break;
				case "MoveRight":
					AssignKeyToInput (CInput.MoveRight, keyKvp.Value);
					break;
				case "Skill0":
					AssignKeyToInput (CInput.Skill0, keyKvp.Value);
					break;
				case "Skill1":
					AssignKeyToInput (CInput.Skill1, keyKvp.Value);
					break;
				case "Skill2":
					AssignKeyToInput (CInput.Skill2, keyKvp.Value);
					break;
				case "Skill3":
					AssignKeyToInput (CInput.Skill3, keyKvp.Value);
					break;
				case "Skill4":
					AssignKeyToInput (CInput.Skill4, keyKvp.Value);
					break;
				case "Skill5":
					AssignKeyToInput (CInput.Skill5, keyKvp.Value);
					break;
				case "Interact":
					AssignKeyToInput (CInput.Interact, keyKvp.Value);
					break;
				case "LeftTrigger":
					AssignKeyToInput (CInput.Menu, keyKvp.Value);
					break;
				case "Map":
					AssignKeyToInput (CInput.Map, keyKvp.Value);
					break;
				}
			}
		}

		//Reload hud
		GameUI.LoadInputButtonSprites();
	}

	/// <summary>
	/// Only names already in inputKeyDict are rewritten. The keys are copied to a list first
	/// because assigning into a Dictionary while enumerating its Keys throws
	/// InvalidOperationException. Movement names read the positive pole unless they contain Down or
	/// Left, so MoveLeft reads the negative side of MoveHorizontal.
	/// </summary>
	public void SaveSettings() {
		if (GameDataManager.gameSettings.inputSettings == null) {
			GameDataManager.gameSettings.inputSettings = new InputSettings ();
		}
		InputSettings iSettings = GameDataManager.gameSettings.inputSettings;

		iSettings.useMouseAim = ChaosInputDevice.allowMouseAim;
		iSettings.useMouseDash = ChaosInputDevice.allowMouseDash;

		List<string> keyList = new List<string>(iSettings.inputKeyDict.Keys);
		foreach (string key in keyList) {
			if (!InputStrToActionName.ContainsKey(key))
				continue;
			if (key.Contains ("Move")) {
				iSettings.inputKeyDict [key] = InputMapHelper.GetActionKeyCode(InputStrToActionName[key], true, (!key.Contains("Down") && !key.Contains("Left")));
			} else {
				iSettings.inputKeyDict [key] = InputMapHelper.GetActionKeyCode(InputStrToActionName[key], false);
			}
		}
			
		GameDataManager.SaveSettings();
		GameUI.LoadInputButtonSprites();
		GameUI.RefreshCDUI();
	}
	#endregion
}
