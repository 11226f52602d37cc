/*
 * Cursed item that, after each loading screen completes in a game scene, withdraws the whole
 * shared gold balance and heals every active player by half of it, rounded up. For example, 25
 * gold heals each player 13.
 */
using Chaos;
using UnityEngine;

public class HealOnStartZeroGold : Item
{
    public static string staticID = "HealOnStartZeroGold";
    private float goldToHealRatio = 0.5f;
    public HealOnStartZeroGold()
    {
        ID = staticID;
        category = Category.Defense;
        isCursed = true;
    }

    public override void Activate()
    {
        // Removing before adding keeps a repeated activation from registering the handler twice.
        GameController.loadingScreen.loadCompleteEventHandlers -= OnLoadComplete;
        GameController.loadingScreen.loadCompleteEventHandlers += OnLoadComplete;
    }
    public override void Deactivate()
    {
        GameController.loadingScreen.loadCompleteEventHandlers -= OnLoadComplete;
    }
    private void OnLoadComplete()
    {
        if (!Globals.InGameScene())
        {
            return;
        }
        // The heal is computed before the withdrawal empties the balance.
        int goldToHeal = Mathf.CeilToInt(Player.goldWallet.balance * goldToHealRatio);
        Player.goldWallet.Withdraw(Player.goldWallet.balance);
        SoundManager.PlayAudio("MenuBuy");
        foreach (Player player in GameController.activePlayers)
        {
            if (player == null)
            {
                return;
            }
            player.health.RestoreHealth(goldToHeal, true, true);
            SoundManager.PlayAudio("Powerup");
            HealthPowerup.EffectPrefab.ChaosInst<Transform>(player.transform, player.transform.position);
        }
    }
}
