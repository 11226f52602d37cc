using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The relic panel of the player menu, under the equip panel. Its slots are the children
/// Items/Item0, Items/Item1 and so on (a gap in the numbering ends the scan), laid out in rows of
/// columnCount, the same width as the equip bar, so a column index carries over when focus moves
/// between the two. Moving up from the top row hands focus back to the equip panel.
/// </summary>
public class InventoryMenu : MonoBehaviour
{
    public const int columnCount = 6;

    [HideInInspector] public Player player;
    [HideInInspector] public LowerHUD parentHUD;
    [HideInInspector] public EquipMenu equipMenu;
    [HideInInspector] public OutfitMenu outfitMenu;
    [HideInInspector] public Text infoText;

    private Image[] itemIcons;
    private GameObject selectionObj;
    private readonly List<string> itemIDs = new List<string>();
    private int navigationIndex;
    private Vector2 navVector;
    private bool inputReceived;
    private bool refsFound;

    private bool hasFocus;
    public bool HasFocus { get { return hasFocus; } }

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

        List<Image> icons = new List<Image>();
        int loopNum = 0;
        Transform slot = transform.Find("Items/Item" + loopNum);
        while (slot != null)
        {
            Image icon = slot.GetComponent<Image>();
            if (icon != null)
            {
                icons.Add(icon);
            }
            loopNum++;
            slot = transform.Find("Items/Item" + loopNum);
        }
        itemIcons = icons.ToArray();

        Transform selection = transform.Find("SelectionBorder");
        selectionObj = selection != null ? selection.gameObject : null;
        if (selectionObj != null)
        {
            selectionObj.SetActive(false);
        }
    }

    public void LoadMenu(Player p)
    {
        FindRefs();
        player = p;
        itemIDs.Clear();
        if (player != null && player.inventory != null && player.inventory.itemDict != null)
        {
            itemIDs.AddRange(player.inventory.itemDict.Keys);
        }

        for (int i = 0; i < itemIcons.Length; i++)
        {
            bool filled = i < itemIDs.Count;
            itemIcons[i].gameObject.SetActive(filled);
            if (filled)
            {
                itemIcons[i].sprite = IconManager.GetItemIcon(itemIDs[i]);
            }
        }
        navigationIndex = 0;
        gameObject.SetActive(true);
    }

    public void ExitMenu()
    {
        hasFocus = false;
        if (selectionObj != null)
        {
            selectionObj.SetActive(false);
        }
        player = null;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// incIndex is the equip slot the cursor comes from (-1 keeps the current slot); it lands in
    /// the same column of the top row. With no relic held the focus goes straight back up.
    /// </summary>
    public void SetFocus(bool status, int incIndex = -1)
    {
        FindRefs();
        hasFocus = status;
        if (selectionObj != null)
        {
            selectionObj.SetActive(status && SlotCount > 0);
        }
        if (!status)
        {
            return;
        }

        if (SlotCount == 0)
        {
            if (infoText != null)
            {
                infoText.text = string.Empty;
            }
            return;
        }

        if (incIndex > -1)
        {
            navigationIndex = incIndex % columnCount;
        }
        navigationIndex = Mathf.Clamp(navigationIndex, 0, SlotCount - 1);
        SelectSlot(navigationIndex);
        // Treats the stick as already pushed, as the equip panel does, so a held push does not
        // move the cursor on the frame focus arrives.
        inputReceived = true;
    }

    private int SlotCount { get { return Mathf.Min(itemIDs.Count, itemIcons == null ? 0 : itemIcons.Length); } }

    private void SelectSlot(int index)
    {
        navigationIndex = index;
        if (selectionObj != null)
        {
            selectionObj.transform.position = itemIcons[index].transform.position;
        }
        if (infoText != null && player != null)
        {
            string itemID = itemIDs[index];
            infoText.text = "[<color=#FFCC00>" + TextManager.GetItemName(itemID) + "</color>]\n" + TextManager.GetItemDescription(itemID, player.playerID);
        }
    }

    void Update()
    {
        if (player == null || !hasFocus)
        {
            return;
        }
        HandleNavigation();
    }

    private void HandleNavigation()
    {
        navVector = player.inputDevice.GetMoveVector();
        // Same hysteresis as the equip panel: a push counts above 0.3 and re-arms below 0.2.
        if (inputReceived && navVector.magnitude < 0.2f)
        {
            inputReceived = false;
            return;
        }
        if (inputReceived || navVector.magnitude <= 0.3f)
        {
            return;
        }
        inputReceived = true;
        SoundManager.PlayAudio("MenuMove");

        int count = SlotCount;
        if (count == 0)
        {
            GiveFocusToEquipMenu();
            return;
        }

        int row = navigationIndex / columnCount;
        int column = navigationIndex % columnCount;
        if (Mathf.Abs(navVector.x) > Mathf.Abs(navVector.y))
        {
            // Left and right wrap within the row.
            int rowStart = row * columnCount;
            int rowLength = Mathf.Min(columnCount, count - rowStart);
            column = (column + (navVector.x > 0 ? 1 : -1) + rowLength) % rowLength;
            SelectSlot(rowStart + column);
        }
        else if (navVector.y > 0)
        {
            if (row == 0)
            {
                GiveFocusToEquipMenu();
                return;
            }
            SelectSlot(navigationIndex - columnCount);
        }
        else
        {
            int below = navigationIndex + columnCount;
            if (below < count)
            {
                SelectSlot(below);
            }
            else if ((count - 1) / columnCount > row)
            {
                // The last row may be shorter: fall back to its last slot.
                SelectSlot(count - 1);
            }
        }
    }

    private void GiveFocusToEquipMenu()
    {
        SetFocus(false);
        if (outfitMenu != null)
        {
            outfitMenu.SetFocus(false);
        }
        if (equipMenu != null)
        {
            equipMenu.SetFocus(true, navigationIndex % columnCount);
        }
    }
}
