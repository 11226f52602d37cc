/*
 * Shows a per-player menu of six saved loadout slots (outfit, relic, four skill icons) beside the
 * player's current setup, and lets the player equip a slot or overwrite it with what they are
 * wearing. Activate stores the player and input device, loads and sanitizes the saved slots into
 * loadoutEntries, draws every row and fills the large card from the player. Update then routes
 * input each frame, either to slot navigation or, once Confirm or Interact sets a confirming flag,
 * to the yes/no window, whose Yes calls EquipSelected or SaveCurrent. Saving sets isDirty so that
 * Deactivate writes game vars once on close; Deactivate also runs on Cancel, on Start, and when
 * the player strays too far.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using Chaos.ArrayExtensions;

public class LoadoutUI : MonoBehaviour
{
    // -- PROPERTIES ------------------------------------

    private static GameObject prefab;

    // -- FIELDS 	    ------------------------------------

    public bool isActive;

    /// <summary>
    /// Sizes every per-slot array and is the wrap bound in HandleNavigation; Awake wires exactly
    /// six arcana rows, so changing it also needs matching arcanaBGsN/arcanaImagesN fields and
    /// Awake lines.
    /// </summary>
    public const int MaxLoadouts = 6;
    /// <summary>
    /// Selected slot, kept in 0..MaxLoadouts-1 and reset to 0 by Activate and Deactivate; it picks
    /// the entry to equip or overwrite and the row the confirm window lines up with.
    /// </summary>
    private int curNavIndex = 0;
    private int curArcanaIndex = 0;
	
	/// <summary>
	/// Set by Activate; Update closes the menu once the player is more than maxDistance from this
	/// point.
	/// </summary>
	private Vector2 activationPosition = Vector2.zero;
	public static readonly Color dimmerColor = new Color(0, 0, 0, 0.6f);

    /// <summary>
    /// The first step after the stick leaves neutral starts navTimer (built with 0.4), later steps
    /// start autoNavTimer (built with 0.2). Holding Down from slot 0 moves to 1 at once; no further
    /// step happens while navTimer is running, and after that steps are gated by the shorter timer
    /// until the stick returns to neutral.
    /// </summary>
    private bool initNavDelayReset = true;
    private ChaosQuickStopwatch navTimer = new ChaosQuickStopwatch(0.4f);
	private ChaosQuickStopwatch autoNavTimer = new ChaosQuickStopwatch(0.2f);

    /// <summary>
    /// Set only by SaveCurrent; Deactivate calls GameDataManager.SaveGameVars only when it is true.
    /// </summary>
    private bool isDirty = false;

    /// <summary>
    /// Working copy of the player's slots; LoadData copies field values into these objects, so
    /// Sanitize edits this copy and not the array returned by GetLoadouts.
    /// </summary>
    private LoadoutEntry[] loadoutEntries = new LoadoutEntry[MaxLoadouts];

    /// <summary>
    /// What the large card shows; filled from the player or from a chosen slot by
    /// UpdateCurrentLoadout, and applied to the player by EquipSelected.
    /// </summary>
    private LoadoutEntry curLoadout = new LoadoutEntry();

    private Player curPlayer;
    private InputDirection curInputDir;
    private const float maxDistance = 4.0f;
    
    //shortcuts:
    private ChaosInputDevice inputDev;
    /// <summary>
    /// Scratch for EquipSelected: the signature skill being replaced.
    /// </summary>
    private Player.SkillState tempSkill;

    /// <summary>
    /// Skill slot numbers of the basic, dash, signature and standard roles, read in EquipSelected
    /// before all slots are emptied.
    /// </summary>
    private int basicSlot;
    private int dashSlot;
    private int sigSlot;
    private int stdSlot;
    private LoadoutEntry[] tempLoadoutEntries;
    /// <summary>
    /// Relic held when the menu opened; Deactivate compares against it to announce a changed relic.
    /// </summary>
    private string startRelicID;

    // -- UI REFS -- 

    public RectTransform cardRectTrans;
    public RectTransform cameraRectTrans;

    public Text curLoadoutText;
	public Image curOutfitImage;
	public Image curRelicImage;
	/// <summary>
	/// Indexed in parallel with curLoadout.arcanaIDs: 0 basic, 1 dash, 2 standard, 3 signature.
	/// </summary>
	public Image[] curArcanaBGs;
	public Image[] curArcanaImages;
	public Image curGlassFlash;

	public Image equipImage;
	public Text equipText;
	public Image saveImage;
	public Text saveText;
	public Image cancelImage;
	public Text cancelText;

    // -- Confirm Window ---

    public RectTransform confirmRectTrans;
    public GameObject confirmObj;
    public Text confirmText;
    public Text yesText;
    public Text noText;

    private bool confirmingEquip;
    private bool confirmingSave;
    private bool confirmVisible = false;

	/// <summary>
	/// Index 0 is the normal background, 1 a Chaos-element skill, 2 the signature slot, as chosen
	/// by GetArcanaBGIndex.
	/// </summary>
	public Sprite[] arcanaBGSprites = new Sprite[3];
	public Image[] outfitImages = new Image[MaxLoadouts];
	public Image[] relicImages = new Image[MaxLoadouts];

    /// <summary>
    /// Built in Awake from the numbered fields below so that row i and arcanaIDs index j address
    /// one icon.
    /// </summary>
    public Image[][] arcanaBGs = new Image[MaxLoadouts][];
    public Image[][] arcanaImages = new Image[MaxLoadouts][];

    public Image[] arcanaBGs0 = new Image[4];
    public Image[] arcanaBGs1 = new Image[4];
    public Image[] arcanaBGs2 = new Image[4];
    public Image[] arcanaBGs3 = new Image[4];
    public Image[] arcanaBGs4 = new Image[4];
    public Image[] arcanaBGs5 = new Image[4];

    public Image[] arcanaImages0 = new Image[4];
    public Image[] arcanaImages1 = new Image[4];
    public Image[] arcanaImages2 = new Image[4];
    public Image[] arcanaImages3 = new Image[4];
    public Image[] arcanaImages4 = new Image[4];
    public Image[] arcanaImages5 = new Image[4];

    public Text[] loadoutText = new Text[MaxLoadouts];
    public Image[] loadoutSelMarkers = new Image[MaxLoadouts];
    public Image[] loadoutDimmers = new Image[MaxLoadouts];
    /// <summary>
    /// Per-slot rows whose anchored y is copied to the confirm window when it opens.
    /// </summary>
    public RectTransform[] loadoutRectTrans = new RectTransform[3];


    /// <summary>
    /// Pool that RandomizeCamPose picks the card's sprite from.
    /// </summary>
    public Sprite[] wizardPoses = new Sprite[5];

    // -- PROPERTIES 	------------------------------------

    public static GameObject Prefab 
	{
		// Loads the prefab from the bundle on first access and caches it in the static field
		// shared by all instances; if the load yields null, the next access tries again.
		get
		{
			if (prefab == null)
			{
                prefab = ChaosBundle.Get("Assets/Prefabs/UI/LoadoutUI.prefab");
			}

			return prefab;
		}
	}

    // -- METHODS 	    ------------------------------------

    private void Awake()
    {
        // The jagged arrays must be filled here, before any UpdateEntry call indexes them.
        arcanaBGs[0] = arcanaBGs0;
        arcanaBGs[1] = arcanaBGs1;
        arcanaBGs[2] = arcanaBGs2;
        arcanaBGs[3] = arcanaBGs3;
        arcanaBGs[4] = arcanaBGs4;
        arcanaBGs[5] = arcanaBGs5;

        arcanaImages[0] = arcanaImages0;
        arcanaImages[1] = arcanaImages1;
        arcanaImages[2] = arcanaImages2;
        arcanaImages[3] = arcanaImages3;
        arcanaImages[4] = arcanaImages4;
        arcanaImages[5] = arcanaImages5;

        // Registers the fixed labels with TextManager under their text keys.
        TextManager.AddUIRef("loadoutMenu-equipped", this.curLoadoutText, true);
        TextManager.AddUIRef("loadoutMenu-load", this.equipText, true);
        TextManager.AddUIRef("loadoutMenu-save", this.saveText, true);

        TextManager.AddUIRef("relicChestUI-typeCancel", this.cancelText, true);

        TextManager.AddUIRef("confirmWindow-confirm", this.yesText, true);
        TextManager.AddUIRef("confirmWindow-cancel", this.noText, true);
         
        // Slot name texts are registered with an empty key; their content is written by
        // UpdateEntry from the outfit name.
        TextManager.AddUIRef(string.Empty, this.loadoutText[0], true);
        TextManager.AddUIRef(string.Empty, this.loadoutText[1], true);
        TextManager.AddUIRef(string.Empty, this.loadoutText[2], true);
        TextManager.AddUIRef(string.Empty, this.loadoutText[3], true);
        TextManager.AddUIRef(string.Empty, this.loadoutText[4], true);
        TextManager.AddUIRef(string.Empty, this.loadoutText[5], true);

        //Each image gets its own material instance
        curOutfitImage.material = new Material(curOutfitImage.material);
        
        // UpdateEntry and UpdateCurrentLoadout set _PaletteIndex per image, so sharing one
        // material would make every image show the palette set last.
        for (int i = 0; i < outfitImages.Length; i++)
        {
            outfitImages[i].material = new Material(outfitImages[i].material);
        }
    }

    private void Start()
    {
        // Starts hidden: with no player stored, Deactivate skips the HUD and relic steps and only
        // resets state and the object.
        Deactivate();
    }

    private void Update()
    {
        // Nothing runs while closed or while the pause menu is paused; the steps below are ordered
        // so that each one that acts ends the frame.
        if (!isActive || GameUI.pauseMenu.paused)
        {
            return;
        }
        
        // The player's position is taken as a Vector2, dropping z. Opened at (0,0), a player at
        // (3,3) is about 4.24 away, which exceeds 4 and closes the menu.
        if (curPlayer == null || Vector2.Distance(curPlayer.transform.position, activationPosition) > maxDistance)
        {
            Deactivate();
            return;
        }

        // While a confirm is pending, the window takes all input and navigation stops.
        if (confirmingEquip || confirmingSave)
        {
            HandleConfirm();
            return;
        }

        // Only the flag is set; HandleConfirm shows the window on the next frame that reaches it.
        if (inputDev.GetButtonDown("Confirm"))
        {
            confirmingEquip = true;
            return;
        }

        if (inputDev.GetButtonDown("Interact"))
        {
            confirmingSave = true;
            return;
        }

        // Closing happens on release, matching the Cancel handling in HandleConfirm.
        if (inputDev.GetButtonUp("Cancel"))
        {
            Deactivate();
            return;
        }

        HandleNavigation();
    }

	/// <summary>
	/// For each of the six slots: if the saved array is null, shorter than six or null at that
	/// index, the slot gets a fresh default entry; otherwise its outfit, relic and four skill ids
	/// are copied and Sanitize(curPlayer) runs on it. Default entries skip Sanitize. curPlayer must
	/// already be set, as Activate does first.
	/// </summary>
	private void LoadData()
    {
        if (loadoutEntries == null)
        {
            loadoutEntries = new LoadoutEntry[MaxLoadouts];
        }

        tempLoadoutEntries = GameDataManager.gameVars.GetLoadouts(curPlayer.playerID);

        for (int i = 0; i < MaxLoadouts; i++)
        {
            if (tempLoadoutEntries == null || i >= tempLoadoutEntries.Length || tempLoadoutEntries[i] == null)
            {
                //null entry, fill with defaults
                loadoutEntries[i] = new LoadoutEntry();
            }
            else
            {
                if(loadoutEntries[i] == null)
                {
                    loadoutEntries[i] = new LoadoutEntry();
                }

                //has an entry, copy it and validate 
                loadoutEntries[i].outfitID = tempLoadoutEntries[i].outfitID;
                loadoutEntries[i].relicID = tempLoadoutEntries[i].relicID;
                loadoutEntries[i].arcanaIDs[0] = tempLoadoutEntries[i].arcanaIDs[0];
                loadoutEntries[i].arcanaIDs[1] = tempLoadoutEntries[i].arcanaIDs[1];
                loadoutEntries[i].arcanaIDs[2] = tempLoadoutEntries[i].arcanaIDs[2];
                loadoutEntries[i].arcanaIDs[3] = tempLoadoutEntries[i].arcanaIDs[3];

                loadoutEntries[i].Sanitize(curPlayer);
            }
        }
    }

    private void UpdateAllEntries()
    {
        for (int i = 0; i < loadoutEntries.Length; i++)
        {
            UpdateEntry(i);
        }
    }

    /// <summary>
    /// Slot 3 always gets index 2, whatever its skill. Other slots get 1 only when the player's
    /// skillsDict contains the id and that skill's element is Chaos, and 0 otherwise, including for
    /// no player, an unknown id or an empty one. A Chaos skill gives 1 in slot 1 but 2 in slot 3.
    /// </summary>
    private int GetArcanaBGIndex(int arcanaImageSlot = 0, string skillID = "")
    {
        //Signature slot
        if (arcanaImageSlot == 3)
        {
            return 2;
        }

        else if (curPlayer != null && curPlayer.skillsDict != null && curPlayer.skillsDict.ContainsKey(skillID) && curPlayer.skillsDict[skillID].element == ElementType.Chaos)
        {
            return 1;
        }

        return 0;
    }

    /// <summary>
    /// Redraws one row from loadoutEntries; a null entry is replaced by a default one first.
    /// Outfit.OutfitDict is indexed directly, so the entry's outfitID must be a key in it.
    /// </summary>
    private void UpdateEntry(int entryIndex = 0)
    {
        if (loadoutEntries[entryIndex] == null)
        {
            loadoutEntries[entryIndex] = new LoadoutEntry();
        }
		relicImages[entryIndex].sprite = IconManager.GetItemIcon(loadoutEntries[entryIndex].relicID);
		loadoutText[entryIndex].text = TextManager.GetOutfitName(loadoutEntries[entryIndex].outfitID);
		outfitImages[entryIndex].material.SetFloat("_PaletteIndex", Outfit.OutfitDict[loadoutEntries[entryIndex].outfitID].outfitColorIndex);

        // One loop index serves the background image, the skill image and arcanaIDs, so all three
        // need the same length for a row.
        for (int i = 0; i < arcanaBGs[entryIndex].Length; i++)
        {
			arcanaBGs[entryIndex][i].sprite = arcanaBGSprites[GetArcanaBGIndex(i, loadoutEntries[entryIndex].arcanaIDs[i])];
			arcanaImages[entryIndex][i].sprite = IconManager.GetSkillIcon(loadoutEntries[entryIndex].arcanaIDs[i]);
        }
    }

    /// <summary>
    /// With no argument, mirrors the player's live outfit, relic and four role skills, or resets
    /// the card data and returns before redrawing when there is no player. With a slot, copies it,
    /// except that when Outfit.OutfitIsInUse reports the slot's outfit as in use for this player
    /// id, the player's current outfit is kept. Either filled path then picks a new pose and
    /// redraws the relic, palette and skill icons.
    /// </summary>
    private void UpdateCurrentLoadout(LoadoutEntry givenLoadout = null)
    {
        if(givenLoadout == null)
        {
            if(curPlayer == null)
            {
                curLoadout.Reset();
                return;
            }

            curLoadout.outfitID = curPlayer.outfitID;
            curLoadout.relicID = curPlayer.designatedItemID;
            curLoadout.arcanaIDs[0] = curPlayer.GetBasicSkill().skillID;
            curLoadout.arcanaIDs[1] = curPlayer.GetDashSkill().skillID;
            curLoadout.arcanaIDs[2] = curPlayer.GetAnyStandardSkill().skillID;
            curLoadout.arcanaIDs[3] = curPlayer.GetSignatureSkill().skillID;
        }
        else
        {
            if(Outfit.OutfitIsInUse(givenLoadout.outfitID, curPlayer.playerID))
            {
                curLoadout.outfitID = curPlayer.outfitID;
            }
            else
            {
                curLoadout.outfitID = givenLoadout.outfitID;
            }
            curLoadout.relicID = givenLoadout.relicID;
            curLoadout.arcanaIDs[0] = givenLoadout.arcanaIDs[0];
            curLoadout.arcanaIDs[1] = givenLoadout.arcanaIDs[1];
            curLoadout.arcanaIDs[2] = givenLoadout.arcanaIDs[2];
            curLoadout.arcanaIDs[3] = givenLoadout.arcanaIDs[3];
        }

        RandomizeCamPose();

		curRelicImage.sprite = IconManager.GetItemIcon(curLoadout.relicID);
		curOutfitImage.material.SetFloat("_PaletteIndex", Outfit.OutfitDict[curLoadout.outfitID].outfitColorIndex);

        for (int i = 0; i < curArcanaImages.Length; i++)
        {
            curArcanaImages[i].sprite = IconManager.GetSkillIcon(curLoadout.arcanaIDs[i]);
            curArcanaBGs[i].sprite = arcanaBGSprites[GetArcanaBGIndex(i, curLoadout.arcanaIDs[i])];
        }
    }

    /// <summary>
    /// The first call only opens the window. The highlighted answer is stored only as text colors
    /// and is compared against Globals.uiSelectedColor, so Confirm acts only when Yes carries that
    /// color; either way the window then closes and the confirming flags clear.
    /// </summary>
    private void HandleConfirm()
    {
        if (!confirmVisible)
        {
            ToggleConfirmWindow(true);
            return;
        }

        if (inputDev.GetButtonDown("Confirm"))
        {
            if (yesText.color == Globals.uiSelectedColor)
            {
                if (confirmingEquip)
                {
                    EquipSelected();
                }
                else
                {
                    SaveCurrent();
                }
            }

            ToggleConfirmWindow(false);

            return;
        }

        if (inputDev.GetButtonUp("Cancel"))
        {
            ToggleConfirmWindow(false);

            return;
        }

        // The move sound plays on every Up or Down press, even one that changes nothing.
        if (inputDev.DirectionWasPressed(InputDirection.Down) || inputDev.DirectionWasPressed(InputDirection.Up))
        {
            SoundManager.PlayAudio("MenuMove");

            // Down is ignored while Yes is highlighted and Up while No is, so each direction can
            // only move toward one answer.
            if ((inputDev.DirectionWasPressed(InputDirection.Down) && yesText.color == Globals.uiSelectedColor) || (inputDev.DirectionWasPressed(InputDirection.Up) && noText.color == Globals.uiSelectedColor))
            {
                return;
            }

            if (yesText.color == Globals.uiSelectedColor)
            {
                yesText.color = Globals.uiNotSelectedColor;
                noText.color = Globals.uiSelectedColor;
            }
            else
            {
                yesText.color = Globals.uiSelectedColor;
                noText.color = Globals.uiNotSelectedColor;
            }
        }
    }

    /// <summary>
    /// Also the single place where both confirming flags are cleared, which hands Update back to
    /// normal input.
    /// </summary>
    private void ToggleConfirmWindow(bool show = true)
    {
        //Saving is locked in PvP
        if (confirmingSave && (GameController.pvpOn || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("PvP")))
        {
            SoundManager.PlayAudio("MenuError");

            confirmingSave = false;

            return;
        }

        // Each call resets the highlight to No, so pressing Confirm again without moving closes
        // the window and does nothing.
        noText.color = Globals.uiSelectedColor;
        yesText.color = Globals.uiNotSelectedColor;

        if(confirmingEquip)
        {
            confirmText.text = TextManager.GetUIText("loadoutMenu-load");
        }
        else
        {
            confirmText.text = TextManager.GetUIText("loadoutMenu-save");
        }

        // Keeps the window's x and moves it to the y of the selected slot's row.
        confirmRectTrans.anchoredPosition = new Vector3(confirmRectTrans.anchoredPosition.x, loadoutRectTrans[curNavIndex].anchoredPosition.y);

        if (show)
        {
            confirmObj.SetActive(true);
            confirmVisible = true;
            SoundManager.PlayAudio("Equip");
        }
        else
        {
            confirmVisible = false;
            confirmingEquip = false;
            confirmingSave = false;
            confirmObj.SetActive(false);
        }
    }

    /// <summary>
    /// Applies the selected slot: updates the card, equips the outfit and saves, empties the
    /// inventory, and outside PvP grants the slot's relic. The four role slot numbers are read
    /// first; then every skill slot is emptied and each role's new skill goes into the slot that
    /// role held. The outgoing signature skill loses its signature flag and empowerment before the
    /// clear.
    /// </summary>
    private void EquipSelected()
    {
        UpdateCurrentLoadout(loadoutEntries[curNavIndex]);
        SoundManager.PlayAudio("Equip");

        if (curPlayer == null)
        {
            return;
        }
		
        curPlayer.EquipOutfit(curLoadout.outfitID);
        GameDataManager.Save();

        //Clear inventory if it is occupied
        curPlayer.inventory.ClearInventory(false, true, false);

        //Prevent relic spawning on pvp map
        if (!GameController.pvpOn && !UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Contains("PvP"))
        {
            curPlayer.GiveDesignatedItem(curLoadout.relicID);
        }
        
        basicSlot = curPlayer.GetBasicSkill().skillSlot;
        dashSlot = curPlayer.GetDashSkill().skillSlot;
        stdSlot = curPlayer.GetAnyStandardSkill().skillSlot;
        tempSkill = curPlayer.GetSignatureSkill();
        sigSlot = tempSkill.skillSlot;

        tempSkill.isSignature = false;
        tempSkill.SetEmpowered(false, EmpowerStatMods.DefaultEmpowerMod);

        for (int i = 0; i < Player.maxSkillCount; i++)
        {
            //Assume we are gonna change all skills anyway
            curPlayer.AssignSkillSlot(i, string.Empty);
        }

		curPlayer.AssignSkillSlot(basicSlot, curLoadout.arcanaIDs[0]);
		curPlayer.AssignSkillSlot(dashSlot, curLoadout.arcanaIDs[1]);
		curPlayer.AssignSkillSlot(stdSlot, curLoadout.arcanaIDs[2]);
		curPlayer.AssignSkillSlot(sigSlot, curLoadout.arcanaIDs[3], true, true);
		
		// Redraws the cooldown HUD after the skill slots change.
		curPlayer.lowerHUD.cooldownUI.RefreshEntries();
		
		// Flashes the card's glass white and fades its alpha to 0 over 0.25 seconds, ignoring time
		// scale.
		curGlassFlash.enabled = false;
        curGlassFlash.enabled = true;
        curGlassFlash.color = Color.white;
		curGlassFlash.CrossFadeAlpha(0, 0.25f, true);
        
        // Equipping also restores health when it is below full.
        if (curPlayer.health.HealthPercentage != 1)
        {
            curPlayer.health.RestoreHealth(999, false, false, true, true);
        }
    }

    /// <summary>
    /// Overwrites the selected slot with the player's live outfit, relic and four role skills,
    /// hands it to gameVars and redraws the row; writing to storage is left to Deactivate through
    /// isDirty. The row's dimmer is turned on white and faded out as a flash.
    /// </summary>
    private void SaveCurrent()
    {
        SoundManager.PlayAudio("CameraShutter");

        loadoutEntries[curNavIndex].outfitID = curPlayer.outfitID;
        loadoutEntries[curNavIndex].relicID = curPlayer.designatedItemID;
        loadoutEntries[curNavIndex].arcanaIDs[0] = curPlayer.GetBasicSkill().skillID;
        loadoutEntries[curNavIndex].arcanaIDs[1] = curPlayer.GetDashSkill().skillID;
        loadoutEntries[curNavIndex].arcanaIDs[2] = curPlayer.GetAnyStandardSkill().skillID;
        loadoutEntries[curNavIndex].arcanaIDs[3] = curPlayer.GetSignatureSkill().skillID;

        GameDataManager.gameVars.SetLoadoutEntry(loadoutEntries[curNavIndex], curNavIndex, curPlayer.playerID);
        UpdateEntry(curNavIndex);

        loadoutDimmers[curNavIndex].enabled = true;
        loadoutDimmers[curNavIndex].color = Color.white;
        loadoutDimmers[curNavIndex].CrossFadeAlpha(0.0f, 0.25f, true);
        isDirty = true;
    }

    /// <summary>
    /// Neutral input clears both timers and re-arms the longer first delay. Only Up and Down move;
    /// other directions return without starting a timer.
    /// </summary>
    private void HandleNavigation()
    {
        curInputDir = Globals.GetInputDirection(inputDev.GetMoveVector());

        if (curInputDir == InputDirection.None)
        {
            initNavDelayReset = true;
            navTimer.IsRunning = false;
            autoNavTimer.IsRunning = false;
            return;
        }

        if (navTimer.IsRunning || autoNavTimer.IsRunning)
        {
            return;
        }

        if (curInputDir == InputDirection.Up)
        {
            curNavIndex--;
        }
        else if (curInputDir == InputDirection.Down)
        {
            curNavIndex++;
        }
        else
        {
            return;
        }

        // Wraps at both ends: Up from slot 0 goes to 5, Down from slot 5 goes to 0.
        if (curNavIndex < 0)
        {
            curNavIndex = MaxLoadouts - 1;
        }
        else if (curNavIndex > MaxLoadouts - 1)
        {
            curNavIndex = 0;
        }

        SoundManager.PlayAudio("MenuMove");

        if (initNavDelayReset)
        {
            initNavDelayReset = false;
            navTimer.IsRunning = true;
        }
        else
        {
            autoNavTimer.IsRunning = true;
        }

        HighlightLoadout(curNavIndex);
    }

    /// <summary>
    /// The chosen row shows its marker and no dimmer; every other row is dimmed with dimmerColor
    /// (black at 0.6 alpha).
    /// </summary>
    private void HighlightLoadout(int givenIndex = 0)
    {
        for (int i = 0; i < MaxLoadouts; i++)
        {
            if (givenIndex == i)
            {
                loadoutSelMarkers[i].enabled = true;
                loadoutDimmers[i].color = dimmerColor;
                loadoutDimmers[i].enabled = false;
            }
            else
            {
                loadoutSelMarkers[i].enabled = false;
                loadoutDimmers[i].color = dimmerColor;
                loadoutDimmers[i].enabled = true;
            }
        }
    }

    private void RandomizeCamPose()
    {
        // The image is resized to the chosen sprite, since poses can differ in size.
        curOutfitImage.sprite = wizardPoses.GetRandomValue();
        curOutfitImage.SetNativeSize();
    }

    /// <summary>
    /// A null player is ignored. The player and input device are stored before LoadData and
    /// UpdateCurrentLoadout, which read them; the relic id is recorded for Deactivate, the button
    /// prompts follow the device's input scheme, and the player's lower HUD is hidden while the
    /// menu is open.
    /// </summary>
    public void Activate(Player givenPlayer, Vector2 givenPos)
    {
        if(givenPlayer == null)
        {
            return;
        }

        curNavIndex = 0;
        RandomizeCamPose();
        HighlightLoadout(curNavIndex);

        ToggleConfirmWindow(false);

        this.gameObject.SetActive(true);
        curPlayer = givenPlayer;
        inputDev = givenPlayer.inputDevice;

        startRelicID = curPlayer.designatedItemID;
        
        curGlassFlash.color = Globals.transparentColor;
        LoadData();
        UpdateAllEntries();
        UpdateCurrentLoadout();

        cancelImage.sprite = GameUI.GetInputSprite(inputDev.inputScheme, "Cancel");
        saveImage.sprite = GameUI.GetInputSprite(inputDev.inputScheme, "Interact");
        equipImage.sprite = GameUI.GetInputSprite(inputDev.inputScheme, "Confirm");
        
        isDirty = false;
        isActive = true;

        GameUI.ToggleLowerHud(false, curPlayer.playerID);

        activationPosition = givenPos;
    }

    //Restore the HUD and show a notice if the relic changed.
    private void Deactivate()
    {
        // The player's FSM is returned to its default state.
        if (curPlayer != null)
        {
            GameUI.ToggleLowerHud(true, curPlayer.playerID);

            curPlayer.fsm.ChangeState(curPlayer.fsm.defaultStateName, false);

            if(curPlayer.designatedItemID != startRelicID)
            {
                curPlayer.newItemNoticeUI.Display(TextManager.GetItemName(curPlayer.designatedItemID), IconManager.GetItemIcon(curPlayer.designatedItemID));
                SoundManager.PlayAudio("Powerup");
            }
        }

        ToggleConfirmWindow(false);

        startRelicID = null;

        curPlayer = null;
        inputDev = null;
        this.isActive = false;

        this.gameObject.SetActive(false);

        curNavIndex = 0;

        // Game vars are written only when a slot was saved during this session.
        if (isDirty)
        {
            GameDataManager.SaveGameVars();
        }

        isDirty = false;
    }

    /// <summary>
    /// Scratch for Mirror, holding each element's position before it is re-anchored.
    /// </summary>
    private Vector2 tempAnchorPosition;

    /// <summary>
    /// Re-anchors the card, camera and confirm window to the middle of the right edge and flips the
    /// selection markers horizontally. The card's x becomes minus half its width; the camera and
    /// window keep their y and take the negation of their previous x.
    /// </summary>
    public void Mirror()
    {
        //Mirror card
        cardRectTrans.anchorMin = new Vector2(1,0.5f);
        cardRectTrans.anchorMax = new Vector2(1,0.5f);
        cardRectTrans.anchoredPosition = new Vector2(-cardRectTrans.rect.width/2, cardRectTrans.anchoredPosition.y);
        for (int i = 0; i < loadoutSelMarkers.Length; i++)
        {
            loadoutSelMarkers[i].transform.localScale = Globals.ScaleVecFlipX;
        }

        tempAnchorPosition = cameraRectTrans.anchoredPosition;
        cameraRectTrans.anchorMin = new Vector2(1,0.5f);
        cameraRectTrans.anchorMax = new Vector2(1,0.5f);
        //mirror offset
        cameraRectTrans.anchoredPosition = new Vector2(-cameraRectTrans.rect.width/2, cameraRectTrans.anchoredPosition.y);
        //actual position
        cameraRectTrans.anchoredPosition = new Vector2(-tempAnchorPosition.x, tempAnchorPosition.y);

        //Confirmation window
        tempAnchorPosition = confirmRectTrans.anchoredPosition;
        confirmRectTrans.anchorMin = new Vector2(1,0.5f);
        confirmRectTrans.anchorMax = new Vector2(1,0.5f);
        confirmRectTrans.anchoredPosition = new Vector2(-confirmRectTrans.rect.width/2, confirmRectTrans.anchoredPosition.y);
        confirmRectTrans.anchoredPosition = new Vector2(-tempAnchorPosition.x, tempAnchorPosition.y);
    }
}
