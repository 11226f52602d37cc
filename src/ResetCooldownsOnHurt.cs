/*
 * When the parent player takes actual damage, resets all of their cooldowns and then locks itself
 * for 30 seconds. While locked, further hits do nothing and the item bar shows Disabled. A
 * coroutine on the player waits for the stopwatch to stop and then sets the bar back to Ready.
 */
using System.Collections;

public class ResetCooldownsOnHurt : OnTakeDamageItem
{
    private ChaosQuickStopwatch cdTimer;

    private const float cdTime = 30;
    public static string staticID = "ResetCooldownsOnHurt";

    public ResetCooldownsOnHurt()
    {
        ID = staticID;
        category = Item.Category.Defense;
        cdTimer = new ChaosQuickStopwatch(cdTime);

        activateOnActual = true;
    }

    public override void Activate()
    {
        base.Activate();
        if (SetParentAsPlayer() == false) { return; }
        UpdateItemBar(ItemStatusBar.ItemState.Ready);
    }

    public override void Deactivate()
    {
        base.Deactivate();
        RemoveFromItemBar();

    }

    public override void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt)
    {
        // A running timer means the reset fired within the last 30 seconds, so this hit is
        // ignored.
        if (parentEntity == null || cdTimer.IsRunning == true) { return; }
        parentPlayer.cooldownManager.ResetCooldowns();
        parentPlayer.hud.MiscPing("HourglassUI");
        // The timer is started before the coroutine so that HandleCooldown's loop sees it running
        // on its first check.
        cdTimer.IsRunning = true;
        parentPlayer.StartCoroutine(HandleCooldown());
        UpdateItemBar(ItemStatusBar.ItemState.Disabled);
    }

    private IEnumerator HandleCooldown()
    {
        while (cdTimer.IsRunning == true)
        {
            yield return null;
        }
        UpdateItemBar(ItemStatusBar.ItemState.Ready);
    }
}
