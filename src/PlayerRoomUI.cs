/*
 * Builds and routes two side-by-side sets of per-player room panels: spell book, wardrobe, relic
 * chest and loadout. CurrentUI returns the live instance, or instantiates the prefab from the
 * bundle when none exists. Initialize creates one panel of each kind per player and anchors player
 * 0 to the left half of the screen and player 1 to the right. The Open methods switch the player's
 * state machine to "Paused" and activate that player's panel, indexed by playerID. The query
 * properties scan the panels for active ones.
 */
using UnityEngine;

public class PlayerRoomUI : MonoBehaviour
{
    private static PlayerRoomUI currentUI;
    /// <summary>
    /// Unlike CurrentUI, this check never creates an instance.
    /// </summary>
    public static bool CurrentUIExists => currentUI != null;
    public static PlayerRoomUI CurrentUI
    {
        get
        {
            PlayerRoomUI result;
            if (currentUI == null || currentUI.gameObject == null)
            {
                // Instantiating runs this component's Awake/Initialize, which builds every panel;
                // currentUI is also set here.
                result = Instantiate(ChaosBundle.Get("Assets/Prefabs/UI/PlayerRoomUI.prefab")).GetComponent<PlayerRoomUI>();
                currentUI = result;
            }
            else
                result = currentUI;

            return result;
        }
    }
    private GameObject[] spellBookObjs;
    private SpellBookUI[] spellBooks;
    private GameObject[] wardrobeObjs;
    private WardrobeUI[] wardrobes;
    private GameObject[] relicChestObjs;
    private RelicChestUI[] relicChests;
    private GameObject[] loadoutObjs;
    private LoadoutUI[] loadouts;

    /// <summary>
    /// All panel arrays are sized from this value. A playerID passed to the Open or IsUsing methods
    /// must be 0 or 1, or the indexing throws.
    /// </summary>
    private int playerCount = 2;
    void Awake()
    {
        Initialize();
    }

    private void Initialize()
    {
        currentUI = this;
        spellBookObjs = new GameObject[playerCount];
        spellBooks = new SpellBookUI[playerCount];
        wardrobeObjs = new GameObject[playerCount];
        wardrobes = new WardrobeUI[playerCount];
        relicChestObjs = new GameObject[playerCount];
        relicChests = new RelicChestUI[playerCount];
        loadoutObjs = new GameObject[playerCount];
        loadouts = new LoadoutUI[playerCount];

        for (int i = 0; i < playerCount; i++)
        {

            spellBookObjs[i] = Instantiate(SpellBookUI.Prefab, transform);
            RectTransform spellTrans = spellBookObjs[i].transform as RectTransform;

            wardrobeObjs[i] = Instantiate(WardrobeUI.Prefab, transform);
            RectTransform wardrobeTrans = wardrobeObjs[i].transform as RectTransform;

            relicChestObjs[i] = Instantiate(RelicChestUI.Prefab, transform);
            RectTransform chestTrans = relicChestObjs[i].transform as RectTransform;

            loadoutObjs[i] = Instantiate(LoadoutUI.Prefab, transform);
            RectTransform loadoutTrans = loadoutObjs[i].transform as RectTransform;
            // Player 0's panels span anchors (0,0) to (0.5,1), the left half. Every other index
            // spans (0.5,0) to (1,1), the right half.
            if (i == 0)
            {
                spellTrans.anchorMin = Vector2.zero;
                spellTrans.anchorMax = new Vector2(0.5f, 1f);

                wardrobeTrans.anchorMin = Vector2.zero;
                wardrobeTrans.anchorMax = new Vector2(0.5f, 1f);

                chestTrans.anchorMin = Vector2.zero;
                chestTrans.anchorMax = new Vector2(0.5f, 1f);

                loadoutTrans.anchorMin = Vector2.zero;
                loadoutTrans.anchorMax = new Vector2(0.5f, 1f);   
            }
            else
            {
                spellTrans.anchorMin = new Vector2(0.5f, 0f);
                spellTrans.anchorMax = Vector2.one;

                wardrobeTrans.anchorMin = new Vector2(0.5f, 0f);
                wardrobeTrans.anchorMax = Vector2.one;

                chestTrans.anchorMin = new Vector2(0.5f, 0f);
                chestTrans.anchorMax = Vector2.one;

                loadoutTrans.anchorMin = new Vector2(0.5f, 0f);
                loadoutTrans.anchorMax = Vector2.one;

            }
            // Zero offsets make each panel fill its anchor rectangle exactly, and scale is set
            // back to one under the new parent.
            spellTrans.offsetMin = Vector2.zero;
            spellTrans.offsetMax = Vector2.zero;
            spellTrans.localScale = Vector3.one;

            wardrobeTrans.offsetMin = Vector2.zero;
            wardrobeTrans.offsetMax = Vector2.zero;
            wardrobeTrans.localScale = Vector3.one;

            chestTrans.offsetMin = Vector2.zero;
            chestTrans.offsetMax = Vector2.zero;
            chestTrans.localScale = Vector3.one;

            loadoutTrans.offsetMin = Vector2.zero;
            loadoutTrans.offsetMax = Vector2.zero;
            loadoutTrans.localScale = Vector3.one;

            spellBooks[i] = spellBookObjs[i].GetComponent<SpellBookUI>();
            wardrobes[i] = wardrobeObjs[i].GetComponent<WardrobeUI>();
            relicChests[i] = relicChestObjs[i].GetComponent<RelicChestUI>();
            loadouts[i] = loadoutObjs[i].GetComponent<LoadoutUI>();
            if (i != 0)
            {
                // Only the right-hand loadout is mirrored; the other panels keep the prefab's
                // orientation.
                loadouts[i].Mirror();
            }
        }
    }

    public void OpenSpellBook(Player givenPlayer, Vector2 givenPosition)
    {
        if (givenPlayer == null) 
            return;
        // The player's state machine is switched to "Paused" before the panel is activated with
        // that player and position.
        givenPlayer.fsm.ChangeState("Paused");
        spellBooks[givenPlayer.playerID].Activate(givenPlayer, givenPosition);
    }

    public void OpenWardrobe(Player givenPlayer, Vector2 givenPosition)
    {
        if (givenPlayer == null) 
            return;
        givenPlayer.fsm.ChangeState("Paused");
        wardrobes[givenPlayer.playerID].Activate(givenPlayer, givenPosition);
    }

    public void OpenRelicChest(Player givenPlayer, Vector2 givenPosition)
    {
        if (givenPlayer == null) 
            return;
        givenPlayer.fsm.ChangeState("Paused");
        relicChests[givenPlayer.playerID].Activate(givenPlayer, givenPosition);
    }

    public void OpenLoadout(Player givenPlayer, Vector2 givenPosition)
    {
        if (givenPlayer == null) 
            return;
        givenPlayer.fsm.ChangeState("Paused");
        loadouts[givenPlayer.playerID].Activate(givenPlayer, givenPosition);
    }

    public bool AnyUIOpen
    {
        get
        {
            for (int i = 0; i < playerCount; i++)
            {
                // Returns true on the first active panel of any kind for either player.
                if (spellBooks[i].isActive) return true;
                else if (wardrobes[i].isActive) return true;
                else if (relicChests[i].isActive) return true;
                else if (loadouts[i].isActive) return true;

            }
            return false;
        }
    }

    public bool SpellBookIsOpen
    {
        get
        {
            for (int i = 0; i < playerCount; i++)
            {
                if (spellBooks[i].isActive) return true;
            }
            return false;
        }
    }

    public bool WardrobeIsOpen
    {
        get
        {
            for (int i = 0; i < playerCount; i++)
            {
                if (wardrobes[i].isActive) return true;
            }
            return false;
        }
    }

    public bool RelicChestIsOpen
    {
        get
        {
            for (int i = 0; i < playerCount; i++)
            {
                if (relicChests[i].isActive) return true;
            }
            return false;
        }
    }

    public bool LoadoutIsOpen
    {
        get
        {
            for (int i = 0; i < playerCount; i++)
            {
                if (loadouts[i].isActive) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// These index by p.playerID directly, so p must be non-null and its playerID in range.
    /// </summary>
    public bool IsUsingSpellBook(Player p) => spellBooks[p.playerID].isActive;
    public bool IsUsingWardrobe(Player p) => wardrobes[p.playerID].isActive;
    public bool IsUsingRelicChest(Player p) => relicChests[p.playerID].isActive;
    public bool IsUsingLoadout(Player p) => loadouts[p.playerID].isActive;

    public bool SpellBookElementChosen
    {
        get
        {
            for (int i = 0; i < playerCount; i++)
            {
                // Counts as chosen only when a spell book is open and its focus has moved off both
                // Player and None.
                if (spellBooks[i].isActive &&
                    spellBooks[i].currentFocus != SpellBookUI.SBFocus.Player &&
                    spellBooks[i].currentFocus != SpellBookUI.SBFocus.None)
                    return true;
            }
            return false;
        }
    }

}
