/*
 * Places a chaos ward that, once started, spawns a chaos pillar and a chaos circle at its
 * position. Every 1.5 seconds it throws a chaos cluster at the closest enemy in range. Init must
 * run before Start, because CreateChaosCircle in Start and later clusters use the skill category
 * and ID that Init stores. Hits from the ward's own attack add a damage-taken effect over time
 * through OnTargetHit.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChaosWard : Ward
{
    private static GameObject prefab;

    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosWard.prefab");
            }
            return prefab;
        }
    }

    public Transform shootTrans;
    private GameObject parentObj;
    private List<GameObject> parentSummonList;
    /// <summary>
    /// Attack timer of 1.5 seconds. FixedUpdate restarts it whenever it stops running, which sets
    /// the cluster rate.
    /// </summary>
    ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(1.5f);
    private TargetInfo currentInfo;

    private string skillCat = string.Empty;
    private string skillID = string.Empty;

    public void Init(GameObject givenObject, List<GameObject> givenList, string givenCat, string givenID)
    {
        parentObj = givenObject;
        parentSummonList = givenList;
        skillCat = givenCat;
        skillID = givenID;
    }

    public override void Awake()
    {
        base.Awake();
        // Fixes the ward's element as Chaos after the base setup.
        element = ElementType.Chaos;
    }

    public override void Start()
    {
        // Cleared before base.Start, so any empowered handling in the base class sees false.
        isEmpowered = false;
        base.Start();
        CreateChaosCircle();
        atkStopwatch.IsRunning = true;
    }

    public override void FixedUpdate()
    {
        if (destroyQueued)
        {
            return;
        }

        base.FixedUpdate();

        // When the timer has expired, it is restarted at once and a target is looked up. If no
        // target is found, nothing is thrown and the next try comes 1.5 seconds later.
        if (!atkStopwatch.IsRunning)
        {
            atkStopwatch.IsRunning = true;
            // The search excludes the parent object and its summon list and passes the wall and
            // obstacle layers. The radius is targetRange (5.5 units).
            currentInfo = Entity.GetClosestTarget(GameController.enemies, transform.position, targetRange, false, parentSummonList, parentObj, true, ChaosCollisions.layerAllWallAndObst);

            if (currentInfo != null && currentInfo.transform != null)
            {
                CreateChaosCluster(transform.position, currentInfo.transform.position);
            }
        }
    }

    public override void OnTargetHit(Entity givenEntity)
    {
        // Skips null entities, Destructible objects and entities with no dot manager. Otherwise it
        // adds a 0.1 damage-taken effect lasting dotDuration.
        if (givenEntity == null || givenEntity is Destructible || givenEntity.dotManager == null)
        {
            return;
        }
        givenEntity.dotManager.AddDot(new DamageTakenDotEffect(givenEntity, 0.1f, dotDuration));
    }

    private void CreateChaosCircle()
    {
        // The pillar is placed 1 unit above the ward. With readyTime 0 and no cast circle, it
        // bursts on its first Update. maxHitCount 3 applies only after the pillar hits a target.
        ChaosPillar chaosPillar = Globals.ChaosInst<ChaosPillar>(ChaosPillar.Prefab, null, transform.position + Vector3.up);
        chaosPillar.maxHitCount = 3;
        chaosPillar.hitInterval = 0.125f;
        chaosPillar.readyTime = 0f;
        chaosPillar.useCastCircle = false;
        chaosPillar.playSFXOnInterval = true;

        ChaosCircle ccInst = Globals.ChaosInst<ChaosCircle>(ChaosCircle.Prefab, null, transform.position);
        ccInst.attack.SetAttackInfo(skillCat, skillID, 2, false); //ccInst has default skillCat and skillID, so update it here.
        ccInst.finalAttackLevel = 3;
        ccInst.attackDuration = 0.5f;
        ccInst.hitInterval = 0.125f;
        ccInst.maxHitCount = 5;
    }

    /// <summary>
    /// Static, so every ward shares one search radius.
    /// </summary>
    private static float targetRange = 5.5f;

    private void CreateChaosCluster(Vector2 givenPosition, Vector2 givenLocation)
    {
        // The cluster uses the ward's skill info at level 2. The pillar it creates strikes 3 times
        // at 0.125-second intervals, ending at level 3.
        ChaosCluster clusterInst = Globals.ChaosInst<ChaosCluster>(ChaosCluster.Prefab, null, givenPosition);
        clusterInst.SetSkillInfo(skillCat, skillID, 2, false);
        ChaosBurst.Spawn(givenPosition + (Vector2.up * 1.25f), 5);
        clusterInst.spriteTrans.localScale = Vector3.one * 0.625f;
        clusterInst.baseFlightTime = 0.2f;
        clusterInst.throwHeight = 2.5f;
        clusterInst.isPrimer = false;
        clusterInst.pillarHitCount = 3;
        clusterInst.pillarInterval = 0.125f;
        clusterInst.pillarFinalLevel = 3;
        clusterInst.ForceNewHeights(1f, 0f);
        clusterInst.skipStartParticles = true;
        // The landing point is jittered by up to 0.25 units around the target, so repeated throws
        // do not land on exactly the same spot.
        clusterInst.ThrowToTargetVector(givenLocation + (Random.insideUnitCircle * 0.25f));

        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(3, givenPosition + (Vector2.up * 1.25f));
        SoundManager.PlayAudioWithDistance("ChaosBeamStart", givenPosition, null, 24f, 0.1f, 1.1f);
    }
}
