/*
 * An NPC that hands the shared wardrobe UI to a player after a short dialog. The first player
 * whose floor contact touches its trigger is bound and shown an interact prompt. Interacting runs
 * the dialog, or skips straight to Exiting once the dialog has completed or any room UI is open.
 * Exiting opens the wardrobe for that player unless the dialog ID ends in "Ending".
 * closeAnimPlayed records a pending close animation: Update plays Close once the wardrobe shuts,
 * and only then do random idle animations resume.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;
using Chaos.ArrayExtensions;

public class WardrobeNpc : Npc
{
	static GameObject prefab;
	public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/WardrobeNpc.prefab")); } }

    bool dialogCompleted;
    bool closeAnimPlayed = true;
    /// <summary>
    /// Starts at -1 before any stopwatch exists. idleAnimTime holds the duration for the next wait,
    /// so the first wait is 1 second and later waits are random between 2 and 5.
    /// </summary>
    int idleAnimTimer = -1;
    float idleAnimTime = 1f;
    float minIdleAnimTime = 2f;
    float maxIdleAnimTime = 5f;
    string[] idleAnimNames = {"Mustache", "Blink"};

    public override void Start()
    {
        base.Start();
        overheadPromptHeight = 4f;
    }

    public override void Interacted()
    {
        if (dialogCompleted || PlayerRoomUI.CurrentUI.AnyUIOpen)
        {
            CurrentOverheadPrompt = null;
            Exiting();
            return;
        }

        if (!isSpeaking)
        {
            anim.Play("Bounce",-1,0f);
        }

        base.Interacted();
    }

    public override void Exiting()
    {
        // The player is captured before base.Exiting runs, and this copy is the one the wardrobe
        // is opened for.
        Player p = player;
        base.Exiting();

        if (myDialogID.EndsWith("Ending"))
            return;

        if (!PlayerRoomUI.CurrentUI.IsUsingWardrobe(p))
        {
            // The open animation plays only if the wardrobe is not already open, for example for
            // another player.
            if (!PlayerRoomUI.CurrentUI.WardrobeIsOpen)
            {
                anim.Play("Open", -1, 0f);
            }
            PlayerRoomUI.CurrentUI.OpenWardrobe(p, transform.position);
            closeAnimPlayed = false;
        }

        // From now on, interacting skips the dialog and goes straight to Exiting.
        dialogCompleted = true;

    }

    public override void Update()
    {
        HandleIdleAnim();

        if (!PlayerRoomUI.CurrentUI.WardrobeIsOpen && !closeAnimPlayed)
        {
            anim.Play("Close",-1,0f);
            closeAnimPlayed = true;
        }

        // While the bound player is using the wardrobe, base NPC updates are skipped.
        if (player != null && PlayerRoomUI.CurrentUI.IsUsingWardrobe(player))
            return;

        base.Update();
    }

    public override void OnTriggerStay2D(Collider2D col)
    {
        if (col.gameObject.name == "AllyFloorContact")
        {
            Player p = col.transform.parent.gameObject.GetComponent<Player>();
			
            // Only binds when no player is bound yet, so the first eligible player keeps the
            // prompt.
            if (player == null && p != null && !PlayerRoomUI.CurrentUI.IsUsingWardrobe(p))
            {
                player = p;
                CurrentOverheadPrompt.Initialize (transform, player.inputDevice.inputScheme, overheadPromptHeight);
                CurrentOverheadPrompt.DisplayPrompt ("Interact", false, false);
            }
        }
    }

    public void HandleIdleAnim()
    {
        // Idle animations wait until the wardrobe is closed, the close animation has been queued
        // and the current animation has finished.
        if (PlayerRoomUI.CurrentUI.WardrobeIsOpen || 
            !closeAnimPlayed ||
            !anim.AnimPlayed())
            return;

        if (ChaosStopwatch.Check(idleAnimTimer))
        {
            anim.Play(idleAnimNames.GetRandomValue(),-1,0f);
            idleAnimTimer = ChaosStopwatch.Begin(idleAnimTime);
            idleAnimTime = UnityEngine.Random.Range (minIdleAnimTime, maxIdleAnimTime);
        }
    }
}
