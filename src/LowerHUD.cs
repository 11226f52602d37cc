using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's part of the bottom HUD: the cooldown bar and the player menu (equip, outfit and
/// inventory panels with a shared info text). GameUI holds one per player slot and hands it out
/// through ClaimLowerHUD; Release frees it again. While allowed, the player's EquipMenu button
/// opens and closes the menu.
/// </summary>
public class LowerHUD : MonoBehaviour
{
    [HideInInspector] public Player player;
    [HideInInspector] public CooldownUI cooldownUI;
    [HideInInspector] public EquipMenu equipMenu;
    [HideInInspector] public OutfitMenu outfitMenu;
    [HideInInspector] public InventoryMenu inventoryMenu;
    [HideInInspector] public Text infoText;

    private GameObject infoObj;
    private bool equipMenuAllowed = true;
    private bool equipMenuOpen;
    private bool refsFound;

    public bool EquipMenuOpen { get { return equipMenuOpen; } }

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

        cooldownUI = GetComponentInChildren<CooldownUI>(true);
        equipMenu = GetComponentInChildren<EquipMenu>(true);
        outfitMenu = GetComponentInChildren<OutfitMenu>(true);
        inventoryMenu = GetComponentInChildren<InventoryMenu>(true);

        Transform info = transform.Find("InfoText");
        if (info != null)
        {
            infoObj = info.gameObject;
            infoText = info.GetComponent<Text>();
            if (infoText == null)
            {
                infoText = info.GetComponentInChildren<Text>(true);
            }
        }

        // The three panels of the player menu know each other, the HUD and the info text, so
        // focus can pass between them.
        if (equipMenu != null)
        {
            equipMenu.parentHUD = this;
            equipMenu.outfitMenu = outfitMenu;
            equipMenu.inventoryMenu = inventoryMenu;
            equipMenu.infoText = infoText;
        }
        if (outfitMenu != null)
        {
            outfitMenu.parentHUD = this;
            outfitMenu.equipMenu = equipMenu;
            outfitMenu.inventoryMenu = inventoryMenu;
            outfitMenu.infoText = infoText;
        }
        if (inventoryMenu != null)
        {
            inventoryMenu.parentHUD = this;
            inventoryMenu.equipMenu = equipMenu;
            inventoryMenu.outfitMenu = outfitMenu;
            inventoryMenu.infoText = infoText;
        }
        if (infoObj != null)
        {
            infoObj.SetActive(false);
        }
    }

    public void Claim(Player newPlayer)
    {
        FindRefs();
        player = newPlayer;
        equipMenuAllowed = true;
        equipMenuOpen = false;
        if (equipMenu != null)
        {
            equipMenu.player = newPlayer;
        }
        gameObject.SetActive(true);
        if (cooldownUI != null)
        {
            cooldownUI.Claim(newPlayer);
        }
    }

    public void Release()
    {
        if (equipMenuOpen)
        {
            SetEquipMenuStatus(false);
        }
        if (cooldownUI != null)
        {
            cooldownUI.Release();
        }
        if (equipMenu != null)
        {
            equipMenu.Release();
        }
        player = null;
        if (gameObject != null)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Blocking the menu also closes it if it is open.
    /// </summary>
    public void SetEquipMenuAllowed(bool allowed)
    {
        equipMenuAllowed = allowed;
        if (!allowed && equipMenuOpen)
        {
            SetEquipMenuStatus(false);
        }
    }

    public void SetEquipMenuStatus(bool open)
    {
        FindRefs();
        if (player == null || equipMenu == null)
        {
            equipMenuOpen = false;
            return;
        }

        equipMenuOpen = open;
        if (open)
        {
            if (infoObj != null)
            {
                infoObj.SetActive(true);
            }
            equipMenu.player = player;
            equipMenu.gameObject.SetActive(true);
            if (outfitMenu != null)
            {
                outfitMenu.LoadMenu(player);
            }
            if (inventoryMenu != null)
            {
                inventoryMenu.LoadMenu(player);
            }
            // Loaded last: it takes the focus from the other two panels.
            equipMenu.LoadEquipMenu();
        }
        else
        {
            equipMenu.ExitMenu();
            if (outfitMenu != null)
            {
                outfitMenu.ExitMenu();
            }
            if (inventoryMenu != null)
            {
                inventoryMenu.ExitMenu();
            }
            if (infoText != null)
            {
                infoText.text = string.Empty;
            }
            if (infoObj != null)
            {
                infoObj.SetActive(false);
            }
        }
    }

    void Update()
    {
        if (player == null || player.inputDevice == null)
        {
            return;
        }

        if (equipMenuOpen)
        {
            // Cancel closes the menu from any of its panels; EquipMenu toggles it shut.
            if (player.inputDevice.GetButtonDown("Cancel") || player.inputDevice.GetButtonDown("EquipMenu"))
            {
                SetEquipMenuStatus(false);
            }
            return;
        }

        if (!equipMenuAllowed || GameUI.pauseMenu == null || GameUI.pauseMenu.paused)
        {
            return;
        }

        // The menu does not open over another menu or dialog (Paused) or for a dead player.
        string stateName = player.fsm.currentStateName;
        if (stateName == "Paused" || stateName.Contains("Dead"))
        {
            return;
        }

        if (player.inputDevice.GetButtonDown("EquipMenu"))
        {
            SetEquipMenuStatus(true);
        }
    }
}
