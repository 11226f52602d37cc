/*
 * Heals the holder by 10% of modified max health, rounded up, each time the loading screen reports
 * that loading is complete. The handler is attached on activation and detached on deactivation.
 */
using UnityEngine;

public class DoctorVial : Item {
  public static string staticID = "DoctorVial";
  private float healPercentage = 0.1f;

  public DoctorVial() {
    ID = DoctorVial.staticID;

    category = Item.Category.Defense;
    combineOnly = true;
  }

  public override void Activate() {
    SetEventHandlers(true);
  }

  public override void Deactivate() {
    SetEventHandlers(false);
  }

  private void SetEventHandlers(bool givenStatus) {
    // Removing the handler first keeps the subscription single across repeated activations.
    GameController.loadingScreen.loadCompleteEventHandlers -=
        OnLoadComplete;

    if (givenStatus == true) {
      GameController.loadingScreen.loadCompleteEventHandlers +=
          OnLoadComplete;
    }
  }

  private void OnLoadComplete() {
    if (parentEntity == null || parentEntity.health == null)
      return;

    // For example, with 95 max health, 0.1 × 95 is 9.5, which rounds up to a heal of 10.
    parentEntity.health.RestoreHealth(
        Mathf.CeilToInt(healPercentage *
                        parentEntity.health.healthStat.ModifiedValue),
        /* showVisual = */ true, /* showSound = */ true,
        /* showNumber = */ false, /* isFinalAmount = */ true);
  }
}
