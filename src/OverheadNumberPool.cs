/*
 * Collects overhead number requests during a frame and shows them in LateUpdate on a fixed ring of
 * 40 reused OverheadNumber objects. Requests for the same parent transform and fill color whose
 * texts both parse as integers are merged into one summed number. Merged entries live in idDict
 * only until they are displayed, so sums never span frames. All state is static and set up by the
 * singleton's Awake, which must run before DisplayOverheadNumber is called.
 */
using System.Collections.Generic;

using UnityEngine;

public class OverheadNumberPool : MonoBehaviour
{
    //Static Settings
    public static bool showNumbers = true;
    public static List<DisplayQueueObject> damageNumberList;
    static int listCounter;
    static int listCount;
    public static Dictionary<int, DisplayQueueObject> idDict; //Used to sum overhead numbers with the same id and color with here

    public class DisplayQueueObject
    {
        public string displayString;
        public Vector2 originVector;
        public Color fillColor;
        public Color borderColor;
        public Vector3 parentPosition;
        public Transform parentTransform;
        public float scaleValue;
        public bool isCritical;
        public string appendString;
        public OverheadNumberIcon icon;
        public CritType critType;

        public DisplayQueueObject(string newDisplay, Vector2 newOrigin, Color newFill, Color newBorder, Vector3 newPos, Transform newTrans, float newScale, bool newCrit, OverheadNumberIcon newIcon,CritType newCritType=CritType.Default)
        {
            displayString = newDisplay;
            originVector = newOrigin;
            fillColor = newFill;
            borderColor = newBorder;
            parentPosition = newPos;
            parentTransform = newTrans;
            scaleValue = newScale;
            isCritical = newCrit;
            icon = newIcon;
            critType = newCritType;
        }
    }
    static DisplayQueueObject currentNum;
    static DisplayQueueObject incomingNum;
    static int damageOutCurrent;
    static int damageOutIncoming;
    static int incomingID;
    public static int overheadNumberCount;
    public static int overheadNumberIndex;
    static List<OverheadNumber> overheadNumberObjs;
    static GameObject overheadNumberPrefab;
    static OverheadNumberPool instance;
    public static OverheadNumberPool Instance { get { return instance; } }

    //Functions
    //Make singleton, persist throughout entire game
    void Awake()
    {
        // A second pool destroys its whole GameObject, so only the first instance and its 40
        // pooled numbers remain.
        if (instance != null && instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            instance = this;
        }
        Initialize();
        // The pooled numbers are children of this object, so keeping it across scene loads keeps
        // them too.
        DontDestroyOnLoad(this.gameObject);
    }

    public static void DisplayOverheadNumber(string displayText, Vector2 originVector, Color fillColor, Color borderColor, Vector3 parentPosition, Transform parentTransform, float scaleVal=1, bool showCritSplash=false, OverheadNumberIcon icon = OverheadNumberIcon.None, CritType critType = CritType.Default)
    {
        // With numbers turned off, requests are dropped rather than queued, so nothing from that
        // time appears once the flag is set back to true.
        if (!showNumbers) { return; }

        damageNumberList.Add(new DisplayQueueObject(displayText, originVector, fillColor, borderColor, parentPosition, parentTransform, scaleVal, showCritSplash,icon, critType));
    }

    static OverheadNumber GetOverheadNumber()
    {
        // Advancing before reading makes the index wrap from 39 to 0; with more than 40 numbers in
        // flight, the least recently used one is reactivated and restarted.
        overheadNumberIndex += 1;
        if (overheadNumberIndex >= overheadNumberCount)
        {
            overheadNumberIndex = 0;
        }
        return overheadNumberObjs[overheadNumberIndex];
    }

    void Initialize()
    {
        overheadNumberPrefab = ChaosBundle.Get($"Assets/Prefabs/Effects/OverheadNumber.prefab");

        overheadNumberObjs = new List<OverheadNumber>();
        overheadNumberIndex = 0;
        overheadNumberCount = 40;
        for (int i = 0; i < overheadNumberCount; i++)
        {
            overheadNumberObjs.Add(Instantiate(overheadNumberPrefab, transform).GetComponent<OverheadNumber>());
        }

        damageNumberList = new List<DisplayQueueObject>();
        idDict = new Dictionary<int, DisplayQueueObject>();
    }

    public void LateUpdate()
    {
        SumAllNumbers();
        DisplayAllNumbers();
    }

    void SumAllNumbers()
    {
        listCount = damageNumberList.Count;
        listCounter = 0;
        for (; listCounter < listCount; listCounter++)
        {
            incomingNum = damageNumberList[listCounter];
            // Requests are keyed by the parent transform's instance ID, so each request needs a
            // parentTransform; the first request for a transform in the frame becomes the entry
            // that later ones add into.
            incomingID = incomingNum.parentTransform.GetInstanceID();

            if (idDict.ContainsKey(incomingID))
            {
                currentNum = idDict[incomingID];

                //Skip if its being recorded in a differet iteration, i.e. be the same color
                if (currentNum.fillColor != incomingNum.fillColor) { continue; }

                //If working off interger values, then add them together and use current as sum
                if (int.TryParse(currentNum.displayString, out damageOutCurrent) && int.TryParse(incomingNum.displayString, out damageOutIncoming))
                {
                    // For example, queued texts 12 and 30 on the same target and color become one
                    // entry showing 42; a request that fails the color or integer check is
                    // discarded when the list is cleared.
                    currentNum.displayString = (damageOutCurrent + damageOutIncoming).ToString();
                }
                //All other cases just keep the currnt number without any changes
                else { continue; }
                //Update the scale if it is bigger
                if (currentNum.scaleValue < incomingNum.scaleValue)
                {
                    currentNum.scaleValue = incomingNum.scaleValue;
                }

                //Update crit boolean if incoming is true but currennt is false
                if (incomingNum.isCritical)
                {
                    currentNum.isCritical = true;
                }

                if (incomingNum.appendString!=string.Empty)
                {
                    currentNum.appendString = incomingNum.appendString;
                }
            }
            else
            {
                idDict.Add(incomingID, incomingNum);
            }
        }
        // Clearing here leaves the merged entries only in idDict, where DisplayAllNumbers shows
        // them in this same LateUpdate.
        damageNumberList.Clear();
    }

    //Activate all the objs that need to based on the sum of numbers in idDict
    void DisplayAllNumbers()
    {
        foreach (DisplayQueueObject num in idDict.Values)
        {
            // Every entry is shown with the sideways drift on, with the append text placed before
            // the number.
            GetOverheadNumber().Activate(num.appendString+num.displayString, num.originVector, num.fillColor, num.borderColor, num.parentPosition, num.parentTransform, true, num.scaleValue, num.isCritical, num.icon, num.critType);
        }
        // Clearing the dictionary makes the next frame start its merges fresh.
        idDict.Clear();
    }
}
