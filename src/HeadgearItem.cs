/*
 * On activation, spawns the headgear prefab under the parent's head position, or under the entity
 * if it has none, and initializes it; deactivation hides it, destroys it and pops it from the
 * stack.
 */
using UnityEngine;

public class HeadgearItem : Item
{
    protected GameObject headgearPrefab;
    public Headgear curHeadgear;
    public override void Activate()
    {
        if (headgearPrefab == null || parentEntity == null)
        {
            return;
        }
        curHeadgear = headgearPrefab.ChaosInst<Headgear>(parentEntity.headPosition ? parentEntity.headPosition.transform : parentEntity.transform);
        curHeadgear.Initialize(parentEntity, ID);
    }
    public override void Deactivate()
    {
        if (curHeadgear == null)
        {
            return;
        }
        curHeadgear.Hide(true);
    }
}
