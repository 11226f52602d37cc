/*
 * A base component for objects thrown in an arc. InitThrow fixes start and target, derives flight
 * time and peak height, and starts a stopwatch. Each FixedUpdate then moves the rigidbody along
 * the straight line by the stopwatch's percentage while the sprite child's local height rises and
 * falls. After the percentage reaches 1, two more fixed steps pass before the sprite is set to its
 * landed height, the fall-ignore modifier is removed, and OnLanding runs. Subclasses extend Start,
 * InitThrow and OnLanding and call the base versions.
 */
using Chaos.VectorExtensions;
using UnityEngine;

public class ThrownItem : MonoBehaviour
{
    [HideInInspector]
    public Animator anim;

    [HideInInspector]
    public Transform spriteTrans;

    [HideInInspector]
    public SpriteRenderer spriteRenderer;

    public bool initiateOnStart = true;
    public bool useCalculatedValues = true;
    /// <summary>
    /// Scales the calculated peak height. See InitThrow for a traced example.
    /// </summary>
    protected float scaledHeightModifier = 0.75f;
    public float moveSpeed = 8f;
    protected float calcFlightTime;

    public float GetFlightTime
    { get { return calcFlightTime; } }

    public float baseFlightTime = 0.5f;

    public bool throwInitiated = false;

    public float throwHeight = 1f;
    protected float calcThrowHeight;
    protected float calcMultiplier;

    protected Rigidbody2D rigidbody2D;

    [HideInInspector]
    public Fall fall;

    protected int flightStopwatchID;

    /// <summary>
    /// Reads the stopwatch live, whereas percentComplete holds the value sampled in the last
    /// FixedUpdate.
    /// </summary>
    public float PercentComplete
    {
        get
        {
            return ChaosStopwatch.GetTimePercentage(flightStopwatchID);
        }
    }

    protected float heightLerpValue;
    public bool useLineCastPosition;

    [HideInInspector]
    public LayerMask layerMask;

    public bool destroyAfterLanding;

    public bool updateFloorContact = true;

    [HideInInspector]
    public GameObject floorContact;

    [HideInInspector]
    public Vector2 targetPosition;

    public float randomOffset;
    protected Vector2 startPosition;
    protected Vector2 lineLerpPosition;
    [HideInInspector]
    public Vector3 spriteStartPosition = Vector3.zero;
    protected Vector2 heightOffsetPosition;
    /// <summary>
    /// -10 means "unset": SetSpriteVars then takes the sprite's local height.
    /// </summary>
    public float landedHeight = -10f;
    public bool ignoreLineLerpPosition;

    [HideInInspector]
    public bool isFalling = false;
    /// <summary>
    /// This is the fraction of the flight at which the arc passes its peak and the falling phase
    /// begins.
    /// </summary>
    public float isFallingThreshold = 0.5f;
    protected float isFallingComplement;
    protected float percentComplete;
    protected float relativePercentValue;
    public bool useParabolic = true;

    [HideInInspector]
    public bool throwComplete = false;

    [HideInInspector]
    public bool throwCompletedLastFrame = false;

    [HideInInspector]
    public bool frameDelayActive = false;

    public delegate void OnLandingEventHandler();
    public OnLandingEventHandler onLandingEventHandlers;
    public bool enableFloorContactOnLanding = true;
    public float destroyTime = 1f;

    protected BoolVarStatMod ignoreFallMod;

    public bool rotateSprite;
    public bool reverseRotation;
    public float rotationCount = 1f;
    protected Vector3 startRotation;
    protected Vector3 endRotation;

    public virtual void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        anim = GetComponent<Animator>();
        fall = GetComponentInChildren<Fall>();
        spriteRenderer = GetComponentInChildren<SpriteRenderer>();

        if (spriteRenderer != null)
        { spriteTrans = spriteRenderer.transform; }


        Transform contactTrans = transform.Find("FloorContact");

        if (contactTrans != null)
        { floorContact = contactTrans.gameObject; }

        layerMask = ChaosCollisions.layerAllWallAndObst;

        // Without a later target, the throw covers zero distance. With calculated values, that
        // gives a flight time of 0 and the minimum height of 0.05.
        targetPosition = transform.position;
        heightOffsetPosition = transform.position;

        // This override modifier is added to the Fall component's ignoreFall in InitThrow and
        // removed on landing.
        ignoreFallMod = new BoolVarStatMod(name + "thrownItem", true, Globals.varStatDefaultPriority, VarStatModType.Override);
    }

    public virtual void Start()
    {
        if (initiateOnStart)
        { InitThrow(); }
    }

    public virtual void Update()
    { }

    public virtual void FixedUpdate()
    {
        if (!throwInitiated || throwComplete)
        { return; }

        //apply position first before checking if complete
        if (!ignoreLineLerpPosition)
        { rigidbody2D.MovePosition(lineLerpPosition); }

        spriteTrans.localPosition = heightOffsetPosition;

        //Check lastframe for frame delay in case moveposition needs another last frame to update
        if (throwCompletedLastFrame)
        {
            throwCompletedLastFrame = false;
            frameDelayActive = true;
            return;
        }
        if (frameDelayActive)
        {
            //should end method
            frameDelayActive = false;
            throwComplete = true;

            if (fall != null)
            { fall.ignoreFall.RemoveMod(ignoreFallMod); }

            if (spriteTrans != null)
            {
                // Only y is replaced, so the sprite keeps its start x and z at the landed height.
                spriteStartPosition.y = landedHeight;
                spriteTrans.localPosition = spriteStartPosition;
            }

            OnLanding();
            return;
        }

        percentComplete = ChaosStopwatch.GetTimePercentage(flightStopwatchID);
        throwCompletedLastFrame = percentComplete >= 1f;

        if (!ignoreLineLerpPosition)
        {
            lineLerpPosition = Vector3.Lerp(startPosition,
                targetPosition, percentComplete);

        }

        if (!isFalling)
        { isFalling = percentComplete >= isFallingThreshold; }

        // This measures distance in time from the peak. With threshold 0.5, percent 0.25 gives
        // 0.25/0.5 = 0.5, which becomes 0.25 when squared, so the height is a quarter of the way
        // from the peak toward the start height. Percent 0 and 1 both give 1, which is the start
        // and landed height.
        relativePercentValue = Mathf.Clamp01(Mathf.Abs(percentComplete - isFallingThreshold) / (
            isFalling ? isFallingComplement : isFallingThreshold));

        if (useParabolic)
        { relativePercentValue *= relativePercentValue; }

        // Rising lerps from the peak toward the start height and falling lerps from the peak
        // toward landedHeight, so one curve serves both halves.
        heightLerpValue = Mathf.Lerp(calcThrowHeight,
            isFalling ? landedHeight : spriteStartPosition.y, relativePercentValue);
        heightOffsetPosition.y = heightLerpValue;

        HandleRotateSprite();
    }

    public virtual void HandleRotateSprite()
    {
        if (rotateSprite)
        {
            // The rotation is driven by the same percentage as the position, so the turn finishes
            // exactly on arrival.
            spriteTrans.transform.localEulerAngles = Vector3.Lerp(startRotation, endRotation, percentComplete);
        }

    }

    public virtual void OnLanding()
    {
        if (onLandingEventHandlers != null)
        { onLandingEventHandlers(); }

        if (updateFloorContact && enableFloorContactOnLanding &&
            floorContact != null)
        { floorContact.SetActive(true); }

        // The delay lets subclass landing effects play before removal.
        if (destroyAfterLanding && gameObject != null)
        { Destroy(gameObject, destroyTime); }

    }

    /// <summary>
    /// A single-slot buffer, so only one hit is read from each linecast.
    /// </summary>
    private RaycastHit2D[] castResults = new RaycastHit2D[1];

    public Vector2 GetLineCastTargetPosition(Vector3 startPos, Vector3 endPos)
    {
        // With no wall hit, the target stays. Otherwise the target moves to the hit distance along
        // the line. For example, a start of (0,0), an end of (10,0) and a wall at 4 give (4,0).
        if (Physics2D.LinecastNonAlloc(startPos, endPos, castResults, layerMask) == 0)
        { return endPos; }
        else
        { return startPos + (endPos - startPos).normalized * castResults[0].distance; }

    }

    public virtual void InitThrow()
    {
        startPosition = transform.position;

        // This must come before any height use below so the sentinels in spriteStartPosition and
        // landedHeight are resolved.
        SetSpriteVars(spriteTrans);

        if (updateFloorContact && floorContact != null)
        { floorContact.SetActive(false); }

        if (useLineCastPosition)
        { targetPosition = GetLineCastTargetPosition(startPosition, targetPosition); }

        if (randomOffset > 0f)
        { targetPosition = targetPosition.Randomize(1f, randomOffset, 1f); }

        if (useCalculatedValues)
        {
            // Distance over moveSpeed scales both time and height. A distance of 8 at speed 8
            // gives a multiplier of 1, a flight time of 0.5 and a height of 2*1*1*0.75 = 1.5. A
            // distance of 4 gives 0.25 s and 0.75.
            calcMultiplier = Vector2.Distance(startPosition,
                targetPosition) / moveSpeed;
            calcFlightTime = baseFlightTime * calcMultiplier;
            calcThrowHeight = Mathf.Max(0.05f,
                2f * throwHeight * calcMultiplier * scaledHeightModifier);
        }
        else
        {
            calcMultiplier = 1f;
            calcFlightTime = baseFlightTime;
            calcThrowHeight = throwHeight;
        }

        flightStopwatchID = ChaosStopwatch.Begin(calcFlightTime);

        // This keeps the falling-phase divisor above zero when the threshold is 1 or more.
        isFallingComplement = Mathf.Max(1f - isFallingThreshold, 0.01f);

        if (fall != null)
        { fall.ignoreFall.AddMod(ignoreFallMod); }

        // These flags are reset so the same object can be thrown again after landing.
        throwComplete = false;
        throwInitiated = true;
        isFalling = false;
        throwCompletedLastFrame = false;
        frameDelayActive = false;

        lineLerpPosition = transform.position;
        heightOffsetPosition = spriteStartPosition;

        if (rotateSprite)
        {
            startRotation = spriteTrans.localEulerAngles;

            endRotation = startRotation;
            // A target left of the item adds +360 per rotation, otherwise -360. reverseRotation
            // negates the whole end z, start angle included.
            endRotation.z += targetPosition.x < transform.position.x ? 360f * rotationCount : -360f * rotationCount;
            if (reverseRotation)
            { endRotation.z = -endRotation.z; }
        }
    }

    /// <summary>
    /// Freezing the stopwatch freezes the percentage, so both the line movement and the arc hold in
    /// place.
    /// </summary>
    public void PauseThrow()
    {
        ChaosStopwatch.Pause(flightStopwatchID);
    }

    public void ResumeThrow()
    {
        ChaosStopwatch.Resume(flightStopwatchID);
    }

    /// <summary>
    /// FixedUpdate reads targetPosition each step, so a new location bends the remaining path from
    /// the next step on.
    /// </summary>
    public virtual void EndThrow(Vector2? givenLocation)
    {
        if (givenLocation != null)
        { targetPosition = (Vector2)givenLocation; }

        ChaosStopwatch.Stop(flightStopwatchID);
    }

    public virtual void SetSpriteVars(Transform givenTrans)
    {

        if (givenTrans == null)
        {
            Debug.Log("Sprite not set for thrown item! : " + gameObject.name);
            return;
        }

        // A sprite whose local position really is zero is re-read on every throw.
        if (spriteStartPosition == Vector3.zero)
        { spriteStartPosition = givenTrans.localPosition; }

        if (landedHeight == -10f)
        { landedHeight = givenTrans.localPosition.y; }

    }

    public virtual void ThrowToTargetVector(Vector2 givenPosition)
    {
        targetPosition = givenPosition;

        InitThrow();
    }

    /// <summary>
    /// If givenStart is 0 or givenEnd is -10, the sentinels return and the next SetSpriteVars
    /// overwrites them.
    /// </summary>
    public virtual void ForceNewHeights(float givenStart, float givenEnd = 0f)
    {
        spriteStartPosition = Vector2.up * givenStart;

        heightOffsetPosition = spriteStartPosition;

        spriteTrans.transform.localPosition = spriteStartPosition;
        landedHeight = givenEnd;

    }

}
