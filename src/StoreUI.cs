/*
 * Tracks which players have the store open, one slot per playerID, and keeps the store active
 * while any slot is filled; TryPurchase withdraws gold from the shared wallet and plays a buy or
 * error sound.
 */
using System.Linq;
using UnityEngine;

public class StoreUI : MonoBehaviour
{
    internal Player[] shoppers = new Player[GameController.maxPlayerCount];

    public virtual void Load(Player newShopper)
    {
        gameObject.SetActive(true);
        shoppers[newShopper.playerID] = newShopper;
    }

    public virtual void Close(Player curShopper)
    {
        curShopper.fsm.ChangeState("Idle");
        shoppers[curShopper.playerID] = null;
        // The store hides only once every slot is empty.
        if (shoppers.Count(s => s == null) == GameController.maxPlayerCount)
        {
            gameObject.SetActive(false);
        }
    }

    public static bool TryPurchase(Player shopper, int goldValue)
    {
        if (!Player.goldWallet.Withdraw(goldValue))
        {
            SoundManager.PlayAudio("MenuError");
            return false;
        }
        SoundManager.PlayAudio("MenuBuy");
        return true;
    }
}
