/*
 * Drives a wardrobe menu that lays one icon per registered outfit on a ring, lets a player spin
 * the ring left or right to browse, and equips the highlighted outfit on confirm. Start builds the
 * outfit list and the ring, then hides the menu. Activate binds a player, loads their current
 * outfit and shows the menu. Deactivate sends a bound player's state machine back to its default
 * state and hides the menu again. Each frame, Update either finishes a ring rotation in progress
 * or, when idle, reads input and then closes the menu, moves the selection or equips.
 */
using Chaos;
using Chaos.ArrayExtensions;
using Rewired;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class WardrobeUI : MonoBehaviour
{
    /// <summary>
    /// Caches the child components the menu touches. The five per-outfit arrays are sized to the
    /// outfit count and share indices with availableOutfitList.
    /// </summary>
    private class WardrobeObjRef
    {
        public Animator anim;
        public Transform outfitTrans;
        public Transform playerImageTrans;
        public Image[] playerImages;
        public Image playerImage;
        public Image[] outfitImageArray;
        public Image[] outfitBGImageArray;
        public Image[] outfitLockedImageArray;
        public Image[] outfitSelImageArray;
        public Animator[] outfitAnimArray;

        public Text infoTitleText;
        public Text infoDescText;
    }

    private static GameObject prefab;
    /// <summary>
    /// Loaded from the bundle on first access and kept in the static field afterwards, so every
    /// later read returns the same object.
    /// </summary>
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/UI/WardrobeUI.prefab")); }
    }

    /// <summary>
    /// Set only by Activate and cleared by Deactivate, and Update skips input handling while it is
    /// false.
    /// </summary>
    public bool isActive;

    private WardrobeUI.WardrobeObjRef wrRef;

    /// <summary>
    /// Outline colour for the selected outfit icon and the player images: white at 75 percent
    /// alpha, as opposed to the dark opaque colour used for every other icon.
    /// </summary>
    private Color curOutfitOutlineColor = new Color(1.0f, 1.0f, 1.0f, 0.75f);
    private Color outfitOutlineColor = new Color(0.207f, 0.18824f, 0.16863f);

    /// <summary>
    /// True until the first step of a held direction. It picks which of the two timers gates the
    /// next step and is set again whenever the stick returns to neutral.
    /// </summary>
    private bool initNavDelayReset = true;
    /// <summary>
    /// The first step of a hold starts navTimer, built with 0.30, and later steps start
    /// autoNavTimer, built with 0.15, so the first step of a hold gets the larger delay value.
    /// </summary>
    private ChaosQuickStopwatch navTimer = new ChaosQuickStopwatch(0.30f);
    private ChaosQuickStopwatch autoNavTimer = new ChaosQuickStopwatch(0.15f);

    /// <summary>
    /// Radians per second the ring turns while animating. At 3π, one step of π/4 (eight outfits)
    /// takes about 0.083 seconds.
    /// </summary>
    private float rotationSpeed = Mathf.PI * 3.0f;
    /// <summary>
    /// World distance from the activation point beyond which Update closes the menu.
    /// </summary>
    private float maxDistance = 4.0f;

    private Player player;
    private ChaosInputDevice inputDev;
    private Vector2 inputVector;

    private string currentOutfitID;
    private int currentOutfitIndex;
    private int totalOutfitCount;
    private List<Outfit> availableOutfitList;
    private int offsetIndex;

    /// <summary>
    /// Which child of PlayerImage is shown. It is kept across calls because it is passed back into
    /// GetRandomIndex.
    /// </summary>
    private int currentPlayerImageIndex;

    private Vector2 activationPosition = Vector2.zero;

    /// <summary>
    /// The ring animates from currentAngle toward targetAngle. Navigation moves targetAngle by one
    /// angleIncrement per step, and Update treats unequal values as a rotation in progress.
    /// </summary>
    private float targetAngle;
    private float currentAngle;
    private float angleIncrement;
    /// <summary>
    /// Sign of the current spin: -1 after a Left step, 1 after a Right step, and 0 once Update has
    /// snapped to the target.
    /// </summary>
    private int rotationOrientation = 0;

    /// <summary>
    /// Builds the outfit list from every entry of Outfit.OutfitDict, then builds the ring and
    /// references, and hides the menu until Activate is called. The list order fixes each outfit's
    /// slot on the ring.
    /// </summary>
    private void Start()
    {
        availableOutfitList = new List<Outfit>();
        foreach(KeyValuePair<string, Outfit> kvPair in Outfit.OutfitDict)
            availableOutfitList.Add(kvPair.Value);
        totalOutfitCount = availableOutfitList.Count;

        // Angle between neighbouring ring slots, splitting one full turn evenly: 5 outfits give
        // 2π/5, about 1.257 radians.
        angleIncrement = 2.0f * Mathf.PI / totalOutfitCount;

        SetObjectReferences();
        // No player is bound yet, so this only clears fields and deactivates the GameObject.
        Deactivate();
    }

    /// <summary>
    /// Syncs the ring with the bound player's equipped outfit: it finds that outfit's index, paints
    /// each icon as locked or unlocked, and places the ring at that index with no animation.
    /// </summary>
    private void LoadOutfits()
    {
        currentOutfitID = player.playerData.outfitName;

        // Linear search by ID. If nothing matches, currentOutfitIndex keeps whatever value it had
        // before.
        for(int k = 0; k < totalOutfitCount; ++k)
        {
            if(availableOutfitList[k].outfitID == currentOutfitID)
            {
                currentOutfitIndex = k;
                break;
            }
        }

        for(int i = 0; i < totalOutfitCount; ++i)
        {
            offsetIndex = (i + currentOutfitIndex) % totalOutfitCount;
            // Unlocked icons get their outfit's palette index and are shown. Locked ones get
            // palette 22, and their outfit, background and selection images are hidden, while the
            // locked background is left untouched.
            if(availableOutfitList[i].unlocked)
            {
                wrRef.outfitImageArray[i].material.SetFloat("_PaletteIndex", availableOutfitList[i].outfitColorIndex);
                wrRef.outfitSelImageArray[i].material.SetFloat("_PaletteIndex", availableOutfitList[i].outfitColorIndex);
                wrRef.outfitBGImageArray[i].enabled = true;
                wrRef.outfitImageArray[i].enabled = true;
                wrRef.outfitSelImageArray[i].enabled = true;
            }
            else
            {
                wrRef.outfitImageArray[i].material.SetFloat("_PaletteIndex", 22.0f);
                wrRef.outfitSelImageArray[i].material.SetFloat("_PaletteIndex", 22.0f);
                wrRef.outfitBGImageArray[i].enabled = false;
                wrRef.outfitImageArray[i].enabled = false;
                wrRef.outfitSelImageArray[i].enabled = false;
            }
        }

        // Ring angle for the current index is π/2 plus one increment per slot, so index 2 of 4
        // outfits gives π/2 + π = 3π/2.
        currentAngle = Mathf.PI / 2.0f + angleIncrement * currentOutfitIndex;

        // Equal angles tell Update that no rotation is pending, so the ring jumps straight to this
        // position.
        targetAngle = currentAngle;
        HandleSelectionRotation(currentAngle, currentOutfitIndex);
        UpdateOutfits(currentOutfitIndex);
        HandleOutfitOutlines(currentOutfitIndex);
    }

    /// <summary>
    /// Runs once from Start, after totalOutfitCount and angleIncrement are set, because both size
    /// and place the per-outfit instances.
    /// </summary>
    private void SetObjectReferences()
    {
        wrRef = new WardrobeUI.WardrobeObjRef();

        wrRef.anim = GetComponent<Animator>();

        wrRef.outfitTrans = transform.Find("Outfits");

        wrRef.playerImageTrans = transform.Find("PlayerImage");

        wrRef.playerImages = new Image[wrRef.playerImageTrans.childCount];
        int imgIdx = 0;
        foreach(Transform t in wrRef.playerImageTrans)
        {
            wrRef.playerImages[imgIdx] = t.GetComponent<Image>();
            // Each image gets its own material copy, so later palette and outline changes affect
            // only that image and not the shared asset.
            wrRef.playerImages[imgIdx].material = new Material(wrRef.playerImages[imgIdx].material);
            wrRef.playerImages[imgIdx].material.SetColor("_OutlineColor", curOutfitOutlineColor);
            ++imgIdx;
        }

        wrRef.outfitImageArray = new Image[totalOutfitCount];
        wrRef.outfitBGImageArray = new Image[totalOutfitCount];
        wrRef.outfitSelImageArray = new Image[totalOutfitCount];
        wrRef.outfitAnimArray = new Animator[totalOutfitCount];
        wrRef.outfitLockedImageArray = new Image[totalOutfitCount];
        currentAngle = Mathf.PI / 2.0f;
        RectTransform rectTransform;
        for(int i = 0; i < totalOutfitCount; ++i)
        {
            GameObject newOutfitInst = Instantiate(ChaosBundle.Get("Assets/Prefabs/UI/WardrobeUIOutfit.prefab"));
            newOutfitInst.transform.SetParent(wrRef.outfitTrans);

            rectTransform = newOutfitInst.GetComponent<RectTransform>();
            // Slots go clockwise from the top on a circle of radius 58. With 4 outfits, slot 0 is
            // at (0, 58), slot 1 at (58, 0), slot 2 at (0, -58) and slot 3 at (-58, 0).
            rectTransform.anchoredPosition = 58.0f * new Vector2(Mathf.Cos(currentAngle), Mathf.Sin(currentAngle));
            currentAngle -= angleIncrement;
            rectTransform.localScale = Vector3.one;

            wrRef.outfitBGImageArray[i] = newOutfitInst.transform.Find("OutfitBG").GetComponent<Image>();
            wrRef.outfitSelImageArray[i] = newOutfitInst.transform.Find("OutfitSelectEffect").GetComponent<Image>();
            wrRef.outfitAnimArray[i] = newOutfitInst.GetComponent<Animator>();
            wrRef.outfitImageArray[i] = newOutfitInst.transform.Find("Outfit").GetComponent<Image>();
            wrRef.outfitImageArray[i].material = new Material(wrRef.outfitImageArray[i].material);
            // The selection effect copies the outfit image's already-copied material, so it starts
            // from the same settings but can be changed separately.
            wrRef.outfitSelImageArray[i].material = new Material(wrRef.outfitImageArray[i].material);
            wrRef.outfitLockedImageArray[i] = newOutfitInst.transform.Find("OutfitBGLocked").GetComponent<Image>();
        }
        // Leaves both angles at π/2 minus one full turn, and LoadOutfits overwrites them before
        // the ring is shown.
        targetAngle = currentAngle;
        rotationOrientation = 0;

        wrRef.infoTitleText = transform.Find("InfoBox/TitleText").GetComponent<Text>();
        wrRef.infoDescText = transform.Find("InfoBox/MainText").GetComponent<Text>();

        // Registers both info texts with TextManager under an empty key.
        TextManager.AddUIRef(string.Empty, wrRef.infoTitleText);
        TextManager.AddUIRef(string.Empty, wrRef.infoDescText);
    }

    /// <summary>
    /// Refreshes the large preview and the info box for one outfit. An unlocked outfit shows a
    /// randomly chosen player image painted with its palette, and a locked one hides every player
    /// image.
    /// </summary>
    private void UpdateOutfits(int givenIndex)
    {
        bool unlock = availableOutfitList[givenIndex].unlocked;
        if(unlock)
        {
            currentPlayerImageIndex = wrRef.playerImages.GetRandomIndex(0, currentPlayerImageIndex);
            wrRef.playerImages[currentPlayerImageIndex].material.SetFloat("_PaletteIndex", availableOutfitList[givenIndex].outfitColorIndex);
        }

        for(int i = 0; i < wrRef.playerImages.Length; ++i)
        {
            wrRef.playerImages[i].gameObject.SetActive(unlock && i == currentPlayerImageIndex);
        }

        // Multiplies the current x scale by -1 half the time, so the preview's facing toggles at
        // random on each call while y and z stay as they were.
        wrRef.playerImageTrans.localScale = new Vector3((Random.value>0.5f?-1.0f:1.0f)*wrRef.playerImageTrans.localScale.x, 
            1*wrRef.playerImageTrans.localScale.y, 
            1*wrRef.playerImageTrans.localScale.z);

        LoadInfo(availableOutfitList[givenIndex]);
    }

    /// <summary>
    /// The parameter shadows the field of the same name, so the given index alone decides which
    /// icon gets the highlight outline.
    /// </summary>
    private void HandleOutfitOutlines(int currentOutfitIndex)
    {
        for(int i = 0; i < wrRef.outfitImageArray.Length; ++i)
        {
            wrRef.outfitImageArray[i].material.SetColor("_OutlineColor", currentOutfitIndex == i ? curOutfitOutlineColor : outfitOutlineColor);
        }
    }

    /// <summary>
    /// Turns the ring container to givenAngle and counter-turns each icon's images so they do not
    /// spin with it. Every slot except givenIndex is shrunk to 75 percent.
    /// </summary>
    private void HandleSelectionRotation(float givenAngle, int givenIndex)
    {
        wrRef.outfitTrans.rotation = Globals.GetRotationQuaternion(new Vector2(Mathf.Cos(givenAngle), Mathf.Sin(givenAngle)));
        for(int i = 0; i < wrRef.outfitImageArray.Length; ++i)
        {
            // Outfit and selection images use the angle's direction with x mirrored, while the
            // background and locked images simply negate the container's Euler angles.
            wrRef.outfitImageArray[i].transform.localEulerAngles = Globals.GetRotationVector(new Vector2(-Mathf.Cos(givenAngle), Mathf.Sin(givenAngle)));
            wrRef.outfitSelImageArray[i].transform.localEulerAngles = Globals.GetRotationVector(new Vector2(-Mathf.Cos(givenAngle), Mathf.Sin(givenAngle)));
            wrRef.outfitBGImageArray[i].transform.localEulerAngles = -wrRef.outfitTrans.localEulerAngles;
            wrRef.outfitLockedImageArray[i].transform.localEulerAngles = -wrRef.outfitTrans.localEulerAngles;
            wrRef.outfitSelImageArray[i].transform.parent.localScale = i == givenIndex ? Vector3.one : 0.75f * Vector3.one;
        }
    }

    /// <summary>
    /// Unlocked outfits show their localized name and description, except the outfit whose ID
    /// equals Outfit.normalID, which shows the literal placeholder as its description. Locked
    /// outfits share one fixed title and text.
    /// </summary>
    private void LoadInfo(Outfit givenOutfit)
    {
        if(givenOutfit.unlocked)
        {
            wrRef.infoTitleText.text = TextManager.GetOutfitName(givenOutfit.outfitID);
            wrRef.infoDescText.text = givenOutfit.outfitID != Outfit.normalID ? givenOutfit.GetDescription(false) : "????";
        }
        else
        {
            wrRef.infoTitleText.text = TextManager.GetUIText("wardrobeUI-outfitLockedTitle");
            wrRef.infoDescText.text = TextManager.GetUIText("wardrobeUI-outfitLockedText");
        }
    }

    /// <summary>
    /// A null player is ignored and leaves the menu as it was. The player must be stored before
    /// LoadOutfits, which reads player.playerData.
    /// </summary>
    public void Activate(Player givenPlayer, Vector2 givenPosition)
    {
        if(givenPlayer == null) return;
        gameObject.SetActive(true);

        player = givenPlayer;
        inputDev = player.inputDevice;
        LoadOutfits();

        isActive = true;
        activationPosition = givenPosition;
    }

    /// <summary>
    /// With no player bound, this only resets fields and hides the menu. Otherwise it first sends
    /// the player's state machine back to its default state.
    /// </summary>
    public void Deactivate()
    {
        if(player != null)
            player.fsm.ChangeState(player.fsm.defaultStateName);

        player = null;
        inputDev = null;

        isActive = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs only while the GameObject is active. A pending rotation takes the whole frame and
    /// returns early, so the input, pause and distance checks wait until the ring has settled.
    /// </summary>
    private void Update()
    {
        if(targetAngle != currentAngle)
        {
            // Advances by rotationSpeed times the frame time in the direction of
            // rotationOrientation. Exact float equality later holds because an overshoot snaps to
            // targetAngle.
            currentAngle += Time.deltaTime * rotationSpeed * rotationOrientation;

            switch(rotationOrientation)
            {
                case -1:
                    if(currentAngle < targetAngle)
                    {
                        // An overshoot past the target ends the spin: the angle is clamped, the
                        // direction cleared, and the preview refreshed for the new index, which
                        // changed when the step was taken.
                        currentAngle = targetAngle;
                        rotationOrientation = 0;
                        UpdateOutfits(currentOutfitIndex);
                    }
                    break;
                case 1:
                    if (currentAngle > targetAngle)
                    {
                        currentAngle = targetAngle;
                        rotationOrientation = 0;
                        UpdateOutfits(currentOutfitIndex);
                    }
                    break;
                default:
                    break;
            }

            HandleSelectionRotation(currentAngle, currentOutfitIndex);
            HandleOutfitOutlines(currentOutfitIndex);
            return;
        }

        if (!isActive || GameUI.pauseMenu.paused) return;

        // Closes the menu when the player is gone or has moved more than maxDistance from where
        // Activate was called.
        if(player == null || Vector2.Distance(player.transform.position, activationPosition) > maxDistance)
        {
            Deactivate();
            return;
        }

        HandleOutfitSelection();

        //Confirm Input
        if(inputDev.GetButtonDown("Confirm"))
        {
            // Confirm reacts on press and returns, so Cancel is not read in the same frame.
            AssignOutfit(availableOutfitList[currentOutfitIndex], currentOutfitIndex);
            return;
        }

        //Cancel Input
        if(inputDev.GetButtonUp("Cancel"))
        {
            // Cancel reacts on release, not on press.
            Deactivate();
            return;
        }
    }

    /// <summary>
    /// Equips only when Outfit.OutfitIsInUse reports false for this ID and player and EquipOutfit
    /// then succeeds. Because of the &amp;&amp;, EquipOutfit is not called for an outfit in use.
    /// Success plays the icon's Select animation from its start and saves, and any failure plays
    /// the error sound.
    /// </summary>
    private void AssignOutfit(Outfit givenOutfit, int givenIndex)
    {
        //Assign Outfit
        if(!Outfit.OutfitIsInUse(givenOutfit.outfitID, player.playerID) && player.EquipOutfit(givenOutfit.outfitID))
        {
            SoundManager.PlayAudio("Equip");

            wrRef.outfitAnimArray[givenIndex].Play("Select", -1, 0.0f);

            GameDataManager.Save(true);
            return;
        }
        SoundManager.PlayAudio("MenuError");
    }

    /// <summary>
    /// Replaces the selected index with the result of one navigation step from the stick's
    /// horizontal input.
    /// </summary>
    private void HandleOutfitSelection()
    {
        currentOutfitIndex = GetNavigationIndex(currentOutfitIndex, GetInputDirection(inputDev.GetMoveVector()));
    }
    /// <summary>
    /// Moves the selection one slot per step, wrapping at both ends, and starts the ring rotation
    /// by shifting targetAngle and setting the spin direction. With 5 outfits, index 0 with Left
    /// gives 4, and index 4 with Right gives 0.
    /// </summary>
    private int GetNavigationIndex(int givenIndex, InputDirection givenInputDir)
    {
        // Neutral input sets the initial-delay flag again and stops both timers, so the next push
        // steps at once.
        if(givenInputDir == InputDirection.None)
        {
            initNavDelayReset = true;
            navTimer.IsRunning = false;
            autoNavTimer.IsRunning = false;
            return givenIndex;
        }

        // Holds the index while either delay timer still reports running.
        if(navTimer.IsRunning || autoNavTimer.IsRunning) return givenIndex;

        int nextIndex = givenIndex;
        switch(givenInputDir)
        {
            case InputDirection.Left:
                targetAngle -= angleIncrement;
                rotationOrientation = -1;
                nextIndex -= 1;
                if(nextIndex < 0)
                    nextIndex = totalOutfitCount - 1;
                break;
            case InputDirection.Right:
                targetAngle += angleIncrement;
                rotationOrientation = 1;
                nextIndex += 1;
                if(nextIndex >= totalOutfitCount)
                    nextIndex = 0;
                break;
            default:
                break;
        }

        if(nextIndex != givenIndex)
        {
            SoundManager.PlayAudio("MenuMove");
            // The first step of a hold starts navTimer, and further steps while the direction
            // stays held start autoNavTimer instead.
            if(initNavDelayReset)
            {
                initNavDelayReset = false;
                navTimer.IsRunning = true;
            }
            else
            {
                autoNavTimer.IsRunning = true;
            }
        }

        return nextIndex;
    }

    /// <summary>
    /// Only the x axis counts, with a dead zone of 0.35 each way: (0.2, 0.9) gives None and (-0.5,
    /// 0) gives Left, and Up and Down are never returned.
    /// </summary>
    private InputDirection GetInputDirection(Vector2 givenInputVec)
    {
        if(givenInputVec.x > 0.35f) return InputDirection.Right;
        if(givenInputVec.x < -0.35f) return InputDirection.Left;
        return InputDirection.None;
    }
}
