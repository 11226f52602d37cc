/*
 * Runs an in-world spell book menu that lets a player browse unlocked skills by element and equip
 * them into basic, dash, optional or signature slots. Activate caches the player's equipped skills
 * and sorts unlocked skills into per-element lists. Each frame, Update sends input to the handler
 * for the current focus. SetFocus switches the visible page and records the previous focus, which
 * later decides the equip slot when a skill is confirmed from the info page. Equipping saves game
 * data and plays an arcana card animation. While that animation or a page transition is listed in
 * pendingTransitions, Update ignores input.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The component must sit on a root whose children are named PlayerPage, CardInfoPage, SpellPage,
/// ElementPage, GenericCursor, ElementOverlay, InkElements, PageGuides, OverdrivePage and Arcana,
/// because SetObjectReferences looks them up by those names in Awake.
/// </summary>
public class SpellBookUI : MonoBehaviour
{
	/// <summary>
	/// Selects which page reads input in Update. SetFocus stores the prior value in previousFocus
	/// so that Info can return to where it came from and AssignPlayerSkill can pick a slot from it.
	/// </summary>
	public enum SBFocus
	{
		Element,
		Overdrive,
		Spell,
		Info,
		Tab,
		Player,
		None,
	}

	/// <summary>
	/// The declaration order matches the fixed slot numbers in skillEquipSlots and the player-page
	/// card indices 0 to 3 used by HandlePlayerSelection.
	/// </summary>
	public enum SkillEquipType
	{
		Basic,
		Dash,
		Optional,
		Signature
	}

	public static readonly Color uiTxtColor = new Color(0.43529f, 0.38431f, 0.35686f, 1.0f);
	public static int MaxSkillFlags = 5;
	/// <summary>
	/// Sentinel returned by GetNavigationIndex when a handler must not write the index back, either
	/// because the focus or element changed during the call or because an info-page element switch
	/// needs a reload.
	/// </summary>
	private static int ignoreNavIndexVal = -1;

	/// <summary>
	/// Holds the child objects and components resolved once in SetObjectReferences, plus the
	/// per-type maps of the player's equipped skills.
	/// </summary>
	private class SpellBookObjRef
	{
		public Transform cursorTrans;
		public GameObject elementCursor;
		public GameObject overdriveCursor;
		public GameObject spellCursor;
		public SBPlayerPageUI playerPage;
		public SBElementPageUI elementPage;
		public SBSpellPageUI spellPage;
		public SBCardInfoPageUI infoPage;
		public Dictionary<ElementType, Transform> eleTransDict;
		public Dictionary<ElementType, GameObject> elePageDict;
		public GameObject elementPageOverlay;
		public GameObject inkElementsObj;
		public Dictionary<ElementType, GameObject> eleInkIconDict;
		public GameObject pageGuides;
		public GameObject moreLeftGuide;
		public GameObject moreRightGuide;
		public GameObject signaturesGuide;
		public Transform overdrivePageBG;
		public GameObject odObj;
		public GameObject[] odCardArray;
		public Image[] odIconArray;
		public Image[] odNewMarkerArray;
		public GameObject[] tabArray;
		public Animator arcanaAnim;
		public RectTransform arcanaRectTrans;
		public GameObject arcanaObj;
		public Image arcanaSpellIcon;
		public SpellBookArcana spellBookArcana;
		/// <summary>
		/// Both maps are written only by SetEquipSlots. plTypeSkillDict gives the equipped skill
		/// state for each type, and playerSkillSlots gives its index in player.assignedSkills.
		/// </summary>
		public Dictionary<SpellBookUI.SkillEquipType, Player.SkillState> plTypeSkillDict;
		public Dictionary<SpellBookUI.SkillEquipType, int> playerSkillSlots;
		/// <summary>
		/// Fixed slot per equip type. The Player branch of AssignPlayerSkill reads it, so
		/// confirming the signature card targets slot 3.
		/// </summary>
		public Dictionary<SpellBookUI.SkillEquipType, int> skillEquipSlots;

		public SpellBookObjRef()
		{
			eleTransDict = new Dictionary<ElementType, Transform>();
			elePageDict = new Dictionary<ElementType, GameObject>();
			plTypeSkillDict = new Dictionary<SkillEquipType, Player.SkillState>();
			playerSkillSlots = new Dictionary<SpellBookUI.SkillEquipType, int>();
			skillEquipSlots = new Dictionary<SkillEquipType, int>()
			{
				{ SkillEquipType.Basic, 0 },
				{ SkillEquipType.Dash, 1 },
				{ SkillEquipType.Optional, 2 },
				{ SkillEquipType.Signature, 3 }
			};
		}
		
		/// <summary>
		/// Shows or hides each page. The overdrive object is switched directly and takes no
		/// transition flag, while the other pages pass instantTransitions on to their own Toggle.
		/// </summary>
		public void SetPageActive(bool player = true, bool element = true,
			bool overdrive = true, bool spell = true, bool info = true, 
			bool cursor = true, bool instantTransitions = false)
		{
			playerPage.Toggle(player, instantTransitions);
			elementPage.Toggle(element, instantTransitions);
			odObj.SetActive(overdrive);
			spellPage.Toggle(spell, instantTransitions);
			infoPage.Toggle(info, instantTransitions);
		}
	}

	private static GameObject prefab;

	/// <summary>
	/// Loads the prefab from the bundle on first access and then returns the cached object.
	/// </summary>
	public static GameObject Prefab
	{ get
		{
			if (prefab == null)
				prefab = ChaosBundle.Get("Assets/Prefabs/UI/SpellBookUI.prefab");
			return prefab;
		}
	}

	/// <summary>
	/// True when the info page was opened from an equipped card on the player page, which enables
	/// browsing every same-type skill. False when it shows a single card picked from a spell or
	/// overdrive page.
	/// </summary>
	private bool playerInfoSelected;
	private SkillEquipType playerInfoSelectedType;
	public bool isActive;

	private SpellBookObjRef sbRef;

	private Player player;
	private ChaosInputDevice inputDev;
	private Vector2 inputVector;

	/// <summary>
	/// Maps the element wheel order 0 to 5 to element types. Index 5 is Chaos.
	/// </summary>
	private Dictionary<int, ElementType> eleIndexDict;
	private Dictionary<ElementType, List<Player.SkillState>> eleOverdriveDict;
	private Dictionary<ElementType, List<Player.SkillState>> eleSpellDict;
	/// <summary>
	/// One entry per element in eleIndexDict order, refilled by LoadInfoSkills. Up and down on the
	/// info page step through these entries and skip empty ones.
	/// </summary>
	private List<Tuple<ElementType, List<Player.SkillState>>> infoEleSkillTupleList;
	private bool chaosIsAvailable;

	/// <summary>
	/// True while any named transition is pending, and Update returns early in that case.
	/// </summary>
	public bool InTransition
	{
		get
		{
			if (pendingTransitions == null)
				return false;
			else
			{
				if (pendingTransitions.Count > 0)
					return true;
				else
					return false;
			}
		}
	}
	/// <summary>
	/// Names of running animations or transitions. PlayArcanaEquipAnimation adds and removes
	/// "ArcanaEquipAnim" and waits on "PlayerPageTransition" and "InfoPageTransition".
	/// </summary>
	public List<string> pendingTransitions;

	[HideInInspector]
	public SBFocus currentFocus;
	private SBFocus previousFocus;
	private Transform currentCursor;

	/// <summary>
	/// Element whose page, ink icon and overlay are shown. It is copied from the element page on
	/// entering Element focus and reset from currentSkill in LoadInfoPage.
	/// </summary>
	public ElementType currentElement;
	private int currentElementIndex;
	private int prevElementIndex;
	private float currentElementAngle;
	private float targetElementAngle;
	private float elementAngleIncrement;
	private int rotationOrientation;

	/// <summary>
	/// The skill under the cursor. It is null on the "all skills" row of the player page and on
	/// empty spell slots, which is what ConfirmSelected tests before moving on.
	/// </summary>
	private Player.SkillState currentSkill;
	/// <summary>
	/// Skills of the selected equip type that share currentElement. Its order is the left-to-right
	/// order of the info cards.
	/// </summary>
	private List<Player.SkillState> infoSkillList = new List<Player.SkillState>(); 

	private int currentPlayerIndex;
	private int currentOverdriveIndex;
	private int currentSpellIndex;
	/// <summary>
	/// Page of the spell list. Card i on page p maps to list index p * SBSpellPageUI.MaxSpellCount
	/// + i. Overdrive mode always uses page 0.
	/// </summary>
	private int currentSpellPageIndex;
	private int currentTabIndex;
	private int prevSpellIndex;
	/// <summary>
	/// Sizes the overdrive card arrays and the CardSlot0 to CardSlot5 lookup in
	/// SetObjectReferences.
	/// </summary>
	private int maxOverdriveCount = 6;
	private int maxTabCount = 3;
	public static int maxInfoCardCount = 5;
	/// <summary>
	/// The last equip index, 3, is the signature slot used when confirming from the overdrive page.
	/// </summary>
	private int maxEquipCount = 4;

	/// <summary>
	/// True until the first step after the stick returns to neutral. It makes the first step arm
	/// navTimer and later held steps arm autoNavTimer.
	/// </summary>
	private bool initNavDelayReset = true;
	/// <summary>
	/// While either timer's IsRunning is true, GetNavigationIndex ignores directional input. This
	/// one is also armed by every confirm and cancel, so a held stick does not move on the page
	/// just opened.
	/// </summary>
	private ChaosQuickStopwatch navTimer = new ChaosQuickStopwatch(0.25f);
	private ChaosQuickStopwatch autoNavTimer = new ChaosQuickStopwatch(0.125f);
	private float rotationSpeed = 9.424778f;
	/// <summary>
	/// Update closes the book once the player is more than this distance from the position passed
	/// to Activate.
	/// </summary>
	private float maxDistance = 4.0f;

	private Vector2 activationPosition = Vector2.zero;

	private int InfoElementCount => infoEleSkillTupleList.Count;
	/// <summary>
	/// Upper bound on currentSpellPageIndex. Right arrow paging increments while the index is below
	/// it, so non-Chaos elements reach pages 0 to 2 and Chaos reaches 0 to 1.
	/// </summary>
	private int MaxSpellPageCount => currentElement == ElementType.Chaos ? 1 : 2;

	// === SECTION === BASE METHODS === //
	private void Awake()
	{
		// Created before anything can read InTransition, because the getter returns false only
		// when the list is null or empty.
		pendingTransitions = new List<string>();
		SetObjectReferences();
	}

	private IEnumerator Start()
	{
		// The pages' own Start (which sets their references) runs before the book hides them.
		yield return null;
		Deactivate();
	}

	private void SetObjectReferences()
	{
		// Every lookup below uses exact child names, and Find returns null for a missing child, so
		// renaming a child in the prefab makes the following GetComponent or gameObject access
		// throw.
		sbRef = new SpellBookObjRef();
		sbRef.playerPage = transform.Find("PlayerPage").GetComponent<SBPlayerPageUI>();
		sbRef.infoPage = transform.Find("CardInfoPage").GetComponent<SBCardInfoPageUI>();
		sbRef.spellPage = transform.Find("SpellPage").GetComponent<SBSpellPageUI>();
		sbRef.elementPage = transform.Find("ElementPage").GetComponent<SBElementPageUI>();

		sbRef.cursorTrans = transform.Find("GenericCursor");
		sbRef.elementCursor = sbRef.cursorTrans.Find("ElementCursor").gameObject;
		sbRef.overdriveCursor = sbRef.cursorTrans.Find("OverdriveCursor").gameObject;
		sbRef.spellCursor = sbRef.cursorTrans.Find("SpellCursor").gameObject;

		Transform elePageOverlayTrans = transform.Find("ElementOverlay");
		sbRef.elementPageOverlay = elePageOverlayTrans.gameObject;
		// The overlay has no Chaos child, so SetPageElementType activates none of these pages when
		// the current element is Chaos.
		sbRef.elePageDict[ElementType.Fire]
			= elePageOverlayTrans.Find(ElementType.Fire.ToString()).gameObject;
		sbRef.elePageDict[ElementType.Air]
			= elePageOverlayTrans.Find(ElementType.Air.ToString()).gameObject;
		sbRef.elePageDict[ElementType.Earth]
			= elePageOverlayTrans.Find(ElementType.Earth.ToString()).gameObject;
		sbRef.elePageDict[ElementType.Lightning]
			= elePageOverlayTrans.Find(ElementType.Lightning.ToString()).gameObject;
		sbRef.elePageDict[ElementType.Water]
			= elePageOverlayTrans.Find(ElementType.Water.ToString()).gameObject;
		Transform inkElementsTrans = transform.Find("InkElements");

		sbRef.inkElementsObj = inkElementsTrans.gameObject;
		// Unlike the overlay, the ink icons include Chaos, so the spell page shows an ink icon for
		// all six elements.
		sbRef.eleInkIconDict = new Dictionary<ElementType, GameObject>()
		{
			{ ElementType.Fire, inkElementsTrans.Find(ElementType.Fire.ToString()).gameObject },
			{ ElementType.Air, inkElementsTrans.Find(ElementType.Air.ToString()).gameObject },
			{ ElementType.Earth, inkElementsTrans.Find(ElementType.Earth.ToString()).gameObject },
			{ ElementType.Lightning, inkElementsTrans.Find(ElementType.Lightning.ToString()).gameObject },
			{ ElementType.Water, inkElementsTrans.Find(ElementType.Water.ToString()).gameObject },
			{ ElementType.Chaos, inkElementsTrans.Find(ElementType.Chaos.ToString()).gameObject }
		};

		Transform pageGuidesTrans = transform.Find("PageGuides");
		sbRef.pageGuides = pageGuidesTrans.gameObject;
		sbRef.moreLeftGuide = pageGuidesTrans.Find("MoreLeft").gameObject;
		sbRef.moreRightGuide = pageGuidesTrans.Find("MoreRight").gameObject;
		sbRef.signaturesGuide = pageGuidesTrans.Find("Signatures").gameObject;
		
		// Adding Text from the above GOs
		TextManager.AddUIRef("spellBookUI-more",
			sbRef.moreLeftGuide.GetComponentInChildren<Text>());
		TextManager.AddUIRef("spellBookUI-more",
			sbRef.moreRightGuide.GetComponentInChildren<Text>());
		TextManager.AddUIRef("spellBookUI-playerSignature",
			sbRef.signaturesGuide.GetComponentInChildren<Text>());
		
		sbRef.odObj = transform.Find("OverdrivePage").gameObject;
		sbRef.overdrivePageBG = sbRef.odObj.transform.Find("BackgroundImage");
		sbRef.odCardArray = new GameObject[maxOverdriveCount];
		sbRef.odIconArray = new Image[maxOverdriveCount];
		sbRef.odNewMarkerArray = new Image[maxOverdriveCount];
		// Each card is found at CardSlot{i}/OverdriveCard, with its icon as a child and its
		// new-marker as a sibling under the slot.
		for (int i = 0; i < maxOverdriveCount; i++)
		{
			sbRef.odCardArray[i] = sbRef.odObj.transform.Find("CardSlot" + i + "/OverdriveCard").gameObject;
			sbRef.odIconArray[i]
				= sbRef.odCardArray[i].transform.Find("CardIcon").GetComponent<Image>();
			sbRef.odNewMarkerArray[i]
				= sbRef.odCardArray[i].transform.parent.Find("NewMarker").GetComponent<Image>();
		}

		sbRef.arcanaRectTrans = transform.Find("Arcana").GetComponent<RectTransform>();
		sbRef.arcanaAnim = sbRef.arcanaRectTrans.GetComponent<Animator>();
		sbRef.arcanaObj = sbRef.arcanaRectTrans.gameObject;
		sbRef.arcanaSpellIcon = sbRef.arcanaRectTrans.Find("SpellIcon").GetComponent<Image>();
	}

	#region CURSOR_STUFF
	private void SetCursorType()
	{
		// All three cursors are hidden first, so the Info focus and any other unmatched focus end
		// with none visible.
		sbRef.elementCursor.SetActive(false);
		sbRef.overdriveCursor.SetActive(false);
		sbRef.spellCursor.SetActive(false);

		switch (currentFocus)
		{
		case SBFocus.Player:
			sbRef.overdriveCursor.SetActive(true);
			break;
		case SBFocus.Element:
			sbRef.elementCursor.SetActive(true);
			break;
		case SBFocus.Overdrive:
			sbRef.spellCursor.SetActive(true);
			break;
		case SBFocus.Spell:
			sbRef.spellCursor.SetActive(true);
			break;
		}

		// Called without arguments, so the generic cursor is hidden until a selection handler
		// places it on a card.
		SetCursorPosition();
	}
	#endregion

	// === SECTION === INDIV PAGE METHODS === //
	#region
	private void LoadEleSkillDict(Player givenPlayer)
	{
		// Rebuilds every lookup from scratch on each activation, so skills unlocked since the last
		// opening appear.
		eleIndexDict = new Dictionary<int, ElementType>()
		{
			{ 0, ElementType.Fire },
			{ 1, ElementType.Air },
			{ 2, ElementType.Earth },
			{ 3, ElementType.Lightning },
			{ 4, ElementType.Water },
			{ 5, ElementType.Chaos }
		};

		infoEleSkillTupleList = new List<Tuple<ElementType, List<Player.SkillState>>>();
		// The tuple order follows eleIndexDict, so the tuple index equals the wheel index of its
		// element.
		for (int i = 0; i < 6; i++)
		{
			infoEleSkillTupleList.Add(new Tuple<ElementType, List<Player.SkillState>>(
				eleIndexDict[i], new List<Player.SkillState>()));
		}

		eleOverdriveDict = new Dictionary<ElementType, List<Player.SkillState>>()
		{
			{ ElementType.Fire, new List<Player.SkillState>() },
			{ ElementType.Air, new List<Player.SkillState>() },
			{ ElementType.Earth, new List<Player.SkillState>() },
			{ ElementType.Lightning, new List<Player.SkillState>() },
			{ ElementType.Water, new List<Player.SkillState>() },
			{ ElementType.Chaos, new List<Player.SkillState>() },
		};

		eleSpellDict = new Dictionary<ElementType, List<Player.SkillState>>()
		{
			{ ElementType.Fire, new List<Player.SkillState>() },
			{ ElementType.Air, new List<Player.SkillState>() },
			{ ElementType.Earth, new List<Player.SkillState>() },
			{ ElementType.Lightning, new List<Player.SkillState>() },
			{ ElementType.Water, new List<Player.SkillState>() },
			{ ElementType.Chaos, new List<Player.SkillState>() },
		};

		foreach (Player.SkillState ss in givenPlayer.skillsDict.Values)
		{
			// Locked skills are left out of both lists, so the spell page never holds locked
			// entries.
			if (!ss.isUnlocked)
				continue;

			// A skill needs both an unlocked signature and a signature variant to be listed on the
			// overdrive page. It still appears on the normal spell page as well.
			if (ss.signatureUnlocked && ss.hasSignatureVariant)
				eleOverdriveDict[ss.element].Add(ss);

			eleSpellDict[ss.element].Add(ss);
		}
	}

	public void Activate(Player givenPlayer, Vector2 givenPosition)
	{
		// With no player the method returns before enabling the object, so the book stays hidden.
		if (givenPlayer == null)
			return;

		gameObject.SetActive(true);

		player = givenPlayer;

		inputDev = player.inputDevice;

		// SetEquipSlots reads the player field rather than its argument, so the field must be set
		// before this call.
		SetEquipSlots(givenPlayer);

		LoadEleSkillDict(player);
		// Chaos counts as available once at least one unlocked Chaos skill exists.
		chaosIsAvailable = eleSpellDict[ElementType.Chaos].Count > 0;

		currentPlayerIndex = 0;
		currentElementIndex = 0;
		// Clearing loaded makes the next Element focus call Load rather than only refreshing
		// element counts.
		sbRef.elementPage.loaded = false;
		// The book always opens on the player page with the first card index.
		SetFocus(SBFocus.Player);

		isActive = true;

		activationPosition = givenPosition;
	}
	
	public void SetEquipSlots(Player givenPlayer)
	{
		// Walks all six assigned slots and classifies each skill as basic, dash, signature or
		// optional, in that order of precedence. When several slots are optional, the last one
		// scanned is the one recorded. Empty slots are skipped and leave any earlier entry for
		// that type in place.
		for (int i = 0; i < 6; i++)
		{
			if (player.assignedSkills[i] == null)
				continue;
			
			var skillState = player.assignedSkills[i];
			if (skillState.isBasic)
			{
				sbRef.playerSkillSlots[SkillEquipType.Basic] = i;
				sbRef.plTypeSkillDict[SkillEquipType.Basic] = skillState;
			}
			else if (skillState.isDash)
			{
				sbRef.playerSkillSlots[SkillEquipType.Dash] = i;
				sbRef.plTypeSkillDict[SkillEquipType.Dash] = skillState;
			}
			else if (player.assignedSkills[i].isSignature)
			{
				sbRef.playerSkillSlots[SkillEquipType.Signature] = i;
				sbRef.plTypeSkillDict[SkillEquipType.Signature] = skillState;
			}
			else
			{
				sbRef.playerSkillSlots[SkillEquipType.Optional] = i;
				sbRef.plTypeSkillDict[SkillEquipType.Optional] = skillState;
			}
		}
	}

	public void Deactivate()
	{
		// Returns the player's state machine to its default state before the player reference is
		// dropped.
		if (player != null)
			player.fsm.ChangeState(player.fsm.defaultStateName, false);

		player = null;
		inputDev = null;
		// All pages are hidden with instant transitions, so nothing is left animating on an object
		// about to be disabled.
		sbRef.SetPageActive(false, false, false, false, false, false, true);
		isActive = false;
		gameObject.SetActive(false);
	}
	#endregion

	private void Update()
	{
		// A pending transition blocks both navigation and confirm or cancel, so no second equip
		// can start during the arcana animation.
		if (!isActive || GameUI.pauseMenu.paused || InTransition)
			return;

		// Walking away farther than maxDistance closes the book and resets the player page
		// highlight to the first card.
		if (player == null || 
			Vector2.Distance(player.transform.position, activationPosition) > maxDistance)
		{
			Deactivate();
			sbRef.playerPage.SetHighlightedCard(0);
			return;
		}

		switch (currentFocus)
		{
			case SBFocus.Player:
				HandlePlayerSelection();
				break;
			case SBFocus.Element:
				sbRef.elementPage.HandleElementSelection(inputDev);
				break;
			case SBFocus.Overdrive:
				HandleSpellSelection(true);
				break;
			case SBFocus.Spell:
				HandleSpellSelection();
				break;
			case SBFocus.Info:
				if (!InTransition)
					HandleInfoSelection();
				break;
		}

		// Confirm fires on press and Cancel on release. Only one of them is handled per frame, and
		// confirm wins.
		if (inputDev.GetButtonDown("Confirm"))
			ConfirmSelected();
		else if (inputDev.GetButtonUp("Cancel"))
			CancelSelected();
	}

	#region WHOLE_PAGE_SELECTION
	private void SetFocus(SBFocus focus)
	{
		// The generic cursor root is reused for every focus. SetCursorType later picks which child
		// cursor is visible.
		currentCursor = sbRef.cursorTrans;
		previousFocus = currentFocus;
		currentFocus = focus;
		sbRef.pageGuides.SetActive(false);

		switch (currentFocus)
		{
		case SBFocus.Player:
			sbRef.SetPageActive(true, false, false, false, false, true);
			sbRef.playerPage.Load(player, sbRef.playerSkillSlots);
			break;
		case SBFocus.Element:
			bool elePageInstantTransition = false;
			// Returning from a spell or overdrive page skips the element page's transition
			// animation.
			if (previousFocus == SBFocus.Spell || previousFocus == SBFocus.Overdrive)
				elePageInstantTransition = true;
			sbRef.SetPageActive(false, true, false, false, false, 
				true, elePageInstantTransition);

			// The element page is loaded once per activation. Later visits only refresh the
			// per-element counts.
			if (!sbRef.elementPage.loaded)
				sbRef.elementPage.Load(player);
			else
				sbRef.elementPage.SetElementCounts(player);

			currentElementIndex = sbRef.elementPage.currentElementIndex;
			currentElement = sbRef.elementPage.currentElement;
			currentSpellPageIndex = 0;
			break;
		case SBFocus.Overdrive:
			sbRef.pageGuides.SetActive(true);
			sbRef.spellPage.SetArcanaType(true);

			// Coming back from Info keeps the overdrive index and page, so the cursor returns to
			// the card that was opened.
			if (previousFocus != SBFocus.Info)
			{
				currentOverdriveIndex = 0;
				currentSpellPageIndex = 0;
			}
			sbRef.SetPageActive(false, false, false, true, false, true, true);
			LoadSpellPage(true);
			break;
		case SBFocus.Spell:
			sbRef.spellPage.SetArcanaType(false);
			sbRef.pageGuides.SetActive(true);

			if (previousFocus != SBFocus.Info)
				currentSpellIndex = 0;
			sbRef.SetPageActive(false, false, false, true, false, true, true);
			LoadSpellPage();
			break;
		case SBFocus.Info:
			bool instantTransition = false;
			if (previousFocus == SBFocus.Spell || previousFocus == SBFocus.Overdrive)
				instantTransition = true;
			sbRef.SetPageActive(false, false, false, false, true, true, instantTransition);
			LoadInfoPage();
			// Arcana type is set after LoadInfoPage, which has just reset currentElement and the
			// card contents from currentSkill.
			sbRef.infoPage.UpdateArcanaType(currentSkill);
			break;
		}

		// Cursor, ink and overlay are refreshed after the page switch because each reads
		// currentFocus and currentElement.
		SetCursorType();
		SetInkElementType();
		SetPageElementType();
	}

	public void SetInfoElementType()
	{
		// Only acts while on the info page. It shows the mini icon matching currentElement,
		// updates the element tabs for the chosen equip type, and moves the overlay.
		if (currentFocus != SBFocus.Info)
			return;

		foreach (KeyValuePair<ElementType, GameObject> kvp in sbRef.infoPage.miniEleIconDict)
		{
			if (kvp.Key == currentElement)
				kvp.Value.SetActive(true);
			else
				kvp.Value.SetActive(false);
		}

		sbRef.infoPage.UpdateTabs(currentElement, playerInfoSelectedType);
		SetPageElementType();
	}

	public void SetInkElementType()
	{
		// The ink icon is shown only on spell or overdrive focus. Exactly one child matching
		// currentElement is active.
		if (currentFocus != SBFocus.Overdrive && currentFocus != SBFocus.Spell)
		{
			sbRef.inkElementsObj.SetActive(false);
			return;
		}

		foreach (KeyValuePair<ElementType, GameObject> kvp in sbRef.eleInkIconDict)
		{
			if (kvp.Key == currentElement)
				kvp.Value.SetActive(true);
			else
				kvp.Value.SetActive(false);
		}
		sbRef.inkElementsObj.SetActive(true);
	}

	public void SetPageElementType()
	{
		// The overlay is shown only on spell, overdrive or info focus. Otherwise it is hidden and
		// left where it was.
		if (currentFocus != SBFocus.Overdrive
			&& currentFocus != SBFocus.Spell
			&& currentFocus != SBFocus.Info)
		{
			sbRef.elementPageOverlay.SetActive(false);
			return;
		}

		foreach (KeyValuePair<ElementType, GameObject> kvp in sbRef.elePageDict)
		{
			if (kvp.Key == currentElement)
				kvp.Value.SetActive(true);
			else
				kvp.Value.SetActive(false);
		}

		Transform targTrans = null;
		switch(currentFocus)
		{
			case SBFocus.Overdrive:
				targTrans = sbRef.spellPage.pageBG;
				break;
			case SBFocus.Spell:
				targTrans = sbRef.spellPage.pageBG;
				break;
			case SBFocus.Info:
				targTrans = sbRef.infoPage.pageBG;
				break;
		}

		// Reparenting under the active page background and zeroing local position makes the
		// overlay follow whichever page is showing.
		sbRef.elementPageOverlay.transform.SetParent(targTrans);
		sbRef.elementPageOverlay.transform.localPosition = Vector3.zero;
		sbRef.elementPageOverlay.SetActive(true);
	}

	// === SECTION === CONFIRM AND CANCEL LOGIC === //
	public void ConfirmSelected()
	{
		// Arming navTimer here blocks directional input for the first moments after a page change.
		navTimer.IsRunning = true;
		switch (currentFocus)
		{
		case SBFocus.Player:
			// Indices 0 to 3 hold an equipped skill and open its info page. The "all skills" row
			// leaves currentSkill null and opens the element page instead.
			playerInfoSelected = currentSkill != null;
			SetFocus(playerInfoSelected ? SBFocus.Info : SBFocus.Element);
			SoundManager.PlayAudio("MenuMove", 1.0f, false);
			break;
		case SBFocus.Element:
			// A Neutral element is not confirmable, so nothing happens.
			if (currentElement != ElementType.Neutral)
			{
				// Elements with at least one unlocked signature open on the overdrive page. The
				// others go straight to the spell list.
				SetFocus(HasOverdriveUnlocked(currentElement) ? SBFocus.Overdrive : SBFocus.Spell);
				SoundManager.PlayAudio("MenuMove", 1.0f, false);
			}
			break;
		case SBFocus.Overdrive:
			if (currentSkill != null && currentSkill.signatureUnlocked)
			{
				SetFocus(SBFocus.Info);
				SoundManager.PlayAudio("MenuMove", 1.0f, false);
			}
			else
				SoundManager.PlayAudio("MenuError", 1.0f, false);
			break;
		case SBFocus.Spell:
			if (currentSkill != null && currentSkill.isUnlocked)
			{
				SetFocus(SBFocus.Info);
				SoundManager.PlayAudio("MenuMove", 1.0f, false);
			}
			else
				SoundManager.PlayAudio("MenuError", 1.0f, false);
			break;
		case SBFocus.Info:
			// previousFocus here is the page the info view was opened from, so the same confirm
			// equips into the type slot from the player page, into slot 3 from overdrive, or into
			// a matching slot from the spell list.
			if (!InTransition)
				AssignPlayerSkill(previousFocus);
			break;
		}
	}

	public void CancelSelected()
	{
		// Arming navTimer stops a held direction from moving on the page being returned to.
		navTimer.IsRunning = true;
		switch (currentFocus)
		{
		case SBFocus.Player:
			Deactivate();
			sbRef.playerPage.SetHighlightedCard(0);
			break;
		case SBFocus.Element:
			SetFocus(SBFocus.Player);
			break;
		case SBFocus.Overdrive:
			SetFocus(SBFocus.Element);
			break;
		case SBFocus.Spell:
			SetFocus(SBFocus.Element);
			break;
		case SBFocus.Info:
			// SetFocus then stores Info as previousFocus, which makes the Overdrive and Spell
			// branches keep their indices instead of resetting them.
			SetFocus(previousFocus);
			break;
		}
	}
	#endregion
	
	// === SECTION === CURSOR LOGIC === //
	#region
	private void SetCursorPosition(Transform givenTrans = null, Vector3? givenPosition = null)
	{
		// A transform takes precedence over an explicit position. With neither argument the cursor
		// is hidden.
		if (givenTrans != null)
		{
			currentCursor.gameObject.SetActive(true);
			currentCursor.position = givenTrans.position;
			return;
		}

		if (givenPosition != null)
		{
			currentCursor.gameObject.SetActive(true);
			currentCursor.position = givenPosition.Value;
			return;
		}

		currentCursor.gameObject.SetActive(false);
	}
	#endregion

	// === SECTION === INDIV CARD LOGIC === //
	private bool HasOverdriveUnlocked(ElementType element)
	{
		// True when any listed overdrive skill of the element has its signature unlocked. An
		// element with an empty list returns false.
		for (int i = 0; i < eleOverdriveDict[element].Count; i++)
		{
			if (eleOverdriveDict[element][i].signatureUnlocked)
				return true;
		}
		return false;
	}

	private bool AssignPlayerSkill(SBFocus givenFocus)
	{
		// Picks the slot from the page the info view was opened from, starts the equip animation,
		// and writes the skill into the player's loadout. It then refreshes the HUD cooldown
		// entries and the cached equip maps, saves, and restores health. It returns false without
		// changes when no player or skill is set.
		if (player == null || currentSkill == null)
			return false;

		int equipSlot = 0;
		switch (givenFocus)
		{
		case SBFocus.Player:
			equipSlot = sbRef.skillEquipSlots[playerInfoSelectedType];
			break;
		case SBFocus.Overdrive:
			equipSlot = maxEquipCount - 1;
			break;
		case SBFocus.Spell:
			// The current signature skill cannot be equipped again from the spell list, and it
			// plays the error sound instead.
			if (player.GetSignatureSkill().skillID == currentSkill.skillID)
			{
				SoundManager.PlayAudio("MenuError", 1.0f, false);
				return false;
			}

			// The slot is only used for the animation target here. The actual write below searches
			// for a slot with matching basic and dash flags.
			if (currentSkill.isBasic)
				equipSlot = 0;
			else if (currentSkill.isDash)
				equipSlot = 1;
			else
				equipSlot = 2;
			break;
		}

		// StartCoroutine runs the animation up to its first yield immediately, which adds
		// "ArcanaEquipAnim" before the loadout changes and keeps InTransition true for the
		// following frames.
		StartCoroutine(PlayArcanaEquipAnimation(currentSkill.skillID, equipSlot));

		if (equipSlot == 3)
		{
			var curSigSkill = player.GetAssignedSkill(currentSkill.skillID);
			var defSigSkill = player.GetSignatureSkill();

			// If current skill is not equipped as a skill
			// === SECTION === INSERT ONLY ===
			if (curSigSkill == null)
			{
				defSigSkill.isSignature = false;
				defSigSkill.SetEmpowered(false, EmpowerStatMods.DefaultEmpowerMod);
				player.AssignSkillSlot(defSigSkill.SetSkillSlot(),
					currentSkill.skillID, true, true);
			}
			else
			{
				// Don't change anything if current skill
				// is already a signature skill
				if (!curSigSkill.isSignature)
				{
					// === SECTION === SWAP ===
					player.AssignSkillSlot(defSigSkill.SetSkillSlot(),
						curSigSkill.skillID, true, true);
					player.AssignSkillSlot(curSigSkill.SetSkillSlot(),
						defSigSkill.skillID, true, false);
				}
			}
		}
		else
		{
			// Go through assigned skills and see
			// which skillstate fits the current skill's
			// equipment type the most
			// Using basic check, next is dash
			// And next is catch-all case
			for (int i = 0; i < 6; i++)
			{
				if (player.assignedSkills[i] == null)
					continue;

				if (player.assignedSkills[i].isBasic == currentSkill.isBasic
					&& player.assignedSkills[i].isDash == currentSkill.isDash
					&& !player.assignedSkills[i].isSignature)
				{
					player.AssignSkillSlot(i,
						currentSkill.skillID, true);
					break;
				}
			}
		}

		player.lowerHUD.cooldownUI.RefreshEntries();
		SetEquipSlots(player);
		GameDataManager.Save(true);
		// A heal of 9999 is passed on every successful equip.
		player.health.RestoreHealth(9999, false, false, true);
		return true;
	}

	private IEnumerator PlayArcanaEquipAnimation(string skillID, int equipSlot)
	{
		// The entry keeps Update idle until the very end of the coroutine, after the flash
		// animation.
		pendingTransitions.Add("ArcanaEquipAnim");

		SoundManager.PlayAudio("CardSelect", 1.0f, false);
		sbRef.arcanaObj.SetActive(true);
		// The last player card is the signature slot, which gets its own spin and flash clips.
		if (equipSlot == SBPlayerPageUI.maxPlayerCardCount - 1)
			sbRef.arcanaAnim.Play("SpinSig", -1, 0);
		else
			sbRef.arcanaAnim.Play("Spin", -1, 0);

		// The arcana starts at the centre info card, index 2 of 5, and that card is hidden so it
		// seems to lift off the page.
		sbRef.arcanaRectTrans.position = sbRef.infoPage.cardArray[2].transform.position;
		sbRef.infoPage.cardArray[2].gameObject.SetActive(false);
		sbRef.arcanaSpellIcon.sprite = IconManager.GetSkillIcon(skillID);

		var ogPos = sbRef.arcanaRectTrans.position;
		// Rises 180 units at 900 units per second, about 0.2 seconds, then snaps to the exact
		// target in case the last step overshot.
		var prepTargetPos = ogPos + Vector3.up * 180.0f;
		while (sbRef.arcanaRectTrans.position.y < prepTargetPos.y)
		{
			sbRef.arcanaRectTrans.position += Vector3.up * Time.deltaTime * 900.0f;
			yield return null;
		}

		sbRef.arcanaRectTrans.position = prepTargetPos;

		// Switching to the player page hides the info page. The target slot's background and icon
		// stay hidden until the arcana lands on it.
		SetFocus(SBFocus.Player);
		sbRef.playerPage.cardBGTransArray[equipSlot].gameObject.SetActive(false);
		sbRef.playerPage.spellIconArray[equipSlot].gameObject.SetActive(false);

		// The flight waits for both page transitions, so the target slot position is read only
		// after the player page has settled.
		while (pendingTransitions.Contains("PlayerPageTransition")
			|| pendingTransitions.Contains("InfoPageTransition"))
		{
			yield return null;
		}

		var equipTargetPos = sbRef.playerPage.cardBGTransArray[equipSlot].position;
		// Moves from the raised point to the slot over the stopwatch's progress, after a 0.15
		// delay, and then snaps to the slot.
		var equipEffectQSW = new ChaosQuickStopwatch(1.0f);
		equipEffectQSW.SetDelay(0.15f);
		equipEffectQSW.IsRunning = true;
		while (equipEffectQSW.IsRunning)
		{
			sbRef.arcanaRectTrans.position = Vector3.Lerp(prepTargetPos, equipTargetPos,
				equipEffectQSW.TimePercentage);
			yield return null;
		}

		sbRef.arcanaRectTrans.position = equipTargetPos;
		sbRef.playerPage.cardBGTransArray[equipSlot].gameObject.SetActive(true);
		sbRef.playerPage.spellIconArray[equipSlot].gameObject.SetActive(true);
		sbRef.arcanaObj.SetActive(false);

		if (equipSlot == SBPlayerPageUI.maxPlayerCardCount - 1)
			sbRef.playerPage.cardAnimArray[equipSlot].Play("FlashSig", -1, 0);
		else
			sbRef.playerPage.cardAnimArray[equipSlot].Play("Flash", -1, 0);

		SoundManager.PlayAudio("Equip", 1.0f, false);
		yield return null;

		// Waits until the flash clip reports it has played before releasing the transition lock.
		while (!sbRef.playerPage.cardAnimArray[equipSlot].AnimPlayed(1))
			yield return null;

		pendingTransitions.Remove("ArcanaEquipAnim");
	}

	private void LoadOverdrivePage()
	{
		var skillCount = eleOverdriveDict[currentElement].Count;
		for (int i = 0; i < maxOverdriveCount; i++)
		{
			if (i < skillCount && eleOverdriveDict[currentElement][i].signatureUnlocked)
			{
				sbRef.odCardArray[i].SetActive(true);
				sbRef.odIconArray[i].sprite
						= IconManager.GetSkillIcon(eleOverdriveDict[currentElement][i].signatureUnlocked
						? eleOverdriveDict[currentElement][i].skillID : IconManager.unavailableSkillName);
				sbRef.odNewMarkerArray[i].enabled
					= (Player.NewSpellManager.HasRecord(eleOverdriveDict[currentElement][i].skillID,
					SkillEquipType.Signature));
			}
			else
			{
				sbRef.odCardArray[i].SetActive(false);
			}
		}

		if (previousFocus != SBFocus.Element)
			SoundManager.PlayAudio("PaperFlap0", 1.0f, false);
	}

	private void LoadSpellPage(bool overdriveMode = false)
	{
		// The page offset applies only in spell mode. Overdrive mode uses card index i directly,
		// so it always shows the first entries.
		int spellPageStartIndex = currentSpellPageIndex * SBSpellPageUI.MaxSpellCount;
		int skillCount = 0;

		Dictionary<ElementType, List<Player.SkillState>> srcDict;
		if (overdriveMode)
			srcDict = eleOverdriveDict;
		else
			srcDict = eleSpellDict;

		skillCount = srcDict[currentElement].Count;

		bool skillUnlocked = false;
		Player.SkillState skillState = null;
		int finalSkillIndex = 0;
		bool skillIsMissing = true;
		for (int i = 0; i < SBSpellPageUI.MaxSpellCount; i++)
		{
			skillState = null;
			finalSkillIndex = overdriveMode ? i : i + spellPageStartIndex;
			skillIsMissing = false;
			// A card is hidden when its index runs past the list or, in overdrive mode, when its
			// signature is not unlocked. For example, with three listed skills on page 0, cards 3
			// and up are hidden.
			if (finalSkillIndex >= skillCount)
				skillIsMissing = true;

			// This is a separate IF block
			if (!skillIsMissing)
			{
				// Availability check now, change the skill icon as well
				if (overdriveMode)
					skillUnlocked = srcDict[currentElement][finalSkillIndex].signatureUnlocked;
				else
					skillUnlocked = srcDict[currentElement][finalSkillIndex].isUnlocked;

				if (!skillUnlocked)
					skillIsMissing = true;
			}

			if (!skillIsMissing)
			{
				skillState = srcDict[currentElement][finalSkillIndex];

				sbRef.spellPage.cardArray[i].SetActive(true);
				sbRef.spellPage.iconArray[i].sprite
					= IconManager.GetSkillIcon(skillUnlocked ? skillState.skillID
					: IconManager.unavailableSkillName);

				if (!overdriveMode)
				{
					// A spell card shows the new-marker only when a record exists and its
					// baseUnlocked is set. Overdrive cards check for a signature record instead.
					sbRef.spellPage.newCardMarkerArray[i].enabled
						= Player.NewSpellManager.HasRecord(skillState.skillID)
						? Player.NewSpellManager.GetRecord(skillState.skillID).baseUnlocked : false;
				}
				else
				{
					sbRef.spellPage.newCardMarkerArray[i].enabled
						= Player.NewSpellManager.HasRecord(skillState.skillID,
						SkillEquipType.Signature);
				}
			}
			else
			{
				sbRef.spellPage.cardArray[i].SetActive(false);
				sbRef.spellPage.newCardMarkerArray[i].enabled = false;
			}
		}

		// The page-turn sound plays unless the page was reached from the element page.
		if (previousFocus != SBFocus.Element
			|| (previousFocus != SBFocus.Element && currentFocus == SBFocus.Spell))
			SoundManager.PlayAudio("PaperFlap0", 1.0f, false);

		sbRef.signaturesGuide.SetActive(false);
		sbRef.moreLeftGuide.SetActive(false);
		sbRef.moreRightGuide.SetActive(false);
		// The overdrive page only shows the right guide, which leads on to the spell list.
		if (overdriveMode)
		{
			sbRef.moreRightGuide.SetActive(true);
			return;
		}

		// The first spell page shows the signatures guide, since left leads to overdrive, and a
		// right guide except for Chaos.
		if (currentSpellPageIndex == 0)
		{
			sbRef.signaturesGuide.SetActive(true);
			sbRef.moreRightGuide.SetActive(currentElement != ElementType.Chaos);
			return;
		}

		// For non-Chaos elements, page 1 shows both guides and page 2 shows only the left one.
		if (currentSpellPageIndex < MaxSpellPageCount)
		{
			sbRef.moreLeftGuide.SetActive(true);
			sbRef.moreRightGuide.SetActive(true);
		}
		else
		{
			sbRef.moreLeftGuide.SetActive(true);
		}
	}

	private void LoadInfoPage()
	{
		// From the player page all five cards start visible. From a spell or overdrive card they
		// are all hidden, and only the centre card is re-shown below.
		for (int i = 0; i < maxInfoCardCount; i++)
			sbRef.infoPage.cardArray[i].SetActive(playerInfoSelected);

		// The element is taken from the skill, so the overlay and mini icon match the opened card
		// even when reached from the player page.
		currentElement = currentSkill.element;
		SetInfoElementType();
		if (playerInfoSelected)
		{
			// Fills the per-element lists for the selected type and selects the open skill's
			// position among same-element skills.
			LoadInfoSkills(playerInfoSelectedType, currentSkill.element);
			sbRef.infoPage.currentSpellIndex = infoSkillList.IndexOf(currentSkill);
			sbRef.infoPage.UpdateInfoCards(infoSkillList, playerInfoSelectedType);
			sbRef.infoPage.arcanaTypesObj.SetActive(true);
			for (int i = 0; i < maxInfoCardCount; i++)
			{
				sbRef.infoPage.overdriveArray[i].SetActive(playerInfoSelectedType
					== SkillEquipType.Signature);
			}
			sbRef.infoPage.selectArrowsObj.SetActive(true);
			sbRef.infoPage.eleTabsObj.SetActive(true);
			sbRef.infoPage.eleTabsSelObj.SetActive(true);
			// An element tab is shown only when that element has at least one skill of the
			// selected type. Hidden tabs also lose their new-marker.
			foreach (KeyValuePair<ElementType, GameObject> kvp in sbRef.infoPage.eleTabDict)
			{
				for (int i = 0; i < infoEleSkillTupleList.Count; i++)
				{
					if (infoEleSkillTupleList[i].First != kvp.Key)
						continue;

					if (infoEleSkillTupleList[i].Second.Count > 0)
						kvp.Value.SetActive(true);
					else
					{
						kvp.Value.SetActive(false);
						sbRef.infoPage.eleNewTabDict[kvp.Key].enabled = false;
					}
				}
			}
		}
		else
		{
			sbRef.infoPage.arcanaTypesObj.SetActive(false);
			sbRef.infoPage.selectArrowsObj.SetActive(false);
			sbRef.infoPage.eleTabsObj.SetActive(false);
			sbRef.infoPage.eleTabsSelObj.SetActive(false);
			// A single card in the centre slot shows the chosen skill, with a signature frame only
			// when it came from the overdrive page.
			sbRef.infoPage.cardArray[2].SetActive(true);
			sbRef.infoPage.iconArray[2].sprite = IconManager.GetSkillIcon(currentSkill.skillID);
			if (previousFocus == SBFocus.Overdrive)
			{
				sbRef.infoPage.newCardMarkerArray[2].enabled
					= Player.NewSpellManager.HasRecord(currentSkill.skillID,
					SkillEquipType.Signature);
			}
			else
			{
				sbRef.infoPage.newCardMarkerArray[2].enabled
					= Player.NewSpellManager.HasRecord(currentSkill.skillID)
					? Player.NewSpellManager.GetRecord(currentSkill.skillID).baseUnlocked : false;
			}
			sbRef.infoPage.overdriveArray[2].SetActive(previousFocus == SBFocus.Overdrive);
			foreach (ElementType eType in sbRef.infoPage.eleNewTabDict.Keys)
				sbRef.infoPage.eleNewTabDict[eType].enabled = false;
		}

		sbRef.infoPage.SetSkillFlagImages(currentSkill);

		// Signature text is used both for the signature card of the player page and for any skill
		// opened from the overdrive page.
		sbRef.infoPage.isSignatureType = playerInfoSelectedType == SkillEquipType.Signature
			|| previousFocus == SBFocus.Overdrive;
		sbRef.infoPage.titleText.text = TextManager.GetSkillName(currentSkill.skillID);
		sbRef.infoPage.descText.text
			= TextManager.GetSkillDescription(currentSkill.skillID, 
			sbRef.infoPage.isSignatureType, currentSkill.element == ElementType.Chaos);

		// The swap and back prompt sprites follow the player's current input scheme.
		sbRef.infoPage.swapPrompt.sprite = GameUI.GetInputSprite(player.inputDevice.inputScheme, "Confirm");
		sbRef.infoPage.backPrompt.sprite = GameUI.GetInputSprite(player.inputDevice.inputScheme, "Cancel");
	}

	private void LoadInfoSkills(SkillEquipType skillType, ElementType eleType)
	{
		// Clear Lists First
		foreach (Tuple<ElementType, List<Player.SkillState>> eleTuple in infoEleSkillTupleList)
			eleTuple.Second.Clear();
		infoSkillList.Clear();

		// Need to fill based on element of current skill
		switch (skillType)
		{
			case SkillEquipType.Basic:
				foreach (Player.SkillState ss in player.skillsDict.Values)
				{
					if (ss.isUnlocked && ss.isBasic)
						AddSkillToInfoSkills(ss, eleType);
				}
				break;
			case SkillEquipType.Dash:
				foreach (Player.SkillState ss in player.skillsDict.Values)
				{
					if (ss.isUnlocked && ss.isDash)
						AddSkillToInfoSkills(ss, eleType);
				}
				break;
			case SkillEquipType.Optional:
				foreach (Player.SkillState ss in player.skillsDict.Values)
				{
					// Optional candidates exclude basic, dash and any skill currently flagged as
					// signature.
					if (ss.isUnlocked && !ss.isBasic && !ss.isDash && !ss.isSignature)
						AddSkillToInfoSkills(ss, eleType);
				}
				break;
			case SkillEquipType.Signature:
				foreach (Player.SkillState ss in player.skillsDict.Values)
				{
					// Signature candidates need a signature variant that is unlocked, matching the
					// overdrive page's own rule.
					if (ss.isUnlocked && ss.hasSignatureVariant && ss.signatureUnlocked)
						AddSkillToInfoSkills(ss, eleType);
				}
				break;
		}
	}

	private void AddSkillToInfoSkills(Player.SkillState givenSkill, ElementType givenElement)
	{
		// Adds the skill to its element's tuple, and also to infoSkillList when the element
		// matches the element being shown. The matching tuple index is kept in
		// currentElementIndex, so up and down stepping on the info page start from the shown
		// element.
		int tempIndex = -1;
		for (int i = 0; i < infoEleSkillTupleList.Count; i++)
		{
			if (infoEleSkillTupleList[i].First == givenSkill.element)
			{
				tempIndex = i;
				break;
			}
		}

		infoEleSkillTupleList[tempIndex].Second.Add(givenSkill);

		if (givenSkill.element == givenElement)
		{
			infoSkillList.Add(givenSkill);
			currentElementIndex = tempIndex;
		}
	}

	// === SECTION === INPUT HANDLER === //
	private void HandlePlayerSelection()
	{
		// The player page is a grid of 2 rows by 4 columns. Row 0 holds the equipped types 0 to 3,
		// and indices 4 to 7 form the "all skills" row. For example, Down from 1 gives 5 and Up
		// from 5 gives 1.
		int targIndex = GetNavigationIndex(currentPlayerIndex, 2, 4,
			Globals.GetInputDirection(inputDev.GetMoveVector()));

		if (targIndex != ignoreNavIndexVal)
		{
			currentPlayerIndex = targIndex;

			// Any index on the lower row clears currentSkill, which makes Confirm open the element
			// page.
			if (currentPlayerIndex > 3)
			{
				currentSkill = null;
				sbRef.playerPage.allSkillsFocusedObj.SetActive(true);
				sbRef.playerPage.allSkillsUnfocusedObj.SetActive(false);
			}
			else
			{
				sbRef.playerPage.allSkillsFocusedObj.SetActive(false);
				sbRef.playerPage.allSkillsUnfocusedObj.SetActive(true);
				switch (currentPlayerIndex)
				{
					case 0:
						playerInfoSelectedType = SkillEquipType.Basic;
						break;
					case 1:
						playerInfoSelectedType = SkillEquipType.Dash;
						break;
					case 2:
						playerInfoSelectedType = SkillEquipType.Optional;
						break;
					case 3:
						playerInfoSelectedType = SkillEquipType.Signature;
						break;
				}
				currentSkill = sbRef.plTypeSkillDict[playerInfoSelectedType];
			}

			sbRef.playerPage.SetHighlightedCard(currentPlayerIndex);
		}
	}

	private void HandleElementSelection()
	{
		if (currentElementAngle != targetElementAngle)
		{
			currentElementAngle += Time.deltaTime
				* rotationSpeed * rotationOrientation;

			if (rotationOrientation == -1)
			{
				if (currentElementAngle < targetElementAngle)
				{
					currentElementAngle = targetElementAngle;
					rotationOrientation = 0;
				}
			}
			else if (rotationOrientation == 1)
			{
				if (currentElementAngle > targetElementAngle)
				{
					currentElementAngle = targetElementAngle;
					rotationOrientation = 0;
				}
			}


			foreach (Transform trans in sbRef.eleTransDict.Values)
				trans.localEulerAngles = Globals.GetRotationVector(
					new Vector2(
						-Mathf.Cos(currentElementAngle),
						Mathf.Sin(currentElementAngle)));
			return;
		}

		SetCursorPosition(sbRef.eleTransDict[currentElement]);

		int targIndex = GetNavigationIndex(4, 3, 3,
			Globals.GetInputDirection(inputDev.GetMoveVector()));

		if (targIndex == 4)
			return;

		// Chaos cannot be place on other parts of the map
		// Unless it exists
		if (chaosIsAvailable)
		{
			// Changes back to prev element if target is Chaos
			// Already
			if (targIndex == 1)
			{
				if (currentElementIndex == 5)
				{
					currentElementIndex = prevElementIndex;
					currentElement = eleIndexDict[currentElementIndex];
				}
				return;
			}
			// Chaos can be accessed from anywhere as long
			// as it exists
			else if (targIndex == 7)
			{
				if (currentElementIndex != 5)
				{
					prevElementIndex = currentElementIndex;
					currentElementIndex = 5;
					currentElement = eleIndexDict[currentElementIndex];
					SetCursorPosition(sbRef.eleTransDict[currentElement]);
				}
				return;
			}
		}

		rotationOrientation = targIndex > 4 ? 1 : -1;

		targetElementAngle += rotationOrientation * elementAngleIncrement;

		currentElementIndex = (int)Globals.TrueMod(
			(currentElementIndex == 5 ? prevElementIndex : currentElementIndex)
			+ rotationOrientation, 5.0f);
		currentElement = eleIndexDict[currentElementIndex];
	}

	private void HandleSpellSelection(bool overdriveMode = false)
	{
		// Without input GetNavigationIndex returns the current index, so this runs every frame and
		// re-reads currentSkill and the cursor. That keeps them in step after a page turn or a
		// focus switch.
		int tempIndex = currentSpellIndex;
		Dictionary<ElementType, List<Player.SkillState>> srcDict;
		srcDict = eleSpellDict;
		if (overdriveMode)
		{
			tempIndex = currentOverdriveIndex;
			srcDict = eleOverdriveDict;
			// The overdrive grid never pages, so the page index is forced to 0 before the flat
			// index is worked out.
			currentSpellPageIndex = 0;
		}

		int targIndex = GetNavigationIndex(tempIndex, 3, 4,
			Globals.GetInputDirection(inputDev.GetMoveVector()));

		if (targIndex != ignoreNavIndexVal)
		{
			tempIndex = targIndex;

			if (overdriveMode)
				currentOverdriveIndex = targIndex;
			else
				currentSpellIndex = targIndex;
			SetCursorPosition(sbRef.spellPage.cardArray[tempIndex].transform);

			// The flat list index is the card plus the page offset. Past the end of the list the
			// skill is null, which makes Confirm play the error sound.
			int prevIndex = tempIndex + currentSpellPageIndex
				* SBSpellPageUI.MaxSpellCount;
			currentSkill = prevIndex < srcDict[currentElement].Count
				? srcDict[currentElement][prevIndex] : null;
		}
	}

	private void HandleInfoSelection()
	{
		// A single card opened from a spell or overdrive page has nothing to browse.
		if (!playerInfoSelected)
			return;

		// The info row is one row with one column per same-element skill, so left and right move
		// between skills.
		int targIndex = GetNavigationIndex(sbRef.infoPage.currentSpellIndex, 1,
			infoSkillList.Count, Globals.GetInputDirection(inputDev.GetMoveVector()));

		if (targIndex != ignoreNavIndexVal)
		{
			sbRef.infoPage.currentSpellIndex = targIndex;
			currentSkill = infoSkillList[sbRef.infoPage.currentSpellIndex];
			sbRef.infoPage.UpdateInfoCards(infoSkillList, playerInfoSelectedType);
		}
		else
		{
			// Reached when Up or Down switched the element. The view resets to that element's
			// first skill and rebuilds the page.
			sbRef.infoPage.currentSpellIndex = 0;
			currentSkill = infoEleSkillTupleList[currentElementIndex].Second[0];
			LoadInfoPage();
		}
	}

	private void HandleTabSelection()
	{
		int targIndex = GetNavigationIndex(currentTabIndex, maxTabCount, 1,
			Globals.GetInputDirection(inputDev.GetMoveVector()));

		if (targIndex != ignoreNavIndexVal)
		{
			currentTabIndex = targIndex;
			SetCursorPosition(sbRef.tabArray[currentTabIndex].transform);
		}
	}

	// === SECTION === SELECTION HELPERS === //
	private int GetNavigationIndex(int givenIndex, int givenRowCount, int givenColCount, 
		InputDirection givenInputDir)
	{
		// No direction output
		// Earlier nav inputs are allowed
		if (givenInputDir == InputDirection.None)
		{
			// Releasing the stick clears both timers and re-arms the first-step delay, so the next
			// press moves at once.
			initNavDelayReset = true;
			navTimer.IsRunning = false;
			autoNavTimer.IsRunning = false;
			return givenIndex;
		}

		// Navigation are on cooldown
		if (navTimer.IsRunning || autoNavTimer.IsRunning)
			return givenIndex;

		// Indices run row by row, with row = index / columns and column = index % columns. Up and
		// down move by a whole row, and left and right move within the row. At the edges, some
		// focuses switch pages or elements instead. It returns the new index, the unchanged index,
		// or ignoreNavIndexVal.
		int targetIndex = givenIndex;
		if (givenInputDir == InputDirection.Up)
		{
			// For example, with 4 columns, Up from 5 gives 1, while Up from 2 stays put, except on
			// the info page.
			if (givenIndex >= givenColCount)
				targetIndex -= givenColCount;
			else if (currentFocus == SBFocus.Info)
			{
				// On the info page Up past the top row steps back to the previous element with any
				// skills, passing through Globals.TrueMod with the element count.
				currentElementIndex = (int)Globals.TrueMod(currentElementIndex - 1,
					InfoElementCount);
				while (infoEleSkillTupleList[currentElementIndex].Second.Count == 0)
				{
					currentElementIndex = (int)Globals.TrueMod(currentElementIndex - 1,
						InfoElementCount);
				}
				currentElement = infoEleSkillTupleList[currentElementIndex].First;
				SetInfoElementType();
				targetIndex = ignoreNavIndexVal;
				sbRef.infoPage.arrowAnim.Play("PulseUp", -1, 0);
			}
		}
		else if (givenInputDir == InputDirection.Down)
		{
			// With 3 rows of 4 columns, Down works only below index 8. For example, 6 becomes 10
			// and 9 stays put.
			if (givenIndex < ((givenRowCount - 1) * givenColCount))
				targetIndex += givenColCount;
			else if (currentFocus == SBFocus.Info)
			{
				// Down past the last row steps forward through the elements, wrapping by modulo
				// and skipping any with no skills of the selected type.
				currentElementIndex = (currentElementIndex + 1) % InfoElementCount;
				while (infoEleSkillTupleList[currentElementIndex].Second.Count == 0)
				{
					currentElementIndex = (currentElementIndex + 1) % InfoElementCount;
				}
				currentElement = infoEleSkillTupleList[currentElementIndex].First;
				SetInfoElementType();
				targetIndex = ignoreNavIndexVal;
				sbRef.infoPage.arrowAnim.Play("PulseDown", -1, 0);
			}
		}
		else if (givenInputDir == InputDirection.Left)
		{
			// Adding the column count before the modulo leaves the column unchanged for
			// non-negative indices. Zero means the cursor is on the left edge.
			if ((givenIndex + givenColCount) % givenColCount != 0)
			{
				targetIndex--;
				if (currentFocus == SBFocus.Info)
				{
					sbRef.infoPage.arrowAnim.Play("PulseLeft", -1, 0);
				}
			}
			else
			{
				if (currentFocus == SBFocus.Spell)
				{
					if (currentSpellPageIndex > 0)
					{
						currentSpellPageIndex--;
						targetIndex = (givenRowCount * givenColCount);
						// Turning back a page puts the cursor on the rightmost card of the same
						// row. For example, card 4 on a 4-column grid becomes 7.
						targetIndex = givenIndex + givenColCount - 1;
						LoadSpellPage();
					}
					else
					{
						prevSpellIndex = givenIndex;
						// Left from the first column of spell page 0 opens the overdrive page. The
						// cursor lands on the rightmost card of the same row, for example 4
						// becomes 7.
						SetFocus(SBFocus.Overdrive);

						targetIndex = (givenRowCount * givenColCount);
						targetIndex = givenIndex + givenColCount - 1;
						currentOverdriveIndex = targetIndex;
						currentSpellPageIndex = 0;
						SetCursorPosition(sbRef.spellPage.cardArray[currentOverdriveIndex].transform);
						currentSkill = currentOverdriveIndex < eleOverdriveDict[currentElement].Count
							? eleOverdriveDict[currentElement][currentOverdriveIndex] : null;
						// Returning ignoreNavIndexVal keeps the spell-mode caller from overwriting
						// the selection made here.
						targetIndex = ignoreNavIndexVal;
					}
				}
			}
		}
		else if (givenInputDir == InputDirection.Right)
		{
			if (givenInputDir == InputDirection.Right
				&& (givenIndex + givenColCount) % givenColCount != givenColCount - 1)
			{
				targetIndex++;
				if (currentFocus == SBFocus.Info)
				{
					sbRef.infoPage.arrowAnim.Play("PulseRight", -1, 0);
				}
			}
			else
			{
				if (currentFocus == SBFocus.Overdrive)
				{
					currentSpellPageIndex = 0;
					// Right from the overdrive page's right edge opens spell page 0 at the same
					// row's first card, for example 7 becomes 4.
					SetFocus(SBFocus.Spell);

					if (givenInputDir == InputDirection.Right)
					{
						currentSpellIndex = currentOverdriveIndex - 3;
					}
					targetIndex = ignoreNavIndexVal;
					prevSpellIndex = -1;
				}
				else if (currentFocus == SBFocus.Spell)
				{
					// Right at the spell page's edge turns forward while below MaxSpellPageCount
					// and puts the cursor on the same row's first card. For example, 7 becomes 4.
					if (currentSpellPageIndex < MaxSpellPageCount)
					{
						currentSpellPageIndex++;
						if (givenInputDir == InputDirection.Right)
						{
							targetIndex = givenIndex - (givenColCount - 1);
						}

						LoadSpellPage();
					}
				}
			}
		}

		// Movement
		if (targetIndex != givenIndex)
		{
			// Sounds and timers are applied only when the index actually changed. Focus switches
			// that return ignoreNavIndexVal also count as a change.
			if (currentFocus == SBFocus.Info)
			{
				if (givenInputDir == InputDirection.Right
					|| givenInputDir == InputDirection.Left)
				{
					SoundManager.PlayAudio("CardShuffle", 1.0f, false);
				}
				else
				{
					SoundManager.PlayAudio("PaperFlap0", 1.0f, false);
				}
			}
			else
			{
				SoundManager.PlayAudio("MenuMove", 1.0f, false);
			}

			// The first step after neutral arms navTimer and later held steps arm autoNavTimer.
			// They are constructed with 0.25 and 0.125, which paces held input.
			if (initNavDelayReset)
			{
				initNavDelayReset = false;
				navTimer.IsRunning = true;
			}
			else
				autoNavTimer.IsRunning = true;
		}

		return targetIndex;
	}

	// === SECTION === HELPER METHODS === //
	public static void SetSkillFlagList(Player.SkillState curSkill, ref List<int> skillFlagList)
	{
		// Rebuilds the list with the indices of the flags the skill has. In order, 0 is basic, 1
		// dash, 2 movement, 3 jump, 4 melee, 5 projectile, 6 buff and 7 summon. The loop stops at
		// Player.SkillState.MaxSkillFlags, so higher cases are checked only when that limit allows
		// them.
		skillFlagList.Clear();
		for (int i = 0; i < Player.SkillState.MaxSkillFlags; i++)
		{
			switch (i)
			{
				case 0:
					if (curSkill.isBasic)
						skillFlagList.Add(i);
					break;
				case 1:
					if (curSkill.isDash)
						skillFlagList.Add(i);
					break;
				case 2:
					if (curSkill.isMovementSkill)
						skillFlagList.Add(i);
					break;
				case 3:
					if (curSkill.isJumpSkill)
						skillFlagList.Add(i);
					break;
				case 4:
					if (curSkill.isMeleeSkill)
						skillFlagList.Add(i);
					break;
				case 5:
					if (curSkill.isProjectileSkill)
						skillFlagList.Add(i);
					break;
				case 6:
					if (curSkill.isBuffSkill)
						skillFlagList.Add(i);
					break;
				case 7:
					if (curSkill.isSummonSkill)
						skillFlagList.Add(i);
					break;
			}
		}
	}
}
