/*
 * Drives a straight beam that extends along the object's local y axis at travelSpeed until it
 * reaches maxRange or a linecast against upper walls and obstacles cuts it short. On each physics
 * step, UpdateRangeVars re-measures the length and resizes the tip, the body sprite and the box
 * collider to match. The hit stopwatch then toggles the collider so that a target inside is hit
 * once per interval. When the stopwatch reports Done, StopBeam disables the collider and destroys
 * the object, after destroyDelay if that is positive.
 */
using UnityEngine;

public class Beam : MonoBehaviour
{
    protected Animator anim;
    protected Transform beamTipTrans;
    protected SpriteRenderer beamSprite;
    protected GameObject beamStartObj;

    [HideInInspector]
    public Attack attack;
    protected BoxCollider2D attackCollider;

    protected Vector2 currentPosition;
    protected Vector2 targetPosition;
    protected Vector3 widthScaleVec;
    /// <summary>
    /// Grows toward maxRange each physics step, but each step it is reset to the linecast distance,
    /// so it never stays beyond the nearest wall hit.
    /// </summary>
    protected float currentMaxRange;
    protected float currentRange;

    [HideInInspector]
    public bool beamActive;
    protected float destroyDelay;

    public float beamThickness = 1.0f;
    public float maxRange = 16.0f;
    public float travelSpeed = 48.0f;
    /// <summary>
    /// A value of -1 makes Start create the beam's own stopwatch; any other value set before Start
    /// makes the beam follow that existing stopwatch instead.
    /// </summary>
    public int hitStopwatchID = -1;
    public int hitCount = 20;
    public float hitInterval = 0.125f;
    protected Vector2 atkSizeVector = Vector2.zero;
    protected Vector2 atkOffsetVector = Vector2.zero;
    public bool setKnockbackOverwrite = true;

    public virtual void Awake()
    {
        anim = GetComponent<Animator>();
        beamSprite = transform.Find("BeamSprite").GetComponent<SpriteRenderer>();
        beamTipTrans = transform.Find("BeamTip");
        attack = transform.Find("Attack").GetComponent<Attack>();
        attackCollider = attack.transform.GetComponent<BoxCollider2D>();
    }

    public virtual void Start()
    {
        // Stopwatch setup
        if (hitStopwatchID == -1) {
            hitStopwatchID = ChaosStopwatch.Begin(hitInterval, true, hitInterval, hitCount);
        }
        UpdateRangeVars();
        widthScaleVec = new Vector3(beamThickness * 0.5f, 1f, 1f);
        beamTipTrans.localScale = widthScaleVec;
        beamStartObj = transform.Find("BeamStart").gameObject;
        beamStartObj.transform.localScale = widthScaleVec;
        beamActive = true;
    }

    public virtual void Update()
    {

    }

    public virtual void FixedUpdate()
    {
        // The attack hits on trigger enter, so turning the collider off for each Ready step and on
        // again while Running lets it hit a target inside the beam once per interval.
        if (beamActive) {
            UpdateRangeVars();
            switch (ChaosStopwatch.CheckInterval(hitStopwatchID, true)) {
                case StopwatchState.Running:
                    attackCollider.enabled = true;
                    break;
                case StopwatchState.Ready:
                    PlayOnReadyEffect();
                    attackCollider.enabled = false;
                    break;
                case StopwatchState.Done:
                    attackCollider.enabled = false;
                    StopBeam();
                    break;
            }
        }
    }

    public virtual void PlayOnReadyEffect()
    {
        
    }

    public virtual void UpdateRangeVars()
    {
        currentPosition = transform.position;
        if (currentMaxRange < maxRange) {
            // Growth is clamped to at least 1, so the first step starts at 1 unit. With a 0.02 s
            // fixed step and travelSpeed 48, it then adds 0.96 per step until it reaches maxRange.
            currentMaxRange = Mathf.Clamp(currentMaxRange + Time.fixedDeltaTime * travelSpeed, 1f, maxRange);
        } else {
            currentMaxRange = maxRange;
        }
        beamTipTrans.localPosition = new Vector2(0, currentMaxRange);
        // The tip is first pushed to the unobstructed length, and then the linecast result
        // replaces it. Writing that distance back into currentMaxRange means a beam blocked by a
        // wall grows again from the wall distance once the wall is gone.
        targetPosition = Globals.GetLinecastVector(currentPosition, beamTipTrans.position, ChaosCollisions.layerUpperWallAndObst);
        currentMaxRange = Vector2.Distance(currentPosition, targetPosition);
        beamTipTrans.position = targetPosition;
        currentRange = Vector2.Distance(currentPosition, targetPosition);
        if (setKnockbackOverwrite) {
            // Knockback points along the beam, from origin to tip, as a unit vector.
            attack.knockbackOverwriteVector = (targetPosition - currentPosition).normalized;
        }

        // The collider spans from the origin to the tip, because a BoxCollider2D is centered on
        // its offset: for currentRange 8, its size is (beamThickness, 8) and its offset is (0, 4).
        atkSizeVector.x = beamThickness;
        beamSprite.transform.localScale = new Vector3(beamThickness * 0.5f, currentRange * 16f, 1f);
        atkSizeVector.y = currentRange;
        attackCollider.size = atkSizeVector;
        atkOffsetVector.y = currentRange * 0.5f;
        attackCollider.offset = atkOffsetVector;
    }

    public virtual void StopBeam()
    {
        beamActive = false;
        attackCollider.enabled = false;
        if (destroyDelay > 0f) {
            Destroy(gameObject, destroyDelay); 
        } else {
            Destroy(gameObject);
        }
        
    }
}
