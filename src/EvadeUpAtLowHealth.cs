/*
 * Grants 0.25 additive evade while the holder's HP is less than or equal to the status bar's blink
 * threshold. The comparison type and HPThreshold configure the ModWithHP base. ActivatePowerup and
 * DeactivatePowerup apply and remove the evade mod and switch the item-bar entry between Active
 * and Disabled. Activate and Deactivate add and remove that entry.
 */
using UnityEngine;

public class EvadeUpAtLowHealth : ModWithHP
{
    public EvadeUpAtLowHealth()
    {
        ID = staticID;
        category = Item.Category.Defense;
        comparisonType = IntComparisonType.LessThanEquals;
        HPThreshold = PlayerStatusBar.healthBlinkThreshold;

        statMod = new NumVarStatMod(ID, 0.25f, 10, VarStatModType.Additive);
    }
    new public static string staticID = "EvadeUpAtLowHealth";

    public override void Activate()
    {
        // The entry starts as Disabled before base activation runs, because the bonus is off until
        // the HP condition holds.
        UpdateItemBar(ItemStatusBar.ItemState.Disabled);
        base.Activate();
    }

    public override void Deactivate()
    {
        base.Deactivate();
        RemoveFromItemBar();
    }

    public override void ActivatePowerup()
    {
        base.ActivatePowerup();
        SetModStatus(true);
        UpdateItemBar(ItemStatusBar.ItemState.Active);
    }

    public override void DeactivatePowerup()
    {
        base.DeactivatePowerup();
        SetModStatus(false);
        UpdateItemBar(ItemStatusBar.ItemState.Disabled);
    }

    void SetModStatus(bool givenStatus)
    {
        if (parentEntity != null)
            parentEntity.health.evadeStat.Modify(statMod, givenStatus);
    }
}
