/*
 * A doctor NPC writes one prescription per instance. The player pays with a standard skill or a
 * TokenDoctor item, receives health drops, and is granted one doctor item they do not yet own.
 * HandleConditionalInteraction steers dialog indices. WritePrescription moves the dialog to 4, or
 * to 5 when no item could be granted.
 */
using Chaos.ListExtensions;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DoctorNpc : Npc
{
  #region Runtime

  public static List<string> itemList = new List<string>() {
    DoctorDiscount.staticID,
    DoctorPrescription.staticID,
    DoctorPlacebo.staticID,
    DoctorVial.staticID,
    CritHealChanceUp.staticID,
    HealRestock.staticID,
    DoctorHpDamage.staticID,
  };

  /// <summary>
  /// This is the same set as itemList without DoctorDiscount. It is used when the player's discount
  /// group already holds that item.
  /// </summary>
  public static List<string> altList = new List<string>()
  {
    DoctorPrescription.staticID,
    DoctorPlacebo.staticID,
    DoctorVial.staticID,
    CritHealChanceUp.staticID,
    HealRestock.staticID,
    DoctorHpDamage.staticID,
  };


  private bool prescriptionWritten;

  private int healthDropCount = 3;

  #endregion

  public override void Start() {
    CompassIndicatorTrigger.Spawn(Compass.CompassIndicatorType.NurseRoom, transform.position, transform, scaleOverride: 1f);
  }

  public override bool HandleConditionalInteraction() {
    switch (DialogManager.dialogDict[myDialogID].CurrentIndex) {
      case 0:
        // Returning after a prescription skips straight to index 5.
        if (prescriptionWritten)
          DialogManager.dialogDict[myDialogID].CurrentIndex = 5;
        SoundManager.PlayAudio("Doctor" + Random.Range(0, 3), Random.Range(0.85f, 0.95f));
        PoolManager.GetPoolItem<EmoteEmitter>().Emit(EmoteType.Hmm, 1, transform.position + Vector3.up * 3f);
        break;

      case 1:
        // Players holding the token are routed to index 2.
        if (!prescriptionWritten && player != null && player.inventory.ContainsItem("TokenDoctor"))
          DialogManager.dialogDict[myDialogID].CurrentIndex = 2;
        break;

      case 2:

        if (!prescriptionWritten) {
          // With a standard skill available the prescription is written for it. Otherwise index 3
          // offers the token route.
          if (player != null && player.GetRandomStandardSkill(true) != null) WritePrescription();
          else DialogManager.dialogDict[myDialogID].CurrentIndex = 3;
        }
        break;

      case 3:

        if (!prescriptionWritten && player != null)
          WritePrescription(true);
        break;

      case 4:
        if(!prescriptionWritten) {
          playerLeavingDialog = true;
          return true;
        }
        break;

      case 5:
        if (prescriptionWritten) {
          playerLeavingDialog = true;
          return true;
        }
				break;
    }

    return false;
  }

  private void WritePrescription(bool useToken = false) {
    prescriptionWritten = true;
    DialogManager.dialogDict[myDialogID].CurrentIndex = 4;

    if (useToken) {
      player.inventory.RemoveItem("TokenDoctor");
      // Paying with the token drops 5 health pickups (3 + 2), while paying with a skill drops 3.
      LootManager.DropHealth(transform.position, healthDropCount + 2);
    } else {
      // The removed skill comes from GetRandomStandardSkill(false), falling back to
      // GetRandomStandardSkill(true) when that returns null.
      player.RemoveSkill(player.GetRandomStandardSkill(false) ?? player.GetRandomStandardSkill(true));
      LootManager.DropHealth(transform.position, healthDropCount);
    }

    RunData.miscNurseRoomFound = true;

    if (player.inventory.ContainsItem(DiscountGroupItem.staticID))
    {
      var nurseGroup = (player.inventory.GetItem(DiscountGroupItem.staticID) as GroupItem);
      // If the discount group lacks DoctorDiscount, that item is granted directly. Otherwise one
      // is chosen from altList.
      if (!nurseGroup.itemInven.ContainsItem(DoctorDiscount.staticID)) { player.inventory.AddItem(DoctorDiscount.staticID); return; }
      if (AddDoctorItemFromList(altList)) return;
    }
    else if(AddDoctorItemFromList(itemList)) return;

    // This is reached only when no candidate item could be granted.
    DialogManager.dialogDict[myDialogID].CurrentIndex = 5;
  }

  private bool AddDoctorItemFromList(List<string> givenList) {
    if (givenList != null) {
      // Shuffles the shared static list in place, then grants the first item the player lacks. It
      // returns false for a null list or when every item is owned.
      givenList.Shuffle();
      for (int i = 0; i < givenList.Count; i++) {
        if (!player.inventory.ContainsItem(givenList[i])) {
          player.inventory.AddItem(givenList[i]);
          return true;
        }
      }
    }

    return false;
  }
}
