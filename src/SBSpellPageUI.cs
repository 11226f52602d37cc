/*
 * Caches twelve spell card slots, each with its card image, icon and new-spell marker.
 * SetArcanaType switches every card's face between the two arcanaFrontSprites entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class SBSpellPageUI : SBPlayerUI
{
    public static int MaxSpellCount = 12;

    [HideInInspector]
    public Transform pageBG;
    [HideInInspector]
    public GameObject[] cardArray;
    [HideInInspector]
    public Image[] cardImgArray;
    [HideInInspector]
    public Image[] iconArray;
    [HideInInspector]
    public Image[] newCardMarkerArray;

    public Sprite[] arcanaFrontSprites; // 0 = normal 1 = overdrive

    public override void Awake()
    {
        base.Awake();

        transitionID = "SpellPageTransition";
        timeToHide = 0.18f;

        pageBG = transform.Find("BackgroundImage");

        cardArray = new GameObject[MaxSpellCount];
        cardImgArray = new Image[MaxSpellCount];
        iconArray = new Image[MaxSpellCount];
        newCardMarkerArray = new Image[MaxSpellCount];
        for (int i = 0; i < MaxSpellCount; ++i)
        {
            // Slots are named CardSlot0 to CardSlot11, each holding a Card child. NewMarker sits
            // beside Card under the slot, which is why it is found through the parent.
            cardArray[i] = transform.Find("CardSlot" + i + "/Card").gameObject;
            cardImgArray[i] = cardArray[i].transform.Find("CardImage").GetComponent<Image>();
            iconArray[i] = cardArray[i].transform.Find("CardIcon").GetComponent<Image>();
            newCardMarkerArray[i] = cardArray[i].transform.parent.Find("NewMarker").GetComponent<Image>();
        }
    }

    public void SetArcanaType(bool isOverdrive = false)
    {
        // All twelve faces change together, and arcanaFrontSprites needs at least two entries for
        // the overdrive case.
        for (int i = 0; i < MaxSpellCount; ++i)
        {
            if(isOverdrive)
            {
                cardImgArray[i].sprite = arcanaFrontSprites[1];
            }
            else
            {
                cardImgArray[i].sprite = arcanaFrontSprites[0];
            }
        }
    }
}
