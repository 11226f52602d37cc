/*
 * Shows the action menu for one skill: Buy, Equip, Info and, for max-level skills, Ultimate. Text
 * colors carry state. Gray marks an unusable option that navigation skips, green marks the cursor,
 * and the orange maxed color marks a maxed Buy entry or the current ultimate. LoadMenu rebuilds
 * those colors from the skill, and Update moves the cursor from stick input while hasFocus is set.
 * MainWindow reads selectedOption and calls BuySkill and MakeSelectionTransparent.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class OptionsWindowUI : MonoBehaviour {
	public Player currentPlayer;
	public bool hasFocus;
	public MainWindow.Option selectedOption;
	public bool optionWasClicked;

	Image skillIcon;
	Text skillName;

	bool isMaxed;
	bool isUltimate;

	/// <summary>
	/// The list order is Buy, Equip, Info, Ultimate; SelectOption maps indices 0–3 in that order,
	/// not in the Option enum's order.
	/// </summary>
	List<Image> optionsList;
	List<Text> optionsListText;
	Color maxedColor;
	Color transparentColor;

	/// <summary>
	/// Latch that allows one move per stick push; the stick must fall below 0.2 before another
	/// move, and moves need more than 0.3.
	/// </summary>
	bool inputReceived;

	Vector2 cursorVector;

	int currentIndex;
	int prevIndex;
	int originalIndex;

	/// <summary>
	/// Three options normally, four when the Ultimate entry is shown.
	/// </summary>
	int optionsCount;

	/// <summary>
	/// Lets LoadMenu call Start itself when it runs before Unity has called Start.
	/// </summary>
	bool objectsSet = false;


	void Start () {
		skillIcon = transform.Find ("Title/SkillIcon").GetComponent<Image> ();
		skillName = transform.Find ("Title/SkillName").GetComponent<Text> ();

		optionsList = new List<Image> ();
		optionsList.Add (transform.Find ("BuyOption").GetComponent<Image> ());
		optionsList.Add (transform.Find ("EquipOption").GetComponent<Image> ());
		optionsList.Add (transform.Find ("InfoOption").GetComponent<Image> ());
		optionsList.Add (transform.Find ("UltimateOption").GetComponent<Image> ());

		optionsListText = new List<Text> ();
		optionsListText.Add (transform.Find ("BuyOption/Text").GetComponent<Text> ());
		optionsListText.Add (transform.Find ("EquipOption/Text").GetComponent<Text> ());
		optionsListText.Add (transform.Find ("InfoOption/Text").GetComponent<Text> ());
		optionsListText.Add (transform.Find ("UltimateOption/Text").GetComponent<Text> ());

		transparentColor = Color.white;
		// Zero alpha hides the option backgrounds, so only the text colors show state.
		transparentColor.a = 0f;
		maxedColor = new Color (1f, 0.725f, 0f, 1f);

		objectsSet = true;
	}


	public void LoadMenu (Player.SkillState selectedSkill, bool updating = false) {
		if (objectsSet == false) {
			Start ();
		}
		skillIcon.sprite = IconManager.GetSkillIcon (selectedSkill.skillID);
		skillName.text = TextManager.GetSkillName (selectedSkill.skillID);

		isUltimate = selectedSkill.isUltimate;

		foreach (Image option in optionsList) {
			option.color = transparentColor;
		}
		foreach (Text text in optionsListText) {
			text.color = Color.white;
		}

		// Resets to the three-option layout; only a maxed skill re-adds Ultimate below.
		optionsListText[0].text = "Buy";
		optionsList[3].gameObject.SetActive (false);
		optionsCount = 3;

		isMaxed = false;
		// A maxed skill shows "MAX" in orange and exposes Ultimate, which is also orange when this
		// skill is already the ultimate.
		if (selectedSkill.currentLevel == SkillStats.maxSkillLevel) {
			isMaxed = true;
			optionsListText[0].text = "MAX";
			optionsListText[0].color = maxedColor;
			optionsList[3].gameObject.SetActive (true);
			if (selectedSkill.isUltimate == true) {
				optionsListText[3].color = maxedColor;
			} else {
				optionsListText[3].color = Color.white;
			}
			optionsCount = 4;
		} else if (selectedSkill.skillData.GetValue<int>("goldCost", selectedSkill.currentLevel + 1) > Player.goldWallet.balance) {
			optionsListText[0].color = Color.gray;
		}

		if (selectedSkill.currentLevel == 0) {
			optionsListText[1].color = Color.gray;
		}

		// Updating mode keeps the cursor where it was.
		if (updating == false) {
			currentIndex = 0;
		}
		SelectOption (currentIndex);
		optionWasClicked = false;
	}


	void Update () {
		if (hasFocus == false) {
			return;
		}

		HandleNavigation ();
	}


	void HandleNavigation () {
		originalIndex = currentIndex;

		// If the cursor rests on a gray option, for example Buy after it became unaffordable, it
		// is moved forward one step.
		if (optionsListText[currentIndex].color == Color.gray) {	
			currentIndex = ChangeIndex (currentIndex, true);
			SelectOption (currentIndex);
		}

		cursorVector = currentPlayer.inputDevice.GetMoveVector ();

		if (inputReceived == true && Mathf.Abs (cursorVector.y) < 0.2f) {
			inputReceived = false;
		} else if (inputReceived == false && Mathf.Abs (cursorVector.y) > 0.3f) {
			inputReceived = true;

			prevIndex = currentIndex;

			// A positive y moves up, i.e. toward lower indices, wrapping at the ends.
			if (cursorVector.y > 0) { 
				// scroll up
				originalIndex = currentIndex;
				currentIndex = ChangeIndex (currentIndex, false);
				// The loop stops on returning to the start index, so an all-gray menu cannot loop
				// forever.
				while (currentIndex != originalIndex && optionsListText[currentIndex].color == Color.gray) {
					currentIndex = ChangeIndex (currentIndex, false);
				}
			} else { 
				// scroll down
				originalIndex = currentIndex;
				currentIndex = ChangeIndex (currentIndex, true);
				while (currentIndex != originalIndex && optionsListText[currentIndex].color == Color.gray) {
					currentIndex = ChangeIndex (currentIndex, true);
				}
			}

			SelectOption (currentIndex);

			// The move sound plays only when the cursor actually moved.
			if (currentIndex != originalIndex) {
				SoundManager.PlayAudio ("MenuMove", 1f, false, -1f, -1f);
			}
		}
	}


	/// <summary>
	/// Wraps within optionsCount: with 3 options, stepping back from 0 gives 2, and stepping
	/// forward from 2 gives 0.
	/// </summary>
	int ChangeIndex (int index, bool add) {
		int returnIndex = index;

		if (add) {
			returnIndex++;
		} else {
			returnIndex--;
		}

		if (returnIndex < 0) {
			returnIndex = optionsCount - 1;
		} else if (returnIndex >= optionsCount) {
			returnIndex = 0;
		}

		return returnIndex;
	}


	/// <summary>
	/// Restores the previous entry to white, or to orange for a maxed Buy or the ultimate, unless
	/// it is gray. It then turns the new entry green, unless that entry is gray.
	/// </summary>
	public void SelectOption (int index) {
		// deselect previous
		if (optionsListText[prevIndex].color != Color.gray) {
			optionsListText[prevIndex].color = Color.white;
		}
		if (prevIndex == 0 && isMaxed == true) {
			optionsListText[prevIndex].color = maxedColor;
		} else if (prevIndex == 3 && isUltimate == true) {
			optionsListText[prevIndex].color = maxedColor;
		}

		prevIndex = index;

		if (optionsListText[index].color != Color.gray) {
			optionsListText[index].color = Color.green;
		}
		currentIndex = index;
		switch (index) {
		case 0:
			selectedOption = MainWindow.Option.Buy;
			break;
		case 1:
			selectedOption = MainWindow.Option.Equip;
			break;
		case 2:
			selectedOption = MainWindow.Option.Info;
			break;
		case 3:
			selectedOption = MainWindow.Option.Ultimate;
			break;
		default:
			break;
		}
	}


	/// <summary>
	/// The level is raised only after the withdrawal succeeds; the method returns false at max
	/// level or when gold is short.
	/// </summary>
	public bool BuySkill (Player.SkillState selectedSkill) {
		int goldCost = 0;

		if (selectedSkill.currentLevel == SkillStats.maxSkillLevel) {
			SoundManager.PlayAudio ("MenuError", 1f, false, -1f, -1f);
			return false;
		}

		goldCost = selectedSkill.skillData.GetValue<int>("goldCost", selectedSkill.currentLevel + 1);

		if (Player.goldWallet.Withdraw (goldCost) == true) {
			selectedSkill.SetSkillLevel (selectedSkill.currentLevel + 1);
			SoundManager.PlayAudio ("MenuBuy", 1f, false, -1f, -1f);
			return true;
		} else {
			SoundManager.PlayAudio ("MenuError", 1f, false, -1f, -1f);
			return false;
		}
	}


	/// <summary>
	/// Sets the cursor text to plain white; the next LoadMenu call restores the state colors.
	/// </summary>
	public void MakeSelectionTransparent () {
		optionsListText[currentIndex].color = Color.white;
	}


	/// <summary>
	/// Click path: the selection is made here, and MainWindow acts on the flag in its next Update.
	/// </summary>
	public void OptionClicked (int selection) {
		prevIndex = currentIndex;
		currentIndex = selection;
		SelectOption (currentIndex);
		optionWasClicked = true;
	}
}
