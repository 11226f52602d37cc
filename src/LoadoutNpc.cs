/*
 * An NPC that opens the loadout screen for a player once its dialog ends. After that, further
 * interactions skip the dialog and reopen the loadout directly. OnTriggerStay2D claims a nearby
 * player and shows the prompt. Interacted either plays the dialog or goes straight to Exiting, and
 * Exiting opens the loadout and sets dialogCompleted.
 */
using UnityEngine;

public class LoadoutNpc : Npc
{
    private static GameObject prefab;

    public static new GameObject Prefab
    {
        get
        {
            // The prefab is loaded from the bundle on first access and cached in the static field
            // for every later call.
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/LoadoutNpc.prefab"));
        }
    }

    bool dialogCompleted;
    bool closeAnimPlayed = true;

    public override void Start()
    {
        base.Start();
        overheadPromptHeight = 3f;
    }

    public override void Interacted()
    {
        // Once the dialog has finished, or while another room UI is open, the prompt is dropped
        // and the loadout path in Exiting runs without any dialog.
        if (dialogCompleted || PlayerRoomUI.CurrentUI.AnyUIOpen)
        {
            CurrentOverheadPrompt = null;
            Exiting();
            return;
        }
        if (!isSpeaking) anim.Play("Interact", -1, 0);
        base.Interacted();
    }

    public override void Exiting()
    {
        // The player is copied before base.Exiting, so the loadout opens for the player who was
        // interacting even if the base call changes player.
        Player _player = player;
        base.Exiting();
        // Dialog IDs ending in "Ending" close normally and leave dialogCompleted false.
        if (myDialogID.EndsWith("Ending")) return;
        PlayerRoomUI.CurrentUI.OpenLoadout(_player, transform.position);
        dialogCompleted = true;
    }

    public override void Update()
    {
        HandleIdleAnim();
        if (!PlayerRoomUI.CurrentUI.LoadoutIsOpen && !closeAnimPlayed) closeAnimPlayed = true;
        // While this NPC's player is using the loadout, base Update is skipped entirely.
        if (player != null && PlayerRoomUI.CurrentUI.IsUsingLoadout(player)) return;
        base.Update();
    }

    public override void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.name == "AllyFloorContact")
        {
            Player p = col.transform.parent.gameObject.GetComponent<Player>();
            // A player is claimed only when none is held and that player is not already in the
            // loadout, so someone browsing the loadout gets no prompt.
            if (player == null && p != null && !PlayerRoomUI.CurrentUI.IsUsingLoadout(p))
            {
                player = p;
                CurrentOverheadPrompt.Initialize(transform, player.inputDevice.inputScheme, overheadPromptHeight);
                CurrentOverheadPrompt.DisplayPrompt("Interact", false, false);
            }
        }
    }

    public void HandleIdleAnim()
    {
    }
}
