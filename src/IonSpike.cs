/*
 * Runs a delayed ion spike, a straight lightning strike from the spike's position along
 * attackVector. Start sizes the collider and particles to the range, stopped by walls unless
 * ignoreWalls is set. Update waits for delayStopwatchID and then starts an interval stopwatch. In
 * FixedUpdate the collider is on while an interval runs, off between intervals, and the object is
 * destroyed when the intervals end. When empowered, each newly hit entity gets three smaller
 * spikes aimed at it; those spikes follow the target, ignore walls and do not spread further.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IonSpike : MonoBehaviour
{
    // Variables - Prefab
    private static GameObject prefab = null;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/IonSpike.prefab")); }
    }

    // Variables - Public
    [HideInInspector]
    public float maxRange = 8.0f;
    [HideInInspector]
    public Attack attack;
    [HideInInspector]
    public Vector2 attackVector;
    [HideInInspector]
    public int delayStopwatchID = -1;
    public int intervalCount = 3;
    public float intervalDelay = 0.125f;

    // Variabls - Local
    private static float empRange = 1.75f;
    private float calcRange;
    private int audioStopwatchID = -1;
    private int intervalStopwatchID;
    private Vector3 attackStartPosition, attackEndPosition;
    private Vector2 attackPosition;
    /// <summary>
    /// Entities that have already triggered follow-up spikes from this spike. Cleared when the
    /// strike ends.
    /// </summary>
    private List<Entity> hitList = new List<Entity>();

    // Variables - Components
    private ParticleEffect lightningEmitter;
    private ParticleSystem ionPartSys;
    private ParticleSystem.ShapeModule ionShapeMod;
    private ParticleSystem.EmissionModule ionEmitMod;
    private BoxCollider2D attackCollider;
    private SpriteRenderer orbSprite, shadowSprite;

    // Variables - Data Retention
    private bool attackStarted;
    private bool attackCompleted;
    private string skillCat, skillID;
    private bool isEmpowered;
    private IonSpike currentIS;
    private Vector2 hitPosition, addVector;
    private bool ignoreWalls;
    private FollowTransform followScript;
    private Vector2 effectPosition;

    // On Creation
    private void Awake()
    {
        attack              = transform.Find("AttackBox").GetComponent<Attack>();
        attackCollider      = attack.transform.GetComponent<BoxCollider2D>();
        ionPartSys          = attack.transform.Find("IonEmitter").GetComponent<ParticleSystem>();
        ionShapeMod         = ionPartSys.shape;
        ionEmitMod          = ionPartSys.emission;
        orbSprite           = transform.Find("OrbSprite/ProjectileSprite").GetComponent<SpriteRenderer>();
        shadowSprite        = transform.Find("ShadowSprite").GetComponent<SpriteRenderer>();

        lightningEmitter                = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
        lightningEmitter.reqFollowTrans = true;
        // The aura follows the orb sprite from creation until Update stops it at strike time.
        lightningEmitter.Play(0, orbSprite.transform.position, LightningAuraEffect.SmallFGAuraOverride, followTransform: orbSprite.transform);

        followScript = GetComponent<FollowTransform>();
    }

    /// <summary>
    /// Reads attackVector, maxRange and ignoreWalls, so a creator must set them before Start runs,
    /// as CreateIonSpike does.
    /// </summary>
    private void Start()
    {
        // INITIALIZE MEASUREMENTS
        attack.transform.localEulerAngles   = Globals.GetRotationVector(attackVector);
        attackStartPosition                 = transform.position;
        attackEndPosition                   = GetEndPointVector(attackVector);
        attackPosition                      = (attackStartPosition + attackEndPosition) * 0.5f;

        // Example: maxRange 8 with no wall gives calcRange 8. The collider is then 0.75 × 8,
        // offset 4 so it reaches from the spike's origin to the end point, with particle radius 4
        // and an emission rate of 40.
        calcRange                           = (attackEndPosition - attackStartPosition).magnitude;
        float halfDistance                  = calcRange * 0.5f;

        attackCollider.size                 = new Vector2(0.75f, calcRange);
        attackCollider.offset               = new Vector2(0, halfDistance);
        ionPartSys.transform.position       = attackPosition;
        ionShapeMod.radius                  = halfDistance;
        ionEmitMod.rateOverTime             = 5.0f * calcRange;

        // INITIALIZE VARIABLES
        attackStarted   = false;
        attackCompleted = false;

        // PLAY SOUND
        SoundManager.PlayWithDistAndSPR("StaticCrackle", transform.position);

        // SPAWN EFFECTS
        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(1, orbSprite.transform.position, LightningAuraEffect.SmallAuraOverride);

        if (isEmpowered)
        {
            // Removing first keeps OnTargetHit from being subscribed twice. Only empowered spikes
            // subscribe, and CreateIonSpike never sets isEmpowered on the spikes it makes.
            attack.entityCollisionEventHandlers -= OnTargetHit;
            attack.entityCollisionEventHandlers += OnTargetHit;
        }
    }

    private void Update()
    {
        if (!attackStarted && ChaosStopwatch.Check(delayStopwatchID))
        {
            // Repeating stopwatch: intervalCount intervals, each intervalDelay long. attackStarted
            // makes this block run once.
            intervalStopwatchID = ChaosStopwatch.Begin(intervalDelay, true, intervalDelay, intervalCount);
            attackStarted       = true;
            ionPartSys.Stop();
            lightningEmitter.Stop();
            PlayEffects();
        }
    }

    private void FixedUpdate()
    {
        if (!attackStarted)
            return;

        if (!attackCompleted)
        {
            // Running means an interval is under way and the collider hits. Ready sits between
            // intervals: the collider goes off, and if more intervals remain the effects replay.
            // Done ends the strike.
            switch (ChaosStopwatch.CheckInterval(intervalStopwatchID))
            {
                case StopwatchState.Running:
                    attackCollider.enabled = true;
                    break;
                case StopwatchState.Ready:
                    attackCollider.enabled = false;
                    if (ChaosStopwatch.IntervalIsActive(intervalStopwatchID))
                        PlayEffects();
                    break;
                case StopwatchState.Done:
                    attackCompleted         = true;
                    attackCollider.enabled  = false;
                    orbSprite.enabled       = false;
                    shadowSprite.enabled    = false;

                    attack.entityCollisionEventHandlers -= OnTargetHit;
                    hitList.Clear();
                    // The short delay lets the final effects play before removal; the sprites are
                    // already hidden.
                    Destroy(gameObject, 0.25f);

                    PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(3, orbSprite.transform.position, LightningAuraEffect.SmallAuraOverride);
                    break;
            }
            return;
        }
    }

    private void PlayEffects()
    {
        // PLAY GROUND EFFECTS
        effectPosition = orbSprite.transform.position;

        // A spike following a target redraws its line from the orb's current position, so the line
        // moves with the target and does not use the end point from Start.
        if (followScript.followTransform != null)
            attackEndPosition = effectPosition + (attackVector * empRange);

        PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine")
            .Emit(effectPosition, attackEndPosition);

        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(1, effectPosition);
        SoundManager.PlayAudioWithDistance("IonSpike", transform.position, null);

        // SHAKE CAMERA
        CameraController.ShakeCamera(0.25f);
    }

    // Get Methods
    private Vector2 GetEndPointVector(Vector2 givenVector)
    {
        // Follow-up spikes skip the linecast, so walls do not shorten them.
        if (ignoreWalls)
            return (transform.position + ((Vector3)givenVector * maxRange));

        return Globals.GetLinecastVector(transform.position, transform.position + ((Vector3)givenVector * maxRange), ChaosCollisions.layerUpperWallAndObst);
    }

    // Event Handlers
    private void OnTargetHit(Entity givenEntity)
    {
        // Skips null, destructible or already-listed entities. The count check lets a fifth entity
        // through only if the list is below 4, so at most four entities per spike trigger
        // follow-ups, three spikes each.
        if (givenEntity == null || givenEntity is Destructible || hitList.Contains(givenEntity) || hitList.Count > 3)
            return;

        hitPosition = givenEntity.hurtBoxTransform.position;
        hitList.Add(givenEntity);

        attackPosition = Random.insideUnitCircle.normalized;

        // i takes 1, 3 and 5, so three vectors come from GetRotatedCircleVector with 6 and the
        // spike's own attackVector.
        for (int i = 1; i < 6; i += 2)
        {
            addVector = Globals.GetRotatedCircleVector(6, i, attackVector);
            CreateIonSpike(hitPosition, addVector, givenEntity.hurtBoxTransform);
        }
    }

    // Create Methods
    private void CreateIonSpike(Vector2 givenPosition, Vector2 givenVector, Transform givenTrans)
    {
        // Placed empRange (1.75) back from the hit point along its vector, with maxRange 1.75, so
        // the strike ends about at the hurt box.
        currentIS               = Globals.ChaosInst<IonSpike>(Prefab, null, givenPosition - (givenVector * empRange));

        PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(1, currentIS.transform.position);

        currentIS.attack.SetAttackInfo(skillCat, skillID, 2);
        currentIS.attackVector      = givenVector;
        currentIS.maxRange          = empRange;
        currentIS.intervalCount     = 5;
        currentIS.intervalDelay     = intervalDelay;
        // Follow-ups wait 1.125 s, then strike five times at the parent's interval delay.
        currentIS.delayStopwatchID  = ChaosStopwatch.Begin(1.125f, false);

        currentIS.ignoreWalls       = true;
        currentIS.followScript.followTransform  = givenTrans;
        // The offset matches the spawn offset, so the spike keeps its place relative to the moving
        // target.
        currentIS.followScript.followOffset     = -givenVector * empRange;
    }

    // Set Methods
    public void SetSkillInfo(string givenCategory, string givenID, bool isEmp = false)
    {
        skillCat    = givenCategory;
        skillID     = givenID;

        attack.SetAttackInfo(skillCat, skillID, 1);
        isEmpowered = isEmp;
    }

    // Abort Method
    public void AbortSpike()
    {
        attackStarted = true;
        ChaosStopwatch.Stop(intervalStopwatchID);
    }
}
