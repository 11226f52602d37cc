/*
 * A trigger-based placard that shows its dialog while a player within maxDistance faces the
 * required direction. It closes the dialog when the player turns away, walks off or leaves the
 * trigger. OnTriggerStay2D claims the player, Update opens the dialog once per visit, and Exit
 * releases the player.
 */
using UnityEngine;

public class MuseumPlacard : MonoBehaviour
{
    private bool displayActive;
    [HideInInspector]
    public Player player;

    public bool useObjectNameAsDialogID;
    public string dialogID = string.Empty;
    public float maxDistance = 3f;
    public FacingDirection requiredFacingDirection;

    public virtual bool IsFacingPlacard
    {
        get
        {
            // Neutral accepts any facing direction.
            return player != null && (requiredFacingDirection == FacingDirection.Neutral || requiredFacingDirection == player.facingDirection);
        }
    }

    public virtual void Start()
    {
        if (useObjectNameAsDialogID) dialogID = gameObject.name;
    }

    public virtual void Update()
    {
        // Nothing happens with no player, an empty dialog ID, or a player facing the wrong way.
        if (player == null || dialogID == string.Empty || !IsFacingPlacard) return;
        if (Vector2.Distance(player.transform.position, transform.position) > maxDistance)
        {
            Exit();
            return;
        }

        // The dialog opens only when no other dialog is running, and displayActive stops it from
        // reopening every frame.
        if (!displayActive && !DialogManager.dialogInProgress)
        {
            displayActive = true;
            GameUI.dialogManager.DisplayDialog(dialogID);
        }
    }

    public virtual void OnTriggerStay2D(Collider2D col)
    {
        if (player == null && col.gameObject.name == "AllyFloorContact")
        {
            player = col.transform.parent.gameObject.GetComponent<Player>();
        }
        if (displayActive && !IsFacingPlacard)
        {
            Exit();
        }
    }

    public virtual void OnTriggerExit2D(Collider2D col)
    {
        // Any player leaving the trigger calls Exit, not only the one that was claimed.
        if (col.gameObject.name == "AllyFloorContact" && col.transform.parent.gameObject.GetComponent<Player>() != null)
        {
            Exit();
        }
    }

    public void Exit()
    {
        displayActive = false;
        player = null;
        // The dialog manager is reset and deactivated only if this placard's dialog is the current
        // one, so dialog opened by another object is left alone.
        if (DialogManager.currentDialogID == dialogID)
        {
            GameUI.dialogManager.ResetDialog(dialogID);
            GameUI.dialogManager.Deactivate();
        }
    }
}
