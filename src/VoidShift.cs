/*
 * A main VoidShift throws a second, non-main VoidShift (the exit) from throwStartPos toward the
 * same target and shares its open stopwatch with it. It also registers a hit handler that moves
 * struck entities to the exit's position. Both instances watch the shared stopwatch in
 * FixedUpdate. Once it finishes, and for the main once the exit has landed, each one queues
 * detonation a single time: the main plays its open animation, while the exit opens and can spawn
 * a chaos pillar. While it waits, the exit stretches a link sprite toward the main.
 */
using System;
using UnityEngine;

public class VoidShift : ThrownItem
{
    /// <summary>
    /// Cached by the Prefab getter so the bundle lookup happens once per run.
    /// </summary>
    private static GameObject prefab;

    [HideInInspector]
    public Attack attack;
    private Collider2D attackCollider;

    [HideInInspector]
    public Transform followTrans;

    public Vector3 throwStartPos;
    public bool isMain;
    /// <summary>
    /// Holds the same stopwatch ID on the main and on its exit, so both react to one timer.
    /// </summary>
    private int openStopwatchID;

    [HideInInspector]
    public float openTime = 2f;
    [HideInInspector]
    public int pillarHitCount = 10;
    [HideInInspector]
    public float pillarHitInterval = 0.1f;
    [HideInInspector]
    public bool detonateQueued = false;
    [HideInInspector]
    public bool exitDetonateQueued = false;
    [HideInInspector]
    public VoidShift exitVS;
    private Vector2 exitPosition;
    private ParticleEffect blobChargeEffect;
    public Transform linkSpriteTrans;
    public SpriteRenderer linkSprite;
    public SpriteRenderer linkOriginSprite;
    private Transform mainTrans;
    public VoidShift mainVS;
    public bool spawnChaosPillar = true;
    public bool landed = false;
    private bool exitVSCreated = false;

    public static GameObject Prefab
    {
        get
        {
            // The first call loads from the bundle and stores the result, and later calls return
            // the cached object.
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/VoidShift.prefab"));
        }
    }

    public float RemainingTime
    {
        get
        {
            return ChaosStopwatch.GetRemainingTime(openStopwatchID);
        }
    }

    /// <summary>
    /// The setter is write-only and also pushes the ID to the exit, so the pair keeps watching one
    /// timer.
    /// </summary>
    public int OpenStopwatchID
    {
        set
        {
            openStopwatchID = value;
            if (exitVS != null)
            {
                exitVS.openStopwatchID = value;
            }
        }
    }

    public override void Awake()
    {
        base.Awake();

        attack = transform.Find("Attack").GetComponent<Attack>();
        attackCollider = attack.transform.GetComponent<Collider2D>();
    }

    public override void Start()
    {
        base.Start();

        // Only the main subscribes to hits and spawns the exit, so a non-main instance stops here.
        if (!isMain)
        {
            return;
        }
        // Removing the handler before adding it keeps it subscribed at most once.
        attack.entityCollisionEventHandlers -= OnTargetHit;
        attack.entityCollisionEventHandlers += OnTargetHit;

        // If a caller already ran CreateExitVS before Start, a second exit is not spawned.
        if (!exitVSCreated)
        {
            CreateExitVS();
        }

        SoundManager.PlayWithDistAndSPR("ChaosBeamStart", transform.position, 1f);
    }

    public void CreateExitVS()
    {
        if (!isMain)
        {
            return;
        }

        exitVSCreated = true;
        // The open timer starts when the exit is spawned, so the exit's flight counts toward
        // openTime.
        openStopwatchID = ChaosStopwatch.Begin(openTime, false, 0f, 0, 0);
        exitVS = Globals.ChaosInst<VoidShift>(Prefab, transform.parent, throwStartPos);

        exitVS.isMain = false;
        exitVS.anim.Play("MarkerThrow", -1, 0f);
        // The exit copies the main's attack info and is then raised to level 2.
        exitVS.attack.SetAttackInfo(attack.atkInfo, -1);
        exitVS.attack.ChangeAttackInfoLevel(2);

        // Assigned directly rather than through the property, because the exit has no exit of its
        // own.
        exitVS.openStopwatchID = openStopwatchID;
        exitVS.pillarHitCount = pillarHitCount;
        exitVS.baseFlightTime = baseFlightTime;
        exitVS.throwHeight = throwHeight;
        exitVS.ThrowToTargetVector(targetPosition); //   throw TOWARDS the original target

        // The exit's Update uses mainTrans to draw the link, and OnLanding uses mainVS to show the
        // main's link origin.
        exitVS.mainTrans = transform;
        exitVS.spawnChaosPillar = spawnChaosPillar;
        exitVS.mainVS = this;
    }   //  CreateExitVS()

    public override void OnLanding()
    {
        base.OnLanding();
        landed = true;

        // Landing effects are skipped once detonation is queued, or when flight time or throw
        // height is not positive; landed is still set either way.
        if (detonateQueued || baseFlightTime <= 0 || throwHeight <= 0)
        {
            return;
        }

        // Chooses the ground idle when the 0.125 radius circle at the landing point is clear of
        // the pit layer, and the airborne idle otherwise.
        if (Globals.IsCircleClear(transform.position, 0.125f, ChaosCollisions.layerPit))
        {
            anim.Play("MarkerIdle", -1, 0f);
        }
        else
        {
            anim.Play("MarkerIdleAir", -1, 0f);
        }

        PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(3, transform.position);
        SoundManager.PlayAudioWithDistance("ChaosLightningCrackle", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        CameraController.ShakeCamera(0.4f, false);
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(20, 0.25f, -1, -1, transform.position);
        SoundManager.PlayAudioWithDistance("Thud", transform.position);
        linkSprite.enabled = true;
        mainVS.linkOriginSprite.enabled = true;
    }   //  OnLanding()

    public override void Update()
    {
        base.Update();

        // On the main, Update does only the base work, because the link is drawn by the exit.
        if (isMain)
        {
            return;
        }

        if (!detonateQueued)
        {
            // Between 90% and 100% of the flight the marker switches to its idle animation, and
            // after landing the link is laid out each frame.
            if (PercentComplete >= 0.9f && PercentComplete < 1f)
            {
                anim.Play("MarkerIdle", -1, 0f);
            }
            else if (PercentComplete >= 1f)
            {
                //  rotate sprite so that it's always facing between the 2 ends
                Vector3 dirVec = (mainTrans.position - transform.position).normalized;
                // Example: with the main 3 right and 4 up of the exit, the distance is 5, dirVec
                // is (0.6, 0.8), the sprite is scaled 5 long and placed at (1.5, 2), halfway along
                // the line.
                float distance = Vector2.Distance(mainTrans.position, transform.position);

                linkSpriteTrans.localScale = new Vector3(0.125f, distance, 1f);
                linkSpriteTrans.localEulerAngles = Globals.GetRotationVector(dirVec);
                linkSpriteTrans.localPosition = dirVec * distance * 0.5f;
            }
        }
    }   //  Update()

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        // Waits for the shared timer and, on the main, for the exit to land. detonateQueued makes
        // everything below run only once.
        if (detonateQueued || !ChaosStopwatch.Check(openStopwatchID) || (exitVS != null && !exitVS.landed))
        {
            return;
        }

        detonateQueued = true;
        linkSprite.enabled = false;
        linkOriginSprite.enabled = false;
        // Clearing followTrans stops LateUpdate from snapping this object to a target after it
        // opens.
        followTrans = null;

        if (isMain)
        {
            anim.Play("Open", -1, 0f);
        }
        else
        {
            spriteRenderer.sortingLayerName = "Default";
            anim.Play("MarkerOpen", -1, 0f);
            SoundManager.PlayAudioWithDistance("EnemyDead", transform.position, null, 24f, -1f, UnityEngine.Random.Range(1.1f, 1.2f));
            if (spawnChaosPillar)
            {
                CreateChaosPillar();
            }
        }
    }   //  FixedUpdate()

    /// <summary>
    /// Runs after every Update, so following overrides any other movement made in the same frame.
    /// </summary>
    private void LateUpdate()
    {
        if (followTrans != null)
        {
            transform.position = followTrans.position;
        }
    }

    /// <summary>
    /// Entities whose health has ignoreGrab set are left in place. Both the transform and the
    /// rigidbody are moved, so the physics position matches the teleport.
    /// </summary>
    private void OnTargetHit(Entity givenEnt)
    {
        if (exitVS != null && givenEnt != null && !givenEnt.health.ignoreGrab)
        {
            exitPosition = exitVS.transform.position;
            givenEnt.transform.position = exitPosition;

            if (givenEnt.rigidbody2D != null)
            {
                givenEnt.rigidbody2D.MovePosition(exitPosition);
            }
        }
    }   //  OnTargetHit()

    /// <summary>
    /// The pillar takes this shift's attack info, ends at level 2, and uses pillarHitCount and
    /// pillarHitInterval for its hits.
    /// </summary>
    private void CreateChaosPillar()
    {
        ChaosPillar newCP = Globals.ChaosInst<ChaosPillar>(ChaosPillar.Prefab, transform.parent, transform.position);
        newCP.attack.SetAttackInfo(attack.atkInfo, -1);
        newCP.finalAttackLevel = 2;
        newCP.maxHitCount = pillarHitCount;
        newCP.hitInterval = pillarHitInterval;
        newCP.readyTime = 0.25f;
        newCP.useCastCircle = false;
        newCP.playSFXOnInterval = true;
    }

    /// <summary>
    /// Toggles the collider rather than setting it, so calls must come in pairs. It also stops and
    /// drops any held charge effect.
    /// </summary>
    public void FlipAttackCollider()
    {
        if (!isMain)
        {
            return;
        }

        if (attackCollider != null)
        {
            attackCollider.enabled = !attackCollider.enabled;
        }
        if (blobChargeEffect != null)
        {
            blobChargeEffect.Stop();
            blobChargeEffect = null;
        }
    }   //  FlipAttackCollider()

    /// <summary>
    /// The main forwards the call to its exit, which stops the same shared stopwatch ID again.
    /// </summary>
    public void Detonate()
    {
        ChaosStopwatch.Stop(openStopwatchID);

        if (isMain && exitVS != null)
        {
            exitVS.Detonate();
        }
    }   //  Detonate()
}
