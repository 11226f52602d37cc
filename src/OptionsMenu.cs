/*
 * Drives an options screen whose eighteen rows are picked by keyboard or gamepad directions, or by
 * the public methods a caller invokes. OnEnable loads the saved settings into the widgets and
 * applies them. Each frame, Update checks any open confirmation dialog, records a confirm press,
 * runs the selected row's action in HandleValueUpdates, and then moves the selection in
 * HandleNavigation. The inputReceived flag is shared: Update or OptionClicked sets it, and
 * HandleValueUpdates consumes it. Changing the language and resetting data both wait on
 * ConfirmHandlerUI through the confirmation fields. OnDisable writes everything back through
 * SaveSettings.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Audio;
using UnityEngine.UI;

public class OptionsMenu : MonoBehaviour
{
	/// <summary>
	/// While true, Update does nothing. It is set by Cancel, by the back row, by a language change
	/// and by a confirmed data reset.
	/// </summary>
	public bool releaseControlToParent; 

	bool inputReceived;
	bool confirmationRequired;

	/// <summary>
	/// Step applied by HandleSlider each frame a direction is reported. On a 0–1 slider, a full
	/// sweep takes 100 such frames.
	/// </summary>
	float sliderIncrementAmount = 0.01f;

	/// <summary>
	/// Position in settingsTextList. This value is also the case number that HandleValueUpdates
	/// switches on.
	/// </summary>
	int currentIndex;

	/// <summary>
	/// Navigation locks make one press move the selection by one step. Each lock is set on a move
	/// and cleared only once both directions on its axis are released.
	/// </summary>
	bool vertNavLocked = false;
	bool horiNavLocked = false;

	List<Text> settingsTextList;

	Text currentResolutionText;
	GameObject fullScreenFill;
	GameObject vSyncFill;
	GameObject systemCursorFill;

	Slider brightnessIntensity;
	Slider bgmVolume;
	Slider sfxVolume;
	Slider cameraShakeIntensity;
	Slider minimapSize;
	/// <summary>
	/// Records whether the minimap was showing when the menu opened. Minimap slider edits activate
	/// it, so OnDisable uses this flag to hide it again.
	/// </summary>
	bool minimapWasEnabled = false;

	GameObject numbersFill;

	Text currentGamepadText;
	GameObject lockControllerAimFill;
	GameObject lockControllerInputFill;

	Text currentLanguageText;

	bool requestConfirmation = false;

	/// <summary>
	/// Filled from Screen.resolutions on each enable. resolutionSelectionIndex cycles through it,
	/// with wrap-around, as the preview.
	/// </summary>
	List<Resolution> supportedResolutions;
	Resolution originalResolution;
	bool originalFullScreenSetting;
	/// <summary>
	/// The previewed resolution. It is applied only when the player confirms on row 0.
	/// </summary>
	Resolution tempResolution;
	int resolutionSelectionIndex;

	/// <summary>
	/// The committed language is kept apart from the previewed one, so scrolling through languages
	/// changes nothing until a confirmed selection.
	/// </summary>
	ChaosLang currentChaosLang;
	ChaosLang tempChaosLang;
	int languageSelectionIndex;

	AudioMixer bgmMixer;
	AudioMixer sfxMixer;

	/// <summary>
	/// The gamepad type works the same way: a committed value plus a preview that is discarded when
	/// the selection leaves row 10.
	/// </summary>
	int currentGamepadValue;
	int tempGamepadValue;

	ConfigMenu configMenu;

	bool hasFocus = false;
	/// <summary>
	/// Set while a ConfirmHandlerUI dialog opened by this menu is pending.
	/// HandleConfirmationProgress clears it once the dialog finishes.
	/// </summary>
	bool confirmationRequested;

	/// <summary>
	/// Result of the last confirmation dialog. While true, HandleConfirmationRequest lets the
	/// guarded action proceed.
	/// </summary>
	bool confirmationStatus = false;

	/// <summary>
	/// Counts accepted confirmations for the data-reset row. The reset goes ahead only when this
	/// reaches resetConfirmReq. Declining any dialog sets it back to zero.
	/// </summary>
	int confirmCount;
	int resetConfirmReq = 3;

	void Awake()
	{
		var resolutionText = transform.Find("VideoSettings/Resolution/Text").GetComponent<Text>();
		var fullscreenText = transform.Find("VideoSettings/FullScreen/Text").GetComponent<Text>();
		var brightnessText = transform.Find("VideoSettings/Brightness/Text").GetComponent<Text>();
		var vsyncText = transform.Find("VideoSettings/VSync/Text").GetComponent<Text>();
		var systemCursorText = transform.Find("VideoSettings/SystemCursor/Text").GetComponent<Text>();
		var musicText = transform.Find("AudioSettings/Music/Text").GetComponent<Text>();
		var sfxText = transform.Find("AudioSettings/SFX/Text").GetComponent<Text>();
		var camShakeText = transform.Find("GameplaySettings/CameraShake/Text").GetComponent<Text>();
		var minimapText = transform.Find("GameplaySettings/MinimapSize/Text").GetComponent<Text>();
		var numbersText = transform.Find("GameplaySettings/Numbers/Text").GetComponent<Text>();
		var gamepadText = transform.Find("GameplaySettings/Gamepad/Text").GetComponent<Text>();
		var lockControllerAimText = transform.Find("GameplaySettings/LockControllerAim/Text").GetComponent<Text>();
		var lockControllerInputText = transform.Find("GameplaySettings/LockControllerInput/Text").GetComponent<Text>();
		var languageText = transform.Find("SystemSettings/Language/Text").GetComponent<Text>();
		var configButtonText = transform.Find("SystemSettings/ConfigText").GetComponent<Text>();
		var resetDataText = transform.Find("SystemSettings/ResetData").GetComponent<Text>();
		var defaultsButtonText = transform.Find("ResetText").GetComponent<Text>();
		var backButtonText = transform.Find("BackText").GetComponent<Text>();

		// The order of this list fixes the row indices, from 0 for resolution to 17 for back. The
		// cases in HandleValueUpdates, the special checks for 5, 6, 10 and 13, and the wrap-around
		// in HandleNavigation all rely on it. Add or move a row here and the switch must change
		// too.
		settingsTextList = new List<Text>
		{ resolutionText, fullscreenText, brightnessText, vsyncText, systemCursorText,
		  musicText, sfxText, camShakeText, minimapText, numbersText, 
		  gamepadText, lockControllerAimText, lockControllerInputText, 
		  languageText, configButtonText, resetDataText,
		  defaultsButtonText, backButtonText };

		var videoText = transform.Find("VideoSettings/TitleText").GetComponent<Text>();
		var titleText = transform.Find("Title").GetComponent<Text>();
		var audioText = transform.Find("AudioSettings/TitleText").GetComponent<Text>();
		var gameplayText = transform.Find("GameplaySettings/TitleText").GetComponent<Text>();
		var systemText = transform.Find("SystemSettings/TitleText").GetComponent<Text>();

		TextManager.AddUIRef("optionsMenu-title", titleText, true);
		TextManager.AddUIRef("optionsMenu-videoBanner", videoText, true);
		TextManager.AddUIRef("optionsMenu-resolution", resolutionText, true);
		TextManager.AddUIRef("optionsMenu-fullscreen", fullscreenText, true);
		TextManager.AddUIRef("optionsMenu-brightness", brightnessText, true);
		TextManager.AddUIRef("optionsMenu-vsync", vsyncText, true);
		TextManager.AddUIRef("optionsMenu-systemCursor", systemCursorText, true);

		TextManager.AddUIRef("optionsMenu-audioBanner", audioText, true);
		TextManager.AddUIRef("optionsMenu-music", musicText, true);
		TextManager.AddUIRef("optionsMenu-sfx", sfxText, true);

		TextManager.AddUIRef("optionsMenu-gameplayBanner", gameplayText, true);
		TextManager.AddUIRef("optionsMenu-cameraShake", camShakeText, true);
		TextManager.AddUIRef("optionsMenu-minimapSize", minimapText, true);
		TextManager.AddUIRef("optionsMenu-numbers", numbersText, true);

		TextManager.AddUIRef("optionsMenu-gamepad", gamepadText, true);
		TextManager.AddUIRef("optionsMenu-lockControllerAim", lockControllerAimText, true);
		TextManager.AddUIRef("optionsMenu-lockControllerInput", lockControllerInputText, true);

		TextManager.AddUIRef("optionsMenu-systemBanner", systemText, true);
		TextManager.AddUIRef("optionsMenu-language", languageText, true);
		TextManager.AddUIRef("optionsMenu-buttonConfig", configButtonText, true);
		TextManager.AddUIRef("optionsMenu-resetData", resetDataText, true);

		TextManager.AddUIRef("optionsMenu-setDefaults", defaultsButtonText, true);
		TextManager.AddUIRef("optionsMenu-goBack", backButtonText, true);

		originalResolution.width = Screen.width;
		originalResolution.height = Screen.height;
		originalFullScreenSetting = Screen.fullScreen;

		currentResolutionText = transform.Find("VideoSettings/Resolution/ValueText").GetComponent<Text>();
		fullScreenFill = transform.Find("VideoSettings/FullScreen/ButtonToggle/Fill").gameObject;
		this.fullScreenFill.SetActive (Screen.fullScreen);
		vSyncFill = transform.Find("VideoSettings/VSync/ButtonToggle/Fill").gameObject;
		systemCursorFill = transform.Find("VideoSettings/SystemCursor/ButtonToggle/Fill").gameObject;
		brightnessIntensity = transform.Find("VideoSettings/Brightness/Slider").GetComponent<Slider>();

		bgmVolume = transform.Find("AudioSettings/Music/Slider").GetComponent<Slider>();
		sfxVolume = transform.Find("AudioSettings/SFX/Slider").GetComponent<Slider>();

		cameraShakeIntensity = transform.Find("GameplaySettings/CameraShake/Slider").GetComponent<Slider>();
		minimapSize = transform.Find("GameplaySettings/MinimapSize/Slider").GetComponent<Slider>();
		numbersFill = transform.Find("GameplaySettings/Numbers/ButtonToggle/Fill").gameObject;

		currentGamepadText = transform.Find("GameplaySettings/Gamepad/ValueText").GetComponent<Text>();
		lockControllerAimFill = transform.Find("GameplaySettings/LockControllerAim/ButtonToggle/Fill").gameObject;
		lockControllerInputFill = transform.Find("GameplaySettings/LockControllerInput/ButtonToggle/Fill").gameObject;

		currentLanguageText = transform.Find("SystemSettings/Language/ValueText").GetComponent<Text> ();

		// The button-config submenu starts closed. While its isActive is true, every input handler
		// here returns early, so the submenu owns the input.
		configMenu = transform.Find("ConfigMenu").GetComponent<ConfigMenu>();
		configMenu.ExitMenu(false);
		// Value labels are registered without a key because this script writes their text
		// directly. Examples are the resolution string and the gamepad number.
		TextManager.AddUIRef(string.Empty, currentResolutionText);
		TextManager.AddUIRef(string.Empty, currentGamepadText);
		TextManager.AddUIRef(string.Empty, currentLanguageText);

		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(titleText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(videoText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(resolutionText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(currentResolutionText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(fullscreenText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(brightnessText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(vsyncText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(systemCursorText));

		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(audioText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(musicText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(sfxText));

		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(gameplayText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(camShakeText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(minimapText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(numbersText));

		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(gamepadText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(currentGamepadText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(lockControllerAimText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(lockControllerInputText));

		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(systemText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(languageText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(currentLanguageText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(configButtonText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(resetDataText));

		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(defaultsButtonText));
		TextManager.optionsUITextRefs.Add(TextManager.GetUITextRef(backButtonText));
	}

	// Use this for initialization
	void Start () 
	{
		// Runs one frame of menu logic against the state OnEnable prepared, then hides the menu.
		// Hiding it triggers OnDisable, which also saves the settings once at startup.
		Update ();
		gameObject.SetActive(false);
	}

	void OnEnable()
	{
		// Shown as width-height, for example "1920-1080".
		currentResolutionText.text = Screen.width + "-" + Screen.height;

		supportedResolutions = GetSupportedResolutions();
		resolutionSelectionIndex = 0;

		// Finds the row in the list that matches the current screen size. If none matches, the
		// selection stays at index 0.
		for (int i = 0; i < supportedResolutions.Count; i++)
		{
			if (supportedResolutions[i].width == Screen.width)
			{
				if (supportedResolutions [i].height == Screen.height) 
				{
					resolutionSelectionIndex = i;
					break;
				}
			}
		}

		tempResolution = supportedResolutions[resolutionSelectionIndex];

		fullScreenFill.SetActive(Screen.fullScreen);

		vSyncFill.SetActive(GameDataManager.gameSettings.vSync);
		if (GameDataManager.gameSettings.vSync)
		{
			QualitySettings.vSyncCount = 1;
		}
		else 
		{
			QualitySettings.vSyncCount = 0;
		}

		systemCursorFill.SetActive(GameDataManager.gameSettings.systemCursor);
		GameController.mouseCursor.Toggle(!GameDataManager.gameSettings.systemCursor);

		brightnessIntensity.value = GameDataManager.gameSettings.brightness;
		// Brightness scales white ambient light. A slider value of 0.5 gives ambient colour (0.5,
		// 0.5, 0.5, 0.5).
		RenderSettings.ambientLight = brightnessIntensity.value * Color.white;

		// Takes the mixer that owns the Master/BGM group, so the exposed bgmVolume parameter can
		// be set on it.
		bgmMixer = GameController.soundManager.masterMixer.FindMatchingGroups("Master/BGM")[0].audioMixer;
		bgmVolume.value = GameDataManager.gameSettings.bgmVolume;
		HandleAudioMixerValue(bgmVolume, bgmMixer, "bgmVolume");

		sfxMixer = GameController.soundManager.masterMixer.FindMatchingGroups("Master/SFX")[0].audioMixer;
		sfxVolume.value = GameDataManager.gameSettings.sfxVolume;
		HandleAudioMixerValue(sfxVolume, sfxMixer, "sfxVolume");

		cameraShakeIntensity.value = GameDataManager.gameSettings.cameraShakeIntensity;

		minimapSize.value = GameDataManager.gameSettings.miniMapSize;
		if (GameController.minimap != null)
		{
			// A tier scene also counts as enabled, so OnDisable leaves the minimap on there.
			minimapWasEnabled = GameController.minimap.IsActive() || NextLevelLoader.InTierScene();
		}

		OverheadNumberPool.showNumbers = (GameDataManager.gameSettings.numbers);
		numbersFill.SetActive (OverheadNumberPool.showNumbers);

		currentGamepadValue = GameDataManager.gameSettings.gamepadType;
		SetGamepadType(currentGamepadValue);
		// The stored type starts at 0, but the label shows it from 1. Type 0 displays the gamepad
		// text followed by "1".
		currentGamepadText.text = TextManager.GetUIText("optionsMenu-gamepadValue") + (currentGamepadValue + 1);
		tempGamepadValue = currentGamepadValue;

		ChaosInputDevice.lockControllerAim = GameDataManager.gameSettings.lockControllerAim;
		lockControllerAimFill.SetActive (ChaosInputDevice.lockControllerAim);
		ChaosInputDevice.lockControllerInput = GameDataManager.gameSettings.lockControllerInput;
		lockControllerInputFill.SetActive (ChaosInputDevice.lockControllerInput);

		currentChaosLang = GameDataManager.gameSettings.chaosLang;
		currentLanguageText.text = TextManager.GetUIText("language-" + currentChaosLang.ToString());
		languageSelectionIndex = Globals.availableLangList.IndexOf(currentChaosLang);
		tempChaosLang = currentChaosLang;

		// Row 0 is highlighted, and any confirmation state from a previous visit is cleared,
		// including the reset counter.
		configMenu.LoadSettings();

		currentIndex = 0;
		SelectOption(currentIndex);

		ResetConfirmation();
	}

	void OnDisable()
	{
		// Saves first, then hides the minimap if it was off when the menu opened, then closes any
		// confirmation dialog still open.
		SaveSettings();
		if (!minimapWasEnabled && GameController.minimap != null)
		{
			GameController.minimap.Disable();
		}
		ConfirmHandlerUI.ForceQuitConfirmation();
	}

	/// <summary>
	/// Reads back the live state rather than the previews. The toggles come from their fill objects
	/// or static flags, the gamepad type and language from the committed values, and full screen
	/// from Screen. Then it asks GameDataManager to persist everything.
	/// </summary>
	void SaveSettings()
	{
		GameDataManager.gameSettings.fullScreen = Screen.fullScreen;
		GameDataManager.gameSettings.brightness = brightnessIntensity.value;
		GameDataManager.gameSettings.bgmVolume = bgmVolume.value;
		GameDataManager.gameSettings.sfxVolume = sfxVolume.value;

		GameDataManager.gameSettings.cameraShakeIntensity = cameraShakeIntensity.value;
		GameDataManager.gameSettings.miniMapSize = minimapSize.value;
		GameDataManager.gameSettings.numbers = OverheadNumberPool.showNumbers;

		GameDataManager.gameSettings.gamepadType = currentGamepadValue;
		GameDataManager.gameSettings.lockControllerAim = ChaosInputDevice.lockControllerAim;
		GameDataManager.gameSettings.lockControllerInput = ChaosInputDevice.lockControllerInput;
		GameDataManager.gameSettings.vSync = vSyncFill.activeSelf;
		GameDataManager.gameSettings.systemCursor = systemCursorFill.activeSelf;

		GameDataManager.gameSettings.chaosLang = currentChaosLang;

		GameDataManager.SaveSettings();
	}

	/// <summary>
	/// With the default -1, the selection follows up and down input. Any other index jumps straight
	/// to that row and plays the move sound; passing the current index falls through to normal
	/// input handling. Moving down from row 17 wraps to 0, and moving up from 0 wraps to 17.
	/// </summary>
	public void HandleNavigation(int forcedIndex = -1)
    {
		if (configMenu.isActive)
        {
			return;
        }

		// While a confirmation dialog is pending, navigation is frozen.
		if (!HandleConfirmationProgress())
		{
			return;
		}

        if (forcedIndex != -1 && forcedIndex != currentIndex)
        {
			currentIndex = forcedIndex;
			SelectOption(currentIndex);
			SoundManager.PlayAudio("MenuMove");
			return;
		}

		if (!vertNavLocked)
		{
			if (InputController.GetAnyDeviceDirection(InputDirection.Down))
			{
				currentIndex++;
				if (currentIndex >= settingsTextList.Count)
				{
					currentIndex = 0;
				}

				SelectOption(currentIndex);
				vertNavLocked = true;
				SoundManager.PlayAudio("MenuMove");
			}

			else if (InputController.GetAnyDeviceDirection(InputDirection.Up)) 
			{
				currentIndex--;
				if (currentIndex < 0)
				{
					currentIndex = settingsTextList.Count - 1;
				}

				SelectOption(currentIndex);
				vertNavLocked = true;
				SoundManager.PlayAudio("MenuMove");
			}
		}

		else if (!InputController.GetAnyDeviceDirection(InputDirection.Down) && !InputController.GetAnyDeviceDirection(InputDirection.Up))
		{
			vertNavLocked = false;
		}
	}

	void Update ()
	{
		if (releaseControlToParent)
        {
			return;
        }

		if (configMenu.isActive)
		{
			return;
		}

		if (!HandleConfirmationProgress())
        {
			return;
        }

		// A confirm press takes priority over Cancel in the same frame. Cancel acts on release and
		// hands control back without touching the current row.
		if (InputController.GetAnyDeviceButtonDown("Confirm") != null)
		{
			inputReceived = true;
		}
		else if (InputController.GetAnyDeviceButtonUp("Cancel") != null)
		{
			releaseControlToParent = true;
			return;
		}

		HandleValueUpdates(currentIndex);
		HandleNavigation();
	}

	public void SelectOption(int index)
	{
		if (configMenu.isActive)
		{
			return;
		}

		// SelectOption is also called from HandleNavigation, so the confirmation check runs up to
		// three times a frame. Once the dialog has been handled it returns true, so the repeat
		// calls are harmless.
		if (!HandleConfirmationProgress())
		{
			return;
		}

		for (int i = 0; i < settingsTextList.Count; i++)
		{
			settingsTextList[i].color = i == index ? Globals.uiSelectedColor : Globals.uiNotSelectedColor;
		}
	}

	/// <summary>
	/// Runs the selected row's action for this frame. It then refreshes every live effect and label
	/// from the widget values and clears inputReceived. An early return skips that refresh; this
	/// happens while waiting on a confirmation, on the data-reset steps, and on the back row.
	/// </summary>
	void HandleValueUpdates(int index)
	{
		switch (index)
		{
			case 0:
				if (!horiNavLocked)
				{ 
					if (InputController.GetAnyDeviceDirection(InputDirection.Left))
					{
						resolutionSelectionIndex--;
						if (resolutionSelectionIndex < 0)
						{
							resolutionSelectionIndex = supportedResolutions.Count - 1;
						}
						horiNavLocked = true;
					}

					else if (InputController.GetAnyDeviceDirection(InputDirection.Right))
					{
						resolutionSelectionIndex++;
						if (resolutionSelectionIndex >= supportedResolutions.Count)
						{
							resolutionSelectionIndex = 0;
						}
						horiNavLocked = true;
					}

					// The preview is updated every unlocked frame. It shows in the label at the
					// end of this method, but the screen changes only on confirm.
					tempResolution = supportedResolutions[resolutionSelectionIndex];
				}

				if (inputReceived)
				{
					// Keeps the current full-screen flag. The cursor is locked two frames later by
					// SetCursorLock.
					Screen.SetResolution(tempResolution.width, tempResolution.height, Screen.fullScreen);
					SoundManager.PlayConfirmAudio();
					StartCoroutine(SetCursorLock());
				}
				break;

			case 1:
				if (inputReceived)
				{
					// Toggles full screen while keeping the current size. The fill image is synced
					// from Screen.fullScreen near the end of this method.
					Screen.SetResolution(Screen.width, Screen.height, !Screen.fullScreen);
					SoundManager.PlayConfirmAudio();
					StartCoroutine(SetCursorLock());
				}
				break;

			case 2:
				HandleSlider(brightnessIntensity);
				break;

			case 3:
				if (inputReceived)
				{
					vSyncFill.SetActive(!vSyncFill.activeSelf);
					QualitySettings.vSyncCount = vSyncFill.activeSelf ? 1 : 0;
					SoundManager.PlayConfirmAudio();
				}
				break;

			case 4:
				if (inputReceived)
				{
					systemCursorFill.SetActive(!systemCursorFill.activeSelf);
					GameController.mouseCursor.Toggle(!systemCursorFill.activeSelf);
					SoundManager.PlayConfirmAudio();
				}
				break;

			case 5:
				// Background music plays only while this row is selected. The check after the
				// switch pauses it for every other row.
				if (SoundManager.BGMPaused)
				{
					SoundManager.BGMPaused = false;
				}
				HandleSlider(bgmVolume);
				break;

			case 6:
				HandleSlider(sfxVolume);
				break;

			case 7:
				HandleSlider(cameraShakeIntensity);
				break;

			case 8:
				HandleSlider(minimapSize);
				break;

			case 9:
				if (inputReceived)
				{
					OverheadNumberPool.showNumbers = !OverheadNumberPool.showNumbers;
					SoundManager.PlayConfirmAudio();
				}
				break;

			case 10:
				if (!horiNavLocked)
                {
					if (InputController.GetAnyDeviceDirection(InputDirection.Left))
					{
						tempGamepadValue--;
						horiNavLocked = true;
					}

					else if (InputController.GetAnyDeviceDirection(InputDirection.Right))
					{
						tempGamepadValue++;
						horiNavLocked = true;
					}

					// Wraps the preview into the range 0–2. For example, -1 becomes 2 and 3
					// becomes 0, so the Clamp never changes the result.
					tempGamepadValue = Mathf.Clamp((tempGamepadValue + 3) % 3, 0, 2);
				}

				if (inputReceived)
				{
					// The preview becomes the committed type only on confirm. Otherwise the
					// refresh below resets it to the committed value when the row is left.
					currentGamepadValue = tempGamepadValue;
					SetGamepadType(currentGamepadValue);
				}
				break;

			case 11:
				if (inputReceived)
				{
					ChaosInputDevice.lockControllerAim = !ChaosInputDevice.lockControllerAim;
					SoundManager.PlayConfirmAudio();
				}
				break;

			case 12:
				if (inputReceived)
				{
					ChaosInputDevice.lockControllerInput = !ChaosInputDevice.lockControllerInput;
					SoundManager.PlayConfirmAudio();
				}
				break;

			case 13:
				if (!horiNavLocked)
				{
					if (InputController.GetAnyDeviceDirection(InputDirection.Left))
					{
						languageSelectionIndex--;
						if (languageSelectionIndex < 0)
						{
							languageSelectionIndex = Globals.availableLangList.Count - 1;
						}
						horiNavLocked = true;
					}

					else if (InputController.GetAnyDeviceDirection(InputDirection.Right))
					{
						languageSelectionIndex++;
						if (languageSelectionIndex >= Globals.availableLangList.Count)
						{
							languageSelectionIndex = 0;
						}
						horiNavLocked = true;
					}

					tempChaosLang = Globals.availableLangList[languageSelectionIndex];
				}

				if (inputReceived && currentChaosLang != tempChaosLang)
				{
					// Passes 3 to the dialog instead of the running count. Returning here leaves
					// the language unchanged until HandleConfirmationProgress reports acceptance.
					// That report sets inputReceived again, so this block runs once more and
					// continues.
					if (!HandleConfirmationRequest(3))
						return;
					// An accepted change is applied to the UI text and dialog tables. The menu
					// then gives up control and loads the title screen.
					currentChaosLang = tempChaosLang;
					TextManager.SetLanguage(currentChaosLang);
					GameUI.dialogManager.InitDialogDicts(currentChaosLang);
					SoundManager.PlayConfirmAudio();
					releaseControlToParent = true;
					GameController.LoadLevel("TitleScreen");
				}
				break;

			case 14:
				if (inputReceived)
				{
					configMenu.LoadMenu();
					SoundManager.PlayConfirmAudio();
				}
				break;

			case 15:
				if (inputReceived)
                {
					// Each step needs an accepted dialog. For example, after the first acceptance
					// confirmCount is 1, which is below 3. The status is cleared but the count is
					// kept, and a new dialog is opened with count 1. The third acceptance brings
					// the count to 3 and queues the reset. Declining at any step resets the count
					// to 0.
					if (!HandleConfirmationRequest())
						return;
					confirmCount++;
					if (confirmCount < resetConfirmReq)
                    {
						ResetConfirmation(false);
						inputReceived = true;
						HandleConfirmationRequest();
						// Stops a direction still held when the dialog closes from moving the
						// selection off this row.
						vertNavLocked = true;
						return;
					}
					
					GameController.resetGameDataQueued = true;
					releaseControlToParent = true;
				}
				break;

			case 16:
				if (inputReceived)
				{
					ResetAllValuesToDefault();
					SoundManager.PlayConfirmAudio();
				}
				break;

			case 17:
				if (inputReceived)
				{
					releaseControlToParent = true;
					return;
				}
				break;

			default: break;
		}

		// Every row except music keeps the background music paused.
		if (index != 5 && !SoundManager.BGMPaused)
		{
			SoundManager.BGMPaused = true;
		}

		// Releasing both horizontal directions unlocks the cycling rows, so the next press steps
		// once more.
		if (!InputController.GetAnyDeviceDirection(InputDirection.Left) && !InputController.GetAnyDeviceDirection(InputDirection.Right))
		{
			horiNavLocked = false;
		}

		// The label shows the preview only while row 0 is selected. Otherwise it shows the real
		// screen size, so an unconfirmed choice disappears from view when the row is left.
		currentResolutionText.text = index == 0 ? (tempResolution.width + "-" + tempResolution.height) : (Screen.width + "-" + Screen.height);
		fullScreenFill.gameObject.SetActive(Screen.fullScreen);
		RenderSettings.ambientLight = brightnessIntensity.value * Color.white;
		HandleAudioMixerValue(bgmVolume, bgmMixer, "bgmVolume");
		HandleAudioMixerValue(sfxVolume, sfxMixer, "sfxVolume");

		// The stored 0–1 shake value is doubled, so 0.5 gives a multiplier of 1.0.
		CameraController.shakeIntensityMultiplier = cameraShakeIntensity.value * 2.0f;
		if (GameController.minimap != null)
		{
			// A minimap size of zero hides the map. Any positive size activates it at that size,
			// with the camera's orthographic size reset to 30.
			if (minimapSize.value <= 0.0f)
			{
				GameController.minimap.Disable();
			}
			else
			{
				GameController.minimap.Activate();
				GameController.minimap.SetSizePercentage(minimapSize.value);
				GameController.minimap.minimapCamera.orthographicSize = 30.0f;
			}
		}

		numbersFill.gameObject.SetActive(OverheadNumberPool.showNumbers);
		currentGamepadText.text = TextManager.GetUIText("optionsMenu-gamepadValue") + ((index == 10 ? tempGamepadValue : currentGamepadValue) + 1);
		if (index != 10)
		{
			tempGamepadValue = currentGamepadValue;
		}
		lockControllerAimFill.gameObject.SetActive(ChaosInputDevice.lockControllerAim);
		lockControllerInputFill.gameObject.SetActive(ChaosInputDevice.lockControllerInput);

		if (index == 13)
		{
			TextManager.SetUITextFromDict(currentLanguageText, tempChaosLang);
			currentLanguageText.text = TextManager.GetUIText("language-" + tempChaosLang.ToString());
		}
		else
		{
			TextManager.SetUITextFromDict(currentLanguageText, currentChaosLang);
			currentLanguageText.text = TextManager.GetUIText("language-" + currentChaosLang.ToString());
			// When the language row is left, the preview index goes back to the committed
			// language, which discards any unconfirmed choice.
			languageSelectionIndex = Globals.availableLangList.IndexOf(currentChaosLang);
		}

		inputReceived = false;
	}

	/// <summary>
	/// Copies Screen.resolutions into a list that the row-0 index cycles through.
	/// </summary>
	List<Resolution> GetSupportedResolutions()
	{
		List<Resolution> supportedResolutions = new List<Resolution>();

		foreach (Resolution r in Screen.resolutions)
		{
			supportedResolutions.Add(r);
		}

		return supportedResolutions;
	}

    /// <summary>
    /// Waits two frames before locking the cursor.
    /// </summary>
    public static IEnumerator SetCursorLock()
    {
		yield return null;
		yield return null;
		Cursor.lockState = CursorLockMode.Locked;
	}

	void HandleSlider(Slider slider)
	{
		// The false argument differs from the navigation calls, which use the default. The slider
		// changes on every frame the call reports a direction, so the value changes as long as it
		// is held. The Slider keeps the value inside its own range.
		if (InputController.GetAnyDeviceDirection(InputDirection.Left, false))
		{
			slider.value -= sliderIncrementAmount;
		}
		else if (InputController.GetAnyDeviceDirection(InputDirection.Right, false))
		{
			slider.value += sliderIncrementAmount;
		}
	}

	void HandleAudioMixerValue(Slider slider, AudioMixer mixer, string volParamString)
	{
		// Maps the slider value to decibels. Zero gives -80, which mutes the channel. Above zero
		// it is linear: 0.01 gives -19.7, 0.5 gives -5, and 1 gives 10.
		mixer.SetFloat(volParamString, slider.value == 0 ? -80.0f : (slider.value - 0.5f) * 30.0f - 5.0f);
	}

	/// <summary>
	/// Type 1 sets the PS flag and type 2 the Switch flag. Any other value clears both. The UI is
	/// refreshed afterwards so it reflects the change.
	/// </summary>
	void SetGamepadType (int givenValue)
	{
		switch (givenValue)
		{
			case 1: 
				{
					GameUI.psGamepad = true;
					GameUI.switchGamepad = false;
				}
			break;

			case 2: 
				{
					GameUI.psGamepad = false;
					GameUI.switchGamepad = true;
				}
			break;

			default:
				{
					GameUI.psGamepad = false;
					GameUI.switchGamepad = false;
				}
			break;
		}

		GameUI.RefreshCDUI();
	}

	/// <summary>
	/// Restores only the sliders and the number toggle, then saves. Resolution, full screen, VSync,
	/// cursor, gamepad, controller locks and language keep their values. The refresh that follows
	/// in the same HandleValueUpdates call applies the new slider values.
	/// </summary>
	void ResetAllValuesToDefault()
	{
		brightnessIntensity.value = 0.5f;
		bgmVolume.value = 0.5f;
		sfxVolume.value = 0.5f;

		cameraShakeIntensity.value = 0.5f;
		minimapSize.value = 0.5f;
		OverheadNumberPool.showNumbers = true;

		SaveSettings();
	}
	
	/// <summary>
	/// Lets a caller trigger the selected row's action just as a confirm press would. This is
	/// ignored while the submenu or a confirmation dialog is active.
	/// </summary>
	public void OptionClicked()
    {
		if (configMenu.isActive)
		{
			return;
		}

		if (!HandleConfirmationProgress())
			return;

		inputReceived = true;
	}

	public void PlayMenuMoveSound()
    {
		// Plays the move sound only while row 6, the SFX volume slider, is selected.
		if (currentIndex == 6)
			SoundManager.PlayAudio("MenuMove");
    }

	/// <summary>
	/// Returns true only when a dialog has already been accepted. Otherwise it opens one, labelled
	/// with overrideValue or else the current confirmCount. It marks the request as pending, drops
	/// this frame's input, and returns false so the caller stops.
	/// </summary>
	bool HandleConfirmationRequest(int overrideValue = -1)
    {
		if (confirmationStatus)
			return true;

		ConfirmHandlerUI.RequestConfirmation(overrideValue > -1 ? overrideValue : confirmCount);
		confirmationRequested = true;
		inputReceived = false;
		hasFocus = false;
		return false;
    }

	/// <summary>
	/// Returns false while a dialog opened here is still running, after copying its latest result
	/// into confirmationStatus. Once the dialog has finished, acceptance sets inputReceived again,
	/// so next frame the same row acts and passes HandleConfirmationRequest. A decline clears input
	/// and resets all confirmation state.
	/// </summary>
	bool HandleConfirmationProgress()
    {
        if (confirmationRequested)
        {
			if (ConfirmHandlerUI.RequestInProgress)
            {
				confirmationStatus = ConfirmHandlerUI.RequestConfirmation();
				return false;
			}

			confirmationRequested = false;

			if (confirmationStatus)
            {
				inputReceived = true;
			}
			else
            {
				inputReceived = false;
				ResetConfirmation();
			}

			hasFocus = true;
        }

		return true;
    }

	/// <summary>
	/// Passing false keeps confirmCount, which the multi-step data reset needs between its dialogs.
	/// </summary>
	void ResetConfirmation(bool resetCount = true)
    {
		hasFocus = true;
		confirmationRequested = false;
		confirmationStatus = false;
		
		if (resetCount)
			confirmCount = 0;
    }
}
