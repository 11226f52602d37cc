/*
 * A Wave that travels toward one target and, when an activation lands within 1 unit of it, grabs
 * that target with a GraspingEarth and stops. Each activation leaves a floor-rift trail segment
 * back along moveVector, and every second activation plays a rock sound. If no target is set, the
 * wave stops as soon as it starts.
 */
using UnityEngine;

public class GraspingEarthWave : Wave
{
    static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/GraspingEarthWave.prefab");
            }
            return prefab;
        }
    }
    [HideInInspector]
    public Entity targetEntity;
    public bool isEmpowered;
    bool targetHit;

    public override void Start()
    {
        base.Start();

        if (targetEntity == null)
        {
            StopWave(true);
        }
        else
        {
            targetTrans = targetEntity.transform;
        }
    }

    public override void ActivateWave()
    {
        base.ActivateWave();

        PoolManager.GetPoolItem<SectionedTrailEmitter>("FloorRift").Emit(activationPosition, activationPosition - moveVector);

        // An even waveCount means the sound plays on every second activation.
        if (waveCount % 2 == 0)
        {
            SoundManager.PlayWithDistAndSPR("SummonRock", activationPosition);
        }

        if (targetTrans != null)
        {
            // The distance is measured in 2D, so depth is ignored.
            if (Vector2.Distance(activationPosition, targetTrans.position) < 1)
            {
                GrabTarget(targetEntity);
                // The wave stops here even when GrabTarget returns early for an airborne target.
                StopWave(true);
            }
        }
    }

    void GrabTarget(Entity givenEntity)
    {
        // targetHit makes sure only one GraspingEarth is spawned.
        if (targetHit == true || givenEntity == null || givenEntity.airborneStat.CurrentValue == true)
        {
            return;
        }

        targetHit = true;

        // Spawned at the target plus SpawnOffset; the fields below are set right after
        // Instantiate, which runs Awake (so attack exists) but not yet Start, so Start sees them.
        GraspingEarth currentGE = Instantiate(GraspingEarth.Prefab, givenEntity.transform.position + GraspingEarth.SpawnOffset, Quaternion.identity).GetComponent<GraspingEarth>();
        currentGE.attack.SetAttackInfo(waveSkillCategory, waveSkillID, 1);
        currentGE.targetEntity = givenEntity;
        currentGE.isEmpowered = isEmpowered;

        SoundManager.PlayWithDistAndSPR("BoulderShield", transform.position);
    }
}
