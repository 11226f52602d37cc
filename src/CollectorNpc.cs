/*
 * A collector NPC spawns a relic well one unit above itself and responds whenever a relic is
 * collected there. The response line depends on the relic's cost, and the NPC also plays a voice
 * clip and an emote. After one wait it closes its own dialog and sends the player off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CollectorNpc : Npc
{
  #region Runtime Vars

  RelicWell relicWell;

  int dialogResponseVal;

  #endregion

  #region Init

  public override void Start() {
    base.Start();
    relicWell = Globals.ChaosInst<RelicWell>(RelicWell.Prefab, transform.parent, transform.position + Vector3.up);
    // Every collection from this well triggers the response coroutine and marks the collector room
    // as found.
    relicWell.collectRelicEventHandler += OnRelicCollect;
  }

  public override void SpawnCompassTrigger() {
    CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.CollectorRoom, transform.position, transform, scaleOverride: 1f);
  }

  #endregion

  #region Conditional Checking


  public override bool HandleConditionalInteraction() {
    // At dialog index 1 the player is flagged as leaving. Both paths return false.
    if (DialogManager.dialogDict[myDialogID].CurrentIndex == 1) {
      playerLeavingDialog = true;
      return false;
    }

    return false;
  }

  private void OnRelicCollect(int givenCost) {
    StartCoroutine(DialogResponse(givenCost));
    RunData.miscCollectorRoomFound = true;
  }

  private IEnumerator DialogResponse(int givenCost) {
    // No response is shown if any dialog is already on screen.
    if (DialogManager.dialogInProgress)
      yield break;

    if (givenCost >= 200)
      dialogResponseVal = 3;
    else if (givenCost >= 150)
      dialogResponseVal = 2;
    else
      dialogResponseVal = 1;

    GameUI.dialogManager.DisplayDialog(myDialogID, dialogResponseVal);
    SoundManager.PlayAudio(Globals.RandBool ? "Collector0" : "Collector1");
    PoolManager.GetPoolItem<EmoteEmitter>().Emit(EmoteType.Aaahh, 1, transform.position + Vector3.up * 2.75f);

    yield return Globals.waitForOne;
    // The dialog is closed only if it is still this NPC's, so a dialog opened meanwhile is left
    // alone.
    if (DialogManager.currentDialogID == myDialogID)
    {
      GameUI.dialogManager.ResetDialog(myDialogID);
      GameUI.dialogManager.Deactivate();
    }

    if (player != null)
      Exiting();
  }

  #endregion

}
