using UnityEngine;
using Chaos;

/// <summary>
/// Sells the RandomRun modifier for platinum.
/// </summary>
public class RandomBuildNpc : Npc
{
  // Conditional overrides ------------------------------------------------------
  // Note: Always return "false" when using Conditional since that will just stop the pattern's continuation.

  private int cost = 10;

  public override bool HandleConditionalInteraction()
  {
    // If the player already has this then give them the bad alternative
    if(GameController.runModifier.HasMod("RandomRun") && CurrentDialogIndex < 2)
    {
      CurrentDialogIndex = 3;
      return false;
    }

    switch (CurrentDialogIndex)
    {
      case 2:
        // With too little platinum nothing changes and the dialog goes on normally.
        if (Player.platWallet.balance >= cost)
        {
          Player.platWallet.Withdraw(cost);
          PoolManager.GetPoolItem<EmoteEmitter>().Emit(EmoteType.Woo, 1, transform.position + Vector3.up * 2.75f);
          SoundManager.PlayAudio("Shuffler0");
          GameController.runModifier.AddMod(new RandRunMod());
          CurrentDialogIndex = 3;   // Forcing the dialog to end.
        }
        break;
      case 3:
        {
          playerLeavingDialog = true;
          return true;
        }
    }

    return false;
  }
}
