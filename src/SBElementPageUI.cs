/*
 * Drives the spell book's element list, which has six rows (Fire, Air, Earth, Lightning, Water,
 * Chaos). Each row has a label, an unlocked-count label, a normal and a selected icon, and a
 * new-spell marker. Awake resolves the rows by child name into per-element dictionaries. Load then
 * fills the counts from a Player and paints the selection. HandleElementSelection moves the
 * selected index with up and down input, gated by the base class's repeat delays, copies the
 * choice onto the parent SpellBookUI and repaints.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SBElementPageUI : SBPlayerUI
{
    public Transform eleTrans;
    /// <summary>
    /// Set by Load once counts and selection have been painted; nothing in this class sets it back
    /// to false.
    /// </summary>
    public bool loaded = false;
    /// <summary>
    /// Kept in step with currentElementIndex, because HandleElementSelection changes the index and
    /// derives this value from it through Globals.IntToElement.
    /// </summary>
    public ElementType currentElement;
    /// <summary>
    /// Expected to stay in 0 to 5, since the wraparound arithmetic in HandleElementSelection
    /// assumes exactly six entries.
    /// </summary>
    public int currentElementIndex;
    public SpellBookUI spellBookUI;

    /// <summary>
    /// Highlight rectangle that SetElementEntries moves onto whichever row is selected.
    /// </summary>
    private RectTransform selectionBGTrans;
    public Dictionary<ElementType, GameObject> eleIconDict;
    public Dictionary<ElementType, GameObject> eleIconSelDict;
    public Dictionary<ElementType, Text> eleTextDict;
    public Dictionary<ElementType, Text> eleCounterDict;
    public Dictionary<ElementType, Image> eleNewDict;

    public override void Awake()
    {
        base.Awake();

        transitionID = "ElementPageTransition";
        timeToHide = 0.18f;

        // Must be found before InitElementIcons and InitElementTxt run, because both resolve every
        // row as a child path under it; a missing child makes Find return null and the member
        // access after it throw.
        eleTrans = transform.Find("Elements");
        selectionBGTrans = eleTrans.Find("SelectionBG").transform as RectTransform;

        InitElementIcons();
        InitElementTxt();
    }

    public override void Start()
    {
        base.Start();
        // Cached so HandleElementSelection can push the chosen element up to the parent book.
        spellBookUI = GetComponentInParent<SpellBookUI>();
    }

    public void InitElementTxt()
    {
        eleTextDict = new Dictionary<ElementType, Text>();
        eleTextDict[ElementType.Fire] = eleTrans.Find("Fire/ElementText").GetComponent<Text>();
        eleTextDict[ElementType.Air] = eleTrans.Find("Air/ElementText").GetComponent<Text>();
        eleTextDict[ElementType.Earth] = eleTrans.Find("Earth/ElementText").GetComponent<Text>();
        eleTextDict[ElementType.Lightning] = eleTrans.Find("Lightning/ElementText").GetComponent<Text>();
        eleTextDict[ElementType.Water] = eleTrans.Find("Water/ElementText").GetComponent<Text>();
        eleTextDict[ElementType.Chaos] = eleTrans.Find("Chaos/ElementText").GetComponent<Text>();

        foreach (var ele in eleTextDict)
        {
            // Each label is registered under a key built from the enum name; for example Fire
            // gives spellBookUI-elementFire.
            TextManager.AddUIRef("spellBookUI-element" + ele.Key.ToString(), ele.Value, true);
        }

        eleCounterDict = new Dictionary<ElementType, Text>();
        eleCounterDict[ElementType.Fire] = eleTrans.Find("Fire/ElementCounter").GetComponent<Text>();
        eleCounterDict[ElementType.Air] = eleTrans.Find("Air/ElementCounter").GetComponent<Text>();
        eleCounterDict[ElementType.Earth] = eleTrans.Find("Earth/ElementCounter").GetComponent<Text>();
        eleCounterDict[ElementType.Lightning] = eleTrans.Find("Lightning/ElementCounter").GetComponent<Text>();
        eleCounterDict[ElementType.Water] = eleTrans.Find("Water/ElementCounter").GetComponent<Text>();
        eleCounterDict[ElementType.Chaos] = eleTrans.Find("Chaos/ElementCounter").GetComponent<Text>();

        foreach (var ele in eleCounterDict)
        {
            TextManager.AddUIRef("", ele.Value, true);
        }
    }

    public void InitElementIcons()
    {
        eleIconDict = new Dictionary<ElementType, GameObject>();
        // Row objects are found by the enum member's name, so renaming an ElementType member
        // requires renaming the matching child object too.
        eleIconDict[ElementType.Fire] = eleTrans.Find(ElementType.Fire.ToString() + "/ElementIcon").gameObject;
        eleIconDict[ElementType.Air] = eleTrans.Find(ElementType.Air.ToString() + "/ElementIcon").gameObject;
        eleIconDict[ElementType.Earth] = eleTrans.Find(ElementType.Earth.ToString() + "/ElementIcon").gameObject;
        eleIconDict[ElementType.Lightning] = eleTrans.Find(ElementType.Lightning.ToString() + "/ElementIcon").gameObject;
        eleIconDict[ElementType.Water] = eleTrans.Find(ElementType.Water.ToString() + "/ElementIcon").gameObject;
        eleIconDict[ElementType.Chaos] = eleTrans.Find(ElementType.Chaos.ToString() + "/ElementIcon").gameObject;

        eleIconSelDict = new Dictionary<ElementType, GameObject>();
        eleIconSelDict[ElementType.Fire] = eleTrans.Find(ElementType.Fire.ToString() + "/ElementSelIcon").gameObject;
        eleIconSelDict[ElementType.Air] = eleTrans.Find(ElementType.Air.ToString() + "/ElementSelIcon").gameObject;
        eleIconSelDict[ElementType.Earth] = eleTrans.Find(ElementType.Earth.ToString() + "/ElementSelIcon").gameObject;
        eleIconSelDict[ElementType.Lightning] = eleTrans.Find(ElementType.Lightning.ToString() + "/ElementSelIcon").gameObject;
        eleIconSelDict[ElementType.Water] = eleTrans.Find(ElementType.Water.ToString() + "/ElementSelIcon").gameObject;
        eleIconSelDict[ElementType.Chaos] = eleTrans.Find(ElementType.Chaos.ToString() + "/ElementSelIcon").gameObject;

        eleNewDict = new Dictionary<ElementType, Image>();
        eleNewDict[ElementType.Fire] = eleTrans.Find(ElementType.Fire.ToString() + "/NewMarker").GetComponent<Image>();
        eleNewDict[ElementType.Air] = eleTrans.Find(ElementType.Air.ToString() + "/NewMarker").GetComponent<Image>();
        eleNewDict[ElementType.Earth] = eleTrans.Find(ElementType.Earth.ToString() + "/NewMarker").GetComponent<Image>();
        eleNewDict[ElementType.Lightning] = eleTrans.Find(ElementType.Lightning.ToString() + "/NewMarker").GetComponent<Image>();
        eleNewDict[ElementType.Water] = eleTrans.Find(ElementType.Water.ToString() + "/NewMarker").GetComponent<Image>();
        eleNewDict[ElementType.Chaos] = eleTrans.Find(ElementType.Chaos.ToString() + "/NewMarker").GetComponent<Image>();
    }

    public void SetElementEntries()
    {
        // Keys of eleIconSelDict drive the loop, and eleTextDict and eleCounterDict are indexed
        // with the same keys, so all three must hold the same elements or the indexer throws.
        foreach (var ele in eleIconSelDict)
        {
            if (currentElement == ele.Key)
            {
                ele.Value.SetActive(true);
                eleTextDict[ele.Key].color = Globals.uiSelectedColor;
                eleCounterDict[ele.Key].color = Globals.uiSelectedColor;

                // Moves the highlight to the row container, the selected icon's parent, so the
                // background follows the chosen row.
                selectionBGTrans.position = (ele.Value.transform.parent as RectTransform).position;
            }
            else
            {
                ele.Value.SetActive(false);
                eleTextDict[ele.Key].color = SpellBookUI.uiTxtColor;
                eleCounterDict[ele.Key].color = SpellBookUI.uiTxtColor;
            }
        }
    }

    public void SetElementCounts(Player player)
    {
        foreach(var item in eleCounterDict)
        {
            int counter = 0;
            // Player.elementSkillDict lists the skill IDs of each element; each one is looked up
            // in the player's own skillsDict to read whether it is unlocked.
            int maxCount = Player.elementSkillDict[item.Key].Count;
            for(int i =0; i < maxCount; ++i)
            {
                if(player.skillsDict[Player.elementSkillDict[item.Key][i]].isUnlocked) counter++;
            }

            // For example, 3 unlocked out of 8 listed skills shows 3/8, and an element with no
            // listed skills shows 0/0.
            string displayCount = (counter.ToString() + "/" + maxCount.ToString());
            item.Value.text = displayCount;

            // The marker is enabled only while NewSpellManager reports a positive unlock count for
            // this element, so it is refreshed each time counts are set.
            if(Player.NewSpellManager.GetUnlockCount(item.Key)>0)
            {
                eleNewDict[item.Key].enabled = true;
            }
            else
            {
                eleNewDict[item.Key].enabled = false;
            }
        }
    }

    public void HandleElementSelection(ChaosInputDevice inputDev)
    {
        InputDirection dir = Globals.GetInputDirection(inputDev.GetMoveVector());

        // Stops on neutral input, which also restores the long first delay, or while a navigation
        // timer is still running.
        if (!PreHandleSelection(dir)) return;

        bool didSelChange = false;

        if (dir == InputDirection.Up)
        {
            didSelChange = true;

            // Adding 5 modulo 6 steps back one place with wraparound: 0 becomes 5 and 3 becomes 2.
            currentElementIndex = (currentElementIndex + 5) % 6;
        }
        else if (dir == InputDirection.Down)
        {
            didSelChange = true;

            // Steps forward one place with wraparound, so 5 becomes 0. Left and right input leave
            // didSelChange false and change nothing.
            currentElementIndex = (currentElementIndex + 1) % 6;
        }

        if (didSelChange)
        {
            currentElement = Globals.IntToElement(currentElementIndex);
            spellBookUI.currentElement = currentElement;

            // Repaints before PostHandleSelection, which plays the move sound and arms the next
            // repeat delay.
            SetElementEntries();

            PostHandleSelection();
        }
    }

    public void Load(Player player)
    {
        // Counts first, then selection colours. Both read dictionaries built in Awake, so Load
        // needs Awake to have run.
        SetElementCounts(player);
        SetElementEntries();

        loaded = true;
    }
}
