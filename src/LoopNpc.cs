/*
 * A post-game NPC that sells a new loop for platinum. The dialog branches on the wallet balance,
 * and a purchase sets loopReady. The next Exiting call then runs a cutscene coroutine that ends by
 * loading a new loop with its counters reset. The NPC deactivates itself unless the game has been
 * cleared and boss rush mode is off. loopStarted stops later Exiting calls from running base
 * behavior while the cutscene plays.
 */
using System.Collections;
using Chaos.AnimatorExtensions;
using UnityEngine;

public class LoopNpc : Npc
{
    private int platCost = 25;
    private bool loopReady;
    private bool loopStarted;
    private ParticleEffect sparkleEmitter;
    public Transform hourglassTrans;

    public override void Start()
    {
        if (!GameDataManager.GameCleared || Level.isBossRushMode)
        {
            gameObject.SetActive(false);
            return;
        }
        base.Start();
    }

    public override bool HandleConditionalInteraction()
    {
        // At index 3 a balance below platCost sets the index to 4; for example, 20 against 25
        // gives 4. At index 4 the cost is withdrawn, the index moves to 5, loopReady is set and
        // all players are paused. At index 5 it sets playerLeavingDialog and returns true.
        switch (CurrentDialogIndex)
        {
            case 3:
                if (Player.platWallet.balance < platCost)
                    CurrentDialogIndex = 4;
                break;
            case 4:
                CurrentDialogIndex = 5;
                Player.platWallet.Withdraw(platCost);
                SoundManager.PlayAudio("MenuBuy", 1f, false);
                SoundManager.PlayAudio("Looper0", 1f, false);
                loopReady = true;
                PlayDefaultEmote();
                GameController.PauseAllPlayers(true);
                break;
            case 5:
                playerLeavingDialog = true;
                return true;
        }
        return false;
    }

    public override void Exiting()
    {
        // A pending purchase resets and closes the dialog, disables the trigger and starts the
        // cutscene. Clearing loopReady and setting loopStarted means a repeated Exiting call
        // neither restarts the coroutine nor falls through to base.Exiting.
        if (loopReady)
        {
            player = null;
            GameUI.dialogManager.ResetDialog(myDialogID);
            GameUI.dialogManager.Deactivate();
            activationTrigger.enabled = false;
            loopReady = false;
            loopStarted = true;
            StartCoroutine(InitiateLoop());
        }
        else if (!loopStarted)
            base.Exiting();
    }

    private IEnumerator InitiateLoop()
    {
        anim.Play("Rest", -1, 0f);
        // The coroutine yields one frame after each Play before it polls AnimPlayed on the new
        // clip.
        yield return null;
        while (!anim.AnimPlayed(1f))
        {
            yield return null;
        }
        sparkleEmitter = PoolManager.GetPoolItem<ParticleEffect>("SparkleEffect");
        sparkleEmitter.followTransform = hourglassTrans;
        sparkleEmitter.reqFollowTrans = true;
        sparkleEmitter.Play(8, hourglassTrans.position, null, 0.5f, null, null, 0f, true);
        yield return null;
        anim.Play("Hourglass", -1, 0f);
        yield return null;
        Vector3 trackingPosition;
        trackingPosition = GameController.cameraController.transform.position;
        // The camera keeps its current x and z but is moved to 3 units above the NPC.
        trackingPosition.y = transform.position.y + 3;
        GameController.cameraController.OverrideAndMoveCameraToLocation(null, trackingPosition);
        while (!anim.AnimPlayed(1f))
        {
            yield return null;
        }
        if (sparkleEmitter != null)
            sparkleEmitter.Stop();
        SoundManager.PlayAudio("CrestSpinUp", 1f, false);
        yield return Globals.waitForQuarter;
        anim.Play("HourglassSpin", -1, 0f);
        yield return Globals.waitForOne;
        CameraController.ShakeCamera(1f);
        SoundManager.PlayAudio("LightFillScreen", 1f, false);
        // The overlay pivot is placed at the hourglass's viewport position so the white fill grows
        // from it. It is recomputed every frame while the fill plays, because the camera may still
        // be moving toward its override target.
        GameController.overlayEffects.imageTrans.pivot = Camera.main.WorldToViewportPoint(hourglassTrans.position);
        GameController.overlayEffects.imageTrans.anchoredPosition = Vector3.zero;
        GameController.overlayEffects.anim.Play("HoriWhiteFill", -1, 0);
        yield return null;
        while (!GameController.overlayEffects.anim.AnimPlayed(1.25f))
        {
            GameController.overlayEffects.imageTrans.pivot = Camera.main.WorldToViewportPoint(hourglassTrans.position);
            yield return null;
        }
        GameController.overlayEffects.anim.Play("WhiteToBlack", -1, 0);
        yield return Globals.waitForOne;
        LoadLoop();
    }

    public void LoadLoop()
    {
        // Difficulty scaling is switched on and loopCount is incremented. Stage and tier counters
        // are zeroed and NextLevelName is cleared before the tier scene is requested, and
        // resetUsedRooms is set after the load call.
        EnemyGlobalStatManager.useDiffScaling = true;
        GameController.loopCount++;
        GameController.stageCount = 0;
        GameController.tierCount = 0;
        GameController.NextLevelName = string.Empty;
        GameController.LoadLevel(NextLevelLoader.GetCurrentTierScene());
        Level.resetUsedRooms = true;
    }
}
