/*
 * Shows the equipped outfit's name and palette-tinted icon as one panel of a lower HUD, and passes
 * input focus between it and the equip menu. LoadMenu binds a player and shows the panel. SetFocus
 * toggles the selection border and writes the outfit into the shared info text. While focused,
 * Update polls the move stick, and a downward push hands focus to the equip menu; SelectOutfit
 * takes it back. equipMenu, inventoryMenu and infoText must be assigned before any focus change.
 */
using UnityEngine;
using UnityEngine.UI;
public class OutfitMenu : MonoBehaviour
{
    public Player player = null;
    public LowerHUD parentHUD = null;

    private bool hasFocus = false;

    [HideInInspector]
    public EquipMenu equipMenu = null;
    [HideInInspector]
    public InventoryMenu inventoryMenu = null;
    [HideInInspector]
    public Text infoText = null;

    private Vector2 navVector;
    private bool inputReceived = false;
    private GameObject selectionObj = null;
    private Text outfitText = null;
    private Image outfitImage = null;
    void Awake()
    {
        selectionObj = transform.Find("SelectionBorder").gameObject;
        outfitText = transform.Find("OutfitName").GetComponent<Text>();
        TextManager.AddUIRef(string.Empty, outfitText);
        outfitImage = transform.Find("OutfitIcon").GetComponent<Image>();
        // Copying the material gives this icon its own instance, so the _PaletteIndex set in
        // LoadMenu tints only this panel and not every Image sharing the original.
        outfitImage.material = new Material(outfitImage.material);

        selectionObj.SetActive(false);
        gameObject.SetActive(false);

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
        // Hysteresis: input re-arms only once the stick falls below length 0.2 (squared 0.04), and
        // a move fires only above 0.3 (squared 0.09) pointing down. For example, (0, -0.5) has
        // squared length 0.25 and fires once per push.
        if (inputReceived && (navVector.sqrMagnitude < 0.04f))
        {
            inputReceived = false;
        }

		else if (!inputReceived && navVector.y < 0f && navVector.sqrMagnitude > 0.09f)
		{
			inputReceived = true;
			SoundManager.PlayAudio("MenuMove", 1f, false);

            SwapFocus(false);
        }
    }

    /// <summary>
    /// true takes focus from the equip menu, false gives it to the equip menu; the inventory menu
    /// loses focus either way.
    /// </summary>
    private void SwapFocus(bool givenStatus)
    {
        SetFocus(givenStatus);
        equipMenu.SetFocus(!givenStatus);
        inventoryMenu.SetFocus(false);
    }

    public void LoadMenu(Player p)
    {
        player = p;
        outfitText.text = TextManager.GetOutfitName(player.equippedOutfit.outfitID);
        outfitImage.material.SetFloat("_PaletteIndex", player.equippedOutfit.outfitColorIndex);
        gameObject.SetActive(true);
    }



    public void SetFocus(bool status, int incIndex = -1)
    {
        if (status)
        {
            hasFocus = true;
            selectionObj.SetActive(true);
            if (player != null)
            {
                infoText.text = $"[<color=#FFCC00>{TextManager.GetOutfitName(player.equippedOutfit.outfitID)}</color>]\n{player.equippedOutfit.GetDescription(true)}";
            }
        }
        else
        {
            hasFocus = false;
            selectionObj.SetActive(false);
        }



    }

    public void ExitMenu()
    {
        gameObject.SetActive(false);
        selectionObj.SetActive(false);
        player = null;

    }
    public void SelectOutfit()
    {
        // When more than one player is active, only a player on keyboard input can take focus this
        // way.
        if (!player.IsKeyboardInput && GameController.activePlayers.Length > 1)
            return;
        SwapFocus(true);
    }
}
