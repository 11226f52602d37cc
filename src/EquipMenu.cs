/*
 * Lets a player rearrange skills between six assigned slots and one stock slot. Navigation indices
 * 0 to 5 are the assigned slots, and maxSkillCount (6) is the stock slot. A first Confirm marks a
 * source and a second swaps it with the target. Holding the EquipMenu button and pressing a Skill
 * button swaps that slot with the stock skill, then asks the HUD to close the menu. SwapFocus
 * passes focus between this menu, inventoryMenu and outfitMenu. Child references are looked up
 * lazily in SetUIButtonsToMatchInputDev, which SetFocus and LoadEquipMenu call before anything
 * uses them. LoadEquipMenu puts the player into "Paused", and ExitMenu returns a paused player to
 * "Idle".
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class EquipMenu : MonoBehaviour
{
    public Player player;
    public LowerHUD parentHUD;
    [HideInInspector] public bool referencesFound;

    private Image[] buttonImages;
    private Image[] skillIcons;
    private Image[] skillBorders;
    private int navigationIndex = 0;
    /// <summary>
    /// Set to 6 in Awake; also the stock slot's index in skillBorders and skillIcons, which hold
    /// maxSkillCount + 1 entries.
    /// </summary>
    private int maxSkillCount;

    private GameObject skillSelectedBorder;
    private Text swapText;
    private GameObject swapPrompt;
    [HideInInspector] public GameObject dropPrompt;
    private Image swapButtonImage;
    private Image dropButtonImage;
    private Image selectionBorder;
    private Color skillToSwapColor = Color.green;
    private Color swapTextColor;
    private Color selectionColor;
    /// <summary>
    /// Pulse alpha for the selection border, swap text and swap source; it moves between 0.6 and 1,
    /// and fadeOut gives the direction.
    /// </summary>
    private float fadeAlphaValue = 1f;
    private bool fadeOut = false;
    private Vector2 cursorVector;
    /// <summary>
    /// Latch so one stick push moves the cursor one step; it clears only once the stick drops below
    /// 0.2.
    /// </summary>
    private bool inputReceived = false;

    private bool currentlySwapping = false;
    /// <summary>
    /// Source of a pending swap, maxSkillCount for the stock slot; -1 when none is pending.
    /// </summary>
    private int skillToSwapIndex;
    public Player.SkillState skillToSwap = null;
    private GameObject stockSkillBar;

    private bool menuClicked = false;

    /// <summary>
    /// Once set, every Update asks parentHUD to close the menu until ExitMenu clears it.
    /// </summary>
    private bool quickSwapCompleted = false;

    [HideInInspector] public InventoryMenu inventoryMenu;
    [HideInInspector] public OutfitMenu outfitMenu;
    [HideInInspector] public Text infoText;

    private bool hasFocus;
    public bool HasFocus
    {
        get
        {
            return hasFocus;
        }
    }

    public GameObject skillFlagsObj;
    /// <summary>
    /// A skill's flags come from SpellBookUI.SetSkillFlagList as indices into skillFlagSprites.
    /// </summary>
    public Image[] skillFlags = new Image[SpellBookUI.MaxSkillFlags];
    public Sprite[] skillFlagSprites = new Sprite[Player.SkillState.MaxSkillFlags];
    private List<int> skillFlagList = new List<int>(Player.SkillState.MaxSkillFlags);

    void Awake()
    {
        maxSkillCount = 6;
        TextManager.AddUIRef("playerMenu-spellsTitle", transform.Find("TitleBar/Text").GetComponent<Text>());
        TextManager.AddUIRef("playerMenu-swapping", transform.Find("SwapText").GetComponent<Text>());
        TextManager.AddUIRef("playerMenu-swapPrompt", transform.Find("SwapPrompt/Text").GetComponent<Text>());
        TextManager.AddUIRef("playerMenu-dropPrompt", transform.Find("DropPrompt/Text").GetComponent<Text>());
    }

    public void Release()
    {
        ExitMenu(false);
        player = null;
    }

    void Update()
    {
        // hasFocus is only set through SetFocus, which first looks up the references used below.
        if(player == null || hasFocus == false)
        {
            return;
        }

        HandleSelectionColor();

        if(quickSwapCompleted)
        {
            parentHUD.SetEquipMenuStatus(false);
            return;
        }

        // True for the whole time EquipMenu is held with a stock skill, so navigation and Confirm
        // are ignored during that hold.
        if (HandleQuickSwap())
        {
            return;
        }
        HandleNavigation();

        if (player.inputDevice.GetButtonDown("Confirm") || menuClicked)
        {
            menuClicked = false;

            // First Confirm only records the source slot and its skill; nothing moves yet.
            if(currentlySwapping == false)
            {
                currentlySwapping = true;
                skillToSwapIndex = navigationIndex;
                skillToSwap = skillToSwapIndex < maxSkillCount ? player.assignedSkills[skillToSwapIndex] : player.stockSkill;
                SelectSlot(navigationIndex);
                SoundManager.PlayAudio("Equip");
                return;
            }
            else
            {
                if (navigationIndex < maxSkillCount)
                {
                    // Both-empty slots, and a stock skill aimed at a slot it may not replace,
                    // repaint the borders first. The latter then takes the error branch below and
                    // returns with the swap still pending.
                    if (skillToSwap == null && player.assignedSkills[navigationIndex] == null ||
                        skillToSwapIndex == maxSkillCount && IsSignificantSkill(player.assignedSkills[navigationIndex], skillToSwap))
                    {
                        SelectSlot(navigationIndex);
                    }

                    // An empty target is passed on as string.Empty.
                    string newSkillID = player.assignedSkills[navigationIndex] == null ? string.Empty : player.assignedSkills[navigationIndex].skillID;

                    // Assigned-to-assigned: the source gets the target's skill first, and the
                    // target then gets skillToSwap, saved at the first Confirm. Example: slots 1
                    // and 3 holding A and B end up holding B and A.
                    if (skillToSwapIndex < maxSkillCount)
                    {
                        player.AssignSkillSlot(skillToSwapIndex, newSkillID);
                    }
                    else
                    {
                        // A refused stock move keeps the swap pending, so the player can pick
                        // another target.
                        if(IsSignificantSkill(player.assignedSkills[navigationIndex], skillToSwap))
                        {
                            SoundManager.PlayAudio("MenuError");
                            return;
                        }
                        else
                        {
                            player.stockSkill = player.assignedSkills[navigationIndex];
                        }
                    }

                    newSkillID = skillToSwap == null ? string.Empty : skillToSwap.skillID;
                    player.AssignSkillSlot(navigationIndex, newSkillID);
                }
                else
                {
                    // Target is the stock slot; a stock-to-stock Confirm changes nothing and just
                    // ends the swap.
                    if (skillToSwapIndex < maxSkillCount)
                    {
                        if (IsSignificantSkill(player.assignedSkills[skillToSwapIndex], player.stockSkill))
                        {
                            SoundManager.PlayAudio("MenuError");
                            return;
                        }
                        else
                        {
                            string newSkillID = player.stockSkill.skillID;
                            player.stockSkill = skillToSwap;
                            player.AssignSkillSlot(skillToSwapIndex, newSkillID);
                            SelectSlot(navigationIndex);
                        }
                    }
                }

                currentlySwapping = false;
                // The source border goes back to white before its index is cleared.
                skillBorders[skillToSwapIndex].color = Color.white;
                skillToSwap = null;
                skillToSwapIndex = -1;
                SoundManager.PlayAudio("Equip");

                parentHUD.cooldownUI.RefreshEntries();
                // No index reset, so the cursor stays on the target slot after the swap.
                LoadEquipMenu(false);
            }
        }
    }

    private void HandleSelectionColor()
    {
        // Reverses at the bounds, so alpha climbs at one unit per second to 1, then falls to 0.6;
        // each half takes about 0.4 s.
        if(fadeAlphaValue >= 1f && fadeOut == false || fadeAlphaValue <= 0.6f && fadeOut == true)
        {
            fadeOut = !fadeOut;
        }

        fadeAlphaValue += Time.deltaTime * (fadeOut ? -1 : 1);
        selectionColor.a = fadeAlphaValue;
        selectionBorder.color = selectionColor;
        swapTextColor.a = fadeAlphaValue;
        swapText.color = swapTextColor;

        if (currentlySwapping)
        {
            skillToSwapColor.a = fadeAlphaValue;
            skillBorders[skillToSwapIndex].color = skillToSwapColor;
        }
    }

    /// <summary>
    /// True when the change must be refused. A basic incoming skill may only replace another basic
    /// skill. Otherwise signature, basic and dash skills may not be displaced. Called with only one
    /// argument, it tests whether the slot holds one of those protected kinds, which is used for
    /// the grey borders. Example: a basic stock skill aimed at an empty slot gives true.
    /// </summary>
    private bool IsSignificantSkill(Player.SkillState skillToReplace, Player.SkillState incomingSkill = null)
    {
        if(incomingSkill != null && incomingSkill.isBasic)
        {
            return skillToReplace == null || skillToReplace.isBasic == false;
        }

        if ((skillToReplace == null || skillToReplace.isBasic == false) && incomingSkill != null && incomingSkill.isBasic)
        {
            return true;
        }

        return skillToReplace != null && (skillToReplace.isSignature || skillToReplace.isBasic || skillToReplace.isDash);
    }

    private bool HandleQuickSwap()
    {
        if (quickSwapCompleted == false && player.inputDevice.GetButton("EquipMenu") && player.stockSkill != null)
        {
            // Index 6 is the stock slot, marked green while the quick swap is armed.
            skillBorders[6].color = Color.green;
            swapText.gameObject.SetActive(true);
            swapPrompt.SetActive(false);

            for (int i = 0; i < player.assignedSkills.Length; i++)
            {
                // The first slot whose Skill button is held and allowed is swapped; a refused slot
                // plays the error sound instead.
                if (player.inputDevice.GetButton("Skill" + i))
                {
                    if (IsSignificantSkill(player.assignedSkills[i], player.stockSkill) == false)
                    {
                        // The stock skill is kept before stockSkill is overwritten, and its ID
                        // then goes into slot i.
                        Player.SkillState newSkillForStock = player.stockSkill;
                        player.stockSkill = player.assignedSkills[i];
                        player.AssignSkillSlot(i, newSkillForStock.skillID);
                        SoundManager.PlayAudio("Equip");
                        parentHUD.cooldownUI.RefreshEntries();
                        quickSwapCompleted = true;
                        break;
                    }
                    else
                    {
                        SoundManager.PlayAudio("MenuError");
                    }
                }
            }

            return true;
        }

        // Without the hold, the quick-swap visuals are undone and the selection border follows the
        // cursor; a pending swap keeps its own display.
        if(currentlySwapping == false)
        {
            skillSelectedBorder.transform.position = skillBorders[navigationIndex].transform.position;
            skillBorders[6].color = Color.white;
            swapText.gameObject.SetActive(false);
            swapPrompt.SetActive(true);
        }

        return false;
    }

    private void HandleNavigation()
    {
        cursorVector = player.inputDevice.GetMoveVector();

        // Releasing needs less than 0.2 and a new move needs more than 0.3, so small stick noise
        // in between triggers nothing.
        if (inputReceived && cursorVector.magnitude < 0.2f)
        {
            inputReceived = false;
            return;
        }

        if (inputReceived == false && cursorVector.magnitude > 0.3f)
        {
            SoundManager.PlayAudio("MenuMove");
            inputReceived = true;

            if (Mathf.Abs(cursorVector.x) > Mathf.Abs(cursorVector.y))
            {
                // Left and right do nothing on the stock slot.
                if(navigationIndex == maxSkillCount)
                {
                    return;
                }

                navigationIndex = ChangeHorizontalIndex(navigationIndex, cursorVector.x > 0);
                SelectSlot(navigationIndex);
            }
            else
            {
                if (cursorVector.y > 0)
                {
                    // Up from an assigned slot hands focus to outfitMenu (menu 1). Up from the
                    // stock slot moves the cursor to slot 5.
                    if (navigationIndex >= 0 && navigationIndex < maxSkillCount)
                    {
                        SwapFocus(false, false, 1);
                    }
                    else
                    {
                        if (navigationIndex == maxSkillCount)
                        {
                            navigationIndex = 5;
                        }

                        SelectSlot(navigationIndex);
                    }
                }
                else
                {
                    // Down from an assigned slot goes to the stock slot when it holds a skill.
                    // Otherwise, unless a swap is pending, focus goes to inventoryMenu (menu 0).
                    if(player.stockSkill != null && player.stockSkill.skillID != string.Empty && navigationIndex < maxSkillCount)
                    {
                        navigationIndex = maxSkillCount;
                        SelectSlot(navigationIndex);
                        return;
                    }

                    if(currentlySwapping == false)
                    {
                        bool doGiveNavIndex = navigationIndex < maxSkillCount;
                        SwapFocus(false, doGiveNavIndex, 0);
                    }
                }
            }
        }
    }

    private int ChangeHorizontalIndex(int navIndex, bool increment)
    {
        // Adding maxSkillCount before the modulo keeps the result non-negative: left from 0 gives
        // (0 - 1 + 6) % 6 = 5, and right from 5 gives 0.
        return (navIndex + (increment ? 1 : -1) + maxSkillCount) % maxSkillCount;
    }

    public void SelectSlot(int navIndex)
    {
        // During a swap every border but the source's is reset to white. Targets the pending swap
        // may not use are then dimmed to half grey: protected assigned slots when the source is
        // the stock slot, or the stock slot when the source skill is protected against it.
        if(currentlySwapping)
        {
            for (int i = 0; i < maxSkillCount + 1; i++)
            {
                if (i != skillToSwapIndex)
                {
                    skillBorders[i].color = Color.white;
                }       
            }

            swapText.gameObject.SetActive(true);
            swapPrompt.SetActive(false);

            if (skillToSwapIndex == maxSkillCount)
            {
                for (int i = 0; i < maxSkillCount; i++)
                {
                    if (IsSignificantSkill(player.assignedSkills[i], player.stockSkill))
                    {
                        // Vector4.one * 0.5f converts to a Color with 0.5 in every channel, alpha
                        // included.
                        skillBorders[i].color = Vector4.one * 0.5f;
                        skillIcons[i].color = Vector4.one * 0.5f;
                    }
                }
            }
            else
            {
                if (IsSignificantSkill(skillToSwap, player.stockSkill))
                {
                    if (player.stockSkill != null && player.stockSkill.skillID != string.Empty)
                    {
                        skillBorders[maxSkillCount].color = Vector4.one * 0.5f;
                        skillIcons[maxSkillCount].color = Vector4.one * 0.5f;
                    }
                }
            }
        }
        else
        {
            swapText.gameObject.SetActive(false);
            swapPrompt.SetActive(true);
            
            // Outside a swap, icons dimmed earlier are restored and protected assigned slots get
            // grey borders.
            for (int i = 0; i < maxSkillCount + 1; i++)
            {
                skillIcons[i].color = Color.white;
                skillBorders[i].color = i < maxSkillCount && IsSignificantSkill(player.assignedSkills[i])  ? Color.grey : Color.white;
            }
        }

        navigationIndex = navIndex;
        skillSelectedBorder.transform.position = skillBorders[navigationIndex].transform.position;

        // Info text and flags change only while this menu has focus, so hovering here while
        // unfocused doesn't overwrite another menu's text.
        if (hasFocus)
        {
            Player.SkillState skill = null;
            if (navIndex < maxSkillCount)
            {
                skill = player.assignedSkills[navIndex];
            }
            else
            {
                skill = player.stockSkill;
            }

            if (skill != null)
            {
                // Shows the skill name in a coloured tag above its description; the description
                // depends on IsEmpowered and on whether the element is Chaos.
                infoText.text = "[<color=#FFCC00>" + TextManager.GetSkillName(skill.skillID) + "</color>]\n" + TextManager.GetSkillDescription(skill.skillID, skill.IsEmpowered, skill.element == ElementType.Chaos);
            }
            else
            {
                infoText.text = string.Empty;
            }

            SetSkillFlagImages(skill);
        }
    }

    public void LoadEquipMenu(bool resetIndices = true)
    {
        currentlySwapping = false;
        // SwapFocus(true) reaches SetFocus, which looks up the references that the loops below
        // use.
        SwapFocus(true);
        player.fsm.ChangeState("Paused");

        SetUIButtonsToMatchInputDev();

        for (int i = 0; i < maxSkillCount + 1; i++)
        {
            skillBorders[i].color = Color.white;
        }

        for (int i = 0; i < player.assignedSkills.Length; i++)
        {
            if (player.assignedSkills[i] == null)
            {
                skillIcons[i].gameObject.SetActive(false);
            }
            else
            {
                skillIcons[i].gameObject.SetActive(true);
                skillIcons[i].GetComponent<Image>().sprite = IconManager.GetSkillIcon(player.assignedSkills[i].skillID);
            }
        }

        // A fresh open starts on the stock slot when it holds a skill, otherwise on slot 0;
        // reloading after a swap keeps the cursor where it was.
        if (player.stockSkill == null || player.stockSkill.skillID == string.Empty)
        {
            if (resetIndices)
            {
                navigationIndex = 0;
            }

            stockSkillBar.SetActive(false);
        }
        else
        {
            if(resetIndices)
            {
                navigationIndex = maxSkillCount;
            }

            stockSkillBar.SetActive(true);
            skillIcons[maxSkillCount].sprite = IconManager.GetSkillIcon(player.stockSkill.skillID);
        }

        SelectSlot(navigationIndex);
        SoundManager.PlayMenuAudio(true);
    }

    private void SetUIButtonsToMatchInputDev()
    {
        ChaosInputDevice.InputScheme inputScheme = player.inputDevice.inputScheme;

        // Child objects are looked up only once, by fixed paths; the sprites below are reassigned
        // on every call so the prompts follow the current input scheme.
        if (referencesFound == false)
        {
            referencesFound = true;

            buttonImages = new Image[6];
            skillBorders = new Image[maxSkillCount + 1];
            skillIcons = new Image[maxSkillCount + 1];

            for (int i = 0; i < maxSkillCount; i++)
            {
                buttonImages[i] = transform.Find("EquipBar/ButtonIcons/Button" + (i + 1)).GetComponent<Image>();
                skillBorders[i] = transform.Find("EquipBar/Skills/Skill" + (i + 1)).GetComponent<Image>();
                skillIcons[i] = skillBorders[i].transform.Find("SkillIcon").GetComponent<Image>();
            }

            stockSkillBar = transform.Find("StockSkillBar").gameObject;
            skillBorders[maxSkillCount] = transform.Find("StockSkillBar/StockSkill").GetComponent<Image>();
            skillIcons[maxSkillCount] = skillBorders[maxSkillCount].transform.Find("SkillIcon").GetComponent<Image>();

            skillSelectedBorder = transform.Find("EquipBar/SkillSelectedBorder").gameObject;
            selectionBorder = skillSelectedBorder.GetComponent<Image>();
            selectionColor = selectionBorder.color;

            swapText = transform.Find("SwapText").GetComponent<Text>();
            swapTextColor = swapText.color;
            swapText.gameObject.SetActive(false);

            swapPrompt = transform.Find("SwapPrompt").gameObject;
            swapButtonImage = swapPrompt.transform.Find("ButtonIcon").GetComponent<Image>();
            swapPrompt.SetActive(false);

            dropPrompt = transform.Find("DropPrompt").gameObject;
            dropButtonImage = dropPrompt.transform.Find("ButtonIcon").GetComponent<Image>();
            dropPrompt.SetActive(false);
        }

        if (swapButtonImage != null)
        {
            swapButtonImage.sprite = GameUI.GetInputSprite(inputScheme, "Confirm");
        }

        if(dropButtonImage != null)
        {
            dropButtonImage.sprite = GameUI.GetInputSprite(inputScheme, "Interact");
        }

        for (int i = 0; i < 6; i++)
        {
            buttonImages[i].sprite = GameUI.GetInputSprite(inputScheme, "Slot" + i);
        }
    }

    public void ExitMenu(bool playAudio = true)
    {
        if (player != null )
        {
            foreach(Player.SkillState skill in player.assignedSkills)
            {
                if(skill != null)
                {
                    skill.SetSkillSlot();
                }
            }

            // Only a player still in "Paused" goes back to "Idle", so a state set elsewhere while
            // the menu was open is kept.
            if (player.fsm.currentStateName == "Paused")
            {
                player.fsm.ChangeState("Idle");
            }
        }

        quickSwapCompleted = false;
        skillToSwap = null;
        skillToSwapIndex = -1;

        // Cancels a pending swap and repaints the borders in their non-swap colours.
        if(currentlySwapping)
        {
            currentlySwapping = false;
            SelectSlot(navigationIndex);
        }

        if(playAudio)
        {
            SoundManager.PlayMenuAudio(false);
        }

        gameObject.SetActive(false);
    }

    private void SwapFocus(bool takeFocus = false, bool giveNavIndex = false, int givenMenu = 0)
    {
        if (takeFocus)
        {
            SetFocus(true);
            inventoryMenu.SetFocus(false);
            outfitMenu.SetFocus(false);
        }
        else
        {
            SetFocus(false);
            // inventoryMenu gets the cursor index only when this menu moves down from an assigned
            // slot and there is no stock skill; otherwise it gets -1.
            inventoryMenu.SetFocus(givenMenu == 0, player.stockSkill == null && giveNavIndex ? navigationIndex : -1);
            outfitMenu.SetFocus(givenMenu == 1);
        }
    }

    public void SetFocus(bool status, int incIndex = -1)
    {
        SetUIButtonsToMatchInputDev();

        hasFocus = status;
        skillSelectedBorder.SetActive(status);
        // The flag panel stays visible while either this menu or inventoryMenu has focus.
        skillFlagsObj.SetActive(status || inventoryMenu.HasFocus);
        swapPrompt.SetActive(status);

        if (status)
        {
            // An index handed over by another menu is folded into 0 to 5, so 8 becomes 2; it is
            // ignored when a stock skill exists.
            if (incIndex > -1 && player.stockSkill == null)
            {
                navigationIndex = incIndex % maxSkillCount;
            }

            if (navigationIndex >= 0)
            {
                SelectSlot(navigationIndex);
            }
        }

        // Latched so the stick push that moved focus here does not also move the cursor until the
        // stick is released.
        inputReceived = true;
    }

    // Single event listener for each skill button
    public void SkillClicked(int slotNumber)
    {
        // Throw click out for multiplayer
        if (player.IsKeyboardInput == false && GameController.activePlayers.Length > 1)
        {
            return;
        }

        // menuClicked makes the next Update treat this slot as a Confirm; SwapFocus(true) gives
        // the focus that Update needs before it reads the flag.
        navigationIndex = slotNumber;
        menuClicked = true;
        SwapFocus(true);
    }

    public void SkillHovered(int slotNumber)
    {
        // Throw hover out for multiplayer
        if (player.IsKeyboardInput == false && GameController.activePlayers.Length > 1)
        {
            return;
        }

        navigationIndex = slotNumber;
        SelectSlot(slotNumber);
        SwapFocus(true);
    }

    private void SetSkillFlagImages(Player.SkillState curSkill)
    {
        // All flags are hidden first, so a null skill leaves none showing; then the first Count
        // flags get their sprites.
        for (int i = 0; i < SpellBookUI.MaxSkillFlags; i++)
        {
            skillFlags[i].enabled = false;
        }
        if (curSkill == null)
        {
            return;
        }
        SpellBookUI.SetSkillFlagList(curSkill, ref skillFlagList);
        for (int i = 0; i < SpellBookUI.MaxSkillFlags; i++)
        {
            if (i >= skillFlagList.Count)
            {
                skillFlags[i].enabled = false;
            }
            else
            {
                skillFlags[i].sprite = skillFlagSprites[skillFlagList[i]];
                skillFlags[i].enabled = true;
            }
        }
    }
}
