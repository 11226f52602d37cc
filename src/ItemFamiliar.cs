/*
 * A floating item companion that trails parentTransform with hysteresis. FixedUpdate eases the
 * familiar toward a tracking point, and HandleTracking moves that point a quarter of the way to
 * the parent whenever its stopwatch is idle. Tracking stops within followDistance and resumes only
 * beyond idleDistance. Start needs parentTransform already set, otherwise the object destroys
 * itself.
 */
using UnityEngine;

public class ItemFamiliar : MonoBehaviour
{
    private static GameObject prefab;
    private Animator anim;
    [HideInInspector]
    public string itemID;
    [HideInInspector]
    public Transform parentTransform;
    [HideInInspector]
    public SpriteRenderer spriteRenderer;
    private ChaosQuickStopwatch trackingStopwatch;
    private Vector2 currentPosition;
    private Vector2 followPosition;
    private Vector2 trackingPosition;
    private float currentDistance;
    private float trackingInterval = 0.1f;
    [HideInInspector]
    public float followDistance = 2f;
    private float trackingSpeed = 0.075f;
    [HideInInspector]
    public float idleDistance = 3f;
    [HideInInspector]
    public float shadowWidthScale = 1f;
    private float indexWeight = 0.25f;
    private bool isTracking = true;
    public static GameObject Prefab
    {
        get => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/ItemFamiliar.prefab"));
    }

    public virtual void Awake()
    {
        anim = GetComponent<Animator>();
        // A random speed from 0.5 to 1 keeps several familiars' animations out of step.
        anim.speed = Random.Range(0.5f, 1f);
        spriteRenderer = transform.Find("ItemSprite").GetComponent<SpriteRenderer>();
        Transform shadowTrans = transform.Find("ShadowScaler/ItemShadow");
        // The shadow's height is 60% of its width, so a scale of 1 gives 1 by 0.6.
        shadowTrans.localScale = new Vector3(shadowWidthScale, shadowWidthScale * 0.6f, 1f);
    }

    public virtual void Start()
    {
        if (parentTransform == null) 
        {
            DestroyFamiliar();
            return;
        }
        trackingStopwatch = new ChaosQuickStopwatch(trackingInterval);
        currentPosition = parentTransform.position;
        // Starting the tracking point at the parent keeps the familiar from first being pulled
        // toward the zero vector.
        trackingPosition = currentPosition;
    }

    public virtual void FixedUpdate()
    {
        if (parentTransform == null)
        {
            return;
        }

        currentPosition = transform.position;
        followPosition = parentTransform.position;
        currentDistance = Vector2.Distance(currentPosition, followPosition);
        if (isTracking)
        {
            HandleTracking();
            // A lerp factor of 0.075 closes 7.5% of the remaining gap each fixed step.
            transform.position = Vector2.Lerp(currentPosition, trackingPosition, trackingSpeed);
            // The distance used here was measured before this step's move. With followDistance 2
            // and idleDistance 3, a familiar that stopped 1.8 away stays put until the parent is
            // more than 3 away.
            isTracking = currentDistance > followDistance;
        }
        else
        {
            isTracking = currentDistance > idleDistance;
        }
    }

    public virtual void HandleTracking()
    {
        if (trackingStopwatch.IsRunning)
        {
            return;
        }
        trackingStopwatch.IsRunning = true;
        // Weighted average with indexWeight 0.25. Moving from (0,0) toward a parent at (4,0), the
        // point goes to (1,0), then to (1.75,0).
        trackingPosition = (trackingPosition * (1f - indexWeight)) + (followPosition * indexWeight);
    }

    public virtual void DeactivateFamiliar()
    {
        anim.Play("Deactivate", -1, 0f);
    }

    public virtual void DestroyFamiliar()
    {
        Destroy(gameObject);
    }
}
