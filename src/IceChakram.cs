/*
 * Ice chakram that spins and orbits a parent transform on a spiral path. The radius grows by
 * expandRate until maxRadius. From there it either ends, or reverses inward when returnToCenter is
 * set and ends resetDelay seconds after shrinking to minReturnRadius. Without a parent it only
 * spins. All chakrams share one static looping audio source, which is restarted whenever it is not
 * playing. ResetChakram emits break particles, stops the snow trail and the loop, plays an
 * explosion and destroys the object.
 */
using UnityEngine;

public class IceChakram : MonoBehaviour
{
    public Movement movement;
    public Attack attack;

    [HideInInspector]
    public Transform parentTrans;
    [HideInInspector]
    public float orbitSpeed = 6;

    public float rotationsPerSecond;
    public float maxRadius;
    public float expandRate;

    public float minReturnRadius = 3;
    public bool returnToCenter;

    bool reverse;
    ParticleEffect snowEmitter;

    int spinDelayStopwatchID = -1;
    float spinDelay = 0.2f;
    bool spinLerpDone;

    public float resetDelay;
    int resetStopwatchID;
    bool resetQueued;

    public bool increaseMoveSpeed = true;

    static GameObject _prefab;

    public static GameObject Prefab
    {
        get
        {
            if (_prefab == null)
            {
                _prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/IceChakram.prefab");
            }

            return _prefab;
        }
    }

    Vector3 rotationVector;

    void Awake()
    {
        movement = GetComponent<Movement>();
        attack = GetComponentInChildren<Attack>();
    }

    void Start()
    {
        spinDelayStopwatchID = ChaosStopwatch.Begin(spinDelay);

        // For the first spinDelay seconds the chakram spins at a third of full speed. With 2
        // rotations per second that is 240 degrees per second, then 720 once FixedUpdate switches
        // over.
        rotationVector = new Vector3(0, 0, rotationsPerSecond * 120);
        movement.orbitSpeed = orbitSpeed;

        snowEmitter = PoolManager.GetPoolItem<ParticleEffect>("SnowEmitter");
        snowEmitter.followTransform = transform;
        snowEmitter.Play(null, null, null, null, null, null, 0, true);

        PlayAudio();

        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect")
            .Emit(7, transform.position, ParticleEffectOverrides.Radius1p5);
    }

    static AudioSource spinAudio;

    void FixedUpdate()
    {
        transform.Rotate(rotationVector * Time.fixedDeltaTime);

        if (!spinLerpDone && ChaosStopwatch.Check(spinDelayStopwatchID))
        {
            rotationVector = new Vector3(0, 0, rotationsPerSecond * 360);
            spinLerpDone = true;
        }

        if (!parentTrans)
        {
            return;
        }

        PlayAudio();

        if (!resetQueued)
        {
            // With expandRate 4, half a second changes the radius by 2 units, outward or, when
            // reversed, inward. The radius stays fixed once a reset is queued.
            movement.orbitRadius += expandRate * Time.fixedDeltaTime * (reverse ? -1 : 1);
        }

        if (reverse && movement.orbitRadius <= minReturnRadius)
        {
            // The first step inside minReturnRadius only starts the reset delay and returns. Later
            // steps check whether that delay has elapsed.
            if (!resetQueued)
            {
                resetQueued = true;
                resetStopwatchID = ChaosStopwatch.Begin(resetDelay);
                return;
            }

            if (ChaosStopwatch.Check(resetStopwatchID))
            {
                ResetChakram();
                return;
            }
        }

        // Reaching maxRadius either turns the chakram inward or ends it at once. In both cases
        // this step skips orbiting.
        if (movement.orbitRadius >= maxRadius)
        {
            if (returnToCenter)
            {
                reverse = true;
            }
            else
            {
                ResetChakram();
            }

            return;
        }

        if (increaseMoveSpeed)
        {
            // Move speed scales with the radius, so a radius of 5 sets a base speed of 8.
            movement.moveSpeedStat.SetInitialBaseValue(movement.orbitRadius * 1.6f);
        }

        movement.OrbitTarget(parentTrans.position);
    }

    void ResetChakram()
    {
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect")
            .Emit(15, transform.position);

        snowEmitter.Stop();

        StopAudio();

        Destroy(gameObject);
    }

    void OnDestroy()
    {
        // Stops the snow trail if the object is destroyed without going through ResetChakram.
        if (snowEmitter != null)
        {
            snowEmitter.Stop();
        }
    }

    void PlayAudio()
    {
        if (spinAudio == null || !spinAudio.isPlaying)
        {
            spinAudio = SoundManager.PlayAudioWithDistance("BlizzardLoop", default(Vector2?), transform);
        }
    }

    void StopAudio()
    {
        if (spinAudio != null)
        {
            spinAudio.Stop();
            spinAudio = null;
        }

        // Stopping the loop also plays the explosion sound, so every reset is heard.
        SoundManager.PlayAudioWithDistance("IceExplode", transform.position, null, 24f, -1f, 1.25f);
    }
}
