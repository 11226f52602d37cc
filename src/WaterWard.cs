/*
 * Makes a water ward, the Water-element form of the base Ward. Start runs the base setup, then
 * plays an ice burst and an arming sound sized to the attack collider's radius. Each pulse after
 * the first re-enables the attack and spawns a Frost Nova visual with its own attack disabled, so
 * damage comes only from the ward's collider. On destruction the snow emitter stops before the
 * base teardown.
 */
using System;
using UnityEngine;

public class WaterWard : Ward
{
    private static GameObject prefab;
    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WaterWard.prefab"));

    public ParticleSystem snowEmitter;
    
    private bool isFirstAtk = true;
    private FrostNova currentFN;

    private float attackRadius = 3f;

    public override void Awake()
    {
        base.Awake();
        element = ElementType.Water;
    }

    public override void Start()
    {
        base.Start();
        // Read after base.Start so that an empowered ward's enlarged radius of 4 sizes the burst
        // and every Frost Nova.
        attackRadius = attackCollider.radius;

        IceBurst.CreateBurst(spawnPosition, givenScale: attackRadius);
        SoundManager.PlayWithDistAndSPR("IceTrapArm", spawnPosition);
    }

    public override void OnPulseActivate()
    {
        if (isFirstAtk) // first atk is summoning, not hurting!
        {
            isFirstAtk = false;
            return; 
        }

        base.OnPulseActivate(); // Enable forced attack.

        // Create the Frost Nova After.
        // Spawn FN Effect
        currentFN = Globals.ChaosInst<FrostNova>(FrostNova.Prefab, null, spawnPosition);
        currentFN.disableAttack = true;
        currentFN.Activate(spawnPosition, attackRadius);

        // Spawn Ice
        PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect").Emit
            (18, spawnPosition, ParticleEffectOverrides.Radius2p5);

        // Play Audio
        SoundManager.PlayAudioWithDistance("IceFormQuick", spawnPosition, overridePitch: UnityEngine.Random.Range(1.15f, 1.25f));    

    }

    /// <inheritdoc />
    public override void DestroyWard()
    {
        if (snowEmitter != null) { snowEmitter.Stop(); }
        base.DestroyWard();

        SoundManager.PlayWithDistAndSPR("IceBreak", spawnPosition);
   
    }
}
