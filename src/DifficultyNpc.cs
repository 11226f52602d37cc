/*
 * An NPC sells a hard-run modifier once for 10 from Player.platWallet. A static flag records the
 * sale across NPC instances until the hub variables are reset.
 */
using UnityEngine;

public class DifficultyNpc : Npc
{
  #region Runtime
  private static bool difficultySet = false;
  private int cost = 10;
  #endregion
  #region Init

  public override void Start()
  {
    base.Start();

    if (GameController.resetHubVars) { difficultySet = false; }
  }
  #endregion

  public override bool HandleConditionalInteraction()
  {
    // After the purchase, any earlier dialog index jumps to the farewell at index 4.
    if (difficultySet && CurrentDialogIndex < 3)
    {
      CurrentDialogIndex = 4;
      return false;
    }

    switch (CurrentDialogIndex)
    {
      case 3:
        // With a balance under the cost, nothing is withdrawn and the dialog stays at index 3.
        if (Player.platWallet.balance >= cost)
        {
          Player.platWallet.Withdraw(cost);
          PoolManager.GetPoolItem<EmoteEmitter>().Emit(EmoteType.Heart, 1, transform.position + Vector3.up * 2.75f);
          SoundManager.PlayAudio("MenuBuy");
          SoundManager.PlayAudio(Globals.RandBool ? "OldWizard0" : "OldWizard1");
          CurrentDialogIndex = 4;
          difficultySet = true;
          GameController.runModifier.AddMod(new HardRunMod());
        }
				break;
      case 4:
        playerLeavingDialog = true;
        return true;
    }

    return false;
  }
}
