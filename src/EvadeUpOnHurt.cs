/*
 * Gives the owning player a timed evade override after taking damage, then locks it behind a
 * per-player cooldown of cdTime (30). Activate binds the item to a player and seeds that player's
 * cooldown entry. Each actual hit that finds CDReady true starts two coroutines on the parent
 * entity: one runs the cooldown, and one runs the buff. The buff applies the override until the
 * duration stopwatch stops, and the cooldown puts the bar back to Ready when its stopwatch
 * completes.
 */
using System.Collections;
using System.Collections.Generic;

public class EvadeUpOnHurt : OnTakeDamageItem
{
    public static string staticID = "EvadeUpOnHurt";

    private NumVarStatMod evadeMod;
    private int parentID = -1;

    /// <summary>
    /// Keyed by player ID and shared by every instance, so removing and regaining the item does not
    /// reset a running cooldown.
    /// </summary>
    private static Dictionary<int, int> idCDDict = new Dictionary<int, int>();
    private static float cdTime = 30;
    private ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(2.5f);

    public EvadeUpOnHurt()
    {
        ID = staticID;
        category = Item.Category.Defense;

        activateOnActual = true;

        evadeMod = new NumVarStatMod(ID, 1, 0, VarStatModType.Override);
    }

    private bool CDReady
    {
        // Stays false until Activate has registered the parent ID, so hits before activation
        // trigger nothing.
        get { return idCDDict.ContainsKey(parentID) && ChaosStopwatch.Check(idCDDict[parentID]); }
    }

    public override void Activate()
    {
        base.Activate();

        if(!SetParentAsPlayer())
        {
            return;
        }

        parentID = parentPlayer.playerID;

        if (!idCDDict.ContainsKey(parentID))
        {
            idCDDict[parentID] = -1;
        }

        UpdateItemBar(CDReady ? ItemStatusBar.ItemState.Ready : ItemStatusBar.ItemState.Disabled);
    }

    public override void Deactivate()
    {
        base.Deactivate();

        ApplyMod(false);
        RemoveFromItemBar();
    }

    public override void OnTakeDamageActual(AttackInfo givenAtkInfo, Entity givenEnt)
    {
        if (CDReady && parentEntity != null)
        {
            // Unity runs a coroutine up to its first yield when it starts, so the new cooldown
            // handle is stored in idCDDict before the buff begins.
            parentEntity.StartCoroutine(HandleCooldown(parentID));
            parentEntity.StartCoroutine(StartEvadeBuff());
        }
    }

    private IEnumerator StartEvadeBuff()
    {
        ApplyMod(true);
        UpdateItemBar(ItemStatusBar.ItemState.Active);

        durationStopwatch.IsRunning = true;

        while(durationStopwatch.IsRunning)
        {
            yield return null;
        }

        ApplyMod(false);
        UpdateItemBar(ItemStatusBar.ItemState.Disabled);

        yield break;
    }
    
    private IEnumerator HandleCooldown(int givenID)
    {
        idCDDict[givenID] = ChaosStopwatch.Begin(cdTime);

        while(!ChaosStopwatch.Check(idCDDict[givenID]))
        {
            yield return null;
        }

        UpdateItemBar(ItemStatusBar.ItemState.Ready);

        yield break;
    }

    private void ApplyMod(bool givenStatus)
    {
        if(parentEntity != null)
        {
            parentEntity.health.evadeStat.Modify(evadeMod, givenStatus);
        }
    }
}
