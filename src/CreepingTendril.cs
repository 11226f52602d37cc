/*
 * Runs a rotating water tendril that sweeps around its anchor, locks onto the first collider it
 * touches, and chains a new tendril onto that target. FixedUpdate steps through three phases. It
 * extends until expandStopwatch reaches 100%, attacks until attackStopwatch stops, and then
 * retracts until expandStopwatch reports 100% again. A hit redirects the sprite toward the target,
 * spawns a follower tendril that rotates the other way and rides the target through LateUpdate,
 * and then queues EndAttack. Initialize must run before Start, because Start reads the facing
 * direction that Initialize stores.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public class CreepingTendril : MonoBehaviour
{
    private static GameObject prefab;
    public Animator anim;
    public Transform attackTrans;
    public Attack attack;
    public BoxCollider2D attackCollider;
    public Transform spriteTrans;
    public bool isEmpowered;

    /// <summary>
    /// Tendril reach used to turn the lock-on distance into an animation position between 0 and 1.
    /// </summary>
    float maxTendrilLen = 4f;
    public float expandDuration = 1f;
    public float attackDuration = 1f;
    public float maxAtkRange = 1f;
    float attackWidth = 0.5f;
    private AttackInfo attackInfo;
    private Vector2 initialRotationVec;

    private FacingDirection parentFacingDir;

    private float distToTarget;
    public float rotationsPerSecond = 1.2f;
    public bool useRotation = true;
    public bool rotateClockwise = true;
    /// <summary>
    /// Clip time at which LockedOn is held. It stays 0 unless OnTargetColHit sets it.
    /// </summary>
    private float lockOnNormalizedTime = 0f;
    private Vector3 targetPos;
    
    /// <summary>
    /// Set on chained tendrils; when it is non-null, LateUpdate pins this object to the target plus
    /// followOffset.
    /// </summary>
    [HideInInspector]  public Transform followTrans;
    [HideInInspector]  public GameObject parentObj;
    [HideInInspector] public Health parentHealth;
    [HideInInspector]  public Vector3 followOffset;

    private ChaosQuickStopwatch expandStopwatch = null;
    private ChaosQuickStopwatch attackStopwatch = null;
    private bool expandComplete = false;
    private bool isExpanding = false;
    private bool attackComplete = false;
    private bool isFullyExtended = false;
    private bool queueEndAttack = false;

    public bool initialAttackMode = false;
    private CreepingTendril currentCT;
    private float expandPercentage;
    private Vector2 atkSizeVector;
    private Vector2 atkOffsetVector;
    private Vector3 rotationVector;
    private string prevAnimName = string.Empty;

    WaterDropEmitter waterDropEffect;
    public Transform waterEmitTrans;
    float prevAnim = 0f;

    public static GameObject Prefab
    {
        get
        {
            return prefab
                ?? (prefab = ChaosBundle.Get(
                    "Assets/Prefabs/AreaEffects/CreepingTendril.prefab"));
        }
    }

    void Awake()
    {
        attack.attackCollisionEventHandlers -= OnTargetColHit;
        // Removing the handler before adding it keeps a second Awake-style call from subscribing
        // it twice; OnDestroy removes the same handlers.
        attack.attackCollisionEventHandlers += OnTargetColHit;

        attack.entityCollisionEventHandlers -= OnTargetEntHit;
        attack.entityCollisionEventHandlers += OnTargetEntHit;
    }

    void Start()
    {
        // isEmpowered is read here, so it has to be set before Start runs. Empowered tendrils spin
        // 1.7x faster and attack 1.5x longer.
        if (isEmpowered == true)
        {
            rotationsPerSecond *= 1.7f;
            attackDuration *= 1.5f;
        }
        expandStopwatch = new ChaosQuickStopwatch(expandDuration)
        {
            IsRunning = true
        };
        attackStopwatch = new ChaosQuickStopwatch(attackDuration);
        attackInfo = attack.atkInfo;
        atkSizeVector = new Vector2(attackWidth, 0.5f);
        atkOffsetVector = new Vector2(0f, 0.25f);

        // Converts turns per second into degrees per second about Z, negative for clockwise; 1.2
        // turns gives -432 degrees/s, or -734.4 when empowered.
        rotationVector = new Vector3(
            0f,
            0f,
            rotationsPerSecond * (rotateClockwise ? -360 : 360));

        isExpanding = true;

        // Initial-attack tendrils play a directed strike clip. Left reuses AttackRight mirrored
        // through an X scale of -1 on both the sprite and the attack transform. Other tendrils
        // start with Expand.
        if (initialAttackMode == true)
        {
            if (parentFacingDir == FacingDirection.Right
                || parentFacingDir == FacingDirection.Left)
            {
                PlayAnim("AttackRight");

                if (parentFacingDir == FacingDirection.Left)
                {
                    spriteTrans.localScale = new Vector3(-1, 1, 1);
                    attackTrans.localScale = spriteTrans.localScale;
                }
            }
            else
            {
                PlayAnim("Attack");
            }

            SoundManager.PlayAudioWithDistance(
                "WaterArcBasic",
                originTrans: transform);
        }
        else
        {
            PlayAnim("Expand");
            SoundManager.PlayAudioWithDistance(
                "AquaPrisonImpact",
                originTrans: transform);
        }
    }

    void PlayAnim(string animName, float normalizedTime = 0f)
    {
        // The four phase clips get their speed from AdjustAnimSpeed with expandDuration. Any other
        // clip resets the speed to 1, so an earlier adjustment does not carry over.
        if (animName == "Expand" || animName == "Retract"
            || animName == "Attack" || animName == "AttackRight")
        {
            anim.AdjustAnimSpeed(animName, expandDuration);
        }
        else
        {
            anim.speed = 1f;
        }
        prevAnim = Time.time;
        prevAnimName = animName;
        anim.Play(animName, -1, normalizedTime);
    }

    public void Initialize(
        Vector2 initialRotationVec,
        FacingDirection facingDir = FacingDirection.Neutral)
    {
        parentFacingDir = facingDir;
        this.initialRotationVec = initialRotationVec;
        spriteTrans.localEulerAngles =
            Globals.GetRotationVector(initialRotationVec);
        attackTrans.localEulerAngles = spriteTrans.localEulerAngles;

    }

    void Update()
    {
        // Chained tendrils end at once when the target object or its Health is gone, or when that
        // Health has dropped to 0 or below.
        if (initialAttackMode == false)
        {
            if (parentObj == null || parentHealth == null
                || parentHealth.CurrentHealthValue <= 0f)
            {
                EndAttack(0f);
            }
        }

        // Once an end is queued, LockedOn is replayed every frame at lockOnNormalizedTime, which
        // holds that pose until the object is destroyed.
        if (queueEndAttack == true)
        {
            PlayAnim("LockedOn", lockOnNormalizedTime);
            return;
        }
    }

    void FixedUpdate()
    {
        if (queueEndAttack == true)
        {
            return;
        }

        if (useRotation == true)
        {
            this.spriteTrans.Rotate(rotationVector * Time.fixedDeltaTime);
            this.attackTrans.Rotate(rotationVector * Time.fixedDeltaTime);
        }

        expandPercentage = expandStopwatch.TimePercentage;

        // Extend phase: when it completes, the attack timer starts. Non-initial tendrils also
        // switch to Expanded, mirror the sprite when spinning counterclockwise, and start a
        // water-drop effect that follows waterEmitTrans.
        if (isFullyExtended == false)
        {
            if (expandPercentage >= 1f)
            {
                isFullyExtended = true;
                attackStopwatch.IsRunning = true;

                if (initialAttackMode == false)
                {
                    PlayAnim("Expanded");

                    if (rotateClockwise == false)
                    {
                        this.spriteTrans.localScale = Globals.Vector3NegativeX;
                    }

                    waterDropEffect = PoolManager.GetPoolItem<WaterDropEmitter>();
                    waterDropEffect.followTransform = waterEmitTrans;
                    waterDropEffect.reqFollowTrans = true;
                    waterDropEffect.Play(
                        24f,
                        waterEmitTrans.position);
                }
            }
            return;
        }

        // Attack phase: when attackStopwatch stops, the drops stop, expandStopwatch is restarted,
        // and the tendril either plays Retract or, in initial-attack mode, ends at once.
        if (attackComplete == false)
        {
            if (attackStopwatch.IsRunning == false)
            {
                attackComplete = true;
                if (waterDropEffect != null)
                {
                    waterDropEffect.Stop();
                }
                isExpanding = false;

                expandStopwatch.IsRunning = true;

                if (initialAttackMode == false)
                {
                    PlayAnim("Retract");
                    expandStopwatch.IsRunning = true;
                }
                else
                {
                    EndAttack(0f);
                }
            }
            return;
        }

        // Retract phase: ends the tendril when expandStopwatch reports 100% again.
        if (expandPercentage >= 1f)
        {
            EndAttack(0f);
        }
    }

    void LateUpdate()
    {
        if (followTrans != null)
        {
            transform.position = followTrans.position + followOffset;
        }
    }

    /// <summary>
    /// Only the first call has any effect. A zero delay hides the tendril at once, while the
    /// default 0.25s leaves it visible. The collider is disabled immediately, so no further hits
    /// arrive during the delay.
    /// </summary>
    void EndAttack(float giveDelay = 0.25f)
    {
        if (queueEndAttack == true)
        {
            return;
        }

        if (giveDelay == 0f)
        {
            PlayAnim("Hidden");
        }

        queueEndAttack = true;
        attackCollider.enabled = false;

        if (waterDropEffect != null)
        {
            waterDropEffect.Stop();
        }

        Destroy(gameObject, giveDelay);
    }

    void OnDestroy()
    {
        attack.attackCollisionEventHandlers -= OnTargetColHit;
        attack.entityCollisionEventHandlers -= OnTargetEntHit;
        
        // Draws a drop trail to the last target, 8 drops per whole unit of distance; a distance of
        // 2.7 gives 16, and a tendril that never locked on gives 0.
        PoolManager.GetPoolItem<TrailEmitter>("WaterDropTrailEmitter").Emit(
            transform.position,
            targetPos,
            8 * (int)distToTarget);
    }

    void OnTargetColHit(Collider2D givenCol)
    {
        if (givenCol == null || givenCol.gameObject == null)
        {
            return;
        }

        // The target's id is added before the end check, so later contacts with the same object
        // are still ignored.
        attack.ignoreTargetsList.Add(givenCol.gameObject.GetInstanceID());

        if (queueEndAttack == true)
        {
            return;
        }

        // rotationVector is reused here as a direction. This does not disturb the spin, because
        // useRotation becomes false and EndAttack stops FixedUpdate.
        rotationVector = (givenCol.transform.position - transform.position).normalized;

        spriteTrans.localEulerAngles =
            Globals.GetRotationVector(rotationVector)
            - transform.localEulerAngles;
        
        attackTrans.localEulerAngles = spriteTrans.localEulerAngles;

        useRotation = false;

        PoolManager.GetPoolItem<WaterDropEmitter>().Emit(
            14,
            givenCol.transform.position,
            WaterDropEmitter.LargeWaterExplosionOverride);

        targetPos = givenCol.transform.position;

        distToTarget = Vector2.Distance(targetPos, transform.position);

        // Example: a target 2 units away with maxTendrilLen 4 holds LockedOn at 0.5, and anything
        // 4 or more units away clamps to 1.
        lockOnNormalizedTime
            = Mathf.Clamp(distToTarget / maxTendrilLen, 0f, 1f);

        PlayAnim("LockedOn", lockOnNormalizedTime);

        if (isEmpowered == true)
        {
            rotationVector *= -1f;
        }
        
        // Spawns the chained tendril at the target. It inherits the attack info and the ignore
        // list, spins opposite to this one, and faces back along the hit direction when empowered.
        currentCT =  Globals.ChaosInst<CreepingTendril>(
            Prefab,
            transform.parent,
            targetPos,
            Quaternion.identity);

        currentCT.attack.SetAttackInfo(attack.atkInfo, -1);
        currentCT.attack.ignoreTargetsList = attack.ignoreTargetsList;
        currentCT.followTrans = givenCol.transform;
        currentCT.rotateClockwise = !rotateClockwise;
        currentCT.isEmpowered = isEmpowered;
        currentCT.Initialize(
            rotationVector,
            FacingDirection.Neutral);
        currentCT.parentObj = givenCol.gameObject;
        Entity givenEnt
            = givenCol.transform.GetComponentInParent<Entity>();
        if (givenEnt != null)
        {
            currentCT.parentHealth = givenEnt.health;
        }

        EndAttack();
    }

    void OnTargetEntHit(Entity givenEnt)
    {
        if (givenEnt != null)
        {
            if (givenEnt.dotManager != null)
            {
                // Each entity hit gets a damage-over-time effect built from the attack info
                // captured in Start, at level 3 when empowered and 2 otherwise.
                givenEnt.dotManager.AddDot(new CreepingTendrilDotEffect(
                    attackInfo.skillCategory,
                    attackInfo.skillID,
                    isEmpowered
                        ? 3
                        : 2,
                    givenEnt,
                    attackInfo.entity));
            }
        }
    }
}
