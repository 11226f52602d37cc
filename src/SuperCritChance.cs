/*
 * Listens to the global crit event while active. On a roll of about 2%, it adds 300 flat damage to
 * a crit from the player's skill category, sets its crit damage modifier to 1 and briefly slows
 * time.
 */
using System;
using UnityEngine;

public class SuperCritChance : Item
{
    public static string staticID = "SuperCritChance";
    private float superCritChance = 0.02f;
    private int superDamage = 300;

    public SuperCritChance()
    {
        ID = staticID;
        category = Item.Category.Offense;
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
        // The event is static and shared, so removing before adding keeps one subscription per
        // instance.
        Attack.globalCritEventHandlers -= new Attack.CritEventHandler(OnCritEvent);
        if (givenStatus)
        {
            Attack.globalCritEventHandlers += new Attack.CritEventHandler(OnCritEvent);
        }
    }

    private void OnCritEvent(AttackInfo givenInfo, Entity atkEntity = null, Entity hurtEntity = null)
    {
        // Random.value lies in [0, 1] and any roll above 0.02 exits, so about 2 in 100 qualifying
        // crits pass; destructibles never do.
        if (parentPlayer == null || givenInfo.skillCategory != parentSkillCategory || ((hurtEntity != null && hurtEntity is Destructible) || UnityEngine.Random.value > superCritChance))
        {
            return;
        }
        givenInfo.damage += superDamage;
        givenInfo.critDmgModifier = 1;
        TimeScaleController.SetTimeScaleDelayOverRealTime(0.2f, 0.01f, true, true);
    }
}
