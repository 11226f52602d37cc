/*
 * Holds a target entity in place with an earth hand, damaging it over timed ticks and ending with
 * a heavier hit. Start takes staged attack infos from levels 1 to 4, resets any earlier grab on
 * the same target through a static dictionary keyed by entity, and then either applies the root
 * hit or, if the target can't be grabbed, boosts the final hit. ApplyFirstHit is public and starts
 * the interval stopwatch; after that, Update deals a base hit at each interval and the final hit
 * at the end, while LateUpdate pins the target to the hand. Damage the target takes is also
 * applied to the hand's own Health through TargetTookDamage, and Reset ends the grab and
 * guarantees the final hit.
 */
using System.Collections.Generic;
using UnityEngine;

public class GraspingEarth : MonoBehaviour
{
    static GameObject prefab;
    public static GameObject Prefab
    {
        get
        {
            if (prefab == null)
            {
                prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/GraspingEarth.prefab");
            }
            return prefab;
        }
    }
    /// <summary>
    /// At most one grab per target: a new grab resets the one already stored under the target's
    /// instance ID.
    /// </summary>
    static Dictionary<int, GraspingEarth> entityHitDict = new Dictionary<int, GraspingEarth>();
    static Vector3 _spawnOffset;
    public static Vector3 SpawnOffset
    {
        get
        {
            // A zero check works as the lazy guard because the assigned value is never zero.
            if (_spawnOffset == Vector3.zero)
            {
                _spawnOffset = new Vector3(0, -0.25f, 0);
            }
            return _spawnOffset;
        }
    }
    int entityInstID;
    Animator anim;
    Health health;
    [HideInInspector]
    public Attack attack;
    [HideInInspector]
    public Entity targetEntity;
    Health targetHealth;
    AttackInfo rootAtkInfo;
    AttackInfo baseAtkInfo;
    AttackInfo firstAtkInfo;
    AttackInfo finalAtkInfo;
    Transform targetTrans;
    bool durationComplete;
    int dmgStopwatchID;
    bool finalHitApplied;
    /// <summary>
    /// Gap between damage ticks; the empowered form multiplies it by 0.75.
    /// </summary>
    float dmgInteval = 0.5f;
    int intervalCount = 5;
    bool firstHit = true;
    bool isInstantFinal;
    string skillModID;
    public bool isEmpowered;
    FloorCrackEffect floorCrack;

    void Awake()
    {
        anim = GetComponent<Animator>();
        attack = GetComponent<Attack>();
        health = GetComponent<Health>();
    }

    void Start()
    {
        // Example: an empowered grab gets an interval of 0.375 and a count of 10, then 11 after
        // the increment below; a normal grab gets 0.5 and 6.
        if (isEmpowered == true)
        {
            dmgInteval *= 0.75f;
            intervalCount *= 2;
        }

        intervalCount += 1;

        // Adds the SpriteBG renderer to the hand's Health sprite list.
        health.entitySprites.Add(transform.Find("SpriteBG").GetComponent<SpriteRenderer>());

        // Without a target that has health, the hand breaks at once; Reset skips the final hit
        // because targetEntity is null.
        if (targetEntity == null || targetEntity.health == null)
        {
            Reset();
            return;
        }

        entityInstID = targetEntity.GetInstanceID();

        // The older grab's Reset removes its entry under the same key, and this instance then
        // takes the slot.
        if (entityHitDict.ContainsKey(entityInstID) == true && entityHitDict[entityInstID] != null)
        {
            entityHitDict[entityInstID].Reset();
        }

        entityHitDict[entityInstID] = this;

        targetTrans = targetEntity.transform;
        targetHealth = targetEntity.health;

        // The instance ID makes the mod key unique, so overlapping grabs don't toggle each other's
        // movement mods.
        skillModID = attack.atkInfo.skillID + gameObject.GetInstanceID();
        rootAtkInfo = attack.ChangeAttackInfoLevel(1);
        baseAtkInfo = attack.ChangeAttackInfoLevel(2);
        firstAtkInfo = attack.ChangeAttackInfoLevel(3);
        finalAtkInfo = attack.ChangeAttackInfoLevel(4);

        // If the target is dead or ignores grabs, the final damage is boosted instead, for example
        // 10 becomes 20, or 24 when empowered (CeilToInt rounds up). The next Update fails the
        // same check and calls Reset, which delivers this hit and an EarthBurst.
        if (CheckTargetState() == false)
        {
            isInstantFinal = true;
            finalAtkInfo.damage = Mathf.CeilToInt(finalAtkInfo.damage * (isEmpowered == true ? 2.4f : 2.0f));
            dmgStopwatchID = ChaosStopwatch.Begin(0, true, dmgInteval, 1);
        }
        else
        {
            ApplyAtkInfo(rootAtkInfo);
        }

        anim.Play("Grab", -1, 0);
        PlaySpawnEffects();

        // Removing the handler before adding it means it is never attached twice.
        targetHealth.takeDamageEventHandlers -= TargetTookDamage;
        targetHealth.takeDamageEventHandlers += TargetTookDamage;
    }

    void PlaySpawnEffects()
    {
        floorCrack = PoolManager.GetPoolItem<FloorCrackEffect>();
        floorCrack.Crack(transform.position - SpawnOffset, 0, 5, 0.5f);

        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(10, transform.position);
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50, 1, 6, -1, transform.position);
    }

    void ApplyAtkInfo(AttackInfo givenAtkInfo)
    {
        if (targetEntity == null || targetHealth == null)
        {
            return;
        }

        // Movement mods are turned off for the hit and turned back on under skillModID afterwards,
        // so the hit lands while the target stays rooted.
        targetEntity.ignorePrevHitStunDuration = true;
        RootDotEffect.ToggleMovementMods(targetEntity, false, true, true, skillModID);
        targetHealth.TakeDamage(givenAtkInfo);
        RootDotEffect.ToggleMovementMods(targetEntity, true, true, true, skillModID);
    }

    void Update()
    {
        if (durationComplete == true)
        {
            return;
        }

        if (CheckTargetState() == true)
        {
            // No interval ticks run until ApplyFirstHit clears firstHit.
            if (firstHit == true)
            {
                return;
            }

            switch (ChaosStopwatch.CheckInterval(dmgStopwatchID))
            {
                case StopwatchState.Running:
                    {
                        break;
                    }
                case StopwatchState.Ready:
                    {
                        // While IntervalIsActive is true a base hit lands; otherwise the final hit
                        // lands, and finalHitApplied keeps Reset from dealing it again.
                        if (ChaosStopwatch.IntervalIsActive(dmgStopwatchID) == true)
                        {
                            anim.Play("Attack", -1, 0);
                            ApplyAtkInfo(baseAtkInfo);
                        }
                        else
                        {
                            finalHitApplied = true;
                            ApplyAtkInfo(finalAtkInfo);
                        }
                        break;
                    }
                case StopwatchState.Done:
                    {
                        Reset();
                        break;
                    }
            }

            // Hits taken by the target are also applied to the hand, so enough of them break the
            // grab.
            if (health.CurrentHealthValue <= 0)
            {
                Reset();
            }
        }
        else
        {
            Reset();
        }
    }

    void LateUpdate()
    {
        if (targetTrans != null)
        {
            // Because SpawnOffset is (0, -0.25, 0), the target sits 0.25 above the hand; running
            // in LateUpdate overrides any movement it made this frame.
            targetTrans.position = transform.position - SpawnOffset;
        }
    }

    void TargetTookDamage(AttackInfo givenAtkInfo, Entity givenEntity = null)
    {
        // Any hit on the target also ends its current movement.
        if (targetEntity != null && targetEntity.movement != null)
        {
            targetEntity.movement.EndMovement();
        }

        health.TakeDamage(givenAtkInfo);

        PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect").EmitSingle(RockDebrisType.Default, 3, transform.position + Vector3.up, null, null, 0, -2);

        if (givenAtkInfo.shakeCamera == true)
        {
            // The shake grows by 0.02 per point of damage, capped at 2: damage 50 gives 1.0, and
            // 150 gives 2.
            CameraController.ShakeCamera(Mathf.Min(givenAtkInfo.damage * 0.02f, 2.0f));
        }
    }

    bool CheckTargetState()
    {
        // Relies on targetHealth having been assigned in Start before the first call.
        return (targetEntity != null 
            && targetHealth.CurrentHealthValue > 0 
            && targetHealth.ignoreGrab == false);
    }

    void Reset()
    {
        // durationComplete stops all further Update work; Reset can run more than once, but the
        // final damage is applied only once.
        firstHit = true;
        durationComplete = true;
        RootDotEffect.ToggleMovementMods(targetEntity, false, true, true, skillModID);
        targetTrans = null;
        entityHitDict.Remove(entityInstID);

        // If the grab ends early, for any reason, the target still takes the final hit once.
        if (targetEntity != null && finalHitApplied == false)
        {
            finalHitApplied = true;
            targetEntity.ignorePrevHitStunDuration = true;
            targetHealth.TakeDamage(finalAtkInfo);
            targetEntity = null;

            if (isInstantFinal == true)
            {
                // The extra earth burst is added only when Start found the target couldn't be
                // grabbed.
                EarthBurst.CreateBurst(transform.position + Vector3.up, string.Empty, string.Empty, 1, 3);
            }
        }

        anim.Play("Break", -1, 0);

        SoundManager.PlayWithDistAndSPR("GroundSlam", transform.position);

        // The 1-second delay leaves time for the Break animation.
        Destroy(gameObject, 1);
    }

    void OnDestroy()
    {
        if (targetEntity != null && entityHitDict.ContainsKey(entityInstID) == true)
        {
            // The entry is removed only if it still points here, so a newer grab on the same
            // target keeps its slot.
            if (entityHitDict[entityInstID] == this)
            {
                entityHitDict.Remove(entityInstID);
            }
        }

        if (targetHealth != null)
        {
            // Unsubscribing keeps the target's health from calling into a destroyed hand.
            targetHealth.takeDamageEventHandlers -= TargetTookDamage;
        }
    }

    public void ApplyFirstHit()
    {
        ApplyAtkInfo(firstAtkInfo);

        if (GameController.pvpOn == true && targetEntity is Player)
        {
            // In PvP against a player, the tick count drops to 2.
            intervalCount = 2;
        }

        // Uses the current intervalCount, which by now includes the increment from Start or the
        // PvP override.
        dmgStopwatchID = ChaosStopwatch.Begin(dmgInteval, true, dmgInteval, intervalCount, 0);
        firstHit = false;
    }

    public void EmitDebris()
    {
        if (floorCrack != null)
        {
            floorCrack.Fade(1);
        }

        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(6, transform.position + Vector3.up * 2);
        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(3, transform.position + Vector3.up * 2, RockMedDebrisEmitter.SmallCircleExplosionOverride);
    }
}
