using UnityEngine;

/// <summary>
/// Health of a body that belongs to another entity (e.g. a boss's companion): every hit it takes is
/// handed on to parentHealth, so both share one health pool.
/// </summary>
public class HealthProxy : Health
{
    [HideInInspector] public Health parentHealth;

    public override bool TakeDamage(AttackInfo givenAttackInfo, Entity attackEntity = null, bool critPreCalculated = false)
    {
        if (parentHealth == null)
        {
            return false;
        }
        return parentHealth.TakeDamage(givenAttackInfo, attackEntity, critPreCalculated);
    }
}
