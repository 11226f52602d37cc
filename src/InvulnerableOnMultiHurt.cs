/*
 * Grants a short spell of invulnerability to the holding player once enough damaging hits land
 * within a time window, then locks itself behind a cooldown. OnTakeDamageActual counts the hits
 * against hurtStopwatch. On the third hit it calls SetInvulnerabilityDuration and starts the
 * StartTimers coroutine on the player, because the item itself cannot run coroutines. Each change
 * of state refreshes the item bar through SetItemBarStatus.
 */
using System.Collections;
using UnityEngine;

public class InvulnerableOnMultiHurt : OnTakeDamageItem
{
    public static string staticID = "InvulnerableOnMultiHurt";

    private int hurtCounter;

    private bool itemHeld;

    /// <summary>
    /// Trace: the first hit starts the window with the counter at 1, the second sets it to 2, and
    /// the third reaches 3 and triggers.
    /// </summary>
    private int activateHurtCount = 3;

    private ChaosQuickStopwatch hurtStopwatch = new ChaosQuickStopwatch(3f);

    private ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(3f);

    /// <summary>
    /// Started together with durationStopwatch, so the cooldown counts from activation, not from
    /// the end of the invulnerability.
    /// </summary>
    private ChaosQuickStopwatch cdStopwatch = new ChaosQuickStopwatch(30f);

    public InvulnerableOnMultiHurt()
    {
        ID = staticID;
        category = Item.Category.Defense;
        activateOnActual = true;
    }

    public override void Activate()
    {
        base.Activate();
        itemHeld = true;
        SetItemBarStatus();
    }

    public override void Deactivate()
    {
        base.Deactivate();
        itemHeld = false;
        SetItemBarStatus();
    }

    /// <summary>
    /// Shows Active while invulnerable, Disabled during the rest of the cooldown and Ready
    /// otherwise; when the item is no longer held, it is removed from the bar instead.
    /// </summary>
    private void SetItemBarStatus()
    {
        if (!itemHeld)
        {
            RemoveFromItemBar();
        }
        else
        {
            if (durationStopwatch.IsRunning)
            {
                UpdateItemBar(ItemStatusBar.ItemState.Active);
                return;
            }
            if (cdStopwatch.IsRunning)
            {
                UpdateItemBar(ItemStatusBar.ItemState.Disabled);
                return;
            }
            UpdateItemBar(ItemStatusBar.ItemState.Ready);
        }
    }

    public override void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt)
    {
        // Zero-damage hits, hits during cooldown, and hits with no owning player are ignored
        // entirely.
        if (cdStopwatch.IsRunning || parentPlayer == null || givenAtkInfo == null || givenAtkInfo.damage <= 0)
        {
            return;
        }
        // If the window has expired, this hit starts a fresh count instead of adding to the old
        // one.
        if (!hurtStopwatch.IsRunning)
        {
            hurtCounter = 1;
            hurtStopwatch.IsRunning = true;
            return;
        }
        hurtCounter++;
        if (hurtCounter >= activateHurtCount)
        {
            hurtCounter = 0;
            hurtStopwatch.IsRunning = false;
            parentPlayer.health.SetInvulnerabilityDuration(durationStopwatch.Delay, true);
            parentPlayer.StartCoroutine(StartTimers());
        }
        else
        {
            hurtStopwatch.IsRunning = true;
        }
    }

    /// <summary>
    /// Refreshes the bar at each phase change: when the timers start, when the duration ends and
    /// when the cooldown ends.
    /// </summary>
    private IEnumerator StartTimers()
    {
        durationStopwatch.IsRunning = true;
        cdStopwatch.IsRunning = true;
        SetItemBarStatus();
        while (durationStopwatch.IsRunning)
        {
            yield return null;
        }
        SetItemBarStatus();
        while (cdStopwatch.IsRunning)
        {
            yield return null;
        }
        SetItemBarStatus();
        yield break;
    }
}
