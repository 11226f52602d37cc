/*
 * A whirlwind whose attack collider pulses while its speed eases from a base value to a final
 * value over moveStopwatch. Empowered twisters start at 75% speed, come to a full stop over
 * empStopTime, and have a larger collider and larger particles; the others slow to
 * finalSpeedMultiplier of their speed over 0.5s. Reset happens in two phases: the first call stops
 * particles, collider, flight and looped audio and starts a 0.5s timer, and only a call made after
 * that timer stops reaches the base reset. With useSetAtkCount, the first entity hit steers it at
 * that target, brings it to a stop and ends it after atkCount hits.
 */
using UnityEngine;


public class Twister : Projectile
{
    #region Properties and Variables

    private static GameObject prefab;
    public static GameObject Prefab
    {
        get { return prefab = prefab ?? ChaosBundle.Get("Assets/Prefabs/Projectiles/Twister.prefab"); }
    }

    private CircleCollider2D atkCollider;
    private bool atkFlipped;
    public int atkCount = 10;
    public float atkInterval = 0.125f;

    /// <summary>
    /// The delay is replaced by atkInterval in Start.
    /// </summary>
    ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.125f);

    float baseMoveSpeed;
    float finalMoveSpeed;
    float moveLerpValue;
    public float finalSpeedMultiplier = 0.25f;
    bool moveSlowed;

    ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0.5f);
    public ParticleSystem startPartSys;
    public ParticleSystem frontPartSys;
    public ParticleSystem backPartSys;
    ParticleSystem.MainModule mainMod;


    bool resetQueued;
    ChaosQuickStopwatch resetStopwatch = new ChaosQuickStopwatch(0.5f);

    AudioSource twistAudio;

    public bool isEmpowered;
    public bool useSetAtkCount;
    public float empStopTime = 0.75f;
    int hitCount;
    bool targetHit;
    #endregion

    #region MonoBehaviour
    public override void Awake()
    {
        base.Awake();
        atkCollider = attackBox.GetComponent<CircleCollider2D>();
    }

    public override void Start()
    {
        atkStopwatch.SetDelay(atkInterval, false, false);
        if (isEmpowered)
        {
            // Slows to a stop and has enhanced radius
            baseMoveSpeed = moveSpeed * 0.75f;
            finalMoveSpeed = 0;
            moveStopwatch.SetDelay(empStopTime, false);
            atkCollider.radius = 2.25f;
            mainMod = startPartSys.main;
            mainMod.startSize = 6f;
            mainMod = frontPartSys.main;
            mainMod.startSize = 5f;
            mainMod = backPartSys.main;
            mainMod.startSize = 5f;
        }
        else
        {
            baseMoveSpeed = moveSpeed;
            // Example: moveSpeed 20 with multiplier 0.25 slows from 20 to 5 over 0.5s.
            finalMoveSpeed = moveSpeed * finalSpeedMultiplier;
            moveStopwatch.IsRunning = true;
        }
        startPartSys.Emit(15);
        // Speeds are derived from moveSpeed before base.Start runs.
        base.Start();
        SoundManager.PlayAudioWithDistance("WindArrowEnd", transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        SetAudioStatus(true);

        if(useSetAtkCount)
            attackBox.entityCollisionEventHandlers += OnTargetHit;
    }


    public override void FixedUpdate()
    {
        // While a reset is pending, the base movement and everything below are skipped.
        if (resetQueued)
        { return; }
        base.FixedUpdate();
        SetAudioStatus(true);
        if (!atkStopwatch.IsRunning)
        {
            // When the stopwatch lapses, the flag flips to true, the timer restarts and the
            // collider goes off. On the next lapse it flips to false without restarting, and the
            // collider comes on. The step after that switches it off again, so the collider is
            // live for one physics step in every cycle.
            atkFlipped = !atkFlipped;
            atkStopwatch.IsRunning = atkFlipped;
            atkCollider.enabled = !atkFlipped;
        }

        if (!moveSlowed)
        {
            moveLerpValue = moveStopwatch.TimePercentage;
            moveSpeed = Mathf.Lerp(baseMoveSpeed, finalMoveSpeed, moveLerpValue);
            // The second particle puff marks the end of the slowdown, and the lerp is skipped
            // after that.
            moveSlowed = moveLerpValue >= 1;
            if (moveSlowed)
                startPartSys.Emit(15);
        }
    }


    public override void ResetProjectile()
    {
        if (!resetQueued)
        {
            resetQueued = true;
            resetStopwatch.IsRunning = true;
            atkCollider.enabled = false;
            ChaosStopwatch.Stop(flyStopwatchID);
            startPartSys.Stop();
            frontPartSys.Stop();
            backPartSys.Stop();
            SetAudioStatus(false);
        }

        if (!resetStopwatch.IsRunning)
        {
            // Reached only by a call made once resetStopwatch has stopped, which is at least 0.5s
            // after the first call.
            base.ResetProjectile();
        }
    }


    public override void HandleWallCollision(Collider2D other)
    {
        // Stops at the wall, turns off wall collision and stops velocity updates. An empowered
        // twister stays where it is, while any other starts its reset.
        goThroughWalls = true;
        wallCollider.enabled = false;
        updateVelocity = false;
        rigidbody2D.velocity = Vector2.zero;  
        if (!isEmpowered)
        {
            ResetProjectile();
        }
    }


    void OnTargetHit(Entity givenEnt)
    {
        // Destructibles are ignored, so only hits on other entities count toward atkCount.
        if (givenEnt == null || givenEnt is Destructible) return;
        if(hitCount == 0)
        {
            moveSlowed = false;
            baseMoveSpeed = moveSpeed;
            finalMoveSpeed = 0;
            // The slowdown is restarted from the current speed down to zero over 0.25s.
            moveStopwatch.SetDelay(0.25f, true);
            moveVector = (givenEnt.hurtBoxTransform.position - transform.position).normalized;
            // With the defaults, 10 × 0.125 × 1.25 = 1.5625s of flight, enough for the pulses to
            // land atkCount hits.
            flyTime = atkCount * atkStopwatch.Delay * 1.25f;
            RefreshFlightTime(false);
        }
        hitCount++;
        if(hitCount >= atkCount) { ResetProjectile(); }
    }

    private void SetAudioStatus(bool givenStatus)
    {
        if(givenStatus)
            twistAudio = SoundManager.PlayIfNotPlaying("TornadoLoop", twistAudio, transform, false, 1.2f, 0.05f);
        else
        {
            if (twistAudio != null && twistAudio.isPlaying) { twistAudio.Stop(); }
            // A closing wind sound plays when the loop is stopped.
            SoundManager.PlayAudioWithDistance("WindCircle", transform.position, null, 24, 0.5f, 1.2f);
        }
    }
    #endregion
}
