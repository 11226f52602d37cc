/*
 * Defense item that hooks the shared plat wallet's pre-deposit event and heals the holding player
 * 2 health per plat, with the heal effect; a deposit of 3 heals 6. Only a player holder
 * subscribes.
 */
using UnityEngine;

public class HealOnPlatPickup : Item
{
    public static string staticID = "HealOnPlatPickup";
    private static int healthPerPlat = 2;
    public HealOnPlatPickup()
    {
        ID = staticID;
        category = Category.Defense;
    }
    public override void Activate()
    {
        SetEventHandlers(true);
    }
    public override void Deactivate()
    {
        SetEventHandlers(false);
    }
    private void SetEventHandlers(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }
        Player.platWallet.preDepositEventHandlers -= OnPlatDeposit;
        if (givenStatus)
        {
            Player.platWallet.preDepositEventHandlers += OnPlatDeposit;
        }
    }

    /// <summary>
    /// The amount is read but not changed, so the deposit itself is unaffected; dead players, zero
    /// health and non-positive amounts are ignored.
    /// </summary>
    private void OnPlatDeposit(ref int givenAmount)
    {
        if (parentPlayer != null && givenAmount > 0 && !parentPlayer.fsm.currentStateName.Contains("Dead") && parentPlayer.health.CurrentHealthValue > 0)
        {
            parentPlayer.health.RestoreHealth(givenAmount * healthPerPlat, true, true);
            HealthPowerup.EffectPrefab.ChaosInst<Transform>(parentPlayer.transform, parentPlayer.transform.position);
        }
    }
}
