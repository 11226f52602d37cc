/*
 * Drives one drawer of a relic chest menu for a single item category. Awake finds the child text,
 * icon, counter, marker and handle graphics; Initialize fills them for a category and count
 * string; Show toggles their visibility; and Open, Close and Toggle play the matching animator
 * state while tracking an opened flag. Initialize must follow Awake, and Show relies on Initialize
 * having set the category.
 */
using UnityEngine;
using UnityEngine.UI;

public class RelicChestUIDrawer : MonoBehaviour
{
	private void Awake()
	{
		this.anim = base.GetComponent<Animator>();
		Transform transform = base.transform.Find("InternalItems");
		this.typeText = transform.Find("Text").GetComponent<Text>();
		this.typeIcon = transform.Find("Icon").GetComponent<Image>();
		this.typeCounter = transform.Find("Count").GetComponent<Text>();
		this.newCatMarker = transform.Find("NewMarker").GetComponent<Image>();
		this.leftHandle = transform.Find("LeftHandle").GetComponent<Image>();
		this.rightHandle = transform.Find("RightHandle").GetComponent<Image>();
		this.bgImage = base.GetComponent<Image>();
		// Registered with empty keys here; Initialize registers typeText again with a category
		// key.
		TextManager.AddUIRef(string.Empty, this.typeText, true);
		TextManager.AddUIRef(string.Empty, this.typeCounter, true);
	}

	public void Initialize(Item.Category itemCat, string countStr = "0/0")
	{
		this.category = itemCat;
		// The category's integer value indexes iconSprites, so the array order must match the enum
		// order.
		this.typeIcon.sprite = this.iconSprites[(int)itemCat];
		string refKey = string.Empty;
		// A category other than these three leaves the key empty.
		switch (itemCat)
		{
		case Item.Category.Offense:
			refKey = "relicChestUI-typeOffense";
			break;
		case Item.Category.Defense:
			refKey = "relicChestUI-typeDefense";
			break;
		case Item.Category.Misc:
			refKey = "relicChestUI-typeMisc";
			break;
		}
		TextManager.AddUIRef(refKey, this.typeText, true);
		this.typeCounter.text = countStr;
	}

	public void Show(bool visible = true)
	{
		this.typeText.enabled = visible;
		this.typeIcon.enabled = visible;
		this.typeCounter.enabled = visible;
		// The new marker appears only when shown and Player.newItems holds at least one item for
		// this category.
		this.newCatMarker.enabled = (visible && Player.newItems[this.category].Count > 0);
		this.leftHandle.enabled = visible;
		this.rightHandle.enabled = visible;
		this.bgImage.enabled = visible;
	}

	public void Toggle()
	{
		if (this.opened)
		{
			this.Close(0f, false);
		}
		else
		{
			this.Open(0f, false);
		}
	}

	/// <summary>
	/// Without forcePlay, repeated opens are ignored; with it, the clip restarts at normalizedTime
	/// on any layer.
	/// </summary>
	public void Open(float normalizedTime = 0f, bool forcePlay = false)
	{
		if (!forcePlay && this.opened)
		{
			return;
		}
		this.opened = true;
		this.anim.Play("Open", -1, normalizedTime);
	}

	public void Close(float normalizedTime = 0f, bool forcePlay = false)
	{
		if (!forcePlay && !this.opened)
		{
			return;
		}
		this.opened = false;
		this.anim.Play("Close", -1, normalizedTime);
	}

	private bool opened;

	private Text typeText;

	private Image typeIcon;

	private Text typeCounter;

	private Animator anim;

	private Image leftHandle;

	private Image rightHandle;

	private Image bgImage;

	public Image newCatMarker;

	private Item.Category category;

	public Sprite[] iconSprites;
}
