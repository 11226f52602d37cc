/*
 * Runs one chaos pillar through a fixed sequence: a charge-up phase of readyTime seconds, a burst
 * that strikes on a fixed interval, and a fade-out before the object is destroyed. Start plays the
 * charge visuals and begins the ready stopwatch. Update waits for that stopwatch, then starts the
 * burst and an interval stopwatch. FixedUpdate reads the interval stopwatch to pulse the attack
 * collider and calls StopAttack when the stopwatch is done. If the attack strikes a
 * non-destructible entity, OnTargetHit restarts the interval stopwatch with maxHitCount intervals.
 */
using System;
using UnityEngine;

public class ChaosPillar : MonoBehaviour
{
    private static GameObject prefab;

    /// <summary>
    /// Loads the prefab from the bundle on first access and caches it in a static field, so every
    /// pillar shares it. Unity's null check also reloads it if the cached object has been
    /// destroyed.
    /// </summary>
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosPillar.prefab");
            }
            return prefab;
        }
    }

    [HideInInspector]
    public Animator anim;
    [HideInInspector]
    public Attack attack;
    private Collider2D attackCollider;

    /// <summary>
    /// Attack level applied on the last interval, but only if a real target was struck.
    /// </summary>
    public int finalAttackLevel = 1;

    /// <summary>
    /// Length of the charge-up in seconds. A value of 0 also skips the casting circle in Start.
    /// </summary>
    public float readyTime = 0.5f;
    private int readyStopwatchID = -1;
    private bool readyComplete;

    public float attackDuration = 0.75f;
    public float hitInterval = 0.125f;
    private int hitStopwatchID = -1;
    public int maxHitCount = 6;
    private bool attackComplete;
    private bool targetHit;

    public bool useChargeEffect = true;
    private ParticleEffect chargeEffect;
    private ParticleEffect blobChargeEffect;

    //CastingCircle
    public bool useCastCircle = true;
    private CastingCircle castCircle;

    //ChaosEmitter
    private ParticleSystem chaosEmitter;
    private ParticleSystem.EmissionModule chaosEmitterEmissionMod;

    //Audio
    public bool playFormSFX = true;
    public bool playSFXOnInterval;
    private AudioSource pillarAudio;

    /// <summary>
    /// Expects child objects named Attack and ChaosEmitter. Removing the handler before adding it
    /// keeps a second Awake from subscribing OnTargetHit twice.
    /// </summary>
    private void Awake()
    {
        anim = GetComponent<Animator>();
        Transform atkTransform = transform.Find("Attack");
        attack = atkTransform.GetComponent<Attack>();
        attackCollider = atkTransform.GetComponent<Collider2D>();
        attack.entityCollisionEventHandlers -= OnTargetHit;
        attack.entityCollisionEventHandlers += OnTargetHit;
        chaosEmitter = transform.Find("ChaosEmitter").GetComponent<ParticleSystem>();
        // The emission module is cached so the burst can switch emission on and StopChaosEmitter
        // can switch it off.
        chaosEmitterEmissionMod = chaosEmitter.emission;
    }

    private void Start()
    {
        anim.Play("Ready", -1, 0);
        readyStopwatchID = ChaosStopwatch.Begin(readyTime);

        if (useChargeEffect)
        {
            chargeEffect = PoolManager.GetPoolItem<ParticleEffect>("ChaosChargeEffect");
            chargeEffect.Play(2f, transform.position, null, readyTime * 0.5f);
            // The extra charge plays are offset randomly by 0 to 0.25 units, in the positive x and
            // y directions only.
            chargeEffect.Play(2f, transform.position + new Vector3(UnityEngine.Random.Range(0f, 0.25f), UnityEngine.Random.Range(0f, 0.25f), 0), null, readyTime * 0.5f);
            chargeEffect.Play(2f, transform.position + new Vector3(UnityEngine.Random.Range(0f, 0.25f), UnityEngine.Random.Range(0f, 0.25f), 0), null, readyTime * 0.5f);
            blobChargeEffect = PoolManager.GetPoolItem<ParticleEffect>("ChaosBlobChargeEffect");
            blobChargeEffect.Play(30f, transform.position, null, readyTime * 0.5f);
        }
        if (useCastCircle && readyTime > 0f)
        {
            castCircle = CastingCirclePool.Spawn("Draw", transform.position, true, gameObject, true, false, 0, 2f, 2f, CastingCircle.enemyColor, readyTime * 0.75f);
        }
        if (playFormSFX)
        {
            SoundManager.PlayAudioWithDistance("ChaosFormLong", transform.position, null, 24f);
        }
    }

    private void Update()
    {
        if (readyComplete)
        {
            return;
        }

        // Runs its body once: setting readyComplete ends every later Update at the early return.
        if (ChaosStopwatch.Check(readyStopwatchID))
        {
            readyComplete = true;

            if (castCircle != null)
            {
                castCircle.Reset(false);
            }

            anim.Play("Burst", -1, 0f);
            CameraController.ShakeCamera(0.75f, false);

            chaosEmitterEmissionMod.enabled = true;
            chaosEmitter.Play();

            // The number of intervals is derived from the duration. With the defaults, 0.75 /
            // 0.125 gives 6 intervals; with 0.8 / 0.125 = 6.4 it rounds up to 7.
            hitStopwatchID = ChaosStopwatch.Begin(0f, true, hitInterval, Mathf.CeilToInt(attackDuration / hitInterval));
            CameraController.ShakeCamera(0.5f, false);
            HandleAudio();
        }
    }

    private void FixedUpdate()
    {
        if (attackComplete)
        {
            return;
        }

        if (readyComplete)
        {
            // The collider is off while an interval is running and on for the step in which the
            // interval is ready. Each interval therefore gives the attack one short window to hit.
            switch (ChaosStopwatch.CheckInterval(hitStopwatchID, true))
            {
                case StopwatchState.Running:
                    attackCollider.enabled = false;
                    break;
                case StopwatchState.Ready:
                    // Zero remaining intervals marks the last pulse, so finalAttackLevel applies
                    // only to that hit, and only after a real target has been struck.
                    if (targetHit && ChaosStopwatch.GetRemainingIntervals(hitStopwatchID) == 0)
                    {
                        attack.ChangeAttackInfoLevel(finalAttackLevel);
                    }
                    attackCollider.enabled = true;

                    if (playSFXOnInterval)
                    {
                        SoundManager.PlayAudioWithDistance("ChaosStormEnd", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
                    }
                    break;
                case StopwatchState.Done:
                    StopAttack();
                    StopChaosEmitter();
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Runs only on the first valid hit. Null entities and Destructible objects are ignored, so
    /// breaking props does not lengthen the attack.
    /// </summary>
    private void OnTargetHit(Entity givenEnt)
    {
        if (targetHit)
        {
            return;
        }
        if (givenEnt == null || givenEnt is Destructible)
        {
            return;
        }

        targetHit = true;
        // Replaces the duration-based stopwatch with one of maxHitCount intervals. For example,
        // with defaults, a hit on the second pulse restarts the count at 6 intervals of 0.125
        // seconds.
        hitStopwatchID = ChaosStopwatch.Begin(0f, true, hitInterval, maxHitCount);
    }

    /// <summary>
    /// Also callable from outside. The one-second delay before Destroy leaves time for the BurstEnd
    /// animation.
    /// </summary>
    public void StopAttack()
    {
        attackComplete = true;
        attackCollider.enabled = false;
        anim.Play("BurstEnd", -1, 0);
        Destroy(gameObject, 1f);
        HandleAudio(false);
    }

    /// <summary>
    /// When status is true, starts the looping pillar sound only if none is playing, so repeated
    /// calls do not stack sounds. When status is false, it stops the sound and clears the
    /// reference.
    /// </summary>
    private void HandleAudio(bool status = true)
    {
        if (status)
        {
            if (pillarAudio == null || !pillarAudio.isPlaying)
            {
                pillarAudio = SoundManager.PlayAudioWithDistance("ChaosPillar", transform.position, null, 24f);
            }
        }
        else if (pillarAudio != null)
        {
            pillarAudio.Stop();
            pillarAudio = null;
        }
    }

    private void StopChaosEmitter()
    {
        if (chaosEmitter == null)
        {
            return;
        }

        chaosEmitterEmissionMod.enabled = false;
        chaosEmitter.Stop();
    }

    /// <summary>
    /// Stops the emitter when the pillar is removed by any path, not only through FixedUpdate's
    /// Done case.
    /// </summary>
    private void OnDestroy()
    {
        StopChaosEmitter();
    }

    //Changes the sorting layer of the burst sprite.
    public void SetSpriteLayer()
    {
        // Expects a child named Sprite that has a SpriteRenderer.
        SpriteRenderer burstSprite = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        burstSprite.sortingLayerName = "Effect";
        burstSprite.sortingOrder = 1;
    }
}
