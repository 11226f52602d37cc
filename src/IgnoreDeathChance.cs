/*
 * Item that reacts to taken damage: when a hit would be lethal, it may grant the player deathProof
 * for 2.5 seconds. The chance starts at 1 and halves on each success, giving 0.5, then 0.25.
 * SetHandlers tracks whether the item is held. The StartDeathProof coroutine runs on the player
 * and toggles the mod and the item bar around the stopwatch.
 */
using System.Collections;
using UnityEngine;

public class IgnoreDeathChance : OnTakeDamageItem
{
    public static string staticID = "IgnoreDeathChance";
    BoolVarStatMod deathProofMod;
    ChaosQuickStopwatch activeStopwatch;
    bool itemHeld;
    float ignoreChance = 1;

    public IgnoreDeathChance()
    {
        ID = staticID;
        category = Category.Defense;
        destroyOnDrop = true;
        activateOnEvent = true;
        deathProofMod = new BoolVarStatMod(ID, true);
        activeStopwatch = new ChaosQuickStopwatch(2.5f);
    }

    protected override string ExtraInfo
    {
        get
        {
            return PercentToStr(ignoreChance, "+");
        }
    }

    public override void SetHandlers(bool givenStatus)
    {
        if (!SetParentAsPlayer())
        {
            return;
        }
        base.SetHandlers(givenStatus);
        if (givenStatus)
        {
            itemHeld = true;
            SetItemBarStatus();
        }
        else
        {
            // deathProof is cleared before itemHeld is reset, because SetDeathProofStatus does
            // nothing once itemHeld is false.
            SetDeathProofStatus(parentPlayer, false);
            RemoveFromItemBar();
            itemHeld = false;
            parentPlayer.newItemNoticeUI.Display(TextManager.GetItemName(ID), IconManager.GetItemIcon(ID), null, false, false, false);
        }
    }

    public override void OnTakeDamageEvent(AttackInfo givenAtkInfo, Entity givenEnt)
    {
        // Only a lethal hit qualifies. The damage must be at least current health and more than
        // the shield, no guard may be pending, deathProof must be off, the stopwatch must be idle
        // and PvP must be off.
        if (GameController.pvpOn || activeStopwatch.IsRunning ||
            parentPlayer == null || parentPlayer.health == null ||
            parentPlayer.health.deathProof.CurrentValue ||
            parentPlayer.health.CurrentHealthValue > givenAtkInfo.damage ||
            parentPlayer.health.CurrentShieldValue >= givenAtkInfo.damage ||
            parentPlayer.health.GuardNextAtk)
        {
            return;
        }

        if (Random.value < ignoreChance)
        {
            // The chance is halved before the effect starts, so ExtraInfo always shows the chance
            // for the next save; after two saves it reads 0.25.
            ignoreChance *= 0.5f;
            parentPlayer.StartCoroutine(StartDeathProof(parentPlayer));
        }
    }

    void SetItemBarStatus()
    {
        if (!itemHeld)
        {
            return;
        }
        if (activeStopwatch.IsRunning)
        {
            UpdateItemBar(ItemStatusBar.ItemState.Active);
        }
        else
        {
            UpdateItemBar(ItemStatusBar.ItemState.Ready);
        }
    }

    void SetDeathProofStatus(Player givenPlayer, bool givenStatus)
    {
        if (itemHeld && givenPlayer != null && givenPlayer.health != null)
        {
            givenPlayer.health.deathProof.Modify(deathProofMod, givenStatus);
        }
    }

    IEnumerator StartDeathProof(Player givenPlayer)
    {
        activeStopwatch.IsRunning = true;
        SetItemBarStatus();
        SetDeathProofStatus(givenPlayer, true);
        // Checks every frame until activeStopwatch is no longer running, then restores the item
        // bar and removes deathProof.
        while (activeStopwatch.IsRunning)
        {
            yield return null;
        }
        SetItemBarStatus();
        SetDeathProofStatus(givenPlayer, false);
    }
}
