/*
 * Defense item that restores 1 health to its holder on each global crit whose skill category
 * matches the holder's. Hits on Pinata or Destructible targets are ignored, as are dead or
 * zero-health holders. If the player already owns Vampiricism, activation instead swaps both items
 * for VampireSet.
 */
using Chaos;
using UnityEngine;

public class HealOnCrit : Item
{
    public static string staticID = "HealOnCrit";
    public HealOnCrit()
    {
        ID = staticID;
        category = Category.Defense;
        parentCombineID = VampireSet.staticID;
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
        if (givenStatus && SetParentAsPlayer() && parentPlayer.inventory.ContainsItem(Vampiricism.staticID))
        {
            parentPlayer.inventory.AddItem(VampireSet.staticID);
            parentPlayer.inventory.RemoveItem(Vampiricism.staticID);
            // The item removes itself here, so its crit handler is never registered.
            parentPlayer.inventory.RemoveItem(staticID);
            return;
        }
        // Removing before adding means repeated activation never registers the handler twice, and
        // deactivation just unsubscribes.
        Attack.globalCritEventHandlers -= OnCritEvent;
        if (givenStatus)
        {
            Attack.globalCritEventHandlers += OnCritEvent;
        }
    }

    private void OnCritEvent(AttackInfo attackInfo, Entity atkEntity = null, Entity hurtEntity = null)
    {
        if (attackInfo == null || attackInfo.skillCategory != parentSkillCategory || hurtEntity is Pinata || hurtEntity is Destructible)
        {
            return;
        }
        if (parentEntity != null && !parentEntity.fsm.currentStateName.Contains("Dead") && parentEntity.health.CurrentHealthValue > 0)
        {
            parentEntity.health.RestoreHealth(1, true, true);
        }
    }
}
