/*
 * Fires a beam from this object to a target point that hits several times at a fixed interval,
 * then destroys itself, or deactivates if it is a pooled item. Create instantiates it and fills in
 * the target and attack data. Init, run from Start for non-pooled objects or by the pool user
 * otherwise, measures the hit box and starts an interval stopwatch. FixedUpdate reads that
 * stopwatch every physics step: it toggles the collider, re-aims at a moving target, and emits
 * trail particles and sound. LateUpdate keeps the origin pinned to followTrans.
 */
using UnityEngine;

/// <summary>
/// Only SectionedTrail and CompactSectionedTrail get their own emitters; any other value, Default
/// included, falls back to the plain line emitter in GetEmitter.
/// </summary>
public enum LightningStreamType
{
    Default = 2,
    SectionedTrail = 0,
    CompactSectionedTrail = 1,
}
public class LightningStream : MonoBehaviour
{
    #region Static Variables

    private static GameObject prefab;
    /// <summary>
    /// Shared scratch reference used by Create, holding whichever stream was created last.
    /// </summary>
    private static LightningStream tempStream;
    #endregion

    #region Static Properties

    public static GameObject Prefab =>
        prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/LightningStream.prefab"));
        
    #endregion

    #region Public Variables

    /// <summary>
    /// Width of the hit box across the beam; its length is the distance to the target.
    /// </summary>
    public float attackWidth = 0.75f;
    public LightningStreamType streamType;
    [HideInInspector] public Transform followTrans;
    [HideInInspector] public Transform targetTrans;
    /// <summary>
    /// End point of the beam; it keeps its last value once targetTrans is gone or was never set.
    /// </summary>
    [HideInInspector] public Vector2 targetLocation;
    [HideInInspector] public Attack attack;
    /// <summary>
    /// Number of hits; Init runs the stopwatch for this count plus one intervals.
    /// </summary>
    [HideInInspector] public int hitCount = 5;
    [HideInInspector] public float hitInterval = 0.1f;
    public bool playAudio = true;
    public bool emitParticles = true;
    /// <summary>
    /// Swaps which of the two beam points is passed first to the emitter.
    /// </summary>
    public bool flipStartEndPos;
    public bool useEndEmitter = false;
    /// <summary>
    /// Pooled streams skip Init in Start and are deactivated rather than destroyed when the
    /// stopwatch finishes.
    /// </summary>
    public bool isPoolItem;

    #endregion

    #region Private Variables

    private BoxCollider2D attackCollider;
    private Vector2 attackVector;
    private float attackDistance;
    private int hitStopwatchID;

    #endregion

    #region Unity Methods

    private void Awake()
    {
        attack = transform.Find("AttackBox").GetComponent<Attack>();
        attackCollider = attack.GetComponent<BoxCollider2D>();
    }
    
    private void Start()
    {
        // Pool items do not use this behavior. This allows for the scripts to be initiated more than once without timing issues.
        if (!isPoolItem)
        {
            Init();
        }
    }

    private void FixedUpdate()
    {
        switch (ChaosStopwatch.CheckInterval(hitStopwatchID))
        {
            case StopwatchState.Running:
                // Re-enable the collider between hits so the next hit registers.
                attackCollider.enabled = true;
                break;
            case StopwatchState.Ready:
                // Disabling on Ready ticks and re-enabling on Running ticks toggles the collider
                // once per interval.
                attackCollider.enabled = false;
                // If the followed target is destroyed, the beam keeps aiming at its last known
                // position.
                if (targetTrans != null)
                {
                    targetLocation = targetTrans.position;
                    SetAttackBoxVars(targetLocation);
                }

                // Emit particles at the start of the target and the end.
                if (emitParticles)
                {
                    if (flipStartEndPos)
                    {
                        GetEmitter(streamType).Emit(transform.position, targetLocation, useEndEmitter:useEndEmitter);
                    }
                    else
                    {
                        GetEmitter(streamType).Emit(targetLocation, transform.position, useEndEmitter:useEndEmitter);
                    }
                }

                if (playAudio)
                {
                    SoundManager.PlayAudioWithDistance("BoltRailBasic", transform.position, null, 24f, -1f,
                        SoundManager.StandardPitchRange);
                }

                break;
            case StopwatchState.Done:
                // Pooled items only deactivate, so Init must be called again before reuse.
                if (isPoolItem)
                {
                    gameObject.SetActive(false);
                }
                else
                {
                    Destroy(gameObject);
                }

                break;
        }
    }

    /// <summary>
    /// Runs after movement each frame so the beam origin sits on followTrans; the hit box is only
    /// re-measured in Init and on Ready ticks.
    /// </summary>
    private void LateUpdate()
    {
        if (followTrans != null)
        {
            transform.position = followTrans.position;
        }
    }

    #endregion

    #region Pool and Emitter methods

    private SectionedTrailEmitter GetEmitter(LightningStreamType streamType = LightningStreamType.Default)
    {
        switch (streamType)
        {
            case LightningStreamType.SectionedTrail:
                return PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningSectionedTrail");
            case LightningStreamType.CompactSectionedTrail:
                return PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningCompactTrail");
            default:
                return PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine");
        }
    }

    #endregion

    #region Attack Methods

    /// <summary>
    /// Points the object at the target and stretches the box along local y from the pivot; for
    /// example, a target 4 units away with a width of 0.75 gives a size of (0.75, 4) and an offset
    /// of (0, 2).
    /// </summary>
    private void SetAttackBoxVars(Vector2 givenLocation)
    {
        attackVector = givenLocation - (Vector2)transform.position;
        attackDistance = attackVector.magnitude;
        attackVector.Normalize();
        transform.localEulerAngles = Globals.GetRotationVector(attackVector);

        // Need to reinitialize knockback overwrite vector as rotation impacts on-enter event.
        attack.knockbackOverwriteVector = attackVector;
        attackCollider.size = new Vector2(attackWidth, attackDistance);
        attackCollider.offset = new Vector2(0, attackDistance * 0.5f);
    }

    #endregion

    #region Utility Methods

    /// <summary>
    /// Also activates the object, which is what brings a pooled stream back into play.
    /// </summary>
    public void Init()
    {
        // Determine the location of the target. We want to stop the need to update this if the object being followed is destroyed.
        if (targetTrans != null)
        {
            targetLocation = targetTrans.position;
        }

        SetAttackBoxVars(targetLocation);
        // Offset the hit count to allow the stopwatch to hit zero, accounting for the initial 'index zero' hit.
        hitStopwatchID = ChaosStopwatch.Begin(0f, true, hitInterval, hitCount + 1);
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Zeroing hitCount only affects the next Init; the running attack is ended by stopping its
    /// stopwatch.
    /// </summary>
    public void StopAttack()
    {
        hitCount = 0;
        ChaosStopwatch.Stop(hitStopwatchID);
    }

    #endregion

    #region Static Methods

    /// <summary>
    /// Fields are set before Unity runs Start, so a non-pooled prefab's Init sees this target and
    /// hit count; hitCount defaults to a single hit here rather than the field's 5.
    /// </summary>
    public static LightningStream Create(Vector3 startPos, Vector3 endPos, string skillCategory = "",
        string skillID = "",
        int skillLevel = 1, Transform parentTrans = null, int hitCount = 1)
    {
        tempStream = Globals.ChaosInst<LightningStream>(Prefab, parentTrans, startPos);
        tempStream.targetLocation = endPos;
        tempStream.attack.SetAttackInfo(skillCategory, skillID, skillLevel);
        tempStream.hitCount = hitCount;

        return tempStream;
    }

    #endregion
}
