/*
 * A mirror NPC whose face appears while a player is in its trigger and hides when none is, and
 * which plays its speaking clip on interaction. In the "Mirror-PlayerRoom" dialog, reaching entry
 * 2 flags the Tutorial level to load when the dialog exits.
 */
using UnityEngine;

public class MirrorNpc : Npc
{
    bool faceVisible;
    bool loadTutorial;

    public override void Start()
    {
        base.Start();
        overheadPromptHeight = 3.5f;
    }

    public override void Interacted()
    {
        base.Interacted();
        anim.Play("Speak");
    }

    public override void Exiting()
    {
        base.Exiting();
        anim.Play("Float");
        if (loadTutorial)
            GameController.LoadLevel("Tutorial");
    }

    public override void OnTriggerStay2D(Collider2D col)
    {
        base.OnTriggerStay2D(col);
        // faceVisible makes Spawn play once per visit instead of on every stay frame.
        if (player != null && !faceVisible)
            ToggleFace(true);
    }

    public override void OnTriggerExit2D(Collider2D col)
    {
        base.OnTriggerExit2D(col);
        if (player == null && faceVisible)
            ToggleFace();
    }

    public void ToggleFace(bool makeVisible = false)
    {
        if (makeVisible)
        {
            anim.Play("Spawn", -1, 0);
            faceVisible = true;
        }
        else
        {
            anim.Play("Hide", -1, 0);
            faceVisible = false;
        }
    }

    public override bool HandleConditionalInteraction()
    {
        // This only sets loadTutorial, and the method always returns false.
        if (myDialogID == "Mirror-PlayerRoom" && DialogManager.dialogDict[myDialogID].CurrentIndex == 2)
        {
            loadTutorial = true;
        }
        return false;
    }
}
