/*
 * Adds a health-regeneration modifier while the parent player's health percentage is at or above
 * the threshold and the outfit is not "Fall", and removes it otherwise. The decision is made once
 * on activation, then again on every health-stat change and on every outfit equip by this player.
 * The item bar shows Active or Disabled to match. Deactivation unsubscribes, strips the modifier
 * and removes the item-bar entry.
 */
using UnityEngine;

public class RegenTopHPPercent : Item
{
    private BoolVarStatMod regenMod;
    private float regenThreshold = 0.85f;

    public static string staticID = "RegenTopHPPercent";

    public RegenTopHPPercent()
    {
        ID = staticID;
        category = Item.Category.Defense;
        regenMod = new BoolVarStatMod(staticID, true, 10);
    }

    public override void Activate()
    {
        SetEventHandlers(true);
    }

    public override void Deactivate()
    {
        SetEventHandlers(false);
    }

    public void SetEventHandlers(bool givenStatus)
    {
        // When the parent is not a player, nothing is subscribed, removed or applied.
        if (SetParentAsPlayer() == false) { return; }

        // Both handlers are removed first, so repeated activation never leaves duplicate
        // subscriptions.
        Player.outfitEquipActualEventHandlers -= OnOutfitEquip;
        parentPlayer.health.healthStat.statChangedEventHandlers -= OnHPChange;


        if (givenStatus == true)
        {
            Player.outfitEquipActualEventHandlers += OnOutfitEquip;
            parentPlayer.health.healthStat.statChangedEventHandlers += OnHPChange;
            UpdateRegenMod();
        }
        else
        {
            parentPlayer.healthRegenStat.Modify(regenMod, false);
            RemoveFromItemBar();
        }
    }

    private void OnOutfitEquip(Player player, string outfitID)
    {
        if (parentPlayer != player) { return; }

        UpdateRegenMod();
    }

    public void OnHPChange()
    {
        if (parentPlayer == null || parentPlayer.health == null) { return; }
        UpdateRegenMod();
    }

    private void UpdateRegenMod()
    {
        if (parentPlayer.health.HealthPercentage >= regenThreshold && parentPlayer.outfitID != "Fall")
        {
            // A modifier with this ID is already applied, so returning here avoids stacking it and
            // re-updating the bar on every health change.
            if (parentPlayer.healthRegenStat.GetModIndex(staticID) != -1) { return; }

            parentPlayer.healthRegenStat.Modify(regenMod, true);
            UpdateItemBar(ItemStatusBar.ItemState.Active);
        }
        else
        {
            parentPlayer.healthRegenStat.Modify(regenMod, false);
            UpdateItemBar(ItemStatusBar.ItemState.Disabled);
        }
    }
}
