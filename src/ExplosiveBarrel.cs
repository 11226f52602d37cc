/*
 * Explosive Destructible that starts a short delayed explosion instead of breaking at once. Break
 * applies knockback, clears the last attack and starts DelayedExplosion. After 0.25 seconds,
 * unless the barrel is in its Fall state, it spawns a flame burst and effects, then runs the base
 * Break. The static ignorePlayerStat decides, for every barrel at once, whether the burst targets
 * only enemies or everyone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplosiveBarrel : Destructible {

    public static BoolVarStat ignorePlayerStat = new BoolVarStat(false);

    private float explodeDelay = 0.25f;
    /// <summary>
    /// Scale passed to FlameBurst.CreateBurst for the explosion.
    /// </summary>
    private float explodeScale = 2.25f;
    private bool exploding = false;

    public override void Awake() {
        base.Awake();
        // Falls back to the WoodBreak sound only when no audio ID was set.
        if(destroyedAudioID == string.Empty) { destroyedAudioID = "WoodBreak"; }
    }

    public override void InitFSM() {
        base.InitFSM();
        // Fall is added after base.InitFSM has entered Idle, so the barrel only reaches it through
        // a later state change.
        fsm.AddState(new FallState("Fall", fsm, this));
    }


    public override void Break() {

        if(exploding) { return; }
        exploding = true;

        if(health != null) {
            ApplyKnockback(health.lastAttack);
            health.lastAttack = null; //So loot isn't dropped from explosion.
        }

        // The base Break runs only after the delay, so destroyed stays false; the exploding flag
        // keeps a second contact in that window from starting another explosion.
        StartCoroutine(DelayedExplosion());
    }

    IEnumerator DelayedExplosion() {
        yield return new WaitForSeconds(explodeDelay);
        // A barrel that is falling when the delay ends does not explode; exploding is reset so a
        // later Break can start a new attempt.
        if(fsm.currentStateName == "Fall") {
            exploding = false;
            yield break;
        }


        // When set, the burst uses the global enemy skill category and the enemy-only hazard;
        // otherwise it is an EnemyFFA burst.
        if(ignorePlayerStat.CurrentValue) {
            FlameBurst.CreateBurst(transform.position, Enemy.globalEnemySkillCategory, "HazardExplosiveBarrelEnemyOnly", 1, explodeScale, true);
        } else {
            FlameBurst.CreateBurst(transform.position, "EnemyFFA", "HazardExplosiveBarrel", 1, explodeScale, true);
        }

        PoolManager.GetPoolItem<ParticleEffect>("BurnMarkLargeEmitter").Emit(1, transform.position, ParticleEffectOverrides.StartLifeTimeOne);

        SoundManager.PlayAudioWithDistance("BlazingBlitzEnd", transform.position, overridePitch: SoundManager.StandardPitchRange);
        PoolManager.GetPoolItem<WoodBreakEffect>("WoodBreakEffect").EmitSingle(20, transform.position);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeSmallEmitter").Emit(4, transform.position + Vector3.up * 1.5f);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeSmallEmitter").Emit(4, transform.position + Vector3.up * 2f);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(12, transform.position + Vector3.up * 0.5f);
        PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter").Emit(6, transform.position + Vector3.up * 0.5f);


        // destroyed is set and loot is checked only here; with lastAttack cleared, loot can still
        // drop after an ally contact.
        base.Break();
    }
}
