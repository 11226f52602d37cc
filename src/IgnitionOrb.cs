/*
 * Fire orb that emits a flame burst when it starts and when it resets. When lerpMoveSpeed is set,
 * it accelerates from standing still to its configured speed over lerpTime. While it exists, a
 * static looping burn sound shared by all orbs is restarted whenever it has stopped. On reset,
 * that sound stops and the fire particles linger briefly.
 */
using UnityEngine;

public class IgnitionOrb : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/IgnitionOrb.prefab")); }
    }

    [HideInInspector]
    public float lerpTime = 2.0f;
    [HideInInspector]
    public bool lerpMoveSpeed;
    int lerpStopwatchID;
    float baseMoveSpeed;
    float lerpValue;
    ParticleSystem firePartSys;

    public override void Awake()
    {
        base.Awake();

        firePartSys = transform.Find("FireEmitter").GetComponent<ParticleSystem>();
    }

    public override void Start()
    {
        base.Start();

        FlameBurst.CreateBurst(transform.position, "");

        if (lerpMoveSpeed)
        {
            // The configured speed is kept as the target and the orb starts at zero.
            baseMoveSpeed = moveSpeed;
            moveSpeed = 0.0f;
            lerpStopwatchID = ChaosStopwatch.Begin(lerpTime);
        }
    }

    public override void Update()
    {
        base.Update();

        HandleAudio(true);
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        if (lerpMoveSpeed)
        {
            lerpValue = ChaosStopwatch.GetTimePercentage(lerpStopwatchID);
            // The ramp switches itself off once the fraction reaches 1. With lerpTime 2, speed is
            // half of baseMoveSpeed after 1 second.
            lerpMoveSpeed = lerpValue < 1.0f;
            moveSpeed = Mathf.Lerp(0.0f, baseMoveSpeed, lerpValue);
        }
    }

    public override void ResetProjectile()
    {
        if (firePartSys != null)
        {
            firePartSys.Stop();
            // Detaching the emitter lets its existing particles fade out. The emitter itself is
            // destroyed after 1 second.
            firePartSys.transform.SetParent(transform.parent);
            Destroy(firePartSys.gameObject, 1.0f);
        }

        FlameBurst.CreateBurst(transform.position, "");

        base.ResetProjectile();

        HandleAudio(false);
    }

    /// <summary>
    /// One source is shared by every orb, so overlapping orbs play a single loop.
    /// </summary>
    static AudioSource burnAudio;

    void HandleAudio(bool status = true)
    {
        if (status)
        {
            if (burnAudio == null || !burnAudio.isPlaying)
            {
                burnAudio = SoundManager.PlayAudioWithDistance("IgnitionOrbLoop", transform.position);
            }
        }
        else if (burnAudio != null)
        {
            burnAudio.Stop();
            burnAudio = null;
        }
    }
}
