/*
 * Grows a rock shield that explodes after explodeTime seconds, timed by the percentage of one
 * ChaosStopwatch started in Start. Update fires one-shot steps as that percentage passes
 * thresholds: a casting circle at 40%, the armed animation at 80% and the explosion at 100%, while
 * the sprite fades in. After the explosion, a short attack stopwatch keeps the hit collider on
 * briefly, and the object destroys itself destroyTime seconds later. A separate EarthShield
 * animator is spawned alongside and played through Fortify, Armed and Unfortify. LateUpdate moves
 * the body to followTrans when one is set.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class ExplosionShield : MonoBehaviour
{
    private static GameObject prefab;
    private static GameObject shieldPrefab;
    private static ParticleSystemOverride overrideSettings;

    private Rigidbody2D rigidbody2D;
    private SpriteRenderer spriteRenderer;
    [HideInInspector]
    public Attack attack;
    private CircleCollider2D attackCollider;
    public Transform followTrans;

    private float attackRadius = 2.75f;
    private float destroyTime = 1f;

    [HideInInspector]
    public float explodeTime = 1.25f;
    private float attackActiveTime = 0.05f;
    private float formFXTime = 0.2f;

    [HideInInspector]
    public bool exploded;
    private int explodeStopwatchID;

    private float currentTimeVal;
    private Color alphaColor = Color.white;

    private ChaosQuickStopwatch attackStopwatch;
    private ChaosQuickStopwatch formFXStopwatch;

    private bool stopFX;
    private bool armed;

    private bool circleCast;

    private Animator earthShieldAnim;
    private Vector2 currentPosition;

    private RockMedDebrisEmitter explodeEmitter;

    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/EnemySkills/ExplosionShield.prefab");
            }
            return prefab;
        }
    }

    public static GameObject ShieldPrefab
    {
        get
        {
            if (shieldPrefab == null)
            {
                shieldPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/EarthShield.prefab");
            }
            return shieldPrefab;
        }
    }

    /// <summary>
    /// Built once and shared by every form burst.
    /// </summary>
    private static ParticleSystemOverride OverrideSettings
    {
        get
        {
            if (overrideSettings == null)
            {
                overrideSettings = new ParticleSystemOverride
                {
                    startSpeed = -10f,
                    radius = 4f,
                    startLifetime = 0.3f
                };
            }
            return overrideSettings;
        }
    }

    private void Awake()
    {
        rigidbody2D = GetComponent<Rigidbody2D>();
        // Child objects named Sprite and Attack must exist, or Awake throws.
        spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        attack = transform.Find("Attack").GetComponent<Attack>();
        attackCollider = attack.GetComponent<CircleCollider2D>();

        attackStopwatch = new ChaosQuickStopwatch(attackActiveTime);
        formFXStopwatch = new ChaosQuickStopwatch(formFXTime);

        exploded = false;
        stopFX = false;
    }

    // Start is called before the first frame update
    void Start()
    {
        PlayFormEffect();
        explodeStopwatchID = ChaosStopwatch.Begin(explodeTime);
        earthShieldAnim = Globals.ChaosInst<Animator>(ShieldPrefab, transform.parent, transform.position);
        earthShieldAnim.AdjustAnimSpeed("Fortify", explodeTime * 0.25f);
        earthShieldAnim.Play("Fortify");

        SoundManager.PlayAudioWithDistance("RockForm", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
    }

    // Update is called once per frame
    void Update()
    {
        if (!exploded)
        {
            // Fraction of explodeTime that has elapsed; a value of 1 or more triggers the
            // explosion.
            currentTimeVal = ChaosStopwatch.GetTimePercentage(explodeStopwatchID);
            if (currentTimeVal >= 1f)
            {
                exploded = true;
                Explode();
                // Explode enabled the collider; from the next frame on it stays on only while this
                // 0.05 s stopwatch runs.
                attackStopwatch.IsRunning = true;
                return;
            }

            // Repeats the form burst each time the 0.2 s stopwatch ends. The flag is set from the
            // percentage at that moment, so with the defaults bursts come from Start, the first
            // frame and about 16% (0.2 of 1.25 s), and then stop.
            if (!stopFX && !formFXStopwatch.IsRunning)
            {
                stopFX = currentTimeVal > 0.08f;
                formFXStopwatch.IsRunning = true;
                PlayFormEffect();
            }

            if (!circleCast && currentTimeVal >= 0.4f)
            {
                circleCast = true;
                // Passing the current percentage makes the circle last only the remaining time: at
                // 40% of 1.25 s it lasts 0.75 s.
                CastCircle(currentTimeVal);
            }

            if (!armed && currentTimeVal >= 0.8f)
            {
                armed = true;
                earthShieldAnim.speed = 1f;
                earthShieldAnim.Play("Armed");
            }

            // Because of the 0.5 offset, alpha starts at 0.8 and reaches 1 at the halfway point,
            // since Lerp clamps its parameter.
            alphaColor.a = Mathf.Lerp(0.6f, 1f, currentTimeVal + 0.5f);

            spriteRenderer.color = alphaColor;
        }
        else
        {
            attackCollider.enabled = attackStopwatch.IsRunning;
        }
    }

    private void LateUpdate()
    {
        if (followTrans != null)
        {
            // Follows through the Rigidbody2D rather than by setting the transform directly.
            rigidbody2D.MovePosition(followTrans.position);
        }
    }

    private void CastCircle(float explodePercentage)
    {
        CastingCircle g = CastingCirclePool.Spawn("Draw", transform.position, false, null, true, true, 
            explodeTime * (1f - explodePercentage), attackRadius, attackRadius, CastingCircle.enemyColor, 0f);
        g.transform.localEulerAngles = Vector3.zero;
    }

    private void Explode()
    {
        earthShieldAnim.speed = 1f;
        earthShieldAnim.Play("Unfortify");
        spriteRenderer.enabled = false;
        attackCollider.radius = attackRadius;
        attackCollider.enabled = true;
        currentPosition = transform.position;

        explodeEmitter = PoolManager.GetPoolItem<RockMedDebrisEmitter>();
        // Five debris bursts with counts 6, 10, 6, 3 and 3: three stacked above the centre and two
        // just to its left and right.
        explodeEmitter.EmitSingle(6, currentPosition + (Vector2.up * 3f), RockMedDebrisEmitter.CircleExplosionOverride);
        explodeEmitter.EmitSingle(10, currentPosition + (Vector2.up * 1.5f), RockMedDebrisEmitter.CircleExplosionOverride);
        explodeEmitter.EmitSingle(6, currentPosition, RockMedDebrisEmitter.CircleExplosionOverride);
        explodeEmitter.EmitSingle(3, currentPosition + (Vector2.left * 0.25f), RockMedDebrisEmitter.CircleExplosionOverride);
        explodeEmitter.EmitSingle(3, currentPosition + (Vector2.right * 0.25f), RockMedDebrisEmitter.CircleExplosionOverride);

        PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, currentPosition);

        SoundManager.PlayAudioWithDistance("GroundSlam", currentPosition, null, 24f, -1f, SoundManager.StandardPitchRange);
        SoundManager.PlayAudioWithDistance("RockExplode", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);

        CameraController.ShakeCamera(1f);

        Destroy(gameObject, destroyTime);
    }

    private void PlayFormEffect()
    {
        ParticleEffect pEffect = PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect");

        pEffect.Emit(4, spriteRenderer.transform.position, OverrideSettings);
        pEffect.Emit(3, spriteRenderer.transform.position + (Vector3.up * 0.15f), OverrideSettings, default, 0.025f);
        pEffect.Emit(3, spriteRenderer.transform.position + (Vector3.up * 0.15f), OverrideSettings, default, 0.05f);
    }
}
