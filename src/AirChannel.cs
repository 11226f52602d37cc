/*
 * Pushes an attack box forward over atkDuration, stopping short where a wall or obstacle cuts the
 * 5.5-unit range, while knockback decays from 45 to 15. Start works out the clear share of the
 * range and plays the opening sound and optional trail. FixedUpdate moves the box and ends the
 * attack, and Update spawns shockwave puffs at the box while it runs.
 */
using UnityEngine;

public class AirChannel : MonoBehaviour
{
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/AirChannel.prefab"));
        }
    }

    private void Awake()
    {
        // Set in Awake so the strongest knockback is in place before the first FixedUpdate blends
        // it down.
        this.attack.knockbackMultiplierOverride = 45f;
    }

    private void Start()
    {
        this.atkStopwatchID = ChaosStopwatch.Begin(atkDuration, false, 0f, 0, 0);
        currentPosition = transform.position;
        targetPosition = currentPosition + targetVector * attackRange;
        targetPosition = Globals.GetLinecastVector(currentPosition, targetPosition, ChaosCollisions.layerUpperWallAndObst);
        // The clear share of the range: a wall 2.2 units away gives 2.2 / 5.5 = 0.4, so the box
        // stops at 40 percent of its path.
        rangePercentage = Vector2.Distance(currentPosition, targetPosition) / attackRange;
        SoundManager.PlayAudioWithDistance("WindBlastSharp", transform.position, null, 24f, -1f, 1f, false);
        // Points from the target back to the start, so the trail below, drawn toward
        // currentPosition minus this vector, runs in the attack direction.
        moveVector = (currentPosition - targetPosition).normalized;
        if (this.useShockwaveEffect)
        {
            PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail").Emit(currentPosition, (Vector3)currentPosition + -moveVector * 5f, -1, false, -1f, true, 0.3f, 0f, null, true, null, null);
        }
    }

    private void Update()
    {
        if (this.atkComplete || !this.useShockwaveEffect)
        {
            return;
        }
        if (ChaosStopwatch.Check(this.shockwaveTimer))
        {
            PoolManager.GetPoolItem<ParticleEffect>("AirWaveShockwave").Emit(new int?(1), new Vector3?(this.attackBoxCol.transform.position), null, new Vector3?(Globals.GetRotationVector(this.moveVector)), 0f, null, null);
            this.shockwaveTimer = ChaosStopwatch.Begin(this.shockwaveInterval, false, 0f, 0, 0);
        }
    }

    private void FixedUpdate()
    {
        if (this.atkComplete)
        {
            return;
        }
        this.lerpValue = ChaosStopwatch.GetTimePercentage(this.atkStopwatchID);
        // Halfway through the duration the multiplier is 30.
        this.attack.knockbackMultiplierOverride = Mathf.Lerp(45f, 15f, this.lerpValue);
        // The box moves along the object's local up axis, while the wall check uses targetVector.
        if (this.lerpValue <= this.rangePercentage)
        {
            // Eased as 1 - (1-t)*(1-t), the box starts fast and slows near the end: at t 0.5 it is already
            // three quarters of the way along, and it is held at the clear share.
            this.attackBoxCol.transform.localPosition = Vector2.Lerp(localStartVector, localEndVector, Mathf.Min(1f - (1f - this.lerpValue) * (1f - this.lerpValue), this.rangePercentage));
        }
        if (this.lerpValue >= 1f)
        {
            this.atkComplete = true;
            this.attackBoxCol.enabled = false;
            // The box is off and atkComplete stops further work; the object stays one more second
            // before it is removed.
            Destroy(base.gameObject, 1f);
        }
    }

    private static Vector2 localStartVector = Vector2.zero;

    private static Vector2 localEndVector = new Vector2(0f, 5.5f);

    private static GameObject prefab;

    public Attack attack;

    public BoxCollider2D attackBoxCol;

    private const float attackRange = 5.5f;

    [HideInInspector]
    public Vector2 targetVector;

    private Vector2 currentPosition;

    private Vector2 targetPosition;

    private int atkStopwatchID;

    private float rangePercentage;

    private bool atkComplete;

    private float lerpValue;

    private Vector3 moveVector;

    public bool useShockwaveEffect;

    public float atkDuration = 0.2f;

    private int shockwaveTimer = -1;

    private float shockwaveInterval = 0.05f;
}
