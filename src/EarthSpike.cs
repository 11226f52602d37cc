/*
 * Earth spike melee attack that scatters rock debris along its attack direction when it ends, then
 * hands unbinding and destruction to MeleeAttackObject.EndAttack. When empowered, it turns on the
 * projectile-negating component at start, stretches the debris reach by 1.5 and adds two side
 * bursts.
 */
using UnityEngine;

#pragma warning disable 1591

public class EarthSpike : MeleeAttackObject
{
    private static GameObject       prefab;
    public static GameObject        Prefab => prefab ?? (prefab = ChaosBundle.Get ("Assets/Prefabs/PlayerSkills/EarthSpikeBasic.prefab"));
    
    public FollowTransform          followScript;
    public bool                     isEmpowered;
    
    public override void Start()
    {
        base.Start();
        // negateScript comes from the AttackBox in the base Awake, so empowered spikes need that
        // component on the prefab.
        if(isEmpowered){ negateScript.enabled = true; }
    }
    
    public override void EndAttack()
    {
        // Example: attackVec (2,0) when empowered gives endVec (3,0), so debris lands 3 and 6
        // units past the spike's position.
        var multiplier = isEmpowered ? 1.5f : 1;
        var endVec     = attackVec * multiplier;
        var endPos     = (Vector2)transform.position + endVec;
        
        var smallEmitter = PoolManager.GetPoolItem<RockMedDebrisEmitter>();
        smallEmitter.EmitSingle(2, endPos, RockDebrisEmitter.SmallCircleExplosionOverride);
        smallEmitter.EmitSingle(2, endPos + endVec, RockDebrisEmitter.SmallCircleExplosionOverride);
        if (isEmpowered)
        {
            // The perpendicular offsets put one extra debris burst on each side of the tip.
            var perp = attackVec.GetPerpendicular();
            smallEmitter.EmitSingle(1, endPos + perp, RockDebrisEmitter.SmallCircleExplosionOverride);
            smallEmitter.EmitSingle(1, endPos - perp, RockDebrisEmitter.SmallCircleExplosionOverride);
        }
        PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, endPos + endVec, RockDebrisEmitter.SmallCircleExplosionOverride);
        
        // Base is called last because it unsubscribes and destroys the object after the debris has
        // been emitted.
        base.EndAttack();
    }
}
