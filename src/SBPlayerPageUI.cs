/*
 * Shows the player's four equipped-skill cards in the basic, move, standard and signature slots,
 * along with an All Skills object that has Open and Closed variants and confirm and cancel
 * prompts. Awake caches each card slot's parts into parallel arrays indexed 0 to 3 and registers
 * the labels with TextManager, and Start then highlights the first card. SetHighlightedCard
 * recolours the cards and refreshes their new-spell markers. Load fills the card icons from the
 * player's assigned skills and the prompt sprites from the player's input scheme.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SBPlayerPageUI : SBPlayerUI
{
    [HideInInspector]
    public Image selectPrompt;
    [HideInInspector]
    public Image cancelPrompt;
    [HideInInspector]
    public GameObject allSkillsObj;
    [HideInInspector]
    public GameObject allSkillsFocusedObj;
    [HideInInspector]
    public GameObject allSkillsUnfocusedObj;

    /// <summary>
    /// Sizes every per-card array. SetHighlightedCard and Load hard-code indices 0 to 3, so they
    /// assume this stays 4.
    /// </summary>
    public static int maxPlayerCardCount = 4;

    [HideInInspector]
    public GameObject[] cardArray;
    [HideInInspector]
    public Text[] cardTextArray;
    [HideInInspector]
    public Image[] cardBGArray;
    [HideInInspector]
    public Animator[] cardAnimArray;
    [HideInInspector]
    public RectTransform[] cardBGTransArray;
    [HideInInspector]
    public GameObject[] cardSelArray;
    [HideInInspector]
    public Image[] newCardMarkerArray;
    [HideInInspector]
    public Image[] spellIconArray;

    /// <summary>
    /// Dark grey at full alpha, used to tint the background and icon of each card that is not
    /// highlighted.
    /// </summary>
    public static Color unSelectedColor = new Color(0.25f, 0.25f, 0.25f, 1f);

    public override void Awake()
    {
        base.Awake();

        transitionID = "PlayerPageTransition";
        timeToHide = 0.2f;
        hideHorizontal = false;

        selectPrompt = transform.Find("SelectPrompt").GetComponent<Image>();
        cancelPrompt = transform.Find("CancelPrompt").GetComponent<Image>();
        allSkillsObj = transform.Find("AllSkills").gameObject;
        allSkillsFocusedObj = allSkillsObj.transform.Find("Open").gameObject;
        allSkillsUnfocusedObj = allSkillsObj.transform.Find("Closed").gameObject;

        cardArray = new GameObject[maxPlayerCardCount];
        cardAnimArray = new Animator[maxPlayerCardCount];
        cardBGTransArray = new RectTransform[maxPlayerCardCount];
        cardSelArray = new GameObject[maxPlayerCardCount];
        newCardMarkerArray = new Image[maxPlayerCardCount];
        spellIconArray = new Image[maxPlayerCardCount];
        cardBGArray = new Image[maxPlayerCardCount];
        cardTextArray = new Text[maxPlayerCardCount];
        for (int i = 0; i < maxPlayerCardCount; i++)
        {
            // Slots are found by name, from CardSlot0 to CardSlot3, so array index i always refers
            // to child CardSlot i.
            GameObject cardGO = transform.Find("EquippedSkills/CardSlot" + i).gameObject;
            Transform cardTrans = cardGO.transform;

            cardArray[i] = cardGO;
            cardAnimArray[i] = cardGO.GetComponent<Animator>();
            cardBGTransArray[i] = cardTrans.Find("ArcanaBG").transform as RectTransform;
            cardSelArray[i] = cardTrans.Find("Highlight").gameObject;
            newCardMarkerArray[i] = cardTrans.Find("NewMarker").GetComponent<Image>();
            spellIconArray[i] = cardTrans.Find("SpellIcon").GetComponent<Image>();
            cardBGArray[i] = cardTrans.Find("ArcanaBG").GetComponent<Image>();
            cardTextArray[i] = cardTrans.Find("TypeText").GetComponent<Text>();
            TextManager.AddUIRef("", cardTextArray[i], true);
        }

        // Each slot's label also gets a key by position: slot 0 basic, 1 move, 2 standard, 3
        // signature. SetHighlightedCard and Load use the same slot order for the Basic, Dash,
        // Optional and Signature equip types.
        TextManager.AddUIRef("spellBookUI-playerBasic", transform.Find("EquippedSkills/CardSlot0/TypeText").GetComponent<Text>(), true);
        TextManager.AddUIRef("spellBookUI-playerMove", transform.Find("EquippedSkills/CardSlot1/TypeText").GetComponent<Text>(), true);
        TextManager.AddUIRef("spellBookUI-playerStandard", transform.Find("EquippedSkills/CardSlot2/TypeText").GetComponent<Text>(), true);
        TextManager.AddUIRef("spellBookUI-playerSignature", transform.Find("EquippedSkills/CardSlot3/TypeText").GetComponent<Text>(), true);
        TextManager.AddUIRef("spellBookUI-playerAllArcana", transform.Find("AllSkills/Text").GetComponent<Text>(), true);
        TextManager.AddUIRef("spellBookUI-playerSelect", transform.Find("SelectPrompt/Text").GetComponent<Text>(), true);
        TextManager.AddUIRef("spellBookUI-playerCancel", transform.Find("CancelPrompt/Text").GetComponent<Text>(), true);
    }

    public override void Start()
    {
        base.Start();

        SetHighlightedCard(0);
    }

    void OnEnable()
    {
        // Restarts the signature card's idle animation from its beginning every time the page is
        // enabled. The animator array already exists at this point because Unity runs Awake before
        // OnEnable.
        cardAnimArray[maxPlayerCardCount - 1].Play("IdleSig", -1, 0);
    }

    public void SetHighlightedCard(int cardIndex)
    {
        for (int i = 0; i < cardSelArray.Length; i++)
        {
            // Only an index from 0 to 3 highlights a card. Any other value, for example 4, leaves
            // all four cards dimmed with their highlights hidden.
            if (cardIndex <= 3 && i == cardIndex)
            {
                cardSelArray[i].SetActive(true);
                cardBGArray[i].color = Color.white;
                spellIconArray[i].color = Color.white;
                cardTextArray[i].color = Globals.uiSelectedColor;
            }
            else
            {
                cardSelArray[i].SetActive(false);
                cardBGArray[i].color = unSelectedColor;
                spellIconArray[i].color = unSelectedColor;
                cardTextArray[i].color = Globals.uiNotSelectedColor;
            }
        }

        // New-spell markers are refreshed on every highlight change, with one equip type per slot
        // in the order Basic, Dash, Optional, Signature.
        newCardMarkerArray[0].enabled = (Player.NewSpellManager.GetUnlockCount(SpellBookUI.SkillEquipType.Basic) > 0);
        newCardMarkerArray[1].enabled = (Player.NewSpellManager.GetUnlockCount(SpellBookUI.SkillEquipType.Dash) > 0);
        newCardMarkerArray[2].enabled = (Player.NewSpellManager.GetUnlockCount(SpellBookUI.SkillEquipType.Optional) > 0);
        newCardMarkerArray[3].enabled = (Player.NewSpellManager.GetUnlockCount(SpellBookUI.SkillEquipType.Signature) > 0);
    }

    public void Load(Player player, Dictionary<SpellBookUI.SkillEquipType, int> playerSkillSlots)
    {
        // playerSkillSlots maps each equip type to a key into player.assignedSkills. For example,
        // if Dash maps to 2, card 1 shows the icon for assignedSkills[2].skillID.
        spellIconArray[0].sprite = IconManager.GetSkillIcon(player.assignedSkills[playerSkillSlots[SpellBookUI.SkillEquipType.Basic]].skillID);
        spellIconArray[1].sprite = IconManager.GetSkillIcon(player.assignedSkills[playerSkillSlots[SpellBookUI.SkillEquipType.Dash]].skillID);
        spellIconArray[2].sprite = IconManager.GetSkillIcon(player.assignedSkills[playerSkillSlots[SpellBookUI.SkillEquipType.Optional]].skillID);
        spellIconArray[3].sprite = IconManager.GetSkillIcon(player.assignedSkills[playerSkillSlots[SpellBookUI.SkillEquipType.Signature]].skillID);

        // Prompt sprites follow the player's input scheme at the time of the call, so Load has to
        // run again to reflect a change of device.
        selectPrompt.sprite = GameUI.GetInputSprite(player.inputDevice.inputScheme, "Confirm");
        cancelPrompt.sprite = GameUI.GetInputSprite(player.inputDevice.inputScheme, "Cancel");
    }
}
