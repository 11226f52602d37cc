/*
 * Defines an ice-themed boss as a set of finite-state-machine states. Awake and InitComponents
 * fill in the boss's name, facing count and child references. InitFSM registers six common states
 * and seven skill states, and the skill constructors create the boss pools they need. Start then
 * groups those skill states into five-skill attack patterns, with more patterns unlocked by
 * difficulty or boss rush. Each nested state drives the shared parent's body Animator, ice-wheel
 * Animator and transforms through OnEnter, WindupUpdate, ExecuteSkill, FixedUpdate and OnExit.
 * Timing comes from ChaosStopwatch IDs or ChaosQuickStopwatch instances that each state owns.
 */
using System.Collections.Generic;
using Chaos.AnimatorExtensions;
using UnityEngine;

public class IceBoss : Boss
{
    // Variables
    #region  Unfortify Effect
    public static ParticleSystemOverride unfortifyEffectOverrides = new ParticleSystemOverride()
    {
        startSpeed = 16,
        startLifetime = 1,
        startSize = 1
    };
    #endregion

    // Assigned
    #region Components and References
    #region Animation
    public Transform iceWheelTrans;
    /// <summary>
    /// Animator on the IceWheel child, found in InitComponents. States play Fold, Open, Hide,
    /// SnowFlakeForm, SnowFlakeRise and IceShardPrep on it, independent of the body Animator.
    /// </summary>
    public Animator iceWheelAnim;
    /// <summary>
    /// Sprite on the wheel's Center child. The ready state moves it between the Actor and
    /// OverlayDoodad sorting layers as the snowflake forms.
    /// </summary>
    public SpriteRenderer iceWheelCenterSprite;
    /// <summary>
    /// The blizzard state rotates this arm to point along its casting direction.
    /// </summary>
    public Transform pointArmTrans;
    #endregion
    #endregion

    // Other
    #region Skill State References
    private BossSkillState barrageState;
    /// <summary>
    /// These are kept as fields so InitAttackPatterns can place the same state instances into
    /// several pattern lists, and so barrageState can double as the ultimate.
    /// </summary>
    private BossSkillState swordState;
    private BossSkillState lanceState;
    private BossSkillState bombState;
    private BossSkillState blizzardState;
    private BossSkillState beamState;
    private BossSkillState dashState;
    #endregion

    // Methods
    #region  Init
    public override void Awake()
    {
        // The display name is looked up through TextManager, so it follows the UI text table
        // instead of being a literal.
        bossDisplayName = TextManager.GetUIText("enemyName-bossIce");
        // Both values are set before base.Awake runs, so they are already in place when the base
        // setup executes. Skill states pass animFacingDirections to FaceTarget.
        animFacingDirections = 4;

        base.Awake();
    }

    public override void InitComponents()
    {
        base.InitComponents();

        // Each lookup is by child name. If a child is renamed, Find returns null, and the
        // following GetComponent call throws.
        spriteRenderer = transform.Find("IceBossSprite").GetComponent<SpriteRenderer>();
        iceWheelTrans = transform.Find("IceWheel");
        // The Animator and center sprite are read from iceWheelTrans, so the wheel must be found
        // first.
        iceWheelAnim = iceWheelTrans.GetComponent<Animator>();
        iceWheelCenterSprite = iceWheelTrans.Find("Center").GetComponent<SpriteRenderer>();
        pointArmTrans = transform.Find("PointArm");
    }

    public override void InitAudio()
    {
        // Hurt sounds are pitched randomly within 0.9 to 1.
        minPitch = 0.9f;
        maxPitch = 1f;
        // Two hurt clip IDs the base hurt handling can pick from.
        hurtAudioIDs = new string[]
        {
            "IceBossHurt0", "IceBossHurt1"
        };
    }

    public override void InitFSM()
    {
        // A new FSM is built on every call. Idle is the fallback start state when there is no
        // intro.
        fsm = new FSM();
        fsm.defaultStateName = "Idle";

        // Common States
        fsm.AddState(new IceBossIntroState("Intro", fsm, this));
        fsm.AddState(new IceBossOutroState("Outro", fsm, this));
        fsm.AddState(new IceBossIdleState("Idle", fsm, this));
        fsm.AddState(new IceBossDeadState("Dead", fsm, this));
        // The ready and hurt states are also stored in base-class fields, so base boss logic can
        // reach them without a name lookup.
        fsm.AddState(bossReadyState = new IceBossReadyState("Ready", fsm, this));
        fsm.AddState(bossHurtState = new IceBossHurtState("Hurt", fsm, this));

        // Boss Unique Skills
        fsm.AddState(barrageState = new IceBossWaterBarrageState("IceBossWaterBarrage", fsm, this));
        fsm.AddState(swordState = new IceBossIceSwordState("IceBossIceSword", fsm, this));
        fsm.AddState(lanceState = new IceBossIceLanceState("IceBossIceLance", fsm, this));
        fsm.AddState(bombState = new IceBossWaterBombState("IceBossWaterBomb", fsm, this));
        fsm.AddState(blizzardState = new IceBossBlizzardState("IceBossBlizzard", fsm, this));
        fsm.AddState(beamState = new IceBossAquaBeamState("IceBossAquaBeam", fsm, this));
        fsm.AddState(dashState = new IceBossIceDashState("IceBossIceDash", fsm, this));

        // Setting Standard Skills
        bossUltimateState = barrageState as BossUltimateState;

        // Starting FSM
        fsm.ChangeState(transitionToIntro ? "Intro" : fsm.defaultStateName, false);
    }

    public override void Start()
    {
        base.Start();

        // The spawn origin becomes the stage center. The blizzard skill measures its spawn line
        // from this point.
        stageCenter = myOrigin;
        // This must run after InitFSM has assigned the skill-state fields. Otherwise the pattern
        // lists would hold nulls.
        InitAttackPatterns();
    }

    private void InitAttackPatterns()
    {
        // Basic
        attackPatternList = new List<List<BossSkillState>>();
        // Each pattern is an ordered list of five skill states. The three basic patterns are
        // always present.
        attackPatternList.Add(new List<BossSkillState>() { bombState, lanceState, swordState, blizzardState, dashState } );
        attackPatternList.Add(new List<BossSkillState>() { barrageState, swordState, blizzardState, beamState, lanceState } );
        attackPatternList.Add(new List<BossSkillState>() { swordState, lanceState, barrageState, bombState, dashState } );

        // Tase
        if (Level.isBossRushMode || CurrentDifficulty > 0)
        {
            attackPatternList.Add(new List<BossSkillState>() { beamState, barrageState, blizzardState, swordState, lanceState } );
            attackPatternList.Add(new List<BossSkillState>() { lanceState, beamState, bombState, blizzardState, dashState } );            
        }
        
        // Advanced
        if (Level.isBossRushMode || CurrentDifficulty > 1)
        {
            attackPatternList.Add(new List<BossSkillState>() { dashState, swordState, barrageState, bombState, lanceState } );
            attackPatternList.Add(new List<BossSkillState>() { blizzardState, beamState, bombState, dashState, swordState } );            
        }
        // The count is cached after all conditional additions, so it matches the final list size.
        attackPatternCount = attackPatternList.Count;
    }

    public override void ExitIntro()
    {
        // The Cast clip starts at 60% of its length, so leaving the intro goes straight into the
        // later part of the cast.
        anim.Play("Cast", -1, 0.6f);
        SoundManager.PlayAudio("SlashIntro");
    }
    #endregion

    public void Unfortify()
    {
        // Three bursts of 20, 15 and 12 particles stacked at heights 0, 2 and 3.5 above the boss.
        // All share the static overrides: speed 16, lifetime 1, size 1.
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(20, transform.position, unfortifyEffectOverrides);
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(15, transform.position + Vector3.up * 2f, unfortifyEffectOverrides);
        PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(12, transform.position + Vector3.up * 3.5f, unfortifyEffectOverrides);

        // Sound
        SoundManager.PlayAudioWithDistance("Shatter", hurtBoxTransform.position, null, 24f, 0.5f, 1f);
    }

    /// <summary>
    /// A status of 1 makes the boss invulnerable, and any other value clears it. Nothing happens
    /// while health is null. The ready flair and the dash exit both pass 0.
    /// </summary>
    public void FortifyStatus(int status)
    {
        if (health != null)
        {
            SetInvulnerable(status == 1);
        }
    }

    #region FSM
    /// <summary>
    /// Plays the entry sequence in three stages: Intro with a folded wheel for 1.5 s, then Laugh
    /// with the wheel opening for 1.83 s, then Idle. The two bool flags track which stage has been
    /// reached.
    /// </summary>
    public class IceBossIntroState : BossIntroState
    {
        private int delayStopwatchID;
        private bool laughPlayed = false;
        private bool introFinished = false;
        public IceBoss parent;

        #region Constructor
        public IceBossIntroState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }
        #endregion

        public override void OnEnter()
        {
            base.OnEnter();

            Vector3 iceExplodePos = parent.transform.position;
            // Four burst points form a small diamond: the boss position, two points half a unit
            // up-left and up-right, and one point a unit above.
            Vector3[] attackLocations = new Vector3[]
            {
                iceExplodePos, 
                iceExplodePos + new Vector3(-0.5f, 0.5f), 
                iceExplodePos + new Vector3(0.5f, 0.5f),
                iceExplodePos + new Vector3(0, 1f),
            };

            for (int i = 0; i < attackLocations.Length; ++i)
            {
                // Each point emits 30 IceFloorBurst particles from a pooled effect.
                PoolManager.GetPoolItem<ParticleEffect>("IceFloorBurst").Emit(30, attackLocations[i], null, null, 0.8f);
            }

            // Animation
            parent.anim.Play("Intro");
            parent.iceWheelAnim.Play("Fold");
            // The same stopwatch ID field is reused for the second stage (1.83 s). Both flags are
            // reset so re-entering the state replays the whole sequence.
            delayStopwatchID = ChaosStopwatch.Begin(1.5f);
            laughPlayed = false;
            introFinished = false;
        }

        public override void Update()
        {
            #region Boss Rush
            // In boss rush mode Update returns at once, so the laugh and the switch to Idle never
            // happen from this state.
            if (Level.isBossRushMode || introFinished)
            {
                return;
            }
            #endregion
            
            // On the first expiry the laugh plays and the stopwatch restarts. On the second expiry
            // idle animations play and introFinished stops any further work.
            if (ChaosStopwatch.Check(delayStopwatchID))
            {
                if (!laughPlayed)
                {
                    laughPlayed = true;
                    SoundManager.PlayAudio("IceBossLaugh");
                    delayStopwatchID = ChaosStopwatch.Begin(1.83f);
                    parent.anim.Play("Laugh");
                    parent.iceWheelAnim.Play("Open");
                }
                else if (!introFinished)
                {
                    introFinished = true;
                    parent.anim.Play("Idle");
                    parent.iceWheelAnim.Play("Idle");
                }
            }
        }
    }

    /// <summary>
    /// Runs the exit sequence: Fortify, a short pause, then Outro with the shatter burst, and
    /// finally destroys the boss object. Each Update advances at most one stage.
    /// </summary>
    public class IceBossOutroState : State<IceBoss>
    {
        /// <summary>
        /// The pause in seconds between Fortify finishing and Outro starting.
        /// </summary>
        private float fortifyPause = 0.35f;
        private int fortifyPauseTimerID;
        private bool firstFrame;
        private bool fortified;
        private bool outroFinished;

        #region Constructor
        public IceBossOutroState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt)
        {

        }
        #endregion

        public override void OnEnter()
        {
            parent.anim.Play("Fortify");
            parent.iceWheelAnim.Play("Hide");
            firstFrame = true;

            fortified = false;
            outroFinished = false;
        }

        public override void Update()
        {
            // The first Update only clears this flag, so AnimPlayed is first checked one frame
            // after Fortify was requested.
            if (firstFrame)
            {
                firstFrame = false;
            }
            else if (!fortified)
            {
                // Once Fortify reports played, the pause timer starts and the fortified stage is
                // marked.
                if (parent.anim.AnimPlayed())
                {
                    fortified = true;
                    fortifyPauseTimerID = ChaosStopwatch.Begin(fortifyPause);
                }
            }
            else if (!outroFinished)
            {
                if (ChaosStopwatch.Check(fortifyPauseTimerID))
                {
                    outroFinished = true;
                    parent.anim.Play("Outro");
                    // Unfortify fires its particles and Shatter sound at the same moment the Outro
                    // clip begins.
                    parent.Unfortify();
                }
            }
            else if (parent.anim.AnimPlayed() && parent.gameObject != null)
            {
                // After Outro has played, the whole boss GameObject is destroyed, which also ends
                // this state machine's owner.
                Destroy(parent.gameObject);
            }
        }
    }

    /// <summary>
    /// On entry, the idle state runs the base idle logic, then plays Laugh with a folded wheel.
    /// </summary>
    public class IceBossIdleState : BossIdleState
    {
        public IceBoss parent;
        private bool foldPlayed;

        #region Constructor
        public IceBossIdleState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }
        #endregion

        public override void OnEnter()
        {
            base.OnEnter();
            parent.anim.Play("Laugh");
            parent.iceWheelAnim.Play("Fold");
        }
    }

    /// <summary>
    /// Handles the pause between skills. It forms a snowflake on the wheel, shatters it near the
    /// end, and clears invulnerability on the flair.
    /// </summary>
    public class IceBossReadyState : BossReadyState
    {
        public IceBoss parent;

        private bool shatterEffectPlayed;
        private bool snowFlakeFormed;

        #region Constructor
        public IceBossReadyState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt)
        {
            // idlePlayed and idleNormalizedTime are base-class fields preset here, before any
            // OnEnter.
            parent = newEnt;
            idlePlayed = true;
            idleNormalizedTime = 1f;
        }
        #endregion

        /// <summary>
        /// The base flair runs first, then the wheel plays SnowFlakeRise and invulnerability is
        /// turned off.
        /// </summary>
        public override void PlayFlair()
        {
            base.PlayFlair();

            // Animation
            parent.iceWheelAnim.Play("SnowFlakeRise");
            parent.FortifyStatus(0);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Animation
            parent.iceWheelCenterSprite.sortingLayerName = "Actor";
            // The center sprite is put on the Actor layer before SnowFlakeForm starts. Update
            // later moves it to OverlayDoodad at 66% of the clip.
            parent.iceWheelAnim.Play("SnowFlakeForm");
            shatterEffectPlayed = false;

            // Sound            
            SoundManager.PlayAudioWithDistance("StandardSpin", parent.transform.position);
            SoundManager.PlayAudioWithDistance("IceForm", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }

        public override void Update()
        {
            base.Update();

            // Past 90% of the wheel clip, the shatter fires once. Otherwise, past 66%, the layer
            // is switched. After the shatter, the else branch keeps reassigning the same layer
            // every frame.
            if (!shatterEffectPlayed && parent.iceWheelAnim.AnimPlayed(0.9f))
            {
                ShatterSnowFlake();
                shatterEffectPlayed = true;
            }
            else if (parent.iceWheelAnim.AnimPlayed(0.66f))
            {
                parent.iceWheelCenterSprite.sortingLayerName = "OverlayDoodad";
            }
        }

        public void ShatterSnowFlake()
        {
            // Four 40-particle bursts sit one unit up, down, left and right of a point 3.25 units
            // above the wheel.
            Vector3 spawnOffset = new Vector3(0, 3.25f, 0);
            PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(40, parent.iceWheelTrans.position + spawnOffset + Vector3.up);
            PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(40, parent.iceWheelTrans.position + spawnOffset + Vector3.down);
            PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(40, parent.iceWheelTrans.position + spawnOffset + Vector3.left);
            PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(40, parent.iceWheelTrans.position + spawnOffset + Vector3.right);
            SoundManager.PlayAudioWithDistance("IceSolidify", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
        }
    }

    /// <summary>
    /// Adds wheel animation to the base hurt handling: IceShardPrep on entry, and Open once the
    /// base signals exit.
    /// </summary>
    public class IceBossHurtState : BossHurtState
    {
        public IceBoss parent;

        #region Constructor
        public IceBossHurtState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }
        #endregion

        public override void OnEnter()
        {
            base.OnEnter();
            parent.iceWheelAnim.Play("IceShardPrep");
        }

        public override void Update()
        {
            base.Update();

            // exitHurtState is a base flag. While it stays true, Open is requested on every
            // Update.
            if (exitHurtState)
            {
                parent.iceWheelAnim.Play("Open");
            }
        }
    }

    /// <summary>
    /// Lowers the wheel by iceWheelOffset on entry and raises it by the same amount on exit. The
    /// two moves must stay symmetric or the wheel drifts.
    /// </summary>
    public class IceBossDeadState : BossDeadState
    {
        public IceBoss parent;
        private float iceWheelOffset = 0.25f;

        #region Constructor
        public IceBossDeadState(string stateName, FSM parentFSM, IceBoss parentEntity) : base(stateName, parentFSM, parentEntity)
        {
            parent = parentEntity;
        }
        #endregion

        public override void OnEnter()
        {
            base.OnEnter();
            // The achievement unlock runs on every entry to this state.
            AchievementManager.UnlockAchievement(Achievement.DefeatIceBoss);

            // Lowering so that it looks "natural" that it is dropping.
            parent.iceWheelTrans.position -= new Vector3(0, iceWheelOffset, 0);
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.iceWheelTrans.position += new Vector3(0, iceWheelOffset, 0);
        }
    }

    // Bosses should never be occupied with other things. Nothing should ever stop them.

    #region Ultimate
    public class IceBossWaterBarrageState : BossUltimateState
    {
        // Variables
        #region Counts
        private int spawnCount;
        /// <summary>
        /// Ice shards fired in each ultimate burst, spaced evenly around a full circle.
        /// </summary>
        private int ultSpawnCount = 12;
        #endregion
        #region Spawning
        /// <summary>
        /// World position of attackOriginTrans, sampled once when the ring is built. Every pod
        /// offset is added to it.
        /// </summary>
        private Vector2 spawnPosition;
        private Vector2 spawnOffset;
        private Transform spawnTransform;
        #endregion
        #region Release
        /// <summary>
        /// Repeating stopwatch. Each Ready tick of CheckInterval releases one pod.
        /// </summary>
        private int releaseStopwatchID;
        private float releaseInterval;
        private Vector2 releaseVector;
        private float moveSpeed;
        #endregion

        // Components and References
        #region WaterBarrage List
        private List<WaterBarrage> wbList = new List<WaterBarrage>();
        /// <summary>
        /// Scratch reference reused across pool setup and pod creation.
        /// </summary>
        private WaterBarrage currentWB;
        #endregion

        // Other
        #region  Attack settings
        private int attackLevel;
        #endregion

        #region Sub-attack [bool]
        private bool spinStarted;
        private bool finalSpinStarted;
        #endregion

        #region Ult
        /// <summary>
        /// Random starting slot that rotates the whole burst ring.
        /// </summary>
        private int ultSpawnSeed;
        private Vector2 ultVector;
        IceShard currentIS;
        #endregion
        
        // Other
        public IceBoss parent;

        #region Constructor
        public IceBossWaterBarrageState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            // Pools of 35 barrages and 50 shards are created once, when the FSM is built, and
            // reused for every cast.
            parent.CreateBossPool<WaterBarrage>(WaterBarrage.Prefab, 35);
            parent.CreateBossPool<IceShard>(IceShard.ArrowPrefab, 50);
            SetBossPoolVars();
        }
        #endregion

        /// <summary>
        /// Calls GetItem as many times as each pool's ItemCount to apply defaults. Shards get speed
        /// 25, flyTime 0.15, no projectile collisions and no destruction on disable. Each item is
        /// then reset.
        /// </summary>
        private void SetBossPoolVars()
        {
            GenericPool<WaterBarrage> baseWBPool = parent.GetBossPool<WaterBarrage>(typeof(WaterBarrage));
            int bossPoolCount = baseWBPool.ItemCount;
            for (int i = 0; i < bossPoolCount; i++)
            {
                currentWB = baseWBPool.GetItem();
                currentWB.destroyOnDisable = false;
                currentWB.ResetProjectile();
            }

            GenericPool<IceShard> baseISPool = parent.GetBossPool<IceShard>(typeof(IceShard));
            bossPoolCount = baseISPool.ItemCount;
            for (int i = 0; i < bossPoolCount; i++)
            {
                currentIS = baseISPool.GetItem();
                currentIS.moveSpeed = 25;
                currentIS.flyTime = 0.15f;
                currentIS.destroyOnDisable = false;
                currentIS.ignoreProjectileCollisions = true;
                currentIS.ResetProjectile();
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();
            spinStarted = false;
            finalSpinStarted = false;
            parent.anim.Play("BackhandDown");

            // In the ultimate, the level rises to 2, windup triples, and count and speed scale
            // with currentDiffValue. Mathf.Lerp clamps t. For example, at 0.5 the count is (int)22
            // = 22 and the speed is 28.
            if (isUltimate)
            {
                attackLevel = 2;
                windupTime = StdWindupTime * 3; // Boss should have extra windup time for ultimate
                exitTime = StdExitTime;
                spawnCount = (int)Mathf.Lerp(20, 24, currentDiffValue);
                moveSpeed = Mathf.Lerp(24, 32, currentDiffValue);
            }
            else
            {
                attackLevel = 1; 
                windupTime = StdWindupTime * 1.5f;
                exitTime = StdExitTime;
                // The int cast truncates, so the normal count is 7 below 0.5, 8 from 0.5, and 9
                // only at exactly 1.
                spawnCount = (int)Mathf.Lerp(7, 9, currentDiffValue);
                moveSpeed = Mathf.Lerp(20, 28, currentDiffValue);
            }
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);

            // The release stopwatch begins with the same windup delay and then ticks every quarter
            // of StdWindupTime, spawnCount times.
            releaseInterval = StdWindupTime * 0.25f; // Barrages should spawn before the skill is "ready"
            releaseStopwatchID = ChaosStopwatch.Begin(windupTime, true, releaseInterval, spawnCount);
            // The ring is created on entry, so the pods already orbit during windup.
            CreateWaterBarrageRing();
        }

        public override void WindupUpdate()
        {
            // BackhandDown is requested every windup frame, which holds the pose.
            parent.anim.Play("BackhandDown");
        }

        /// <summary>
        /// Boss response for when this skill is used. Used after Windup.
        /// </summary>
        public override void ExecuteSkill()
        {
            #region Spinning
            if (!spinStarted)
            {
                parent.anim.Play("Spin");
                spinStarted = true;
            }

            // The release stopwatch's interval state picks the branch. Running loops Spin, Ready
            // releases a pod, and Done finishes the skill.
            switch (ChaosStopwatch.CheckInterval(releaseStopwatchID))
            {
                case StopwatchState.Running:
                    if (spinStarted && parent.anim.AnimPlayed())
                    {
                        parent.anim.Play("Spin");
                    }
                    break;
                case StopwatchState.Ready:
                    // The pod at the front of the list is released toward the closest target's
                    // hurt box. If the pod or target is missing, this tick is spent without a
                    // release and the pod stays in the list.
                    if (wbList.Count > 0 && wbList[0] != null && parent.closestTargetInfo != null && parent.closestTargetInfo.hurtBoxTransform != null)
                    {
                        wbList[0].Release(parent.closestTargetInfo.hurtBoxTransform.position);
                        wbList.RemoveAt(0);
                        SoundManager.PlayAudioWithDistance(isUltimate ? "IceSwordSwing" : "WaterArcBasic", parent.transform.position);
                    }
                    break;
                // When Done arrives, the boss waits for the current Spin to finish, plays
                // SpinFancy once, and calls base.ExecuteSkill only after that clip has played.
                case StopwatchState.Done:
                    if (!finalSpinStarted)
                    {
                        if (parent.anim.AnimPlayed())
                        {
                            finalSpinStarted = true;
                            parent.anim.Play("SpinFancy");
                        }
                    }
                    else if (parent.anim.AnimPlayed())
                    {
                        base.ExecuteSkill();
                    }
                    break;
            }
            #endregion
        }

        #region Release Contingent
        /// <summary>
        /// Find the coordinates of each water pod and create a new one at those locations.
        /// Generate Pod first, then stores it in a list, before releasing it a low speed vector with a delay.
        /// After all the vectors are comprised and a location is stored, go through the list in a delay,
        /// adjusting the location of the spray to be the next intended location, 
        /// and then releasing it in an event function. It may be neccessary to compute the next vector
        /// </summary>
        private void CreateWaterBarrageRing()
        {
            // The list is cleared each cast, so only this cast's pods are released.
            wbList.Clear();

            spawnTransform = parent.attackOriginTrans;
            spawnPosition = spawnTransform.position;
            // The int Random.Range excludes its upper bound, so the seed lies in 0 to spawnCount-1
            // and rotates the ring's starting slot.
            int randomSeed = Random.Range(0, spawnCount); // This might be too much
            if (!parent.isFacingRight)
            {
                // Facing left adds pods in ascending slot order and facing right in descending
                // order. Since release goes from the front of the list, this reverses the release
                // sweep to match the clockwise flag set below.
                for (int i = 0; i < spawnCount; i++)
                {
                    CreateWaterBarrage(i, randomSeed);
                }
            }
            else
            {
                for (int i = spawnCount - 1; i >= 0; i--)
                {
                    CreateWaterBarrage(i, randomSeed);
                }
            }
        }

        private void CreateWaterBarrage(int spawnIndex, int randomOffset)
        {
            // The slot index is shifted by the random offset before it is converted to a circle
            // position among spawnCount points.
            spawnOffset = Globals.GetCirclePositionVector(spawnCount, spawnIndex + randomOffset);
            currentWB = parent.GetBossPoolItem<WaterBarrage>();
            if (currentWB == null || currentWB.transform == null)
            {
                // An empty pool skips this slot, so the list can end up shorter than spawnCount.
                return;
            }

            currentWB.transform.position = spawnPosition + spawnOffset;
            currentWB.clockwise = parent.isFacingRight;
            currentWB.isUltimate = isUltimate;
            currentWB.attackBox.SetAttackInfo(parent.skillCategory, skillID, attackLevel, isUltimate);
            // Pods follow the attack origin transform until released, using this skill's windup
            // time and speed.
            currentWB.followTrans = spawnTransform;
            currentWB.windupTime = windupTime;
            currentWB.moveSpeed = moveSpeed;
            currentWB.RecycleProjectile();
            
            // Pooled pods are reused across casts. Removing the handler before the conditional add
            // keeps at most one subscription, and non-ultimate casts carry none.
            currentWB.ultResetEventHandlers -= CreateUltBurst;
            if (isUltimate)
            {
                currentWB.ultResetEventHandlers += CreateUltBurst;
            }
            wbList.Add(currentWB);
        }

        /// <summary>
        /// Generate water malice pods in a 360 degree rung with a small time gap between each pod. Slowly increase
        /// the speed of the pods so that they are able to move around the arena.
        /// </summary>
        private void CreateUltBurst(Vector2 givenPosition)
        {
            ultSpawnSeed = Random.Range(0, ultSpawnCount); // This might be too much
            for (int i = 0; i < ultSpawnCount; i++)
            {
                ultVector = Globals.GetCirclePositionVector(ultSpawnCount, ultSpawnSeed + i);
                currentIS = parent.GetBossPoolItem<IceShard>();
                if (currentIS == null || currentIS.transform == null)
                {
                    // If the pool runs dry, the whole loop stops, so later shards of this burst
                    // are not fired.
                    return;
                }

                currentIS.transform.position = givenPosition;
                currentIS.attackBox.SetAttackInfo(parent.skillCategory, skillID, attackLevel, isUltimate);
                currentIS.attackBox.knockbackOverwriteVector = ultVector;
                currentIS.RecycleProjectile();
                currentIS.PointIceShard(ultVector, true);
                currentIS.ReleaseIceShard(ultVector);
            }
        }

        #endregion
    }

    /// <summary>
    /// The boss dashes from its position to the target's position during the first quarter of
    /// windup, carrying an ice sword attached to a persistent rotator, then swings it on execute.
    /// </summary>
    public class IceBossIceSwordState : BossSkillState
    {

        IceSword currentIS;
        Transform rotatorTrans;
        Vector2 startLocation;
        Vector2 targetLocation;
        bool isMoving;

        ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0f);
        public IceBoss parent;

        #region Constructor
        public IceBossIceSwordState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }
        #endregion

        public override void OnEnter()
        {
            // The rotator is created before base.OnEnter and only once per state instance. Later
            // casts reuse it.
            CreateRotator();
            base.OnEnter();
            parent.iceWheelAnim.Play("Fold");
            // Floor contact is off for the dash and is restored in OnExit.
            parent.ToggleFloorContact(false);

            // Controlling Timing affects the amount of rising tides
            windupTime = StdWindupTime * 2f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            exitTime = StdExitTime * 2f;
            // With StdWindupTime 1, the windup is 2 s and the dash lasts 0.5 s.
            moveStopwatch.SetDelay(windupTime * 0.25f);

            isMoving = true;
            startLocation = parent.transform.position;
            // The target position is captured once, so the dash does not follow a target that
            // moves.
            targetLocation = parent.closestTargetInfo.position;
            CreateIceSword();
            // A snow trail is drawn along the exact dash line.
            ChaosInst<SnowTrail>(SnowTrail.Prefab).EmitTrail(startLocation, targetLocation, 0);

            // Target Facing the opposite direction is technically correct (since aiming at the target) 
            // but aesthetically incorrect.
            parent.FaceTarget(targetLocation, parent.animFacingDirections, false);
            parent.anim.PlayDirectional("Dash" + parent.facingDirection);
            SoundManager.PlayAudioWithDistance("IceDash", parent.transform.position);
        }

        public override void WindupUpdate()
        {
            // The dash clip holds while moving. After that, BackhandRight plays for the rest of
            // windup.
            if (isMoving)
            {
                parent.anim.PlayDirectional("Dash" + parent.facingDirection);
            }
            else
            {
                parent.anim.Play("BackhandRight");
            }
        }

        public override void FixedUpdate()
        {
            if (!isMoving)
            {
                return;
            }

            // isMoving is read before the lerp, so the FixedUpdate in which the stopwatch stops
            // still applies one last lerp step.
            isMoving = moveStopwatch.IsRunning;
            parent.transform.position = Vector3.Lerp(startLocation, targetLocation, moveStopwatch.TimePercentage);

            // Move the sword inside the actor that follows the player to allow charge effect
            if (rotatorTrans != null)
            {
                // The rotator and sword are pinned to the attack origin each physics step, so the
                // sword travels with the boss.
                rotatorTrans.position = parent.attackOriginTrans.position;

                currentIS.transform.position = rotatorTrans.position;
            }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            // BackhandRight restarts at its midpoint. The sword's continuous snow stops and is
            // replaced by a single 200-particle burst.
            parent.anim.Play("BackhandRight", -1, 0.5f);
            parent.iceWheelAnim.Play("Open");
            if (currentIS != null)
            {
                currentIS.anim.Play("BossSwing");
                currentIS.snowEmitter.Stop();
                currentIS.snowEmitter.Emit(200);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.ToggleFloorContact(true);
        }

        private void CreateRotator()
        {
            if (rotatorTrans != null)
            {
                return;
            }
            rotatorTrans = new GameObject("IceSwordRotator").transform;
            rotatorTrans.SetParent(parent.bossObjects);
        }
        #region Ice Sword
        private void CreateIceSword()
        {
            rotatorTrans.localEulerAngles = Vector3.zero;
            // The rotator's rotation is zeroed before instantiating the sword as its child, then
            // turned to face opposite targetVector.
            currentIS = ChaosInst<IceSword>(IceSword.Prefab, (Vector2)parent.attackOriginTrans.position, null, rotatorTrans);
            currentIS.attack.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            rotatorTrans.localEulerAngles = Globals.GetRotationVector(-targetVector);
            // The sword's intro animation time scales from 0.2 to 0.3 with difficulty.
            currentIS.initAnimTime = Mathf.Lerp(0.2f, 0.3f, currentDiffValue);
            currentIS.destroyParentRotator = false;
            currentIS.anim.Play("BossSpawn");
            currentIS.snowEmitter.Play();
        }
        #endregion
    }

    /// <summary>
    /// Spawns 2*halfCount+1 lances above the attack origin, fans them out and aims them at points
    /// spread across the target during windup, then flashes and fires them together after a short
    /// delay.
    /// </summary>
    public class IceBossIceLanceState : BossSkillState
    {
        // Configurables
        #region Count
        private int halfCount = 1;
        #endregion
        #region Prep
        private float spawnRange;
        #endregion
        #region  Firing
        private float lanceSpeed;
        #endregion
        #region  Timing
        private int delayStopwatchID;
        private float delayTime;
        #endregion

        // Variables
        #region Spawning
        private Vector2 spawnPosition;
        private Transform spawnTransform;
        private Vector2 offsetVector;
        #endregion
        #region Release
        private bool delayStarted;
        private Vector3 lastTargetPos;
        #endregion

        // Assigned
        private List<IceLance> lanceList = new List<IceLance>();
        private IceLance currentIL;
        private List<Vector2> vecList = new List<Vector2>();

        // Other
        private float vecLerpValue;
        public IceBoss parent;

        #region Constructor
        public IceBossIceLanceState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }
        #endregion

        public override void OnEnter()
        {
            base.OnEnter();

            windupTime = StdWindupTime;
            // The skill's windup stopwatch runs for 1.25 times windupTime, while the firing delay
            // uses 35% of the unscaled windupTime.
            windupStopwatchID = ChaosStopwatch.Begin(windupTime * 1.25f);
            delayTime = windupTime * 0.35f;
            delayStarted = false;

            // Truncation gives halfCount 1 (3 lances) below 0.5, 2 (5 lances) from 0.5, and 3 (7
            // lances) only at 1.
            halfCount = (int)Mathf.Lerp(1f, 3f, currentDiffValue);
            spawnRange = Mathf.Lerp(2f, 3f, currentDiffValue);
            lanceSpeed = Mathf.Lerp(32, 42, currentDiffValue);
            // The fan spacing shrinks with difficulty and is later multiplied by spawnRange. At 0,
            // neighbors end 1.25*2 = 2.5 apart. At 1, they end 0.75*3 = 2.25 apart.
            offsetVector = new Vector2(Mathf.Lerp(1.25f, 0.75f, currentDiffValue), 0);

            // On Enter Logic
            spawnPosition = Vector3.up * spawnRange;
            SpawnLances();

            parent.anim.PlayDirectional("RainbowCast" + parent.facingDirection);
        }

        /// <summary>
        /// Boss logic while skill is winding up. Typically animation related, such as facing the target when running, 
        /// charging sfx, boss animation, flickering screen, particle effects, and/or using custom movement/formula.
        /// </summary>
        public override void WindupUpdate()
        {
            RetargetLances();
        }

        /// <summary>
        /// Boss response for when this skill is used. Used after Windup.
        /// </summary>
        public override void ExecuteSkill()
        {
            // The first execute call only starts the delay, retargets once more and flashes every
            // lance. Later calls wait for the delay before firing.
            if (!delayStarted)
            {
                delayStarted = true;
                delayStopwatchID = ChaosStopwatch.Begin(delayTime);
                RetargetLances();

                // Set the Delay
                foreach (IceLance iceLance in lanceList)
                {
                    if (iceLance != null)
                    {
                        iceLance.anim.Play("Flash");
                    }
                }
            }
            else if (ChaosStopwatch.Check(delayStopwatchID))
            {
                // Firing gives each lance its speed and moves it under bossObjects, so it no
                // longer turns with spawnTransform.
                for (int i = 0; i < lanceList.Count; i++)
                {
                    if (lanceList[i] == null)
                    {
                        continue;
                    }
                    IceLance currentIL = lanceList[i];
                    currentIL.moveSpeed = lanceSpeed;
                    currentIL.anim.Play("Idle");
                    
                    currentIL.transform.SetParent(parent.bossObjects);
                }
                // The boss faces the last target position that RetargetLances saw.
                parent.FaceTarget(lastTargetPos, parent.animFacingDirections, false);
                parent.anim.PlayDirectional("TwoHandCast" + parent.facingDirection, -1, 0.5f);
                SoundManager.PlayAudioWithDistance("FrostArcherIceArrowShower", parent.transform.position);
                base.ExecuteSkill();
            }
        }
        #region  Lances
        private void RetargetLances()
        {
            // Without a target hurt box the lances keep their current positions and aim.
            if (parent.closestTargetInfo.hurtBoxTransform == null)
            {
                return;
            }
            // The fan-out factor reaches 1 at two thirds of the stopwatch. Vector2.Lerp clamps, so
            // the lances stay fully spread after that.
            vecLerpValue = ChaosStopwatch.GetTimePercentage(windupStopwatchID) * 1.5f; // 66%
            lastTargetPos = parent.closestTargetInfo.hurtBoxTransform.position;
            // targetVector first holds the spawn-to-target direction used to rotate the pivot,
            // then is replaced by a perpendicular scaled 0.8 that spreads the aim points.
            targetVector = (lastTargetPos - spawnTransform.position).normalized;

            // *2 accounts for negatives and the middle object + 1 accounted for midpoint
            spawnTransform.localEulerAngles = Globals.GetRotationVector(targetVector);
            targetVector = Globals.GetPerpendicular(targetVector, false) * 0.8f;
            // SpawnLances adds exactly halfCount*2+1 lances and vectors, which keeps these indices
            // in range.
            for (int i = 0; i < halfCount * 2 + 1; i++)
            {
                currentIL = lanceList[i];
                if (currentIL == null)
                {
                    continue;
                }
                currentIL.transform.localPosition = Vector2.Lerp(spawnPosition, vecList[i], vecLerpValue);
                // Lance i aims at the target offset by (i - halfCount) perpendicular steps. With
                // halfCount 1, the offsets are -0.8, 0 and +0.8.
                currentIL.moveVector = (lastTargetPos + (Vector3)targetVector * (i - halfCount) - currentIL.transform.position).normalized;
                currentIL.isPointedAtMoveVector = false;
            }

            parent.FaceTarget(parent.closestTargetInfo.hurtBoxTransform.position, parent.animFacingDirections, false);
            // The current clip time is passed on, so changing direction does not restart the cast
            // animation.
            parent.anim.PlayDirectional("RainbowCast" + parent.facingDirection, -1, parent.anim.GetAnimTime());
        }

        private void SpawnLances()
        {
            vecList.Clear();
            lanceList.Clear();

            // The pivot is created once and reused on later casts.
            if (spawnTransform == null)
            {
                spawnTransform = new GameObject().transform;
                spawnTransform.SetParent(parent.bossObjects);
            }

            spawnTransform.position = parent.attackOriginTrans.position;
            // Rotation is zeroed while the lances are added, so the spread offsets lie along the
            // pivot's local x axis before it is turned toward targetVector.
            spawnTransform.localEulerAngles = Vector3.zero;
            for (int i = -halfCount; i <= halfCount; i++)
            {
                lanceList.Add(CreateLance(spawnPosition));
                vecList.Add(i * offsetVector * spawnRange);
            }
            spawnTransform.localEulerAngles = Globals.GetRotationVector(targetVector);
            
            // Sound
            SoundManager.PlayAudioWithDistance("IceFormQuick", parent.transform.position);

            // Ice Puff
            PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(50, (Vector2)parent.attackOriginTrans.position + targetVector * spawnRange);
        }

        private IceLance CreateLance(Vector2 givenLocation)
        {
            // Lances are created as children of the pivot, so rotating the pivot swings the whole
            // fan.
            currentIL = Projectile.CreateProjectile(parent, IceLance.Prefab, parent.transform.position, null, spawnTransform) as IceLance;
            currentIL.transform.localPosition = givenLocation;
            currentIL.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            // Zero speed holds the lance in place until firing sets lanceSpeed. The 10 s flyTime
            // keeps it alive through windup.
            currentIL.moveSpeed = 0;
            currentIL.anim.Play("Form");
            currentIL.flyTime = 10f;
            return currentIL;
        }
        #endregion
    }
    #region Water Bomb
    /// <summary>
    /// Three water bombs orbit the boss's entry position, and their orbit grows from 1 to 3 during
    /// windup. On execute they are thrown to evenly spaced points around the target.
    /// </summary>
    public class IceBossWaterBombState : BossSkillState
    {
        private int spawnCount = 3;
        private float spawnRange = 1f;

        private Vector2 spawnPosition;

        private List<WaterBomb> wbList = new List<WaterBomb>();

        private WaterBomb currentWB;

        private float orbitRadius = 3f;
        private float orbitLerpValue;
        
        private float throwTime;

        /// <summary>
        /// Throw targets are picked from a 12-slot ring, four slots apart.
        /// </summary>
        private int positionCount = 12;
        private int positionOffset = 4;
        private int positionSeed;

        public IceBoss parent;

        #region Constructor
        public IceBossWaterBombState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }
        #endregion

        public override void OnEnter()
        {
            base.OnEnter();
            
            parent.anim.Play("CrossArmCast");
            windupTime = StdWindupTime;
            exitTime = StdExitTime * 2f;
            // Flight time shortens from 0.7 to 0.5 seconds as difficulty rises.
            throwTime = Mathf.Lerp(0.7f, 0.5f, currentDiffValue);
            
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            CreateWaterBombs();
        }

        public override void WindupUpdate()
        {
            // The orbit radius follows windup progress. At half of windup it is 2.
            orbitLerpValue = Mathf.Lerp(spawnRange, orbitRadius, ChaosStopwatch.GetTimePercentage(windupStopwatchID));
            foreach (WaterBomb wb in wbList)
            {
                wb.movement.OrbitTarget(spawnPosition, true);
                wb.movement.orbitRadius = orbitLerpValue;
            }
        }

        public override void ExecuteSkill()
        {
            ThrowWaterBombs();
            parent.anim.Play("DoubleCast", -1, 0.67f);
            SoundManager.PlayAudioWithDistance("WaterArcBasic", parent.transform.position);
            base.ExecuteSkill();
        }

        private void CreateWaterBombs()
        {
            wbList.Clear();
            spawnPosition = parent.transform.position;
            for (int i = 0; i < spawnCount; i++)
            {
                currentWB = ChaosInst<WaterBomb>(WaterBomb.Prefab);
                currentWB.initiateOnStart = false;
                currentWB.attack.SetAttackInfo(parent.skillCategory, skillID, 1, false);
                currentWB.baseFlightTime = throwTime;
                // Starting orbit angles are spaced evenly among the three bombs.
                currentWB.movement.InitOrbitAngle(Globals.GetCirclePositionVector(spawnCount, i));
                wbList.Add(currentWB);
            }
        }

        private void ThrowWaterBombs()
        {
            // If UpdateTargetInfo returns null, the bombs land around the boss's own position.
            spawnPosition = parent.UpdateTargetInfo() != null ? parent.closestTargetInfo.position : parent.transform.position;

            // The seed is 0 to 3. With seed 2, the bombs take slots 2, 6 and 10, which are one
            // third of a turn apart at radius 3.
            positionSeed = Random.Range(0, positionOffset);
            for (int i = 0; i < spawnCount; i++)
            {
                if (wbList[i] == null)
                {
                    continue;
                }
                currentWB = wbList[i];
                currentWB.targetPosition = spawnPosition + Globals.GetCirclePositionVector(positionCount, i * positionOffset + positionSeed) * orbitRadius;
                currentWB.InitThrow();
            }
        }
    }
    #endregion
    #region Blizzard
    /// <summary>
    /// Places two casting circles beyond the stage center on the target's side and, on execute,
    /// sends a moving blizzard from each back across the stage.
    /// </summary>
    public class IceBossBlizzardState : BossSkillState
    {
        // Variables
        private float spawnRange = 10f;
        private float offsetRange = 4f;
        private Vector2 spawnLocation;
        private Vector2 perpendVec;

        // Components and References
        private Blizzard currentBL;
        private List<CastingCircle> ccList = new List<CastingCircle>();
        private List<Blizzard> blizzardList = new List<Blizzard>();

        private NumVarStatMod blizzardSpeedMod;
        private int blizzardHitCount;
        private float blizzardDuration;

        public IceBoss parent;
        #region Constructor
        public IceBossBlizzardState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            useTargetHurtBox = false;
            // A single override modifier is created once and reused on every blizzard this state
            // spawns. Its value is reassigned on each entry.
            blizzardSpeedMod = new NumVarStatMod(skillID, 6f, 10, VarStatModType.Override);
        }
        #endregion

        public override void OnEnter()
        {
            ccList.Clear();
            blizzardList.Clear();
            base.OnEnter();
            parent.iceWheelAnim.Play("Fold");
            windupTime = StdWindupTime * 1.4f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            exitTime = StdExitTime * 3.5f;
            // targetVector points from the target toward the stage center. The spawn point is
            // therefore 10 units from the center on the target's side.
            targetVector = (parent.stageCenter - (Vector2)parent.closestTargetInfo.position).normalized;
            spawnLocation = parent.stageCenter - targetVector * spawnRange;
            // The two circles sit 4 units to either side of that spawn point.
            perpendVec = Globals.GetPerpendicular(targetVector, true) * offsetRange;

            // Attack Origin Trans is too wobbly, use a finalized angle
            parent.FaceTarget(parent.transform.position + (Vector3)targetVector, parent.animFacingDirections, false);
            parent.anim.Play("Point" + parent.facingDirection);
            // The arm angle is mirrored by facing, so it still points along targetVector when the
            // sprite is flipped.
            parent.pointArmTrans.localEulerAngles = Globals.GetRotationVector(targetVector) * (parent.isFacingRight ? 1f : -1f);
            CreateCastingCircle(spawnLocation + perpendVec);
            CreateCastingCircle(spawnLocation - perpendVec);

            // Setup Blizzard
            blizzardDuration = 4f;
            // Hits are budgeted at four per second, which is 16 over the 4 s duration. Speed
            // scales from 7 to 10.
            blizzardHitCount = (int)(blizzardDuration * 4);
            blizzardSpeedMod.modValue = Mathf.Lerp(7f, 10f, currentDiffValue);
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("Point" + parent.facingDirection);
        }

        public override void ExecuteSkill()
        {
            parent.anim.Play("Point" + parent.facingDirection, -1, 0.5f);
            SoundManager.PlayAudio("Blizzard");

            // Each blizzard starts on one of the circles and is handed that circle. Clearing the
            // list afterwards keeps OnExit from resetting circles now owned by the blizzards.
            CreateBlizzard(ccList[0].transform.position, targetVector, ccList[0]);
            CreateBlizzard(ccList[1].transform.position, targetVector, ccList[1]);
            ccList.Clear();
            base.ExecuteSkill();
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.iceWheelAnim.Play("Open");
            // Only circles that never became blizzards, for example after an early exit, are reset
            // here.
            foreach (CastingCircle casting in ccList)
            {
                casting.Reset(false);
            }
            ccList.Clear();
        }

        private void CreateCastingCircle(Vector2 givenLocation)
        {
            // Each circle is given this skill's windupTime along with the enemy color.
            ccList.Add(CastingCirclePool.Spawn("Draw", givenLocation, false, null, true, true, 
                       10, 0, 0, CastingCircle.enemyColor, windupTime));
        }

        private void CreateBlizzard(Vector2 givenPosition, Vector2 givenVector, CastingCircle givenCircle)
        {
            currentBL = ChaosInst<Blizzard>(Blizzard.Prefab, givenPosition);
            currentBL.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            currentBL.maxHitCount = blizzardHitCount;
            currentBL.duration = blizzardDuration;
            currentBL.useMovement = true;
            currentBL.movement.moveSpeedStat.AddMod(blizzardSpeedMod);
            currentBL.movement.moveVector = givenVector;
            currentBL.castingCircle = givenCircle;
        }
    }
    #endregion
    #region Aqua Beam
    /// <summary>
    /// Forms water at the hands during windup. On execute it spawns two beams pointing at the
    /// target and, after 0.5 s, sweeps them apart over 1 s to opposite perpendiculars, while the
    /// arms track the beam ends.
    /// </summary>
    public class IceBossAquaBeamState : BossSkillState
    {
        #region Timing
        private float spawnRange = 1.375f;
        /// <summary>
        /// The end directions lean back from the perpendicular by this fraction of targetVector
        /// before normalizing.
        /// </summary>
        private float overShootValue = 0.2f;
        #endregion

        #region Assigned
        private AquaBeam leftBeam;
        private AquaBeam rightBeam;
        #endregion

        #region Arm Math
        private Vector2 atkTransPos;
        private Vector2 spawnPos;

        private Vector2 leftEndVector;
        private Vector2 rightEndVector;
        private Vector2 lerpVector;
        #endregion

        #region Computed
        protected float lerpValue;
        private bool lerpStarted;
        private bool lerpComplete;
        private bool beamsCreated;
        #endregion

        #region Effect
        private bool formEffectFrameSkipped;
        private bool formEffectStarted;
        private ParticleEffect[] waterFormEffects;
        private WaterBounceProjectile[] waterBounceProjs;
        #endregion
        
        // Stopwatches
        private ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.5f);
        private ChaosQuickStopwatch lerpStopwatch = new ChaosQuickStopwatch(1f);

        #region Constructor
        /// <summary>
        /// The constructor takes a plain Boss, and the two effect slots are allocated once per
        /// state.
        /// </summary>
        public IceBossAquaBeamState(string newName, FSM newFSM, Boss newEnt) : base(newName, newFSM, newEnt)
        {
            waterFormEffects = new ParticleEffect[2];
            waterBounceProjs = new WaterBounceProjectile[2];
        }
        #endregion

        public override void OnEnter()
        {
            base.OnEnter();

            PlayAnim();
            windupTime = StdWindupTime * 1.25f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);

            beamsCreated = false;
            lerpStarted = false;
            lerpComplete = false;

            formEffectStarted = false;
            
            lerpValue = 0f;
        }

        public override void WindupUpdate()
        {
            if (!formEffectFrameSkipped)
            {
                formEffectFrameSkipped = true;
            }

            if (!formEffectStarted)
            {
                PlayWaterFormEffect();
                formEffectStarted = true;
            }
            PlayAnim();
        }

        public void StopWaterFormEffect()
        {
            for (int i = 0; i < 2; ++i)
            {
                if (waterBounceProjs[i] != null)
                {
                    Destroy(waterBounceProjs[i].gameObject);
                }

                if (waterFormEffects[i] != null)
                {
                    waterFormEffects[i].Stop();
                }
            }
        }

        public virtual void PlayWaterFormEffect()
        {
            for (int i = 0; i < 2; ++i)
            {
                // Slot 1 always uses the right hand. Slot 0 uses the left hand and is skipped when
                // facing Left or Right, so only one hand forms water when seen side-on.
                Transform handTrans = parent.rightHandTrans;
                if (i == 0)
                {
                    handTrans = parent.leftHandTrans;
                    if (parent.facingDirection == FacingDirection.Left || parent.facingDirection == FacingDirection.Right)
                    {
                        continue;
                    }
                }
                waterFormEffects[i] = PoolManager.GetPoolItem<ParticleEffect>("WaterFormEffect");
                waterFormEffects[i].followTransform = handTrans;
                waterFormEffects[i].Play(56, null, null, 0.2f);
                waterBounceProjs[i] = Globals.ChaosInst<WaterBounceProjectile>(WaterBounceProjectile.Prefab, parent.bossObjects, handTrans.position);
                waterBounceProjs[i].DisableAllColliders();
                // The bounce projectile is only a visual. Its colliders, component and speed are
                // off, and its random animation is disabled so Form plays as given.
                waterBounceProjs[i].enabled = false;
                waterBounceProjs[i].moveSpeed = 0f;
                waterBounceProjs[i].flyTime = 0.4f;
                waterBounceProjs[i].anim.Play("Form");
                waterBounceProjs[i].gameObject.GetComponent<AnimationRandomizer>().enabled = false;

                ParticleEffect waterTickEffect = PoolManager.GetPoolItem<ParticleEffect>("WaterTwirlFormEffect");
                waterTickEffect.followTransform = handTrans;
                waterTickEffect.Emit(1);
            }
        }

        public override void ExecuteSkill()
        {
            if (!beamsCreated)
            {
                beamsCreated = true;
                // Beams are created only once. The sweep waits in FixedUpdate until delayStopwatch
                // stops running.
                delayStopwatch.IsRunning = true;
                atkTransPos = parent.attackOriginTrans.position;
                spawnPos = atkTransPos + spawnRange * targetVector;

                leftBeam = CreateAquaBeam(spawnPos, targetVector);
                rightBeam = CreateAquaBeam(spawnPos, targetVector);

                // If targetVector is (1,0) and the perpendicular is (0,1), leftEndVector becomes
                // (-0.2,1) normalized, about (-0.196, 0.981), and the right end mirrors it.
                lerpVector = Globals.GetPerpendicular(targetVector, true);

                leftEndVector = (lerpVector - targetVector * overShootValue).normalized;
                rightEndVector = (-lerpVector - targetVector * overShootValue).normalized;

                CameraController.ShakeCamera(1f);
                StopWaterFormEffect();
                // The arms are aimed at the beam ends at once, then the cast clip restarts from
                // its midpoint.
                UpdateArmAngles(parent.closestTargetInfo.position, parent.closestTargetInfo.position);
                PlayAnim(0.5f);
            }
            else if (lerpComplete)
            {
                // The skill ends only after FixedUpdate has flagged the sweep complete.
                base.ExecuteSkill();
            }
        }

        public void UpdateArmAngles(Vector2 leftTargetVec, Vector2 rightTargetVec)
        {
            // Arm aiming only runs when both beams exist and the parent is an IceBoss or
            // FinalBoss.
            if (rightBeam == null || leftBeam == null || !(parent is IceBoss || parent is FinalBoss))
            {
                return;
            }
            // The end points are taken a little along each beam's local up axis from its
            // transform.
            Vector3 rightEndPoint = rightBeam.transform.TransformPoint(rightBeam.transform.localPosition + Vector3.up * overShootValue);
            Vector3 leftEndPoint = leftBeam.transform.TransformPoint(leftBeam.transform.localPosition + Vector3.up * overShootValue);
            // Facing right, the right arm tracks the right beam. Otherwise the beams are swapped
            // and the angles negated for the mirrored sprite.
            parent.rightArmTrans.transform.localEulerAngles = Globals.GetRotationVector((((parent.isFacingRight ? rightEndPoint : leftEndPoint) - parent.rightArmTrans.position).normalized))
                                                            * (parent.isFacingRight ? 1 : -1);
            parent.leftArmTrans.transform.localEulerAngles = Globals.GetRotationVector((((parent.isFacingRight ? leftEndPoint : rightEndPoint) - parent.leftArmTrans.position).normalized)) 
                                                            * (parent.isFacingRight ? 1 : -1);
        }
        
        public override void FixedUpdate()
        {
            #region Lerping
            if (!beamsCreated || delayStopwatch.IsRunning  || lerpComplete)
            {
                return;
            }
            
            if (!lerpStarted)
            {
                lerpStarted = true;
                lerpStopwatch.IsRunning = true;
            }
            // Completion is read from the previous step's value. The frame that reaches 1 still
            // places the beams at their end vectors, and the next frame stops them.
            lerpComplete = lerpValue >= 1;
            lerpValue = lerpStopwatch.TimePercentage;
            if (lerpComplete)
            {
                leftBeam.StopBeam();
                rightBeam.StopBeam();
            }
            else
            {
                // Each beam is rotated and placed spawnRange from the attack origin along its
                // current interpolated direction.
                Vector2 leftTargetVector = Vector2.Lerp(targetVector, leftEndVector, lerpValue);
                lerpVector = leftTargetVector.normalized;
                leftBeam.gameObject.transform.position = atkTransPos + lerpVector * spawnRange;
                leftBeam.transform.localEulerAngles = Globals.GetRotationVector(lerpVector);

                Vector2 rightTargetVector = Vector2.Lerp(targetVector, rightEndVector, lerpValue);
                lerpVector = rightTargetVector.normalized;
                rightBeam.gameObject.transform.position = atkTransPos + lerpVector * spawnRange;
                rightBeam.transform.localEulerAngles = Globals.GetRotationVector(lerpVector);

                UpdateArmAngles(leftTargetVector, rightTargetVector);
            }
            #endregion
        }

        public override void OnExit()
        {
            base.OnExit();
            StopWaterFormEffect();
        }

        public virtual void PlayAnim(float givenTime = 0f)
        {
            parent.anim.PlayDirectional("TwoHandSplitCast" + parent.facingDirection.ToString(), -1, givenTime);
        }

        #region Creation
        private AquaBeam CreateAquaBeam(Vector2 givenPosition, Vector2 givenVector)
        {
            AquaBeam aquaBeam = ChaosInst<AquaBeam>(AquaBeam.Prefab, givenPosition, Globals.GetRotationQuaternion(givenVector));
            aquaBeam.attack.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            // Each beam is created with 40 hits, range 32 and thickness 2.
            aquaBeam.hitCount = 40;
            aquaBeam.maxRange = 32f;
            aquaBeam.beamThickness = 2f;
            return aquaBeam;
        }
        #endregion
    }
    #endregion
    #region Ice Blocks
    /// <summary>
    /// The boss fortifies and rides a homing ice wave toward the target, flanked by five follower
    /// waves whose spawn points sit on a container that tracks the main wave. Homing stops at 75%
    /// of the waves.
    /// </summary>
    public class IceBossIceDashState : BossSkillState
    {
        // Variables
        private int spawnCount = 5;
        /// <summary>
        /// Each wave is capped at 40. Homing ends after 30 waves have elapsed.
        /// </summary>
        private int waveCount = 40;

        private Vector2 movementVector;

        // Components
        private Transform targetTransform;
        private IceWaveBase currentIW;
        private IceWaveBase mainIW;
        private List<IceWaveBase> iwList = new List<IceWaveBase>();

        // References
        private List<Transform> followTransList = new List<Transform>();
        private Transform containerTrans;

        // Other
        private bool iceWaveSpawned;
        private bool iceWaveDone;
        private bool followWave;

        private Vector2 followPosition;

        private ChaosQuickStopwatch activateStopwatch = new ChaosQuickStopwatch(1f);
        public IceBoss parent;

        #region Constructor
        public IceBossIceDashState(string newName, FSM newFSM, IceBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }
        #endregion

        public override void OnEnter()
        {
            base.OnEnter();
            parent.anim.Play("Fortify");
            parent.iceWheelAnim.Play("Hide");
            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime * 1.5f);
            exitTime = StdExitTime * 1.5f;

            // The target transform is captured on entry and used as the main wave's homing target.
            targetTransform = parent.closestTargetInfo.transform;
            CreateContainer();
            iceWaveSpawned = false;
            iceWaveDone = false;
            followWave = true;
            parent.ToggleFloorContact(false);
        }

        public override void ExecuteSkill()
        {
            
            if (!iceWaveSpawned)
            {
                iceWaveSpawned = true;
                CreateAllIceWaves();
            }
            else
            {
                // The dash ends once the main wave is gone or has stopped spawning.
                iceWaveDone = mainIW == null || !mainIW.IsSpawning;
                if (!iceWaveDone)
                {
                    // The container takes the main wave's activation position and heading, which
                    // carries the follower spawn points with it.
                    containerTrans.position = mainIW.activationPosition;
                    movementVector = mainIW.moveVector;
                    containerTrans.localEulerAngles = Globals.GetRotationVector(movementVector);
                    if (followWave)
                    {
                        followWave = mainIW.wavesElapsed < 0.75f * waveCount;
                        mainIW.homing = followWave;
                        if (!followWave)
                        {
                            // When homing ends, the main heading is bent once toward the target
                            // vector, and the followers stop spawning through the stop layer mask.
                            mainIW.moveVector = (movementVector + UpdateTargetVector(false, true)).normalized;
                            foreach (IceWaveBase currentIW in iwList)
                            {
                                if (currentIW != null)
                                {
                                    currentIW.spawnWaveThroughStopLayermask = false;
                                }
                            }
                        }
                    }
                }
                else
                {
                    if (mainIW != null)
                    {
                        // The activation handler is removed before finishing, so a reused wave
                        // does not call back into this state.
                        mainIW.activateEventHandler -= OnWaveActivate;
                    }
                    parent.anim.Play("Unfortify", -1, 0.15f);
                    parent.iceWheelAnim.Play("Open");
                    base.ExecuteSkill();
                }
            }
        }

        public override void FixedUpdate()
        {
            if (iceWaveSpawned && !iceWaveDone && followWave)
            {
                // While the boss follows the wave, it is eased toward the container. The stopwatch
                // only starts once the main wave first fires OnWaveActivate.
                parent.rigidbody2D.MovePosition(Vector2.Lerp(parent.transform.position, containerTrans.position, activateStopwatch.TimePercentage));
            }
        }

        private void OnWaveActivate()
        {
            activateStopwatch.IsRunning = true;
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.ToggleFloorContact(true);
            // Leaving the state restores floor contact and always clears invulnerability.
            parent.FortifyStatus(0);
        }

        #region Creation
        private void CreateContainer()
        {
            // The container and its five children are built once. Later casts reuse
            // followTransList, which must therefore keep spawnCount entries.
            if (containerTrans == null)
            {
                containerTrans = new GameObject("IceWaveContainer").transform;
                containerTrans.SetParent(parent.bossObjects);

                Transform currentT;
                for (int i = 0; i < spawnCount; ++i)
                {
                    currentT = new GameObject().transform;
                    currentT.SetParent(containerTrans);
                    followTransList.Add(currentT);
                    switch (i)
                    {
                        case 0:
                            // The children form an arrowhead: one point ahead, two at 0.5 back,
                            // and two wider at -1.
                            currentT.localPosition = new Vector2(0, 1);
                            break;
                        case 1:
                            currentT.localPosition = new Vector2(-1, 0.5f);
                            break;
                        case 2:
                            currentT.localPosition = new Vector2(1, 0.5f);
                            break;
                        case 3:
                            currentT.localPosition = new Vector2(-2, -1);
                            break;
                        case 4:
                            currentT.localPosition = new Vector2(2, -1);
                            break;
                    }
                }
            }
        }

        private void CreateAllIceWaves()
        {
            containerTrans.position = parent.transform.position;
            // The container is placed on the boss and turned toward the target vector before any
            // wave is spawned.
            containerTrans.localEulerAngles = Globals.GetRotationVector(UpdateTargetVector(true));
            iwList.Clear();
            mainIW = CreateIceWave(targetTransform, false);
            // Removing the handler before adding it keeps exactly one OnWaveActivate subscription
            // on the main wave.
            mainIW.activateEventHandler -= OnWaveActivate;
            mainIW.activateEventHandler += OnWaveActivate;

            // The catch-up stopwatch spans one wave spawn interval, so the boss closes on the
            // container at the wave's pace.
            activateStopwatch.SetDelay(mainIW.spawnRate, false, false);
            for(int i = 0; i < spawnCount; ++i)
            {
                CreateIceWave(followTransList[i], true);
            }
        }

        private IceWaveBase CreateIceWave(Transform givenTrans, bool setAsSpawn)
        {
            currentIW = ChaosInst<IceWaveBase>(IceWaveBase.Prefab);
            if (setAsSpawn)
            {
                // Follower waves spawn from a container child, have their lights disabled and are
                // kept in iwList. The main wave instead homes on the target with bias 7.
                currentIW.spawnTransform = givenTrans;
                currentIW.disableLights = true;
                iwList.Add(currentIW);
            }
            else
            {
                currentIW.homing = true;
                currentIW.homingBias = 7;
                currentIW.targetTrans = givenTrans;
            }
            currentIW.SetSkillData(parent.skillCategory, skillID, -1);
            // The spawn rate goes from 0.09 to 0.07 with difficulty. At 0.5 it is 0.08.
            currentIW.spawnRate = Mathf.Lerp(0.09f, 0.07f, currentDiffValue);
            currentIW.wavePoolSize = 10;
            currentIW.maxWaveCount = waveCount;
            currentIW.ignoreWaveCollisions = true;
            currentIW.spawnWaveThroughStopLayermask = true;
            currentIW.spawnReturnWave = false;

            return currentIW;
        }
        #endregion
    }
    #endregion
    #endregion
    #endregion
}
