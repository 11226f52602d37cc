/*
 * Cursed resurrection item with priority 0. On activation it halves the parent's current health,
 * rounding up, and applies a zero-damage hit with no damage number. It then attaches a visual 2
 * units above the entity, which deactivation destroys.
 */
using System;
using UnityEngine;

public class ResurrectRing : ResurrectItem
{
    public static string staticID = "ResurrectRing";
    private GameObject visualPrefab;
    private GameObject visualObject;

    public ResurrectRing()
    {
        ID = staticID;
        category = Item.Category.Defense;
        isCursed = true;
        priority = 0;
        visualPrefab = ChaosBundle.Get("Assets/Prefabs/Items/ResurrectRing.prefab");
    }

    public override void Activate()
    {
        if (parentEntity == null) { return; }

        // Rounding up keeps at least 1 health, e.g. 7 current health becomes CeilToInt(3.5) = 4.
        parentEntity.health.CurrentHealthValue = Mathf.CeilToInt(parentEntity.health.CurrentHealthValue * 0.5f);

        AttackInfo newAttackInfo = new AttackInfo();
        newAttackInfo.skillID = ID;
        newAttackInfo.damage = 0;
        newAttackInfo.showDamageNumber = false;
        parentEntity.health.TakeDamage(newAttackInfo);

        visualObject = UnityEngine.Object.Instantiate(visualPrefab, parentEntity.transform.position + Vector3.up * 2, Quaternion.identity, parentEntity.transform);
    }

    public override void Deactivate()
    {
        if (visualObject != null) { UnityEngine.Object.Destroy(visualObject); }
    }
}
