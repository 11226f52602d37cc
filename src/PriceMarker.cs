using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The price tag shown under a store item: a Text with the cost ("x" once sold) and a gold or
/// platinum coin icon. Its sprites are depth-sorted through their SortSpriteLayer components.
/// </summary>
public class PriceMarker : MonoBehaviour
{
    private Text priceText;
    private GameObject goldIcon;
    private GameObject platinumIcon;
    private bool platinumMarker;
    private bool refsFound;

    void Awake()
    {
        FindRefs();
    }

    private void FindRefs()
    {
        if (refsFound)
        {
            return;
        }
        refsFound = true;

        priceText = GetComponentInChildren<Text>(true);
        Transform icon = transform.Find("GoldIcon");
        goldIcon = icon != null ? icon.gameObject : null;
        icon = transform.Find("PlatinumIcon");
        platinumIcon = icon != null ? icon.gameObject : null;
        ApplyIcon();
    }

    /// <summary>
    /// True shows the platinum icon in place of the gold one.
    /// </summary>
    public bool PlatinumMarker
    {
        get { return platinumMarker; }
        set
        {
            FindRefs();
            platinumMarker = value;
            ApplyIcon();
        }
    }

    private void ApplyIcon()
    {
        if (goldIcon != null)
        {
            goldIcon.SetActive(!platinumMarker);
        }
        if (platinumIcon != null)
        {
            platinumIcon.SetActive(platinumMarker);
        }
    }

    public void SetText(string givenText)
    {
        FindRefs();
        if (priceText != null)
        {
            priceText.text = givenText;
        }
    }

    public string GetText()
    {
        FindRefs();
        return priceText != null ? priceText.text : string.Empty;
    }

    /// <summary>
    /// The marker stands yOffset below its item; sorting it by the height minus that offset makes
    /// it draw as if it stood at the item's own height.
    /// </summary>
    public void OffsetSortValue(float yOffset)
    {
        foreach (SortSpriteLayer sorter in GetComponentsInChildren<SortSpriteLayer>(true))
        {
            sorter.yValueOffset = -yOffset;
            sorter.Sort();
        }
    }
}
