using UnityEngine;

/// <summary>
/// Moves an object through its Rigidbody2D: plain movement along moveVector, moving toward a
/// target, timed dashes along dashVector, and orbiting a point. Speeds come from stats so that
/// items, skills and status effects can modify them with mods. Call the Move/Dash/Orbit methods
/// from FixedUpdate; EndMovement stops the body.
/// </summary>
public class Movement : MonoBehaviour
{
    public SyncedNumVarStat moveSpeedStat = new SyncedNumVarStat(10f);
    public SyncedNumVarStat dashSpeedStat = new SyncedNumVarStat(30f);
    public SyncedNumVarStat dashDurationStat = new SyncedNumVarStat(0.2f);

    [HideInInspector] public Rigidbody2D rigidbody2D;

    [HideInInspector] public Vector2 moveVector;
    [HideInInspector] public Vector2 dashVector;
    [HideInInspector] public float dashTimer = -1f;    // time left in the current dash; below zero when no dash runs
    [HideInInspector] public bool preventUpMovement;   // drops any upward part of the velocity (e.g. held by the camera edge)
    [HideInInspector] public bool preventDownMovement;
    [HideInInspector] public bool preventLeftMovement;
    [HideInInspector] public bool preventRightMovement;

    // Orbit
    public bool orbit;
    public float orbitRadius = 1f;
    public float orbitSpeed = 180f;                     // degrees per second
    [HideInInspector] public Vector2 orbitVector = Vector2.right;   // unit vector from the orbit centre to this object
    private bool orbitCounterClockwise = true;

    void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
    }

    public void EndMovement()
    {
        dashTimer = -1f;
        SetVelocity(Vector2.zero);
    }

    /// <summary>
    /// Moves along moveVector at the given speed, or at moveSpeedStat when the speed is 0 or less.
    /// With normalize off, the length of moveVector scales the speed.
    /// </summary>
    public void MoveToMoveVector(float speedOverride = 0f, bool normalize = true)
    {
        float speed = speedOverride > 0f ? speedOverride : moveSpeedStat.CurrentValue;
        Vector2 direction = normalize ? moveVector.normalized : moveVector;
        SetVelocity(direction * speed);
    }

    /// <summary>
    /// Reads the direction from the input device into moveVector and moves along it.
    /// </summary>
    public void MoveOnInput(ChaosInputDevice inputDevice, bool cardinalDirectionsOnly = false)
    {
        moveVector = Player.GetDirectionalVector(inputDevice, cardinalDirectionsOnly);
        MoveToMoveVector();
    }

    /// <summary>
    /// Moves toward the target and returns true once it is within stopDistance (the body is then
    /// stopped, unless keepMoving is set). A speed of 0 or less uses moveSpeedStat. With
    /// ignoreVertical set only the horizontal distance counts for arrival.
    /// </summary>
    public bool MoveToTarget(Vector3 targetPosition, float stopDistance = 0f, float speedOverride = 0f, bool ignoreVertical = false, bool keepMoving = false)
    {
        Vector2 toTarget = (Vector2)(targetPosition - transform.position);
        float distance = ignoreVertical ? Mathf.Abs(toTarget.x) : toTarget.magnitude;
        float speed = speedOverride > 0f ? speedOverride : moveSpeedStat.CurrentValue;
        if (distance <= stopDistance || distance <= speed * Time.fixedDeltaTime && toTarget.magnitude <= speed * Time.fixedDeltaTime)
        {
            if (!keepMoving)
            {
                SetVelocity(Vector2.zero);
            }
            return true;
        }
        moveVector = toTarget.normalized;
        SetVelocity(moveVector * speed);
        return false;
    }

    public bool MoveToTarget(Transform targetTransform, float stopDistance = 0f, float speedOverride = 0f, bool ignoreVertical = false, bool keepMoving = false)
    {
        if (targetTransform == null)
        {
            return true;
        }
        return MoveToTarget(targetTransform.position, stopDistance, speedOverride, ignoreVertical, keepMoving);
    }

    /// <summary>
    /// One physics step of a dash along dashVector at dashSpeedStat. The dash lasts dashTimer
    /// seconds, started from dashDurationStat when no dash runs. With a target position the dash
    /// heads there and ends on arrival when stopAtTarget is set. Returns true when the dash is over;
    /// the body then stops, unless keepVelocity is set. With resetTimer the next call starts a fresh
    /// dash.
    /// </summary>
    public bool DashToTarget(Vector3? targetPosition = null, bool stopAtTarget = false, bool keepVelocity = false, bool resetTimer = true)
    {
        if (dashTimer < 0f)
        {
            dashTimer = dashDurationStat.CurrentValue;
        }

        float speed = dashSpeedStat.CurrentValue;
        if (targetPosition != null)
        {
            Vector2 toTarget = (Vector2)(targetPosition.Value - transform.position);
            if (stopAtTarget && toTarget.magnitude <= speed * Time.fixedDeltaTime)
            {
                dashTimer = 0f;
            }
            else
            {
                dashVector = toTarget.normalized;
            }
        }

        if (dashTimer <= 0f)
        {
            if (!keepVelocity)
            {
                SetVelocity(Vector2.zero);
            }
            dashTimer = resetTimer ? -1f : 0f;
            return true;
        }

        SetVelocity(dashVector.normalized * speed);
        // Kept at zero or above: a negative timer means no dash runs, and would restart the dash.
        dashTimer = Mathf.Max(0f, dashTimer - Time.fixedDeltaTime);
        return false;
    }

    /// <summary>
    /// Sets where on the orbit this object starts (the direction from the centre) and the way it
    /// turns.
    /// </summary>
    public void InitOrbitAngle(Vector2 startVector, bool counterClockwise = true)
    {
        orbitVector = startVector == Vector2.zero ? Vector2.right : startVector.normalized;
        orbitCounterClockwise = counterClockwise;
    }

    /// <summary>
    /// The same with the start given as an angle in radians, measured from straight up and turning
    /// clockwise, as Globals.GetCirclePositionVector places points on a circle.
    /// </summary>
    public void InitOrbitAngle(float startAngle, bool counterClockwise = true)
    {
        InitOrbitAngle(new Vector2(Mathf.Sin(startAngle), Mathf.Cos(startAngle)), counterClockwise);
    }

    /// <summary>
    /// Lifts the movement limits: the left and right ones with horizontal, the up and down ones
    /// with vertical.
    /// </summary>
    public void RemoveAllPrevents(bool horizontal = true, bool vertical = true)
    {
        if (horizontal)
        {
            preventLeftMovement = false;
            preventRightMovement = false;
        }
        if (vertical)
        {
            preventUpMovement = false;
            preventDownMovement = false;
        }
    }

    /// <summary>
    /// One physics step around the centre at orbitSpeed degrees per second and orbitRadius. With
    /// snapToOrbit the object is put on the orbit at once; otherwise the body is moved there through
    /// its velocity.
    /// </summary>
    public void OrbitTarget(Vector3 centerPosition, bool snapToOrbit = false)
    {
        if (!orbit)
        {
            return;
        }
        float angle = orbitSpeed * Time.fixedDeltaTime * (orbitCounterClockwise ? 1f : -1f);
        orbitVector = (Vector2)(Quaternion.Euler(0f, 0f, angle) * (Vector3)orbitVector);
        Vector2 nextPosition = (Vector2)centerPosition + orbitVector * orbitRadius;

        if (snapToOrbit || rigidbody2D == null || Time.fixedDeltaTime <= 0f)
        {
            transform.position = new Vector3(nextPosition.x, nextPosition.y, transform.position.z);
            SetVelocity(Vector2.zero);
        }
        else
        {
            SetVelocity((nextPosition - (Vector2)transform.position) / Time.fixedDeltaTime);
        }
    }

    private void SetVelocity(Vector2 velocity)
    {
        if ((preventUpMovement && velocity.y > 0f) || (preventDownMovement && velocity.y < 0f))
        {
            velocity.y = 0f;
        }
        if ((preventRightMovement && velocity.x > 0f) || (preventLeftMovement && velocity.x < 0f))
        {
            velocity.x = 0f;
        }
        if (rigidbody2D == null)
        {
            rigidbody2D = GetComponent<Rigidbody2D>();
        }
        if (rigidbody2D != null)
        {
            rigidbody2D.velocity = velocity;
        }
        else
        {
            transform.position += (Vector3)(velocity * Time.fixedDeltaTime);
        }
    }
}
