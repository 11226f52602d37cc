/*
 * Telegraphs and drops an area attack. Start can place a casting circle over the area and always
 * starts a fall timer, and Update plays the Fall animation once when the timer expires. Impact
 * shakes the camera, emits ice shards and a sound, clears the circle and destroys the object a
 * quarter second later.
 */
using UnityEngine;

public class ArrowShower : MonoBehaviour
{

    internal static GameObject _prefab;

    private Animator anim;

    [HideInInspector]
    public float fallTime = 0.85f;
    private int fallStopwatchID;
    private bool fallAnimPlayed;

    [HideInInspector]
    public Attack attackBox;
    private CircleCollider2D attackCollider;

    [HideInInspector]
    public bool useCastCircle;
    [HideInInspector]
    public Color? castColor;
    private CastingCircle castingCircle;

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ArrowShower.prefab");
            }

            return _prefab;
        }
    }

    private void Awake()
    {
        anim = GetComponent<Animator>();
        attackBox = GetComponentInChildren<Attack>();
        attackCollider = attackBox.gameObject.GetComponent<CircleCollider2D>();
        fallAnimPlayed = false;
        // Awake turns the circle on, so a spawner that wants it off must clear useCastCircle after
        // instantiation and before Start runs.
        useCastCircle = true;
    }

    private void Start()
    {
        // Without the cast circle only the fall stopwatch is started.
        if (!useCastCircle)
        {
            fallStopwatchID = ChaosStopwatch.Begin(fallTime);
            return;
        }

        // The collider radius scaled by the x scale is handed to the circle, so a radius of 1.5 at
        // scale 2 gives 3.
        castingCircle = CastingCirclePool.Spawn("Draw", transform.position, true, gameObject, true, false, 0, transform.localScale.x * attackCollider.radius, 0, CastingCircle.enemyColor, 0);
        fallStopwatchID = ChaosStopwatch.Begin(fallTime);
    }

    public void Update()
    {
        if (fallAnimPlayed)
        {
            return;
        }

        if (ChaosStopwatch.Check(fallStopwatchID))
        {
            fallAnimPlayed = true;
            anim.Play("Fall");
        }
    }

    public void Impact()
    {
        CameraController.ShakeCamera(1);
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(50, transform.position);
        SoundManager.PlayAudioWithDistance("IceExplode", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        if (castingCircle != null)
        {
            castingCircle.Reset(true);
        }
        Destroy(gameObject, 0.25f);
    }
}
