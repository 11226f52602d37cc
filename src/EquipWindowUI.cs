/*
 * Shows one pending skill beside the player's current skill slots and waits for a slot button
 * press to place it. LoadEquipWindow must run first: it stores the skill, redraws the slot icons
 * and clears the finished flags that Update relies on. Update polls the slot buttons each frame
 * until a valid swap happens. It then starts a short stopwatch and raises equippingFinished when
 * the stopwatch expires, which MainWindow polls to leave the window. DesignateUltimate moves or
 * toggles the ultimate flag among assigned skills, and MainWindow also calls it directly.
 */
using UnityEngine;
using UnityEngine.UI;

public class EquipWindowUI : MonoBehaviour {
	public Player currentPlayer;

	/// <summary>
	/// The skill being placed; it is kept across the reload that follows an equip.
	/// </summary>
	Player.SkillState skillToEquip;
	/// <summary>
	/// Once true, Update ignores input and only waits for the stopwatch; only a LoadEquipWindow
	/// call with equippingInProgress true resets it.
	/// </summary>
	bool skillEquipped;
	/// <summary>
	/// Set from outside when the chosen skill is not in any slot yet; it is consumed by the next
	/// equip, which then marks the skill as ultimate.
	/// </summary>
	public bool equipAsUlt = false;
	public bool equippingFinished;

	/// <summary>
	/// Seconds from equip to equippingFinished; the slot flash uses 30% of it, e.g. 0.5 * 0.3 =
	/// 0.15 s.
	/// </summary>
	float equippedWaitTime = 0.5f;
	Image equippedIcon;
	int equippedStopwatchID;

	bool uiButtonRefsFound = false;
	Image[] buttonImages;

	Text titleSkillText;
	Image titleSkillIcon;

	void Awake () {
		titleSkillText = transform.Find ("TitleBar/SkillName").GetComponent<Text> ();
		titleSkillIcon = transform.Find ("TitleBar/SkillIcon").GetComponent<Image> ();

		TextManager.AddUIRef (string.Empty, titleSkillText, true);
	}


	/// <summary>
	/// Passing false only redraws the window, so an equip already in its wait period continues
	/// instead of accepting input again.
	/// </summary>
	public void LoadEquipWindow (Player.SkillState incomingSkill, bool equippingInProgress = true) {
		SetUIButtonsToMatchInputDev ();

		skillToEquip = incomingSkill;
		titleSkillText.text = TextManager.GetSkillName (skillToEquip.skillID);
		titleSkillIcon.sprite = IconManager.GetSkillIcon (skillToEquip.skillID);

		GameObject skillIconObj;
		// Slot objects are named from 1, so index 0 maps to "Skill1"; empty slots hide their icon.
		for (int i = 0; i < currentPlayer.assignedSkills.Length; i++) {
			skillIconObj = transform.Find ("EquipBar/Skills/Skill" + (i + 1).ToString () + "/SkillIcon").gameObject;
			if (currentPlayer.assignedSkills[i] == null) {
				skillIconObj.SetActive (false);
			} else {
				skillIconObj.SetActive (true);
				skillIconObj.GetComponent<Image> ().sprite = IconManager.GetSkillIcon (currentPlayer.assignedSkills[i].skillID);
			}
		}

		if (equippingInProgress) {
			skillEquipped = false;
			equippingFinished = false;
		}
	}


	void SetUIButtonsToMatchInputDev () {
		// The six button images are looked up once and cached; their sprites are reassigned on
		// every load, so a change of input device shows on the next load.
		if (uiButtonRefsFound == false) {
			buttonImages = new Image[6];
			for (int i = 0; i < 6; i++) {
				buttonImages[i] = transform.Find ("EquipBar/ButtonIcons/Button" + (i + 1).ToString ()).
					GetComponent<Image> ();
			}
			uiButtonRefsFound = true;
		}

		if (currentPlayer.IsKeyboardInput == true) {
			buttonImages[0].sprite = GameUI.KeyboardKeyIcons["M1"];
			buttonImages[1].sprite = GameUI.KeyboardKeyIcons["Space"];
			buttonImages[2].sprite = GameUI.KeyboardKeyIcons["M2"];
			buttonImages[3].sprite = GameUI.KeyboardKeyIcons["Q"];
			buttonImages[4].sprite = GameUI.KeyboardKeyIcons["E"];
			buttonImages[5].sprite = GameUI.KeyboardKeyIcons["R"];
		} else {
			buttonImages[0].sprite = GameUI.UIButtonIcons["GamepadButtonBlue"];
			buttonImages[1].sprite = GameUI.UIButtonIcons["GamepadButtonGreen"];
			buttonImages[2].sprite = GameUI.UIButtonIcons["GamepadButtonYellow"];
			buttonImages[3].sprite = GameUI.UIButtonIcons["GamepadButtonRed"];
			buttonImages[4].sprite = GameUI.UIButtonIcons["LeftButton"];
			buttonImages[5].sprite = GameUI.UIButtonIcons["RightButton"];
		}
	}


	void Update () {
		if (skillEquipped) {
			// Returning here blocks further slot presses until the stopwatch runs out.
			if (ChaosStopwatch.Check (equippedStopwatchID)) {
				equippingFinished = true;
			}
			return;
		}

		// detect which button was pressed
		for (int i = 0; i < currentPlayer.assignedSkills.Length; i++) {
			// Input button names count from 0 ("Skill0"), while the UI objects count from 1.
			if (currentPlayer.inputDevice.GetButtonDown("Skill" + i.ToString ())) {
				if (currentPlayer.assignedSkills[i] != null) {
					// A dash slot only accepts a dash and a basic slot only a basic; otherwise an
					// error plays and nothing changes. Empty slots accept any skill.
					if ((currentPlayer.assignedSkills[i].isDash == true && skillToEquip.isDash == false) ||
						(currentPlayer.assignedSkills[i].isBasic == true && skillToEquip.isBasic == false)) {
						// basics and dashs are not a valid swap
						SoundManager.PlayAudio ("MenuError", 1f, false, -1f, -1f);
						return;
					}
				}

				// If the skill already sits in a slot, that slot is cleared first so the skill
				// does not occupy two; only the first match is cleared.
				for (int j = 0; j < currentPlayer.assignedSkills.Length; j++) {
					if (currentPlayer.assignedSkills[j] != null) {
						if (currentPlayer.assignedSkills[j].skillID == skillToEquip.skillID) {
							// take skill off of previous slot
							currentPlayer.AssignSkillSlot (j, string.Empty, false, false);
							break;
						}
					}
				}

				// remove ult from any selected skill
				if (currentPlayer.assignedSkills[i] != null) {
					// The skill being displaced from slot i loses its ultimate flag.
					currentPlayer.assignedSkills[i].isUltimate = false;
				}
				currentPlayer.AssignSkillSlot (i, skillToEquip.skillID, false, false);

				// This runs after the assignment because DesignateUltimate only marks skills it
				// finds in assignedSkills.
				if (equipAsUlt == true) {
					equipAsUlt = false;
					DesignateUltimate (skillToEquip);
				}

				SoundManager.PlayAudio ("Equip", 1f, false, -1f, -1f);

				skillEquipped = true;
				equippedStopwatchID = ChaosStopwatch.Begin (equippedWaitTime, false, 0f, 0, 0);
				currentPlayer.lowerHUD.cooldownUI.RefreshEntries ();
				equippedIcon = transform.Find ("EquipBar/Skills/Skill" + (i + 1).ToString ()).
					GetComponent<Image> ();
				equippedIcon.CrossFadeColor (new Color (1f, 0.8f, 0f, 1f), equippedWaitTime * 0.3f, true, true);
				// Reloading with false keeps skillEquipped true, so the new layout shows while the
				// wait runs.
				LoadEquipWindow (skillToEquip, false);
			}
		}
	}

	/// <summary>
	/// Returns true when handled in place: either the skill was ultimate and is now unflagged, or
	/// it is assigned and becomes ultimate while all other slots are cleared. It returns false when
	/// the skill is in no slot.
	/// </summary>
	public bool DesignateUltimate (Player.SkillState selectedSkill) {
		bool found = false;
		if (selectedSkill.isUltimate == true) {
			selectedSkill.isUltimate = false;
			return true;
		}

		foreach (Player.SkillState skill in currentPlayer.assignedSkills) {
			if (skill == null) {	continue;	}
			if (skill.skillID == selectedSkill.skillID) {
				found = true;
				break;
			}
		}

		if (found == true) {
			foreach (Player.SkillState skill in currentPlayer.assignedSkills) {
				if (skill == null) {	continue;	}
				if (skill.skillID == selectedSkill.skillID) {
					skill.isUltimate = true;
				} else {
					skill.isUltimate = false;
				}
			}

			SoundManager.PlayAudio ("Equip", 1f, false, -1f, -1f);
			return true;
		}
			
		return false;
	}
}
