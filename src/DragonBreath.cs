/*
 * Runs a two-phase wind-and-fire breath. During the vacuum phase the collider pulses on an
 * interval timer and pulls hit targets toward the start point with negative knockback. When the
 * interval timer reports Done, the vacuum shuts off, and after blastDelay Update fires Blast once,
 * which pushes targets away with knockback that fades with distance. A 4-second life timer calls
 * Reset from FixedUpdate whatever the phase, and Reset guards every public entry through
 * destroyQueued.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using System;
using UnityEngine;

public class DragonBreath : MonoBehaviour
{
    private static GameObject prefab;
    public Animator anim;
    public SpriteRenderer spriteRenderer;
    public ParticleSystem vacPartSys;
    public ParticleSystem blastPartSys;
    public Attack attack;
    public BoxCollider2D attackCol;
    private bool destroyQueued = false;
    /// <summary>
    /// Hard cap on total lifetime, checked in FixedUpdate.
    /// </summary>
    ChaosQuickStopwatch lifeStopwatch
        = new ChaosQuickStopwatch(4f);
    public int hitCount = 5;
    private float hitDelay = 0.1f;
    int hitStopwatchID;
    public float blastDelay = 0.15f;
    private ChaosQuickStopwatch blastStopwatch = null;
    public bool blastQueued = false;
    public bool blastCompleted = false;
    private AttackInfo onHitInfo;
    private Vector2 startPosition;
    private Vector2 otherPosition;
    /// <summary>
    /// Breath direction; it sets the sprite angle and where the vacuum and blast effects are
    /// placed.
    /// </summary>
    public Vector3 attackVector;

    public FacingDirection facingDirection;
    public bool hideDragon = false;

    private float distToOther;
    private bool reverseKBMod = false;
    private AudioSource currentAudio;

    public static GameObject Prefab
    {
        get
        {
            return prefab
                ?? (prefab = ChaosBundle.Get(
                    "Assets/Prefabs/AreaEffects/DragonBreath.prefab"));
        }
    }

    void SetSpriteRotation()
    {
        // Subtracts this object's own rotation so the sprite's world angle follows attackVector.
        // Leftward breaths are mirrored on X.
        spriteRenderer.transform.localEulerAngles =
            Globals.GetRotationVector(attackVector)
            - transform.localEulerAngles;

        if (attackVector.x < 0f)
        {
            spriteRenderer.transform.localScale =
                Globals.Vector3NegativeX;
        }
    }

    void Start()
    {
        lifeStopwatch.IsRunning = true;
        startPosition = transform.position;
        SetVacuumStatus(true);
        onHitInfo = attack.atkInfo;
        SetSpriteRotation();

        // Interval timer polled in FixedUpdate; hitDelay and hitCount set the spacing and number
        // of pulses.
        hitStopwatchID
            = ChaosStopwatch.Begin(
                0f,
                true,
                hitDelay,
                hitCount);

        blastStopwatch = new ChaosQuickStopwatch(blastDelay);

        if (hideDragon == true)
        {
            anim.Play("Hidden");
        }
        else
        {
            anim.PlayDirectional("WindUp" + facingDirection);
        }

        PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(
            3,
            transform.position);

        currentAudio = SoundManager.PlayAudioWithDistance(
            "TornadoLoop",
            transform.position);
    }

    void Update()
    {
        if (blastQueued == false)
        {
            return;
        }

        // blastCompleted makes Blast run only once, and only after blastStopwatch has stopped
        // running.
        if (blastCompleted == false)
        {
            if (blastStopwatch.IsRunning == true)
            {
                return;
            }

            blastCompleted = true;
            Blast();
        }
    }

    void FixedUpdate()
    {
        if (destroyQueued == true)
        {
            return;
        }

        if (lifeStopwatch.IsRunning == false)
        {
            Reset();
        }

        if (blastQueued == false)
        {
            // Running keeps the collider off and Ready turns it on, so contacts are counted per
            // pulse. Done ends the vacuum and starts the blast delay.
            switch (ChaosStopwatch.CheckInterval(hitStopwatchID))
            {
                case StopwatchState.Running:
                    attackCol.enabled = false;
                    break;
                case StopwatchState.Ready:
                    attackCol.enabled = true;
                    break;
                case StopwatchState.Done:
                    blastQueued = true;
                    blastStopwatch.IsRunning = true;
                    SetVacuumStatus(false);
                    break;
            }
        }
    }

    public void SetVacuumStatus(bool givenStatus)
    {
        if (destroyQueued == true)
        {
            return;
        }

        // Always unsubscribed first, so turning the vacuum on never adds the handler twice. When
        // the vacuum is turned off it stays unsubscribed until Blast adds it back.
        attack.entityCollisionEventHandlers -= OnTargetHit;

        if (givenStatus == true)
        {
            vacPartSys.Play();
            reverseKBMod = true;
            attack.ChangeAttackInfoLevel(1);
            attack.entityCollisionEventHandlers += OnTargetHit;

            // A reversed wind swirl 1 unit ahead and a trail running from 6 to 2 units out both
            // point back toward the origin.
            Globals.ChaosInst<Animator>(
                TornadoKick.WindPillarPrefab,
                givenPosition: transform.position + attackVector * 1f,
                givenQuaternion: Globals.GetRotationQuaternion(attackVector))
                .Play("SwirlReverse", -1, 0.3f);
            PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail").Emit(
                transform.position + attackVector * 6f,
                transform.position + attackVector * 2f);
        }
        else
        {
            attackCol.enabled = false;
            vacPartSys.Stop();
        }
    }

    public void Blast()
    {
        if (destroyQueued == true)
        {
            return;
        }

        if (currentAudio != null)
        {
            currentAudio.Stop();
        }

        SoundManager.PlayAudioWithDistance(
            "FireBlast",
            transform.position,
            overridePitch: UnityEngine.Random.Range(1.1f, 1.2f));

        PoolManager.GetPoolItem<ParticleEffect>("AirWaveShockwave").Emit(
            1,
            transform.position + attackVector * 1f,
            ParticleEffectOverrides.StartLifeTime0p5,
            transform.localEulerAngles);

        PoolManager.GetPoolItem<ParticleEffect>("AirWaveShockwave").Emit(
            1,
            transform.position + attackVector * 1.5f,
            ParticleEffectOverrides.StartLifeTime0p5,
            transform.localEulerAngles);

        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(
            140,
            0.75f,
            1f,
            1f,
            transform.position + Vector3.down);

        if (hideDragon == false)
        {
            anim.PlayDirectional("Release" + facingDirection);
        }
        blastPartSys.Play();
        reverseKBMod = false;
        // The blast switches to attack level 2 and outward knockback, then re-enables the
        // collider.
        attack.ChangeAttackInfoLevel(2);
        attack.entityCollisionEventHandlers += OnTargetHit;
        attackCol.enabled = true;
    }

    public void Reset()
    {
        if (destroyQueued == true)
        {
            return;
        }

        this.destroyQueued = true;
        this.attackCol.enabled = false;
        this.vacPartSys.Stop();
        this.blastPartSys.Stop();

        if (currentAudio != null)
        {
            currentAudio.Stop();
        }


        PoolManager.GetPoolItem<ParticleEffect>("WindBallEffect").Emit(
            3,
            transform.position,
            ParticleEffectOverrides.StartColorAlpha0p25);

        PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(
            5,
            transform.position,
            ParticleEffectOverrides.StartColorAlpha0p25);

        if (gameObject != null)
        {
            // The 0.25s delay lets the fade-out particles play; destroyQueued stops every further
            // phase change.
            Destroy(gameObject, 0.25f);
        }
    }

    void OnTargetHit(Entity givenEnt)
    {
        if (givenEnt == null || givenEnt.hurtBoxTransform == null)
        {
            return;
        }

        otherPosition = givenEnt.hurtBoxTransform.position;

        // Distance is measured from startPosition, captured in Start, not from the current
        // position.
        distToOther = Vector2.Distance(startPosition, otherPosition);

        // Vacuum: the pull grows with distance, so 2 units gives -11. Blast: Lerp(80, 5, d*0.167)
        // gives 80 at contact, about 42.4 at 3 units, and 5 from about 6 units on, because Lerp
        // clamps its t.
        onHitInfo.knockbackVector
            = attack.GetKnockbackVector(
                otherPosition,
                startPosition,
                reverseKBMod
                    ? distToOther * -5.5f
                    : Mathf.Lerp(80F, 5f, distToOther * 0.167f), false);

        givenEnt.ApplyKnockback(onHitInfo);
    }
}
