/*
 * Earth ward that sets its element and looks up its dust emitter on wake, then sets its own pulse
 * timing before the base ward starts. Its spawn is marked with dust, an earth burst sized to the
 * attack collider, directional debris and a ground slam sound. Every pulse after the first runs
 * the base pulse, then adds dust, a crater sized by empowerment, the same sound and a camera
 * shake.
 */
using UnityEngine;

public class EarthWard : Ward
{
    private static GameObject prefab;
    public static GameObject Prefab { get { prefab = prefab ?? ChaosBundle.Get("Assets/Prefabs/AreaEffects/EarthWard.prefab"); return prefab; } }

    private ParticleSystem dustPartSys;

    // Used to prevent the playing of the SFX when this is first spawned.
    private bool isFirstAtk = true;

    public override void Awake()
    {
        base.Awake();
        element = ElementType.Earth;
        dustPartSys = transform.Find("DustPartSys").GetComponent<ParticleSystem>();
    }

    public override void Start() 
    {
        // Initialize variables
        if (isEmpowered)
        {
            var shape = dustPartSys.shape;
            shape.radius = 1.25f;
        }
        // These are assigned before base.Start so they are already in place when the base setup
        // runs.
        pulseInterval = 2.0f;
        dotDuration = 2.25f;

        base.Start();
        dustPartSys.Emit(100);
        // The spawn burst has an empty skill category and ID, level 1, and the attack collider's
        // radius as its scale.
        EarthBurst.CreateBurst(spawnPosition, "", "", 1, attackCollider.radius);
        PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect").EmitSingle(RockDebrisType.Default, 8, spawnPosition, localEulerAngles: Vector3.zero);
        SoundManager.PlayWithDistAndSPR("GroundSlam", spawnPosition);
    }

    public override void OnPulseActivate()
    {
        // Skip the first attack
        if (isFirstAtk)
        {
            // The flag is cleared and the method returns before base.OnPulseActivate, so the first
            // pulse has no base effect, dust, crater or sound; the spawn burst in Start stands in
            // for it.
            isFirstAtk = false;
            return;
        }
        base.OnPulseActivate();

        dustPartSys.Emit(100);

        if (isEmpowered)
        {
            PoolManager.GetPoolItem<ParticleEffect>("FloorCraterLarge").Emit(1, spawnPosition);
        }
        else
        {
            PoolManager.GetPoolItem<ParticleEffect>("FloorCraterMed").Emit(1, spawnPosition);
        }

        SoundManager.PlayWithDistAndSPR("GroundSlam", spawnPosition);
        CameraController.ShakeCamera(0.125f);
    }

    // Called when the summon is destroyed.
    public override void DestroyWard()
    {
        base.DestroyWard();
        SoundManager.PlayWithDistAndSPR("EarthPebble", spawnPosition);
    }
}
