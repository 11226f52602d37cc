/*
 * Fires a stunning burst when its holder takes actual damage, then waits out a 16-second cooldown.
 * OnTakeDamageActual starts the cooldown coroutine on the player, spawns a StunBurst at the
 * player's attack origin, and scatters sparkle particles. SetItemBarStatus keeps the item bar in
 * step: removed when not held, disabled during cooldown, active otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;

/// <summary>
/// Item that releases a stunning nova whenever the player takes damage, then goes on cooldown.
/// </summary>
public class StunShield : OnTakeDamageItem
{
    public static string staticID = "StunShield";
    private bool itemHeld;
    private ChaosQuickStopwatch cdStopwatch = new ChaosQuickStopwatch(16f);

    public StunShield()
    {
        ID = staticID;
        category = Category.Defense;
        activateOnActual = true;
    }
    public override void Activate()
    {
        // Without a player parent, nothing is registered and the item bar is not updated.
        if (!SetParentAsPlayer())
            return;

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

    public override void OnTakeDamageActual(AttackInfo givenInfo, Entity givenEnt)
    {
        // Don't go off if still on cooldown
        if (parentPlayer == null || cdStopwatch.IsRunning)
            return;

        // Spawn nova effect
        parentPlayer.StartCoroutine(StartCooldownTimer());
        Vector2 originPos = parentPlayer.attackOriginTrans.position;
        Globals.ChaosInst<StunBurst>(StunBurst.Prefab, null, originPos).attack.SetAttackInfo(parentSkillCategory, ID, 1, newIsUltimate: false);
        ParticleEffect effect = PoolManager.GetPoolItem<ParticleEffect>("SparkleAura");
        // Emits 7 particles at the origin and 3 each at two random points within 2 units of it.
        effect.Emit(7, originPos);
        effect.Emit(3, originPos + Random.insideUnitCircle * 2f);
        effect.Emit(3, originPos + Random.insideUnitCircle * 2f);
    }

    private void SetItemBarStatus()
    {
        if (!itemHeld)
            RemoveFromItemBar();
        else if (cdStopwatch.IsRunning)
            UpdateItemBar(ItemStatusBar.ItemState.Disabled);
        else
            UpdateItemBar(ItemStatusBar.ItemState.Active);
    }

    /// <summary>
    /// Marks the stopwatch running and shows the disabled bar. It then waits frame by frame until
    /// the stopwatch reports it has stopped, and restores the bar.
    /// </summary>
    private IEnumerator StartCooldownTimer()
    {
        cdStopwatch.IsRunning = true;
        SetItemBarStatus();

        while (cdStopwatch.IsRunning)
        {
            yield return null;
        }
        SetItemBarStatus();
    }
}
