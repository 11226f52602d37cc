/*
 * Drives one falling wind arrow through a fixed sequence. The Shoot animation plays first. The
 * arrow then hides, picks a landing point near its target, waits landDelay and plays Land. Finally
 * it switches its Attack collider on and off on a repeating stopwatch and then destroys itself.
 * Update advances the steps through three flags set in order (landStarted, landAnimStarted,
 * landCompleted), and FixedUpdate acts only once landCompleted is set. If no landing point is
 * found the object is destroyed before any hit, and isLarge also spawns a TumbleFist where it
 * lands.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;

public class AirVolleyArrow : MonoBehaviour
{
    /// <summary>
    /// Loaded from the bundle on the first read of Prefab and shared by every instance.
    /// </summary>
    private static GameObject _prefab;

    public bool useCastingCircle = true;
    public float atkRadius = 1f;
    public float landDelay = 0.5f;
    public float hitDelay = 0.125f;
    /// <summary>
    /// Number of hit intervals; when one interval remains, FixedUpdate raises the attack to info
    /// level 2.
    /// </summary>
    public int maxHitCount = 5;

    public Attack attack;
    public Animator anim;
    public ParticleSystem windPartSys;
    public ParticleSystem dustEffect;
    public Transform targetTransform;
    public Vector2 targetPosition;
    public float targetOffsetRange;

    private Vector2 checkPosition;

    private CastingCircle castingCircle;
    private bool landAnimStarted;
    private bool landStarted;
    private bool landCompleted;
    /// <summary>
    /// Created stopped in Start and started only once a landing point has been chosen, so landDelay
    /// counts from the moment the arrow is placed.
    /// </summary>
    private ChaosQuickStopwatch landTimer;

    private int hitCDStopwatchID;

    public bool isLarge;

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/EnemySkills/AirVolleyArrow.prefab");
            }
            return _prefab;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        Shoot();
        attack.GetComponent<CircleCollider2D>().radius = atkRadius;
        landTimer = new ChaosQuickStopwatch(landDelay);
        SoundManager.PlayAudioWithDistance("WindArrowEnd", this.transform.position, null, 24f, -1f, 1.1f);
    }

    public void Shoot()
    {
        anim.Play("Shoot");
    }

    private bool SetLandingPosition()
    {
        if (targetTransform != null)
        {
            targetPosition = targetTransform.position;
        }

        // Up to five tries. The random direction is normalized, so each candidate lies exactly
        // targetOffsetRange from the target (with a range of 2, every try is 2 units away). A
        // candidate is kept only when a 0.125-radius circle there is clear on the pit layer.
        for (int i = 0; i < 5; i++ )
        {
            checkPosition = targetPosition + UnityEngine.Random.insideUnitCircle.normalized * targetOffsetRange;
            if (Globals.IsCircleClear(checkPosition, 0.125f, ChaosCollisions.layerPit))
            {
                targetPosition = checkPosition;
                return true;
            }
        }
        return false;
    }

    // Update is called once per frame
    void Update()
    {
        if (landCompleted) return;
        if (!landStarted)
        {
            // Shoot has finished: the arrow is hidden and then moved directly to the landing
            // point, so it is never seen travelling between the two.
            if(anim.AnimPlayed())
            {
                landStarted = true;
                anim.Play("Hidden");
                if (!SetLandingPosition())
                {
                    // With no clear spot after five tries, the arrow is destroyed without landing
                    // or attacking.
                    ResetVolley();
                    return;
                }
                landTimer.IsRunning = true;
                transform.position = targetPosition;

                if (useCastingCircle)
                {
                    castingCircle = CastingCirclePool.Spawn("Draw", targetPosition, true, gameObject, true, false, 0f, atkRadius, 0f, CastingCircle.enemyColor, 0.05f);
                }
            }
        }
        else if (!landAnimStarted)
        {
            // The timer stops after landDelay; the trail runs from 6 down to 2.5 units above the
            // landing point.
            if (!landTimer.IsRunning)
            {
                landAnimStarted = true;
                anim.Play("Land");
                PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail").Emit(
                    transform.position + Vector3.up * 6f,
                    transform.position + Vector3.up * 2.5f);
            }
        }
        else if (anim.AnimPlayed())
        {
            landCompleted = true;
            anim.Play("Hidden");

            // Starts the interval stopwatch whose ID FixedUpdate reads, built from hitDelay and
            // maxHitCount (0.125 s and 5 by default).
            hitCDStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, maxHitCount);
            if (castingCircle != null)
            {
                castingCircle.Reset(false);
            }
            windPartSys.Play();
            dustEffect.Play();

            PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, transform.position + Vector3.up * 0.25f);
            PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, transform.position + Vector3.up * 0.5f, null, Globals.Vector3AngleDown);
            PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, transform.position + Vector3.up * 0.75f);
            PoolManager.GetPoolItem<ParticleEffect>("SpinningCircleBurst").Emit(1, transform.position);

            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 0.05f, -1f, -1f, targetPosition);
            CameraController.ShakeCamera(0.2f);

            if (isLarge)
            {
                Globals.ChaosInst<TumbleFist>(TumbleFist.Prefab, transform.parent, targetPosition);
            }

            SoundManager.PlayAudioWithDistance("WindArrowEnd", targetPosition);
        }
    }

    void FixedUpdate()
    {
        if (!landCompleted) return;
        // The collider is on while an interval runs and off when it reports Ready; Done tears
        // everything down.
        switch (ChaosStopwatch.CheckInterval(hitCDStopwatchID))
        {
            case StopwatchState.Running:
                attack.collider.enabled = true;
                break;
            case StopwatchState.Ready:
                attack.collider.enabled = false;
                // With one interval left, the camera shakes harder and the attack switches to info
                // level 2 for the final interval.
                if (ChaosStopwatch.GetRemainingIntervals(hitCDStopwatchID) == 1)
                {
                    CameraController.ShakeCamera(0.25f);
                    attack.ChangeAttackInfoLevel(2);
                }
                break;
            case StopwatchState.Done:
                attack.collider.enabled = false;
                windPartSys.Stop();
                dustEffect.Stop();
                windPartSys.Clear();
                // Detached so that the particle object is not removed with this arrow's Destroy;
                // it is destroyed on its own one second later.
                windPartSys.transform.SetParent(null);
                Destroy(windPartSys.gameObject, 1f);
                PoolManager.GetPoolItem<DustEmitter>().EmitCircle(12, 0.05f, -1f, -1f, targetPosition);
                SoundManager.PlayAudioWithDistance("TornadoEnd", targetPosition);

                PoolManager.GetPoolItem<ParticleEffect>("WindTwirlSmallEffect")
                    .Emit(1, transform.position + Vector3.up * 0.25f, ParticleEffectOverrides.StartColorAlpha0p25, UnityEngine.Random.value > 0.5f ? Vector3.zero : Globals.Vector3AngleDown);

                ResetVolley();
                break;
        }
    }

    private void ResetVolley()
    {
        Destroy(gameObject);
    }
}
