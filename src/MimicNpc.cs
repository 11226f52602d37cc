/*
 * A mimic NPC that idles through randomly chosen animations and opens the relic chest UI for the
 * interacting player when its dialog ends. A stopwatch with a random 4–7 second delay paces the
 * idle picks in Update. The closed flag chooses which weighted pool is drawn from, and it is
 * flipped by Open and Close picks and by InteractEvent. Player claiming, interaction and exit
 * mirror a claim, talk, open flow keyed to relic chest checks.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class MimicNpc : Npc
{
    private static GameObject prefab;
    public static new GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/Mimic.prefab"));
        }
    }

    WeightedRandomizer openAnimRandomizer;
    WeightedRandomizer closeAnimRandomizer;
    ChaosQuickStopwatch animStopwatch;
    bool dialogCompleted;
    bool closed = true;
    string nextAnim = "Closed";
    string lastAnim = "Closed";

    public override void Awake()
    {
        base.Awake();
        openAnimRandomizer = new WeightedRandomizer();
        // The weights are relative and sum to 70 in the open pool, so Blink comes up about 30
        // times in 70 and Close about 10 in 70.
        openAnimRandomizer.Add(new WeightedItem("LookLeft", 5));
        openAnimRandomizer.Add(new WeightedItem("LookRight", 5));
        openAnimRandomizer.Add(new WeightedItem("Opened", 20));
        openAnimRandomizer.Add(new WeightedItem("Blink", 30));
        openAnimRandomizer.Add(new WeightedItem("Close", 10));
        closeAnimRandomizer = new WeightedRandomizer();
        // While closed, only Peek or Open can be drawn, each about half the time.
        closeAnimRandomizer.Add(new WeightedItem("Peek", 10));
        closeAnimRandomizer.Add(new WeightedItem("Open", 10));
    }

    public override void Start()
    {
        base.Start();
        // The first idle change comes after a random delay between 4 and 7 seconds.
        animStopwatch = new ChaosQuickStopwatch(Random.Range(4f, 7f));
        animStopwatch.IsRunning = true;
    }

    public override void Update()
    {
        // A new idle clip is chosen only once the delay has run out and the current clip has
        // finished.
        if (!animStopwatch.IsRunning && anim.AnimPlayed())
        {
            nextAnim = "Closed";
            if (closed)
            {
                // Up to five draws are made to avoid repeating lastAnim; if all five match it, the
                // last draw is played anyway.
                for (int i = 0; i < 5; i++)
                {
                    nextAnim = closeAnimRandomizer.GetRandomItem().name;
                    if (nextAnim != lastAnim) break;
                }
            }
            else
            {
                for (int i = 0; i < 5; i++)
                {
                    nextAnim = openAnimRandomizer.GetRandomItem().name;
                    // While speaking, a Close draw is skipped so the mimic stays open mid-dialog;
                    // a Close on the fifth draw is still kept.
                    if (isSpeaking && nextAnim == "Close") continue;
                    if (nextAnim != lastAnim) break;
                }
            }
            anim.Play(nextAnim, -1, 0);
            lastAnim = nextAnim;
            // Only Close and Open change the closed state; Peek, Blink and the look clips leave it
            // as it is.
            if (nextAnim == "Close") closed = true;
            else if (nextAnim == "Open") closed = false;
            animStopwatch.SetDelay(Random.Range(4f, 7f));
        }
        if (player != null && PlayerRoomUI.CurrentUI.IsUsingSpellBook(player)) return;
        base.Update();
    }

    public override void Interacted()
    {
        // Interaction is ignored while the relic chest UI lock for this player's ID is held.
        if (player != null && PlayerUIBase.GetLock("RelicChestUI" + player.playerID)) return;
        if (dialogCompleted || PlayerRoomUI.CurrentUI.AnyUIOpen)
        {
            CurrentOverheadPrompt = null;
            Exiting();
            return;
        }
        base.Interacted();
    }

    public override void InteractEvent()
    {
        if (isSpeaking) return;
        // A closed mimic opens first; an open one jumps only after its current clip has finished.
        // Either way the idle delay is redrawn so the idle picker does not cut in right away.
        if (closed)
        {
            anim.Play("Open");
            closed = false;
        }
        else if (anim.AnimPlayed())
            anim.Play("Jump", -1, 0);
        animStopwatch.SetDelay(Random.Range(4f, 7f));
    }

    public override void Exiting()
    {
        Player _player = player;
        base.Exiting();
        if (myDialogID.EndsWith("Ending")) return;
        // The relic chest is opened only if this player is not already using it.
        if (!PlayerRoomUI.CurrentUI.IsUsingRelicChest(_player))
            PlayerRoomUI.CurrentUI.OpenRelicChest(_player, transform.position);
        dialogCompleted = true;
    }

    public override void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.name == "AllyFloorContact")
        {
            Player p = col.transform.parent.gameObject.GetComponent<Player>();
            if (player == null && p != null && !PlayerRoomUI.CurrentUI.IsUsingRelicChest(p))
            {
                player = p;
                CurrentOverheadPrompt.Initialize(transform, player.inputDevice.inputScheme, overheadPromptHeight);
                CurrentOverheadPrompt.DisplayPrompt("Interact", false, false);
            }
        }
    }
}
