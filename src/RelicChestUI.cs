/*
 * Runs a per-player relic chest menu with two pages: a type page of three category drawers and a
 * selection page with a 4×6 grid of relics, paged 24 at a time. Activate builds per-category ID
 * lists from LootManager, resets the indices and opens the type page. After that, Update polls the
 * player's input device each frame, passes movement through GetNavigationIndex (which handles
 * repeat delays and page turns) and sends Confirm or Cancel to the current focus. Choosing an
 * unlocked relic replaces the player's designated item and plays a fly-in animation back on the
 * type page. Walking beyond range of the activation point or cancelling from the type page calls
 * Deactivate.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

public class RelicChestUI : MonoBehaviour {
	/// <summary>
	/// Which page currently receives navigation and Confirm/Cancel input.
	/// </summary>
	public enum RCFocus { TypePage, SelectionPage }

	/// <summary>
	/// Holds every scene reference the menu uses, filled once by SetObjectReferences. The two
	/// floats give the vertical anchored positions of the three drawers.
	/// </summary>
	private class RelicChestObjRef {
		public float baseDrawerYPos = -89;
		public float drawerYOffset = -35;

		public Animator typePageAnim;
		public Transform typePageTrans;
		public PlayerUIBase typeUIBase;
		public Image typeBG;
		public Dictionary<Item.Category, RelicChestUIDrawer> drawerDict;
		public RelicChestUIDrawer offenseDrawer;
		public RelicChestUIDrawer defenseDrawer;
		public RelicChestUIDrawer miscDrawer;
		public RectTransform currentIconBG;
		public Image currentIcon;
		public Text currentText;
		public Image currentConfirmIcon;
		public Image currentCancelIcon;

		public Transform selectPageTrans;
		public Transform selectCursor;
		public Image selectTypeIcon;
		public Text selectTitle;
		public Transform[] selectRelicTrans;
		public PlayerUIBase selectRelicUIBase;
		public Image[] selectIcons;
		public Text selectInfoTitle;
		public Text selectInfoText;
		public Text selectCounterText;
		public GameObject selectMoreObj;
		public Text selectMoreText;
		public Image selectConfirmIcon;
		public Image selectCancelIcon;
		public Image[] newRelicMarkers;

		public RectTransform relicSelectTrans;
		public Image relicSelectIcon;
	}

	/// <summary>
	/// One category's candidate relic IDs, in LootManager dictionary order, plus how many of them
	/// are unlocked. Together these give the "unlocked/total" counter.
	/// </summary>
	private class CategoryInfo {
		public List<string> idList;
		public int unlockedCount;
		public CategoryInfo() {
			Reset();
		}

		public void Reset() {
			idList = new List<string>();
			unlockedCount = 0;
		}
	}


	/// <summary>
	/// Lazily loaded from the asset bundle on first access and cached in this static field, so all
	/// instances share one prefab reference.
	/// </summary>
	public static GameObject _relicChestUIDrawerPrefab;
	public static GameObject RelicChestUIDrawerPrefab {
		get {
			if(_relicChestUIDrawerPrefab == null) {
				_relicChestUIDrawerPrefab = ChaosBundle.Get("Assets/Prefabs/UI/RelicChestUI/RelicChestUIDrawer.prefab");
			}
			return _relicChestUIDrawerPrefab;
		}
	}

	private static GameObject prefab;
	/// <summary>
	/// Same lazy caching as the drawer prefab, done with a null-coalescing assignment.
	/// </summary>
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/UI/RelicChestUI/RelicChestUI.prefab"));
		}
	}


	/// <summary>
	/// Indexed by (int)currentCategory on the selection page, so the array order must match the
	/// Item.Category enum values.
	/// </summary>
	public Sprite[] typeSprites;

	/// <summary>
	/// Must equal relicRowCount × relicColCount (4 × 6), since grid indices run 0..23 and map
	/// straight into the per-page icon arrays.
	/// </summary>
	private const int relicCountPerPage = 24;
	private const int relicRowCount = 4;
	private const int relicColCount = 6;
	private const int categoryCount = 3;
	/// <summary>
	/// Sentinel compared against GetNavigationIndex results in HandleNavigation before a move is
	/// applied.
	/// </summary>
	private const int ignoreNavIndexVal = -1;
	/// <summary>
	/// initNavDelayReset is true until the first move of a held direction. It selects the longer
	/// initial delay timer over the shorter repeat timer. pulseBright records which way the "more"
	/// text is currently fading.
	/// </summary>
	private bool pulseBright, initNavDelayReset = true;
	/// <summary>
	/// morePulseTimer starts null and is created on first use in HandleMorePulse. The 0.25s timer
	/// blocks repeats after the first step of a held direction, and the 0.125s timer spaces the
	/// repeats that follow.
	/// </summary>
	private ChaosQuickStopwatch morePulseTimer, navTimer = new ChaosQuickStopwatch(0.25f), autoNavTimer = new ChaosQuickStopwatch(0.125f) ;
	private static Color textColorBright = new Color(139f/255, 127f/255, 115f/255);
	private static Color textColorDim = new Color(88f/255, 76f/255, 64f/255);

	//logic
	public bool isActive = false;
	private Player currentPlayer;
	private ChaosInputDevice inputDev;
	private RelicChestObjRef rcRef;
	private RCFocus currentFocus;
	private Dictionary<Item.Category, CategoryInfo> categoryInfoDict = new Dictionary<Item.Category, CategoryInfo>();
	private Item.Category currentCategory;
	/// <summary>
	/// The type index is 0..2 and maps to Offense/Defense/Misc in SetCursorPosition. The selection
	/// index is relative to the current page, so the list index is currentStartIndex +
	/// currentSelectionIndex.
	/// </summary>
	private int previousTypeIndex, currentTypeIndex, currentSelectionIndex, tempIndex, currentPage, maxPageCount;
	private List<string> currentSelectionList;
	/// <summary>
	/// Cached by LoadSelectionPage. currentStartIndex = currentPage × 24.
	/// </summary>
	private int currentSelectionListCount, currentRelicsOnPageCount, currentStartIndex;
	/// <summary>
	/// ID of the relic assigned during this session, or null. Deactivate shows a pickup notice only
	/// when it is set.
	/// </summary>
	private string currentID;
	//activation handling
	private float maxDistance = 4;
	/// <summary>
	/// Stored by Activate. Update closes the menu once the player is more than maxDistance units
	/// away from it.
	/// </summary>
	private Vector2 activationPosition = Vector2.zero;

	private void Awake() {
		// All references must exist before Start's Deactivate or any Activate call uses rcRef.
		SetObjectReferences();
	}

	private void SetObjectReferences() {
		rcRef = new RelicChestObjRef();

		rcRef.typePageTrans = this.transform.Find("TypePage");
		rcRef.typePageAnim = rcRef.typePageTrans.GetComponent<Animator>();
		rcRef.typeUIBase  = rcRef.typePageTrans.GetComponent<PlayerUIBase>();
		rcRef.typeBG = rcRef.typePageTrans.Find("BGImage").GetComponent<Image>();

		rcRef.miscDrawer = Globals.ChaosInst<RelicChestUIDrawer>(RelicChestUIDrawerPrefab, rcRef.typePageTrans);
		rcRef.miscDrawer.gameObject.name += " (Misc)";
		// Drawers stack downward from baseDrawerYPos: offense at -89, defense at -89 + -35 = -124,
		// misc at -89 + -70 = -159. Each keeps the type page's x position.
		rcRef.miscDrawer.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(rcRef.typePageTrans.GetComponent<RectTransform>().anchoredPosition.x, rcRef.baseDrawerYPos + rcRef.drawerYOffset*2);
		rcRef.defenseDrawer = Globals.ChaosInst<RelicChestUIDrawer>(RelicChestUIDrawerPrefab, rcRef.typePageTrans);
		rcRef.defenseDrawer.gameObject.name += " (Defense)";
		rcRef.defenseDrawer.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(rcRef.typePageTrans.GetComponent<RectTransform>().anchoredPosition.x, rcRef.baseDrawerYPos + rcRef.drawerYOffset);
		rcRef.offenseDrawer = Globals.ChaosInst<RelicChestUIDrawer>(RelicChestUIDrawerPrefab, rcRef.typePageTrans);
		rcRef.offenseDrawer.gameObject.name += " (Offense)";
		rcRef.offenseDrawer.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(rcRef.typePageTrans.GetComponent<RectTransform>().anchoredPosition.x, rcRef.baseDrawerYPos);

		// Maps each category to its drawer so the type-page loops can open the chosen drawer and
		// close the others.
		rcRef.drawerDict = new Dictionary<Item.Category, RelicChestUIDrawer>();
		rcRef.drawerDict[Item.Category.Offense] = rcRef.offenseDrawer;
		rcRef.drawerDict[Item.Category.Defense] = rcRef.defenseDrawer;
		rcRef.drawerDict[Item.Category.Misc] = rcRef.miscDrawer;
		rcRef.currentIcon = rcRef.typePageTrans.Find("CurrentRelic/Icon").GetComponent<Image>();
		rcRef.currentIconBG = (RectTransform)rcRef.typePageTrans.Find("CurrentRelic/IconBG");
		rcRef.currentText = rcRef.typePageTrans.Find("CurrentRelic/Text").GetComponent<Text>();
		rcRef.currentConfirmIcon = rcRef.typePageTrans.Find("CurrentRelic/ConfirmIcon").GetComponent<Image>();
		rcRef.currentCancelIcon  = rcRef.typePageTrans.Find("CurrentRelic/CancelIcon").GetComponent<Image>();

		rcRef.selectPageTrans = this.transform.Find("SelectionPage");
		rcRef.selectCursor = rcRef.selectPageTrans.Find("Cursor");
		rcRef.selectTypeIcon = rcRef.selectPageTrans.Find("TypeIcon").GetComponent<Image>();
		rcRef.selectTitle = rcRef.selectPageTrans.Find("Title").GetComponent<Text>();
		rcRef.selectRelicTrans = new Transform[relicCountPerPage];
		rcRef.selectRelicUIBase = rcRef.selectPageTrans.GetComponent<PlayerUIBase>();
		rcRef.selectIcons = new Image[relicCountPerPage];
		rcRef.newRelicMarkers = new Image[relicCountPerPage];
		// Expects children named Relic0..Relic23 under "Relics", each with Icon and NewMarker
		// children. Array slot n is grid cell n.
		for(int rIndex=0; rIndex<relicCountPerPage; rIndex++) {
			rcRef.selectRelicTrans[rIndex] = rcRef.selectPageTrans.Find("Relics/Relic" + rIndex);
			rcRef.selectIcons[rIndex] = rcRef.selectRelicTrans[rIndex].Find("Icon").GetComponent<Image>();
			rcRef.newRelicMarkers[rIndex] = rcRef.selectRelicTrans[rIndex].Find("NewMarker").GetComponent<Image>();
		}
		rcRef.selectInfoTitle = rcRef.selectPageTrans.Find("Info/BGImage/Title").GetComponent<Text>();
		rcRef.selectInfoText = rcRef.selectPageTrans.Find("Info/BGImage/Text").GetComponent<Text>();
		rcRef.selectConfirmIcon = rcRef.selectPageTrans.Find("Info/BGImage/ConfirmIcon").GetComponent<Image>();
		rcRef.selectCancelIcon = rcRef.selectPageTrans.Find("Info/BGImage/CancelIcon").GetComponent<Image>();
		rcRef.selectCounterText = rcRef.selectPageTrans.Find("TypeCount").GetComponent<Text>();
		rcRef.selectMoreObj = rcRef.selectPageTrans.Find("MoreText").gameObject;
		rcRef.selectMoreText = rcRef.selectMoreObj.GetComponent<Text>();

		rcRef.relicSelectTrans = (RectTransform)this.transform.Find("RelicSelectIcon");
		rcRef.relicSelectIcon = rcRef.relicSelectTrans.Find("Icon").GetComponent<Image>();

		// Texts filled in from code are registered with an empty key. The fixed labels below are
		// registered with their UI text keys.
		TextManager.AddUIRef(string.Empty, rcRef.currentText, true);
		TextManager.AddUIRef(string.Empty, rcRef.selectTitle, true);
		TextManager.AddUIRef(string.Empty, rcRef.selectInfoTitle, true);
		TextManager.AddUIRef(string.Empty, rcRef.selectInfoText, true);
		TextManager.AddUIRef(string.Empty, rcRef.selectCounterText, true);
		TextManager.AddUIRef("spellBookUI-more", rcRef.selectMoreObj.GetComponent<Text>(), true);
		TextManager.AddUIRef("relicChestUI-typeSelect", rcRef.typePageTrans.Find("CurrentRelic/ConfirmText").GetComponent<Text>(), true);
		TextManager.AddUIRef("relicChestUI-typeCancel", rcRef.typePageTrans.Find("CurrentRelic/CancelText").GetComponent<Text>(), true);
		TextManager.AddUIRef("relicChestUI-selectionSelect", rcRef.selectPageTrans.Find("Info/BGImage/ConfirmText").GetComponent<Text>(), true);
		TextManager.AddUIRef("relicChestUI-selectionCancel", rcRef.selectPageTrans.Find("Info/BGImage/CancelText").GetComponent<Text>(), true);
		// The two info texts are also added to TextManager's relic chest list and filled from the
		// dictionary right away.
		TextManager.RelicChestUITextRefs.Add(TextManager.GetUITextRef(rcRef.selectInfoTitle));
		TextManager.RelicChestUITextRefs.Add(TextManager.GetUITextRef(rcRef.selectInfoText));
		TextManager.SetUITextFromDict(rcRef.selectInfoTitle);
		TextManager.SetUITextFromDict(rcRef.selectInfoText);
	}


	void Start () {
		// Starts closed. currentPlayer is still null here, so Deactivate only clears the state
		// flags.
		Deactivate();
	}

	// Update is called once per frame
	void Update () {
		// Does nothing while closed or while the game is paused.
		if(!isActive || GameUI.pauseMenu.paused) { return; }

		//check position
		if(currentPlayer == null || Vector2.Distance(currentPlayer.transform.position, activationPosition) > maxDistance) {
			// Resetting to the type page before Deactivate leaves the selection page toggled off
			// for the next opening.
			SetFocus(RCFocus.TypePage, true);
			Deactivate();
			return;
		}

		//locked
		if(PlayerUIBase.GetLock("RelicChestUI" + currentPlayer.playerID)) { return; }

		// Navigation runs before the button checks, so a move and a confirm in the same frame act
		// on the updated index.
		HandleNavigation();

		// Confirm fires on press and Cancel on release. The pulse only advances on frames with
		// neither.
		if(inputDev.GetButtonDown("Confirm")) {
			ConfirmSelected();
		} else if(inputDev.GetButtonUp("Cancel")) {
			CancelSelected();
		} else {
			HandleMorePulse();
		}
	}


	/// <summary>
	/// A null player is ignored. The indices are reset so every session starts on the Offense
	/// drawer, page 0, first cell.
	/// </summary>
	public void Activate(Player givenPlayer, Vector2 givenPosition) {
		if(givenPlayer == null) { return; }
		gameObject.SetActive(true);
		currentPlayer = givenPlayer;
		inputDev = givenPlayer.inputDevice;
		LoadPlayerRelics();
		currentID = null;
		currentTypeIndex = 0;
		currentSelectionIndex = 0;
		currentPage = 0;
		currentCategory = Item.Category.Offense;
		// Both page UIBases share this group ID, and Update checks a lock under the same string
		// before taking input.
		rcRef.typeUIBase.transitionGroupID = "RelicChestUI" + givenPlayer.playerID;
		rcRef.selectRelicUIBase.transitionGroupID = "RelicChestUI" + givenPlayer.playerID;
		isActive = true;
		SetFocus(RCFocus.TypePage, true);
		GameUI.ToggleLowerHud(false, currentPlayer.playerID);
		// Stored after SetFocus, so it only has to be set before the next Update distance check.
		activationPosition = givenPosition;
	}

	public void Deactivate() {
		// Cleanup that needs a player is skipped when none is bound, as on the first Start call.
		if(currentPlayer != null) {
			// Announces the relic chosen this session, if any, before control goes back to the
			// player's default state.
			if(currentID != null) {
				currentPlayer.newItemNoticeUI.Display(TextManager.GetItemName(currentID), IconManager.GetItemIcon(currentID));
				SoundManager.PlayAudio("Powerup");
			}
			currentPlayer.fsm.ChangeState(currentPlayer.fsm.defaultStateName);
			GameUI.ToggleLowerHud(true, currentPlayer.playerID);
			rcRef.typeUIBase.Toggle(false);
		}
		currentPlayer = null;
		inputDev = null;
		isActive = false;
	}

	private void LoadPlayerRelics() {
		// Rebuilt on every Activate so the counts reflect the current unlock state. Cursed items
		// and combine-only items are left out, except PlayerWinItem.
		categoryInfoDict.Clear();
		categoryInfoDict[Item.Category.Offense] = new CategoryInfo();
		categoryInfoDict[Item.Category.Defense] = new CategoryInfo();
		categoryInfoDict[Item.Category.Misc] = new CategoryInfo();
		foreach(Item item in LootManager.completeItemDict.Values) {
			if(item.isCursed || (item.combineOnly && item.ID != PlayerWinItem.staticID)) { continue;	}
			categoryInfoDict[item.category].idList.Add(item.ID);
			if(Item.IsUnlocked(item.ID)) { categoryInfoDict[item.category].unlockedCount++; }
		}
	}

	private string GetCountString(Item.Category givenCat) {
		// For example, 5 unlocked out of 12 listed gives "5/12".
		return categoryInfoDict[givenCat].unlockedCount + "/" + categoryInfoDict[givenCat].idList.Count;
	}

	/// <summary>
	/// Shows the designated relic and sets up each drawer with its counter. When animMode is true,
	/// the new-item markers on the drawers are left as they are.
	/// </summary>
	public void LoadTypePage(bool animMode = false) {
		rcRef.currentIcon.sprite = IconManager.GetItemIcon(currentPlayer.designatedItemID);
		rcRef.currentText.text = TextManager.GetItemName(currentPlayer.designatedItemID);
		foreach(KeyValuePair<Item.Category, RelicChestUIDrawer> entry in rcRef.drawerDict) {
			entry.Value.Initialize(entry.Key, GetCountString(entry.Key));
			if(entry.Key == currentCategory) {
				entry.Value.Open(1, true);
			} else {
				entry.Value.Close(1, true);
			}
			if(!animMode) { entry.Value.newCatMarker.enabled = Player.newItems[entry.Key].Count > 0; }
		}
		rcRef.currentConfirmIcon.sprite = GameUI.GetInputSprite(currentPlayer.inputDevice.inputScheme, "Confirm");
		rcRef.currentCancelIcon.sprite = GameUI.GetInputSprite(currentPlayer.inputDevice.inputScheme, "Cancel");
	}

	public void LoadSelectionPage() {
		// Integer division happens before FloorToInt. For 50 relics, (50-1)/24 = 2, giving pages
		// 0..2. Page 2 starts at 48 and shows min(50-48, 24) = 2 icons.
		currentSelectionList = categoryInfoDict[currentCategory].idList;
		currentSelectionListCount = currentSelectionList.Count;
		maxPageCount = Mathf.FloorToInt((currentSelectionListCount-1) / relicCountPerPage);
		currentStartIndex = relicCountPerPage*currentPage;
		currentRelicsOnPageCount = Mathf.Min(currentSelectionListCount - currentStartIndex, relicCountPerPage);
		// Cells past the end of the list are hidden. Locked relics get the icon for an empty ID
		// instead of their own.
		for(int relicIndex = 0; relicIndex < relicCountPerPage; relicIndex++) {
			if(relicIndex < currentRelicsOnPageCount) {
				rcRef.selectRelicTrans[relicIndex].gameObject.SetActive(true);
				rcRef.selectIcons[relicIndex].sprite = IconManager.GetItemIcon((Item.IsUnlocked(currentSelectionList[relicIndex + currentStartIndex]) ? currentSelectionList[relicIndex + currentStartIndex] : "" ));
				if(Player.newItems[currentCategory].Contains(currentSelectionList[relicIndex + currentStartIndex])) {
					rcRef.newRelicMarkers[relicIndex].enabled = true;
				} else {
					rcRef.newRelicMarkers[relicIndex].enabled = false;
				}
			} else {
				rcRef.selectRelicTrans[relicIndex].gameObject.SetActive(false);
			}
		}
		rcRef.selectTitle.text = TextManager.GetUIText("relicChestUI-type" + currentCategory.ToString());
		rcRef.selectCounterText.text = GetCountString(currentCategory);
		rcRef.selectTypeIcon.sprite = typeSprites[(int)currentCategory];
		rcRef.selectConfirmIcon.sprite = GameUI.GetInputSprite(currentPlayer.inputDevice.inputScheme, "Confirm");
		rcRef.selectCancelIcon.sprite = GameUI.GetInputSprite(currentPlayer.inputDevice.inputScheme, "Cancel");
		// The "more" label shows only when a later page exists. HandleMorePulse skips its work
		// while the label is hidden.
		if(currentPage == maxPageCount) {
			rcRef.selectMoreObj.SetActive(false);
		} else {
			rcRef.selectMoreObj.SetActive(true);
		}
		// An index beyond the new page's last icon falls back to 0. This happens after a page turn
		// onto a shorter final page.
		if(currentRelicsOnPageCount-1 < currentSelectionIndex) {
			currentSelectionIndex = 0;
		}
		currentSelectionIndex = Mathf.Min(currentRelicsOnPageCount-1, currentSelectionIndex);
		LoadSelectionItemInfo(currentSelectionList[currentStartIndex + currentSelectionIndex]);
	}

	/// <summary>
	/// Fades the "more" text between the two colours over each 1.25s run of the timer. The
	/// direction flips each time the timer stops.
	/// </summary>
	public void HandleMorePulse() {
		if(!rcRef.selectMoreObj.activeSelf) { return; }
		if(morePulseTimer == null) { morePulseTimer = new ChaosQuickStopwatch(1.25f); }
		if(morePulseTimer.IsRunning) {
			if(pulseBright) {
				rcRef.selectMoreText.color = Color.Lerp(textColorDim, textColorBright, morePulseTimer.TimePercentage);
			} else {
				rcRef.selectMoreText.color = Color.Lerp(textColorBright, textColorDim, morePulseTimer.TimePercentage);
			}
		} else {
			pulseBright = !pulseBright;
			morePulseTimer.IsRunning = true;
		}
	}


	//handling navigation

	public void HandleNavigation() {
		// A type-page move back to a different drawer resets the page and grid position, so the
		// next category opens at its first relic.
		switch(currentFocus) {
			case RCFocus.TypePage:
				//handle icon selection
				previousTypeIndex = currentTypeIndex;
				currentTypeIndex = GetNavigationIndex(currentTypeIndex, categoryCount, 1, Globals.GetInputDirection(inputDev.GetMoveVector()));
				if(previousTypeIndex != currentTypeIndex) {
					currentSelectionIndex = 0;
					currentPage = 0;
				}
				break;
			case RCFocus.SelectionPage:
				//handle icon selection
				tempIndex = GetNavigationIndex(currentSelectionIndex, relicRowCount, relicColCount, Globals.GetInputDirection(inputDev.GetMoveVector()));

				// Moves onto cells past the page's last relic are refused, and the cursor stays
				// where it was.
				if(tempIndex != ignoreNavIndexVal) {
					if(tempIndex >= currentRelicsOnPageCount) {
						tempIndex = currentSelectionIndex;
					}

					if(tempIndex != currentSelectionIndex) {
						currentSelectionIndex = tempIndex;
						LoadSelectionItemInfo(currentSelectionList[currentStartIndex + currentSelectionIndex]);
					}
				}
				// The counter is shown 1-based. Page 0 of pages 0..2 reads "(1/3)".
				rcRef.selectMoreText.text = TextManager.GetUIText("spellBookUI-more") + " (" + (currentPage+1) + "/" + (maxPageCount+1) + ")";
				break;
			default:
				break;
		}
		// Runs every frame. It updates drawer states or the cursor position whether or not the
		// index changed.
		SetCursorPosition();
	}

	/// <summary>
	/// Locked relics show generic locked text in place of their name and description.
	/// </summary>
	private void LoadSelectionItemInfo(string itemID) {
		if(Item.IsUnlocked(itemID)) {
			rcRef.selectInfoTitle.text = TextManager.GetItemName(itemID);
			rcRef.selectInfoText.text = TextManager.GetItemDescription(itemID);
		} else {
			rcRef.selectInfoTitle.text = TextManager.GetUIText("relicChestUI-selectionLockedTitle");
			rcRef.selectInfoText.text = TextManager.GetUIText("relicChestUI-selectionLockedText");
		}
	}

	/// <summary>
	/// On the type page, the drawer for currentCategory is opened and the rest are closed. On the
	/// selection page, the cursor, which SetFocus hides, is re-enabled and moved onto the selected
	/// icon.
	/// </summary>
	public void SetCursorPosition() {

		switch(currentFocus) {
			case RCFocus.TypePage:
				//close current then open new
				switch(currentTypeIndex) {
					case 0:
						currentCategory = Item.Category.Offense;
						break;
					case 1:
						currentCategory = Item.Category.Defense;
						break;
					case 2:
						currentCategory = Item.Category.Misc;
						break;
					default:
						break;
				}
				foreach(KeyValuePair<Item.Category, RelicChestUIDrawer> entry in rcRef.drawerDict) {
					if(entry.Key == currentCategory) {
						entry.Value.Open(0, false);
					} else {
						entry.Value.Close(0, false);
					}
					
				}
				break;
			case RCFocus.SelectionPage:
				rcRef.selectCursor.gameObject.SetActive(true);
				rcRef.selectCursor.transform.position = rcRef.selectIcons[currentSelectionIndex].transform.position;
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Confirm on the type page builds the selection page for currentCategory and then switches
	/// focus. It only returns to the type page when AssignPlayerItem succeeds.
	/// </summary>
	public void ConfirmSelected() {
		switch(currentFocus) {
			case RCFocus.TypePage:
				LoadSelectionPage();
				SetFocus(RCFocus.SelectionPage);
				break;
			case RCFocus.SelectionPage:
				if(AssignPlayerItem()) {
					SetFocus(RCFocus.TypePage, false, true);
					SoundManager.PlayAudio("WoodPickUp");
				}
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// Cancel steps back one level: from selection to type page, or from the type page out of the
	/// menu.
	/// </summary>
	public void CancelSelected() {
		switch(currentFocus) {
			case RCFocus.TypePage:
				Deactivate();
				break;
			case RCFocus.SelectionPage:
				SetFocus(RCFocus.TypePage);
				break;
			default:
				break;
		}
	}

	/// <summary>
	/// activateCall reopens the type page with the first toggle flag and a full reload.
	/// relicSelected starts the fly-in path. The plain case reloads after an ordinary toggle. Every
	/// path hides the selection cursor.
	/// </summary>
	public void SetFocus(RCFocus givenFocus, bool activateCall = false, bool relicSelected = false) {
		switch(givenFocus) {
			case RCFocus.TypePage:
				currentFocus = givenFocus;
				if(activateCall) {
					rcRef.typeUIBase.Toggle(true, true);
					LoadTypePage();
				} else if(relicSelected) {
					// The floating icon starts at the grid cursor, offset by (-12, -12) in
					// anchored units. The real icon, background and drawers stay hidden until the
					// animation finishes.
					rcRef.relicSelectTrans.position = rcRef.selectCursor.position;
					rcRef.relicSelectTrans.anchoredPosition += new Vector2(-12, -12);
					rcRef.relicSelectIcon.sprite = IconManager.GetItemIcon(currentPlayer.designatedItemID);

					rcRef.relicSelectTrans.gameObject.SetActive(true);
					rcRef.currentIcon.enabled = false;
					rcRef.typeBG.enabled = false;
					rcRef.offenseDrawer.Show(false);
					rcRef.defenseDrawer.Show(false);
					rcRef.miscDrawer.Show(false);

					// The callback is added before Toggle so that it fires when the type page's
					// toggle transition ends.
					rcRef.typeUIBase.toggleEndEventHandlers += RelicSelectCallback;
					rcRef.typeUIBase.Toggle(true);
				} else {
					rcRef.typeUIBase.Toggle(true);
					LoadTypePage();
				}
				rcRef.selectRelicUIBase.Toggle(false);
				break;
			case RCFocus.SelectionPage:
				SoundManager.PlayAudio("RelicChestOpenFull");
				currentFocus = givenFocus;
				rcRef.typeUIBase.Toggle(false, true);
				rcRef.selectRelicUIBase.Toggle(true, true);
				break;
			default:
				break;
		}
		rcRef.selectCursor.gameObject.SetActive(false);
	}

	/// <summary>
	/// Called by the UIBase event. It starts the coroutine by name.
	/// </summary>
	private void RelicSelectCallback() {
		StartCoroutine("PlayRelicSelectAnim");
	}

	private IEnumerator PlayRelicSelectAnim() {
		// Unsubscribes first, so the animation runs once per selection rather than on every later
		// toggle.
		rcRef.typeUIBase.toggleEndEventHandlers -= RelicSelectCallback;
		LoadTypePage(true);
		rcRef.relicSelectTrans.gameObject.SetActive(true);
		ChaosQuickStopwatch relicSelectTimer = new ChaosQuickStopwatch(0.15f);
		relicSelectTimer.IsRunning = true;
		Vector2 startPos = rcRef.relicSelectTrans.anchoredPosition;
		Vector2 targetPos = new Vector2(22, -226);
		// Moves the icon linearly from the cursor to the fixed target over 0.15s, one step per
		// frame. Afterwards it restores the hidden elements and plays the type page's
		// "RelicSelected" state from its start.
		while(relicSelectTimer.IsRunning) {
			rcRef.relicSelectTrans.anchoredPosition = Vector2.Lerp(startPos, targetPos, relicSelectTimer.TimePercentage);
			yield return null;
		}
		rcRef.typeBG.enabled = true;
		rcRef.offenseDrawer.Show(true);
		rcRef.defenseDrawer.Show(true);
		rcRef.miscDrawer.Show(true);
		rcRef.relicSelectTrans.gameObject.SetActive(false);
		rcRef.currentIcon.enabled = true;
		rcRef.typePageAnim.Play("RelicSelected", -1, 0);
		SoundManager.PlayAudio("Equip");
	}

	/// <summary>
	/// Uses the same list offset as the grid: page 1, cell 3 reads list index 27. The old
	/// designated item is removed from the inventory before the new one is given, and the result is
	/// saved.
	/// </summary>
	public bool AssignPlayerItem() {
		string itemID = currentSelectionList[currentStartIndex + currentSelectionIndex];
		if(Item.IsUnlocked(itemID)) {
			currentPlayer.inventory.RemoveItem(currentPlayer.designatedItemID, false, false);
			currentPlayer.designatedItemID = itemID;
			currentPlayer.GiveDesignatedItem(itemID);
			GameDataManager.Save(true, true);
			currentPlayer.health.RestoreHealth(9999);
			currentID = itemID;
			return true;
		} else {
			// A locked relic only plays an error sound. Returning false keeps focus on the
			// selection page.
			SoundManager.PlayAudio("MenuError");
			return false;
		}
	}

	/// <summary>
	/// Treats the index as row-major in a rows × cols grid. On the selection grid, Up from 8 gives
	/// 2, and Down is allowed below 18. The type page passes 3 × 1, so Left and Right never move
	/// it.
	/// </summary>
	private int GetNavigationIndex(int givenIndex, int givenRowCount, int givenColCount, InputDirection givenInputDir) {
		// Releasing the stick re-arms the longer initial delay and stops both timers.
		if(givenInputDir == InputDirection.None) { 
			initNavDelayReset = true;
			navTimer.IsRunning = false;
			autoNavTimer.IsRunning = false;
			return givenIndex; 
		} else {
			if(navTimer.IsRunning || autoNavTimer.IsRunning) { return givenIndex; }
		}
		int nextIndex = givenIndex;
		if(givenInputDir == InputDirection.Up) {
			if(givenIndex >= givenColCount) { 
				nextIndex = givenIndex - givenColCount;
			} 
		} else if(givenInputDir == InputDirection.Down) {
			if(givenIndex < (givenRowCount-1)*givenColCount) { 
				nextIndex = givenIndex + givenColCount;
			} 
		} else if(givenInputDir == InputDirection.Left) {
			// Left from column 0 turns back a page and lands in the last column of the same row (6
			// → 11). Right from column 5 turns forward a page and lands in column 0 (11 → 6). Both
			// reload the page first.
			if((givenIndex+givenColCount)%givenColCount != 0) { 
				nextIndex = givenIndex - 1;
			} else if(currentFocus == RCFocus.SelectionPage && currentPage > 0) {
				currentPage--;
				LoadSelectionPage();
				nextIndex = givenIndex + givenColCount - 1;
			}
		} else if(givenInputDir == InputDirection.Right) {
			if(givenInputDir == InputDirection.Right && (givenIndex+givenColCount)%givenColCount != givenColCount-1) {
				nextIndex = givenIndex + 1;
			} else if(currentFocus == RCFocus.SelectionPage && currentPage < maxPageCount) {
				currentPage++;
				LoadSelectionPage();
				nextIndex = givenIndex - givenColCount + 1;
			} 
		}
		// Only an actual move plays a sound and starts a timer. The first move uses the
		// initial-delay timer and later held moves use the repeat timer.
		if(nextIndex != givenIndex) {
			if(currentFocus == RCFocus.SelectionPage) {
				SoundManager.PlayAudio("MenuMove");
			} else {
				SoundManager.PlayAudio("RelicChestOpen");
			}
			if(initNavDelayReset) {
				initNavDelayReset = false;
				navTimer.IsRunning = true;
			} else {
				autoNavTimer.IsRunning = true;
			}
		}
		return nextIndex;
	}
}
