/*
 * Builds a radial menu of elements from the current player's skills and lets a stick or a click
 * choose one. LoadElements tallies learned and total skills per element, rebuilds one entry per
 * element on a circle, and records each entry's position. Update, while hasFocus is set, snaps a
 * cursor to the entry nearest the move direction, or takes a keyboard-mode button press. Once
 * elementClicked is set, Update stops changing the selection until LoadElements clears it. Start
 * must have run before LoadElements, since it finds the parent, cursor and sprite table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ElementSelectionUI : MonoBehaviour
{
	private void Start()
	{
		this.elementEntryPrefab = ChaosBundle.Get("Assets/Prefabs/UI/SkillStore/ElementEntryTemplate.prefab");
		this.elementsParent = base.transform.Find("Elements");
		this.cursorTrans = base.transform.Find("Elements/Cursor").GetComponent<RectTransform>();
		// Saved so Update can return the cursor here whenever the stick is released.
		this.cursorOrigin = this.cursorTrans.position;
		this.elementTitleText = base.transform.Find("Description/Title").GetComponent<Text>();
		this.elementDescriptionText = base.transform.Find("Description/Text").GetComponent<Text>();
		this.elementDescriptionText.text = string.Empty;
		// Keys must equal ElementType.ToString() for each element, because LoadElements looks
		// sprites up by that string.
		this.elementSprites = new Dictionary<string, Sprite>
		{
			{
				"Chaos",
				this.chaosSprite
			},
			{
				"Fire",
				this.fireSprite
			},
			{
				"Water",
				this.waterSprite
			},
			{
				"Air",
				this.airSprite
			},
			{
				"Lightning",
				this.lightningSprite
			},
			{
				"Earth",
				this.earthSprite
			}
		};
	}

	public void LoadElements()
	{
		// Clearing all four collections lets LoadElements be called again without stale entries or
		// duplicate position keys.
		this.elementCounts.Clear();
		this.elementTotals.Clear();
		this.elementEntryLocations.Clear();
		this.elementEntriesList.Clear();
		// Removes entries from an earlier load while keeping the cursor, which shares the same
		// parent.
		foreach (object obj in this.elementsParent)
		{
			Transform transform = (Transform)obj;
			if (transform != this.elementsParent && transform != this.cursorTrans)
			{
				UnityEngine.Object.Destroy(transform.gameObject);
			}
		}
		// Layout scales with screen height: at 1080 pixels the ring radius is 180 and each entry
		// is 135 square.
		float radius = Screen.height / 6f;
		float entrySize = radius * 0.75f;
		this.cursorTrans.sizeDelta = Vector2.one * radius;
		foreach (Player.SkillState skillState in this.currentPlayer.skillsDict.Values)
		{
			if (!this.elementCounts.ContainsKey(skillState.element))
			{
				this.elementCounts.Add(skillState.element, 0);
			}
			if (!this.elementTotals.ContainsKey(skillState.element))
			{
				this.elementTotals.Add(skillState.element, 0);
			}
			// Counts are learned skills (level above zero); totals are all skills of that element,
			// so an element with none learned shows 0/n.
			if (skillState.currentLevel > 0)
			{
				Dictionary<ElementType, int> dictionary = this.elementCounts;
				ElementType element = skillState.element;
				int learnedCount = dictionary[element];
				dictionary[element] = learnedCount + 1;
			}
			Dictionary<ElementType, int> dictionary2 = this.elementTotals;
			ElementType element2 = skillState.element;
			int totalCount = dictionary2[element2];
			dictionary2[element2] = totalCount + 1;
		}
		// One equal slice of the circle per distinct element: six elements give about 1.047
		// radians (60 degrees). With no skills, the loop below creates no entries.
		float angleStep = 6.2831855f / elementTotals.Count;
		// Starts at the top of the ring (pi/2), and the angle decreases each step, so entries run
		// clockwise.
		float angle = 1.5707964f;
		foreach (KeyValuePair<ElementType, int> keyValuePair in this.elementTotals)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.elementEntryPrefab, Vector3.zero, Quaternion.identity);
			gameObject.name = keyValuePair.Key.ToString();
			gameObject.transform.SetParent(this.elementsParent);
			RectTransform component = gameObject.GetComponent<RectTransform>();
			component.anchoredPosition = new Vector2(Mathf.Cos(angle), Mathf.Sin(angle)) * radius;
			component.sizeDelta = Vector2.one * entrySize;
			this.elementEntryLocations.Add(component.anchoredPosition, gameObject);
			angle -= angleStep;
			gameObject.transform.Find("Icon").GetComponent<Image>().sprite = this.elementSprites[keyValuePair.Key.ToString()];
			// Shows learned over total, such as 2/5.
			gameObject.transform.Find("Progression").GetComponent<Text>().text = this.elementCounts[keyValuePair.Key].ToString() + "/" + keyValuePair.Value.ToString();
			ElementEntryUI component2 = gameObject.GetComponent<ElementEntryUI>();
			component2.element = keyValuePair.Key;
			component2.wasPressed = false;
			this.elementEntriesList.Add(component2);
		}
		this.elementClicked = false;
	}

	private void Update()
	{
		if (!this.hasFocus || this.elementClicked)
		{
			return;
		}
		this.cursorVector = this.currentPlayer.inputDevice.GetMoveVector();
		// Inputs under half magnitude count as released and clear the selection.
		if (this.cursorVector.magnitude < 0.5f && !this.elementClicked)
		{
			this.selectedElement = null;
			this.elementTitleText.text = "Select an element!";
			this.cursorTrans.position = this.cursorOrigin;
		}
		else
		{
			this.cursorTrans.gameObject.SetActive(true);
			// All entries lie on the same radius, so the smallest distance picks the entry whose
			// direction best matches the short move vector, even though the vector is far shorter
			// than the radius.
			float closestDistance = 9999f;
			float distance = 0f;
			foreach (KeyValuePair<Vector2, GameObject> keyValuePair in this.elementEntryLocations)
			{
				distance = Vector2.Distance(this.cursorVector, keyValuePair.Key);
				if (distance < closestDistance)
				{
					closestDistance = distance;
					this.selectedElement = keyValuePair.Value;
					this.cursorTrans.anchoredPosition = keyValuePair.Key;
				}
			}
			this.elementTitleText.text = "<b>" + this.selectedElement.name + "</b>";
		}
		// Only in keyboard mode are button presses taken; a pressed entry overrides the stick
		// choice and sets elementClicked, which stops further Update work.
		if (this.currentPlayer.IsKeyboardInput)
		{
			foreach (ElementEntryUI elementEntryUI in this.elementEntriesList)
			{
				if (elementEntryUI.wasPressed)
				{
					elementEntryUI.wasPressed = false;
					this.selectedElement = elementEntryUI.gameObject;
					this.elementClicked = true;
				}
			}
		}
	}

	public Player currentPlayer;

	private Dictionary<ElementType, int> elementCounts = new Dictionary<ElementType, int>();

	public Dictionary<string, Sprite> elementSprites;

	private Dictionary<ElementType, int> elementTotals = new Dictionary<ElementType, int>();

	private Dictionary<Vector2, GameObject> elementEntryLocations = new Dictionary<Vector2, GameObject>();

	private List<ElementEntryUI> elementEntriesList = new List<ElementEntryUI>();

	public bool hasFocus;

	/// <summary>
	/// Stays true until LoadElements runs again, freezing selectedElement for outside readers.
	/// </summary>
	public bool elementClicked;

	private Vector3 cursorOrigin;

	public Sprite chaosSprite = new Sprite();

	public Sprite fireSprite = new Sprite();

	public Sprite waterSprite = new Sprite();

	public Sprite airSprite = new Sprite();

	public Sprite lightningSprite = new Sprite();

	public Sprite earthSprite = new Sprite();

	private GameObject elementEntryPrefab;

	private Transform elementsParent;

	private RectTransform cursorTrans;

	private Vector2 cursorVector;

	public GameObject selectedElement;

	private Text elementTitleText;

	private Text elementDescriptionText;
}
