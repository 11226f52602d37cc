/*
 * After the parent player takes enemy damage, opens a 2 second window in which the player's own
 * hits heal them. The total healing is capped at 75% of the damage taken during the window. Each
 * qualifying hit taken refreshes the window and raises the cap. A coroutine listens to the global
 * damage event only while the window is open and restores the item bar afterwards. Each hit in the
 * window heals 10% of its damage, scaled by the heal modifier, until the cap is reached.
 */
using System.Collections;
using UnityEngine;

public class RetributionHeal : OnTakeDamageItem
{
    private ChaosQuickStopwatch activeTimer;
    private bool isRunningCoroutine;
    private int healValue;
    private int modHealVal;
    private int healedAmount;
    private int maxHealAmount;

    private const float activeTime = 2f;
    private const float healThreshold = 0.75f;
    public static string staticID = "RetributionHeal";


    public RetributionHeal()
    {
        ID = staticID;
        category = Item.Category.Defense;
        activeTimer = new ChaosQuickStopwatch(activeTime);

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
        // Only hits above 1 damage from an enemy category that are not status effects count; in
        // PvP the category must also contain "Player".
        if (parentPlayer == null || givenAtkInfo == null || givenAtkInfo.damage <= 1 || givenAtkInfo.skillCategory.Contains("Enemy") == false || givenAtkInfo.isStatusEffect == true ||
            (GameController.pvpOn == true && givenAtkInfo.skillCategory.Contains("Player") == false)) { return; }

        if (activeTimer.IsRunning == true)
        {
            activeTimer.Refresh();
        }
        else
        {
            // A new window resets both totals, while a hit during a running window only refreshes
            // it and adds to the cap.
            healedAmount = 0;
            maxHealAmount = 0;
            activeTimer.IsRunning = true;
        }

        // A 20 damage hit adds CeilToInt(15) = 15 to the cap, so two such hits within one window
        // allow 30 healing.
        maxHealAmount += Mathf.CeilToInt(givenAtkInfo.damage * healThreshold);

        // The flag keeps to one coroutine per window, even though every qualifying hit reaches
        // this point.
        if (isRunningCoroutine == false)
        {
            parentPlayer.StartCoroutine(HandleRetributionWindow());
        }
    }

    private IEnumerator HandleRetributionWindow()
    {
        isRunningCoroutine = true;
        UpdateItemBar(ItemStatusBar.ItemState.Active);

        // Removing before adding keeps the handler from being attached twice to the static event.
        Health.globalTakeDamageActualHandlers -= OnHitEnemyEvent;
        Health.globalTakeDamageActualHandlers += OnHitEnemyEvent;

        while (activeTimer.IsRunning == true)
        {
            yield return null;
        }

        Health.globalTakeDamageActualHandlers -= OnHitEnemyEvent;
        UpdateItemBar(ItemStatusBar.ItemState.Ready);
        isRunningCoroutine = false;
    }

    public void OnHitEnemyEvent(AttackInfo givenAtkInfo, Entity attackEntity = null, Entity hurtEntity = null)
    {
        // Only hits by a Player with the parent's skill category count, and only while the window
        // is open and the parent is alive.
        if (!(attackEntity is Player) ||
            parentPlayer == null || givenAtkInfo.skillCategory != parentPlayer.skillCategory || activeTimer.IsRunning == false || parentPlayer.fsm.currentStateName.Contains("Dead") || parentPlayer.health.CurrentHealthValue <= 0) { return; }

        // Reaching the cap closes the window early, and the coroutine ends on its next frame.
        if (healedAmount >= maxHealAmount)
        {
            activeTimer.IsRunning = false;
            return;
        }

        healValue = Mathf.CeilToInt(givenAtkInfo.damage * 0.1f);

        // modHealVal estimates the health actually restored after the heal modifier, and it is
        // what counts toward the cap.
        modHealVal = Mathf.CeilToInt(healValue * parentPlayer.health.healModifierStat.CurrentValue);
        if ((modHealVal + healedAmount) > maxHealAmount)
        {
            // An overshooting heal is shrunk to fill the gap after the modifier, e.g. cap 15,
            // healed 12 and modifier 1.5 give CeilToInt(3 / 1.5) = 2.
            healValue = Mathf.CeilToInt((maxHealAmount - healedAmount) / parentPlayer.health.healModifierStat.CurrentValue);
        }
        parentEntity.health.RestoreHealth(healValue, true, true);
        // The unshrunk modHealVal is added, so an overshooting hit pushes the total past the cap
        // and the next hit closes the window.
        healedAmount += Mathf.CeilToInt(modHealVal);
    }
}
