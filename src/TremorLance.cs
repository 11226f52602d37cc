/*
 * Animates a thrown lance that lands on targetPosition and leaves area attacks there. FixedUpdate
 * runs in phases. It waits delayTime while a casting circle marks the target, then snaps the lance
 * to the target and plays the strike animation. When that animation ends it calls OnLanding, which
 * spawns a level-1 EarthExplosion and a level-2 UnstableGround for the skill set through
 * SetSkillInfo. After landing, three 0.24 s steps play the half and end lance animations and
 * finally crack the floor and destroy the object.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class TremorLance : MonoBehaviour
{
    private static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/TremorLance.prefab"));
        }
    }

    public SpriteRenderer lanceSprite;
    private Animator anim;

    private CastingCircle currentCC;

    /// <summary>
    /// Must be set before Start, which places the casting circle here. After landing it holds the
    /// actual landing point.
    /// </summary>
    [HideInInspector]
    public Vector2 targetPosition;

    [HideInInspector]
    public bool delayCompleted;

    [HideInInspector]
    public float delayTime = 0.5f;
    private int delayStopwatchID;

    private float attackRadius = 1.5f;
    private float destroyDelay = 0.25f;

    private bool hasLanded;

    private int landHitCounter;
    private int maxLandHitCount = 2;
    private bool landHitCompleted;

    private string skillCategory = string.Empty;
    private string skillID = string.Empty;

    public void SetPaletteIndex(int paletteIndex)
    {
        lanceSprite.material.SetFloat("_PaletteIndex", paletteIndex);
    }

    void Awake()
    {
        anim = GetComponent<Animator>();
        anim.Play("Throw", -1, 0.0f);
    }

    void Start()
    {
        delayStopwatchID = ChaosStopwatch.Begin(delayTime, false);
        // The circle marks the target area for the whole delay and is reset on the first step
        // after it.
        currentCC = CastingCirclePool.Spawn("Draw", targetPosition, true, gameObject, false, false, 0.0f, attackRadius, 0.0f, CastingCircle.enemyColor, areaResizeSpeed: 0.05f);

        // These launch effects play at the spawn point, not at the target.
        PoolManager.GetPoolItem<FloorCrackEffect>().Crack(transform.position, 0.0f, 0.75f, 0.25f, FloorCrackEffectType.Small);
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 0.5f, -1, -1, transform.position);
    }

    void FixedUpdate()
    {
        if(landHitCompleted)
        {
            return;
        }

        if(!delayCompleted)
        {
            if(ChaosStopwatch.Check(delayStopwatchID))
            {
                delayCompleted = true;
                transform.position = targetPosition;
                anim.Play("StrikeVisual", -1, 0.0f);
            }
            return;
        }

        if(currentCC != null)
        {
            currentCC.Reset();
            currentCC = null;
        }

        if(!hasLanded)
        {
            if (anim.AnimPlayed(1.0f))
            {
                hasLanded = true;

                OnLanding();

                delayStopwatchID = ChaosStopwatch.Begin(0.24f, false);
            }

            return;
        }

        // Timeline from a landing at t: LanceHalf at t+0.24, LanceEnd at t+0.48, and at t+0.72 the
        // final crack, with destruction 0.25 s later. The counter and stopwatch still advance on
        // that last step, but landHitCompleted stops further checks.
        if (!landHitCompleted && ChaosStopwatch.Check(delayStopwatchID)) 
        {
            switch(landHitCounter)
            {
                case 0: anim.Play("LanceHalf"); break;
                case 1: anim.Play("LanceEnd"); break;
                default:

                    landHitCompleted = true;

                    PoolManager.GetPoolItem<FloorCrackEffect>().Crack(transform.position, 0.0f, 0.75f, 0.5f, FloorCrackEffectType.Small);

                    Destroy(gameObject, destroyDelay);

                    break;
            }

            landHitCounter++;

            delayStopwatchID = ChaosStopwatch.Begin(0.24f, false);
        }
    }

    private void OnLanding()
    {
        // Taking the current position keeps the spawned attacks, and the debris in OnDestroy, on
        // the point where the lance sits.
        targetPosition = transform.position;

        PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, targetPosition);

        SoundManager.PlayAudioWithDistance("GroundSlam", targetPosition, overridePitch: SoundManager.StandardPitchRange);

        //Hit Waves
        EarthExplosion earthExpEffect = Globals.ChaosInst<EarthExplosion>(EarthExplosion.Prefab, null, targetPosition);
        earthExpEffect.attackBox.SetAttackInfo(skillCategory, skillID, 1, false);
        earthExpEffect.attackBox.collider.enabled = true;
        earthExpEffect.warmUpTime = 0.0f;
        earthExpEffect.waveCount = 0;
        earthExpEffect.spikeCount = 0;
        earthExpEffect.spawnRange = 1.75f;
        earthExpEffect.attackRadius = attackRadius;
        earthExpEffect.emitCountOverride = 4;
        earthExpEffect.emitRadiusOverride = 1.75f;

        //Lingering Shockwave
        UnstableGround unstablePatch = Globals.ChaosInst<UnstableGround>(UnstableGround.Prefab, null, targetPosition);
        unstablePatch.attack.SetAttackInfo(skillCategory, skillID, 2, false);
        // The lingering patch reaches 0.5 further than the explosion, 2.0 against 1.5.
        unstablePatch.attackRadius = attackRadius + 0.5f;
        unstablePatch.hitImmediate = false;
        unstablePatch.hitCount = 2;
    }

    public void SetSkillInfo(string givenCategory, string givenID)
    {
        skillCategory = givenCategory;
        skillID = givenID;
    }

    public void Reset()
    {
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        RockDebrisEmitter debris = PoolManager.GetPoolItem<RockDebrisEmitter>();
        if (debris != null)
        {
            debris.EmitSingle(5, targetPosition);
        }
    }
}
