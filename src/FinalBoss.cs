/*
 * Runs a three-phase boss as a state machine. In chaos mode the boss stays shielded and alternates
 * chaos patterns with rests. After the first Intro entered from Dead it fights in the standard
 * phase: it dashes into range, works through a shuffled combo of element attacks, fires a chaos
 * ultimate, then opens a window in which it can be staggered while it dashes around. A second
 * Intro entered from Dead starts super mode, which has faster timings, six super attacks and the
 * eraser as its ultimate. TransitionToNextState is the hub every finished state calls back into.
 * The nested states share data through the parent: chaosMode, superMode, evadeMode, attackIndex,
 * nextSkillRange, stageCenter and chaosBarrier.
 */
using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;
using Chaos.ListExtensions;
using Chaos.VectorExtensions;
using System.Collections;
using System.Collections.Generic;

public class FinalBoss : Boss
{
    /// <summary>
    /// Outline colours for the invulnerable look. SetInvulOutlineColor passes both. They are
    /// applied when the super power-up loop starts, and when Ready is entered in super mode while
    /// health is invulnerable.
    /// </summary>
    public static Color invulColor = new Color(0.6f, 0.0f, 1.0f, 0.6f);
    public static Color invulColor2 = new Color(0.8f, 0.0f, 1.0f, 0.1f);
    /// <summary>
    /// Put on the sprite renderer, together with activating superAuraObj, when the intro starts the
    /// super power-up loop. OnBossDefeat switches the aura off again after a super-mode defeat.
    /// </summary>
    public Material superMaterial;
    public GameObject superAuraObj;

    /// <summary>
    /// Cached in InitComponents. The hurt box and the floor contact each carry both a box and a
    /// circle collider, and ToggleShieldHurtBox enables one collider of each pair while disabling
    /// the other.
    /// </summary>
    Collider2D normalHurtBoxCollider = null;
    Collider2D shieldHurtBoxCollider = null;
    Collider2D normalFloorContactCollider = null;
    Collider2D shieldFloorContactCollider = null;

    /// <summary>
    /// Phase flags. Awake forces chaosMode to true, and the first Intro entered from Dead clears
    /// it; the second such Intro sets superMode. Most timings, animations and routing in this class
    /// and its nested states branch on these two flags.
    /// </summary>
    [HideInInspector]
    public bool chaosMode = true;
    [HideInInspector]
    public bool superMode = false;
    /// <summary>
    /// Read by the dead state. When false, the first death outside chaos mode is treated as the
    /// final defeat instead of leading into the super phase.
    /// </summary>
    public bool superModeAvailable = false;
    BossSkillState bossDashState;
    /// <summary>
    /// Follows the status last passed to AllowHurtState. While true, the dash state heads for
    /// random points around stageCenter instead of toward the target. It returns to Ready once
    /// evadeStopwatch has stopped running.
    /// </summary>
    [HideInInspector]
    public bool evadeMode = false;
    /// <summary>
    /// Sets how long the evade window lasts. AllowHurtState sets its delay when opening the window
    /// and stops it when closing, and the dash state treats a stopped stopwatch as the end of
    /// evading.
    /// </summary>
    [HideInInspector]
    public ChaosQuickStopwatch evadeStopwatch = new ChaosQuickStopwatch(1f);

    /// <summary>
    /// Super combo pool of six states, indexed by attackIndex + 1. That is why the super intro
    /// raises attackIndexCurrentMax to 6. The pool is reshuffled after each finisher.
    /// </summary>
    List<BossSkillState> superPatternList;
    BossSkillState superScytheState;
    BossSkillState superLungeState;
    BossSkillState superCoilState;
    BossSkillState superBeamState;
    BossSkillState superSpearState;
    BossSkillState superClusterState;
    BossUltimateState superEraserState;

    /// <summary>
    /// Standard combo pool of five element attacks, shuffled at start and after each finisher. The
    /// attack that lands in the last reachable slot is swapped for its borrowed boss skill through
    /// bossSkillDict.
    /// </summary>
    List<BossSkillState> standardPatternList;
    /// <summary>
    /// Chaos patterns serve as the repeating attacks of the chaos phase. They also supply the
    /// ultimate that closes a standard combo.
    /// </summary>
    List<BossUltimateState> chaosPatternList;

    /// <summary>
    /// Element attacks that make up the standard combo.
    /// </summary>
    BossSkillState fireAtkState;
    BossSkillState airAtkState;
    BossSkillState earthAtkState;
    BossSkillState lightningAtkState;
    BossSkillState waterAtkState;
    /// <summary>
    /// Skills taken over from the element bosses, with final boss timings. They are reached by
    /// state name through bossSkillDict as the last attack of a standard combo.
    /// </summary>
    BossSkillState fireBossState;
    BossSkillState airBossState;
    BossSkillState earthBossState;
    BossSkillState lightningBossState;
    BossSkillState waterBossState;

    /// <summary>
    /// idleShieldState is the rest between chaos patterns. chaosShieldState raises the shield and
    /// barrier, and is public so the idle and hurt states can change to it by name.
    /// </summary>
    BossSkillState idleShieldState;
    public FinalBossChaosShieldState chaosShieldState;
    BossUltimateState chaosWaveState;
    BossUltimateState chaosBeamState;
    BossUltimateState chaosGrabState;
    BossUltimateState chaosSummonState;
    BossUltimateState chaosBallState;

    /// <summary>
    /// chaosIndex points into chaosPatternList. It advances by a random step from 1 to chaosCount -
    /// 1, modulo chaosCount, so the same pattern never runs twice in a row. With 5 patterns, index
    /// 3 and step 4 give (3 + 4) % 5 = 2.
    /// </summary>
    int chaosIndex = 0;
    int chaosCount = 0;
    /// <summary>
    /// Flips each time a combo runs out. False means the ultimate is still due; true means it has
    /// been used, so the next exhaustion resets the combo and opens the vulnerability window.
    /// </summary>
    bool chaosFinisherUsed = false;

    /// <summary>
    /// Hit timing shared by chaos waves, beams and the grab storm. Those objects take
    /// chaosAtkHitCount + 1 (6 with the default) as their hit limit, and each chaos ball takes
    /// chaosAtkHitCount as its sub-projectile count.
    /// </summary>
    public float chaosAtkDuration = 0.75f;
    public float chaosAtkInterval = 0.125f;
    public int chaosAtkHitCount = 5;

    /// <summary>
    /// Distance the dash state closes before the next attack: UseDash stays true while the target
    /// is farther than this. TransitionToNextState sets it from skillRangeDict. After a finisher it
    /// sets it to -1, so any known target triggers a dash.
    /// </summary>
    [HideInInspector]
    public float nextSkillRange = 10f;
    /// <summary>
    /// Attack ranges keyed by FSM state name. Names missing here fall back to 8 in
    /// TransitionToNextState.
    /// </summary>
    Dictionary<string, float> skillRangeDict = new Dictionary<string, float>
    {
        { "FireBossDragonLine", 50f },
        { "AirBossGaleBlast", 6.25f },
        { "EarthBossRockThrow", 12f },
        { "LightningBossShockNet", 12f },
        { "IceBossAquaBeam", 8f },

        { "FinalBossFireAttack", 3.25f },
        { "FinalBossAirAttack", 3.25f },
        { "FinalBossEarthAttack", 5f },
        { "FinalBossLightningAttack", 3.5f },
        { "FinalBossWaterAttack", 8f },

        { "FinalBossSuperScythe", 3.5f },
        { "FinalBossSuperLunge", 5f },
        { "FinalBossSuperCoil", 8f },
        { "FinalBossSuperBeam", 12f },
        { "FinalBossSuperSpear", 10f },
        { "FinalBossSuperCluster", 9f },
        { "FinalBossSuperEraser", 10f },
    };
    /// <summary>
    /// Element of every name that can be the next attack outside super mode, used to tint the
    /// particle burst in EmitElement. Super attack names are absent, and the lookup is only made
    /// outside super mode.
    /// </summary>
    Dictionary<string, ElementType> skillEleDict = new Dictionary<string, ElementType>
    {
        { "FireBossDragonLine", ElementType.Fire },
        { "AirBossGaleBlast", ElementType.Air },
        { "EarthBossRockThrow", ElementType.Earth },
        { "LightningBossShockNet", ElementType.Lightning },
        { "IceBossAquaBeam", ElementType.Water },

        { "FinalBossFireAttack", ElementType.Fire },
        { "FinalBossAirAttack", ElementType.Air },
        { "FinalBossEarthAttack", ElementType.Earth },
        { "FinalBossLightningAttack", ElementType.Lightning },
        { "FinalBossWaterAttack", ElementType.Water }
    };
    /// <summary>
    /// Maps each standard attack to the borrowed boss skill that replaces it in the last combo
    /// slot. The values must match state names registered in InitFSM.
    /// </summary>
    Dictionary<string, string> bossSkillDict = new Dictionary<string, string>()
    {
        { "FinalBossFireAttack", "FireBossDragonLine" },
        { "FinalBossAirAttack", "AirBossGaleBlast" },
        { "FinalBossEarthAttack", "EarthBossRockThrow" },
        { "FinalBossLightningAttack", "LightningBossShockNet" },
        { "FinalBossWaterAttack", "IceBossAquaBeam" }
    };
    /// <summary>
    /// Scratch values for TransitionToNextState. nextAttackIndex is attackIndex + 1, and
    /// attackIndex only advances when the call arrives while the dash state is current.
    /// </summary>
    int nextAttackIndex;
    string nextAttackName;

    /// <summary>
    /// Windup time used by most skill states: the enemy windup multiplier times 0.25 in super mode,
    /// otherwise times a value from 0.33 at zero health to 0.5 at full health. At half health with
    /// a multiplier of 1, Lerp(0.33, 0.5, 0.5) gives 0.415 seconds, so windups shorten as the boss
    /// weakens.
    /// </summary>
    public float SpellStartTime
    {
        get { return (Enemy.SkillState.WindupMultiStat.CurrentValue * (superMode ? 0.25f : Mathf.Lerp(0.33f, 0.5f, health.HealthPercentage))); }
    }
    /// <summary>
    /// Recovery time used by most skill states: the exit multiplier times 0.25 in super mode, 0.4
    /// to 0.625 in chaos mode, or 0.3 to 0.5 otherwise, each scaled by health percentage. At full
    /// health in chaos mode with a multiplier of 1 this is 0.625 seconds.
    /// </summary>
    public float SpellExitTime
    {
        get { return (Enemy.SkillState.ExitMultiStat.CurrentValue * (superMode ? 0.25f : (chaosMode ? Mathf.Lerp(0.4f, 0.625f, health.HealthPercentage) : Mathf.Lerp(0.3f, 0.5f, health.HealthPercentage)))); }
    }

    /// <summary>
    /// Stopped in InitComponents and run only by EmitElementParticles, so it shows nothing between
    /// element attacks.
    /// </summary>
    ParticleSystem elementEmitter;
    Dictionary<ElementType, Color> eleColorDict = new Dictionary<ElementType, Color>
    {
        { ElementType.Fire, new Color(1, 0.4f, 0) },
        { ElementType.Air, Color.white },
        { ElementType.Earth, new Color(0, 0.8f, 0) },
        { ElementType.Water, new Color(0, 1, 1) },
        { ElementType.Lightning, Color.yellow }
    };

    /// <summary>
    /// Set when the chaos shield state executes. The chaos pattern states and the borrowed water
    /// skill play animations on it whenever it is not null.
    /// </summary>
    protected ChaosBarrier chaosBarrier;

    /// <summary>
    /// Cached so each element burst reuses one 0.5-second wait instead of allocating a new one.
    /// </summary>
    WaitForSeconds waitForEmitDelay = new WaitForSeconds(0.5f);

    protected void SetInvulOutlineColor()
    {
        SetOutlineColor(FinalBoss.invulColor, FinalBoss.invulColor2);
    }

    /// <summary>
    /// Sets the chaos element, display name, four facing directions and no generic health modifier.
    /// It also starts every instance in chaos mode without evasion, all before base.Awake runs.
    /// </summary>
    public override void Awake()
    {
        element = ElementType.Chaos;
        bossDisplayName = TextManager.GetUIText("enemyName-bossChaos");
        animFacingDirections = 4;
        applyHealthModifier = false;

        chaosMode = true;
        evadeMode = false;

        base.Awake();
    }

    /// <summary>
    /// Finds the child particle system named ElementEmitter and caches both collider pairs; a
    /// missing ElementEmitter child throws here.
    /// </summary>
    public override void InitComponents()
    {
        base.InitComponents();
        elementEmitter = transform.Find("ElementEmitter").GetComponent<ParticleSystem>();
        elementEmitter.Stop();

        // GetComponent by type picks the box or circle collider from the same object. The hurt box
        // uses its box normally and its circle while shielded; the floor contact does the reverse.
        normalHurtBoxCollider = hurtBoxTransform.GetComponent<BoxCollider2D>();
        shieldHurtBoxCollider = hurtBoxTransform.GetComponent<CircleCollider2D>();
        normalFloorContactCollider = floorContact.GetComponent<CircleCollider2D>();
        shieldFloorContactCollider = floorContact.GetComponent<BoxCollider2D>();
    }

    /// <summary>
    /// Replaces the base audio setup with the hurt sound IDs FinalBossHurt0 to FinalBossHurt3 and a
    /// pitch range of 1.1 to 1.2.
    /// </summary>
    public override void InitAudio()
    {
        hurtAudioIDs = new string[4];
        for (int i = 0; i < 4; i++)
        {
            hurtAudioIDs[i] = "FinalBossHurt" + i;
        }

        minPitch = 1.1f;
        maxPitch = 1.2f;
    }

    /// <summary>
    /// Registers every state under the name that TransitionToNextState, the dictionaries and the
    /// nested states later pass to ChangeState, so renaming a state here means updating those
    /// strings too. The fields assigned here are the references InitAttackPatterns and the name
    /// comparisons rely on.
    /// </summary>
    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";

        fsm.AddState(new FinalBossIdleState("Idle", fsm, this));
        fsm.AddState(new FinalBossDeadState("Dead", fsm, this));
        fsm.AddState(bossReadyState = new FinalBossReadyState("Ready", fsm, this));
        fsm.AddState(bossHurtState = new FinalBossHurtState("Hurt", fsm, this));
        fsm.AddState(bossDashState = new FinalBossDashState("Dash", fsm, this));

        fsm.AddState(fireBossState = new FinalBossFireBossState("FireBossDragonLine", fsm, this));
        fsm.AddState(airBossState = new FinalBossAirBossState("AirBossGaleBlast", fsm, this));
        fsm.AddState(earthBossState = new FinalBossEarthBossState("EarthBossRockThrow", fsm, this));
        fsm.AddState(lightningBossState = new FinalBossLightningBossState("LightningBossShockNet", fsm, this));
        fsm.AddState(waterBossState = new FinalBossWaterBossState("IceBossAquaBeam", fsm, this));

        fsm.AddState(fireAtkState = new FinalBossFireAttackState("FinalBossFireAttack", fsm, this));
        fsm.AddState(airAtkState = new FinalBossAirAttackState("FinalBossAirAttack", fsm, this));
        fsm.AddState(earthAtkState = new FinalBossEarthAttackState("FinalBossEarthAttack", fsm, this));
        fsm.AddState(lightningAtkState = new FinalBossLightningAttackState("FinalBossLightningAttack", fsm, this));
        fsm.AddState(waterAtkState = new FinalBossWaterAttackState("FinalBossWaterAttack", fsm, this));

        fsm.AddState(idleShieldState = new FinalBossIdleShieldState("FinalBossIdleShield", fsm, this));
        fsm.AddState(chaosShieldState = new FinalBossChaosShieldState("FinalBossChaosShield", fsm, this));
        fsm.AddState(chaosWaveState = new FinalBossChaosWaveState("FinalBossChaosWave", fsm, this));
        fsm.AddState(chaosBeamState = new FinalBossChaosBeamState("FinalBossChaosBeam", fsm, this));
        fsm.AddState(chaosGrabState = new FinalBossChaosGrabState("FinalBossChaosGrab", fsm, this));
        fsm.AddState(chaosSummonState = new FinalBossChaosSummonState("FinalBossChaosSummon", fsm, this));
        fsm.AddState(chaosBallState = new FinalBossChaosBallState("FinalBossChaosBall", fsm, this));

        fsm.AddState(superScytheState = new FinalBossSuperScytheState("FinalBossSuperScythe", fsm, this));
        fsm.AddState(superLungeState = new FinalBossSuperLungeState("FinalBossSuperLunge", fsm, this));
        fsm.AddState(superCoilState = new FinalBossSuperCoilState("FinalBossSuperCoil", fsm, this));
        fsm.AddState(superBeamState = new FinalBossSuperBeamState("FinalBossSuperBeam", fsm, this));
        fsm.AddState(superSpearState = new FinalBossSuperSpearState("FinalBossSuperSpear", fsm, this));
        fsm.AddState(superClusterState = new FinalBossSuperClusterState("FinalBossSuperCluster", fsm, this));
        fsm.AddState(superEraserState = new FinalBossSuperEraserState("FinalBossSuperEraser", fsm, this));

        fsm.AddState(new FinalBossIntroState("Intro", fsm, this));
        fsm.AddState(new FinalBossOutroState("Outro", fsm, this));

        // Starts in Intro when transitionToIntro is set, otherwise in Idle. The previous state is
        // not Dead here, so the intro only plays the crossed-arms idle.
        fsm.ChangeState((transitionToIntro) ? "Intro" : fsm.defaultStateName, false);
    }

    /// <summary>
    /// stageCenter is fixed to the spawn origin. Post-hurt teleports, evade destinations and
    /// ultimate placements are all measured from it. InitAttackPatterns needs the state fields
    /// assigned in InitFSM.
    /// </summary>
    public override void Start()
    {
        base.Start();
        stageCenter = myOrigin;
        InitAttackPatterns();
    }

    /// <summary>
    /// Outside the chaos-pattern states and the borrowed fire and earth skills, the target is
    /// searched directly from the boss position. The range is rangeOverride when it is positive,
    /// else the current alert radius, and line-of-sight layers are used only when reqLOS is set.
    /// Inside those states the base lookup is used; the FinalBossChaos substring covers shield,
    /// wave, beam, grab, summon and ball.
    /// </summary>
    public override TargetInfo UpdateTargetInfo(float rangeOverride = -1f, bool reqLOS = false)
    {
        if (!(fsm.currentStateName.Contains("FinalBossChaos") || fsm.currentStateName == fireBossState.name || fsm.currentStateName == earthBossState.name))
        {
            closestTargetInfo = GetClosestTarget(targetGroup, transform.position,
            (rangeOverride > 0) ? rangeOverride : CurrentAlertRadius, onlyTargetPlayers, null, gameObject,
                reqLOS, reqLOS ? lineOfSightLayerMask : 0);
            return closestTargetInfo;
        }

        return base.UpdateTargetInfo(rangeOverride, reqLOS);
    }

    /// <summary>
    /// Central router, called when a state finishes. Chaos mode cycles between shields and
    /// patterns. Otherwise the boss steps through the shuffled combo one attack at a time, each
    /// behind a dash, then fires an ultimate, then opens a vulnerability window before starting
    /// over.
    /// </summary>
    public override void TransitionToNextState()
    {
        if (chaosMode)
        {
            // After a shield state, a chaos pattern other than the last one runs; after anything
            // else, including a pattern, the boss rests in the idle shield. The result is shield,
            // pattern, idle shield, pattern and so on.
            if (fsm.currentStateName == chaosShieldState.name || fsm.currentStateName == idleShieldState.name)
            {
                chaosIndex = (chaosIndex + Random.Range(1, chaosCount)) % chaosCount;
                fsm.ChangeState(chaosPatternList[chaosIndex].name, true);
            }
            else
            {
                fsm.ChangeState(idleShieldState.name, false);
            }
            return;
        }

        // With no target in range the boss returns to Idle, whose OnEnter routes on to Ready or
        // the chaos shield.
        if (UpdateTargetInfo() == null)
        {
            fsm.ChangeState(fsm.defaultStateName, false);
            return;
        }

        // Past the end of the combo. The first pass queues the ultimate; the second reshuffles the
        // pools and opens the vulnerability window.
        nextAttackIndex = attackIndex + 1;
        if (nextAttackIndex < 0 || nextAttackIndex >= attackIndexCurrentMax)
        {
            // In super mode the ultimate is always the eraser. If it is not ready, the flag is set
            // here so the branch below skips straight to the reset.
            if (superMode)
            {
                bossUltimateState = superEraserState;
                if (!bossUltimateState.UltIsReady)
                {
                    chaosFinisherUsed = true;
                }
            }

            // Reset: both pools are reshuffled and the hurt state is allowed, which also turns
            // evadeMode on. The range becomes -1, so the dash state keeps dashing to evade
            // whenever a target exists.
            if (chaosFinisherUsed)
            {
                chaosFinisherUsed = false;
                standardPatternList.Shuffle();
                superPatternList.Shuffle();
                AllowHurtState(true);
                nextSkillRange = -1f;

                // With an empty target list the boss idles instead. A null list still goes to the
                // dash.
                if (bossTargetList != null && bossTargetList.Count == 0)
                {
                    fsm.ChangeState(fsm.defaultStateName, false);
                }
                else
                {
                    fsm.ChangeState(bossDashState.name, true);
                }
            }
            else
            {
                // Outside super mode, a chaos pattern different from the last one becomes the
                // ultimate. queueUltimate is set on the chosen state before entering it.
                chaosFinisherUsed = true;
                if (!superMode)
                {
                    chaosIndex = (chaosIndex + Random.Range(1, chaosCount)) % chaosCount;
                    bossUltimateState = chaosPatternList[chaosIndex];
                }
                bossUltimateState.queueUltimate = true;
                fsm.ChangeState(bossUltimateState.name, true);
            }
            return;
        }

        // The hurt state is disallowed during the combo, which also turns evadeMode off and stops
        // the evade stopwatch.
        AllowHurtState(false);

        if (superMode)
        {
            // Super mode reads superPatternList directly, so attackIndexCurrentMax must not exceed
            // its six entries.
            nextAttackName = superPatternList[nextAttackIndex].name;
        }
        else
        {
            nextAttackName = standardPatternList[nextAttackIndex].name;
            // The final reachable slot is replaced by the borrowed boss skill. For example, with
            // attackIndexCurrentMax 5 and FinalBossWaterAttack in slot 4, the next state is
            // IceBossAquaBeam.
            if (nextAttackIndex == attackIndexCurrentMax - 1)
            {
                nextAttackName = bossSkillDict[nextAttackName];
            }
        }

        // The range is looked up under the final name, so borrowed skills use their own entries,
        // such as 50 for the dragon line.
        nextSkillRange = skillRangeDict.ContainsKey(nextAttackName) ? skillRangeDict[nextAttackName] : 8f;

        // Every attack goes through the dash state first. Only a call made while Dash is current
        // advances attackIndex and starts the attack, and the dash exits at once when the boss is
        // already within nextSkillRange.
        if (fsm.currentStateName != bossDashState.name)
        {
            fsm.ChangeState(bossDashState.name, true);
            return;
        }

        attackIndex++;
        fsm.ChangeState(nextAttackName, true);

        if (!superMode)
        {
            // Coloured particle burst for the element of the attack. The key exists for all ten
            // names that can be chosen outside super mode.
            EmitElement(skillEleDict[nextAttackName]);
        }
    }

    /// <summary>
    /// Opens (status true) or closes the window in which the boss can be staggered, and evadeMode
    /// follows the status. The evade window lasts the cooldown multiplier times 0.5 to 1 second in
    /// super mode, or 1.4 to 2 seconds otherwise, scaled by health and never below 0.25. At half
    /// health outside super mode with multiplier 1 this is Lerp(1.4, 2, 0.5) = 1.7 seconds.
    /// </summary>
    public override void AllowHurtState(bool status)
    {
        base.AllowHurtState(status);
        evadeMode = status;

        if (status)
        {
            if (superMode)
            {
                evadeStopwatch.SetDelay(Mathf.Max(0.25f, Mathf.Lerp(0.5f, 1f, health.HealthPercentage) * Enemy.SkillState.CooldownMultiStat.CurrentValue), true, true);
            }
            else
            {
                evadeStopwatch.SetDelay(Mathf.Max(0.25f, Mathf.Lerp(1.4f, 2f, health.HealthPercentage) * Enemy.SkillState.CooldownMultiStat.CurrentValue), true, true);
            }
        }
        else
        {
            // Closing the window stops the stopwatch, which the dash state reads as the end of
            // evading.
            evadeStopwatch.IsRunning = false;
        }

        // Visual cue that the armor has dropped, shown in the standard and super phases but not
        // during chaos mode or death.
        if (status && !chaosMode && !fsm.currentStateName.Contains("Dead"))
        {
            PoolManager.GetPoolItem<ParticleEffect>("ArmorDissipateEffect").Emit(15, transform.position);
            SetOutlineColor(Color.clear, Color.clear);
        }
    }

    /// <summary>
    /// Aim direction from the attack origin toward where the target is heading. The hurt box
    /// position is pushed along the target's velocity direction by min(trackVal, |distance - 1| /
    /// max(trackVal, 1)). With trackVal 3 and distance 7 the lead is min(3, 6 / 3) = 2 units.
    /// Returns the zero vector when the target info, its hurt box or its entity is missing.
    /// </summary>
    protected Vector2 GetTrackingVector(float trackVal = 3f)
    {
        UpdateTargetInfo();

        if (closestTargetInfo == null || closestTargetInfo.hurtBoxTransform == null || closestTargetInfo.entity == null)
        {
            return Vector2.zero;
        }

        return ((Vector2)(closestTargetInfo.hurtBoxPosition + (Vector3)closestTargetInfo.entity.rigidbody2D.velocity.normalized * Mathf.Min(trackVal, Mathf.Abs(closestTargetInfo.distance - 1f) / Mathf.Max(trackVal, 1f)) - attackOriginTrans.position)).normalized;
    }

    /// <summary>
    /// Switches the hurt and floor colliders between the shielded and normal shapes and points
    /// hurtBoxCollider at the active one. The shield state turns the shielded set on; the dead
    /// state restores the normal set.
    /// </summary>
    public void ToggleShieldHurtBox(bool enable = true)
    {
        if (enable)
        {
            normalHurtBoxCollider.enabled = false;
            shieldHurtBoxCollider.enabled = true;
            hurtBoxCollider = shieldHurtBoxCollider;
            normalFloorContactCollider.enabled = false;
            shieldFloorContactCollider.enabled = true;
        }
        else
        {
            normalHurtBoxCollider.enabled = true;
            shieldHurtBoxCollider.enabled = false;
            hurtBoxCollider = normalHurtBoxCollider;
            normalFloorContactCollider.enabled = true;
            shieldFloorContactCollider.enabled = false;
        }
    }

    /// <summary>
    /// Fills the three pools once InitFSM has created the states. Only the standard pool is
    /// shuffled here. The super pool keeps its listed order until the first finisher reshuffles it,
    /// and the chaos index starts at a random entry.
    /// </summary>
    void InitAttackPatterns()
    {
        standardPatternList = new List<BossSkillState>
        {
            fireAtkState,
            airAtkState,
            earthAtkState,
            lightningAtkState,
            waterAtkState
        };
        standardPatternList.Shuffle();

        chaosPatternList = new List<BossUltimateState>
        {
            chaosGrabState,
            chaosBallState,
            chaosWaveState,
            chaosBeamState,
            chaosSummonState
        };
        chaosCount = chaosPatternList.Count;
        chaosIndex = Random.Range(0, chaosCount);

        superPatternList = new List<BossSkillState>
        {
            superScytheState,
            superLungeState,
            superCoilState,
            superBeamState,
            superSpearState,
            superClusterState
        };
    }

    /// <summary>
    /// Runs as a coroutine on this MonoBehaviour, so it halts if the boss object is disabled or
    /// destroyed.
    /// </summary>
    void EmitElement(ElementType givenElement)
    {
        StartCoroutine(EmitElementParticles(givenElement));
    }

    /// <summary>
    /// Tints the emitter, bursts 50 particles, keeps it playing for 0.5 seconds, then stops it.
    /// </summary>
    IEnumerator EmitElementParticles(ElementType givenElement)
    {
        elementEmitter.startColor = eleColorDict[givenElement];
        elementEmitter.Emit(50);
        elementEmitter.Play();
        yield return waitForEmitDelay;
        elementEmitter.Stop();
    }

    /// <summary>
    /// Plays the opening and the changes between phases. Entered from Dead, it moves chaos mode
    /// into the standard phase, or the standard phase into super mode. It teleports the boss to
    /// stageOffset above stageCenter, refills health over healthStopwatch, and in super mode also
    /// runs the power-up sequence.
    /// </summary>
    public class FinalBossIntroState : BossIntroState
    {
        Vector2 portalPos;
        public FinalBoss parent;
        Health parentHealth;
        bool animFrameSkipped = false;
        bool standAnimPlayed = false;
        bool powerUpLoopPlayed = false;
        bool powerUpLoopDone = false;
        bool powerDownSFXPlayed = false;
        /// <summary>
        /// Portal destination, measured from stageCenter.
        /// </summary>
        static Vector2 stageOffset = Vector2.up * 0.5f;
        /// <summary>
        /// Duration of the visible health refill.
        /// </summary>
        ChaosQuickStopwatch healthStopwatch = new ChaosQuickStopwatch(1.5f);
        ChaosSwordSummon curSwordSummon;

        /// <summary>
        /// Override mods for maximum health. The values given here are replaced on entry by
        /// difficulty-based values before the mods are added.
        /// </summary>
        NumVarStatMod chaosHealthIncrease = new NumVarStatMod("FinalBossChaos", 1750f, 5, VarStatModType.Override, false);
        NumVarStatMod superHealthIncrease = new NumVarStatMod("FinalBossSuper", 3000f, 10, VarStatModType.Override, false);

        AudioSource superChargeSFX = null;

        public FinalBossIntroState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            parentHealth = parent.health;
        }

        public override void OnEnter()
        {
            // Reset so each entry replays the whole sequence.
            animFrameSkipped = false;
            standAnimPlayed = false;
            powerUpLoopPlayed = false;
            powerUpLoopDone = false;
            powerDownSFXPlayed = false;
            superChargeSFX = null;

            if (fsm.previousStateName == "Dead")
            {
                portalPos = parent.stageCenter + stageOffset;

                if (parent.chaosMode)
                {
                    parent.chaosMode = false;
                    // Standard-phase health is 1750 plus 100 per difficulty level, so difficulty 2
                    // gives 1950.
                    chaosHealthIncrease.modValue = 1750 + GameController.CurrentDifficulty * 100;
                    parentHealth.healthStat.AddMod(chaosHealthIncrease);

                    // Portal effects appear at the old and new positions, then the boss is moved.
                    SpawnPortal portal = PoolManager.GetPoolItem<SpawnPortal>();
                    portal.Spawn(parent.transform.position, SpawnPortal.enemyColor);
                    portal.Spawn(portalPos, SpawnPortal.enemyColor);

                    parent.transform.position = portalPos;
                    healthStopwatch.IsRunning = true;
                    parent.anim.Play("StandUpHoodless", -1, 0f);
                }
                else if (!parent.superMode)
                {
                    parent.superMode = true;
                    // Super-phase health is 2000 plus 100 per difficulty level, so difficulty 3
                    // gives 2300. This replaces the construction value before the mod is added.
                    superHealthIncrease.modValue = 2000 + GameController.CurrentDifficulty * 100;
                    parentHealth.healthStat.AddMod(superHealthIncrease);

                    SpawnPortal portal = PoolManager.GetPoolItem<SpawnPortal>();
                    portal.Spawn(parent.transform.position, SpawnPortal.enemyColor);
                    portal.Spawn(portalPos, SpawnPortal.enemyColor);

                    parent.transform.position = portalPos;
                    healthStopwatch.IsRunning = true;
                    parent.anim.Play("StandUp", -1, 0f);

                    // Six combo slots, matching superPatternList.
                    parent.attackIndexCurrentMax = 6;
                }
            }
            else
            {
                // First appearance rather than a post-death entry, so only the crossed-arms pose
                // is played.
                parent.anim.Play("IdleArmsCrossedHoodless", -1, 0f);
            }
        }

        /// <summary>
        /// Does nothing during the opening chaos phase. Health rises linearly from 0 to the
        /// modified maximum as healthStopwatch progresses, so 0.75 seconds into the 1.5-second
        /// refill it shows half.
        /// </summary>
        public override void Update()
        {
            if (!parent.chaosMode || parent.superMode)
            {
                parentHealth.healthStat.CurrentValue = Mathf.Lerp(0, parentHealth.healthStat.ModifiedValue, healthStopwatch.TimePercentage);

                if (!standAnimPlayed)
                {
                    // Skips one Update after the stand-up animation started before checking its
                    // progress, because Animator.Play takes effect on the next animator update.
                    if (!animFrameSkipped)
                    {
                        animFrameSkipped = true;
                        return;
                    }

                    // When the stand-up finishes, super mode spawns a motionless sword prop and
                    // starts the power-up with its looping charge sound. The standard phase only
                    // puts the hood on.
                    if (parent.anim.AnimPlayed(1.25f))
                    {
                        standAnimPlayed = true;

                        if (parent.superMode)
                        {
                            curSwordSummon = Globals.ChaosInst<ChaosSwordSummon>(ChaosSwordSummon.Prefab, null, parent.transform.position);
                            curSwordSummon.enabled = false;
                            curSwordSummon.anim.Play("PowerUpIdle", -1, 0);

                            parent.anim.Play("PowerUp", -1, 0f);
                            SoundManager.PlayAudio("ChaosOpen");
                            superChargeSFX = SoundManager.PlayAudio("ChaosBeamLoop");
                        }
                        else
                        {
                            parent.anim.Play("Hood", -1, 0f);
                        }
                    }
                }
                else if (parent.superMode)
                {
                    // Start of the power-up loop: camera shake, sword power-up, super material and
                    // aura, and the invulnerable outline.
                    if (!powerUpLoopPlayed && parent.anim.AnimPlayed(1f))
                    {
                        powerUpLoopPlayed = true;

                        CameraController.ShakeCamera(0.5f);
                        curSwordSummon.anim.Play("PowerUp");
                        parent.spriteRenderer.material = parent.superMaterial;
                        parent.superAuraObj.SetActive(true);

                        parent.anim.Play("PowerUpLoop", -1, 0f);
                        SoundManager.PlayAudio("PlayerOverdriveActivate");
                        SoundManager.PlayAudio("ChaosFormLong");
                        parent.SetInvulOutlineColor();
                    }
                    else if (!powerUpLoopDone)
                    {
                        if (!parent.anim.AnimPlayed(8f))
                        {
                            if (superChargeSFX != null)
                            {
                                if (!superChargeSFX.isPlaying)
                                {
                                    superChargeSFX = SoundManager.PlayAudio("ChaosBeamLoop");
                                }
                            }

                            if (!powerDownSFXPlayed)
                            {
                                if (parent.anim.AnimPlayed(6.5f))
                                {
                                    powerDownSFXPlayed = true;
                                    SoundManager.PlayAudio("ChaosWarble", 1f, false, 0.2f);
                                }
                            }
                        }
                        else
                        {
                            powerUpLoopDone = true;

                            if (superChargeSFX != null)
                            {
                                if (superChargeSFX.isPlaying)
                                {
                                    superChargeSFX.Stop();
                                    superChargeSFX = null;
                                }
                            }

                            parent.anim.Play("BackhandDown", -1, 0.2f);
                            SoundManager.PlayAudio("WindSlashBasic");
                            SoundManager.PlayAudio("SlashIntro");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Removes the sword prop, fills health to the maximum in case the refill had not finished,
        /// and marks the current ultimate as not ready. In super mode TransitionToNextState then
        /// skips the eraser while it stays not ready.
        /// </summary>
        public override void OnExit()
        {
            if (curSwordSummon != null)
            {
                GameObject.Destroy(curSwordSummon.gameObject);
            }

            parent.health.healthStat.CurrentValue = parent.health.healthStat.ModifiedValue;
            if (parent.bossUltimateState != null)
            {
                parent.bossUltimateState.UltIsReady = false;
            }
        }
    }

    /// <summary>
    /// Exit: plays the slide-down animation, a departure portal with random rotation and a teleport
    /// sound, then destroys the boss object in the same call.
    /// </summary>
    public class FinalBossOutroState : State<FinalBoss>
    {
        public FinalBoss parent;

        public FinalBossOutroState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            parent.anim.Play("SlideDown", -1, 0f);

            PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(parent.hurtBoxTransform.position, "Depart", 0, default(Vector2), 0.75f, 1f, new Vector3(0, 0, Random.Range(0f, 360f)));
            SoundManager.PlayAudioWithDistance("Teleport", (Vector2)parent.transform.position, null, 24f, 0.075f, 1f, false);

            if (parent.gameObject != null)
            {
                GameObject.Destroy(parent.gameObject);
            }
        }
    }

    /// <summary>
    /// Routes at once. In chaos mode the boss can be staggered and moves to the chaos shield;
    /// otherwise it is armored and moves to Ready.
    /// </summary>
    public class FinalBossIdleState : BossIdleState
    {
        public FinalBoss parent;

        public FinalBossIdleState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            if (parent.chaosMode)
            {
                parent.anim.Play("IdleArmsCrossedHoodless", -1, 0f);
                parent.AllowHurtState(true);
                fsm.ChangeState(parent.chaosShieldState.name, false);
            }
            else
            {
                parent.anim.Play("IdleArmsCrossed", -1, 0f);
                parent.AllowHurtState(false);
                fsm.ChangeState(parent.bossReadyState.name, false);
            }
        }
    }

    /// <summary>
    /// Pause before the next combo step. It shows a pose for the current phase, an armored or
    /// invulnerable outline, and up to effectMax chaos sparks around the attack origin.
    /// </summary>
    public class FinalBossReadyState : BossReadyState
    {
        public FinalBoss parent;
        /// <summary>
        /// Spark bookkeeping. The counter resets on entry, and each spark starts a 0.08 to 0.125
        /// second stopwatch before the next one may appear.
        /// </summary>
        int effectCounter = 0;

        int effectStopwatchID = -1;
        int effectMax = 5;
        float effectRange = 1.5f;

        string idleAnimStr = "IdleArmsCrossed";
        string hoodlessAnimStr = "IdleArmsCrossedHoodless";
        string powerUpLoopAnimStr = "PowerUpLoop";

        public FinalBossReadyState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            castingAnimName = idleAnimStr;
            idleAnimName = idleAnimStr;
        }

        public override void OnEnter()
        {
            if (parent.chaosMode)
            {
                castingAnimName = hoodlessAnimStr;
                idleAnimName = hoodlessAnimStr;
            }

            // Super mode keeps the power-up pose and shows the invulnerable outline while health
            // is invulnerable. The other phases use the idle pose and the armor outline.
            if (parent.superMode)
            {
                castingAnimName = powerUpLoopAnimStr;
                idleAnimName = powerUpLoopAnimStr;

                if (parent.health.invulnerable)
                {
                    parent.SetInvulOutlineColor();
                }
                else
                {
                    parent.SetOutlineColor(Enemy.armorCastColor, Enemy.armorCastColor2);
                }
            }
            else
            {
                castingAnimName = idleAnimStr;
                idleAnimName = idleAnimStr;
                parent.SetOutlineColor(Enemy.armorCastColor, Enemy.armorCastColor2);
            }

            // Disallows the hurt state and stops the evade stopwatch before the base entry runs.
            parent.AllowHurtState(false);
            base.OnEnter();
            effectCounter = 0;

            if (parent.superMode)
            {
                // In super mode the exit time is reset to the standard exit time.
                exitTime = StdExitTime;
            }
        }

        public override void Update()
        {
            base.Update();
            // Spawns one spark each time the previous spark's stopwatch has elapsed, until
            // effectMax (5) have played.
            if (effectCounter < effectMax && ChaosStopwatch.Check(effectStopwatchID))
            {
                effectCounter++;
                effectStopwatchID = ChaosStopwatch.Begin(Random.Range(0.08f, 0.125f));
                PlayEffect((Vector2)parent.attackOriginTrans.position + Random.insideUnitCircle * effectRange);
            }
        }

        /// <summary>
        /// Spawns a chaos burst of 5 to 7 pieces, two lightning particles and a crackle sound at
        /// the given point.
        /// </summary>
        void PlayEffect(Vector2 givenPosition)
        {
            ChaosBurst.Spawn(givenPosition, Random.Range(5, 8));
            PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(2, givenPosition);
            SoundManager.PlayWithDistAndSPR("ChaosLightningCrackle", givenPosition, 1f);
        }

        /// <summary>
        /// With no target, the exit timer restarts, so the boss stays in Ready instead of leaving.
        /// </summary>
        public override void ExitTransition()
        {
            if (parent.UpdateTargetInfo() != null)
            {
                base.ExitTransition();
            }
            else
            {
                exitStopwatchID = ChaosStopwatch.Begin(exitTime);
            }
        }

        public override int GetAttackPatternIndex()
        {
            return 0;
        }
    }

    /// <summary>
    /// Stagger state with durations tuned per phase. In chaos mode, recovery teleports the boss
    /// back to stageCenter and raises the shield again.
    /// </summary>
    public class FinalBossHurtState : BossHurtState
    {
        public FinalBoss parent;

        float calcDuration = 1f;
        bool superModeVarsSet = false;

        public FinalBossHurtState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        /// <summary>
        /// The base duration runs from 0.9 at difficulty value 0 to 0.7 at 1, times the multiplier,
        /// with a floor of 0.5; the maximum is twice that. At difficulty value 0.5 and multiplier 1
        /// this gives 0.8 seconds base and 1.6 seconds maximum.
        /// </summary>
        public override void SetHurtVars()
        {
            baseHurtDuration = Mathf.Max(0.5f, Mathf.Lerp(0.9f, 0.7f, parent.DifficultyValue) * BaseHurtDurationMultiplier.CurrentValue);
            maxHurtDuration = baseHurtDuration * 2f;
            stunOverrideValue = baseHurtDuration;
        }

        public override void OnEnter()
        {
            // On the first stagger in super mode, shorter durations are set once: 0.65 to 0.5 by
            // difficulty, at least 0.38. varsSet is raised along with the local flag. At
            // difficulty value 1 and multiplier 1 this gives 0.5 seconds base and 1 second
            // maximum.
            if (parent.superMode && !superModeVarsSet)
            {
                varsSet = true;
                superModeVarsSet = true;
                baseHurtDuration = Mathf.Max(0.38f, Mathf.Lerp(0.65f, 0.5f, parent.DifficultyValue) * BaseHurtDurationMultiplier.CurrentValue);
                maxHurtDuration = baseHurtDuration * 2f;
                stunOverrideValue = baseHurtDuration;
            }

            animName = parent.chaosMode ? "HurtHoodless" : "Hurt";
            parent.AllowKnockback(true);
            base.OnEnter();
        }

        /// <summary>
        /// Cleanup runs only when leaving for a non-Hurt state, so chained staggers keep their hit
        /// count. Afterwards the hurt state stays allowed in chaos mode and is disallowed in the
        /// other phases.
        /// </summary>
        public override void OnExit()
        {
            if (!parent.fsm.nextStateName.Contains("Hurt"))
            {
                hitCounter = 0;
                parent.AllowHurtState(parent.chaosMode);
                parent.AllowKnockback(false);
                if (stunEffect != null)
                {
                    stunEffect.Stop();
                    stunEffect = null;
                }
            }
        }

        /// <summary>
        /// Chaos mode: portals appear at both ends, the boss moves to stageCenter, switches to the
        /// shield, and its leftover knockback velocity is cleared.
        /// </summary>
        public override void ExitTransition()
        {
            if (parent.chaosMode)
            {
                SpawnPortal portal = PoolManager.GetPoolItem<SpawnPortal>();
                portal.Spawn(parent.transform.position, SpawnPortal.enemyColor);
                portal.Spawn(parent.stageCenter, SpawnPortal.enemyColor);

                parent.transform.position = parent.stageCenter;
                parent.fsm.ChangeState(parent.chaosShieldState.name, true);
                parent.rigidbody2D.velocity = Vector2.zero;
            }
            else
            {
                base.ExitTransition();
            }
        }

        /// <summary>
        /// On the first hit, chaos mode uses the maximum duration and the other phases use the
        /// base. Later hits count only when they do not come from a status effect, and each extends
        /// the stagger by durationIncreaseMultiplier × base / hitCounter on top of the remaining
        /// time, capped at the maximum. With multiplier 1, base 0.8, the third hit and 0.3 seconds
        /// left, that is 0.8 / 3 + 0.3 ≈ 0.57 seconds.
        /// </summary>
        public override void HandleDurationIncrease(bool first = false)
        {
            if (first)
            {
                hitCounter = 1;
                hurtStopwatchID = ChaosStopwatch.Begin(parent.chaosMode ? maxHurtDuration : baseHurtDuration);
            }
            else
            {
                if (lastAttackInfo != null && !lastAttackInfo.isStatusEffect)
                {
                    hitCounter++;
                }
                hurtStopwatchID = ChaosStopwatch.Begin(Mathf.Min(maxHurtDuration, (durationIncreaseMultiplier * baseHurtDuration) / hitCounter + ChaosStopwatch.GetRemainingTime(hurtStopwatchID)));
            }
        }
    }

    /// <summary>
    /// Handles both the final defeat and the deaths that only end a phase. It restores the normal
    /// colliders, makes the boss invulnerable and hides damage numbers. A phase-ending death
    /// rebuilds the boss-object container and kills summoned laser orbs; an Intro that follows Dead
    /// reads it as the previous state.
    /// </summary>
    public class FinalBossDeadState : BossDeadState
    {
        int bossPlatAmount = 25;
        public FinalBoss parent;

        public FinalBossDeadState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            parent.ToggleShieldHurtBox(false);
            parent.health.invulnerable = true;
            parent.health.showDamageNumbers = false;

            if (!parent.chaosMode)
            {
                // Final defeat applies when the super phase is unavailable or has already been
                // played.
                if (!parent.superModeAvailable || parent.superMode)
                {
                    base.OnEnter();
                    OnBossDefeat();
                }

                // Standard phase ending: death animation, a time freeze easing out, fresh boss
                // objects and dying orbs. When superModeAvailable is false this runs after the
                // final-defeat calls as well.
                if (!parent.superMode)
                {
                    parent.anim.Play("Dead", -1, 0f);
                    TimeScaleController.StandardFreezeIntoEaseOutTimeScale();

                    if (parent.bossObjects != null)
                    {
                        GameObject.Destroy(parent.bossObjects.gameObject);
                    }
                    parent.CreateBossObjects();

                    foreach (LaserOrb l in (parent.chaosSummonState as FinalBossChaosSummonState).orbList)
                    {
                        l.queueDead = true;
                    }
                }
            }
            else
            {
                parent.anim.Play("DeadHoodless", -1, 0f);
                TimeScaleController.StandardFreezeIntoEaseOutTimeScale();

                // The pooled fire-arc object is lifted out before the container is destroyed and
                // put back into the new one, so it survives the rebuild.
                GameObject fireArcObj = parent.GetBossPool<FireArc>(typeof(FireArc)).poolObj;
                fireArcObj.transform.SetParent(null);

                if (parent.bossObjects != null)
                {
                    GameObject.Destroy(parent.bossObjects.gameObject);
                }
                parent.CreateBossObjects();

                fireArcObj.transform.SetParent(parent.bossObjects);

                foreach (LaserOrb l in (parent.chaosSummonState as FinalBossChaosSummonState).orbList)
                {
                    l.queueDead = true;
                }
            }
        }

        /// <summary>
        /// Rewards: the chaos spells flag, the achievement, and 50 plat in boss rush or 25
        /// otherwise. In super mode it also turns off the aura, restores the normal outfit and
        /// saves.
        /// </summary>
        void OnBossDefeat()
        {
            GameDataManager.gameData.chaosSpellsAvailable = true;
            AchievementManager.UnlockAchievement(Achievement.DefeatFinalBoss);
            LootManager.DropPlat(parent.transform.position, Level.isBossRushMode ? 50 : 25);

            if (parent.superMode)
            {
                parent.superAuraObj.SetActive(false);
                Outfit.SetNormal();
                GameDataManager.Save(true);
            }
        }
    }

    /// <summary>
    /// Movement step before each attack and during the vulnerability window. Outside super mode it
    /// is a physical dash along targetVector. In super mode the boss vanishes and glides 6 units
    /// over 0.125 seconds. It chains into itself while the target is still beyond nextSkillRange,
    /// and in evade mode it heads for random points near stageCenter until evadeStopwatch ends.
    /// </summary>
    public class FinalBossDashState : BossSkillState
    {
        public FinalBoss parent;

        /// <summary>
        /// Restarted with SpellStartTime × 3.5 when entering from another state. Its progress is
        /// the lower bound for vectorWeight, so early dashes in a chain veer sideways more and
        /// later ones aim straighter.
        /// </summary>
        ChaosQuickStopwatch lockStopwatch = new ChaosQuickStopwatch(1.75f);
        Vector2 diffVector;
        float vectorWeight;
        /// <summary>
        /// Pause after landing: chaseDelay when chasing, or evadeDelay scaled by a random factor
        /// and the cooldown multiplier when evading.
        /// </summary>
        float chaseDelay = 0.0625f;
        float evadeDelay = 0.75f;
        bool dashComplete;
        int delayStopwatchID;
        BoolVarStatMod airborneStatMod;

        public FinalBossDashState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            playPowerUpAudio = false;
            useTargetHurtBox = false;

            // Marks the boss as airborne while a normal dash runs and while the super glide hides
            // it.
            airborneStatMod = new BoolVarStatMod(skillID, true, 5);
        }

        Vector2 currentPosition;
        Vector2 effectPosition;
        /// <summary>
        /// Length of the super-mode glide; its progress drives the Lerp in FixedUpdate.
        /// </summary>
        ChaosQuickStopwatch teleportStopwatch = new ChaosQuickStopwatch(0.125f);
        float teleLerpValue;
        Vector2 startPosition;
        Vector2 endPosition;
        bool finishedDashing = false;

        /// <summary>
        /// True while a target is known and farther than nextSkillRange. With nextSkillRange at -1,
        /// any known target qualifies.
        /// </summary>
        public bool UseDash
        {
            get { return (parent.closestTargetInfo != null && Vector2.Distance(parent.transform.position, parent.closestTargetInfo.position) > parent.nextSkillRange); }
        }

        public override void OnEnter()
        {
            disablePowerUpEffect = parent.superMode;

            if (UseDash)
            {
                usePowerUpEffect = !parent.evadeMode;
                base.OnEnter();

                currentPosition = parent.transform.position;
                if (parent.evadeMode)
                {
                    // Evade destination around stageCenter, with a wider second argument in super
                    // mode. A super-mode evade also clears the invulnerability that the eraser
                    // sets.
                    targetVector = (parent.stageCenter.Randomize(1f, parent.superMode ? 9f : 7f, 1f) - currentPosition).normalized;

                    if (parent.superMode)
                    {
                        parent.health.invulnerable = false;
                    }
                }
                else
                {
                    if (fsm.previousStateName != name)
                    {
                        lockStopwatch.SetDelay(parent.SpellStartTime * 3.5f, true, true);
                    }

                    // Blends targetVector with a perpendicular on a random side. With vectorWeight
                    // 0.5 and a unit perpendicular, the result is about 45 degrees off the target
                    // direction after normalizing.
                    vectorWeight = Random.Range(lockStopwatch.TimePercentage, 1f);
                    targetVector = (targetVector * vectorWeight + Globals.GetPerpendicular(targetVector, Globals.RandBool) * (1f - vectorWeight)).normalized;
                }

                if (parent.superMode)
                {
                    // Glide end point, 6 units along targetVector. The boss stays hidden and
                    // without colliders until FixedUpdate finishes the glide.
                    startPosition = currentPosition;
                    endPosition = startPosition + targetVector * 6f;

                    parent.movement.moveVector = targetVector;

                    SpawnTeleportEffect();
                    SoundManager.PlayAudioWithDistance("ChaosBeamStart", currentPosition, null, 24f, 0.2f, SoundManager.StandardPitchRange, false);
                    teleportStopwatch.IsRunning = true;

                    ToggleColliders(false);
                    finishedDashing = false;
                }
                else
                {
                    // Physical dash: dash effects play, and floor contact and fall prevention are
                    // switched off for its duration.
                    parent.movement.dashVector = targetVector;

                    PlayDashEffects(targetVector);
                    SetDashVars(true);
                }

                parent.FaceTarget(currentPosition + targetVector, parent.animFacingDirections, false);
                parent.anim.PlayDirectional("Dash" + parent.facingDirection);
            }
            else
            {
                // Already close enough, so the dash is skipped.
                ExitTransition();
            }
        }

        public override void Update()
        {
            // After the landing delay, evade mode returns to Ready once evadeStopwatch has
            // stopped. Otherwise the boss dashes again while still out of range, or hands back
            // through ExitTransition.
            if (ChaosStopwatch.Check(delayStopwatchID))
            {
                if (parent.superMode && !finishedDashing)
                {
                    return;
                }

                if (dashComplete)
                {
                    if (parent.evadeMode && !parent.evadeStopwatch.IsRunning)
                    {
                        fsm.ChangeState(parent.bossReadyState.name, true);
                    }
                    else if (UseDash)
                    {
                        fsm.ChangeState(name, true);
                    }
                    else
                    {
                        ExitTransition();
                    }
                }
            }
        }

        public override void FixedUpdate()
        {
            // Super glide: the boss moves along the line by stopwatch progress. At 1 it snaps to
            // the end, slides, picks the landing delay and reappears with colliders on.
            if (parent.superMode)
            {
                if (!finishedDashing)
                {
                    teleLerpValue = teleportStopwatch.TimePercentage;
                    if (teleLerpValue >= 1f)
                    {
                        finishedDashing = true;
                        dashComplete = true;

                        parent.rigidbody2D.MovePosition(endPosition);
                        parent.movement.MoveToMoveVector(12f);
                        parent.anim.PlayDirectional("Slide" + parent.facingDirection, -1, 0.3f);

                        if (parent.evadeMode)
                        {
                            // Super-mode evade landing delay is 0.75 × (0.625 to 0.75) × the
                            // cooldown multiplier, at least 0.125. With a factor of 0.7 and
                            // multiplier 1 this is 0.525 seconds.
                            delayStopwatchID = ChaosStopwatch.Begin(Mathf.Max(0.125f, evadeDelay * Random.Range(0.625f, 0.75f) * Enemy.SkillState.CooldownMultiStat.CurrentValue));
                        }
                        else
                        {
                            delayStopwatchID = ChaosStopwatch.Begin(0.04f);
                        }

                        SpawnTeleportEffect(false);
                        SoundManager.PlayAudioWithDistance("EnemyDead", (Vector2)parent.transform.position, null, 24f, 0.35f, Random.Range(1.1f, 1.2f), false);
                        ToggleColliders(true);
                    }
                    else
                    {
                        parent.rigidbody2D.MovePosition(Vector2.Lerp(startPosition, endPosition, teleLerpValue));
                    }
                }
            }
            else
            {
                if (dashComplete)
                {
                    return;
                }

                // The physical dash steps until DashToTarget reports completion.
                if (parent.movement.DashToTarget(null, false, false, false))
                {
                    dashComplete = true;
                    parent.anim.PlayDirectional("Slide" + parent.facingDirection);

                    if (parent.evadeMode)
                    {
                        // Evade landing delay is 0.75 × (1 to 1.5) × the cooldown multiplier, so
                        // 0.75 to 1.125 seconds at multiplier 1, and never below 0.125.
                        delayStopwatchID = ChaosStopwatch.Begin(Mathf.Max(0.125f, evadeDelay * Random.Range(1f, 1.5f) * Enemy.SkillState.CooldownMultiStat.CurrentValue));
                    }
                    else
                    {
                        delayStopwatchID = ChaosStopwatch.Begin(chaseDelay);
                    }
                }
            }
        }

        /// <summary>
        /// Ends movement and undoes the current mode's changes, so leaving mid-glide or mid-dash
        /// still brings back colliders, sprites and floor contact.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            parent.movement.EndMovement();

            if (parent.superMode)
            {
                ToggleColliders(true);
            }
            else
            {
                SetDashVars(false);
            }
        }

        /// <summary>
        /// True starts a dash: dashComplete becomes false, floor contact and the fall-prevention
        /// collider go off, and the airborne mod goes on. False reverses each of these.
        /// </summary>
        void SetDashVars(bool givenStatus)
        {
            dashComplete = !givenStatus;

            parent.ToggleFloorContact(!givenStatus);
            parent.TogglePreventFallCollider(!givenStatus);

            parent.airborneStat.Modify(airborneStatMod, givenStatus);
        }

        /// <summary>
        /// False hides the boss: the hurt box object, both sprites and floor contact are disabled
        /// and the airborne mod is applied. True restores them.
        /// </summary>
        void ToggleColliders(bool givenStatus)
        {
            parent.hurtBoxTransform.gameObject.SetActive(givenStatus);

            parent.airborneStat.Modify(airborneStatMod, !givenStatus);

            parent.spriteRenderer.enabled = givenStatus;
            parent.shadowSprite.enabled = givenStatus;
            parent.floorContact.SetActive(givenStatus);
        }

        /// <summary>
        /// Portal effect at the hurt box: Depart with a random rotation when vanishing, or Spawn
        /// plus a small chaos burst when reappearing.
        /// </summary>
        void SpawnTeleportEffect(bool givenStart = true)
        {
            effectPosition = parent.hurtBoxTransform.position;

            if (givenStart)
            {
                PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(effectPosition, "Depart", 0, default(Vector2), 1f, 1f, new Vector3(0, 0, Random.Range(0f, 360f)));
            }
            else
            {
                PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(effectPosition, "Spawn");
                ChaosBurst.Spawn(effectPosition, 3);
            }

            SoundManager.PlayAudioWithDistance("Teleport", effectPosition, null, 24f, 0.075f, 1f, false);
        }

        /// <summary>
        /// Plays the dash sound, an air burst along the dash and a 15-particle dust burst. The dust
        /// angle is measured from up to the dash vector with y flipped.
        /// </summary>
        public void PlayDashEffects(Vector2 givenVector)
        {
            SoundManager.PlayAudioWithDistance("StandardDash", (Vector2)parent.transform.position, null, 24f, -1f, 1f, false);

            PoolManager.GetPoolItem<DashAirBurst>().Burst(parent.hurtBoxTransform.position, givenVector, true);

            DustEmitter de = PoolManager.GetPoolItem<DustEmitter>();
            int givenNumber = 15;
            float givenAngle = Globals.Vector3AngleWithPivot(Vector3.up, Vector3.zero, new Vector3(givenVector.x, -givenVector.y, 0f));
            Vector3 givenPosition = parent.transform.position;

            de.EmitDirBurst(givenNumber, givenAngle, -1f, -1f, -1f, givenPosition);
        }
    }

    /// <summary>
    /// Earth boss rock throw, reused with forehand and backhand animations, a 0.5 active time and
    /// the final boss timings.
    /// </summary>
    public class FinalBossEarthBossState : EarthBoss.EarthBossRockThrowState
    {
        public FinalBoss parent;

        public FinalBossEarthBossState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;

            animOption0 = "Forehand";
            animOption1 = "Backhand";
            animActiveTime = 0.5f;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }
    }

    /// <summary>
    /// Fire boss dragon line with a fixed right-slide animation. After base entry, the exit time is
    /// cut to 90 percent.
    /// </summary>
    public class FinalBossFireBossState : FireBoss.FireBossDragonLineState
    {
        public FinalBoss parent;

        public FinalBossFireBossState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;

            slideAnimName = "SlideRight";
            slideAnimTime = 0;
            slideAnimDirectional = false;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            exitTime = StdExitTime * 0.9f;
        }
    }

    /// <summary>
    /// Ice boss aqua beam with two-hand casting poses. On exit, the barrier, if present, plays its
    /// beam animation.
    /// </summary>
    public class FinalBossWaterBossState : IceBoss.IceBossAquaBeamState
    {
        public FinalBoss parent;

        public FinalBossWaterBossState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override void OnExit()
        {
            if (parent.chaosBarrier != null)
            {
                parent.chaosBarrier.anim.Play("Beam");
            }
            base.OnExit();
        }

        /// <summary>
        /// Once the base execution's lerpValue reaches 0.9, the finishing cast pose plays.
        /// </summary>
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            if (lerpValue >= 0.9f)
            {
                PlayAnim(1f);
            }
        }

        /// <summary>
        /// Adds the boss's own pose at the 0.5 (loop) and 1 (finish) times on top of the base
        /// animation.
        /// </summary>
        public override void PlayAnim(float givenTime = 0)
        {
            base.PlayAnim(givenTime);
            if (givenTime == 0.5f)
            {
                parent.anim.PlayDirectional("TwoHandSplitCastLoop" + parent.facingDirection);
            }
            else if (givenTime == 1f)
            {
                parent.anim.PlayDirectional("TwoHandSplitCast" + parent.facingDirection, -1, 0.5f);
            }
        }
    }

    /// <summary>
    /// Replaces the lightning boss shock net. Five orbs are thrown from the boss to points on a
    /// radius-5 circle around the target, linked into a star and to the center.
    /// </summary>
    public class FinalBossLightningBossState : BossSkillState
    {
        /// <summary>
        /// Layout: pointCount points are taken from pointCount × randomMultiplier = 25 circle
        /// slots, and pointOffset 3 links each orb to the point three ahead.
        /// </summary>
        int pointCount = 5;
        int pointOffset = 3;
        float pointRange = 5f;
        int randomMultiplier = 5;

        int randomSeed = 0;
        Vector2 targetLocation;
        Vector2 nextPosition;
        public FinalBoss parent;

        List<ShockNetOrb> snList = new List<ShockNetOrb>();

        public FinalBossLightningBossState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            snList.Clear();

            // Without target info, the skill ends right after base entry.
            if (parent.closestTargetInfo == null)
            {
                ExitTransition();
                return;
            }

            // Windup and exit are both lengthened to 1.5 times the standard.
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.5f);
            exitTime = StdExitTime * 1.5f;
            // Rotates the whole pattern by a random 0 to 4 slots.
            randomSeed = Random.Range(0, pointCount);
            targetLocation = parent.closestTargetInfo.position + Vector3.up;

            SoundManager.PlayAudioWithDistance("StandardThrow", (Vector2)parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);

            // Each orb lands one unit below its point and targets the next point, the point three
            // ahead and the target location. With 5 points, orb 0 links to points 1 and 3 and to
            // the center.
            for (int i = 0; i < pointCount; i++)
            {
                CreateShockNetOrb(GetCalculatedPosition(i) + Vector2.down);
                snList[i].targetLocList.Add(GetCalculatedPosition((i + 1) % pointCount));
                snList[i].targetLocList.Add(GetCalculatedPosition((i + pointOffset) % pointCount));
                snList[i].targetLocList.Add(targetLocation);
            }

            parent.FaceTarget(targetLocation, parent.animFacingDirections, false);
            parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0.25f);
        }

        void CreateShockNetOrb(Vector2 givenPosition)
        {
            ShockNetOrb sn = this.ChaosInst<ShockNetOrb>(ShockNetOrb.Prefab, parent.transform.position);
            sn.SetSkillVars(parent.skillCategory, skillID);
            sn.targetPosition = givenPosition;
            sn.initDelay = 0.25f;
            sn.attackDelay = 0.25f;
            snList.Add(sn);
        }

        /// <summary>
        /// Uses slot givenPosition × 5 + randomSeed out of 25, scaled by 5 around targetLocation.
        /// Seed 2 gives slots 2, 7, 12, 17 and 22.
        /// </summary>
        Vector2 GetCalculatedPosition(int givenPosition)
        {
            return targetLocation + (pointRange * Globals.GetCirclePositionVector(pointCount * randomMultiplier, (givenPosition * randomMultiplier) + randomSeed));
        }
    }

    /// <summary>
    /// Air boss gale blast without its dash animation, using forehand for the windup and backhand
    /// for the execution.
    /// </summary>
    public class FinalBossAirBossState : AirBoss.AirBossGaleBlastState
    {
        public FinalBoss parent;

        public FinalBossAirBossState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override void PlayDashAnim()
        {
            return;
        }

        public override void PlayWindupAnim()
        {
            parent.anim.PlayDirectional("Forehand" + parent.facingDirection, -1, 0.5f);
        }

        public override void PlayExecuteAnim()
        {
            parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0.5f);
        }
    }

    /// <summary>
    /// One fire blast at the attack origin, scaled by 1.25 and knocking back along targetVector,
    /// after a windup of 0.7 × SpellStartTime.
    /// </summary>
    public class FinalBossFireAttackState : BossSkillState
    {
        public FinalBoss parent;

        FireBlast currentFB;

        public FinalBossFireAttackState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();

            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 0.7f);
            parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0f);
        }

        /// <summary>
        /// Holds the first frame of the backhand during the windup.
        /// </summary>
        public override void WindupUpdate()
        {
            base.WindupUpdate();
            parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0f);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0.5f);
            CreateFireBlast();

            CameraController.ShakeCamera(0.75f);
        }

        void CreateFireBlast()
        {
            currentFB = this.ChaosInst<FireBlast>(FireBlast.Prefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(targetVector));
            currentFB.attack.SetAttackInfo(parent.skillCategory, skillID);
            currentFB.attack.knockbackOverwriteVector = targetVector;

            currentFB.transform.localScale = Vector3.one * 1.25f;
            currentFB.Blast();
        }
    }

    /// <summary>
    /// Three-slash combo. Each slash lunges the boss 20 forward, alternates forehand and backhand,
    /// and spawns a wind slash attached to the attack origin plus a short-lived projectile.
    /// </summary>
    public class FinalBossAirAttackState : BossSkillState
    {
        public FinalBoss parent;

        GameObject windSlashPrefab;
        GameObject projectilePrefab;
        MeleeAttackObject currentWS;
        Projectile currentProj;
        int maxComboCount = 3;
        float comboInterval = 0.1875f;
        int comboCount;
        float attackScale = 1.5f;
        string animName = "Forehand";
        bool finalHit = false;

        public FinalBossAirAttackState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            windSlashPrefab = ChaosBundle.Get("Assets/Prefabs/PlayerSkills/WindSlashBasic.prefab");
            projectilePrefab = WindSlashProjectile.Prefab;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            windupTime = StdWindupTime * 0.7f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            comboCount = 0;

            animName = "Forehand";
            parent.anim.PlayDirectional(animName + parent.facingDirection, -1, 0f);
        }

        /// <summary>
        /// After a quarter of the windup, the current pose freezes at frame 0.
        /// </summary>
        public override void WindupUpdate()
        {
            base.WindupUpdate();
            if (ChaosStopwatch.GetTimePercentage(windupStopwatchID) > 0.25f)
            {
                parent.anim.PlayDirectional(animName + parent.facingDirection, -1, 0f);
            }
        }

        /// <summary>
        /// Before the third slash, the windup stopwatch is re-armed with comboInterval so the next
        /// slash follows. The third slash calls base.ExecuteSkill.
        /// </summary>
        public override void ExecuteSkill()
        {
            parent.movement.moveVector = targetVector;
            parent.movement.MoveToMoveVector(20f);
            CameraController.ShakeCamera(0.3f);

            comboCount++;
            finalHit = comboCount >= maxComboCount;

            parent.anim.PlayDirectional(animName + parent.facingDirection, -1, 0.5f);
            animName = (animName == "Forehand") ? "Backhand" : "Forehand";

            CreateWindSlash();
            if (finalHit)
            {
                base.ExecuteSkill();
            }
            else
            {
                windupStopwatchID = ChaosStopwatch.Begin(comboInterval);
            }
        }

        /// <summary>
        /// Detaches the last slash so it stays behind when the boss moves on.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            if (currentWS != null)
            {
                currentWS.transform.SetParent(parent.bossObjects);
            }
        }

        /// <summary>
        /// Detaches the previous slash before creating a new one attached to the attack origin. The
        /// slash uses attack level comboCount and the projectile comboCount + 1; the projectile
        /// flies 0.125 seconds and wins collisions.
        /// </summary>
        void CreateWindSlash()
        {
            if (currentWS != null)
            {
                currentWS.transform.SetParent(parent.bossObjects);
            }

            currentWS = this.ChaosInst<MeleeAttackObject>(windSlashPrefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(targetVector), parent.attackOriginTrans);
            currentWS.attack.SetAttackInfo(parent.skillCategory, skillID, comboCount);
            currentWS.attack.knockbackOverwriteVector = targetVector;
            currentWS.transform.localScale = Vector3.one * attackScale;

            SoundManager.PlayAudioWithDistance("WindSlashBasic", (Vector2)currentWS.transform.position, null, 24f, -1f, 1f, false);

            currentProj = this.ChaosInst<Projectile>(projectilePrefab, currentWS.transform.position, Globals.GetRotationQuaternion(targetVector));
            currentProj.parentObject = parent.gameObject;
            currentProj.parentEntity = parent;
            currentProj.moveVector = targetVector;
            currentProj.attackBox.SetAttackInfo(parent.skillCategory, skillID, comboCount + 1);
            currentProj.flyTime = 0.125f;
            currentProj.alwaysWinCollision = true;
        }
    }

    /// <summary>
    /// Ground slam with a charged shock nova whose cast time equals the windup (1.25 × standard).
    /// The exit time is doubled.
    /// </summary>
    public class FinalBossLightningAttackState : BossSkillState
    {
        public FinalBoss parent;

        ShockNova currentSN;

        public FinalBossLightningAttackState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            windupTime = StdWindupTime * 1.25f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            exitTime = StdExitTime * 2f;
            CreateShockNova();

            parent.anim.Play("GroundSlamDown", -1, 0f);
        }

        public override void WindupUpdate()
        {
            base.WindupUpdate();
            parent.anim.Play("GroundSlamDown", -1, 0f);
        }

        /// <summary>
        /// Detonates the nova once. OnExit stops it if the state ends before that.
        /// </summary>
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            CameraController.ShakeCamera(0.7f);

            if (currentSN != null)
            {
                parent.anim.Play("GroundSlamDown", -1, 0.5f);
                currentSN.Detonate();
                currentSN = null;
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            if (currentSN != null)
            {
                currentSN.StopNova();
                currentSN = null;
            }
        }

        void CreateShockNova()
        {
            currentSN = this.ChaosInst<ShockNova>(ShockNova.Prefab, parent.transform.position);
            currentSN.attack.SetAttackInfo(parent.skillCategory, skillID);
            currentSN.maxCharge = 5;
            currentSN.currentCharge = 5;
            currentSN.castTime = windupTime;
            currentSN.castColor = CastingCircle.enemyColor;
            currentSN.isEmpowered = true;
        }
    }

    /// <summary>
    /// Ground slam that sends three dragon stomps along targetVector: one 0.5 ahead and two 1.25 to
    /// each side.
    /// </summary>
    public class FinalBossEarthAttackState : BossSkillState
    {
        public FinalBoss parent;

        Vector2 currentPosition;
        Vector2 perpendVector;
        DragonStomp currentDS;

        public FinalBossEarthAttackState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;

            useTargetHurtBox = false;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 0.5f);
            parent.anim.PlayDirectional("GroundSlamDown", -1, 0f);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            parent.anim.PlayDirectional("GroundSlamDown", -1, 0.5f);

            CameraController.ShakeCamera(0.35f);

            currentPosition = parent.transform.position;
            perpendVector = Globals.GetPerpendicular(targetVector, true) * 1.25f;

            CreateDragonStomp(currentPosition + targetVector * 0.5f);
            CreateDragonStomp(currentPosition + perpendVector);
            CreateDragonStomp(currentPosition - perpendVector);
        }

        /// <summary>
        /// Each stomp spawns up to 12 waves, one every 0.05 seconds.
        /// </summary>
        void CreateDragonStomp(Vector2 givenPosition)
        {
            currentDS = this.ChaosInst<DragonStomp>(DragonStomp.Prefab, givenPosition);
            currentDS.SetSkillData(parent.skillCategory, skillID);
            currentDS.moveVector = targetVector;
            currentDS.wavePoolSize = 12;
            currentDS.maxWaveCount = 12;
            currentDS.spawnRate = 0.05f;
        }
    }

    /// <summary>
    /// Fan of five frost projectiles fired 0.025 seconds apart after a windup of half the standard.
    /// </summary>
    public class FinalBossWaterAttackState : BossSkillState
    {
        public FinalBoss parent;

        int totalPosCount = 24;
        int projectileCount = 5;
        int halfCount;
        float shotInterval = 0.025f;
        int shotCounter;
        int shotStopwatchID;
        bool shotStarted;
        bool shotFinished;
        List<Vector2> targetVecList = new List<Vector2>();
        FrostFanProjectile currentFP;

        public FinalBossWaterAttackState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 0.5f);

            targetVecList.Clear();
            // halfCount is (int)(5 × 0.5) = 2, so indices 2, 1, 0, -1 and -2 of 24 circle
            // positions around targetVector are stored.
            halfCount = (int)(projectileCount * 0.5f);
            for (int i = halfCount; i >= -halfCount; i--)
            {
                targetVecList.Add(Globals.GetRotatedCircleVector(totalPosCount, i, targetVector));
            }

            shotStarted = false;
            shotFinished = false;
            shotCounter = 0;

            if (parent.facingDirection == FacingDirection.Left)
            {
                parent.anim.PlayDirectional("Forehand" + parent.facingDirection, -1, 0f);
            }
            else
            {
                parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0f);
            }
        }

        /// <summary>
        /// The first call starts the shot stopwatch with no delay, shotInterval and projectileCount
        /// intervals. FixedUpdate fires the shots, and base.ExecuteSkill runs only after it sets
        /// shotFinished.
        /// </summary>
        public override void ExecuteSkill()
        {
            if (!shotStarted)
            {
                CameraController.ShakeCamera(0.5f);

                if (parent.facingDirection == FacingDirection.Left)
                {
                    parent.anim.PlayDirectional("Forehand" + parent.facingDirection, -1, 0.5f);
                }
                else
                {
                    parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0.5f);
                }

                shotStarted = true;
                shotStopwatchID = ChaosStopwatch.Begin(0f, true, shotInterval, projectileCount);
                SoundManager.PlayWithDistAndSPR("IceDash", parent.transform.position);
            }

            if (shotFinished)
            {
                base.ExecuteSkill();
            }
        }

        public override void FixedUpdate()
        {
            if (!shotStarted || shotFinished)
            {
                return;
            }

            // Each Ready interval fires the next stored direction, and Done ends the volley. The
            // projectiles pass through hits and fly four times longer than usual.
            switch (ChaosStopwatch.CheckInterval(shotStopwatchID, true))
            {
                case StopwatchState.Running:

                    break;
                case StopwatchState.Ready:

                    targetVector = targetVecList[shotCounter];
                    currentFP = this.ChaosInst<FrostFanProjectile>(FrostFanProjectile.Prefab, (Vector2)parent.attackOriginTrans.position + targetVector, Globals.GetRotationQuaternion(targetVector));
                    currentFP.disableOnHit = false;
                    currentFP.flyTime = currentFP.flyTime * 4f;
                    currentFP.moveVector = targetVector;
                    currentFP.attackBox.SetAttackInfo(parent.skillCategory, skillID);
                    currentFP.attackBox.knockbackOverwriteVector = targetVector;
                    shotCounter++;
                    SoundManager.PlayAudioWithDistance("StandardThrow", (Vector2)currentFP.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);

                    break;
                case StopwatchState.Done:

                    shotFinished = true;

                    break;
            }
        }
    }

    /// <summary>
    /// Rest between chaos patterns in the hoodless idle. Its exit time is set to three times
    /// SpellExitTime in the constructor, and it waits while no target is found.
    /// </summary>
    public class FinalBossIdleShieldState : BossSkillState
    {
        public FinalBoss parent;

        public FinalBossIdleShieldState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            disablePowerUpEffect = true;
            exitTime = parent.SpellExitTime * 3f;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.anim.Play("IdleArmsCrossedHoodless", -1, 0);
        }

        public override void ExitTransition()
        {
            if (parent.UpdateTargetInfo() != null)
            {
                base.ExitTransition();
            }
            else
            {
                exitStopwatchID = ChaosStopwatch.Begin(exitTime);
            }
        }
    }

    /// <summary>
    /// Raises the chaos shield: adds the shield mod to the boss's shield stat and turns off
    /// knockback. On execution it creates the barrier and switches to the shield hurt box.
    /// </summary>
    public class FinalBossChaosShieldState : BossSkillState
    {
        public FinalBoss parent;

        /// <summary>
        /// 300 shield, doubled to 600 in coop; read when the constructor creates the default mod.
        /// </summary>
        int shieldValue = 300;

        NumVarStatMod defaultShieldMod;
        NumVarStatMod shieldMod;
        bool shieldAnimPlayed = false;

        public FinalBossChaosShieldState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            disablePowerUpEffect = true;
            if (GameController.coopOn)
            {
                shieldValue *= 2;
            }

            SetShieldMod();
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        /// <summary>
        /// Null falls back to the default mod, which is created only once. Passing another mod
        /// replaces it for later entries.
        /// </summary>
        public void SetShieldMod(NumVarStatMod newMod = null)
        {
            if (newMod == null)
            {
                if (defaultShieldMod == null)
                {
                    defaultShieldMod = new NumVarStatMod("FinalBossShield", shieldValue, 10, VarStatModType.Additive, true);
                }
                shieldMod = defaultShieldMod;
            }
            else
            {
                shieldMod = newMod;
            }
        }

        public override void OnEnter()
        {
            shieldAnimPlayed = false;
            base.OnEnter();

            parent.anim.Play("ShieldHoodless", -1, 0f);

            exitTime = StdExitTime;
            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);

            parent.AllowKnockback(false);
            parent.health.shieldStat.AddMod(shieldMod);
        }

        public override void WindupUpdate()
        {
            if (shieldAnimPlayed)
            {
                return;
            }

            // Frame 0 is held until 85 percent of the windup, then the animation jumps to 0.3625
            // once and is left to play.
            if (ChaosStopwatch.GetTimePercentage(windupStopwatchID) > 0.85f)
            {
                parent.anim.Play("ShieldHoodless", -1, 0.3625f);
                shieldAnimPlayed = true;
                return;
            }
            parent.anim.Play("ShieldHoodless", -1, 0f);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // The barrier stays referenced on the boss so the chaos pattern states can animate it.
            parent.chaosBarrier = this.ChaosInst<ChaosBarrier>(ChaosBarrier.Prefab, parent.transform.position);
            parent.chaosBarrier.Initialize(parent.transform, parent.health, parent);
            parent.ToggleShieldHurtBox(true);
        }
    }

    /// <summary>
    /// Chaos wave: a single wave from the boss, or, as an ultimate, three waves starting far behind
    /// stageCenter and moving toward the target's side.
    /// </summary>
    public class FinalBossChaosWaveState : BossUltimateState
    {
        public FinalBoss parent;

        ChaosWave currentCW;
        Vector2 ultSpawnLocation;
        Vector2 ultPerpendVector;
        Vector2 ultOffsetVector;
        float ultSpawnRange = 12f;
        float ultOffsetValue = 2.75f;

        public FinalBossChaosWaveState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            useTargetHurtBox = false;
            spellCastColor = Enemy.armorCastColor;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override void OnEnter()
        {
            disablePowerUpEffect = parent.chaosMode;

            base.OnEnter();

            PlayAnim();

            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            // The ultimate's recovery is 3.75 times the standard.
            exitTime = StdExitTime * ((isUltimate) ? 3.75f : 1f);
        }

        /// <summary>
        /// Replays the windup pose every frame but leaves the barrier animation alone.
        /// </summary>
        public override void WindupUpdate()
        {
            PlayAnim(true, true);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            PlayAnim(false);

            CameraController.ShakeCamera(1f);

            DustEmitter de = PoolManager.GetPoolItem<DustEmitter>();
            int givenNumber = 60;
            float givenForce = 1f;
            Vector3 givenPosition = parent.transform.position;

            de.EmitCircle(givenNumber, givenForce, -1f, -1f, givenPosition);

            // Ultimate placement example: with stageCenter at (0, 0) and the target at (4, 3),
            // targetVector is (0.8, 0.6) and the first wave starts at (-9.6, -7.2). The other two
            // start 1.625 farther back and 2.75 to each side.
            if (isUltimate)
            {
                if (parent.closestTargetInfo != null)
                {
                    targetVector = ((Vector2)parent.closestTargetInfo.position - parent.stageCenter).normalized;

                    ultPerpendVector = Globals.GetPerpendicular(targetVector, true) * ultOffsetValue;
                    ultSpawnLocation = parent.stageCenter - targetVector * ultSpawnRange;

                    CreateChaosWave(ultSpawnLocation);

                    ultSpawnLocation -= targetVector * 1.625f;
                    CreateChaosWave(ultSpawnLocation + ultPerpendVector);
                    CreateChaosWave(ultSpawnLocation - ultPerpendVector);
                }
            }
            else
            {
                CreateChaosWave(parent.transform.position);
            }
        }

        void PlayAnim(bool windup = true, bool skipBarrierAnim = false)
        {
            float givenTime = (windup ? 0 : 0.5f);
            if (!skipBarrierAnim && parent.chaosBarrier != null)
            {
                parent.chaosBarrier.anim.Play((windup ? "PillarWindup" : "Pillar") , -1, givenTime);
            }

            if (isUltimate)
            {
                parent.anim.Play("GroundSlamDown", -1, givenTime);
            }
        }

        /// <summary>
        /// Each wave becomes ready after 1.5 × windup and uses the shared chaos hit timing. The
        /// ultimate halves its spawn rate.
        /// </summary>
        void CreateChaosWave(Vector2 givenPosition)
        {
            currentCW = this.ChaosInst<ChaosWave>(ChaosWave.Prefab, givenPosition);
            currentCW.SetSkillData(parent.skillCategory, skillID);
            currentCW.moveVector = targetVector;
            currentCW.readyTime = windupTime * 1.5f;
            currentCW.attackDuration = parent.chaosAtkDuration;
            currentCW.hitInterval = parent.chaosAtkInterval;
            currentCW.maxHitCount = parent.chaosAtkHitCount + 1;

            if (isUltimate)
            {
                currentCW.spawnRate = currentCW.spawnRate * 0.5f;
            }
        }
    }

    /// <summary>
    /// Chaos beam: three barrier beams, each re-aimed at its shot, or, as an ultimate, eight beams
    /// radiating from above stageCenter. A beam that hits a player stops all of them.
    /// </summary>
    public class FinalBossChaosBeamState : BossUltimateState
    {
        public FinalBoss parent;

        Vector2 currentPosition;
        ChaosBeamOrb currentCB;
        int shotStopwatchID;
        int shotCount = 3;
        int ultShotCount = 8;
        List<ChaosBeamOrb> cbList = new List<ChaosBeamOrb>();
        Vector2 ultVector;
        bool beamStopped = false;

        public FinalBossChaosBeamState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            spellCastColor = Enemy.armorCastColor;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override void OnEnter()
        {
            disablePowerUpEffect = parent.chaosMode;

            currentPosition = parent.attackOriginTrans.position;

            base.OnEnter();

            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            // Exit is 3.5 times the standard for the ultimate and 1.75 otherwise. Shots start
            // after the windup and repeat every windupTime, three times.
            exitTime = StdExitTime * ((isUltimate) ? 3.5f : 1.75f);
            shotStopwatchID = ChaosStopwatch.Begin(windupTime, true, windupTime, shotCount);

            cbList.Clear();
            beamStopped = false;
            PlayAnim();
        }

        public override void WindupUpdate()
        {
            PlayAnim(true, true);
        }

        public override void ExecuteSkill()
        {
            PlayAnim(false);

            // The ultimate fires all eight beams at once, the first aimed from stageCenter toward
            // the target's hurt box.
            if (isUltimate)
            {
                base.ExecuteSkill();

                if (parent.closestTargetInfo != null)
                {
                    currentPosition = parent.stageCenter + Vector2.up;
                    targetVector = ((Vector2)parent.closestTargetInfo.hurtBoxTransform.position - parent.stageCenter).normalized;
                    for (int i = 0; i < ultShotCount; i++)
                    {
                        ultVector = Globals.GetRotatedCircleVector(ultShotCount, i, targetVector);
                        CreateChaosBeamOrb(currentPosition, ultVector);
                    }
                }
            }
            else
            {
                // The normal form fires only while a barrier exists, one beam per Ready interval,
                // and finishes on Done.
                if (parent.chaosBarrier != null)
                {
                    switch (ChaosStopwatch.CheckInterval(shotStopwatchID, true))
                    {
                        case StopwatchState.Running:

                            break;
                        case StopwatchState.Ready:

                            UpdateTargetVector(true);
                            CreateChaosBeamOrb(currentPosition + targetVector, targetVector);

                            break;
                        case StopwatchState.Done:

                            base.ExecuteSkill();

                            break;
                    }
                }
            }
        }

        void PlayAnim(bool windup = true, bool skipBarrierAnim = false)
        {
            float givenTime = (windup ? 0 : 0.5f);
            if (!skipBarrierAnim && parent.chaosBarrier != null)
            {
                parent.chaosBarrier.anim.Play((windup ? "BeamWindup" : "Beam"), -1, givenTime);
            }

            if (isUltimate)
            {
                parent.anim.Play("GroundSlamDown", -1, givenTime);
            }
        }

        /// <summary>
        /// Each beam aims after 1.25 × windup. Removing the handler before adding it keeps a single
        /// subscription. The ultimate beam lasts 1 second; the normal one uses the shared chaos
        /// duration.
        /// </summary>
        void CreateChaosBeamOrb(Vector2 givenPosition, Vector2 givenVector)
        {
            currentCB = this.ChaosInst<ChaosBeamOrb>(ChaosBeamOrb.Prefab, givenPosition);
            currentCB.SetSkillInfo(parent.skillCategory, skillID);
            currentCB.targetVector = givenVector;
            currentCB.targetTime = windupTime * 1.25f;
            currentCB.BeamHitHandler -= OnTargetHit;
            currentCB.BeamHitHandler += OnTargetHit;

            currentCB.attackDuration = (isUltimate) ? 1f : parent.chaosAtkDuration;
            currentCB.hitInterval = parent.chaosAtkInterval;
            currentCB.maxHitCount = parent.chaosAtkHitCount + 1;
            cbList.Add(currentCB);
        }

        /// <summary>
        /// Only a Player hit stops the beams.
        /// </summary>
        void OnTargetHit(Entity givenEntity)
        {
            if (!beamStopped && givenEntity != null)
            {
                if (givenEntity is Player)
                {
                    StopBeams();
                }
            }
        }

        /// <summary>
        /// Stops the shot stopwatch and every live beam, once.
        /// </summary>
        void StopBeams()
        {
            if (beamStopped)
            {
                return;
            }
            beamStopped = true;

            ChaosStopwatch.Stop(shotStopwatchID);
            foreach (ChaosBeamOrb c in cbList)
            {
                if (c != null)
                {
                    c.StopBeam();
                }
            }
        }
    }

    /// <summary>
    /// Chaos grab: a ring of eight coil orbs followed by a chaos storm, or, as an ultimate, five
    /// volleys of three coils at the target followed by a longer storm.
    /// </summary>
    public class FinalBossChaosGrabState : BossUltimateState
    {
        public FinalBoss parent;

        List<ChaosCoilOrb> coList = new List<ChaosCoilOrb>();

        ChaosCoilOrb currentCO;
        ChaosCircle currentCC;
        int totalPositions = 8;
        int stormStopwatchID;
        int ultShotCount = 5;
        float ultInterval = 0.25f;
        int ultStopwatchID;
        Vector2 ultVector;
        float ultSpreadVal = 0.25f;
        bool forehandAnim = false;
        bool coilCreated = false;
        bool stormCreated = false;
        bool coilAnimPlayed = false;

        public FinalBossChaosGrabState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            spellCastColor = Enemy.armorCastColor;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override void OnEnter()
        {
            disablePowerUpEffect = parent.chaosMode;
            base.OnEnter();

            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime * 1.25f);
            // The ultimate exit uses the standard time; the normal form exits after 0.1 seconds.
            exitTime = (isUltimate) ? StdExitTime : 0.1f;
            coList.Clear();

            coilCreated = false;
            stormCreated = false;
            forehandAnim = false;
            coilAnimPlayed = false;

            if (isUltimate)
            {
                // Five ultimate volleys 0.25 seconds apart, the first one after the windup.
                ultStopwatchID = ChaosStopwatch.Begin(windupTime, true, ultInterval, ultShotCount);
            }
            PlayAnim();
        }

        public override void WindupUpdate()
        {
            PlayAnim(true, true);
        }

        public override void ExecuteSkill()
        {
            // Step 1 creates the coils. Step 2 waits for the storm stopwatch and creates the
            // storm. Step 3 waits for the storm's attack to complete, then finishes.
            if (!coilCreated)
            {
                if (isUltimate)
                {
                    switch (ChaosStopwatch.CheckInterval(ultStopwatchID, true))
                    {
                        case StopwatchState.Running:

                            // Between volleys, the windup pose replays while more than 0.5 seconds
                            // remain on the stopwatch.
                            if (ChaosStopwatch.GetRemainingTime(ultStopwatchID) > 0.5f)
                            {
                                PlayAnim();
                            }

                            break;
                        case StopwatchState.Ready:

                            UpdateTargetVector(true);
                            if (parent.closestTargetInfo != null)
                            {
                                parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections, false);

                                // Three coils: one straight and two offset 0.25 perpendicular,
                                // normalized. The swing alternates between forehand and backhand.
                                ultVector = Globals.GetPerpendicular(targetVector, true) * ultSpreadVal;
                                CreateChaosCoilOrb(targetVector);
                                CreateChaosCoilOrb((targetVector + ultVector).normalized);
                                CreateChaosCoilOrb((targetVector - ultVector).normalized);

                                PlayAnim(false);
                                forehandAnim = !forehandAnim;
                            }

                            break;
                        case StopwatchState.Done:

                            coilCreated = true;
                            stormStopwatchID = ChaosStopwatch.Begin(0.25f);

                            break;
                    }
                }
                else
                {
                    // Normal form: coilCreated flips to true, the storm is scheduled 1.3 seconds
                    // out, and eight coils ring the boss starting from targetVector.
                    coilCreated = !coilCreated;
                    stormStopwatchID = ChaosStopwatch.Begin(1.3f);

                    for (int i = 0; i < totalPositions; i++)
                    {
                        CreateChaosCoilOrb(Globals.GetRotatedCircleVector(totalPositions, i, targetVector));
                    }
                }
                return;
            }

            if (!isUltimate)
            {
                // Plays the barrier coil animation once, when the first coil's mortal coil attack
                // has started.
                if (!coilAnimPlayed)
                {
                    if (coList != null && coList.Count > 0)
                    {
                        if (coList[0] != null)
                        {
                            if (coList[0].currentMC != null)
                            {
                                if (coList[0].currentMC.attackStarted)
                                {
                                    PlayAnim(false);
                                    coilAnimPlayed = true;
                                }
                            }
                        }
                    }
                }
            }

            if (!stormCreated)
            {
                if (ChaosStopwatch.Check(stormStopwatchID))
                {
                    stormCreated = true;
                    CreateChaosStorm();
                }
                return;
            }

            if (currentCC != null)
            {
                if (!currentCC.attackComplete)
                {
                    return;
                }
            }

            base.ExecuteSkill();
        }

        /// <summary>
        /// Stops every coil and the storm if the state ends early.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            StopCoils();

            if (currentCC != null)
            {
                currentCC.StopStorm();
            }
        }

        void PlayAnim(bool windup = true, bool skipBarrierAnim = false)
        {
            float givenTime = (windup ? 0 : 0.5f);
            if (!skipBarrierAnim && parent.chaosBarrier != null)
            {
                parent.chaosBarrier.anim.Play((windup ? "CoilWindup" : "Coil"), -1, givenTime);
            }

            if (isUltimate)
            {
                // The ultimate's execution swing starts at 0.3 instead of 0.5.
                if (givenTime == 0.5f)
                {
                    givenTime = 0.3f;
                }
                parent.anim.PlayDirectional((forehandAnim ? "Forehand" : "Backhand") + parent.facingDirection, -1, givenTime);
            }
        }

        /// <summary>
        /// Spawned at the attack origin plus givenVector. Only ultimate coils report hits to this
        /// state.
        /// </summary>
        void CreateChaosCoilOrb(Vector2 givenVector)
        {
            currentCO = this.ChaosInst<ChaosCoilOrb>(ChaosCoilOrb.Prefab, (Vector2)parent.attackOriginTrans.position + givenVector);
            currentCO.skillID = skillID;
            currentCO.skillCategory = parent.skillCategory;
            currentCO.parentObject = parent.attackOriginTrans.gameObject;
            currentCO.targetVector = givenVector;
            currentCO.targetTime = windupTime * 1.25f;
            if (isUltimate)
            {
                currentCO.chaosCoilHitHandlers += OnChaosCoilHit;
            }
            coList.Add(currentCO);
        }

        /// <summary>
        /// Storm at the attack origin at attack level 3, rising to 4. It lasts 2.25 seconds as an
        /// ultimate, or chaosAtkDuration + 0.25 otherwise.
        /// </summary>
        void CreateChaosStorm()
        {
            currentCC = this.ChaosInst<ChaosCircle>(ChaosCircle.Prefab, parent.attackOriginTrans.position);
            currentCC.attack.SetAttackInfo(parent.skillCategory, skillID, 3);
            currentCC.finalAttackLevel = 4;
            currentCC.attackDuration = (isUltimate) ? 2.25f : parent.chaosAtkDuration + 0.25f;
            currentCC.hitInterval = parent.chaosAtkInterval;
            currentCC.maxHitCount = parent.chaosAtkHitCount + 1;
        }

        /// <summary>
        /// A Player hit stops ultCooldownStopwatchID.
        /// </summary>
        void OnChaosCoilHit(Entity givenEnt)
        {
            if (givenEnt != null)
            {
                if (givenEnt is Player)
                {
                    ChaosStopwatch.Stop(ultCooldownStopwatchID);
                }
            }
        }

        void StopCoils()
        {
            foreach (ChaosCoilOrb c in coList)
            {
                if (c != null)
                {
                    c.chaosCoilHitHandlers -= OnChaosCoilHit;
                    c.StopCoil();
                }
            }
        }
    }

    /// <summary>
    /// Chaos ball: five balls fanned toward the target and released together, or, as an ultimate,
    /// five pairs fired at speed 30, 0.25 seconds apart. A Player hit by the ultimate cancels the
    /// rest.
    /// </summary>
    public class FinalBossChaosBallState : BossUltimateState
    {
        ChaosBall currentCB;

        List<ChaosBall> cbList = new List<ChaosBall>();

        public FinalBoss parent;

        float spawnRange = 1.5f;
        int halfCount;
        int totalSpread = 16;
        int totalCount = 5;

        int shotCount = 1;
        int shotStopwatchID;
        float shotInterval = 0.25f;

        float projectileSpeed = 12f;
        float ultProjectileSpeed = 30f;

        bool forehandAnim = false;

        Vector2 currentPosition;
        Vector2 offsetVector;
        Vector2 spawnPosition;

        public FinalBossChaosBallState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            spellCastColor = Enemy.armorCastColor;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override void OnEnter()
        {
            disablePowerUpEffect = parent.chaosMode;
            base.OnEnter();

            PlayAnim();

            forehandAnim = false;
            // Ultimate: 5 shots with a 1.25× windup. Normal: 1 shot with a 1.5× windup.
            if (isUltimate)
            {
                shotCount = 5;
                windupTime = StdWindupTime * 1.25f;
                exitTime = StdExitTime;
            }
            else
            {
                shotCount = 1;
                windupTime = StdWindupTime * 1.5f;
                exitTime = StdExitTime;
            }

            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            // The first release happens when the windup ends, then one every shotInterval.
            shotStopwatchID = ChaosStopwatch.Begin(windupTime, true, shotInterval, shotCount);

            cbList.Clear();
            CreateAllChaos(targetVector);
        }

        public override void WindupUpdate()
        {
            PlayAnim(true, true);
        }

        public override void ExecuteSkill()
        {
            switch (ChaosStopwatch.CheckInterval(shotStopwatchID, true))
            {
                case StopwatchState.Running:

                    break;
                // Releases the waiting balls, then prepares the next pair while intervals remain.
                case StopwatchState.Ready:

                    PlayAnim(false);
                    CameraController.ShakeCamera(0.75f);
                    UpdateTargetVector(true);
                    ReleaseAllChaos(isUltimate ? ultProjectileSpeed : projectileSpeed);
                    if (ChaosStopwatch.GetRemainingIntervals(shotStopwatchID) > 0)
                    {
                        CreateAllChaos(targetVector);
                    }

                    break;
                case StopwatchState.Done:

                    base.ExecuteSkill();

                    break;
            }
        }

        void PlayAnim(bool windup = true, bool skipBarrierAnim = false)
        {
            float givenTime = (windup ? 0 : 0.5f);
            if (!skipBarrierAnim && parent.chaosBarrier != null)
            {
                parent.chaosBarrier.anim.Play((windup ? "BallWindup" : "Ball"), -1, givenTime);
            }

            // Ultimate execution swings alternate and face the target; the windup holds the
            // backhand.
            if (isUltimate)
            {
                if (givenTime > 0)
                {
                    if (parent.closestTargetInfo != null)
                    {
                        parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections, false);
                    }
                    parent.anim.PlayDirectional(((forehandAnim ? "Forehand" : "Backhand")) + parent.facingDirection, -1, givenTime);
                    forehandAnim = !forehandAnim;
                }
                else
                {
                    parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, givenTime);
                }
            }
        }

        /// <summary>
        /// When WindupCheck is false, balls still waiting to be released are reset.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            if (!WindupCheck)
            {
                ResetAllChaos();
            }
        }

        void OnProjectileHit(Entity givenEnt)
        {
            if (givenEnt != null)
            {
                if (givenEnt is Player)
                {
                    ChaosStopwatch.Stop(shotStopwatchID);
                    ResetAllChaos();
                }
            }
        }

        /// <summary>
        /// Balls wait with zero speed and colliders off until ReleaseAllChaos.
        /// </summary>
        void CreateChaosBall(Vector2 givenPosition, Vector2 givenVector)
        {
            currentCB = this.ChaosInst<ChaosBall>(ChaosBall.Prefab, givenPosition);
            currentCB.attackBox.SetAttackInfo(parent.skillCategory, skillID);
            currentCB.attackBox.knockbackOverwriteVector = givenVector;
            currentCB.moveVector = givenVector;
            currentCB.moveSpeed = 0;
            currentCB.subProjCount = parent.chaosAtkHitCount;
            if (isUltimate)
            {
                currentCB.attackBox.entityCollisionEventHandlers += OnProjectileHit;
            }
            currentCB.EnableColliders(false);
            cbList.Add(currentCB);
        }

        /// <summary>
        /// Ultimate: two balls 1 unit ahead and 0.75 to each side. Normal: five balls at randomized
        /// spots near the origin, aimed along indices -2 to 2 of 16 circle positions around
        /// givenVector.
        /// </summary>
        void CreateAllChaos(Vector2 givenVector)
        {
            currentPosition = parent.attackOriginTrans.position;

            if (isUltimate)
            {
                offsetVector = Globals.GetPerpendicular(givenVector, true) * 0.75f;
                currentPosition += givenVector;
                CreateChaosBall(currentPosition + offsetVector, givenVector);
                CreateChaosBall(currentPosition - offsetVector, givenVector);
            }
            else
            {
                halfCount = (int)(totalCount * 0.5f);
                for (int i = -halfCount; i <= halfCount; i++)
                {
                    offsetVector = Globals.GetRotatedCircleVector(totalSpread, i, givenVector);
                    CreateChaosBall(currentPosition.Randomize(1f, 1f, 1f), offsetVector);
                }
            }
        }

        /// <summary>
        /// Clearing the list afterwards means later resets only touch balls created after this
        /// release.
        /// </summary>
        void ReleaseAllChaos(float givenSpeed)
        {
            SoundManager.PlayAudioWithDistance("ChaosBall", (Vector2)parent.transform.position, null, 24f, 0.5f, 1f, false);
            foreach (ChaosBall c in cbList)
            {
                if (c == null)
                {
                    continue;
                }
                c.RefreshFlightTime(false);
                c.moveSpeed = givenSpeed;
                c.EnableColliders(true);
            }
            cbList.Clear();
        }

        void ResetAllChaos()
        {
            foreach (ChaosBall c in cbList)
            {
                if (c == null)
                {
                    continue;
                }
                c.ResetProjectile();
            }
        }
    }

    /// <summary>
    /// Chaos summon: kills the previous laser orbs and spawns five around the boss, or seven near
    /// the walls as an ultimate, each with 1 health. The dead state reads orbList.
    /// </summary>
    public class FinalBossChaosSummonState : BossUltimateState
    {
        public FinalBoss parent;

        public List<LaserOrb> orbList = new List<LaserOrb>();

        int spawnCount;
        int minionCount = 5;
        int ultMinionCount = 7;
        float spawnRange = 5f;
        Vector2 currentPosition;
        Vector2 spawnPosition;
        Vector2 offsetVector;
        NumVarStatMod healthMod;

        public FinalBossChaosSummonState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            spellCastColor = Enemy.armorCastColor;
            // Override that sets each orb's health to 1.
            healthMod = new NumVarStatMod(newName, 1, 10, VarStatModType.Override, true);
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override void OnEnter()
        {
            disablePowerUpEffect = parent.chaosMode;
            base.OnEnter();
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);
            // Exit is 4× the standard for the ultimate and 2.5× otherwise.
            exitTime = StdExitTime * ((isUltimate) ? 4f : 2.5f);

            CleanMinionList();
            PlayAnim();
        }

        public override void WindupUpdate()
        {
            PlayAnim(true, true);
        }

        public override void ExecuteSkill()
        {
            PlayAnim(false);

            CameraController.ShakeCamera(1f);
            spawnCount = isUltimate ? ultMinionCount : minionCount;

            currentPosition = parent.transform.position;
            for (int i = 0; i < spawnCount; i++)
            {
                offsetVector = Globals.GetRotatedCircleVector(spawnCount, i, targetVector);
                if (isUltimate)
                {
                    // Ultimate orbs: a linecast of 20 units from stageCenter against walls along
                    // each direction, pulled back 2.5 units toward the center.
                    spawnPosition = Globals.GetLinecastVector(parent.stageCenter, parent.stageCenter + 20f * offsetVector, ChaosCollisions.layerAllWall) - 2.5f * offsetVector;
                }
                else
                {
                    // Normal orbs sit on a radius-5 circle around the boss.
                    spawnPosition = currentPosition + offsetVector * spawnRange;
                }

                SpawnLaserOrb(spawnPosition);
            }

            base.ExecuteSkill();
        }

        void PlayAnim(bool windup = true, bool skipBarrierAnim = false)
        {
            float givenTime = (windup ? 0 : 0.5f);
            if (!skipBarrierAnim && parent.chaosBarrier != null)
            {
                parent.chaosBarrier.anim.Play((windup ? "OrbWindup" : "Orb"), -1, givenTime);
            }

            if (isUltimate)
            {
                parent.anim.Play("GroundSlamDown", -1, givenTime);
            }
        }

        void SpawnLaserOrb(Vector2 givenPosition)
        {
            // Orbs are parented to bossObjects, so destroying that container also destroys them.
            // Ultimate orbs stay in place and attack for 1 second with a 7.5-second cooldown.
            LaserOrb lo = (Enemy.Spawn(Enemy.EName.LaserOrb, givenPosition, parent.transform.parent, false, true, true, false, true) as LaserOrb);
            lo.health.healthStat.AddMod(healthMod);
            if (isUltimate)
            {
                lo.attackTime = 1f;
                lo.attackCD = 7.5f;
                lo.allowRoam = false;
            }
            lo.transform.SetParent(parent.bossObjects);
            orbList.Add(lo);
        }

        void CleanMinionList()
        {
            foreach (LaserOrb l in orbList)
            {
                if (l != null)
                {
                    l.queueDead = true;
                }
            }
            orbList.Clear();
        }
    }

    /// <summary>
    /// Three-hit scythe combo. The first two hits create scythes held at the attack origin; the
    /// third swings the second scythe large at attack level 3.
    /// </summary>
    public class FinalBossSuperScytheState : BossSkillState
    {
        ChaosScytheObject currentCS;
        int maxComboCount = 3;
        float comboInterval = 0.15f;
        int comboCount;
        string animName = "Forehand";
        bool finalHit = false;

        public FinalBoss parent;

        public FinalBossSuperScytheState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            disablePowerUpEffect = true;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            comboCount = 0;

            animName = "Forehand";
            parent.anim.PlayDirectional(animName + parent.facingDirection, -1, 0f);
        }

        public override void WindupUpdate()
        {
            base.WindupUpdate();
            if (ChaosStopwatch.GetTimePercentage(windupStopwatchID) > 0.25f)
            {
                parent.anim.PlayDirectional(animName + parent.facingDirection, -1, 0f);
            }
        }

        /// <summary>
        /// Keeps the active scythe on the attack origin every physics step.
        /// </summary>
        public override void FixedUpdate()
        {
            if (currentCS != null)
            {
                currentCS.transform.position = parent.attackOriginTrans.position;
            }
        }

        public override void ExecuteSkill()
        {
            parent.movement.moveVector = targetVector;
            parent.movement.MoveToMoveVector(25f);
            CameraController.ShakeCamera(0.3f);

            comboCount++;
            finalHit = comboCount >= maxComboCount;

            parent.anim.PlayDirectional(animName + parent.facingDirection, -1, 0.5f);
            animName = (animName == "Forehand") ? "Backhand" : "Forehand";

            // Hit 2 spins the new scythe in front; hit 3 reuses it for the large swing.
            if (!finalHit)
            {
                CreateScytheSlash();
            }

            if (finalHit)
            {
                currentCS.anim.Play("SwingLarge");
                currentCS.attack.ChangeAttackInfoLevel(3);
                base.ExecuteSkill();
            }
            else
            {
                windupStopwatchID = ChaosStopwatch.Begin(comboInterval);
                if (comboCount > 1)
                {
                    currentCS.anim.Play("SpinFront");
                    currentCS.useAnimTime = false;
                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            ResetScythe();
        }

        void CreateScytheSlash()
        {
            ResetScythe();

            currentCS = this.ChaosInst<ChaosScytheObject>(ChaosScytheObject.Prefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(targetVector), parent.attackOriginTrans);
            currentCS.attack.SetAttackInfo(parent.skillCategory, skillID, comboCount);
            currentCS.attack.knockbackOverwriteVector = targetVector;
            currentCS.attackVec = targetVector;
            currentCS.negateScript.enabled = true;
            currentCS.negateScript.skillCategory = parent.skillCategory;
        }

        /// <summary>
        /// Releases the scythe: it is detached, given a 0.5-second lifetime, emits a ring and ends
        /// its attack.
        /// </summary>
        void ResetScythe()
        {
            if (currentCS == null)
            {
                return;
            }

            currentCS.transform.SetParent(parent.bossObjects);
            currentCS.useLifeTime = true;
            currentCS.lifeStopwatchID = ChaosStopwatch.Begin(0.5f);
            currentCS.EmitRing();
            currentCS.EndAttack();
            currentCS = null;
        }
    }

    /// <summary>
    /// Double lunge: a fast override dash carrying a chaos lunge projectile, after which the state
    /// re-enters itself for a quicker second lunge.
    /// </summary>
    public class FinalBossSuperLungeState : BossSkillState
    {
        ChaosLunge currentCL;

        public FinalBoss parent;

        NumVarStatMod dashSpdMod;
        NumVarStatMod dashDurMod;
        bool dashDelayed;
        bool dashCompleted;

        Vector3 holdOffset;

        bool lungeCreated;
        bool isSecondLunge;

        public FinalBossSuperLungeState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            disablePowerUpEffect = true;
            // Dash speed is 50 for 0.15 seconds while the state runs.
            dashSpdMod = new NumVarStatMod(newName, 50f, 10, VarStatModType.Override, false);
            dashDurMod = new NumVarStatMod(newName, 0.15f, 10, VarStatModType.Override, false);
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Re-entry from this same state marks the second lunge, which uses a 0.3× windup.
            isSecondLunge = fsm.previousState == this;

            windupTime = isSecondLunge ? StdWindupTime * 0.3f : StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            exitTime = StdExitTime * 0.75f;
            parent.movement.dashVector = targetVector;

            parent.movement.dashSpeedStat.AddMod(dashSpdMod);
            parent.movement.dashDurationStat.AddMod(dashDurMod);
            parent.movement.dashTimer = dashDurMod.modValue;

            // Floor contact moves to the ignore layer during the lunge and is restored on
            // completion and on exit.
            ToggleEnemyFloorCollisions(false);

            dashDelayed = false;
            dashCompleted = false;
            lungeCreated = false;
            holdOffset = targetVector * 0.75f;
            ChaoticBurst.CreateBurst(parent.attackOriginTrans.position, string.Empty, string.Empty, 1, 2);
            CameraController.ShakeCamera(0.25f);
            parent.anim.PlayDirectional("Forehand" + parent.facingDirection, -1, 0f);
        }

        /// <summary>
        /// The lunge projectile is created on the first Update after FixedUpdate has seen the
        /// windup end.
        /// </summary>
        public override void Update()
        {
            if (!lungeCreated)
            {
                if (dashDelayed)
                {
                    lungeCreated = true;
                    CreateChaosLunge();
                }
            }
            base.Update();
        }

        /// <summary>
        /// Waits for the windup and then dashes. On completion it stops, restores the layer, slides
        /// 8, and sends the projectile on at 8 before stopping its steering.
        /// </summary>
        public override void FixedUpdate()
        {
            if (dashCompleted)
            {
                return;
            }

            if (!dashDelayed)
            {
                if (ChaosStopwatch.Check(windupStopwatchID))
                {
                    dashDelayed = true;
                }
            }
            else if (parent.movement.DashToTarget(null, false, false, true))
            {
                dashCompleted = true;
                parent.movement.EndMovement();
                ToggleEnemyFloorCollisions();
                parent.movement.moveVector = targetVector;
                parent.movement.MoveToMoveVector(8f);
                if (currentCL != null)
                {
                    currentCL.rigidbody2D.velocity = targetVector * 8f;
                    currentCL.StopMove();
                }
            }
            else if (currentCL != null)
            {
                // During the dash, the projectile is held 0.75 ahead of the attack origin.
                currentCL.transform.position = parent.attackOriginTrans.position + holdOffset;
            }
        }

        public override void ExecuteSkill()
        {
            if (dashCompleted)
            {
                base.ExecuteSkill();
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            ToggleEnemyFloorCollisions();

            parent.movement.dashSpeedStat.RemoveMod(dashSpdMod);
            parent.movement.dashDurationStat.RemoveMod(dashDurMod);
        }

        /// <summary>
        /// The first lunge re-enters through skillID; the second hands on normally.
        /// </summary>
        public override void ExitTransition()
        {
            if (isSecondLunge)
            {
                base.ExitTransition();
            }
            else
            {
                fsm.ChangeState(skillID, true);
            }
        }

        void CreateChaosLunge()
        {
            currentCL = this.ChaosInst<ChaosLunge>(ChaosLunge.Prefab, parent.attackOriginTrans.position + holdOffset);
            currentCL.parentObject = parent.gameObject;
            currentCL.parentEntity = parent;
            currentCL.SetVars(parent.skillCategory, skillID, 1, false, targetVector);
            currentCL.SetMoveTime(dashDurMod.modValue);
            currentCL.alwaysWinCollision = true;
            currentCL.ignoreProjectileCollisions = true;
            currentCL.ignoreNegate = true;
            currentCL.ignoreReflect = true;
            currentCL.transform.localScale *= 1.25f;
        }

        void ToggleEnemyFloorCollisions(bool status = true)
        {
            parent.floorContact.layer = LayerMask.NameToLayer((status) ? "EnemyFloorContact" : "IgnoreAllyEnemyFloorContact");
        }
    }

    /// <summary>
    /// Throws a mortal coil along the tracked target direction and waits for it. Recovery doubles
    /// if the coil hit something.
    /// </summary>
    public class FinalBossSuperCoilState : BossSkillState
    {
        public FinalBoss parent;

        Vector2 currentPos;
        MortalCoil currentMC;
        bool coilCreated;
        bool targetHit;

        public FinalBossSuperCoilState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            disablePowerUpEffect = true;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        /// <summary>
        /// Uses lead tracking instead of the base aim.
        /// </summary>
        public override Vector2 UpdateTargetVector(bool uInfo = false, bool uTrans = false)
        {
            return targetVector = parent.GetTrackingVector();
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.anim.PlayDirectional("Forehand" + parent.facingDirection, -1, 0f);
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 0.75f);

            coilCreated = false;
            targetHit = false;
        }

        public override void ExecuteSkill()
        {
            if (!coilCreated)
            {
                coilCreated = true;
                parent.anim.PlayDirectional("Forehand" + parent.facingDirection, -1, 0.35f);

                currentPos = (Vector2)parent.attackOriginTrans.position + (targetVector * 0.5f);
                currentMC = this.ChaosInst<MortalCoil>(MortalCoil.Prefab, currentPos);
                currentMC.Initialize(currentPos, targetVector, parent.skillCategory, skillID, false, parent.attackOriginTrans, 14f);
                currentMC.delayStopwatchTime = 0.1f;
                currentMC.attackBox.entityCollisionEventHandlers -= TargetHit;
                currentMC.attackBox.entityCollisionEventHandlers += TargetHit;
            }
            else
            {
                // Once the coil is done or gone: final swing, exit time and unhooking. A coil that
                // hit nothing is returned.
                if (currentMC == null || currentMC.attackComplete)
                {
                    parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0.5f);
                    exitTime = targetHit ? StdExitTime * 2f : StdExitTime;
                    if (currentMC != null)
                    {
                        currentMC.attackBox.entityCollisionEventHandlers -= TargetHit;
                        if (!targetHit)
                        {
                            currentMC.ProjectileReturned();
                        }
                    }
                    base.ExecuteSkill();
                }
            }
        }

        /// <summary>
        /// Any entity hit counts, and the handler unhooks itself.
        /// </summary>
        void TargetHit(Entity givenEnt)
        {
            targetHit = true;
            currentMC.attackBox.entityCollisionEventHandlers -= TargetHit;
        }
    }

    /// <summary>
    /// Pushes the boss back 12 and places a beam orb on entry, then places a second one re-aimed at
    /// the tracked target on execution.
    /// </summary>
    public class FinalBossSuperBeamState : BossSkillState
    {
        public FinalBoss parent;

        ChaosBeamOrb currentCB;

        public FinalBossSuperBeamState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            disablePowerUpEffect = true;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override Vector2 UpdateTargetVector(bool uInfo = false, bool uTrans = false)
        {
            return targetVector = parent.GetTrackingVector();
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.moveVector = -targetVector;
            parent.movement.MoveToMoveVector(12f);

            parent.anim.PlayDirectional("Forehand" + parent.facingDirection, -1, 0f);
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.5f);
            exitTime = StdExitTime * 2f;
            CreateChaosBeamOrb();
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            UpdateTargetVector();

            CreateChaosBeamOrb();
            parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0f);
        }

        /// <summary>
        /// Beam settings: 0.3125 seconds of aim, 0.5 seconds of firing, up to 6 hits 0.08 seconds
        /// apart, range 30, placed 1 unit out along targetVector.
        /// </summary>
        void CreateChaosBeamOrb()
        {
            currentCB = this.ChaosInst<ChaosBeamOrb>(ChaosBeamOrb.Prefab, (Vector2)parent.attackOriginTrans.position + targetVector);
            currentCB.hideTargetLine = false;
            currentCB.targetTime = 0.3125f;
            currentCB.SetSkillInfo(parent.skillCategory, skillID);

            currentCB.attackDuration = 0.5f;
            currentCB.hitInterval = 0.08f;
            currentCB.maxHitCount = 6;
            currentCB.targetVector = targetVector;
            currentCB.beamRange = 30f;
        }
    }

    /// <summary>
    /// Three chaos swords at indices -1, 0 and 1 of 32 circle positions around the tracked
    /// direction, detonating 1 second later.
    /// </summary>
    public class FinalBossSuperSpearState : BossSkillState
    {
        public FinalBoss parent;

        ChaosSwordProjectile currentCS;
        Vector2 currentPos;

        public FinalBossSuperSpearState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            disablePowerUpEffect = true;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        /// <summary>
        /// Lead tracking capped at 2.
        /// </summary>
        public override Vector2 UpdateTargetVector(bool uInfo = false, bool uTrans = false)
        {
            return targetVector = parent.GetTrackingVector(2f);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0f);
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0.5f);
            currentPos = parent.attackOriginTrans.position;
            for (int i = -1; i < 2; i++)
            {
                CreateChaosSword(currentPos, Globals.GetRotatedCircleVector(32, i, targetVector));
            }

            SoundManager.PlayWithDistAndSPR("ChaosWarble", currentPos, 1.1f);
            SoundManager.PlayWithDistAndSPR("QuickSwing", currentPos, 1f);
        }

        void CreateChaosSword(Vector2 givenPos, Vector2 givenVec)
        {
            currentCS = (ChaosSwordProjectile)Projectile.CreateProjectile(parent, ChaosSwordProjectile.Prefab, givenPos + givenVec, Globals.GetRotationQuaternion(givenVec));
            currentCS.moveVector = givenVec;
            currentCS.attackBox.SetAttackInfo(parent.skillCategory, skillID);
            currentCS.attackBox.knockbackOverwriteVector = givenVec;
            currentCS.detonateDelay = 1f;
            AttackInfo.SetHurtTargets(currentCS.attackBox.atkInfo.targetNames);
        }
    }

    /// <summary>
    /// Throws a chaos cluster during the windup to a point ahead of the target.
    /// </summary>
    public class FinalBossSuperClusterState : BossSkillState
    {
        public FinalBoss parent;

        ChaosCluster currentCC;
        Vector2 throwPos;

        public FinalBossSuperClusterState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            disablePowerUpEffect = true;
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);
            parent.anim.PlayDirectional("Forehand" + parent.facingDirection, -1, 0.4f);
            CameraController.ShakeCamera(0.75f);

            // Throw point is the target position plus 4 along targetVector plus 4 along the
            // target's velocity direction. A target at (5, 0) with aim (1, 0), moving up, gives
            // (9, 4). Without target info, the boss's own position is used.
            if (parent.closestTargetInfo != null && parent.closestTargetInfo.entity != null)
            {
                throwPos = (Vector2)parent.closestTargetInfo.position + targetVector * 4f + parent.closestTargetInfo.entity.rigidbody2D.velocity.normalized * 4f;
            }
            else
            {
                throwPos = parent.transform.position;
            }

            CreateChaosCluster();
        }

        void CreateChaosCluster()
        {
            currentCC = this.ChaosInst<ChaosCluster>(ChaosCluster.Prefab, (Vector2)parent.attackOriginTrans.position + targetVector * 0.5f);
            currentCC.SetSkillInfo(parent.skillCategory, skillID, 1, false);
            currentCC.baseFlightTime = 0.125f;
            currentCC.ThrowToTargetVector(throwPos);
        }
    }

    /// <summary>
    /// Super ultimate: the boss is invulnerable from entry, fires one eraser (seven as an ultimate)
    /// and recoils 20 backward.
    /// </summary>
    public class FinalBossSuperEraserState : BossUltimateState
    {
        public FinalBoss parent;

        ChaosEraser currentCE;
        Vector2 spawnPos;
        Vector2 perpendVec;

        public FinalBossSuperEraserState(string newName, FSM newFSM, FinalBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            disablePowerUpEffect = true;
        }

        /// <summary>
        /// 15-second ultimate cooldown.
        /// </summary>
        public override float UltCDTime
        {
            get { return 15f; }
        }

        public override float StdWindupTime
        {
            get { return parent.SpellStartTime; }
        }

        public override float StdExitTime
        {
            get { return parent.SpellExitTime; }
        }

        public override Vector2 UpdateTargetVector(bool uInfo = false, bool uTrans = false)
        {
            return targetVector = parent.GetTrackingVector(2f);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.anim.PlayDirectional("Forehand" + parent.facingDirection, -1, 0f);
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);

            parent.health.invulnerable = true;
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            parent.movement.moveVector = -targetVector;
            parent.movement.MoveToMoveVector(20f);

            spawnPos = (Vector2)parent.attackOriginTrans.position + targetVector * 0.5f;
            CreateChaosEraser(spawnPos);
            // The ultimate adds three pairs offset 1.25, 2.5 and 3.75 perpendicular to each side.
            if (isUltimate)
            {
                perpendVec = Globals.GetPerpendicular(targetVector, true) * 1.25f;
                for (int i = 1; i < 4; i++)
                {
                    CreateChaosEraser(spawnPos + perpendVec * i);
                    CreateChaosEraser(spawnPos - perpendVec * i);
                }
            }
        }

        /// <summary>
        /// Invulnerability ends when the state hands on; a super-mode evade dash also clears it.
        /// </summary>
        public override void ExitTransition()
        {
            base.ExitTransition();

            parent.health.invulnerable = false;
        }

        void CreateChaosEraser(Vector2 givenPos)
        {
            currentCE = (ChaosEraser)Projectile.CreateProjectile(parent, ChaosEraser.Prefab, givenPos);
            currentCE.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
            currentCE.moveVector = targetVector;
            currentCE.useAltStart = true;
            currentCE.useDmgOverride = true;
        }
    }
}
