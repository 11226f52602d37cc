/*
 * Ice dagger melee attack that plays its strike animation, then a break phase, then removes
 * itself. Each time AnimPlayed(1f) reports true, Update moves one step along. The first time it
 * calls EndAttack, which sets attackEnded, turns off the lifetime check and restarts the Break
 * clip. The next time it destroys the object.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

#pragma warning disable 1591

public class IceDagger : MeleeAttackObject
{
    private static GameObject       prefab;
    public static   GameObject      Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/IceDaggerBasic.prefab"));

    private bool                    attackEnded;

    public bool                     playBreakAnim = true;
    
    public override void Start()
    {
        base.Start();
        // Ice shards burst a quarter of an attack vector ahead of the spawn point as the dagger
        // appears.
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(10, (Vector2)transform.position + attackVec * 0.25f);
    }

    public override void Update()
    {
        base.Update();
        
        if (anim.AnimPlayed(1f))
        {
            // The base Update runs first and may also end the attack through its own checks.
            if(attackEnded) { Destroy(gameObject); }
            else            { EndAttack(); }
        }
    }

    public override void EndAttack()
    {
        attackEnded = true;
        // Stops the inherited lifetime timer from calling EndAttack again while Break plays.
        useLifeTime = false;
        if(playBreakAnim) { anim.Play("Break", -1, 0f); }
        var attackPos = (Vector2)transform.position;
        var bottomPoofs = PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect");
        // Floor debris falls 2 and 3 attack vectors ahead, 7 and 4 particles, aimed downward.
        bottomPoofs.Emit(7, attackPos + attackVec * 2, ParticleEffectOverrides.StartSpeed0p75, Globals.Vector3AngleDown);
        bottomPoofs.Emit(4, attackPos + attackVec * 3, ParticleEffectOverrides.StartSpeed0p75, Globals.Vector3AngleDown);
    }
}
