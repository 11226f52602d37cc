/*
 * Drives a HUD panel that shows the claimed player's stock skill and whether the map is usable.
 * Claim binds a player and calls RefreshUI, which updates the button-prompt sprites and the skill
 * background right away and sets refreshQueued. The next Update consumes that flag: it switches
 * the skill entry between its active and disabled looks, and it enables the map entry only in
 * gameplay scenes whose name lacks "Boss". After Release unbinds the player, RefreshUI and Update
 * do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class StockSkillUI : MonoBehaviour
{
    private Player player = null;

    /// <summary>
    /// Only indices 0, 2 and 4 are read, so the array needs at least five entries.
    /// </summary>
    public Sprite[] skillBGSprites;
    private bool stockSkillAvailable;

    private Image stockSkillImage;
    private Image stockSkillButtonImage;
    private Image stockSkillBG;
    private Image stockSkillBGOverlay;
    private Text equipPrompt;

    public Image mapBG;
    public Image mapBGOverlay;
    public Image mapButtonImage;
    public Text mapPrompt;

    /// <summary>
    /// Last skill shown, so that replacing one stock skill with another reruns Activate to load the
    /// new icon.
    /// </summary>
    private string currentStockSkillID;
    private bool refreshQueued = true;

    public void Claim(Player newPlayer)
    {
        player = newPlayer;
        RefreshUI();
    }

    public void RefreshUI()
    {
        if (player == null)
        {
            return;
        }
        // Sprites change immediately, while the active or disabled look waits for the next Update.
        refreshQueued = true;
        stockSkillButtonImage.sprite = GameUI.GetInputSprite(
            player.inputDevice.inputScheme, "EquipMenu");
        if (player.stockSkill != null)
        {
            // Signature is checked first, so a skill that is both signature and empowered uses
            // index 4; with no stock skill the sprite is left as it was.
            stockSkillBG.sprite = player.stockSkill.isSignature ? skillBGSprites[4] :
                player.stockSkill.IsEmpowered ? skillBGSprites[2] :
                skillBGSprites[0];
        }
        mapButtonImage.sprite = GameUI.GetInputSprite(
            player.inputDevice.inputScheme, "Map");
    }

    public void Release()
    {
        player = null;
    }

    private void Awake()
    {
        player = null;

        // stock skill meter components
        stockSkillImage = transform.Find("SkillEntry/SkillIcon").GetComponent<Image>();
        stockSkillButtonImage = transform.Find("SkillButton").GetComponent<Image>();
        stockSkillBG = transform.Find("SkillEntry/SkillBG").GetComponent<Image>();
        stockSkillBGOverlay = transform.Find("SkillEntry/SkillBGOverlay").GetComponent<Image>();
        equipPrompt = transform.Find("EquipPrompt").GetComponent<Text>();
        TextManager.AddUIRef("playerMenu-buttonPrompt", equipPrompt);

        // map meter components
        mapBG = transform.Find("MapEntry/MapBG").GetComponent<Image>();
        mapBGOverlay = transform.Find("MapEntry/MapBGOverlay").GetComponent<Image>();
        mapButtonImage = transform.Find("MapButton").GetComponent<Image>();
        mapPrompt = transform.Find("MapPrompt").GetComponent<Text>();
        TextManager.AddUIRef("keyConfigMenu-map", mapPrompt);

        // Starts the skill entry in its disabled look until Update sees a stock skill.
        Disable();
    }

    private void Update()
    {
        if (!refreshQueued || player == null)
        {
            return;
        }
        refreshQueued = false;

        // update skill entry
        if (player.stockSkill == null)
        {
            // Disable runs only on the change from available to empty, not on every refresh.
            if (stockSkillAvailable)
            {
                Disable();
            }
        }
        else
        {
            // Activate runs when a skill first appears or its ID differs from the one shown.
            if (!stockSkillAvailable || currentStockSkillID != player.stockSkill.skillID)
            {
                Activate();
            }
            currentStockSkillID = player.stockSkill.skillID;
        }

        // update map entry
        ToggleMap(
            Globals.InGameScene() &&
            !Application.loadedLevelName.Contains("Boss"));
    }

    private void ToggleMap(bool givenStatus)
    {
        if (givenStatus)
        {
            mapBGOverlay.enabled = false;
            mapBG.color = CooldownUI.readyBorderColor;
            mapButtonImage.color = CooldownUI.transparent;
            mapPrompt.color = CooldownUI.transparent;
        }
        else
        {
            // The map entry uses the disabled look, and unlike the skill entry it darkens the
            // button and prompt instead of hiding them.
            mapBGOverlay.enabled = true;
            mapBG.color = CooldownUI.notReadyBorderColor;
            mapButtonImage.color = CooldownUI.darkened;
            mapPrompt.color = CooldownUI.darkened;
        }
    }

    private void Activate()
    {
        stockSkillAvailable = true;
        stockSkillBGOverlay.enabled = false;
        stockSkillBG.color = CooldownUI.readyBorderColor;
        stockSkillImage.sprite = IconManager.GetSkillIcon(player.stockSkill.skillID);
        // Both Activate and Disable make the button and prompt transparent; the states differ only
        // in overlay, border colour and icon.
        stockSkillButtonImage.color = CooldownUI.transparent;
        equipPrompt.color = CooldownUI.transparent;
    }

    private void Disable()
    {
        stockSkillAvailable = false;
        stockSkillBGOverlay.enabled = true;
        stockSkillBG.color = CooldownUI.notReadyBorderColor;
        stockSkillImage.sprite = IconManager.GetSkillIcon("Disabled");
        stockSkillButtonImage.color = CooldownUI.transparent;
        equipPrompt.color = CooldownUI.transparent;
    }
}
