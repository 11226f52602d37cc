/*
 * Animates a spell book NPC from the state of the shared PlayerRoomUI spell book. After a player
 * finishes its dialog, it opens the spell book for that player. Update compares UI flags against
 * openAnimPlayed and returnAnimPlayed so each open, close and return animation plays once per
 * change. HandleIdleAnim plays random idle animations on a stopwatch while the book is closed.
 */
#region
using UnityEngine;
using Chaos.AnimatorExtensions;
using Chaos.ArrayExtensions;
#endregion

public class SpellBookNpc : Npc {
    #region Private Fields
    /// <summary>
    /// Static, so all instances share one prefab, loaded on first use of Prefab.
    /// </summary>
    private static GameObject prefab;
    private bool openAnimPlayed;
    private bool dialogCompleted;
    /// <summary>
    /// Starts true so idle animations may run before the book has ever been opened.
    /// </summary>
    private bool returnAnimPlayed = true;

    int idleAnimTimer = -1;
    /// <summary>
    /// First idle wait is 1s. After each idle animation it is re-rolled to 2 to 5s for the next
    /// cycle, because the new value is set after Begin uses the old one.
    /// </summary>
    float idleAnimTime = 1;
    float minIdleAnimTime = 2f;
    float maxIdleAnimTime = 5f;
    string[] idleAnimNames = {"BigChomp", "LeftRight"}; 
    #endregion

    #region Public Properties
    public static GameObject Prefab {
        get {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/SpellBookNpc.prefab"));
        }
    }
    #endregion

    #region Overridden Methods
    public override void Start() {
        base.Start();
        overheadPromptHeight = 3.25f;
    }

    public override void Update() {
        HandleIdleAnim();

        // manage artifact ui
        if (PlayerRoomUI.CurrentUI.SpellBookElementChosen && !openAnimPlayed) {
            anim.Play("Open", -1, 0);
            openAnimPlayed = true;
        }
        if (!PlayerRoomUI.CurrentUI.SpellBookElementChosen && openAnimPlayed) {
            anim.Play("Close", -1, 0);
            openAnimPlayed = false;
        }
        // returnAnimPlayed is cleared in Exiting when the book opens. When the book closes, this
        // plays "Unstraighten" once and restarts the idle timer.
        if (!PlayerRoomUI.CurrentUI.SpellBookIsOpen && !returnAnimPlayed) {
            anim.Play("Unstraighten", -1, 0);
            openAnimPlayed = false;
            returnAnimPlayed = true;
            idleAnimTimer = ChaosStopwatch.Begin(idleAnimTime);
        }

        // vanish on artifact screen
        if (player != null && PlayerRoomUI.CurrentUI.IsUsingSpellBook(player)) {
            return;
        }
        base.Update();
    }

    public override void Interacted() {
        // Once the dialog is done, or while any UI is open, interacting skips dialog and goes
        // straight to Exiting, which opens the book.
        if (dialogCompleted || PlayerRoomUI.CurrentUI.AnyUIOpen) {
            // close current prompt, exit
            CurrentOverheadPrompt = null;
            Exiting();
            return;
        }
        if (!isSpeaking) {
            anim.Play("BigChomp", -1, 0);
        }
        base.Interacted();
    }

    public override void Exiting() {
        // The calls below use the player as it was before base.Exiting ran.
        Player p = player;
        base.Exiting();

        // For dialog IDs ending in "Ending", the book is not opened and dialogCompleted stays
        // false.
        if (myDialogID.EndsWith("Ending")) {
            return;
        }
        if (!PlayerRoomUI.CurrentUI.IsUsingSpellBook(p)) {
            if (!PlayerRoomUI.CurrentUI.SpellBookIsOpen) {
                anim.Play("Straighten", -1, 0);
                openAnimPlayed = false;
            }
            PlayerRoomUI.CurrentUI.OpenSpellBook(p, transform.position);
            returnAnimPlayed = false;
        }
        dialogCompleted = true;
    }

    public override void OnTriggerStay2D(Collider2D col) {
        if (col.gameObject.name == "AllyFloorContact") {
            Player p = col.transform.parent.gameObject.GetComponent<Player>();
            // Only adopts a player when none is held and that player is not already in the book.
            if (player == null && p != null && !PlayerRoomUI.CurrentUI.IsUsingSpellBook(p)) {
                player = p;
                CurrentOverheadPrompt.Initialize(transform, player.inputDevice.inputScheme, overheadPromptHeight);
                CurrentOverheadPrompt.DisplayPrompt("Interact", false);
            }
        }
    }

    public void HandleIdleAnim() {
        if (PlayerRoomUI.CurrentUI.SpellBookIsOpen) { return; }
        if (!returnAnimPlayed) { return; }
        
        if (PlayerRoomUI.CurrentUI.SpellBookIsOpen) {
            if (!openAnimPlayed) { return; }
        }
        
        // Returns until AnimationExtension.AnimPlayed(anim, 1f) reports true.
        if (!AnimationExtension.AnimPlayed(anim, 1f)) { return; }
        
        if (ChaosStopwatch.Check(idleAnimTimer)) {
            anim.Play(idleAnimNames.GetRandomValue(), -1, 0);
            idleAnimTimer = ChaosStopwatch.Begin(idleAnimTime);
            // Float Random.Range, so the next wait is between 2 and 5 seconds.
            idleAnimTime = Random.Range(minIdleAnimTime, maxIdleAnimTime);
		}
    }
    #endregion
}
