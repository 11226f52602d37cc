/*
 * Builds a projectile-reflecting shield around a parent, using a child NegateProjectiles
 * component. The shield forms by playing Spawn, and its collider turns on once that animation
 * finishes. It breaks when the parent is missing or dead, when its duration ends, or when its
 * reflect count is used up. Reset fires shieldBrokenEventHandlers and plays the break effects.
 * Then, depending on useRefreshTimer, the shield either waits refreshTime before forming again or
 * destroys itself after 1.5 s. The public configuration fields must be set before Start copies
 * them.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;
using UnityEngine.Events;

public class ReflectShield : MonoBehaviour
{
    public delegate void ShieldBrokenEventHandler();

    private static GameObject prefab;

    private Animator anim;

    public bool spawnAnimPlayed;

    private bool activated;

    public GameObject parentObject;

    public Entity parentEntity;

    private Rigidbody2D rigidbody2D;

    [HideInInspector]
    public NegateProjectiles reflectScript;

    public float reflectDamageModifier = 1f;

    private GameObject reflectObj;

    private CircleCollider2D reflectCol;

    private SpriteRenderer reflectSprite;

    public int availableReflectCount = 5;

    /// <summary>
    /// Start copies the configured count here, so a refresh can restore it after hits have spent
    /// it.
    /// </summary>
    private int ogReflectCount = 5;

    public float duration;

    public float shieldScale;

    public string skillCategory;

    public Transform followTrans;

    public bool useDuration;

    private ChaosQuickStopwatch durationStopwatch;

    public bool useReflectCount;

    private bool waitingForRefresh;

    public bool useRefreshTimer;

    public float refreshTime = 5f;

    private int refreshStopwatchID = -1;

    public ShieldBrokenEventHandler shieldBrokenEventHandlers;

    private bool markedForDestroy;

    public static GameObject Prefab => prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/EnemySkills/ReflectShield.prefab"));

    public virtual void Awake()
    {
        anim = GetComponent<Animator>();
        rigidbody2D = GetComponent<Rigidbody2D>();
        reflectObj = base.transform.Find("Reflect").gameObject;
        reflectScript = reflectObj.GetComponent<NegateProjectiles>();
        reflectCol = reflectObj.GetComponent<CircleCollider2D>();
        reflectSprite = reflectObj.GetComponentInChildren<SpriteRenderer>();
    }

    public virtual void Start()
    {
        reflectScript.parentObject = parentObject;
        reflectScript.transform.localScale = base.transform.localScale * shieldScale;
        reflectScript.damageModifier = reflectDamageModifier;
        reflectScript.skillCategory = skillCategory;
        durationStopwatch = new ChaosQuickStopwatch(duration);
        // The duration stopwatch runs only when useDuration is set. Otherwise it stays stopped and
        // is never checked.
        durationStopwatch.IsRunning = useDuration;
        if (useReflectCount)
        {
            // Hits reduce the count only when useReflectCount is set.
            reflectScript.reflectEventHandlers += ReflectShieldHit;
        }
        SoundManager.PlayAudioWithDistance("ReflectShieldForm", base.transform.position, null, 24f);
        ogReflectCount = availableReflectCount;
    }

    public virtual void Update()
    {
        // After a refresh, spawnAnimPlayed is cleared, so the next frames take the forming branch
        // and replay Spawn.
        if (useRefreshTimer && waitingForRefresh)
        {
            if (ChaosStopwatch.Check(refreshStopwatchID))
            {
                waitingForRefresh = false;
                spawnAnimPlayed = false;
                if (useDuration)
                {
                    durationStopwatch = new ChaosQuickStopwatch(duration);
                    durationStopwatch.IsRunning = true;
                }
                if (useReflectCount)
                {
                    availableReflectCount = ogReflectCount;
                }
            }
        }
        else if (!spawnAnimPlayed)
        {
            // The collider is enabled only once the spawn animation finishes, so the shield
            // reflects nothing while forming.
            if (anim.AnimPlayed())
            {
                if (anim.GetCurrentAnimatorStateInfo(0).IsName("Spawn"))
                {
                    spawnAnimPlayed = true;
                    reflectCol.enabled = true;
                }
                else
                {
                    // If the animation that just finished is not Spawn, for example Destroyed
                    // after a refresh, Spawn is restarted from its first frame.
                    anim.Play("Spawn", -1, 0f);
                }
            }
        }
        else if (parentEntity == null || parentEntity.fsm.currentStateName.Contains("Dead") || (useDuration && !durationStopwatch.IsRunning) || (useReflectCount && availableReflectCount <= 0))
        {
            Reset();
        }
    }

    public virtual void LateUpdate()
    {
        if (followTrans != null)
        {
            // The shield follows followTrans through its Rigidbody2D in LateUpdate.
            rigidbody2D.MovePosition(followTrans.position);
        }
    }

    public void SetActiveStatus(bool givenStatus)
    {
        reflectSprite.enabled = givenStatus;
        reflectObj.SetActive(givenStatus);
    }

    private void ReflectShieldHit(NegateProjectiles n, Collider2D other)
    {
        // Each reflect lowers the count, and Update calls Reset once the count reaches zero or
        // below.
        availableReflectCount--;
        anim.Play("Flash", -1, 0f);
    }

    public void Reset()
    {
        // markedForDestroy stops the break effects and handlers from running again on a shield
        // that is already being destroyed.
        if (!markedForDestroy)
        {
            reflectCol.enabled = false;
            if (shieldBrokenEventHandlers != null)
            {
                shieldBrokenEventHandlers();
            }
            anim.Play("Destroyed", -1, 0f);
            PoolManager.GetPoolItem<ParticleEffect>("GlassCircleBreakEffect").Emit(30, base.transform.position);
            SoundManager.PlayAudioWithDistance("ReflectShieldBreak", base.transform.position, null, 24f);
            if (useRefreshTimer)
            {
                // In refresh mode, the object is kept and Update waits for this stopwatch to form
                // the shield again.
                refreshStopwatchID = ChaosStopwatch.Begin(refreshTime);
                waitingForRefresh = true;
            }
            else if (!(base.gameObject == null))
            {
                markedForDestroy = true;
                Object.Destroy(base.gameObject, 1.5f);
            }
        }
    }
}
