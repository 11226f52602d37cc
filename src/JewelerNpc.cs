/*
 * An NPC that trades 20 platinum for 200 gold once per hub reset. The static goldTraded flag
 * blocks repeats, and Start clears it when GameController.resetHubVars is set.
 */
using UnityEngine;

public class JewelerNpc : Npc
{
    public static bool goldTraded = false;
    private int cost = 20;
    private int goldReturn = 200;
    private int endDialogIndex = 3;

    public override void Start()
    {
        base.Start();
        if (GameController.resetHubVars)
        {
            goldTraded = false;
        }
    }

    public override bool HandleConditionalInteraction()
    {
        // After a trade, any dialog position below endDialogIndex jumps straight to it, so the
        // offer is not shown again.
        if (goldTraded && CurrentDialogIndex < endDialogIndex)
        {
            CurrentDialogIndex = endDialogIndex;
            return false;
        }
        switch (CurrentDialogIndex)
        {
            case 1:
                // With less than 20 platinum, the index stays at 1.
                if (Player.platWallet.balance >= cost)
                {
                    CurrentDialogIndex = 2;
                }
                break;
            case 2:
                playerLeavingDialog = true;
                return true;
            case 3:
                // The balance is checked at index 1, not here. This case deposits the gold before
                // withdrawing the platinum.
                goldTraded = true;
                Player.goldWallet.Deposit(goldReturn);
                Player.platWallet.Withdraw(cost);
                SoundManager.PlayAudio("MenuBuy");
                SoundManager.PlayAudio("Jeweler0");
                PoolManager.GetPoolItem<EmoteEmitter>().Emit(EmoteType.AwwYis, 1, position: transform.position + (Vector3.up * 2.75f));
                break;
        }
        return false;
    }
}
