/*
 * Runs a two-actor boss fight: the main body moves through a state machine of intro, idle, ready,
 * hurt, dash, dead and outro states plus seven skill states, while a partner actor is spawned on
 * first use of Partner and driven by the modes each state queues on it. Start derives stage anchor
 * points into static fields, builds a wall-bounded point grid over several frames, and fills the
 * attack pattern lists according to difficulty. Skills that need a fixed spot call DashToPosition
 * first; it detours through the dash state, which switches back to the skill by name when the dash
 * ends. Those skills guard OnExit with dashToPosCompleted so the detour skips their exit logic.
 * Pools for streams, warnings and burst orbs are created in InitComponents and drawn from by the
 * skills.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using System.Collections.Generic;
using UnityEngine;

public class LightningBoss : Boss
{
    /// <summary>
    /// Backing field for Partner; stays null until the first read of Partner creates the partner.
    /// </summary>
    private LightningGirl lightningGirl;

    /// <summary>
    /// Static, so every instance reads the values written by the most recent Start; the intro and
    /// skill states read them as LightningBoss.IntroGuyPos and so on.
    /// </summary>
    public static Vector3 IntroGuyPos;
    public static Vector3 IntroGirlPos;
    public static Vector3 TeleStrikeGuyPos;
    public static Vector3 TeleStrikeGirlPos;
    public static Vector3 DrumGuyPos;
    public static Vector3 DrumGirlPos;
    public static Vector3 BlenderGuyPos;
    public static Vector3 BlenderGirlPos;
    public static Vector3 ChainGirlPos;

    /// <summary>
    /// Four columns of standable points, filled by CreateGrid. Index 0 sits at the left wall and
    /// index 3 at the right wall, both level with stageCenter, and 1 and 2 lie 33% and 67% of the
    /// way between them. Each column also holds points stepped 2.25 units up and down until a wall
    /// blocks the step. The array is non-null from CreateGrid's first step, but the lists fill over
    /// later frames.
    /// </summary>
    public List<Vector2>[] gridArray;
    /// <summary>
    /// Corner points from the outer columns, each one unit above a wall hit. They are added in the
    /// order left-up, left-down, right-up, right-down, so indices 0 to 3 are top-left, bottom-left,
    /// top-right and bottom-right.
    /// </summary>
    public List<Vector2> cornerList;

    /// <summary>
    /// ChainSpinState sets this sorter's yValueOffset to -2 when the pillar form starts.
    /// </summary>
    public SortSpriteLayer jumpSpriteSorter;

    /// <summary>
    /// Kept with its concrete type so DashToPosition can set the target, queued state name and dash
    /// time before switching to "Dash".
    /// </summary>
    private LightningBossDashState dashState;

    /// <summary>
    /// Skill states kept as fields so InitAttackPatterns can list them; DeadState also reaches
    /// blenderState to kill its summoned familiars.
    /// </summary>
    private BossSkillState teleState;
    private BossSkillState netState;
    private BossSkillState javelinState;
    private BossSkillState drumState;
    private BossSkillState boxState;
    private BossSkillState chainState;
    private BossSkillState blenderState;

    /// <summary>
    /// Spawned in Start and thrown by TeleStrike at the end of a non-ultimate cast.
    /// </summary>
    private LightningBossBat bossBat;

    /// <summary>
    /// Used only while creating the orb pool, to clear autoDestroy on the orbs it hands out.
    /// </summary>
    private GenericPool<ShockBurstOrb> orbPool;
    /// <summary>
    /// Scratch slots reused by the pool helpers; each holds the last item handed out and is
    /// overwritten by the next call.
    /// </summary>
    private LightningWarning tempLW;
    private LightningStream tempLS;
    private ShockBurstOrb tempOrb;

    /// <summary>
    /// The first read instantiates the partner at the world origin and links it back to this boss.
    /// It shares bossObjects and skillCategory, queues Idle one unit to the right of the boss,
    /// parents it to this transform and chains its health to the boss health. Every state reaches
    /// the partner through this property. After the partner GameObject is destroyed, Unity's
    /// overloaded == makes the field compare equal to null, so a later read would build a new
    /// partner.
    /// </summary>
    public LightningGirl Partner
    {
        get
        {
            if (lightningGirl == null)
            {
                lightningGirl = Globals.ChaosInst<LightningGirl>(LightningGirl.Prefab, null, Vector2.zero);
                lightningGirl.partner = this;
                lightningGirl.bossObjTrans = bossObjects;
                lightningGirl.skillCategory = skillCategory;
                lightningGirl.QueueMode("Idle", transform.position + Vector3.right);
                lightningGirl.parentTrans = transform;
                lightningGirl.health.parentHealth = health;
            }

            return lightningGirl;
        }
    }

    /// <summary>
    /// These fields are assigned before base.Awake, so the base already sees the display name, the
    /// four facing directions and the disabled fall-prevention collider when it runs.
    /// </summary>
    public override void Awake()
    {
        disablePreventFallCollider = true;
        bossDisplayName = TextManager.GetUIText("enemyName-bossLightning");
        animFacingDirections = 4;
        base.Awake();
    }

    /// <summary>
    /// Pools are created after the base components exist: 50 streams and 50 warnings in
    /// CreateStreamPool, then 10 burst orbs.
    /// </summary>
    public override void InitComponents()
    {
        base.InitComponents();
        CreateStreamPool();
        CreateShockBurstOrbPool();
    }

    /// <summary>
    /// Hurt sounds play at a pitch between 1.15 and 1.2 and are drawn from the four listed clip
    /// IDs.
    /// </summary>
    public override void InitAudio()
    {
        minPitch = 1.15f;
        maxPitch = 1.2f;
        hurtAudioIDs = new string[4]
        {
        "LightningBossHurt0",
        "LightningBossHurt1",
        "LightningBossHurt2",
        "LightningBossHurt3"
        };
    }

    /// <summary>
    /// Each state is registered under a string name. The skill states pass their own name to
    /// DashToPosition, and the dash state later calls ChangeState with that name, so a name here
    /// has to match exactly for the dash to hand control back to the skill.
    /// </summary>
    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new LightningBossIntroState("Intro", fsm, this));
        fsm.AddState(new LightningBossOutroState("Outro", fsm, this));
        fsm.AddState(new LightningBossIdleState("Idle", fsm, this));
        fsm.AddState(new LightningBossDeadState("Dead", fsm, this));
        fsm.AddState(bossReadyState = new LightningBossReadyState("Ready", fsm, this));
        fsm.AddState(bossHurtState = new LightningBossHurtState("Hurt", fsm, this));
        fsm.AddState(dashState = new LightningBossDashState("Dash", fsm, this));
        fsm.AddState(teleState = new LightningBossTeleStrikeState("LightningBossTeleStrike", fsm, this));
        fsm.AddState(netState = new LightningBossShockNetState("LightningBossShockNet", fsm, this));
        fsm.AddState(javelinState = new LightningBossSkyJavelinState("LightningBossSkyJavelin", fsm, this));
        fsm.AddState(drumState = new LightningBossThunderDrumState("LightningBossThunderDrum", fsm, this));
        fsm.AddState(boxState = new LightningBossShrinkBoxState("LightningBossShrinkBox", fsm, this));
        fsm.AddState(blenderState = new LightningBossShockBlenderState("LightningBossShockBlender", fsm, this));
        fsm.AddState(chainState = new LightningBossChainSpinState("LightningBossChainSpin", fsm, this));

        // The teleState field is typed BossSkillState, but the object is a
        // LightningBossTeleStrikeState, which derives from BossUltimateState, so this cast yields
        // the TeleStrike state and TeleStrike serves as the ultimate.
        bossUltimateState = teleState as BossUltimateState;

        // The machine starts in Intro when transitionToIntro is set and in Idle otherwise.
        fsm.ChangeState(transitionToIntro ? "Intro" : fsm.defaultStateName);
    }

    /// <summary>
    /// Anchors are computed from myOrigin after base.Start. For example, with myOrigin at (0,0):
    /// stageCenter is (0,-2), IntroGuyPos (-0.75,0), IntroGirlPos (0.75,0), TeleStrikeGirlPos
    /// (1.5,0), DrumGuyPos (0,3.5), DrumGirlPos (0,5) and ChainGirlPos (0,-4.5).
    /// </summary>
    public override void Start()
    {
        base.Start();

        stageCenter = myOrigin + Vector3.down * 2.0f;

        IntroGuyPos = myOrigin - Vector3.right * 0.75f;
        IntroGirlPos = myOrigin + Vector3.right * 0.75f;
        TeleStrikeGuyPos = myOrigin;
        TeleStrikeGirlPos = TeleStrikeGuyPos + Vector3.right * 1.5f;
        // stageCenter is added to Vector2 offsets and is cast to Vector3 elsewhere, so the results
        // are stored in the Vector3 fields with z set to 0.
        DrumGuyPos = stageCenter + Vector2.up * 5.5f;
        DrumGirlPos = stageCenter + Vector2.up * 7.0f;
        BlenderGuyPos = stageCenter + Globals.Vector2LeftHalf;
        BlenderGirlPos = stageCenter + Globals.Vector2RightHalf;
        ChainGirlPos = stageCenter + Vector2.down * 2.5f;

        // The grid is built in a coroutine because each kept point and each column end waits one
        // frame, which spreads the linecasts over many frames.
        StartCoroutine(CreateGrid());

        InitAttackPatterns();

        bossBat = Globals.ChaosInst<LightningBossBat>(LightningBossBat.Prefab);
    }

    /// <summary>
    /// Three five-skill patterns are always present. Boss rush mode or difficulty above 0 adds two
    /// more, and boss rush or difficulty above 1 adds another two, so the list holds 3, 5 or 7
    /// patterns. For example, difficulty 1 outside boss rush gives 5. attackPatternCount is taken
    /// from the final list.
    /// </summary>
    private void InitAttackPatterns()
    {
        attackPatternList = new List<List<BossSkillState>>
    {
        new List<BossSkillState>
        {
            drumState,
            netState,
            javelinState,
            boxState,
            chainState
        },
        new List<BossSkillState>
        {
            teleState,
            javelinState,
            netState,
            boxState,
            blenderState
        },
        new List<BossSkillState>
        {
            boxState,
            netState,
            teleState,
            drumState,
            chainState
        }
    };

        if (Level.isBossRushMode || CurrentDifficulty > 0)
        {
            attackPatternList.Add(new List<BossSkillState>
        {
        blenderState,
        netState,
        drumState,
        javelinState,
        chainState
        });

            attackPatternList.Add(new List<BossSkillState>
        {
        javelinState,
        boxState,
        drumState,
        blenderState,
        teleState
        });
        }

        if (Level.isBossRushMode || CurrentDifficulty > 1)
        {
            attackPatternList.Add(new List<BossSkillState>
        {
        chainState,
        blenderState,
        teleState,
        netState,
        drumState
        });

            attackPatternList.Add(new List<BossSkillState>
        {
        boxState,
        chainState,
        javelinState,
        blenderState,
        netState
        });
        }

        attackPatternCount = attackPatternList.Count;
    }

    /// <summary>
    /// The first flag switches the boss hurtbox and floor contact and the second switches the
    /// partner's colliders. Drum and ChainSpin pass (false, true), so only the partner can be hit
    /// during them, while most other skills turn both on once they strike.
    /// </summary>
    public void SetColliderStatus(bool givenStatus, bool partnerStatus)
    {
        hurtBoxTransform.gameObject.SetActive(givenStatus);
        floorContact.SetActive(givenStatus);
        Partner.SetColliderStatus(partnerStatus);
    }

    /// <summary>
    /// Teleports with no interpolation; the dash state uses its own lerp for animated moves.
    /// </summary>
    public void MoveToLocation(Vector2 givenPosition)
    {
        transform.position = givenPosition;
    }

    /// <summary>
    /// Queues the partner's Land mode one unit to the right of the boss, the same offset that
    /// Partner and the idle state use.
    /// </summary>
    public void MovePartnerToBoss()
    {
        Partner.QueueMode("Land", transform.position + Vector3.right);
    }

    /// <summary>
    /// Returns at once if the grid already exists, so a second Start cannot rebuild it.
    /// </summary>
    private System.Collections.IEnumerator CreateGrid()
    {
        if (gridArray != null) yield break;

        gridArray = new List<Vector2>[4];
        cornerList = new List<Vector2>();

        float gridSpread = 2.25f;

        Vector2[] tempVecArr = new Vector2[4];
        // Casts up to 100 units left and right from stageCenter to the walls; these two hits are
        // the outer columns, and the inner two are interpolated between them.
        tempVecArr[0] = Globals.GetSafeLinecastVector(stageCenter, Vector2.left, 100.0f, ChaosCollisions.layerAllWall);
        tempVecArr[3] = Globals.GetSafeLinecastVector(stageCenter, Vector2.right, 100.0f, ChaosCollisions.layerAllWall);
        tempVecArr[1] = Vector2.Lerp(tempVecArr[0], tempVecArr[3], 0.33f);
        tempVecArr[2] = Vector2.Lerp(tempVecArr[0], tempVecArr[3], 0.67f);

        // Yields before the column loop and after every kept point, so the grid finishes over many
        // frames rather than in one.
        yield return null;
        for (int i = 0; i < 4; i++)
        {
            gridArray[i] = new List<Vector2>();
            gridArray[i].Add(tempVecArr[i]);

            // j is 0 for stepping up and 1 for stepping down; both directions start again from the
            // column base point.
            for (int j = 0; j < 2; j++)
            {
                // Each step is 2.25 units (gridSpread).
                Vector2 incrementVec = gridSpread * (j % 2 == 0 ? Vector2.up : Vector2.down);

                Vector2 currVec = tempVecArr[i];
                Vector2 testVec = currVec;
                while (true)
                {
                    // Linecasts one step ahead. The point is kept only when the returned point
                    // equals the step end exactly, that is, when nothing blocked the step. For
                    // example, with a ceiling 5 units above the column base, the points at +2.25
                    // and +4.5 are kept and the step to +6.75 ends the column going up.
                    testVec = Globals.GetLinecastVector(currVec, currVec + incrementVec, ChaosCollisions.layerAllWall);

                    currVec += incrementVec;
                    if (currVec == testVec)
                    {
                        gridArray[i].Add(currVec);
                    }
                    else
                    {
                        // Only the outer columns give corners, so cornerList ends with exactly
                        // four entries: one for each direction of columns 0 and 3.
                        if (i == 0 || i == 3)
                        {
                            // The corner comes from a fresh cast from the column base out to 99
                            // steps (222.75 units), not from the last kept point. The wall hit is
                            // raised by one unit.
                            cornerList.Add(Vector2.up + Globals.GetLinecastVector(tempVecArr[i], tempVecArr[i] + incrementVec * 99.0f, ChaosCollisions.layerAllWall));
                        }
                        break;
                    }

                    yield return null;
                }

                yield return null;
            }

            yield return null;
        }
    }

    /// <summary>
    /// Takes a pooled warning line from start to end, shown for givenDuration seconds by default
    /// 0.5; nothing is drawn if the pool returns null.
    /// </summary>
    public void CreateWarning(Vector2 givenStart, Vector2 givenEnd, float givenDuration = 0.5f)
    {
        tempLW = this.GetBossPoolItem<LightningWarning>();
        if (tempLW != null)
        {
            tempLW.Init(givenStart, givenEnd, givenDuration);
        }
    }

    /// <summary>
    /// Configures a pooled stream that hits givenCount times at givenInterval with the given width
    /// and skill level. All fields are set before Init, and the call is skipped when the pool
    /// returns null.
    /// </summary>
    public void CreateStream(string givenID, Vector2 givenStart, Vector2 givenEnd,
        int givenCount = 5, float givenInterval = 0.1f, float givenWidth = 0.75f, int givenLevel = 1)
    {
        tempLS = this.GetBossPoolItem<LightningStream>();
        if (tempLS == null)
        {
            return;
        }

        tempLS.transform.position = givenStart;
        tempLS.targetLocation = givenEnd;
        tempLS.attack.SetAttackInfo(skillCategory, givenID, givenLevel);
        tempLS.hitCount = givenCount;
        tempLS.hitInterval = givenInterval;
        tempLS.attackWidth = givenWidth;
        tempLS.Init();
    }

    /// <summary>
    /// Creates 10 pooled orbs, then calls GetItem once per pooled item and clears autoDestroy on
    /// each orb it returns.
    /// </summary>
    private void CreateShockBurstOrbPool()
    {
        this.CreateBossPool<ShockBurstOrb>(ShockBurstOrb.Prefab, 10);
        orbPool = this.GetBossPool<ShockBurstOrb>(typeof(ShockBurstOrb));

        for (int i = orbPool.ItemCount - 1; i >= 0; i--)
        {
            tempOrb = orbPool.GetItem();
            tempOrb.autoDestroy = false;
        }
    }

    /// <summary>
    /// Builds both the stream pool and the warning pool, each with 50 items. It calls GetItem once
    /// per item, marks each returned object as a pool item, and stops or resets it so it starts
    /// inactive.
    /// </summary>
    private void CreateStreamPool()
    {
        this.CreateBossPool<LightningStream>(LightningStream.Prefab, 50);
        GenericPool<LightningStream> pool = this.GetBossPool<LightningStream>(typeof(LightningStream));

        for (int i = pool.ItemCount - 1; i >= 0; i--)
        {
            tempLS = pool.GetItem();
            tempLS.isPoolItem = true;
            tempLS.StopAttack();
        }

        this.CreateBossPool<LightningWarning>(LightningWarning.Prefab, 50);
        GenericPool<LightningWarning> pool2 = this.GetBossPool<LightningWarning>(typeof(LightningWarning));

        for (int i = pool2.ItemCount - 1; i >= 0; i--)
        {
            tempLW = pool2.GetItem();
            tempLW.isPoolItem = true;
            tempLW.Reset();
        }
    }

    /// <summary>
    /// Returns true only when it has just switched to the dash state, and the calling OnEnter must
    /// then return at once. It returns false when the previous state's name contains "Dash", which
    /// is how a skill re-entered from the dash proceeds instead of dashing again. It also returns
    /// false when the boss already stands exactly on the target, which defaults to stageCenter when
    /// targetPos is null. For example, TeleStrike entered from Idle away from TeleStrikeGuyPos
    /// dashes, the dash ends with ChangeState("LightningBossTeleStrike"), and this second call
    /// returns false.
    /// </summary>
    private bool DashToPosition(string queuedStateName, Vector3? targetPos = null, float dashTime = 0.1f)
    {
        if (!fsm.previousStateName.Contains("Dash"))
        {
            if ((targetPos.HasValue && transform.position == targetPos.Value) ||
                (!targetPos.HasValue && transform.position == (Vector3)stageCenter))
            {
                return false;
            }

            dashState.targetPosOverride = targetPos;
            dashState.queuedStateName = queuedStateName;
            dashState.dashTime = dashTime;

            fsm.ChangeState("Dash");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Static so that every state can call it without a reference to this boss. It bursts metal
    /// debris and sparks at points one and two units above the given position and plays the break
    /// sound audible within 24 units.
    /// </summary>
    public static void EmitStatueMetalBreak(Vector2 givenPosition)
    {
        //Emit debris
        Vector2 debrisPos1 = givenPosition + Vector2.up;
        Vector2 debrisPos2 = debrisPos1 + Vector2.up;

        ParticleEffect pe = PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter");
        pe.Emit(5, debrisPos1, ParticleEffectOverrides.StartSpeed1);
        pe.Emit(5, debrisPos2, ParticleEffectOverrides.StartSpeed1);
        pe.Emit(6, debrisPos1, ParticleEffectOverrides.RadiusOne);
        pe.Emit(8, debrisPos2, ParticleEffectOverrides.RadiusOne);

        //Emit sparks
        pe = PoolManager.GetPoolItem<ParticleEffect>("MetalSparkEmitter");
        pe.Emit(6, debrisPos1);
        pe.Emit(8, debrisPos2);

        //Play sound effect
        SoundManager.PlayAudioWithDistance("MetalBreak", givenPosition, null, 24.0f, 0.5f);
    }

    /// <summary>
    /// The impact point is 0.875 units in front of the boss. The sign of localScale.x picks the
    /// side, so a scale of -1 puts it 0.875 units to the left.
    /// </summary>
    public void DropHammerEffect()
    {
        CameraController.ShakeCamera(0.5f);

        Vector2 debrisPos1 = transform.position + Vector3.right * 0.875f * transform.localScale.x;

        ParticleEffect pe = PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter");
        pe.Emit(2, debrisPos1, ParticleEffectOverrides.StartSpeed1);

        pe = PoolManager.GetPoolItem<ParticleEffect>("MetalSparkEmitter");
        pe.Emit(6, debrisPos1);

        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 0.5f, -1, -1, debrisPos1);

        SoundManager.PlayWithDistAndSPR("GroundSlam", debrisPos1);
    }

    /// <summary>
    /// Leads the closest target: its position plus the normalized velocity times min(3, |distance -
    /// 1| * 0.3). For example, a target 6 units away gets a 1.5-unit lead, and one 20 units away
    /// would get 5.7, which is capped at 3. With no target or entity it returns Vector2.zero, which
    /// is the world origin and not the boss position.
    /// </summary>
    protected Vector2 GetTrackingPosition()
    {
        UpdateTargetInfo();
        if (closestTargetInfo == null || closestTargetInfo.entity == null)
        {
            return Vector2.zero;
        }

        return (Vector2)closestTargetInfo.position + closestTargetInfo.entity.rigidbody2D.velocity.normalized *
            Mathf.Min(3.0f, Mathf.Abs(closestTargetInfo.distance - 1.0f) * 0.3f);
    }

    /// <summary>
    /// The intro runs as a chain of one-shot phases gated by flags: spawn pose, reveal after 0.66
    /// seconds, a 0.5-second idle pause, then a taunt. Each phase sets its flag so it runs once per
    /// entry.
    /// </summary>
    public class LightningBossIntroState : BossIntroState
    {
        private bool bossRevealed;
        private bool idlePauseDone;
        private bool tauntDone;
        private bool spawnAnimPlayed;

        public LightningBoss parent;
        /// <summary>
        /// The code treats IsRunning turning false as the delay having passed; the reveal timer
        /// starts in OnEnter and the idle timer starts at the reveal.
        /// </summary>
        private ChaosQuickStopwatch revealStopwatch = new ChaosQuickStopwatch(0.66f);
        private ChaosQuickStopwatch idleStopwatch = new ChaosQuickStopwatch(0.5f);

        public LightningBossIntroState(string newName, FSM newFSM, LightningBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        /// <summary>
        /// Clears all phase flags so the intro replays from the hidden pose on each entry.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            bossRevealed = false;
            idlePauseDone = false;
            tauntDone = false;
            spawnAnimPlayed = false;

            revealStopwatch.IsRunning = true;
            parent.anim.Play("Hidden", -1, 0.0f);
        }

        public override void Update()
        {
            base.Update();

            // On the first Update the boss is placed at IntroGuyPos and the Intro clip starts.
            if (!spawnAnimPlayed)
            {
                parent.transform.position = LightningBoss.IntroGuyPos;
                parent.anim.Play("Intro", -1, 0.0f);
                spawnAnimPlayed = true;
            }

            if (!bossRevealed)
            {
                // Once the reveal delay has passed, the statue breaks, the idle timer starts and
                // the partner appears at IntroGirlPos.
                if (!revealStopwatch.IsRunning)
                {
                    parent.anim.Play("Idle", -1, 0.0f);
                    LightningBoss.EmitStatueMetalBreak(parent.transform.position);
                    SoundManager.PlayWithDistAndSPR("MetalBreak", parent.transform.position);
                    idleStopwatch.IsRunning = true;
                    bossRevealed = true;
                    parent.Partner.MoveAndAnimate(LightningBoss.IntroGirlPos, "Idle", false, 0.0f, true, false, false);
                    CameraController.ShakeCamera(0.2f);
                }
            }
            else if (!Level.isBossRushMode)
            {
                if (!idlePauseDone)
                {
                    if (!idleStopwatch.IsRunning)
                    {
                        // After the pause, the boss is placed at TeleStrikeGuyPos to taunt while
                        // the partner moves hidden to the boss's former spot.
                        parent.transform.position = LightningBoss.TeleStrikeGuyPos;
                        parent.anim.Play("Taunt", -1, 0.0f);
                        parent.Partner.MoveAndAnimate(LightningBoss.IntroGuyPos, "Hidden", false, 0.0f, true, true, true);
                        idlePauseDone = true;
                    }
                    return;
                }

                if (!tauntDone)
                {
                    // Waits for AnimPlayed(1.25f) on the taunt before marking it done.
                    if (parent.anim.AnimPlayed(1.25f))
                    {
                        tauntDone = true;
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// Always ends at TeleStrikeGuyPos, including in boss rush where the taunt phase never
        /// moved it there.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            parent.transform.position = LightningBoss.TeleStrikeGuyPos;
        }
    }

    /// <summary>
    /// Plays the victory sequence, hides both actors and destroys them one second later; the flags
    /// make each step run once.
    /// </summary>
    public class LightningBossOutroState : State<LightningBoss>
    {
        private bool frameSkipped;
        private bool destroyQueued;
        private bool fistPumpPlayed;
        private bool fistPumpDelayDone;

        public LightningBossOutroState(string newName, FSM newFSM, LightningBoss newEnt) : base(newName, newFSM, newEnt)
        {
        }

        public override void OnEnter()
        {
            frameSkipped = false;
            destroyQueued = false;
            fistPumpPlayed = false;
            fistPumpDelayDone = false;
            parent.anim.Play("Outro", -1, 0.0f);
            parent.Partner.MoveAndAnimate(parent.transform.position + Vector3.right, "FistPump", false, 0.0f, true, true, true);
        }

        public override void Update()
        {
            // After the destroys are queued every later Update returns here, so Destroy is not
            // scheduled twice.
            if (destroyQueued)
                return;

            // Skips one frame so AnimPlayed is read only after the Outro clip has had a frame to
            // start.
            if (!frameSkipped)
            {
                frameSkipped = true;
                return;
            }

            if (!fistPumpPlayed)
            {
                // Holds the partner's FistPump at 0.0 while the boss Outro plays, then calls it
                // with 1.0 once the Outro reports done, shaking the camera at that moment.
                if (!parent.anim.AnimPlayed(1.0f))
                {
                    parent.Partner.PlayAnim("FistPump", 0.0f);
                }
                else
                {
                    parent.Partner.PlayAnim("FistPump", 1.0f);
                    fistPumpPlayed = true;
                    CameraController.ShakeCamera(0.3f);
                }
                return;
            }

            // Waits further until AnimPlayed(1.15f) before the finale.
            if (!fistPumpDelayDone)
            {
                if (!parent.anim.AnimPlayed(1.15f))
                {
                    return;
                }
                fistPumpDelayDone = true;
            }

            parent.anim.Play("Hidden");

            parent.Partner.SpawnTeleportEffect(parent.Partner.transform.position, true, false, false);
            parent.Partner.PlayAnim("Hidden", 0.0f);

            LightningBoss.EmitStatueMetalBreak(parent.transform.position);

            // The destroys are delayed by 1.0 second, so the teleport and break effects emitted
            // just before them play while both objects still exist.
            if (parent.Partner.gameObject != null)
            {
                Destroy(parent.Partner.gameObject, 1.0f);
            }

            if (parent.gameObject != null)
            {
                Destroy(parent.gameObject, 1.0f);
            }

            destroyQueued = true;
        }
    }

    public class LightningBossIdleState : BossIdleState
    {
        public LightningBoss parent;

        public LightningBossIdleState(string newName, FSM newFSM, LightningBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        /// <summary>
        /// On each return to idle the partner is hidden one unit to the right, the boss faces right
        /// and taunts, and only the boss hurtbox is active.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            parent.Partner.MoveAndAnimate(parent.transform.position + Vector3.right, "Hidden");
            parent.FaceTarget(parent.transform.position + Vector3.right);
            parent.anim.Play("Taunt", -1, 0.0f);
            parent.SetColliderStatus(true, false);
        }
    }

    public class LightningBossReadyState : BossReadyState
    {
        private bool partnerReadyPlayed;
        public LightningBoss parent;

        public LightningBossReadyState(string newName, FSM newFSM, LightningBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        /// <summary>
        /// The partner is hidden and its collider is off before the base ready logic runs.
        /// </summary>
        public override void OnEnter()
        {
            parent.SetColliderStatus(true, false);
            partnerReadyPlayed = false;
            parent.Partner.PlayAnim("Hidden", 0.0f);

            base.OnEnter();

            // Set after base.OnEnter so it overrides whatever value the base assigned.
            idlePlayed = true;
            parent.FaceTarget(parent.transform.position + Vector3.right);
        }

        /// <summary>
        /// Left empty, so no base windup behaviour runs during Ready.
        /// </summary>
        public override void WindupUpdate()
        {

        }

        public override void PlayFlair()
        {
            base.PlayFlair();
            parent.anim.Play("ReadyEnd", -1, 0.0f);
        }

        /// <summary>
        /// Brings the partner back in Ready mode at the boss position and stacks three aura bursts
        /// upward at 0, 1 and 1.5 units with 0.0, 0.1 and 0.2 second delays.
        /// </summary>
        public override void PlayEndFlair()
        {
            base.PlayEndFlair();

            parent.anim.Play(idleAnimName, -1, 0.0f);
            parent.Partner.QueueMode("Ready", parent.transform.position);

            PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect").Emit(2, parent.transform.position);
            PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect").Emit(1, parent.transform.position + Vector3.up, delayTime: 0.1f);
            PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect").Emit(1, parent.transform.position + Vector3.up * 1.5f, delayTime: 0.2f);
        }
    }

    public class LightningBossHurtState : BossHurtState
    {
        public LightningBoss parent;

        public LightningBossHurtState(string newName, FSM newFSM, LightningBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        /// <summary>
        /// The partner's Taunt is queued before base.OnEnter, so it is already set when the base
        /// hurt logic runs.
        /// </summary>
        public override void OnEnter()
        {
            parent.Partner.QueueMode("Taunt", parent.transform.position + Vector3.right);

            base.OnEnter();

            parent.FaceTarget(parent.transform.position + Vector3.right);
        }
    }

    public class LightningBossDeadState : BossDeadState
    {
        public LightningBoss parent;

        public LightningBossDeadState(string newName, FSM newFSM, LightningBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        /// <summary>
        /// The partner is destroyed and the Blender familiars are killed before the base death
        /// handling runs.
        /// </summary>
        public override void OnEnter()
        {
            Destroy(parent.Partner.gameObject);

            (parent.blenderState as LightningBossShockBlenderState).ResetAllMinions();

            base.OnEnter();
        }
    }

    /// <summary>
    /// Has two modes. Normally seven orbs are aimed past the target. As the ultimate, 50 orbs
    /// follow a random zig-zag path over the grid with warnings drawn ahead and corner streams. In
    /// both modes the partner dashes to each orb 0.5 seconds after it spawns, consuming orbList
    /// front first.
    /// </summary>
    public class LightningBossTeleStrikeState : BossUltimateState
    {
        /// <summary>
        /// Sizes ultPathArr and sets atkCount in ultimate mode.
        /// </summary>
        private const int UltAtkCount = 50;

        /// <summary>
        /// Two separate cursors into ultPathArr: the spawn counter places orbs and the dash counter
        /// sends the partner, trailing by the dash timer's 0.5-second lead-in.
        /// </summary>
        private int ultSpawnCounter = 0;
        private int ultDashCounter = 0;
        private ShockBurstOrb currentBO;
        private Vector2[] ultPathArr = new Vector2[UltAtkCount];

        private Vector2 prevOrbLocation;
        private Vector2 currOrbLocation;
        /// <summary>
        /// How many path steps ahead warnings are drawn, set to (int)Lerp(2, 0, difficulty). For
        /// example, 0.4 gives 1.2, which truncates to 1, and 1.0 gives 0.
        /// </summary>
        private int warningCount = 2;
        /// <summary>
        /// Queue of spawned orbs: CreateBurstOrb appends to it and each dash tick removes the first
        /// entry.
        /// </summary>
        private List<ShockBurstOrb> orbList = new List<ShockBurstOrb>();

        private int orbStopwatchID;
        private bool orbCompleted;

        private int dashStopwatchID;
        private bool dashCompleted;

        private bool ultAnimPlayed;
        private bool timersStarted;

        private bool batThrown;

        /// <summary>
        /// Default values only; OnEnter overwrites atkCount and atkInterval for the chosen mode.
        /// </summary>
        private int atkCount = 7;
        private float atkInterval = 0.35f;
        /// <summary>
        /// Distance past the target that non-ultimate orbs are aimed at.
        /// </summary>
        private float overShootValue = 3.0f;

        public LightningBoss parent;

        /// <summary>
        /// Set only when OnEnter gets past DashToPosition. When the dash detour leaves this state,
        /// OnExit sees false and skips base.OnExit and the strike effects.
        /// </summary>
        private bool dashToPosCompleted;

        public LightningBossTeleStrikeState(string newName, FSM newFSM, LightningBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        /// <summary>
        /// When a dash starts, everything after the first return is skipped, and it runs on
        /// re-entry after the dash.
        /// </summary>
        public override void OnEnter()
        {
            if (parent.DashToPosition(this.name, LightningBoss.TeleStrikeGuyPos))
            {
                return;
            }
            dashToPosCompleted = true;

            ultAnimPlayed = false;
            timersStarted = false;
            batThrown = false;

            base.OnEnter();

            parent.SetColliderStatus(true, true);
            parent.Partner.MoveAndAnimate(LightningBoss.TeleStrikeGirlPos, "Lookout");
            // The partner's dash delay is set to 0.05 seconds for the strikes.
            parent.Partner.dashStopwatch.SetDelay(0.05f);

            //Init stopwatches
            windupTime = StdWindupTime;
            // The windup stopwatch runs for 1.25 times windupTime, and the exit lasts 1.75 times
            // StdExitTime.
            windupStopwatchID = ChaosStopwatch.Begin(windupTime * 1.25f);

            exitTime = StdExitTime * 1.75f;

            warningCount = (int)Mathf.Lerp(2.0f, 0.0f, currentDiffValue);

            //Init atkCount
            orbList.Clear();
            // The ultimate uses 50 attacks at 0.125-second intervals and builds the full path
            // first, drawing the warning for step 0 to 1 at once. The normal mode uses 7 attacks
            // at 0.9 times windupTime.
            if (isUltimate)
            {
                ultSpawnCounter = 0;
                ultDashCounter = 0;

                atkCount = UltAtkCount;
                atkInterval = 0.125f;

                DeterminePath();
                QueueWarning(0, 1);
            }
            else
            {
                atkCount = 7;
                atkInterval = windupTime * 0.9f;
            }

            //Prepare orbs
            prevOrbLocation = parent.transform.position;
            orbCompleted = false;
            dashCompleted = false;

            // The ultimate strikes lightning at the boss immediately, with hit and aura bursts 2.5
            // units up and half a unit to the side.
            if (isUltimate)
            {
                parent.anim.Play("HammerSummon", -1, 0.0f);

                //Create strike immediately
                Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, parent.transform.position);
                PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(2, parent.transform.position + Vector3.up * 2.5f + Globals.Vector3RightHalf);
                PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect").Emit(2, parent.transform.position + Vector3.up * 2.5f + Globals.Vector3RightHalf);
            }
            else
            {
                parent.anim.Play("BatSpawn", -1, 0.0f);
            }
        }

        /// <summary>
        /// Aims overShootValue units past the target along the line from the previous orb, plus up
        /// to 0.5 units of random jitter. For example, a previous orb at (0,0) and a target at
        /// (4,0) give about (7,0). With no target it uses the boss position plus jitter.
        /// </summary>
        private Vector2 GetOverShootPosition(Vector3 givenPosition)
        {
            return (parent.UpdateTargetInfo() == null ? parent.transform.position : parent.closestTargetInfo.position + overShootValue * (parent.closestTargetInfo.position - givenPosition).normalized)
                + (Vector3)Random.insideUnitCircle * 0.5f;
        }

        public override void ExecuteSkill()
        {
            if (!timersStarted)
            {
                // Both stopwatches share the interval and count but start at delays 0.0 and 0.5,
                // so each partner dash follows its orb by half a second.
                orbStopwatchID = ChaosStopwatch.Begin(0.0f, true, atkInterval, atkCount);
                dashStopwatchID = ChaosStopwatch.Begin(0.5f, true, atkInterval, atkCount);
                timersStarted = true;
            }

            if (!orbCompleted)
            {
                switch (ChaosStopwatch.CheckInterval(orbStopwatchID))
                {
                    case StopwatchState.Ready:
                        if (isUltimate)
                        {
                            if (!ultAnimPlayed)
                            {
                                ultAnimPlayed = true;
                                parent.anim.Play("BatSpin", -1, 0.0f);
                            }

                            // In the ultimate, each orb lands on the next path point and a warning
                            // is drawn for the segment warningCount steps ahead. For example, with
                            // warningCount 2, the orb at step 5 draws the line from path[7] to
                            // path[8].
                            currOrbLocation = ultPathArr[ultSpawnCounter];
                            QueueWarning(ultSpawnCounter + warningCount, 1);

                            // Every five steps the arena corners light up: at step%5 == 2 a
                            // 0.25-second warning rectangle, and at step%5 == 4 the damaging
                            // streams. At 0.125 seconds per step, the warning spans exactly the
                            // two steps before the streams.
                            switch (ultSpawnCounter % 5)
                            {
                                case 2:
                                    CreateLightningCorners(false);
                                    break;
                                case 4:
                                    CreateLightningCorners(true);
                                    break;
                            }

                            ultSpawnCounter++;

                            //Flay swing sound every 2nd ult so sound doesn't spam so much
                            if (ultSpawnCounter % 2 == 0)
                            {
                                SoundManager.PlayAudioWithDistance("StandardHeavySwing", parent.transform.position, null, 24.0f, 0.35f);
                                LightningBurst.CreateBurst(parent.transform.position + Vector3.up, parent.skillCategory, skillID, 3, 2.0f);
                            }
                        }
                        else
                        {
                            // In normal mode each orb is aimed past the target from the previous
                            // orb, and the boss turns toward it and swings.
                            currOrbLocation = GetOverShootPosition(prevOrbLocation);
                            parent.FaceTarget(currOrbLocation);
                            parent.anim.Play("BatSwing", -1, 0.0f);
                        }

                        CreateBurstOrb(currOrbLocation);
                        prevOrbLocation = currOrbLocation;
                        break;
                    case StopwatchState.Done:
                        orbCompleted = true;
                        break;
                }
            }

            if (!dashCompleted)
            {
                switch (ChaosStopwatch.CheckInterval(dashStopwatchID))
                {
                    case StopwatchState.Ready:
                        // Skips a tick when no orb is queued.
                        if (orbList.Count <= 0)
                        {
                            break;
                        }

                        if (isUltimate)
                        {
                            currOrbLocation = ultPathArr[ultDashCounter];
                            ultDashCounter++;
                        }
                        else
                        {
                            // In normal mode the partner dashes to the queued orb's throw target;
                            // in the ultimate it follows the same path index the orbs used,
                            // through ultDashCounter.
                            currOrbLocation = orbList[0].throwScript.targetPosition;
                        }

                        // The partner is handed the orb it is dashing to before its Dash mode is
                        // queued, then the orb leaves the queue.
                        parent.Partner.currentBO = orbList[0];
                        parent.Partner.QueueMode("Dash", currOrbLocation, 2, skillID, isUltimate ? 2 : 1);
                        orbList.RemoveAt(0);
                        break;
                    // The skill completes when the dash timer finishes, not the orb timer, because
                    // the dash timer ends 0.5 seconds later.
                    case StopwatchState.Done:
                        dashCompleted = true;

                        base.ExecuteSkill();

                        if (isUltimate)
                        {
                            parent.anim.Play("HammerEnd", -1, 0.0f);
                            PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect").Emit(3, parent.transform.position + Vector3.up * 2.0f + Globals.Vector3LeftHalf * parent.transform.localScale.x);
                        }
                        else
                        {
                            parent.anim.Play("BatThrow", -1, 0.0f);
                        }
                        break;
                }
            }
        }

        public override void Update()
        {
            // In normal mode, once the dashes are done and BatThrow reports AnimPlayed(0.34f), the
            // bat is thrown once from the boss position, passing the inverse of isFacingRight.
            if (!isUltimate && !batThrown && dashCompleted && parent.anim.AnimPlayed(0.34f))
            {
                parent.bossBat.Throw(parent.transform.position, !parent.isFacingRight);
                batThrown = true;
            }

            base.Update();
        }

        public override void OnExit()
        {
            // Skipped when leaving for the dash detour; the flag is cleared so the next real exit
            // also needs a fresh OnEnter.
            if (!dashToPosCompleted)
            {
                return;
            }
            dashToPosCompleted = false;

            base.OnExit();

            //Create lightning strike at the end of animation
            Vector2 targetPos = parent.transform.position + Vector3.right * 0.875f * parent.transform.localScale.x;

            ParticleEffect pe = PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter");
            pe.Emit(5, targetPos, ParticleEffectOverrides.StartSpeed1);
            PoolManager.GetPoolItem<ParticleEffect>("MetalSparkEmitter").Emit(6, targetPos);

            this.ChaosInst<LightningStrike>(LightningStrike.Prefab, targetPos);
            LightningBurst.CreateBurst(targetPos, "", "", 1, 1.0f);

            SoundManager.PlayWithDistAndSPR("ShatterStone", targetPos);
        }

        /// <summary>
        /// Each orb starts one unit below the boss and is initialized with level 2 in the ultimate
        /// and 1 otherwise, its target and 0.275. Only normal-mode orbs use the initial burst.
        /// </summary>
        private void CreateBurstOrb(Vector2 givenPosition)
        {
            currentBO = parent.GetBossPoolItem<ShockBurstOrb>();
            currentBO.transform.position = parent.transform.position + Vector3.down;
            currentBO.Init(parent.skillCategory, skillID, (isUltimate ? 2 : 1), givenPosition, 0.275f);
            currentBO.useInitBurst = !isUltimate;
            orbList.Add(currentBO);
        }

        /// <summary>
        /// Picks one random grid point per attack, with the column ping-ponging across the four
        /// columns. A start offset of 2 gives columns 2,3,2,1,0,1,2,3..., and an offset of 5 gives
        /// 1,0,1,2,3,2,1,0...
        /// </summary>
        private void DeterminePath()
        {
            int gridIndex, gridCount;

            int indexOffset = (Globals.RandBool ? 2 : 5);
            for (int i = 0; i < atkCount; i++)
            {
                gridIndex = GetPingPong(i + indexOffset, 3);
                gridCount = parent.gridArray[gridIndex].Count;
                ultPathArr[i] = parent.gridArray[gridIndex][Random.Range(0, gridCount)];
            }
        }

        /// <summary>
        /// Bounces between 0 and givenMax inclusive. With max 3: 2 gives 2, 3 gives 3, 4 gives 2, 5
        /// gives 1 and 6 gives 0. A max of 0 or less returns 0.
        /// </summary>
        private int GetPingPong(int givenValue, int givenMax)
        {
            if (givenMax <= 0)
            {
                return 0;
            }

            if ((int)(givenValue / (float)givenMax) % 2 == 0)
            {
                return givenValue % givenMax;
            }
            else
            {
                return givenMax - (givenValue % givenMax);
            }
        }

        /// <summary>
        /// Each warning reads path[i+1], so a request whose end reaches atkCount is dropped. With
        /// 50 attacks, index 48 draws 48 to 49 and index 49 draws nothing.
        /// </summary>
        private void QueueWarning(int givenIndex, int givenCount = 1)
        {
            if ((givenIndex + givenCount) >= atkCount)
            {
                return;
            }

            for (int i = givenIndex; i < givenIndex + givenCount; i++)
            {
                parent.CreateWarning(ultPathArr[i] + Vector2.up, ultPathArr[i + 1] + Vector2.up, 0.5f);
            }
        }

        /// <summary>
        /// Links the corners 0 to 1, 1 to 3, 3 to 2 and 2 to 0, which traces the left, bottom,
        /// right and top edges of the arena, either as 0.25-second warnings or as single-hit
        /// streams 1.5 units wide.
        /// </summary>
        private void CreateLightningCorners(bool givenStatus)
        {
            if (givenStatus)
            {
                parent.CreateStream(skillID, parent.cornerList[0], parent.cornerList[1], 1, 0.1f, 1.5f, 1);
                parent.CreateStream(skillID, parent.cornerList[1], parent.cornerList[3], 1, 0.1f, 1.5f, 1);
                parent.CreateStream(skillID, parent.cornerList[3], parent.cornerList[2], 1, 0.1f, 1.5f, 1);
                parent.CreateStream(skillID, parent.cornerList[2], parent.cornerList[0], 1, 0.1f, 1.5f, 1);
            }
            else
            {
                parent.CreateWarning(parent.cornerList[0], parent.cornerList[1], 0.25f);
                parent.CreateWarning(parent.cornerList[1], parent.cornerList[3], 0.25f);
                parent.CreateWarning(parent.cornerList[3], parent.cornerList[2], 0.25f);
                parent.CreateWarning(parent.cornerList[2], parent.cornerList[0], 0.25f);
            }
        }
    }

    /// <summary>
    /// Slams, launches the partner, and spawns four nested shock boxes on the target's position at
    /// entry. After a second windup the partner lands a unit below that spot.
    /// </summary>
    public class LightningBossShrinkBoxState : BossSkillState
    {
        private ShockBox currentSB;
        private int boxCount = 4;
        private float rangeSpread = 3.0f;
        private Vector2 targetPosition;

        private bool slamPlayed;
        private bool standPlayed;
        private bool crossArmPlayed;

        public LightningBoss parent;

        public LightningBossShrinkBoxState(string newName, FSM newFSM, LightningBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        /// <summary>
        /// The windup is 2.5 times the standard. Its stopwatch covers 0.75 of it, and the first
        /// ExecuteSkill restarts it for another 0.75, so the landing comes about 1.5 windups after
        /// entry.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            parent.SetColliderStatus(true, false);

            slamPlayed = false;
            standPlayed = false;
            crossArmPlayed = false;

            windupTime = StdWindupTime * 2.5f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime * 0.75f);

            exitTime = StdExitTime * 2.0f;

            parent.anim.Play("GroundSlam", -1, 0.0f);

            parent.Partner.SpawnTeleportEffect(parent.Partner.transform.position, isLanding: true, skipLandingStrike: true);
            parent.Partner.QueueMode("Takeoff", Vector2.zero);
            // The partner's jump lasts the whole windupTime, so it stays airborne through both
            // stopwatch periods.
            parent.Partner.takeoffState.jumpTime = windupTime;

            // The target spot is fixed at entry and is not updated later; boxes and landing all
            // use it.
            targetPosition = parent.closestTargetInfo.hurtBoxPosition;
            SoundManager.PlayAudioWithDistance("ElectricSwoop", targetPosition, null, 24.0f, -1.0f);

            for (int i = 1; i <= boxCount; i++)
            {
                CreateShockBox(targetPosition, i);
            }
        }

        /// <summary>
        /// Restarts GroundSlam at frame 0 each windup frame until the slam has fired, holding the
        /// pose.
        /// </summary>
        public override void WindupUpdate()
        {
            if (!slamPlayed)
            {
                parent.anim.Play("GroundSlam", -1, 0.0f);
            }
        }

        public override void Update()
        {
            base.Update();

            // Stand starts after 25% of the exit time, and CrossArms once Stand has played
            // through.
            if (!standPlayed && exitQueued && ChaosStopwatch.GetTimePercentage(exitStopwatchID) > 0.25f)
            {
                parent.anim.Play("Stand", -1, 0.0f);
                standPlayed = true;
            }
            else if (standPlayed && !crossArmPlayed && parent.anim.AnimPlayed(1.0f))
            {
                parent.anim.Play("CrossArms", -1, 0.0f);
                crossArmPlayed = true;
            }
        }

        /// <summary>
        /// Two-step skill: the first call slams and restarts the windup, and the second finishes
        /// the skill, lands the partner with level 2 and turns both colliders on.
        /// </summary>
        public override void ExecuteSkill()
        {
            if (!slamPlayed)
            {
                slamPlayed = true;
                windupStopwatchID = ChaosStopwatch.Begin(windupTime * 0.75f);

                parent.anim.Play("GroundSlam", -1, 0.5f);

                //Emit effects
                PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 0.5f, -1, -1, parent.transform.position);
                PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, parent.transform.position);
                CameraController.ShakeCamera(0.25f);
            }
            else
            {
                base.ExecuteSkill();
                parent.Partner.QueueMode("Land", targetPosition + Vector2.down, 1, skillID, 2);
                parent.SetColliderStatus(true, true);
                LightningBurst.CreateBurst(targetPosition, "", "", 1, 1.5f);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.SetColliderStatus(true, true);
        }

        private void CreateShockBox(Vector2 givenPosition, int givenIndex)
        {
            currentSB = this.ChaosInst<ShockBox>(ShockBox.Prefab, givenPosition);
            // Larger boxes get bigger range and shorter last arguments. With windupTime W, index 1
            // gets 3.0, 8, 0.5W and 2W/3, and index 4 gets 12.0, 5, 0.5W and W/3.
            currentSB.Initialize(parent, skillID, givenIndex * rangeSpread, 9 - givenIndex, windupTime * 0.5f, (windupTime * 2.0f) / (givenIndex + 2.0f));
        }
    }

    /// <summary>
    /// Spawns five orbs in a ring of radius 5 around a point ahead of the target. The partner then
    /// lands in the middle, and after 0.25 seconds all orbs activate their net.
    /// </summary>
    public class LightningBossShockNetState : BossSkillState
    {
        private Vector2 spawnPosition;
        private Vector2 targetPosition;
        /// <summary>
        /// Rotates the ring by 0 to 4 slots out of 25 so the orb layout varies per cast.
        /// </summary>
        private int randomSeed;
        private int orbCount = 5;

        private MetalOrb currentMO;
        private List<MetalOrb> moList = new List<MetalOrb>();

        private bool slamPlayed;
        private bool standPlayed;
        private bool crossArmPlayed;

        private bool landStarted;
        private bool landCompleted;
        /// <summary>
        /// Gap between the partner's landing and the net activation.
        /// </summary>
        private ChaosQuickStopwatch landStopwatch = new ChaosQuickStopwatch(0.25f);

        /// <summary>
        /// The field radius of 5 matches the ring radius used by GetCalculatedPosition; the
        /// lifetime is set to windupTime when the orbs spawn.
        /// </summary>
        private ParticleSystemOverride lfOverride = new ParticleSystemOverride() { radius = 5.0f };

        public LightningBoss parent;

        public LightningBossShockNetState(string newName, FSM newFSM, LightningBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            slamPlayed = false;
            standPlayed = false;
            crossArmPlayed = false;

            windupTime = StdWindupTime * 0.75f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);

            exitTime = StdExitTime * 3.0f;

            // The spawn point is the target's leading position at entry.
            spawnPosition = parent.GetTrackingPosition();
            parent.SetColliderStatus(true, false);

            parent.anim.Play("GroundSlam", -1, 0.0f);
            parent.Partner.PlayAnim("Takeoff", 0.0f);

            CameraController.ShakeCamera(0.25f);
            ParticleEffect pe = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect");
            pe.Emit(2, spawnPosition);
            pe.Emit(1, spawnPosition + Vector2.up, delayTime: 0.1f);
            pe.Emit(1, spawnPosition + Vector2.up * 1.5f, delayTime: 0.2f);

            landStarted = false;
            landCompleted = false;
        }

        public override void Update()
        {
            base.Update();

            // Stand starts after 25% of the exit time, and CrossArms once Stand has played
            // through.
            if (!standPlayed && exitQueued && ChaosStopwatch.GetTimePercentage(exitStopwatchID) > 0.25f)
            {
                parent.anim.Play("Stand", -1, 0.0f);
                standPlayed = true;
            }
            else if (standPlayed && !crossArmPlayed && parent.anim.AnimPlayed(1.0f))
            {
                parent.anim.Play("CrossArms", -1, 0.0f);
                crossArmPlayed = true;
            }
        }

        /// <summary>
        /// Three steps: the first call slams, spawns the orbs and restarts the windup; the next
        /// lands the partner and starts a 0.25-second wait; the call after that wait fires the
        /// nets.
        /// </summary>
        public override void ExecuteSkill()
        {
            if (!slamPlayed)
            {
                slamPlayed = true;
                CreateAllOrbs();

                windupStopwatchID = ChaosStopwatch.Begin(windupTime);
                return;
            }

            if (!landCompleted)
            {
                if (!landStarted)
                {
                    landStarted = true;
                    landStopwatch.IsRunning = true;
                    parent.Partner.QueueMode("Land", spawnPosition, 1, skillID, 2);
                    parent.Partner.PlayAnim("PBAoEWindup", 0.0f);
                    parent.Partner.lightningAuraEmitter.Play(14.0f, (Vector2)parent.Partner.transform.position + Vector2.up);
                    parent.SetColliderStatus(true, true);
                }

                // Returning here leaves landCompleted false, so the next ExecuteSkill call checks
                // the stopwatch again.
                if (landStopwatch.IsRunning)
                {
                    return;
                }

                landCompleted = true;
            }

            base.ExecuteSkill();

            // Walks backward and skips destroyed orbs; the list is cleared so OnExit has nothing
            // left to reset.
            for (int i = moList.Count - 1; i >= 0; i--)
            {
                if (moList[i] != null)
                {
                    moList[i].ActivateNet(null);
                }
            }
            moList.Clear();

            if (!slamPlayed)
            {
                slamPlayed = true;
                parent.anim.Play("GroundSlam", -1, 1.0f);
            }
            parent.Partner.PlayAnim("PBAoELoop", 0.0f);
            parent.Partner.lightningAuraEmitter.Play(20.0f, (Vector2)parent.Partner.transform.position + Vector2.up);
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(8, (Vector2)parent.Partner.transform.position + Vector2.up);
        }

        public override void OnExit()
        {
            base.OnExit();

            // Resets any orbs still listed, which happens when the state exits before the nets
            // fire.
            for (int i = moList.Count - 1; i >= 0; i--)
            {
                if (moList[i] != null)
                {
                    moList[i].Reset();
                }
            }
            moList.Clear();

            parent.Partner.lightningAuraEmitter.Stop();
            parent.Partner.PlayAnim("Idle", 0.0f);
            parent.SetColliderStatus(true, true);
        }

        /// <summary>
        /// Each orb stores three points: the center one unit above spawnPosition, and the ring
        /// slots (i+3)%5 and (i+1)%5 around that raised center. Orb 0 links to 1 and 3 and orb 1 to
        /// 2 and 4, so the links form both the pentagon and the star through it.
        /// </summary>
        private void CreateAllOrbs()
        {
            parent.anim.Play("GroundSlam", -1, 0.5f);

            //Emit effects
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 0.5f, -1, -1, parent.transform.position);
            PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, parent.transform.position);

            CameraController.ShakeCamera(0.25f);

            targetPosition = spawnPosition + Vector2.up;
            randomSeed = Random.Range(0, orbCount);

            lfOverride.startLifetime = windupTime;
            PoolManager.GetPoolItem<ParticleEffect>("LightningField").Emit(25, spawnPosition, lfOverride);

            for (int i = 0; i < orbCount; i++)
            {
                moList.Add(CreateMetalOrb(GetCalculatedPosition(spawnPosition, i), skillID, 5));
                moList[i].lsList.Add(targetPosition);
                moList[i].lsList.Add(GetCalculatedPosition(targetPosition, (i + 3) % orbCount));
                moList[i].lsList.Add(GetCalculatedPosition(targetPosition, (i + 1) % orbCount));
            }
        }

        private MetalOrb CreateMetalOrb(Vector2 givenPosition, string givenID, int givenCount = 5)
        {
            currentMO = Globals.ChaosInst<MetalOrb>(MetalOrb.Prefab, parent.bossObjects, givenPosition);
            currentMO.SetSkillInfo(parent.skillCategory, givenID);
            currentMO.hitCount = givenCount;
            return currentMO;
        }

        private Vector2 GetCalculatedPosition(Vector2 givenPosition, int givenIndex)
        {
            // Selects slot i*5 + randomSeed of 25 circle positions, scaled by 5. For example, seed
            // 2 puts orb 1 in slot 7.
            return givenPosition + 5.0f * Globals.GetCirclePositionVector(orbCount * 5, givenIndex * 5 + randomSeed);
        }
    }

    /// <summary>
    /// Summons three metal familiars around the boss. On the next cast any survivors are burst and
    /// dropped, and on death they are killed.
    /// </summary>
    public class LightningBossShockBlenderState : BossSkillState
    {
        private OrbMetalFamiliar currentOF;
        private List<OrbMetalFamiliar> orbList = new List<OrbMetalFamiliar>();
        private int spawnCount = 3;
        private float spawnRange = 3.0f;
        private Vector2 currentPosition;

        private bool orbsSpawned;
        private bool standPlayed;
        private bool crossArmPlayed;

        /// <summary>
        /// One modifier instance, built in the constructor, is added to every summoned familiar's
        /// health stat.
        /// </summary>
        private NumVarStatMod healthMod;

        public LightningBoss parent;

        public LightningBossShockBlenderState(string newName, FSM newFSM, LightningBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            healthMod = new NumVarStatMod(newName, 25.0f, 10, VarStatModType.Override, true);
        }

        private bool dashToPosCompleted;

        /// <summary>
        /// Dashes to BlenderGuyPos first. Destroyed entries are pruned, and familiars left from the
        /// previous cast are burst with a delay of twice windupTime and removed from the list.
        /// </summary>
        public override void OnEnter()
        {
            if (parent.DashToPosition(this.name, LightningBoss.BlenderGuyPos))
            {
                return;
            }
            dashToPosCompleted = true;

            base.OnEnter();

            parent.SetColliderStatus(true, true);
            parent.Partner.MoveAndAnimate(LightningBoss.BlenderGirlPos, "FistPump", true, 0.0f, false, false, false);

            orbsSpawned = false;
            standPlayed = false;
            crossArmPlayed = false;

            windupTime = StdWindupTime * 0.75f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            exitTime = StdExitTime * 3.0f;

            CleanOrbList();
            if (orbList.Count > 0)
            {
                BurstAllOrbs(true, windupTime * 2.0f);
            }

            parent.anim.Play("GroundSlam", -1, 0.0f);
        }

        /// <summary>
        /// Restarts GroundSlam at frame 0 each windup frame until the familiars have been summoned.
        /// </summary>
        public override void WindupUpdate()
        {
            if (!orbsSpawned)
            {
                parent.anim.Play("GroundSlam", -1, 0.0f);
            }
        }

        public override void Update()
        {
            base.Update();

            // Stand starts after 30% of the exit time and CrossArms after 60%.
            if (exitQueued)
            {
                if (!standPlayed && ChaosStopwatch.GetTimePercentage(exitStopwatchID) > 0.30f)
                {
                    standPlayed = true;
                    parent.anim.Play("Stand", -1, 0.0f);
                }
                else if (!crossArmPlayed && ChaosStopwatch.GetTimePercentage(exitStopwatchID) > 0.60f)
                {
                    crossArmPlayed = true;
                    parent.anim.Play("CrossArms", -1, 0.0f);
                }
            }
        }

        /// <summary>
        /// The first call summons and slams, then restarts the windup. The second finishes the
        /// skill and bursts every familiar with givenStatus false, which keeps them listed for the
        /// next cast or for ResetAllMinions.
        /// </summary>
        public override void ExecuteSkill()
        {
            if (!orbsSpawned)
            {
                orbsSpawned = true;
                SummonAllOrbs();

                parent.anim.Play("GroundSlam", -1, 0.5f);

                //Emit effects
                PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 0.5f, -1, -1, parent.transform.position);
                PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, parent.transform.position);
                CameraController.ShakeCamera(0.25f);

                windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            }
            else
            {
                base.ExecuteSkill();

                parent.Partner.PlayAnim("FistPump", 1.0f);

                BurstAllOrbs(false, 0.0f, true);
            }
        }

        public override void OnExit()
        {
            if (!dashToPosCompleted)
            {
                return;
            }
            dashToPosCompleted = false;

            base.OnExit();
        }

        private void SummonAllOrbs()
        {
            currentPosition = parent.transform.position;
            for (int i = 0; i < spawnCount; i++)
            {
                // Places the three familiars at circle positions 0, 1 and 2 of 3, scaled by 3
                // around the boss.
                SummonMetalOrb(currentPosition + spawnRange * Globals.GetCirclePositionVector(spawnCount, i));
            }
        }

        private void SummonMetalOrb(Vector2 givenPosition)
        {
            // Spawned under the boss's parent transform and tied to this boss as summoner, so its
            // attacks carry this skill's category and ID.
            currentOF = (OrbMetalFamiliar)Enemy.Spawn("OrbMetalFamiliar", givenPosition, parent.transform.parent, false, true, false, false, true);
            currentOF.parentSummoner = parent.gameObject;
            currentOF.summoned = true;
            currentOF.health.healthStat.AddMod(healthMod);
            currentOF.attack.SetAttackInfo(parent.skillCategory, skillID);
            currentOF.skillCategory = parent.skillCategory;
            currentOF.attackSkillID = skillID;

            orbList.Add(currentOF);
        }

        /// <summary>
        /// Walks backward so RemoveAt does not shift entries that are still to be checked.
        /// </summary>
        private void CleanOrbList()
        {
            for (int i = orbList.Count - 1; i >= 0; i--)
            {
                if (orbList[i] == null)
                {
                    orbList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Walks backward because givenStatus true removes every entry, null or not, after queueing
        /// its burst.
        /// </summary>
        private void BurstAllOrbs(bool givenStatus, float burstDelay = 0.0f, bool emitHitEffect = false)
        {
            for (int i = orbList.Count - 1; i >= 0; i--)
            {
                if (orbList[i] != null)
                {
                    orbList[i].QueueBurst(2.5f, burstDelay, givenStatus, emitHitEffect);
                }

                if (givenStatus)
                {
                    orbList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Forces each living familiar into Dead with health set to -1; the list itself is not
        /// cleared here.
        /// </summary>
        public void ResetAllMinions()
        {
            foreach (OrbMetalFamiliar metalOrb in orbList)
            {
                if (metalOrb == null)
                {
                    continue;
                }

                metalOrb.health.healthStat.CurrentValue = -1;
                metalOrb.fsm.ChangeState("Dead");
            }
        }
    }

    /// <summary>
    /// Circles five orbs around the boss and, on each tick, pulls the next orb to the boss's arm
    /// and throws it at a led target. Starting from the second tick, the floating partner throws a
    /// javelin at the previous orb's target, and the orb bursts when that javelin lands.
    /// </summary>
    public class LightningBossSkyJavelinState : BossSkillState
    {
        private ThunderJavelin currentTJ;
        /// <summary>
        /// Loaded once when the state is constructed, for use by CreateMetalTarget.
        /// </summary>
        private GameObject targetPrefab = ChaosBundle.Get("Assets/Prefabs/Environment/MetalFloorTarget.prefab");

        private Vector2 curTargetPos;
        private Vector2 prevTargetPos;

        private int atkCount = 5;
        private float atkInterval = 0.35f;

        private int atkStopwatchID;
        private bool atkStarted;

        /// <summary>
        /// Index of the orb being pulled or thrown; it runs from 0 to atkCount and stays at
        /// atkCount after the last throw.
        /// </summary>
        private int curOrbIndex = 0;
        private Vector3 orbStartPos;

        private bool firstThrow;
        private List<ShockBurstOrb> orbList;

        private bool orbsSpawned;

        /// <summary>
        /// Fraction of the current attack interval that has passed, read each frame between ticks.
        /// </summary>
        private float atkTimePercent;
        public LightningBoss parent;

        /// <summary>
        /// Per-interval flags, reset on every Ready tick: whether the windup clip restarted and
        /// whether this interval's orb was thrown.
        /// </summary>
        private bool windupPlayed;
        private bool throwStarted;

        public LightningBossSkyJavelinState(string newName, FSM newFSM, LightningBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;

            orbList = new List<ShockBurstOrb>();
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.SetColliderStatus(true, false);

            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.25f);
            exitTime = StdExitTime * 1.75f;

            // The partner rises one unit above the boss into its jump.
            parent.Partner.MoveAndAnimate(parent.transform.position + Vector3.up, "Jump", false, 0.0f, false, false, true);
            SoundManager.PlayWithDistAndSPR("BallLightningEnd", parent.transform.position, 1.1f);

            // The interval shrinks with difficulty from 0.35 to 0.25; a difficulty of 0.5 gives
            // 0.3.
            atkInterval = Mathf.Lerp(0.35f, 0.25f, currentDiffValue);
            atkStarted = false;

            parent.anim.Play("OrbSummon", -1, 0.0f);
            orbsSpawned = false;

            curOrbIndex = 0;

            windupPlayed = false;
            throwStarted = false;

            SpawnOrbs();
        }

        public override void ExecuteSkill()
        {
            if (!atkStarted)
            {
                atkStarted = true;
                // The stopwatch ticks atkCount + 1 times (6), one more than the orbs, so the last
                // orb still gets its javelin. Ticks 2 to 5 throw javelins at prevTargetPos for
                // orbs 0 to 3, and tick 6 throws at curTargetPos for orb 4.
                atkStopwatchID = ChaosStopwatch.Begin(atkInterval, true, atkInterval, atkCount + 1);
                parent.anim.Play("FrisbeeThrowWindup", -1, 0.0f);
            }

            switch (ChaosStopwatch.CheckInterval(atkStopwatchID))
            {
                case StopwatchState.Ready:
                    windupPlayed = false;
                    if (!throwStarted)
                    {
                        ThrowOrb();
                    }
                    throwStarted = false;

                    // On the first tick there is no earlier orb yet, so no javelin is thrown.
                    if (curOrbIndex > 0)
                    {
                        // After the last orb, ThrowOrb has already copied curTargetPos into
                        // prevTargetPos, so either choice hits the final target.
                        CreateThunderJavelin(parent.Partner.transform.position, curOrbIndex >= atkCount ? curTargetPos : prevTargetPos);
                        parent.Partner.floatState.PlayThrow();
                    }

                    if (curOrbIndex < atkCount)
                    {
                        curOrbIndex++;
                    }

                    if (curOrbIndex < atkCount)
                    {
                        orbStartPos = orbList[curOrbIndex].transform.position;
                    }

                    break;
                case StopwatchState.Done:
                    parent.Partner.floatState.lastJavelinThrown = true;
                    base.ExecuteSkill();
                    break;
                default:
                    // In the first half of each interval the next orb moves toward a point 0.625
                    // below the left arm, weighted by LerpWithRange over 0 to 0.33 of the
                    // interval. In the second half the orb is thrown if it hasn't been.
                    atkTimePercent = ChaosStopwatch.GetTimePercentage(atkStopwatchID);
                    if (atkTimePercent < 0.5f)
                    {
                        if (curOrbIndex >= atkCount)
                        {
                            break;
                        }

                        orbList[curOrbIndex].transform.position = Vector3.Lerp(orbStartPos, parent.leftArmTrans.position - Vector3.up * 0.625f, Globals.LerpWithRange(0.0f, 0.33f, atkTimePercent, 0.0f, 1.0f));

                        if (!windupPlayed)
                        {

                            parent.anim.Play("FrisbeeThrowWindup", -1, 0.0f);
                            windupPlayed = true;
                        }
                    }
                    else if (!throwStarted)
                    {
                        ThrowOrb();
                    }
                    break;
            }
        }

        /// <summary>
        /// Once every orb is thrown, the partner floats once toward the final target; the
        /// inequality check and the copy into prevTargetPos stop that from repeating.
        /// </summary>
        private void ThrowOrb()
        {
            if (curOrbIndex >= atkCount)
            {
                if (prevTargetPos != curTargetPos)
                {
                    prevTargetPos = curTargetPos;
                    parent.Partner.floatState.nextTargetPos = curTargetPos;
                    parent.Partner.QueueMode("Float", GetMovePosition(prevTargetPos));
                }

                throwStarted = true;
                return;
            }

            // A destroyed orb is skipped without setting throwStarted, so the call repeats on
            // later frames.
            if (orbList[curOrbIndex] == null)
            {
                return;
            }

            // The orb snaps to the throw point first in case it was still moving.
            orbList[curOrbIndex].transform.position = parent.leftArmTrans.position - Vector3.up * 0.625f;

            UpdateTargetPosition();

            orbList[curOrbIndex].throwPosition = curTargetPos;
            orbList[curOrbIndex].FrisbeeThrow();
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(2, parent.leftArmTrans.position);

            parent.anim.Play("FrisbeeThrow", -1, 0.0f);

            SoundManager.PlayWithDistAndSPR("StandardThrow", parent.transform.position);
            SoundManager.PlayWithDistAndSPR("MetalSlash", parent.transform.position, 1.2f);

            // From the second orb on, the partner floats near the previous target while being told
            // the new one, so it is in place for the next javelin.
            if (curOrbIndex > 0)
            {
                parent.Partner.floatState.nextTargetPos = curTargetPos;
                parent.Partner.QueueMode("Float", GetMovePosition(prevTargetPos));
            }

            throwStarted = true;
        }

        /// <summary>
        /// OnEnter clears orbsSpawned just before calling this, so each cast takes five fresh pool
        /// orbs. They sit in a circle of radius 1.325 starting below the boss, in Frisbee mode with
        /// empty IDs and level 0.
        /// </summary>
        private void SpawnOrbs()
        {
            if (orbsSpawned)
            {
                return;
            }

            orbList.Clear();

            for (int i = 0; i < atkCount; i++)
            {
                orbList.Add(parent.GetBossPoolItem<ShockBurstOrb>());
                orbList[i].transform.position = parent.transform.position + (Vector3)Globals.GetRotatedCircleVector(atkCount, i, Vector2.down) * 1.325f;
                orbList[i].Init("", "", 0, parent.transform.position, atkInterval * 0.5f, ShockBurstOrbMode.Frisbee);
            }

            orbStartPos = orbList[0].transform.position;
            orbsSpawned = true;
        }

        private void UpdateTargetPosition()
        {
            prevTargetPos = curTargetPos;
            // Moves the old target into prevTargetPos and picks a new one within one unit of the
            // target's leading position.
            curTargetPos = parent.GetTrackingPosition() + Random.insideUnitCircle;
        }

        private void CreateThunderJavelin(Vector2 givenStart, Vector2 givenEnd)
        {
            currentTJ = this.ChaosInst<ThunderJavelin>(ThunderJavelin.Prefab, givenStart);

            currentTJ.InitJavelin(parent.skillCategory, skillID, 1, false, 4.75f, 0.0f, givenEnd);
            // Wires the landing event to the orb the javelin chases (orbList[curOrbIndex - 1]), so
            // that orb bursts where the javelin lands.
            if (curOrbIndex <= atkCount && curOrbIndex > 0)
            {
                currentTJ.onLandingEventHandlers += orbList[curOrbIndex - 1].Burst;
            }
        }

        private void CreateMetalTarget(Vector2 givenPosition)
        {
            Destroy(Instantiate(targetPrefab, givenPosition, Quaternion.identity), atkInterval + 0.125f);
        }

        private Vector2 GetMovePosition(Vector2 givenPosition)
        {
            // Offsets up to 2 units sideways and 0 to 2 units upward.
            return givenPosition + new Vector2(Random.Range(-2.0f, 2.0f), Random.Range(0.0f, 2.0f));
        }
    }

    /// <summary>
    /// Plays DashStart, lerps from the start to the target over dashTime, snaps to the target,
    /// plays DashEnd, then switches to queuedStateName. Every field but the flags is set by
    /// DashToPosition beforehand.
    /// </summary>
    public class LightningBossDashState : BossSkillState
    {
        public Vector3 startPos;
        public Vector3 targetPos;
        public Vector3? targetPosOverride = null;
        public string queuedStateName;

        private bool frameSkipped;
        private bool dashStartAnimDone;
        private bool dashEndAnimDone;
        private bool moveDone;

        private ChaosQuickStopwatch dashTimer;
        public float dashTime;

        public LightningBoss parent;

        public LightningBossDashState(string newName, FSM newFSM, LightningBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            // The 1.0 delay is only a placeholder; Update replaces it with dashTime before
            // starting.
            dashTimer = new ChaosQuickStopwatch(1.0f);
        }

        public override void OnEnter()
        {
            frameSkipped = false;
            dashStartAnimDone = false;
            dashEndAnimDone = false;
            moveDone = false;

            startPos = parent.transform.position;
            // Falls back to stageCenter when no override target was set.
            targetPos = targetPosOverride ?? parent.stageCenter;

            parent.anim.Play("DashStart", -1, 0.0f);
        }

        public override void Update()
        {
            // Skips one frame so AnimPlayed is read only after DashStart has had a frame to begin.
            if (!frameSkipped)
            {
                frameSkipped = true;
                return;
            }

            if (!dashStartAnimDone)
            {
                if (!parent.anim.AnimPlayed(1.0f))
                {
                    return;
                }

                // A dashTime of 0 or less never starts the timer, so the next frame snaps straight
                // to the target with no travel.
                if (dashTime > 0)
                {
                    dashTimer.SetDelay(dashTime);
                    dashTimer.IsRunning = true;
                    parent.anim.Play("DashLoop", -1, 0.0f);
                }
                dashStartAnimDone = true;
            }
            else if (!moveDone)
            {
                if (dashTimer.IsRunning)
                {
                    return;
                }

                // Snaps to the exact target, so DashToPosition's equality check sees the boss in
                // place when the skill re-enters.
                parent.transform.position = targetPos;
                parent.anim.Play("DashEnd", -1, 0.0f);
                moveDone = true;
            }
            else if (!dashEndAnimDone)
            {
                if (!parent.anim.AnimPlayed(1.0f))
                {
                    return;
                }

                parent.anim.Play("Idle", -1, 0.0f);

                LightningBoss.EmitStatueMetalBreak(parent.transform.position);

                dashEndAnimDone = true;
                // Re-enters the queued skill; because this state's name contains "Dash",
                // DashToPosition in that skill returns false and the skill proceeds.
                parent.fsm.ChangeState(queuedStateName);
            }
        }

        public override void FixedUpdate()
        {
            if (dashTimer.IsRunning)
            {
                // Runs in the physics step; for example, with dashTime 0.1, halfway through the
                // boss sits at the midpoint of start and target.
                parent.transform.position = Vector3.Lerp(startPos, targetPos, dashTimer.TimePercentage);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            // Clears the override so a dash started without one falls back to stageCenter.
            targetPosOverride = null;
        }
    }

    /// <summary>
    /// From DrumGuyPos the boss hits alternate sides six times, sending a wave toward the target
    /// each time, while the partner drums along. Only the partner is hittable.
    /// </summary>
    public class LightningBossThunderDrumState : BossSkillState
    {
        private ThunderWave currentTW;
        private Vector2 currentPosition;
        private int atkCount = 6;

        private int atkStopwatchID;
        private bool atkStarted;
        /// <summary>
        /// Not reset on entry. Six toggles per cast bring it back to its start, so starting from
        /// false every cast's first hit is on the right.
        /// </summary>
        private bool isRight;
        private bool windupPlayed;
        /// <summary>
        /// Set on each hit so the partner's next windup waits for its hit clip to reach 0.8.
        /// </summary>
        private bool waitForHitAnim;
        public LightningBoss parent;

        private bool frameSkipped;

        public LightningBossThunderDrumState(string newName, FSM newFSM, LightningBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        private bool dashToPosCompleted;

        public override void OnEnter()
        {
            if (parent.DashToPosition(name, LightningBoss.DrumGuyPos))
            {
                return;
            }
            dashToPosCompleted = true;

            base.OnEnter();

            // Boss colliders off and partner on, so the drumming partner is the only thing that
            // can be hit.
            parent.SetColliderStatus(false, true);
            parent.FaceTarget(parent.transform.position + Vector3.right);
            parent.Partner.QueueMode("Drum", parent.Partner.transform.position);

            windupTime = StdWindupTime;
            // The windup stopwatch runs 1.5 times windupTime; later hits are spaced windupTime
            // apart.
            windupStopwatchID = ChaosStopwatch.Begin(windupTime * 1.50f);
            exitTime = StdExitTime * 2.0f;
            atkStarted = false;

            windupPlayed = false;

            parent.anim.Play("Drum", -1, 0.0f);
        }

        public override void ExecuteSkill()
        {
            if (!atkStarted)
            {
                atkStarted = true;
                atkStopwatchID = ChaosStopwatch.Begin(0.0f, true, windupTime, atkCount);
            }

            switch (ChaosStopwatch.CheckInterval(atkStopwatchID))
            {
                case StopwatchState.Ready:
                    windupPlayed = false;
                    frameSkipped = false;
                    waitForHitAnim = true;

                    isRight = !isRight;

                    parent.anim.Play("DrumHit" + (isRight ? "" : "Flipped"), -1, 0.0f);

                    parent.Partner.drumState.HitDrum(isRight);

                    // The wave starts 1.5 units to the struck side and heads toward the target.
                    // With no target no wave is made, but the hit animation and sound still play.
                    currentPosition = parent.transform.position + (isRight ? Vector3.right : Vector3.left) * 1.5f;
                    if (parent.UpdateTargetInfo() != null)
                    {
                        targetVector = ((Vector2)parent.closestTargetInfo.position - currentPosition).normalized;
                        CreateThunderWave(currentPosition, targetVector);
                    }

                    SoundManager.PlayAudioWithDistance("DrumEcho", currentPosition, null, 24.0f, -1.0f);
                    break;
                case StopwatchState.Done:
                    // After the last hit, the skill waits for the hit clip to finish before ending
                    // the drum.
                    if (parent.anim.AnimPlayed(1.0f))
                    {
                        parent.Partner.drumState.EndDrum();
                        parent.anim.Play("DrumEnd", -1, 0.0f);
                        base.ExecuteSkill();
                    }
                    break;
                case StopwatchState.Running:
                    // Skips one frame after each hit, then has the partner wind up the opposite
                    // side once its hit clip reaches 0.8 (or right away when not waiting).
                    if (!frameSkipped)
                    {
                        frameSkipped = true;
                    }
                    else if (!windupPlayed)
                    {
                        if (!waitForHitAnim || parent.Partner.AnimPlayed(0.8f))
                        {
                            parent.Partner.drumState.HitDrum(!isRight, true);
                            windupPlayed = true;
                            waitForHitAnim = false;
                        }
                    }
                    break;
            }
        }

        public override void OnExit()
        {
            if (!dashToPosCompleted)
            {
                return;
            }
            dashToPosCompleted = false;

            base.OnExit();

            parent.SetColliderStatus(true, true);
        }

        /// <summary>
        /// Each wave allows 16 segments spaced 1.75 apart, spawned every quarter windupTime at
        /// burst scale 2.
        /// </summary>
        private void CreateThunderWave(Vector2 givenPosition, Vector2 givenVector)
        {
            currentTW = this.ChaosInst<ThunderWave>(ThunderWave.Prefab, givenPosition);
            currentTW.SetSkillData(parent.skillCategory, skillID, -1, false);
            currentTW.moveVector = givenVector;
            currentTW.maxWaveCount = 16;
            currentTW.wavePoolSize = 16;
            currentTW.burstScale = 2.0f;
            currentTW.spacing = 1.75f;
            currentTW.spawnRate = windupTime * 0.25f;
        }
    }

    /// <summary>
    /// From stageCenter the boss becomes a pillar chained to the partner's hand. The partner dashes
    /// wall to wall around it with a quarter turn each dash, and the chain is empowered after the
    /// first dash.
    /// </summary>
    public class LightningBossChainSpinState : BossSkillState
    {
        private LightningChain currentLC;
        /// <summary>
        /// Ten ticks: the first makes a pulling dash, the second empowers the chain without
        /// dashing, and the remaining eight dash, so nine dashes in all.
        /// </summary>
        private int moveCount = 10;
        private int moveStopwatchID;
        private float moveInterval;
        private bool moveStarted;
        private bool moveCompleted;
        private Vector2 moveVec;
        /// <summary>
        /// Picked at random per cast; it sets the first direction (left for clockwise, right
        /// otherwise) and the turn direction.
        /// </summary>
        private bool moveClockwise;
        /// <summary>
        /// Limits the chain spark effect to one every 0.08 seconds.
        /// </summary>
        private ChaosQuickStopwatch effectTimer = new ChaosQuickStopwatch(0.08f);

        private bool pullPlayed;
        private bool frameSkipped;

        private bool isFirstDash;
        private bool isSecondDash;

        private Vector2 partnerVec;

        private Vector2 currentPosition;
        private Vector2 nextPosition;

        public LightningBoss parent;

        public LightningBossChainSpinState(string newName, FSM newFSM, LightningBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        private bool dashToPosCompleted;

        public override void OnEnter()
        {
            if (parent.DashToPosition(name, parent.stageCenter))
            {
                return;
            }
            dashToPosCompleted = true;

            pullPlayed = false;
            frameSkipped = true;
            isFirstDash = true;
            isSecondDash = true;

            base.OnEnter();

            // Only the partner is hittable while the boss is a pillar.
            parent.SetColliderStatus(false, true);
            parent.Partner.MoveAndAnimate(LightningBoss.ChainGirlPos);
            parent.Partner.ResetScale();

            windupTime = StdWindupTime * 1.375f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);

            // The interval shrinks with difficulty from 0.5 to 0.375, and the partner's dash delay
            // is 0.05 shorter, which is 0.45 at difficulty 0.
            moveInterval = Mathf.Lerp(0.5f, 0.375f, currentDiffValue);
            parent.Partner.dashStopwatch.SetDelay(moveInterval - 0.05f);

            moveClockwise = Globals.RandBool;
            moveVec = moveClockwise ? Vector2.left : Vector2.right;

            moveStarted = false;
            moveCompleted = false;

            parent.anim.Play("PillarMorph", -1, 0.0f);
            parent.jumpSpriteSorter.yValueOffset = -2;
            CameraController.ShakeCamera(0.25f);
        }

        public override void WindupUpdate()
        {
            base.WindupUpdate();

            if (!frameSkipped)
            {
                frameSkipped = true;
                return;
            }

            // The partner takes the pull pose once PillarMorph reports AnimPlayed(0.85f).
            if (!pullPlayed && parent.anim.AnimPlayed(0.85f))
            {
                parent.Partner.PlayAnim("PullHoldRight", 0.0f);
                pullPlayed = true;
            }
        }

        public override void Update()
        {
            base.Update();

            // Sparks run only while the chain exists and the moves have started, one per
            // effectTimer period.
            if (!pullPlayed || !moveStarted || effectTimer.IsRunning || currentLC == null)
            {
                return;
            }

            effectTimer.IsRunning = true;

            nextPosition = parent.Partner.leftHandTrans.position;
            currentPosition = parent.transform.position;

            // No spark when the partner's hand is more than 6 units above the boss.
            if (nextPosition.y - 6.0f > currentPosition.y)
            {
                return;
            }

            partnerVec = (nextPosition - currentPosition).normalized;
            // The spark sits one unit toward the partner with the vertical part halved, rotated to
            // face along the chain.
            PoolManager.GetPoolItem<ParticleEffect>("LightningStart").Emit(1, currentPosition + new Vector2(partnerVec.x, partnerVec.y * 0.5f), ParticleEffectOverrides.StartLifeTime0p25, Globals.GetRotationVector(partnerVec));
        }

        public override void ExecuteSkill()
        {
            if (!moveStarted)
            {
                moveStarted = true;
                moveStopwatchID = ChaosStopwatch.Begin(0.0f, true, moveInterval, moveCount);

                // Starting the moves also marks the pull as played, so Update's spark effect can
                // begin even if the pull clip never reported done.
                pullPlayed = true;
                CreateLine();
            }

            if (!moveCompleted)
            {
                switch (ChaosStopwatch.CheckInterval(moveStopwatchID))
                {
                    case StopwatchState.Ready:
                        // The first tick flags the partner's dash as a pull and still falls
                        // through to dash; the second only empowers the chain and breaks out
                        // before moving.
                        if (isFirstDash)
                        {
                            isFirstDash = false;
                            parent.Partner.dashState.isPull = true;
                        }
                        else if (isSecondDash)
                        {
                            isSecondDash = false;
                            EmpowerLine();
                            break;
                        }

                        // Turns the direction a quarter turn, then casts from the partner up to 99
                        // units to the wall. The warning line lasts one moveInterval before the
                        // partner dashes along it.
                        moveVec = Globals.GetPerpendicular(moveVec, moveClockwise);

                        parent.Partner.dashState.startsLeft = !moveClockwise;
                        parent.Partner.dashState.showChainHandle = true;

                        currentPosition = parent.Partner.transform.position;
                        nextPosition = Globals.GetSafeLinecastVector(currentPosition, moveVec, 99.0f, ChaosCollisions.layerAllWall);

                        parent.CreateWarning(currentPosition + Vector2.up, nextPosition + Vector2.up, moveInterval);
                        parent.Partner.QueueMode("Dash", nextPosition, 2, skillID, 1);
                        break;
                    // The windup stopwatch restarts for one moveInterval; the next ExecuteSkill
                    // call then takes the finishing branch.
                    case StopwatchState.Done:
                        moveCompleted = true;
                        windupStopwatchID = ChaosStopwatch.Begin(moveInterval);
                        break;
                }
            }
            else
            {
                base.ExecuteSkill();

                // The chain is reset and dropped here, and OnExit checks it again in case it
                // survived.
                if (currentLC != null)
                {
                    currentLC.Reset(); currentLC = null;
                }

                parent.anim.Play("PillarEnd", -1, 0.0f);
                LightningBoss.EmitStatueMetalBreak(parent.transform.position);
                SoundManager.PlayWithDistAndSPR("MetalBreak", parent.transform.position);

                // The partner's scale returns to one before it slides out.
                parent.Partner.transform.localScale = Vector3.one;
                parent.Partner.PlayAnim("Slide", 0.0f);

                CameraController.ShakeCamera(0.2f);
            }
        }

        public override void OnExit()
        {
            if (!dashToPosCompleted)
            {
                return;
            }
            dashToPosCompleted = false;

            base.OnExit();

            parent.SetColliderStatus(true, true);

            if (currentLC != null)
            {
                currentLC.Reset(); currentLC = null;
            }
        }

        /// <summary>
        /// The chain follows the boss and ends at the partner's left hand; its attack info is set
        /// only in EmpowerLine.
        /// </summary>
        private void CreateLine()
        {
            currentLC = this.ChaosInst<LightningChain>(LightningChain.Prefab, parent.transform.position);
            currentLC.followTrans = parent.transform;
            currentLC.targetTrans = parent.Partner.leftHandTrans;
        }

        /// <summary>
        /// Gives the chain its skill attack and emits a burst of 8 along it; nothing happens if the
        /// chain is already gone.
        /// </summary>
        private void EmpowerLine()
        {
            if (currentLC == null)
            {
                return;
            }

            currentLC.attack.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            currentLC.EmitLineBurst(8);
        }
    }
}
