/*
 * An NPC that, once the player has 10 platinum, picks a dialog branch from the last tier played
 * and sells a lock on the next level's name. levelLocked is static, so the lock outlasts this
 * instance until Start sees GameController.resetHubVars.
 */
using UnityEngine;

public class EpicBeardWizardNpc : Npc
{
    public static bool levelLocked = false;
    private int cost = 10;

    public override void Start()
    {
        base.Start();
        if (GameController.resetHubVars)
        {
            levelLocked = false;
        }
    }

    public override bool HandleConditionalInteraction()
    {
        // Once a lock has been bought, any dialog position below 8 jumps straight to 8, so the
        // purchase branch is not offered again.
        if (levelLocked && CurrentDialogIndex < 8)
        {
            CurrentDialogIndex = 8;
            return false;
        }
        switch (CurrentDialogIndex)
        {
            case 2:
                // With less than cost, the index stays at 2.
                if (Player.platWallet.balance >= cost)
                {
                    switch (GameController.lastTierName)
                    {
                        case "Ice":
                            CurrentDialogIndex = 3;
                            break;
                        case "Earth":
                            CurrentDialogIndex = 4;
                            break;
                        case "Fire":
                            CurrentDialogIndex = 5;
                            break;
                        case "Air":
                            CurrentDialogIndex = 6;
                            break;
                        case "Lightning":
                            CurrentDialogIndex = 7;
                            break;
                        default:
                            // Random.Range with int bounds excludes 8, so an unrecognised tier
                            // name gives a branch from 3 to 7 inclusive.
                            CurrentDialogIndex = Random.Range(3, 8);
                            break;
                    }
                }
                break;
            case 3:
                // Index 3 ends the conversation without charging. This is the only case in this
                // method that returns true.
                playerLeavingDialog = true;
                return true;
            case 4:
                LockLevel("Ice");
                break;
            case 5:
                LockLevel("Earth");
                break;
            case 6:
                LockLevel("Fire");
                break;
            case 7:
                LockLevel("Air");
                break;
            case 8:
                LockLevel("Lightning");
                break;
        }
        return false;
    }

    private void LockLevel(string givenLevelName)
    {
        // Charges the price, then pins the dialog at 8 and sets the static flag. Together these
        // make the early jump at the top of HandleConditionalInteraction take over on later calls.
        Player.platWallet.Withdraw(cost);
        SoundManager.PlayAudio("MenuBuy");
        CurrentDialogIndex = 8;
        levelLocked = true;
        GameController.NextLevelName = givenLevelName;
        PoolManager.GetPoolItem<EmoteEmitter>().Emit(EmoteType.Heart, 1, position: transform.position + (Vector3.up * 2.75f));
        SoundManager.PlayAudio(Globals.RandBool ? "OldWizard0" : "OldWizard1");
    }
}
