/*
 * Shows up to twelve item icons per player in a status bar, each tinted by its Disabled, Ready or
 * Active state. The static UpdateItem and RemoveItem find a player's ItemWindow through
 * PlayerStatusBar.ItemWindows and pass the call on to it. The window keeps a dictionary from item
 * ID to ItemInfo and a fixed array of twelve ItemObj slots bound to the child objects Icon0 to
 * Icon11. Every change re-runs Rearrange, which fills the slots with the dictionary's entries in
 * order and clears the rest.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ItemStatusBar : MonoBehaviour {
	private static GameObject prefab;
	/// <summary>
	/// Loads the prefab on first access and caches it; a null result is not cached, so the next
	/// access tries the load again.
	/// </summary>
	public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/UI/ItemStatusBar.prefab")); } }

	public enum ItemState {
		Disabled,
		Ready,
		Active
	}

	private static readonly Color disabledColor = new Color(0.4F, 0.4F, 0.4F, 0.7F);
	private static readonly Color readyColor = new Color(1F, 1F, 1F, 0.8F);

	private static readonly Color activeBGColor = new Color32(208, 247, 255, 102);
	private static readonly Color activeBorderColor = new Color32(219, 249, 255, 115);

	private static readonly Color defaultBorderColor = new Color32(109, 109, 109, 80);
	private static readonly Color defaultBGColor = new Color(0F, 0F, 0F, 0.31F);

	public Sprite defaultBG;
	public Sprite activeBG;

	private const int maxItemCount = 12;

	public ItemWindow itemWindow;
	public int playerID = -1;

	private void Awake() {
		// The window binds its slots to this object's Icon children as soon as the bar wakes.
		itemWindow = new ItemWindow(transform, this);
	}

	public static void UpdateItem(int playerID, string givenID, ItemState givenState) {
		PlayerStatusBar.ItemWindows[playerID].UpdateItem(givenID, givenState);
	}

	public static void RemoveItem(int playerID, string givenID) {
		PlayerStatusBar.ItemWindows[playerID].RemoveItem(givenID);
	}

	public class ItemWindow {
		public class ItemObj {
			public ItemState itemState;
			public GameObject obj;
			public Image iconImage;
			public Image iconBG;
			public Image iconBorder;
			public ItemStatusBar parentItemStatusBar;

			public ItemObj(GameObject givenObj, Image givenImg, Image givenIconBG, Image givenIconBorder, ItemStatusBar parentBar) {
				itemState = ItemState.Disabled;
				obj = givenObj;
				iconImage = givenImg;
				iconBG = givenIconBG;
				iconBorder = givenIconBorder;
				parentItemStatusBar = parentBar;
			}

			public void Clear() {
				itemState = ItemState.Disabled;
				if(iconImage != null) {
					iconImage.sprite = null;
				}
				if(obj != null) {
					obj.SetActive(false);
				}
			}

			/// <summary>
			/// A null sprite keeps the icon already shown. Disabled and Ready differ only in the
			/// icon tint, while Active also swaps in activeBG and the lighter border and background
			/// colors.
			/// </summary>
			public void SetObjVars(ItemState givenState, Sprite givenSprite = null) {
				if(obj == null) {
					return;
				}
				if(!obj.activeSelf) {
					obj.SetActive(true);
				}
				if(givenSprite != null) {
					iconImage.sprite = givenSprite;
				}
				switch(givenState) {
					case ItemState.Disabled:
						iconImage.color = disabledColor;
						iconBG.sprite = parentItemStatusBar.defaultBG;
						iconBG.color = defaultBGColor;
						iconBorder.color = defaultBorderColor;
						break;
					case ItemState.Ready:
						iconImage.color = readyColor;
						iconBG.sprite = parentItemStatusBar.defaultBG;
						iconBG.color = defaultBGColor;
						iconBorder.color = defaultBorderColor;
						break;
					case ItemState.Active:
						iconImage.color = readyColor;
						iconBG.sprite = parentItemStatusBar.activeBG;
						iconBG.color = activeBGColor;
						iconBorder.color = activeBorderColor;
						break;
				}
			}
		}
		public class ItemInfo {
			public string itemID = string.Empty;
			/// <summary>
			/// Slot position last given to this item by Rearrange.
			/// </summary>
			public int index;
			public ItemState itemState;

			public ItemInfo(string givenID = "", ItemState givenState = ItemState.Disabled) {
				SetInfo(givenID, givenState);
			}

			public void SetInfo(string givenID = "", ItemState givenState = ItemState.Disabled, int givenIndex = 0) {
				itemID = givenID;
				index = givenIndex;
				itemState = givenState;
			}
		}

		public int playerID = -1;
		private Dictionary<string, ItemInfo> itemsDict = new Dictionary<string, ItemInfo>();
		private ItemObj[] itemObjs = new ItemObj[maxItemCount];

		private int ItemsCount { get { return itemsDict.Count; } }

		public ItemWindow(Transform givenTrans, ItemStatusBar parentItemStatusBar) {
			Initialize(givenTrans, parentItemStatusBar);
		}

		public void Initialize(Transform givenTrans, ItemStatusBar parentItemStatusBar) {
			// For player 1 the slots are bound in reverse, so slot 0 is Icon11 and the first item
			// appears at the far end. A new window still has playerID -1 at this point, so this
			// branch only takes effect when Initialize is called again after playerID is set.
			if(playerID == 1) {
				int index = 0;
				for(int i = maxItemCount - 1; i >= 0; --i) {
					itemObjs[index] = new ItemObj(givenTrans.Find("Icon" + i).gameObject, givenTrans.Find("Icon" + i + "/Icon").GetComponent<Image>(), givenTrans.Find("Icon" + i + "/IconBG").GetComponent<Image>(), givenTrans.Find("Icon" + i + "/IconBorder").GetComponent<Image>(), parentItemStatusBar);
					itemObjs[index].Clear();
					++index;
				}
			} else {
				for(int i = 0; i < maxItemCount; ++i) {
					itemObjs[i] = new ItemObj(givenTrans.Find("Icon" + i).gameObject, givenTrans.Find("Icon" + i + "/Icon").GetComponent<Image>(), givenTrans.Find("Icon" + i + "/IconBG").GetComponent<Image>(), givenTrans.Find("Icon" + i + "/IconBorder").GetComponent<Image>(), parentItemStatusBar);
					itemObjs[i].Clear();
				}
			}
			itemsDict.Clear();
		}

		public void UpdateItem(string givenID, ItemState givenState) {
			// An unseen ID is first added as Disabled and shown. If the requested state is also
			// Disabled, the check below returns early, so no sound plays.
			if(!itemsDict.ContainsKey(givenID)) {
				itemsDict[givenID] = new ItemInfo(givenID, ItemState.Disabled);
				Rearrange();
			}
			// Repeating the current state returns without a sound or a new layout.
			if(itemsDict[givenID].itemState == givenState) {
				return;
			}
			itemsDict[givenID].itemState = givenState;
			// The sound plays before the slots are restyled, and only on a real state change.
			switch(givenState) {
				case ItemState.Active:
					SoundManager.PlayAudio("ItemActivate");
					break;
				case ItemState.Ready:
					SoundManager.PlayAudio("ItemReady");
					break;
				case ItemState.Disabled:
					SoundManager.PlayAudio("ItemDeactivate");
					break;
			}
			Rearrange();
		}

		public void RemoveItem(string givenID) {
			// Removing an unknown ID changes nothing in the dictionary, but the slots are still
			// laid out again.
			itemsDict.Remove(givenID);
			Rearrange();
		}

		private void Rearrange() {
			// Slots follow the dictionary's enumeration order, and any entries past the twelfth
			// get no slot.
			string[] keys = itemsDict.Keys.ToArray();
			for(int i = 0; i < maxItemCount; ++i) {
				if(i < keys.Length) {
					itemsDict[keys[i]].index = i;
					// The icon is looked up by item ID on every pass, so each filled slot is
					// refreshed even when its item did not change.
					itemObjs[i].SetObjVars(itemsDict[keys[i]].itemState, IconManager.GetItemIcon(keys[i]));
				} else {
					// Slots past the last item are hidden, which also empties the slot freed by a
					// removal.
					itemObjs[i].Clear();
				}
			}
		}
	}
}
