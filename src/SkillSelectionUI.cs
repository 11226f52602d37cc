/*
 * Lists the current player's skills of one element as a three-column grid built from a prefab.
 * Each entry shows the icon, name, level and the gold cost of the next level, and the class tracks
 * which entry is highlighted. LoadSkills rebuilds the grid and must run first, because selection
 * indexes the entries it creates and needs at least one of them. While hasFocus is set, Update
 * moves the highlight with the move vector or takes an entry flagged as pressed. A press sets
 * skillClicked, which stops Update until LoadSkills clears it. selectedSkill holds the highlighted
 * skill, and UpdateSkill refreshes a single entry's level and cost.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class SkillSelectionUI : MonoBehaviour
{
	// Info
	public Player currentPlayer;
	public bool hasFocus;
	public bool skillClicked;

	// Prefabs
	GameObject skillEntryPrefab;

	// UI Elements
	public string elementType;
	public Sprite elementSprite;
	
	private Text TitleText;
	private Image TitleIcon;
	
	private Transform skillsParent;
	private ScrollRect skillsScrollRect;

	// Runtime Data
	public Player.SkillState selectedSkill;

	private List<Player.SkillState> elementSkillList = new List<Player.SkillState>();
	/// <summary>
	/// Pairs each skill with its grid entry in display order, so a single grid index selects both.
	/// </summary>
	private List<KeyValuePair<Player.SkillState, GameObject>> skillsList = new List<KeyValuePair<Player.SkillState, GameObject>>();
	private List<SkillEntryUI> skillEntriesList = new List<SkillEntryUI>();
	/// <summary>
	/// Each cell is 1/skillsPerRow wide and 1/skillsPerColumn tall in anchor space, and the
	/// navigation and scroll math use the same counts.
	/// </summary>
	private int skillsPerRow = 3;
	private int skillsPerColumn = 3;

	private Color defaultColor = new Color(220.0f / 255.0f, 205.0f / 255.0f, 150.0f / 255.0f);
	private Color selectedColor = new Color(153.0f / 255.0f, 153.0f / 255.0f, 153.0f / 255.0f);
	private int currentIndex;
	/// <summary>
	/// The entry whose highlight SelectSkill resets to defaultColor before colouring the new one.
	/// </summary>
	private int prevIndex;

	// Input
	private Vector2 cursorVector;
	/// <summary>
	/// Set after each move so that one push of the stick moves the highlight only one step; it
	/// clears only once the stick falls below 0.2.
	/// </summary>
	private bool inputReceived;

	/// <summary>
	/// Load skills and inflates data into UI.
	/// </summary>
	public void LoadSkills(bool updateOnly = false)
	{
		skillEntryPrefab = ChaosBundle.Get("Assets/Prefabs/UI/SkillStore/SkillEntryTemplate.prefab");

		TitleText = transform.Find("TitleBar/ElementName").GetComponent<Text>();
		TitleText.text = "<b>" + elementType + "</b>";
		TitleIcon = transform.Find("TitleBar/ElementIcon").GetComponent<Image>();
		TitleIcon.sprite = elementSprite;
		skillsParent = transform.Find("SkillsWindow/SkillsList") as RectTransform;
		skillsScrollRect = transform.Find("SkillsWindow").GetComponent<ScrollRect>();
		
		// Entries left from an earlier load are destroyed before the grid is rebuilt.
		foreach (Transform child in skillsParent)
		{
			if (child != skillsParent)
				Destroy(child.gameObject);
		}

		elementSkillList.Clear();
		foreach (Player.SkillState skill in currentPlayer.skillsDict.Values)
		{
			if (skill.element.ToString() == elementType)
			{
				elementSkillList.Add(skill);
			}
		}

		// Example: the fifth skill (skillNumber 4) lands at column 1, row 1, anchored from (0.33,
		// 0.33) to (0.67, 0.67).
		int currentX = 0, currentY = 0, skillNumber = 0;
		float maxSizeX = 1f / skillsPerRow, maxSizeY = 1f / skillsPerColumn;

		skillsList.Clear();
		skillEntriesList.Clear();

		foreach (Player.SkillState skill in elementSkillList)
		{
			GameObject skillEntry = Instantiate(skillEntryPrefab, Vector3.zero, Quaternion.identity);

			skillsList.Add(new KeyValuePair<Player.SkillState, GameObject>(skill, skillEntry));

			skillEntry.transform.SetParent(skillsParent);

			SkillEntryUI entryScript = skillEntry.GetComponent<SkillEntryUI>();

			entryScript.skill = skill;
			entryScript.wasPressed = false;

			skillEntriesList.Add(entryScript);

			// Load the Icon
			GameObject skillIcon = skillEntry.transform.Find("Icon").gameObject;
			skillIcon.GetComponent<Image>().sprite = IconManager.GetSkillIcon(skill.skillID);
			
			// Update the text
			GameObject skillName = skillEntry.transform.Find("Name").gameObject;
			skillName.GetComponent<Text>().text = TextManager.GetSkillName(skill.skillID);
			
			GameObject skillLevel = skillEntry.transform.Find("Level").gameObject;
			
			if (skill.currentLevel < 1)
			{
				skillLevel.GetComponent<Text>().text = "Not Owned";
			}
			else
			{
				skillLevel.GetComponent<Text>().text = "Level " + skill.currentLevel;
			}

			GameObject cost = skillEntry.transform.Find("Gold").gameObject;
			// Shows the goldCost of the next level; at the maximum level there is no next level,
			// so MAX is shown instead.
			if (skill.currentLevel != SkillStats.maxSkillLevel)
			{
				cost.GetComponent<Text>().text = skill.skillData.GetValue<int>("goldCost", skill.currentLevel + 1).ToString();
			}
			else
			{
				cost.GetComponent<Text>().text = "MAX";
			}
			
			// Set the position of the UI element.
			
			RectTransform skillRect = skillEntry.GetComponent<RectTransform>();
			// Zero offsets make the entry fill exactly its anchor cell.
			skillRect.offsetMin = Vector2.zero;
			skillRect.offsetMax = Vector2.zero;
			
			if (skillNumber % 3 == 0 && skillNumber > 0)
			{
				currentX = 0;
				currentY++;
			}
			
			skillRect.anchorMin = new Vector2(maxSizeX * currentX, 1 - (maxSizeY * (currentY + 1)));
			skillRect.anchorMax = new Vector2(maxSizeX * (currentX + 1), 1 - (maxSizeY * currentY));
			
			currentX++;
			skillNumber++;
		}

		// With updateOnly set, the previous highlight is kept across the rebuild.
		if (!updateOnly)
		{
			currentIndex = 0;
			prevIndex = 0;
		}

		SelectSkill(currentIndex);

		// Marks input as already handled, so a stick held while loading must be released before
		// the first move.
		inputReceived = true;
		skillClicked = false;
	}

	/// <summary>
	/// Update called every frame.
	/// </summary>
	void Update()
	{
		if (!hasFocus || skillClicked)
			return;

		if (CheckForSkillClicked())
		{
			skillClicked = true;
		}

		HandleNavigation();
	}

	private bool CheckForSkillClicked()
	{
		// Pressed flags are read only while the player uses keyboard input; the first pressed
		// entry wins, and its flag is cleared so it acts once.
		if (!currentPlayer.IsKeyboardInput)
			return false;

		for (int i = 0; i < skillEntriesList.Count; i++)
		{
			if (skillEntriesList[i].wasPressed)
			{
				skillEntriesList[i].wasPressed = false;
				prevIndex = currentIndex;
				currentIndex = i;
				SelectSkill(currentIndex);

				return true;
			}
		}

		return false;
	}

	private void HandleNavigation()
	{
		cursorVector = currentPlayer.inputDevice.GetMoveVector();

		// The gap between 0.2 and 0.3 keeps small stick jitter from firing repeated moves.
		if (inputReceived && cursorVector.magnitude < 0.2f)
		{
			inputReceived = false;
		}
		else if (!inputReceived && cursorVector.magnitude > 0.3f)
		{
			SoundManager.PlayAudio("MenuMove", 1, false);
			inputReceived = true;
			prevIndex = currentIndex;

			// The larger axis decides the direction.
			if (Mathf.Abs(cursorVector.x) > Mathf.Abs(cursorVector.y))
			{
				if (cursorVector.x > 0)
				{
					currentIndex++;

					// Moving right from the last column wraps to the start of the same row, for
					// example from 2 to 3 and back to 0; on a short last row, running past the end
					// goes to that row's first entry, so with 5 skills index 4 goes to 3.
					if (currentIndex % skillsPerRow == 0)
						currentIndex -= skillsPerRow;

					if (currentIndex < 0)
						currentIndex = 0;
					else if (currentIndex == skillsList.Count)
						currentIndex = Mathf.FloorToInt((skillsList.Count - 1) / skillsPerRow) * skillsPerRow;
				}
				else
				{
					currentIndex--;

					// Moving left from the first column wraps to the row's last column, for
					// example from 3 to 2 and on to 5, and then clamps to the last entry on a
					// short row, so with 5 skills it lands on 4.
					if ((currentIndex + 1) % skillsPerRow == 0)
						currentIndex += skillsPerRow;

					if (currentIndex > skillsList.Count - 1)
						currentIndex = skillsList.Count - 1;
				}
			}
			else
			{
				if (cursorVector.y > 0)
				{
					currentIndex -= skillsPerRow;

					// Moving up from the top row wraps to the same column in the last row, so with
					// 8 skills index 1 goes to 7; if that column is missing there, it goes one row
					// higher, so with 7 skills index 2 goes to 5.
					if (currentIndex < 0)
						currentIndex = Mathf.FloorToInt((skillsList.Count - 1) / skillsPerRow) * skillsPerRow + (currentIndex + skillsPerRow) % skillsPerRow;

					if (currentIndex > skillsList.Count - 1)
						currentIndex = (Mathf.FloorToInt((skillsList.Count - 1) / skillsPerRow) - 1) * skillsPerRow + (currentIndex + skillsPerRow) % skillsPerRow;
				}
				else
				{
					currentIndex += skillsPerRow;

					// Moving down past the end wraps to the same column in the top row, so with 5
					// skills index 4 goes to 1.
					if (currentIndex > skillsList.Count - 1)
						currentIndex = (currentIndex + skillsPerRow) % skillsPerRow;
				}
			}
		
			SelectSkill(currentIndex);
		}
	}

	private void SelectSkill(int index)
	{
		// The scroll resets to the top and moves only when there are more than two rows.
		skillsScrollRect.verticalNormalizedPosition = 1;

		selectedSkill = skillsList[index].Key;

		// The old highlight is reset before the new one is set, so when prevIndex equals index the
		// entry still ends up selected.
		skillsList[prevIndex].Value.GetComponent<Image>().color = defaultColor;
		skillsList[index].Value.GetComponent<Image>().color = selectedColor;

		if (skillsList.Count > skillsPerRow * 2)
		{
			// The row index uses integer division before the floor call, and the last row maps to
			// the bottom of the scroll range.
			float scroll = Mathf.Floor(index / skillsPerRow);
			// Example with 9 skills and index 4: row 1 of 3 rows gives 1 - 1/2 = 0.5, the middle
			// of the scroll range.
			scroll /= Mathf.Ceil(skillsList.Count / (float)skillsPerRow) - 1;
			scroll = 1f - scroll;

			skillsScrollRect.verticalNormalizedPosition = scroll;
		}
	}

	public void UpdateSkill(Player.SkillState selectedSkill)
	{
		foreach(KeyValuePair<Player.SkillState, GameObject> entry in skillsList)
		{
			// Matches by skillID, so a different SkillState object with the same id still updates
			// the entry.
			if (selectedSkill.skillID == entry.Key.skillID)
			{
				entry.Value.transform.Find("Level").GetComponent<Text>().text = "Level " + entry.Key.currentLevel;

				if (selectedSkill.currentLevel != SkillStats.maxSkillLevel)
				{
					entry.Value.transform.Find("Gold").GetComponent<Text>().text = selectedSkill.skillData.GetValue<int>("goldCost", selectedSkill.currentLevel + 1).ToString();
				}
				else
				{
					entry.Value.transform.Find("Gold").GetComponent<Text>().text = "MAX";
				}
			}
		}
	}

}
