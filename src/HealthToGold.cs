/*
 * Cursed item that turns 10% of the holder's current health, rounded up, into gold once per floor.
 * It deals that damage through an attack tagged with this item's ID and deposits the same amount
 * in the shared gold wallet. Conversion runs on activation and after each loading screen in a game
 * scene; 45 health costs 5 and gives 5 gold.
 */
using Chaos;
using UnityEngine;
public class HealthToGold : Item
{
    public static string staticID = "HealthToGold";
    private static float healthPercentage = .1f;
    private bool convertedThisFloor;
    public HealthToGold()
    {
        ID = staticID;
        category = Category.Misc;
        isCursed = true;
    }

    public override void Activate()
    {
        SetModStatus(true);
    }
    public override void Deactivate()
    {
        SetModStatus(false);
    }
    private void SetModStatus(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }
        GameController.loadingScreen.loadCompleteEventHandlers -= OnLoadComplete;
        if (givenStatus)
        {
            GameController.loadingScreen.loadCompleteEventHandlers += OnLoadComplete;
            HPToGold();
        }
    }
    private void OnLoadComplete()
    {
        if (!Globals.InGameScene())
        {
            return;
        }
        convertedThisFloor = false;
        HPToGold();
    }
    private void HPToGold()
    {
        // Blocks a second conversion on the same floor, such as on reactivation; OnLoadComplete
        // clears the flag first.
        if (convertedThisFloor)
        {
            return;
        }
        convertedThisFloor = true;
        AttackInfo healthToGoldLossAI = new AttackInfo();
        healthToGoldLossAI.skillID = ID;
        // The amount is computed before TakeDamage runs, and the same number is deposited as gold.
        healthToGoldLossAI.damage = Mathf.CeilToInt(parentEntity.health.CurrentHealthValue * healthPercentage);
        parentPlayer.health.TakeDamage(healthToGoldLossAI, null, true);
        Player.goldWallet.Deposit(healthToGoldLossAI.damage);
    }

    protected override string ExtraInfo
    {
        get
        {
            return PercentToStr(healthPercentage);
        }
    }
}
