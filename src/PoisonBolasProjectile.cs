/*
 * A spinning bolas that grows through three sizes in flight and, after a hit, latches on, shrinks
 * and then resets. Before release it carries one poison effect on its sprite. ReleaseBolas, called
 * from Start when releaseOnStart is set, adds three emitter effects, starts growth and enables the
 * attack collider. OnTargetHit switches Update into its post-hit branch, which pulls the bolas
 * onto the target's hurtbox and steps the size back down. When resetStopwatch ends, it resets.
 * Before a hit, ResetProjectile only starts this sequence through OnTargetHit(null).
 */
using UnityEngine;
using System.Collections.Generic;

public class PoisonBolasProjectile : Projectile
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/PoisonBolasProjectile.prefab")); }
    }
    
    public PoisonType poisonType;

    private Entity targetEntity;
    private bool targetHit;
    private Vector3 impactPosition;

    private GameObject spriteObject;
    private PoisonEffect poisonEffect;
    private List<PoisonEffect> poisonEffectList = new List<PoisonEffect>();
    public Sprite[] bolaSprites;
    public float[] colliderRadii;

    public Transform[] poisonEffectArray;

    /// <summary>
    /// Set durations: 0.125 s to slide onto the target, 0.25 s for a size sweep and 0.75 s from hit
    /// to reset.
    /// </summary>
    private ChaosQuickStopwatch moveLerpStopwatch = new ChaosQuickStopwatch(0.125f);
    private ChaosQuickStopwatch scaleLerpStopwatch = new ChaosQuickStopwatch(0.25f);
    private ChaosQuickStopwatch resetStopwatch = new ChaosQuickStopwatch(0.75f);
    /// <summary>
    /// 0 small, 1 medium, 2 large: the largest size reached in flight, which sets where the shrink
    /// starts.
    /// </summary>
    private int maxSizeReached;
    private float scalePercent;
    public float minRotation = 0.5f;
    public float maxRotation = 3.0f;
    private AudioSource spinningAudioSource;

    /// <summary>
    /// Empowered bolas never latch onto entities: OnTargetHit ignores every non-null hit, so only
    /// ResetProjectile's null call starts the post-hit sequence.
    /// </summary>
    public bool isEmpowered;
    public bool isUltimate;
    public bool releaseOnStart;

    private bool attackCompleted;

    public override void Awake()
    {
        base.Awake();

        spriteObject = transform.Find("ProjectileSprite").gameObject;

        // Replaces any inspector array; the three named child transforms must exist.
        poisonEffectArray = new Transform[3];
        poisonEffectArray[0] = transform.Find("PoisonEmitters/PoisonEmitter0");
        poisonEffectArray[1] = transform.Find("PoisonEmitters/PoisonEmitter1");
        poisonEffectArray[2] = transform.Find("PoisonEmitters/PoisonEmitter2");
    }

    public override void Start()
    {
        base.Start();

        attackBox.entityCollisionEventHandlers += OnTargetHit;

        // Running but paused, so growth waits until ReleaseBolas unpauses it.
        scaleLerpStopwatch.IsRunning = true;
        scaleLerpStopwatch.IsPaused = true;

        CreatePoisonEffect(transform.Find("ProjectileSprite"));

        if (releaseOnStart)
        {
            ReleaseBolas();
        }
    }

    private void CreatePoisonEffect(Transform followTrans)
    {
        // Each effect is parented to the bolas itself and added to poisonEffectList so a hit can
        // disable them all.
        poisonEffect = Instantiate(PoisonEffect.Prefab, transform.position, Quaternion.identity, transform).GetComponent<PoisonEffect>();
        poisonEffectList.Add(poisonEffect);
        poisonEffect.followTrans = followTrans;
        poisonEffect.worldSpaceSkulls = true;
        poisonEffect.poisonType = poisonType;
    }

    public override void Update()
    {
        // Post-hit branch: base.Update, growth and the spin sound are skipped.
        if (targetHit)
        {
            // Only flight time is refreshed, so scaleLerpStopwatch is not restarted and the shrink
            // keeps running.
            RefreshFlightTime(true);

            if (targetEntity != null && targetEntity.hurtBoxTransform != null)
            {
                // Over 0.125 s it slides from the impact point to the target's current hurtbox; at
                // 0.5 it sits halfway.
                transform.position = Vector3.Lerp(impactPosition, targetEntity.hurtBoxTransform.position, moveLerpStopwatch.TimePercentage);
            }

            if (scaleLerpStopwatch.IsRunning)
            {
                scalePercent = scaleLerpStopwatch.TimePercentage;

                // With maxSizeReached 2: large below 0.3, medium from 0.3, small from 0.6 of the
                // 0.25 s sweep. With 1, medium stays until 0.6.
                if (scalePercent >= 0.6f)
                {
                    anim.Play("PoisonBolaSmall");
                }
                else if (maxSizeReached >= 1 && scalePercent >= 0.3f)
                {
                    anim.Play("PoisonBolaMed");
                }
                else if (maxSizeReached >= 2)
                {
                    anim.Play("PoisonBolaLarge");
                }
            }
            else if (!attackCompleted)
            {
                // Runs once when the shrink ends: hides the sprite, disables the collider and
                // bursts ten leaves.
                attackCompleted = true;
                spriteObject.SetActive(false);
                attackBox.collider.enabled = false;
                PoolManager.GetPoolItem<LeafEmitter>("FallingLeafBurstEmitter").EmitSingle(position: transform.position, particleCount: 10, leafColor: LeafEmitter.LeafColor.LightGreen);
            }

            if (!resetStopwatch.IsRunning)
            {
                // resetStopwatch was started at the hit, so this fires 0.75 s later.
                ResetProjectile();
            }

            return;
        }

        base.Update();

        // Spin slows over the flight. With defaults 3 and 0.5, at half the flight time it is 1.75
        // rotations per second, a z rate of 630.
        rotationsPerSecond = Mathf.Lerp(maxRotation, minRotation, ChaosStopwatch.GetTimePercentage(flyStopwatchID));
        rotationVector.z = rotationsPerSecond * 360.0f;

        scalePercent = scaleLerpStopwatch.TimePercentage;

        // Ultimate bolas are always large. Otherwise medium starts at 0.3 and large at 0.6 of the
        // sweep, and maxSizeReached only rises.
        if (isUltimate || (maxSizeReached < 2 && scalePercent >= 0.6f))
        {
            anim.Play("PoisonBolaLarge");
            maxSizeReached = 2;
        }
        else if (maxSizeReached < 1 && scalePercent >= 0.3f)
        {
            anim.Play("PoisonBolaMed");
            maxSizeReached = 1;
        }
        else if (maxSizeReached == 0)
        {
            anim.Play("PoisonBolaSmall");
        }

        PlayAudio();
    }

    public void ReleaseBolas()
    {
        CreatePoisonEffect(poisonEffectArray[0]);
        CreatePoisonEffect(poisonEffectArray[1]);
        CreatePoisonEffect(poisonEffectArray[2]);

        scaleLerpStopwatch.IsPaused = false;
        attackBox.collider.enabled = true;
        goThroughWalls = false;

        // Empowered spins 1.5x and moves 1.25x with half the flight time. An empowered ultimate
        // ends with its original flyTime, since 0.5 × 2 = 1.
        if (isEmpowered)
        {
            rotationsPerSecond *= 1.5f;
            moveSpeed *= 1.25f;
            flyTime *= 0.5f;
        }

        if (isUltimate)
        {
            flyTime *= 2.0f;
        }

        // This also refreshes scaleLerpStopwatch, so growth runs from release.
        RefreshFlightTime();
    }

    public override void RefreshFlightTime(bool flyTimeOnly = false)
    {
        // After a forced return neither timer is refreshed.
        if (forcedReturn)
            return;

        if (!flyTimeOnly)
        {
            scaleLerpStopwatch.Refresh();
        }

        base.RefreshFlightTime(flyTimeOnly);
    }

    private void SetTransformScale(float givenValue)
    {
        transform.localScale = Vector3.one * givenValue;
    }

    private void OnTargetHit(Entity hitEntity)
    {
        // Ultimate bolas drop a bomb for every non-Destructible entity hit, even after the first
        // hit.
        if (isUltimate && hitEntity != null && !(hitEntity is Destructible))
        {
            CreatePoisonBomb(hitEntity.transform.position);
        }

        if (targetHit || (isEmpowered && hitEntity != null))
            return;

        targetHit = true;
        targetEntity = hitEntity;

        if (hitEntity != null)
        {
            rigidbody2D.velocity = Vector2.zero;
            updateVelocity = false;
        }

        // scaleLerpStopwatch is restarted to time the shrink.
        moveLerpStopwatch.IsRunning = true;
        resetStopwatch.IsRunning = true;
        scaleLerpStopwatch.IsRunning = true;
        impactPosition = transform.position;
		// The wall collider is turned off once latched.
		wallCollider.gameObject.SetActive (false);

        DisablePoisonEffects();
    }

    private void CreatePoisonBomb(Vector2 givenPosition)
    {
        PoisonBomb poisonBomb = Globals.ChaosInst<PoisonBomb>(PoisonBomb.Prefab, null, givenPosition, null);
        // The bomb takes this attack's skill category and goes off at once, with no casting
        // circle, leaving green poison for 10 s in a 1.5 radius.
        poisonBomb.attackBox.SetAttackInfo(attackBox.atkInfo.skillCategory, "PoisonBurst", 5, false);
        poisonBomb.targetPosition = givenPosition;
        poisonBomb.randomOffset = 0.0f;
        poisonBomb.explosionDelay = 0.0f;
        poisonBomb.poisonDuration = 10.0f;
        poisonBomb.attackRadius = 1.5f;
        poisonBomb.useCastingCircle = false;
        poisonBomb.poisonType = PoisonType.Green;
        poisonBomb.baseFlightTime = 0.0f;
    }

    private void DisablePoisonEffects()
    {
        foreach (PoisonEffect particleSystem in poisonEffectList)
        {
            particleSystem.Disable();
        }

        // The list is cleared so these effects aren't disabled again.
        poisonEffectList.Clear();
    }

    public override void HandleWallCollision(Collider2D other)
    {
        base.HandleWallCollision(other);
        // A wall stops movement but does not count as a hit.
        rigidbody2D.velocity = Vector2.zero;
        updateVelocity = false;
    }

    public override void ResetProjectile()
    {
        if (targetHit)
        {
            // The real reset runs only after a hit. The OnTargetHit(null) call below then returns
            // at once, because targetHit is already set.
            base.ResetProjectile();

            if (spinningAudioSource != null && spinningAudioSource.isPlaying)
            {
                spinningAudioSource.Stop();
                spinningAudioSource = null;
            }
        }

        OnTargetHit(null);
    }

    private void PlayAudio()
    {
        // Restarted whenever the clip ends, but only while in flight.
        if (spinningAudioSource == null || !spinningAudioSource.isPlaying)
            spinningAudioSource = SoundManager.PlayAudioWithDistance("StandardSpin", originTrans: transform);
    }
}
