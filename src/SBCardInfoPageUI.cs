/*
 * Shows a strip of skill cards around currentSpellIndex on a spell book info page, along with the
 * selected skill's name, description, flag icons, element tabs and equip-type marker. Awake looks
 * up every card, tab and icon by child name once and registers the title and description with
 * TextManager. The public update methods only toggle and fill those cached objects, so Awake must
 * have run before any of them. UpdateInfoCards reads currentSpellIndex and isSignatureType, so
 * both must be set before it is called. The new-spell markers on cards and tabs come from
 * Player.NewSpellManager for the equip type passed in.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class SBCardInfoPageUI : SBPlayerUI
{
	[HideInInspector]
	public int currentSpellIndex;

	[HideInInspector]
	public GameObject[] cardArray;

	[HideInInspector]
	public GameObject[] overdriveArray;

	[HideInInspector]
	public Image[] iconArray;

	public Text titleText;

	public Text descText;

	public Image swapPrompt;

	public Image backPrompt;

	public Transform pageBG;

	public Animator arrowAnim;

	public GameObject selectArrowsObj;

	public Transform infoTrans;

	// new card markers
	public Image[] newCardMarkerArray;

	// for arcana tabs
	public Dictionary<ElementType, GameObject> eleTabDict;

	public Dictionary<ElementType, GameObject> eleTabSelDict;

	public Dictionary<ElementType, GameObject> miniEleIconDict;

	public Dictionary<SpellBookUI.SkillEquipType, GameObject> equipTypeDict;

	public Dictionary<ElementType, Image> eleNewTabDict;

	public GameObject eleTabsObj;

	public GameObject eleTabsSelObj;

	public Transform eleSelTabs;

	// for equip type
	public GameObject arcanaTypesObj;

	public Transform typeTrans;

	public Transform eleTabs;

	public Transform eleNewTabMarkers;

	public Transform miniElementIcons;

	[HideInInspector]
	public bool isSignatureType;

	/// <summary>
	/// One image per flag slot; SetSkillFlagImages fills them from the first slot and hides slots
	/// past the number of flags.
	/// </summary>
	public Image[] skillFlags = new Image[SpellBookUI.MaxSkillFlags];

	/// <summary>
	/// Indexed by the flag values that SpellBookUI.SetSkillFlagList writes into skillFlagList.
	/// </summary>
	public Sprite[] skillFlagSprites = new Sprite[Player.SkillState.MaxSkillFlags];

	/// <summary>
	/// Buffer reused for the current skill's flags and refilled on every SetSkillFlagImages call.
	/// </summary>
	List<int> skillFlagList = new List<int>(Player.SkillState.MaxSkillFlags);

	public override void Awake()
	{
		base.Awake();

		transitionID = "InfoPageTransition"; // name of the animation
		timeToHide = 0.18f;

		// All four per-card arrays have length maxInfoCardCount, and each Card child must contain
		// OverdriveImage, SpellIcon and NewMarker children, otherwise Find returns null and the
		// lookup throws.
		cardArray = new GameObject[SpellBookUI.maxInfoCardCount];
		overdriveArray = new GameObject[SpellBookUI.maxInfoCardCount];
		iconArray = new Image[SpellBookUI.maxInfoCardCount];
		newCardMarkerArray = new Image[SpellBookUI.maxInfoCardCount];
		for (int i = 0; i < SpellBookUI.maxInfoCardCount; ++i)
		{
			cardArray[i] = infoTrans.transform.Find("Card" + i).gameObject;
			overdriveArray[i] = cardArray[i].transform.Find("OverdriveImage").gameObject;
			iconArray[i] = cardArray[i].transform.Find("SpellIcon").GetComponent<Image>();
			newCardMarkerArray[i] = cardArray[i].transform.Find("NewMarker").GetComponent<Image>();
		}

		// The two prompt labels are registered with fixed text keys, while the title and
		// description are also added to SpellBookUITextRefs and later overwritten by
		// UpdateInfoCards with the current skill's text.
		TextManager.AddUIRef(string.Empty, titleText, true);
		TextManager.AddUIRef(string.Empty, descText, true);
		TextManager.AddUIRef("spellBookUI-cardSelect", transform.Find("SwapPrompt/Text").GetComponent<Text>(), true);
		TextManager.AddUIRef("spellBookUI-cardCancel", transform.Find("BackPrompt/Text").GetComponent<Text>(), true);

		TextManager.SpellBookUITextRefs.Add(TextManager.GetUITextRef(titleText));
		TextManager.SpellBookUITextRefs.Add(TextManager.GetUITextRef(descText));

		// Load initial texts from the dict
		TextManager.SetUITextFromDict(titleText);
		TextManager.SetUITextFromDict(descText);

		InitElementalTabs();
		InitMiniElementIndicator();
		InitSkillEquipTypes();
	}

	/// <summary>
	/// Maps each equip type to its indicator object: Dash and Optional use the child names Movement
	/// and Standard, while Basic and Signature use their enum names.
	/// </summary>
	void InitSkillEquipTypes()
	{
		equipTypeDict = new Dictionary<SpellBookUI.SkillEquipType, GameObject>();
		equipTypeDict[SpellBookUI.SkillEquipType.Basic] = typeTrans.Find(SpellBookUI.SkillEquipType.Basic.ToString()).gameObject;
		equipTypeDict[SpellBookUI.SkillEquipType.Dash] = typeTrans.Find("Movement").gameObject;
		equipTypeDict[SpellBookUI.SkillEquipType.Optional] = typeTrans.Find("Standard").gameObject;
		equipTypeDict[SpellBookUI.SkillEquipType.Signature] = typeTrans.Find(SpellBookUI.SkillEquipType.Signature.ToString()).gameObject;
	}

	/// <summary>
	/// Builds three lookups over the same six elements, each found by the element's enum name:
	/// unselected tabs, selected-tab highlights and new-spell markers. UpdateTabs loops over the
	/// selected-tab keys and indexes the marker lookup with them, so both must hold the same
	/// elements.
	/// </summary>
	void InitElementalTabs()
	{
		eleTabDict = new Dictionary<ElementType, GameObject>();
		eleTabDict[ElementType.Fire] = eleTabs.Find(ElementType.Fire.ToString()).gameObject;
		eleTabDict[ElementType.Air] = eleTabs.Find(ElementType.Air.ToString()).gameObject;
		eleTabDict[ElementType.Earth] = eleTabs.Find(ElementType.Earth.ToString()).gameObject;
		eleTabDict[ElementType.Lightning] = eleTabs.Find(ElementType.Lightning.ToString()).gameObject;
		eleTabDict[ElementType.Water] = eleTabs.Find(ElementType.Water.ToString()).gameObject;
		eleTabDict[ElementType.Chaos] = eleTabs.Find(ElementType.Chaos.ToString()).gameObject;

		eleTabSelDict = new Dictionary<ElementType, GameObject>();
		eleTabSelDict[ElementType.Fire] = eleSelTabs.Find(ElementType.Fire.ToString()).gameObject;
		eleTabSelDict[ElementType.Air] = eleSelTabs.Find(ElementType.Air.ToString()).gameObject;
		eleTabSelDict[ElementType.Earth] = eleSelTabs.Find(ElementType.Earth.ToString()).gameObject;
		eleTabSelDict[ElementType.Lightning] = eleSelTabs.Find(ElementType.Lightning.ToString()).gameObject;
		eleTabSelDict[ElementType.Water] = eleSelTabs.Find(ElementType.Water.ToString()).gameObject;
		eleTabSelDict[ElementType.Chaos] = eleSelTabs.Find(ElementType.Chaos.ToString()).gameObject;

		eleNewTabDict = new Dictionary<ElementType, Image>();
		eleNewTabDict[ElementType.Fire] = eleNewTabMarkers.Find(ElementType.Fire.ToString()).GetComponent<Image>();
		eleNewTabDict[ElementType.Air] = eleNewTabMarkers.Find(ElementType.Air.ToString()).GetComponent<Image>();
		eleNewTabDict[ElementType.Earth] = eleNewTabMarkers.Find(ElementType.Earth.ToString()).GetComponent<Image>();
		eleNewTabDict[ElementType.Lightning] = eleNewTabMarkers.Find(ElementType.Lightning.ToString()).GetComponent<Image>();
		eleNewTabDict[ElementType.Water] = eleNewTabMarkers.Find(ElementType.Water.ToString()).GetComponent<Image>();
		eleNewTabDict[ElementType.Chaos] = eleNewTabMarkers.Find(ElementType.Chaos.ToString()).GetComponent<Image>();
	}

	/// <summary>
	/// Finds one small element icon per element by enum name under miniElementIcons and exposes
	/// them through miniEleIconDict.
	/// </summary>
	void InitMiniElementIndicator()
	{
		miniEleIconDict = new Dictionary<ElementType, GameObject>();
		miniEleIconDict[ElementType.Fire] = miniElementIcons.Find(ElementType.Fire.ToString()).gameObject;
		miniEleIconDict[ElementType.Air] = miniElementIcons.Find(ElementType.Air.ToString()).gameObject;
		miniEleIconDict[ElementType.Earth] = miniElementIcons.Find(ElementType.Earth.ToString()).gameObject;
		miniEleIconDict[ElementType.Lightning] = miniElementIcons.Find(ElementType.Lightning.ToString()).gameObject;
		miniEleIconDict[ElementType.Water] = miniElementIcons.Find(ElementType.Water.ToString()).gameObject;
		miniEleIconDict[ElementType.Chaos] = miniElementIcons.Find(ElementType.Chaos.ToString()).gameObject;
	}

	// update the arcana tabs to corresspond with the current skill
	public void UpdateTabs(ElementType newElement, SpellBookUI.SkillEquipType playerInfoSelectedType)
	{
		// Only the highlight for newElement stays active; an element that is not among the six
		// keys leaves every highlight hidden.
		foreach(KeyValuePair<ElementType, GameObject> entry in eleTabSelDict)
		{
			if (entry.Key == newElement)
			{
				entry.Value.SetActive(true);
			}
			else
			{
				entry.Value.SetActive(false);
			}

			// update new marker
			if (Player.NewSpellManager.GetUnlockCount(playerInfoSelectedType, entry.Key) > 0)
			{
				eleNewTabDict[entry.Key].enabled = true;
			}
			else
			{
				eleNewTabDict[entry.Key].enabled = false;
			}
		}
	}

	// update the infoCards we want to display
	// [index - 2 .....  index + 2]
	public void UpdateInfoCards(List<Player.SkillState> infoSkillList, SpellBookUI.SkillEquipType playerInfoSelectedType)
	{
		int loopIndex = 0;
		// Example with currentSpellIndex 0 and three skills: slots 0 and 1 map to -2 and -1 and
		// are hidden, and slots 2, 3 and 4 show skills 0, 1 and 2. Hidden slots also clear their
		// new marker so it does not linger from an earlier call.
		for(int i = 0; i < SpellBookUI.maxInfoCardCount; ++i)
		{
			loopIndex = currentSpellIndex + i - 2; // current: [index - 2 .....  index + 2]
			if (loopIndex < 0 || loopIndex >= infoSkillList.Count) // out of bounds
			{
				cardArray[i].SetActive(false);

				newCardMarkerArray[i].enabled = false;
			}
			else // inbound
			{
				Player.SkillState infoSkill = infoSkillList[loopIndex];
				cardArray[i].SetActive(true);
				iconArray[i].sprite = IconManager.GetSkillIcon(infoSkill.skillID);

				// A card is marked new when NewSpellManager holds a record for this skill id under
				// the selected equip type.
				if (Player.NewSpellManager.HasRecord(infoSkill.skillID, playerInfoSelectedType))
				{
					newCardMarkerArray[i].enabled = true;
				}
				else
				{
					newCardMarkerArray[i].enabled = false;
				}
			}
		}

		// These lines index the list directly, so currentSpellIndex must be a valid index into a
		// non-empty list, even though the card loop tolerates out-of-range slots.
		titleText.text = TextManager.GetSkillName(infoSkillList[currentSpellIndex].skillID);
		// The description text depends on isSignatureType and on whether the current skill's
		// element is Chaos.
		descText.text = TextManager.GetSkillDescription(infoSkillList[currentSpellIndex].skillID, isSignatureType, infoSkillList[currentSpellIndex].element == ElementType.Chaos);

		SetSkillFlagImages(infoSkillList[currentSpellIndex]);
	}

	public void SetSkillFlagImages(Player.SkillState curSkill)
	{
		// A null skill hides every flag slot and leaves their sprites unchanged.
		if (curSkill == null)
		{
			for (int i = 0; i < SpellBookUI.MaxSkillFlags; ++i)
			{
				skillFlags[i].enabled = false;
			}

			return;
		}

		// The list is filled through ref and then reversed, so slot 0 shows the last flag that
		// SetSkillFlagList added.
		SpellBookUI.SetSkillFlagList(curSkill, ref skillFlagList);
		skillFlagList.Reverse();

		for (int i = 0; i < SpellBookUI.MaxSkillFlags; ++i)
		{
			// Slots past the flag count are hidden, and any flags beyond MaxSkillFlags get no
			// slot.
			if (i >= skillFlagList.Count)
			{
				skillFlags[i].enabled = false;
			}
			else
			{
				skillFlags[i].sprite = skillFlagSprites[skillFlagList[i]];
				skillFlags[i].enabled = true;
			}
		}
	}

	public void UpdateArcanaType(Player.SkillState currentSkill = null)
	{
		SpellBookUI.SkillEquipType tmpType;

		// The checks run Basic, then Dash, then Signature, so a skill with several of these flags
		// shows the first match; a null skill or one with none of them counts as Optional.
		if (currentSkill != null && currentSkill.isBasic)
		{
			tmpType = SpellBookUI.SkillEquipType.Basic;
		}
		else if (currentSkill != null && currentSkill.isDash)
		{
			tmpType = SpellBookUI.SkillEquipType.Dash;
		}
		else if (currentSkill != null && currentSkill.isSignature)
		{
			tmpType = SpellBookUI.SkillEquipType.Signature;
		}
		else
		{
			tmpType = SpellBookUI.SkillEquipType.Optional;
		}

		// Only the indicator for the chosen type stays active, and the other three are hidden.
		foreach (KeyValuePair<SpellBookUI.SkillEquipType, GameObject> entry in equipTypeDict)
		{
			if (entry.Key == tmpType)
			{
				entry.Value.SetActive(true);
			}
			else
			{
				entry.Value.SetActive(false);
			}
		}
	}
		
}
