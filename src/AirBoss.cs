/*
 * Runs an air-themed boss fight: the boss loads its effect prefabs on first use, builds a state
 * machine of intro, outro, idle, ready, hurt, dead and seven skill states, and sorts the skill
 * states into attack patterns whose count grows with difficulty. Each nested state keeps a
 * reference to the boss and drives its Animator, movement component, pooled projectiles, particle
 * effects and sounds from OnEnter, the update methods, ExecuteSkill and OnExit. The boss owns
 * objects that several states share: the floating ball animator, the ready charge effect, the
 * target line and a pool of 20 WindArcherChargedArrow items. InitAttackPatterns reads the skill
 * state fields that InitFSM assigns, so it runs from Start, after those fields are set.
 */
using System.Collections;
using Chaos.AnimatorExtensions;
using UnityEngine;

/// <summary>
/// Nested state classes below reach private boss members such as airBallFollow, readyEffect and
/// targetLine directly, because C# nested types can see their enclosing type's private fields.
/// </summary>
public class AirBoss : Boss {

    /// <summary>
    /// Static caches shared by every AirBoss instance; each stays null until its property below
    /// first loads it.
    /// </summary>
    private static GameObject _readyEffectPrefab, _spawnEffectPrefab, _airBallPrefab;
    /// <summary>
    /// Created in Start at stageCenter; only the rail state moves, aims and shows or hides it.
    /// </summary>
    private TargetLine targetLine;

    public AirBoss() : base() { }

    /// <summary>
    /// Lazy load: the first read fetches the prefab from the bundle path and stores it, and later
    /// reads return the cached object. If the fetch yields null, the next read tries the load
    /// again.
    /// </summary>
    public static GameObject ReadyEffectPrefab { get {
        if(_readyEffectPrefab == null) {
            _readyEffectPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/Air/AirBossReadyEffect.prefab");
        }
        return _readyEffectPrefab; } }
    /// <summary>
    /// Same lazy pattern; PlaySpawnEffects is the only reader in this class, used by both the intro
    /// and the outro.
    /// </summary>
    public static GameObject SpawnEffectPrefab { get {
            if(_spawnEffectPrefab == null) {
                _spawnEffectPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/Air/AirBossSpawnEffect.prefab");
            }
            return _spawnEffectPrefab; } }
    /// <summary>
    /// Same lazy pattern; read once in Awake to spawn the boss's single ball instance.
    /// </summary>
    public static GameObject AirBallPrefab { get {
        if(_airBallPrefab == null) {
            _airBallPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/Air/AirBossBall.prefab");
        }
        return _airBallPrefab; } }

    // Skill State Variables
    private BossSkillState galeState, tornadoState, pressureState, twisterState, vortexState, starState, railState;

    // General Variables
    private Animator readyEffect, airBallAnim;
    /// <summary>
    /// The follower's enabled flag doubles as the record of whether the ball is shown;
    /// ToggleAirBall compares against it to skip repeated requests.
    /// </summary>
    private FollowTransform airBallFollow;
    /// <summary>
    /// Anchor the ball follows while shown; ToggleAirBall also uses its position for the hide
    /// particles.
    /// </summary>
    private Transform ballPosTrans;

    #region Initialization
    /// <summary>
    /// The three boss settings are assigned before base.Awake runs. The ball is created once under
    /// bossObjects, told to follow BallPosition, and left with following disabled, so it stays
    /// parked until ToggleAirBall(true).
    /// </summary>
    public override void Awake() {
        disablePreventFallCollider = true;
        bossDisplayName = TextManager.GetUIText("enemyName-bossAir");
        animFacingDirections = 4;

        base.Awake();

        ballPosTrans = transform.Find("BallPosition");
        // One ball animator is reused for every show and hide; its FollowTransform component is
        // fetched right after, so the prefab must carry one.
        airBallAnim = Globals.ChaosInst<Animator>(AirBallPrefab, bossObjects, stageCenter);
        airBallFollow = airBallAnim.GetComponent<FollowTransform>();
        airBallFollow.followTransform = ballPosTrans;
        airBallFollow.enabled = false;
    }

    /// <summary>
    /// Two hurt clip IDs for the boss's hurt audio.
    /// </summary>
    public override void InitAudio() {
        hurtAudioIDs = new string[] { "AirBossHurt0", "AirBossHurt1" };
    }

    /// <summary>
    /// Every state gets the same FSM and this boss. The name strings are the keys that ChangeState
    /// and defaultStateName look up, so "Idle" must match the idle state's name. Skill states are
    /// stored in fields as they are added so InitAttackPatterns can list them later.
    /// </summary>
    public override void InitFSM() {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";

        // Add default boss states
        fsm.AddState(new AirBossIntroState("Intro", fsm, this));
        fsm.AddState(new AirBossOutroState("Outro", fsm, this));
        fsm.AddState(new AirBossIdleState("Idle", fsm, this));
        // The ready and hurt states are also kept in base class fields, next to the FSM entries.
        fsm.AddState(bossReadyState = new AirBossReadyState("Ready", fsm, this));
        fsm.AddState(bossHurtState = new BossHurtState("Hurt", fsm, this));
        fsm.AddState(new BossDeadState("Dead", fsm, this));
        
        // Add ultimate state(s)
        fsm.AddState(railState = new AirBossAirRailState("AirBossAirRail", fsm, this));

        // Add regular states
        fsm.AddState(galeState = new AirBossGaleBlastState("AirBossGaleBlast", fsm, this));
        fsm.AddState(twisterState = new AirBossTwisterSlideState("AirBossTwisterSlide", fsm, this));
        fsm.AddState(tornadoState = new AirBossTornadoDashState("AirBossTornadoDash", fsm, this));
        fsm.AddState(vortexState = new AirBossVortexState("AirBossVortex", fsm, this));
        fsm.AddState(pressureState = new AirBossPressureWaveState("AirBossPressureWave", fsm, this));
        fsm.AddState(starState = new AirBossWindArrowBallState("AirBossWindArrowBall", fsm, this));

        // Set boss ultimate state
        bossUltimateState = railState as BossUltimateState;

        // Set the fsm to Intro/Idle depending on the transitionToIntro var
        fsm.ChangeState(transitionToIntro ? "Intro" : fsm.defaultStateName);
    }

    /// <summary>
    /// stageCenter is set before the ready effect and target line are spawned, since both are
    /// placed at it.
    /// </summary>
    public override void Start() {
        base.Start();

        // Stage center sits three units below the spawn origin; for example an origin of (0, 2, 0)
        // gives (0, -1, 0). The rail dash, twister orbit and effect spawns all measure from this
        // point.
        stageCenter = myOrigin + Vector3.down * 3f;
        InitAttackPatterns();
        // Single ready effect instance; AirBossReadyState moves it to the boss each time before
        // playing it.
        readyEffect = Globals.ChaosInst<Animator>(ReadyEffectPrefab, bossObjects, stageCenter);
        targetLine = Globals.ChaosInst<TargetLine>(TargetLine.Prefab, bossObjects, stageCenter);
    }

    /// <summary>
    /// Builds three five-state combos. Boss rush mode or CurrentDifficulty above 0 adds two more,
    /// and boss rush or above 1 adds two beyond that, so the list holds 3, 5 or 7 combos. No combo
    /// repeats a state, but every state appears in several combos.
    /// </summary>
    private void InitAttackPatterns() {
        attackPatternList = new System.Collections.Generic.List<System.Collections.Generic.List<BossSkillState>>() {
            new System.Collections.Generic.List<BossSkillState>() { // Basic Combo
                galeState, vortexState, twisterState, tornadoState, starState
            },
            new System.Collections.Generic.List<BossSkillState>() { // Close Combo
                railState, tornadoState, vortexState, galeState, pressureState
            },
            new System.Collections.Generic.List<BossSkillState>() { // Far Combo
                twisterState, railState, galeState, tornadoState, starState
            }
        };

        // With CurrentDifficulty 1 outside boss rush only this block passes, giving five combos;
        // boss rush passes both blocks at any difficulty, giving seven.
        if(Level.isBossRushMode || CurrentDifficulty > 0) {
            attackPatternList.Add(new System.Collections.Generic.List<BossSkillState>() { // Action Level #1 Close Combo
                pressureState, galeState, vortexState, railState, twisterState
            });
            attackPatternList.Add(new System.Collections.Generic.List<BossSkillState>() { // Action Level #1 Far Combo
                vortexState, railState, pressureState, twisterState, starState
            });
        }

        if(Level.isBossRushMode || CurrentDifficulty > 1) {
            attackPatternList.Add(new System.Collections.Generic.List<BossSkillState>() { // Action Level #2 Close Combo
                starState, tornadoState, pressureState, galeState, twisterState
            });
            attackPatternList.Add(new System.Collections.Generic.List<BossSkillState>() { // Action Level #2 Far Combo
                tornadoState, vortexState ,galeState, railState, starState
            });
        }

        // Read after all additions so the count matches the final list length.
        attackPatternCount = attackPatternList.Count;
    }

    #endregion

    #region Air Boss Methods
    /// <summary>
    /// Static so the intro and outro states can call it through the class name. The spawn animator
    /// is created with no parent at spawnPos and plays SpawnFull, while a 40-particle dust circle
    /// and a Woosh sound mark the same point.
    /// </summary>
    public static void PlaySpawnEffects(Vector3 spawnPos, Transform parentTrans) {
        // Spawn Effect
        Globals.ChaosInst<Animator>(SpawnEffectPrefab, null, spawnPos).Play("SpawnFull");
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 0.5f, emitPosition: spawnPos);
        SoundManager.PlayAudioWithDistance("Woosh", spawnPos);
    }

    /// <summary>
    /// Returns early when the ball or follower is missing, or when following is already in the
    /// requested state, so repeated calls every frame replay no sound or particles. Showing plays
    /// Form and starts following; hiding plays Hidden, stops following and emits three pooled
    /// bursts at the ball anchor.
    /// </summary>
    public void ToggleAirBall(bool spawning = true) {
        if(airBallAnim == null || airBallFollow == null || airBallFollow.enabled == spawning) { return; }

        // The same sound plays on both show and hide.
        SoundManager.PlayWithDistAndSPR("FlameLight", transform.position);
        if(spawning) {
            airBallAnim.Play("Form");
            airBallFollow.enabled = true;
        }
        else {
            airBallAnim.Play("Hidden");
            airBallFollow.enabled = false;

            // Ball Particles
            PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(position: ballPosTrans.position - Vector3.up * 0.33f, followTransform: null);
            PoolManager.GetPoolItem<ParticleEffect>("SpinningCircleBurst").Emit(position: ballPosTrans.position);
            PoolManager.GetPoolItem<ParticleEffect>("WindBallSmallEffect").Emit(4, ballPosTrans.position, ParticleEffectOverrides.StartSpeed5, null);
        }
    }

    #endregion

    #region Intro State
    /// <summary>
    /// Plays the entrance as a chain of phases, each guarded by a flag: hidden for RevealDelay,
    /// Spin for SpinDuration, SpinEnd, then, while any player lives, Taunt, a 0.5 s pause, Taunt
    /// again at 1.25 speed with the ball shown, TauntEnd with the ball hidden part-way, and finally
    /// Idle. Each Update advances at most one phase.
    /// </summary>
    public class AirBossIntroState : BossIntroState {

        // Animation Constants
        public const float RevealDelay = 0.27f;
        /// <summary>
        /// Seconds of Spin before SpinEnd starts; the stopwatch is created with this delay but only
        /// started at the reveal.
        /// </summary>
        private const float SpinDuration = 0.25f;
        // Share of the SpinEnd and Taunt clips after which the next part starts early (twice this
        // is frame 5 of TauntEnd).
        private const float spinAnimProgressEnd = 0.4f;
        // The taunt is left out once every player is down.
        private bool FightOver { get { return GameController.AllPlayersDead(); } }

        // Animation Vars
        private bool bossRevealed, spinFinished, spinEndFinished, idlePausePlayed, tauntPlayed, tauntEndPlayed;

        // Stopwatches
        ChaosQuickStopwatch revealStopwatch, idleStopwatch, spinStopwatch;
        /// <summary>
        /// Seconds between the first Taunt and its sped-up replay with the ball.
        /// </summary>
        private const float idleDelay = 0.5f;

        /// <summary>
        /// Typed reference to the boss, so this state reaches AirBoss members such as ToggleAirBall
        /// and airBallFollow.
        /// </summary>
        public AirBoss parent;

        public AirBossIntroState(string newName, FSM newFSM, AirBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        /// <summary>
        /// Every flag is cleared so re-entering replays the whole sequence. The reveal stopwatch
        /// starts right away; the spin stopwatch is only built here and is started by the reveal
        /// branch in Update.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            // Animation Vars
            bossRevealed = false;
            idlePausePlayed = false;
            tauntPlayed = false;
            tauntEndPlayed = false;
            spinFinished = false;
            spinEndFinished = false;

            // Hidden keeps the boss invisible while the spawn effect plays at its position.
            parent.anim.Play("Hidden");
            PlaySpawnEffects(parent.transform.position, parent.bossObjects);

            revealStopwatch = new ChaosQuickStopwatch(RevealDelay);
            revealStopwatch.IsRunning = true;
            spinStopwatch = new ChaosQuickStopwatch(SpinDuration);

            SoundManager.PlayAudioWithDistance("Woosh", parent.transform.position);
        }

        /// <summary>
        /// The else-if chain checks only the first unfinished phase, so phases run strictly in
        /// order. If every player is down once the spin has ended, the chain stops at SpinEnd and
        /// the taunt phases never run.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Once the reveal stopwatch has stopped running, Spin starts together with a
            // 40-particle dust ring, six wind bursts one unit above the boss and the tornado end
            // sound.
            if(!bossRevealed) {
                if(!revealStopwatch.IsRunning) {
                    // Reveal Boss
                    parent.anim.Play("Spin");
                    spinStopwatch.IsRunning = true;
                    bossRevealed = true;

                    PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 0.5f, emitPosition: parent.transform.position);
                    PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(6, parent.transform.position + Vector3.up, null, null);
                    SoundManager.PlayWithDistAndSPR("TornadoEnd", parent.transform.position);
                }
            }
            else if(!spinFinished) {
                // Marks the spin done and plays SpinEnd; the taunt branches that follow measure
                // their progress on that clip.
                if(!spinStopwatch.IsRunning) {
                    // Put spin on cooldown
                    spinFinished = true;
                    parent.anim.Play("SpinEnd");
                }
            }
            else if(!FightOver) {
                // FightOver is checked every frame, so the taunt can stop part-way if the last
                // player goes down during it.
                if(!spinEndFinished) {
                    // Perform taunt early
                    if(parent.anim.AnimPlayed(spinAnimProgressEnd)) {
                        spinEndFinished = true;
                        parent.anim.Play("Taunt");
                        SoundManager.PlayAudio("AirBossLaugh");
                        idleStopwatch = new ChaosQuickStopwatch(idleDelay);
                        idleStopwatch.IsRunning = true;
                    }
                }
                else if(!idlePausePlayed) {
                    // After the 0.5 s idleStopwatch, Taunt replays at 1.25 speed and the ball is
                    // shown for the remaining phases.
                    if(!idleStopwatch.IsRunning) {
                        // Pause on frame (idle in anim?)
                        parent.anim.speed = 1.25f;
                        parent.anim.Play("Taunt");
                        parent.ToggleAirBall(true);
                        idlePausePlayed = true;
                    }
                }
                else if(!tauntPlayed) {
                    // Speed goes back to 1 before TauntEnd so later clips are not left sped up.
                    if(parent.anim.AnimPlayed(spinAnimProgressEnd)) {
                        // Resume from idle
                        parent.anim.speed = 1f;
                        parent.anim.Play("TauntEnd");
                        tauntPlayed = true;
                    }
                }
                else if(!tauntEndPlayed) {
                  // Both checks run on TauntEnd: at twice spinAnimProgressEnd, 0.8, the ball is
                  // hidden, which clears airBallFollow.enabled. Only after that can the else
                  // branch wait for a value of 2 before switching to Idle and marking the intro
                  // complete.
                  if(parent.airBallFollow.enabled && parent.anim.AnimPlayed(spinAnimProgressEnd * 2f)) {
                        // Frame 5
                        parent.ToggleAirBall(false);
                    }
                    else if(parent.anim.AnimPlayed(2f)) {
                        // Idle is played here while the intro state is still active;
                        // tauntEndPlayed then tells OnExit the ball is already hidden.
                        parent.anim.Play("Idle");
                        tauntEndPlayed = true;
                    }
                }
            }
        }

        /// <summary>
        /// When the intro ends before TauntEnd finished, for example because FightOver skipped the
        /// taunt, the ball is hidden here. ToggleAirBall does nothing if it is already hidden.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            if(!tauntEndPlayed) {
                parent.ToggleAirBall(false);
            }
        }
    }
    #endregion

    #region Outro State

    /// <summary>
    /// Leaving sequence: plays Ready, spawns the vanish effects at a quarter of the clip and
    /// destroys the boss GameObject at 0.85. It derives directly from State&lt;AirBoss&gt;, so none
    /// of the boss state base behaviour runs.
    /// </summary>
    public class AirBossOutroState : State<AirBoss> {
      private bool frameSkipped, effectPlayed;

      public AirBossOutroState(string newName, FSM newFSM, AirBoss newEnt) : base(newName, newFSM, newEnt) { }

      /// <summary>
      /// Only frameSkipped is reset on entry; the Ready clip is requested here and measured from
      /// the second Update on.
      /// </summary>
      public override void OnEnter()
      {
        frameSkipped = false;
        parent.anim.Play("Ready");
      }

      public override void Update()
      {
        // Skips the first Update so the AnimPlayed checks below run after the Ready clip has
        // started, not against the clip that was playing before.
        if(!frameSkipped) {
          frameSkipped = true;
          return;
        }
        else if(!effectPlayed && parent.anim.AnimPlayed(0.25f)){
          AirBoss.PlaySpawnEffects(parent.transform.position, parent.bossObjects);
          effectPlayed = true;
        }
        else if(effectPlayed && parent.anim.AnimPlayed(0.85f)) {
          Object.Destroy(parent.gameObject);
        }
      }
    }
    #endregion

    #region Idle State
    /// <summary>
    /// Idle plays a fast Taunt with the ball shown, switches to TauntEnd at normal speed once 70%
    /// of the idle stopwatch has passed, and hides the ball half-way through TauntEnd. OnExit
    /// repeats the cleanup in case the state leaves before either step.
    /// </summary>
    public class AirBossIdleState : BossIdleState
    {
        private bool endAnimPlayed;
        
        public AirBoss parent;

        public AirBossIdleState(string newName, FSM newFSM, AirBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }


        /// <summary>
        /// Speed 1.5 shortens the taunt loop; it is set back to 1 either at the TauntEnd switch or
        /// in OnExit.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            parent.anim.speed = 1.5f;
            parent.anim.Play("Taunt");
            parent.ToggleAirBall(true);
            endAnimPlayed = false;
        }

        public override void Update()
        {
            base.Update();

            // idleStopwatchID belongs to the base idle state; for example, with a 1 s idle the
            // switch to TauntEnd happens at 0.7 s, leaving time for the clip before the automatic
            // transition.
            if(!endAnimPlayed && ChaosStopwatch.GetTimePercentage(idleStopwatchID) >= 0.7f) {
                // Prepare for autoFSMTransitioning
                parent.anim.speed = 1f;
                parent.anim.Play("TauntEnd");
                endAnimPlayed = true;
            }
            else if(endAnimPlayed && parent.airBallFollow.enabled && parent.anim.AnimPlayed(0.5f)) {
                parent.ToggleAirBall(false);
            }
        }

        /// <summary>
        /// Animator speed is restored and the ball hidden whatever point idle was left at.
        /// </summary>
        public override void OnExit()
        {
            parent.anim.speed = 1f;
            parent.ToggleAirBall(false);
        }
    }
    #endregion

    #region Ready State
    /// <summary>
    /// Ready phase before a skill: the charge effect is moved to the boss and played, and the flair
    /// bursts it and plays ReadyCast. idleNormalizedTime is a base class setting given 0.8 here.
    /// </summary>
    public class AirBossReadyState : BossReadyState
    {
        public AirBoss parent;

        public AirBossReadyState(string newName, FSM newFSM, AirBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            // Set once in the constructor, so it holds for every entry into this state.
            idleNormalizedTime = 0.8f;
        }

        /// <summary>
        /// The ready effect is moved to the boss before playing, since it was spawned at
        /// stageCenter and does not follow the boss.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            parent.readyEffect.transform.position = parent.transform.position;
            parent.readyEffect.Play("Charge");

            // Calculate prectange for each
            exitTime = StdExitTime * 2;
            // Doubling and then halving gives a windup and an exit that each equal StdExitTime;
            // for example 0.5 becomes 1.0, then windupHalf 0.5 and exitTime 0.5.
            float windupHalf = exitTime * 0.5f;
            exitTime -= windupHalf;
            
            windupStopwatchID = ChaosStopwatch.Begin(windupHalf);
            SoundManager.PlayWithDistAndSPR("AirWindup", parent.transform.position, 0.85f);
        }

        /// <summary>
        /// Overriding with an empty body stops any per-frame windup behaviour of the base ready
        /// state.
        /// </summary>
        public override void WindupUpdate()
        {
            // Do nothing
        }

        /// <summary>
        /// The flair adds the burst, cast animation and sound on top of whatever base.PlayFlair
        /// does.
        /// </summary>
        public override void PlayFlair()
        {
            base.PlayFlair();
            parent.readyEffect.Play("Burst");
            parent.anim.Play("ReadyCast");
            SoundManager.PlayWithDistAndSPR("Woosh", parent.transform.position, 0.8f);
        }
    }

    #endregion

    #region Ult Air Rail State

    /// <summary>
    /// Has two modes. As an ultimate it fires five to seven volleys, 0.55 s apart; each sends eight
    /// rail arrows across the closest target from a new direction on a 12-step circle, after
    /// warning effects. Otherwise it repeats a dash, aim, shoot, recoil and pause loop three times.
    /// </summary>
    public class AirBossAirRailState : BossUltimateState
    {
        /// <summary>
        /// Seconds between volley starts in ultimate mode.
        /// </summary>
        private float waveInterval = 0.55f;
        /// <summary>
        /// shotsPerWave is the arrow count per volley; maxShotCount is how many dash and shoot
        /// loops the regular mode runs.
        /// </summary>
        private int shotsPerWave = 8, maxShotCount = 3;

        // Attack Vars
        private int waveStopwatchID, waveCount;
        /// <summary>
        /// Makes the ultimate start its interval stopwatch only on the first ExecuteSkill call.
        /// </summary>
        private bool waveStarted;
        private WindArcherChargedArrow currentCA;

        // Regular Vars
        private int shotCounter;
        private bool lockStarted, lockCompleted, moveCompleted;
        /// <summary>
        /// Both delays are replaced in OnEnter from windupTime; the 0.125 s values only apply
        /// before the first entry.
        /// </summary>
        private ChaosQuickStopwatch lockStopwatch = new ChaosQuickStopwatch(0.125f), delayStopwatch = new ChaosQuickStopwatch(0.125f);
        private ParticleEffect railEffect;

        // Skill Vars
        private float atkSpeed = 100f;
        /// <summary>
        /// Attack level passed to each arrow's attack box: 2 in ultimate mode, 1 otherwise.
        /// </summary>
        private int atkLevel = 1;
        private bool dashStarted, isDashing;
        /// <summary>
        /// Half the width of the strip of arrow start points; a strip runs from +1.75 to -1.75
        /// along the perpendicular.
        /// </summary>
        private float ultWidthRange = 1.75f;
        /// <summary>
        /// Step on a 12-position circle that sets each volley's direction; each volley moves it
        /// forward by 2 to 5 steps.
        /// </summary>
        private int ultAimIndex = 0, ultMaxIndex = 12;
        private ParticleEffect chargeEffect;

        // Temp Position Vars
        private Vector2 currentPosition, currAirPos;

        /// <summary>
        /// WaitForSeconds objects are built once and reused by every volley coroutine instead of
        /// being allocated per yield.
        /// </summary>
        private WaitForSeconds
            waitForWarnInterval = new WaitForSeconds(0.01f),
            waitForShotInterval = new WaitForSeconds(0.0625f);

        public AirBoss parent;

        /// <summary>
        /// The 20-item WindArcherChargedArrow pool is created here; AirBossWindArrowBallState also
        /// draws its arrows from it, so that state relies on this constructor having run.
        /// </summary>
        public AirBossAirRailState(string newName, FSM newFSM, AirBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;

            // SetBossPoolVars goes through the items right after the pool is built, before any
            // shot uses them.
            parent.CreateBossPool<WindArcherChargedArrow>(WindArcherChargedArrow.Prefab, 20);
            SetBossPoolVars();
        }

        /// <summary>
        /// Takes the pool's item count worth of items, turns off destroyOnDisable on each and
        /// resets it, so the arrows stay usable after they are turned off.
        /// </summary>
        private void SetBossPoolVars() {
            // Set arrows to not ask for disable on being destroyed
            var tempGP = parent.GetBossPool<WindArcherChargedArrow>(typeof(WindArcherChargedArrow));
            for(int i = 0, count = tempGP.ItemCount; i < count; i++) {
                currentCA = tempGP.GetItem();
                currentCA.destroyOnDisable = false;
                currentCA.ResetProjectile();
            }
        }

        /// <summary>
        /// Windup is half the standard length, and the target is refreshed once at entry. For
        /// example, StdWindupTime 0.5 gives a 0.25 windup; regular mode then locks for 0.3125 s and
        /// uses 0.125 s for both the recoil and the pause.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            
            // Shared Variables
            windupTime = StdWindupTime * 0.5f;
            exitTime = StdExitTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            UpdateTargetVector(true, false);

            if(isUltimate) {
                // The cast drops the fraction: difficulty 0.4 gives 5.8, so 5 volleys; 0.5 gives
                // exactly 6; only full difficulty reaches 7.
                waveCount = (int)Mathf.Lerp(5, 7, currentDiffValue);
                // Random.Range with integers excludes the upper bound, so the start step is 0 to
                // 11.
                ultAimIndex = Random.Range(0, ultMaxIndex);
                waveStarted = false;
                atkLevel = 2;

                parent.anim.Play("Volley");
            }
            else {
                // Lock time is 1.25 windups and the recoil and pause delay half a windup.
                lockStopwatch.SetDelay(windupTime * 1.25f);
                delayStopwatch.SetDelay(windupTime * 0.5f);
                dashStarted = false;
                isDashing = false;
                shotCounter = 0;
                atkLevel = 1;
            }
        }

        /// <summary>
        /// Dashing runs in the physics step; isDashing clears when DashToTarget reports true, which
        /// lets ExecuteSkill move on to the lock phase.
        /// </summary>
        public override void FixedUpdate()
        {
            if(isDashing) {
                isDashing = !parent.movement.DashToTarget();
            }
        }

        /// <summary>
        /// Ultimate mode polls an interval stopwatch and starts one volley coroutine per Ready
        /// tick. Regular mode steps through dash, lock, shot with movement along the aim, stop, and
        /// pause. Clearing dashStarted restarts the loop until the third shot calls
        /// base.ExecuteSkill.
        /// </summary>
        public override void ExecuteSkill()
        {
            if(isUltimate) {
                if(!waveStarted) {
                    waveStarted = true;
                    // The stopwatch is started here rather than in OnEnter, so volley timing
                    // begins once the windup is over.
                    waveStopwatchID = ChaosStopwatch.Begin(0f, true, waveInterval, waveCount);
                }

                // Volleys run as coroutines on the boss, so a volley still firing can overlap the
                // start of the next one.
                switch(ChaosStopwatch.CheckInterval(waveStopwatchID)) {
                    case StopwatchState.Running:
                        break;
                    case StopwatchState.Ready:
                        parent.StartCoroutine(CreateRailVolley());
                        break;
                    case StopwatchState.Done:
                        // Exit is stretched before base.ExecuteSkill; for example a StdExitTime of
                        // 0.4 gives 1.3 s.
                        exitTime *= 3.25f;
                        base.ExecuteSkill();
                        parent.anim.Play("VolleyEnd");
                        break;
                }
            }
            else {
                // Each loop picks a new dash direction toward a random spot near the stage center
                // and faces along it.
                if(!dashStarted) {
                    dashStarted = true;
                    isDashing = true;
                    lockStarted = false;

                    // dashVector is set before FaceTarget because the facing is computed from the
                    // point one dash vector ahead of the boss.
                    parent.movement.dashVector = GetDashVector();
                    parent.FaceTarget(parent.transform.position + (Vector3)parent.movement.dashVector);
                    // Use whole dash vector here to avoid weird snapping between 4 directions
                    parent.anim.PlayDirectional("Dash" + parent.facingDirection);
                    SoundManager.PlayWithDistAndSPR("WindBlastSharp", parent.transform.position);
                }
                else if(!isDashing) {
                    // lockStarted is cleared when each dash starts, so InitLockOn runs once per
                    // loop.
                    if(!lockStarted) {
                        // Initialize lock variables
                        lockStarted = true;
                        lockCompleted = false;
                        lockStopwatch.IsRunning = true;
                        InitLockOn();
                    }
                    else if(!lockCompleted) {
                        // Lock animation on target until delay reached
                        if(!lockStopwatch.IsRunning) {
                            // The Point clip is jumped to its end, and the target line is hidden
                            // at the moment of firing.
                            parent.anim.PlayDirectional("Point" + parent.facingDirection, -1, 1f);
                            parent.targetLine.IsVisible(false);

                            // Move back a bit and shoot arrow
                            parent.movement.moveVector = targetVector;
                            // The boss moves along the aim direction at speed 60, the reverse of
                            // the slow backward move InitLockOn set.
                            parent.movement.MoveToMoveVector(60f);
                            // The arrow starts from the attack origin and flies along the locked
                            // aim.
                            ShootRailArrow(parent.attackOriginTrans.position, targetVector);

                            if(chargeEffect != null) {
                                chargeEffect.Stop();
                                chargeEffect.effectEmitter.Clear();
                            }

                            lockCompleted = true;
                            delayStopwatch.IsRunning = true;
                            moveCompleted = false;
                        }
                    }
                    else if(!moveCompleted) {
                        // Stop back movement after preset delay
                        if(!delayStopwatch.IsRunning) {
                            // delayStopwatch is reused: first to time the move, then restarted for
                            // the pause, so both last half a windup.
                            moveCompleted = true;
                            delayStopwatch.IsRunning = true;
                            parent.movement.EndMovement();
                        }
                    }
                    else {
                        // Base stuff first, Subtract remainder after
                        if(!delayStopwatch.IsRunning) {
                            // Counter trace: after shots one and two the count is 1 and 2, below
                            // 3, so the loop restarts; the third shot makes it 3 and the skill
                            // completes.
                            shotCounter++;
                            if(shotCounter < maxShotCount) {
                                // Trigger loop
                                dashStarted = false;
                            }
                            else {
                                base.ExecuteSkill();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hides the target line and clears the charge effect in case the state ends during a lock.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            parent.targetLine.IsVisible(false);
            if(chargeEffect != null) {
                chargeEffect.Stop();
                chargeEffect.effectEmitter.Clear();
            }
        }

        /// <summary>
        /// A random point within three units of stageCenter, minus the boss position, gives the
        /// unit dash direction. Unity's normalized returns zero if the boss already stands on that
        /// point.
        /// </summary>
        private Vector2 GetDashVector() {
            // Dash towards a point around the stage center
            return (parent.stageCenter + Random.insideUnitCircle * 3f - (Vector2)parent.transform.position).normalized;
        }

        /// <summary>
        /// Refreshes the aim, faces it, starts a slow backward move, shows the target line ahead of
        /// the attack origin and starts the drill effect on the right hand aimed the same way.
        /// </summary>
        private void InitLockOn() {
            // Get Direction Here
            UpdateTargetVector(false, true);

            // Face towards and play anim first
            parent.FaceTarget(parent.transform.position + (Vector3)targetVector);
            // The Point clip is started here; the shot later jumps it to its end.
            parent.anim.PlayDirectional("Point" + parent.facingDirection);

            // Movement vars here next (Backtrack a bit)
            parent.movement.moveVector = -targetVector;
            // Speed 10 against the aim, replaced at the shot by the faster move along it.
            parent.movement.MoveToMoveVector(10f);

            // Move targetLine to position away from attacker and aim towards target before enabling it
            parent.targetLine.transform.position = parent.attackOriginTrans.position + (Vector3)targetVector * 1.25f;
            parent.targetLine.aimVector = targetVector;
            parent.targetLine.IsVisible(true);

            // Start spinning effect
            chargeEffect = PoolManager.GetPoolItem<ParticleEffect>("WindDrillEffect");
            // Following the right hand keeps the effect on the boss while it moves backward.
            chargeEffect.followTransform = parent.rightHandTrans;
            // The effect is rotated to the aim vector and uses its own start speed and lifetime
            // values.
            chargeEffect.Play(position: parent.rightHandTrans.position, overrides: new ParticleSystemOverride() { startSpeed = 30, startLifetime = 0.15f }, localEulerAngles: Globals.GetRotationVector(targetVector));
        }

        /// <summary>
        /// Takes a pooled arrow, returning quietly if none is available, and places it one
        /// givenVector past givenPosition. It sets damage, knockback, speed and a one-hit limit,
        /// then releases it. Regular mode adds camera shake, dust, a trail and two sounds; volleys
        /// skip these for each of their arrows.
        /// </summary>
        private void ShootRailArrow(Vector2 givenPosition, Vector2 givenVector) {
            currentCA = parent.GetBossPoolItem<WindArcherChargedArrow>();
            // A missing item or transform skips the shot but leaves the caller's loop running.
            if(currentCA == null || currentCA.transform == null) { return; }

            // The pooled arrow is recycled before its position, rotation and settings are
            // overwritten for this shot.
            currentCA.RecycleProjectile();
            currAirPos = givenPosition + givenVector;
            currentCA.transform.position = currAirPos;
            currentCA.transform.rotation = Globals.GetRotationQuaternion(givenVector);

            currentCA.parentEntity = parent;
            currentCA.parentObject = parent.gameObject;
            // Shots from this state are marked large; the wind arrow ball state, which shares the
            // pool, does not set this field.
            currentCA.isLarge = true;

            // Links the hit to this skill with atkLevel and the isUltimate flag, and forces
            // knockback along the shot.
            currentCA.attackBox.SetAttackInfo(parent.skillCategory, skillID, atkLevel, isUltimate);
            currentCA.attackBox.knockbackOverwriteVector = givenVector;
            
            currentCA.moveVector = givenVector;
            currentCA.moveSpeed = atkSpeed;
            currentCA.goThroughWalls = true;
            currentCA.ignoreReflect = true;
            currentCA.flyTime = 1f;
            currentCA.hitCount = 1;
            currentCA.useLight = false;

            currentCA.Show();
            currentCA.Release();

            // Create burst
            PoolManager.GetPoolItem<DashAirBurst>().Burst(currAirPos + currentCA.moveVector, currentCA.moveVector, true);

            // Create burst + trail effect
            if(!isUltimate) {
                // Reads the boss position once so the dust and both sounds play at the same spot.
                currentPosition = parent.transform.position;
                CameraController.ShakeCamera(0.3f);

                PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(15, -Globals.GetRotationVector(currentCA.moveVector).z, emitPosition: currentPosition);
                // The trail spans from one to five givenVector steps past the arrow's start point.
                PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail").Emit(currAirPos + currentCA.moveVector, currAirPos + currentCA.moveVector * 5f,
                    -1, false, -1f, true);

                // Create sound effect(s) on shooting
                SoundManager.PlayWithDistAndSPR("WindBlastDeep", currentPosition);
                SoundManager.PlayWithDistAndSPR("WindArrowEnd", currentPosition);
            }
        }

        /// <summary>
        /// Aborts if there is no target. Otherwise it advances the aim step, places eight warning
        /// rails at random points on a 3.5-unit strip across the target, moves each start point 40
        /// units back against the aim, waits 0.1 to 0 s by difficulty, then fires the eight arrows
        /// 0.0625 s apart.
        /// </summary>
        private IEnumerator CreateRailVolley() {
            // UpdateTargetInfo refreshes closestTargetInfo, which is read a few lines below.
            if(parent.UpdateTargetInfo() == null) { yield break; }

            // Choose new aim coordinates
            ultAimIndex += Random.Range(2, 6);
            // For example, from step 3 a roll of 4 gives step 7 of 12 for this volley's direction.
            Vector2 aimVector = Globals.GetCirclePositionVector(ultMaxIndex, ultAimIndex);

            // Generate perp vector and lerp between them
            Vector2 perpendVec = Globals.GetPerpendicular(aimVector, true) * ultWidthRange;
            // Forty units back along the aim is where each arrow is moved to after its warning
            // effect has been placed.
            Vector2 offsetVec = aimVector * -40f;

            // The target position is read once, so a moving target does not shift this volley's
            // strip.
            Vector2 targetPosition = parent.closestTargetInfo.hurtBoxPosition;

            // A new array for each volley, since several volley coroutines can run at once.
            Vector2[] positionArr = new Vector2[shotsPerWave];

            // Delay a frame for sound effect
            yield return null;
            // The buildup sound plays at the target's position, not at the boss.
            SoundManager.PlayWithDistAndSPR("WindBuildup", targetPosition);

            // Warning shots
            for(int i = 0; i < shotsPerWave; i++) {
                // Store new position
                positionArr[i] = targetPosition + Vector2.Lerp(perpendVec, -perpendVec, Random.value);

                // Create warning rail effect
                CreateRailEffect(positionArr[i], aimVector);

                // Move to offset position
                positionArr[i] += offsetVec;
                // Warning rails are placed 0.01 s apart, so a volley's eight warnings take about
                // 0.08 s.
                yield return waitForWarnInterval;
            }

            // Fire projectiles
            yield return new WaitForSeconds(Mathf.Lerp(0.1f, 0f, currentDiffValue));

            // Arrows fire in the same order as the warnings.
            for(int i = 0; i < shotsPerWave; i++) {
                // ShootRailArrow adds one more aim step, so each arrow starts 39 units behind its
                // warning point.
                ShootRailArrow(positionArr[i], aimVector);
                SoundManager.PlayWithDistAndSPR("WindArrowStart", targetPosition);
                yield return waitForShotInterval;
            }
        }

        /// <summary>
        /// Places a pooled rail effect 7 to 13 units behind the given point against the direction,
        /// rotated along it, so the warnings appear as lines leading up to each point.
        /// </summary>
        private void CreateRailEffect(Vector2 givenPosition, Vector2 givenVector) {
            railEffect = PoolManager.GetPoolItem<LocalSyncParticleEffect>("WindRailEffect");
            railEffect.transform.position = givenPosition - givenVector * Random.Range(7f, 13f);
            railEffect.transform.localEulerAngles = Globals.GetRotationVector(givenVector);
            // Only the fourth argument, 0.25, is set; every other argument is passed as null, 0 or
            // false.
            railEffect.Play(null, null, null, 0.25f, null, null, 0f, false);
        }
    }

    #endregion

    #region Gale State

    /// <summary>
    /// A chase in FixedUpdate follows the closest target at speed 40 until MoveToTarget reports it
    /// within 6.5 units, leaving a burst every 0.05 s. Then comes a windup animation. ExecuteSkill
    /// does nothing while chasing; its first call lunges, spawns a GaleBlast and restarts the
    /// windup, and the next call swings and completes. The three virtual animation methods let a
    /// subclass change the clips.
    /// </summary>
    public class AirBossGaleBlastState : BossSkillState
    {
        // Stopwatch Vars
        ChaosQuickStopwatch effectStopwatch = new ChaosQuickStopwatch(0.05f);

        /// <summary>
        /// attackSpeed is only used for the short lunge that goes with the blast.
        /// </summary>
        private float chaseRadius = 6.5f, chaseSpeed = 40f, attackSpeed = 10f;
        private GaleBlast currentGB;
        private Vector2 targetPosition, currentPosition;
        private bool isChasing, atkCreated;

        public AirBossGaleBlastState(string newName, FSM newFSM, Boss newEnt) : base(newName, newFSM, newEnt) { }

        /// <summary>
        /// Called every physics step of the chase so the dash clip follows the changing facing.
        /// </summary>
        public virtual void PlayDashAnim() {
            parent.anim.PlayDirectional("Dash" + parent.facingDirection);
        }

        public virtual void PlayWindupAnim() {
            parent.anim.PlayDirectional("Backhand" + parent.facingDirection);
        }

        public virtual void PlayExecuteAnim() {
            parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0.5f);
        }

        /// <summary>
        /// Floor contact is turned off for the whole state and back on in OnExit. The chase flag
        /// starts set, so ExecuteSkill waits for the chase to finish.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            parent.ToggleFloorContact(false);

            // Windup is standard and exit is 1.5 times standard.
            windupTime = StdWindupTime;
            exitTime = StdExitTime * 1.5f;

            isChasing = true;
            atkCreated = false;

            // Play rail sound once
            SoundManager.PlayAudioWithDistance("WindCircle", parent.transform.position);

            // The target is read and faced on entry so the first frame already shows the dash in
            // the right direction.
            UpdateTargetPos();
            parent.FaceTarget(targetPosition);
            PlayDashAnim();
        }

        /// <summary>
        /// While chasing, each physics step re-reads the target, re-faces it and moves toward it.
        /// </summary>
        public override void FixedUpdate()
        {
            if(isChasing) {
                // Chase closest target if found
                UpdateTargetPos();
                parent.FaceTarget(targetPosition);
                PlayDashAnim();

                // Reaching the chase radius ends the chase; moveVector takes the refreshed target
                // vector, which also stays in targetVector for the lunge and the blast.
                if(parent.movement.MoveToTarget(targetPosition, chaseRadius, chaseSpeed, false, true)) {
                    isChasing = false;
                    // UpdateTargetVector both returns the vector and stores it, so moveVector and
                    // targetVector agree.
                    parent.movement.moveVector = UpdateTargetVector(false, true);
                    PlayWindupAnim();
                }
                else if(!effectStopwatch.IsRunning) {
                    // Create trail
                    effectStopwatch.IsRunning = true;
                    UpdateTargetVector(false, true);
                    PoolManager.GetPoolItem<DashAirBurst>().Burst(parent.attackOriginTrans.position, targetVector, true);
                }
            }
        }

        /// <summary>
        /// Returns without effect until FixedUpdate has ended the chase.
        /// </summary>
        public override void ExecuteSkill()
        {
            // Until the chase ends, ExecuteSkill neither spawns the blast nor completes the skill.
            if(isChasing) { return; }

            // Create throw-like projectile that explodes into rings of projectiles
            if(!atkCreated) {
                // First call after the chase: lunge at speed 10 along the target vector, shake,
                // spawn the blast, then restart the windup stopwatch.
                atkCreated = true;
                parent.movement.moveVector = targetVector;
                parent.movement.MoveToMoveVector(attackSpeed);
                CameraController.ShakeCamera(0.25f);

                // The blast's atkDelay and the restarted windup both last windupTime.
                CreateGaleBlast(parent.attackOriginTrans.position, targetVector, windupTime, 2f);
                // The restarted windup gives the blast time before the follow-up call that swings
                // and completes.
                windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            }
            else {
                PlayExecuteAnim();
                SoundManager.PlayWithDistAndSPR("StandardHeavySwing", parent.transform.position);
                base.ExecuteSkill();
            }
        }

        /// <summary>
        /// Floor contact is restored on any exit, including one that interrupts the chase.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            parent.ToggleFloorContact(true);
        }

        /// <summary>
        /// Falls back to the boss's own position when there is no target or its transform is
        /// missing.
        /// </summary>
        private void UpdateTargetPos() {
            targetPosition = parent.closestTargetInfo != null && parent.closestTargetInfo.transform != null ? parent.closestTargetInfo.transform.position : parent.transform.position;
        }

        /// <summary>
        /// Spawns a GaleBlast givenRange units along givenVector, rotated to it, and passes on the
        /// owner, skill, direction and delay.
        /// </summary>
        public void CreateGaleBlast(Vector2 givenPosition, Vector2 givenVector, float givenDelay, float givenRange = 2f) {
            currentGB = this.ChaosInst<GaleBlast>(GaleBlast.Prefab,
                givenPosition + givenVector * givenRange,
                Globals.GetRotationQuaternion(givenVector));
            currentGB.parentEntity = parent;
            currentGB.skillCategory = parent.skillCategory;
            currentGB.skillID = skillID;
            currentGB.atkVector = givenVector;
            currentGB.atkDelay = givenDelay;
            currentGB.useRailEffect = false;
        }
    }
    #endregion

    #region Tornado State
    /// <summary>
    /// The dash loop itself lives in BossDashSkillState. This subclass sets two dashes of 0.2 s at
    /// speed 50 ending at 12, builds a tornado once per dash, waits a creation delay before each
    /// dash, keeps the tornado on the attack origin and stops it when the dash ends. A player hit
    /// ends the whole sequence early.
    /// </summary>
    public class AirBossTornadoDashState : BossDashSkillState
    {
        private Tornado currentTD;
        private int createStopwatchID;

        public AirBossTornadoDashState(string newName, FSM newFSM, Boss newEnt) : base(newName, newFSM, newEnt)
        {
            // Base dash settings, fixed for every entry; retargeting is off, and
            // UpdateMovementVars sets each dash direction instead.
            useTargetHurtBox = false;
            dashDuration = 0.2f;
            dashSpeed = 50f;
            endDashSpeed = 12f;
            // Two dashes per use; OnTargetHit raises dashCounter to this value to cancel any
            // remaining dash.
            maxDashCount = 2;
            useRetargetting = false;
        }

        /// <summary>
        /// The windup stopwatch is started here, and the pause between dashes is 35% of the windup.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            parent.anim.Play("PowerUpDown");
            
            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            exitTime = StdExitTime * 1.25f;
            // For example, a 0.5 s windup gives 0.175 s between dashes.
            dashInterval = windupTime * 0.35f;
        }

        /// <summary>
        /// While a tornado is held, its rigidbody is moved to the attack origin each physics step;
        /// once the reference is cleared it stays where it is.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if(currentTD != null) {
                currentTD.rigidbody2D.MovePosition(parent.attackOriginTrans.position);
            }
        }

        /// <summary>
        /// The first call for each dash creates the tornado, fixes the dash direction and starts
        /// the creation delay. It returns false until both that delay and the base StartDash
        /// succeed, then faces the dash, plays the dash clip and returns true.
        /// </summary>
        public override bool StartDash()
        {
            // currentTD is cleared by EndDash, OnExit and OnTargetHit, so each dash builds exactly
            // one tornado here.
            if(currentTD == null) {
                // Create Tornado
                CreateTornadoDash();
                UpdateMovementVars();
                // The first dash waits longer: with a 0.5 s windup it waits 0.375 s, and later
                // dashes wait 0.25 s.
                createStopwatchID = ChaosStopwatch.Begin(dashCounter == 0 ? windupTime * 0.75f : windupTime * 0.5f);
                parent.anim.Play("PowerUpDown", -1, 1f);
            }
            // Check is polled on every call, so the dash starts on the first call after the delay.
            if(ChaosStopwatch.Check(createStopwatchID)) {
                if(base.StartDash()) {
                    // When tornado is created and delay reached
                    parent.FaceTarget(parent.transform.position + (Vector3)dashVector);
                    parent.anim.PlayDirectional("Dash" + parent.facingDirection);

                    SoundManager.PlayAudioWithDistance("WindBlastSharp", parent.transform.position);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Always reports success; the tornado is stopped and the boss slides in its facing
        /// direction.
        /// </summary>
        public override bool EndDash()
        {
            base.EndDash();
            // Stops the tornado and drops the reference so the next StartDash creates a fresh one.
            ResetTornado(true);
            parent.anim.PlayDirectional("Slide" + parent.facingDirection);

            SoundManager.PlayAudioWithDistance("WindBlastDeep", parent.transform.position);
            return true;
        }

        public override void OnExit()
        {
            base.OnExit();
            ResetTornado(true);
        }

        /// <summary>
        /// Every movement update re-aims at the target before the base applies dashVector.
        /// </summary>
        public override void UpdateMovementVars()
        {
            dashVector = UpdateTargetVector(true, false);
            base.UpdateMovementVars();
        }

        /// <summary>
        /// Resetting the ready state also refreshes the dash direction.
        /// </summary>
        public override void ResetReadyVars()
        {
            base.ResetReadyVars();
            UpdateMovementVars();
        }

        /// <summary>
        /// The tornado spawns at the attack origin with level 1 damage. OnTargetHit is added to its
        /// attack box, and it allows 16 hits 0.1 s apart at 85% scale.
        /// </summary>
        private void CreateTornadoDash() {
            currentTD = this.ChaosInst<Tornado>(Tornado.Prefab, parent.attackOriginTrans.position);
            currentTD.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);

            // Extend Attack Box
            currentTD.attackBox.entityCollisionEventHandlers += OnTargetHit;

            // Overrides
            currentTD.maxHitCount = 16;
            // With hitDelay 0.1 s, the 16 hits take at least 1.5 s from first to last.
            currentTD.hitDelay = 0.1f;
            currentTD.transform.localScale *= 0.85f;
        }

        /// <summary>
        /// Either stops the tornado or refreshes it with 5, and in both cases drops the reference.
        /// After that this state no longer moves or stops it.
        /// </summary>
        private void ResetTornado(bool fullReset = true) {
            if(currentTD == null) { return; }

            // OnTargetHit takes the refresh branch, so a tornado that hits a player keeps going on
            // its own.
            if(fullReset) {
                currentTD.StopTornado();
            }
            else {
                currentTD.RefreshTornado(5);
            }
            currentTD = null;
        }

        /// <summary>
        /// Runs on every entity the tornado's attack box collides with, but acts only on the first
        /// Player hit before an exit is queued.
        /// </summary>
        private void OnTargetHit(Entity givenEnt) {
            // exitQueued stops a second hit from restarting the exit stopwatch.
            if(exitQueued || givenEnt == null || !(givenEnt is Player)) { return; }

            // Stop the current dash
            ResetTornado(false);
            // Stops the windup, marks it complete and queues an exit twice the normal length. For
            // example, an exitTime of 0.5 gives 1.0 s.
            ChaosStopwatch.Stop(windupStopwatchID);
            windupComplete = true;
            // This exit replaces the normal end of the dash sequence.
            exitStopwatchID = ChaosStopwatch.Begin(exitTime * 2f);
            exitQueued = true;

            // Slow down dash
            if(dashStarted) {
                parent.anim.PlayDirectional("Slide" + parent.facingDirection, -1, 0.5f);
            }
            // Raising the counter to the maximum prevents any further dash.
            dashCounter = maxDashCount;
            
            // If the dash has already finished, movement is reset to the slower end speed.
            if(dashCompleted) {
                parent.movement.EndMovement();
                parent.movement.MoveToMoveVector(endDashSpeed);
            }
        }
    }
    #endregion

    #region PressureWave State
    /// <summary>
    /// During the windup PBAoEDown is replayed each frame. On execute, two PressureWaves appear two
    /// units to either side of the boss, across the target direction, and each moves toward the
    /// target position captured at entry. A live target also gets its transform passed to both
    /// waves.
    /// </summary>
    public class AirBossPressureWaveState : BossSkillState
    {
        /// <summary>
        /// Passed to each wave as maxWaveCount.
        /// </summary>
        int waveCount = 36;
        /// <summary>
        /// Set on each execute from difficulty, between 2.5 and 3.5.
        /// </summary>
        float waveMaxSpeed;
        PressureWave currentPW;
        Vector2 perpendVec, targetLocation;

        /// <summary>
        /// Turns off the base class useTargetHurtBox setting for this skill.
        /// </summary>
        public AirBossPressureWaveState(string newName, FSM newFSM, Boss newEnt) : base(newName, newFSM, newEnt)
        {
            useTargetHurtBox = false;
        }

        /// <summary>
        /// The windup is standard length, the exit 2.5 times standard.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            parent.anim.Play("PBAoEDown");

            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);
            exitTime = StdExitTime * 2.5f;

            // Captured once: the waves head for where the target stood at entry, or the boss
            // position if none was found.
            targetLocation = parent.closestTargetInfo == null ? parent.transform.position : parent.closestTargetInfo.position;
        }

        /// <summary>
        /// Replays PBAoEDown during the windup after the base windup update.
        /// </summary>
        public override void WindupUpdate()
        {
            base.WindupUpdate();

            parent.anim.Play("PBAoEDown");
        }

        /// <summary>
        /// Completes the skill first, then sizes and places the waves and resumes PBAoEDown at its
        /// midpoint.
        /// </summary>
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // For example, difficulty 0.5 gives a max speed of 3.0.
            waveMaxSpeed = Mathf.Lerp(2.5f, 3.5f, currentDiffValue);
            // The two spawn points sit along this perpendicular, on either side of the boss.
            perpendVec = Globals.GetPerpendicular(targetVector, true) * 2f;

            // Spawned four units apart, each wave is pointed at the same captured location, so
            // their paths converge there.
            CreatePressureWave((Vector2)parent.transform.position + perpendVec);
            CreatePressureWave((Vector2)parent.transform.position - perpendVec);

            parent.anim.Play("PBAoEDown", -1, 0.5f);
        }

        /// <summary>
        /// Creates one wave, sets its skill data, count, speed and direction, and attaches a homing
        /// transform when a target is found.
        /// </summary>
        void CreatePressureWave(Vector2 givenPosition) {
            currentPW = this.ChaosInst<PressureWave>(
                PressureWave.Prefab, 
                givenPosition);
            // Only the skill category and ID are set; the other three arguments are -1, false and
            // false.
            currentPW.SetSkillData(parent.skillCategory, skillID, -1, false, false);
            currentPW.maxWaveCount = waveCount;
            currentPW.maxSpeed = waveMaxSpeed;
            // Each wave's direction is computed from its own spawn point.
            currentPW.moveVector = (targetLocation - givenPosition).normalized;
            // UpdateTargetInfo runs once for each wave, so each wave reads a freshly refreshed
            // target.
            if(parent.UpdateTargetInfo() != null) {
                currentPW.targetTrans = parent.closestTargetInfo.transform;
            }
        }
    }
    #endregion

    #region Twister State
    /// <summary>
    /// The boss orbits a point eight units right or left of stage center: the right one if the
    /// closest target stands at x &lt; 0, the left one otherwise. It draws in to a 4.5-unit radius
    /// while firing three twisters at the target with alternating forehand and backhand swings and
    /// hand effects. After the last shot it slides along the orbit's tangent.
    /// </summary>
    public class AirBossTwisterSlideState : BossSkillState
    {
        /// <summary>
        /// Over its 0.3 s the orbit radius and speed blend from their start values to their end
        /// values.
        /// </summary>
        private ChaosQuickStopwatch orbitStopwatch = new ChaosQuickStopwatch(0.3f);
        private Twister currentTW;
        private Vector2 currentPosition, moveVec, orbitPos;
        private bool moveCompleted;
        /// <summary>
        /// orbitSpeed is the end value of the speed blend; orbitRadius keeps the starting distance.
        /// </summary>
        private float orbitLerpValue, orbitRadius, orbitSpeed = 5f;
        private bool orbitCC;

        // Shot vars
        private int shotCount = 3, shotStopwatchID, shotCounter;
        /// <summary>
        /// Seconds between twisters after the windup.
        /// </summary>
        private float shotInterval = 0.25f;
        private Transform targetTrans;
        private Vector3 atkPosition;
        /// <summary>
        /// Chooses which swing and which hand effect comes next; it flips after every shot.
        /// </summary>
        private bool useForehand = true;

        // Twister Variables
        private bool moveStageRight, moveAcrossStage;
        /// <summary>
        /// Both are replaced on each entry from difficulty.
        /// </summary>
        private float twisterSpeed = 24f, twisterTime = 2.5f;
        private ParticleEffect leftTwisterEffect, rightTwisterEffect;
        /// <summary>
        /// Emission rate shared by every hand effect this state starts.
        /// </summary>
        private const float twisterEmitRate = 40f;

        // Exit Anim Vars
        private bool exitAnimPlayed;

        public AirBossTwisterSlideState(string newName, FSM newFSM, Boss newEnt) : base(newName, newFSM, newEnt) { }

        /// <summary>
        /// Sets timings and difficulty values, picks the orbit side and winding, starts the shot
        /// stopwatch, faces toward stage center and lights effects on both hands.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            // Init vars
            shotCounter = 0;
            exitAnimPlayed = false;
            parent.ToggleFloorContact(false);

            // Init shared state vars
            windupTime = Mathf.Min(0.5625f, StdWindupTime);
            exitTime = StdExitTime * 2f;

            // Skill buff
            twisterSpeed = Mathf.Lerp(24f, 32f, currentDiffValue);
            // For example, difficulty 0.5 gives twister speed 28 and a stop time of 2.125 s.
            twisterTime = Mathf.Lerp(2.5f, 1.75f, currentDiffValue);

            // Pick the stage side from the closest target
            currentPosition = parent.closestTargetInfo == null ? parent.transform.position : parent.closestTargetInfo.position;
            // The side test compares world x with 0, not with stageCenter.x.
            moveStageRight = currentPosition.x < 0f;

            // From here on currentPosition holds the boss position, used for the orbit setup.
            currentPosition = parent.transform.position;

            // Initialize orbit point
            orbitPos = parent.stageCenter + (moveStageRight ? Vector2.right : Vector2.left) * 8f;
            // Points from the orbit point to the boss; InitOrbitAngle uses it as the starting
            // angle.
            moveVec = (currentPosition - orbitPos).normalized;

            // The starting radius is the boss's current distance, so the orbit begins with no
            // jump.
            orbitRadius = Vector2.Distance(currentPosition, orbitPos);
            parent.movement.orbitRadius = orbitRadius;

            // Move across stage
            moveAcrossStage = moveStageRight ? (currentPosition.x < 0f) : (currentPosition.x > 0f);
            // For example, heading right from x = -3 counts as crossing and adds the extra windup;
            // heading right from x = 2 does not.
            if(moveAcrossStage) {
                windupTime += 0.125f;
            }
            // Starts the 0.3 s blend of orbit radius and speed.
            orbitStopwatch.IsRunning = true;

            // Orbit direction based on stage coordinates
            orbitCC = moveStageRight ? (currentPosition.y > parent.stageCenter.y) : (currentPosition.y < parent.stageCenter.y);
            // orbitCC depends on which side of stageCenter.y the boss is, flipped between the two
            // stage sides.
            parent.movement.InitOrbitAngle(moveVec, orbitCC);
            moveCompleted = false;

            // Shot Stopwatch
            targetTrans = parent.closestTargetInfo == null ? null : parent.closestTargetInfo.hurtBoxTransform;
            // Started with windupTime as its first delay, a 0.25 s interval and a count of 3.
            // ExecuteSkill reads it through CheckInterval.
            shotStopwatchID = ChaosStopwatch.Begin(windupTime, true, shotInterval, shotCount);
            useForehand = true;

            // FlyingCharge plays until the first shot's wait replaces it with FlyingForehand.
            parent.anim.Play("FlyingCharge");
            // Faces away from the chosen side, which is toward stage center.
            parent.FaceTarget(parent.transform.position + (moveStageRight ? Vector3.left : Vector3.right), 2);

            // Particle Effects
            leftTwisterEffect = PoolManager.GetPoolItem<ParticleEffect>("WindCuttingBallEffect");
            leftTwisterEffect.followTransform = parent.leftHandTrans;
            leftTwisterEffect.Play(twisterEmitRate, null, ParticleEffectOverrides.StartColorAlpha0p75);

            rightTwisterEffect = PoolManager.GetPoolItem<ParticleEffect>("WindCuttingBallEffect");
            rightTwisterEffect.followTransform = parent.rightHandTrans;
            rightTwisterEffect.Play(twisterEmitRate, null, ParticleEffectOverrides.StartColorAlpha0p75);

            // Windup Audio
            SoundManager.PlayAudioWithDistance("WindBuildup", parent.transform.position);
        }

        /// <summary>
        /// Keeps orbiting until the Done branch of ExecuteSkill sets moveCompleted.
        /// </summary>
        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // Orbit radius and speed follow the stopwatch share each physics step.
            if(!moveCompleted) {
                // Orbit effector
                orbitLerpValue = orbitStopwatch.TimePercentage;
                // Halfway through the 0.3 s, the radius is midway between its start and 4.5 and
                // the speed is 2.5.
                parent.movement.orbitRadius = Mathf.Lerp(orbitRadius, 4.5f, orbitLerpValue);
                parent.movement.orbitSpeed = Mathf.Lerp(0f, orbitSpeed, orbitLerpValue);

                // Each physics step moves the boss along the orbit around orbitPos.
                parent.movement.OrbitTarget(orbitPos, true);
            }
        }

        /// <summary>
        /// Running keeps the swing clips going between shots. Ready fires a twister if there is a
        /// target, then swaps hand effects, plays the next swing from its midpoint and flips the
        /// hand. Done stops the orbit, slides along the tangent and completes the skill.
        /// </summary>
        public override void ExecuteSkill()
        {
            // The 0.6 check comes before the 0.3 to 0.5 check, so the second only fires while the
            // clip is between those two points.
            switch(ChaosStopwatch.CheckInterval(shotStopwatchID, true)) {
                case StopwatchState.Running:
                    // Before the first shot, FlyingCharge hands over to FlyingForehand once it is
                    // a third through.
                    if(shotCounter == 0) {
                        if(parent.anim.AnimPlayed(0.33f)) {
                            parent.anim.Play("FlyingForehand");
                        }
                    }
                    else if(parent.anim.AnimPlayed(0.6f)) {
                        if(useForehand) {
                            parent.anim.Play("FlyingForehand");
                        }
                        else {
                            parent.anim.Play("FlyingBackhandAlt");
                        }
                    }
                    // Force ready pose upon impact
                    else if(parent.anim.GetAnimTime() < 0.5f && parent.anim.AnimPlayed(0.3f)) {
                        if(useForehand) {
                            parent.anim.Play("FlyingForehand", -1, 0.2f);
                        }
                        else {
                            parent.anim.Play("FlyingBackhandAlt", -1, 0.2f);
                        }
                    }
                    break;
                // A missing target at entry makes every Ready tick a no-op, so the state runs
                // through without shots or hand effect changes.
                case StopwatchState.Ready:
                    // targetTrans was fixed at entry; its current position is read at each shot.
                    if(targetTrans != null) {
                        // Create twister towards target
                        atkPosition = parent.attackOriginTrans.position;
                        // Each twister is aimed at where the target stands at that moment.
                        CreateTwister(atkPosition, (targetTrans.position - atkPosition).normalized);
                        // Called before the counter increments, so it sees the index of the shot
                        // just fired.
                        HandleBallEffect();

                        // Play next swing animation
                        if(useForehand) {
                            parent.anim.Play("FlyingForehand", -1, 0.5f);
                        }
                        else {
                            parent.anim.Play("FlyingBackhandAlt", -1, 0.5f);
                        }
                        // Flipped after each shot so the swings alternate between forehand and
                        // backhand.
                        useForehand = !useForehand;
                        shotCounter++;
                    }
                    break;
                // Shots are over: orbiting stops and the boss slides tangent to the circle around
                // orbitPos.
                case StopwatchState.Done:
                    moveCompleted = true;
                    // The tangent is the perpendicular of the direction from orbitPos to the boss,
                    // with its side chosen from the inverted orbitCC flag.
                    parent.movement.moveVector = Globals.GetPerpendicular(((Vector2)parent.transform.position - orbitPos).normalized, !orbitCC);
                    parent.movement.MoveToMoveVector(0f);

                    base.ExecuteSkill();
                    break;
            }
        }

        /// <summary>
        /// In a queued exit, FlyingCharge is played once 60% of the exit stopwatch has passed.
        /// </summary>
        public override void Update()
        {
            base.Update();

            // Prepare for autoFSMTransition
            if(exitQueued && !exitAnimPlayed && ChaosStopwatch.GetTimePercentage(exitStopwatchID) >= 0.6f) {
                // exitAnimPlayed keeps this from replaying on later frames.
                parent.anim.Play("FlyingCharge");
                exitAnimPlayed = true;
            }
        }

        /// <summary>
        /// Restores floor contact and stops any hand effect still held; after the last shot both
        /// references are already null.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            parent.ToggleFloorContact(true);

            // Each effect is checked on its own, since HandleBallEffect can leave either one null.
            if(leftTwisterEffect != null) {
                leftTwisterEffect.Stop();
            }
            if(rightTwisterEffect != null) {
                rightTwisterEffect.Stop();
            }
        }

        /// <summary>
        /// With three shots: shot 0 stops the right effect and lights a new left one; shot 1 stops
        /// the left and lights a new right; shot 2 stops and clears both and drops the references.
        /// </summary>
        private void HandleBallEffect() {
            // The last shot clears both hands instead of relighting one.
            if(shotCounter == shotCount - 1) {
                if(rightTwisterEffect != null) {
                    rightTwisterEffect.Stop();
                    rightTwisterEffect.effectEmitter.Clear();
                    rightTwisterEffect = null;
                }
                if(leftTwisterEffect != null) {
                    leftTwisterEffect.Stop();
                    leftTwisterEffect.effectEmitter.Clear();
                    leftTwisterEffect = null;
                }
            }
            else if(shotCounter % 2 == 0) {
                // Only one effect active at a time here, so the other one goes first
                rightTwisterEffect.Stop();
                rightTwisterEffect.effectEmitter.Clear();
                rightTwisterEffect = null;
                if(leftTwisterEffect != null) {
                    leftTwisterEffect.Stop();
                }

                // A fresh pooled effect is taken for the left hand; the right one was cleared
                // above.
                leftTwisterEffect = PoolManager.GetPoolItem<ParticleEffect>("WindCuttingBallEffect");
                leftTwisterEffect.followTransform = parent.leftHandTrans;
                leftTwisterEffect.Play(twisterEmitRate, null, ParticleEffectOverrides.StartColorAlpha0p75);
            }
            else {
                // Odd shots mirror the even case: the left effect is cleared and a new right one
                // lit.
                leftTwisterEffect.Stop();
                leftTwisterEffect.effectEmitter.Clear();
                leftTwisterEffect = null;
                if(rightTwisterEffect != null) {
                    rightTwisterEffect.Stop();
                }

                rightTwisterEffect = PoolManager.GetPoolItem<ParticleEffect>("WindCuttingBallEffect");
                rightTwisterEffect.followTransform = parent.rightHandTrans;
                rightTwisterEffect.Play(twisterEmitRate, null, ParticleEffectOverrides.StartColorAlpha0p75);
            }
        }

        /// <summary>
        /// Spawns a Twister at the attack origin that lands five hits 0.1 s apart and flies for
        /// 2.75 s. It is empowered with this entry's speed and stop time and marked by a twirl and
        /// a dust ring half a unit ahead.
        /// </summary>
        private void CreateTwister(Vector2 givenPosition, Vector2 givenVector) {
            currentTW = this.ChaosInst<Twister>(Twister.Prefab, givenPosition);
            // Level 1, non-ultimate attack for this skill.
            currentTW.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            currentTW.moveVector = givenVector;

            // Attack Count
            currentTW.useSetAtkCount = true;
            // With useSetAtkCount on, each twister lands five hits 0.1 s apart.
            currentTW.atkCount = 5;
            currentTW.atkInterval = 0.1f;
            currentTW.flyTime = 2.75f;

            // Speed and stop time come from the difficulty values set in OnEnter.
            currentTW.moveSpeed = twisterSpeed;
            currentTW.empStopTime = twisterTime;
            currentTW.isEmpowered = true;

            // The twirl is rotated by a random -30 to 30 degrees, flipped a further 180 degrees
            // half the time.
            PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(1, currentTW.transform.position + (Vector3)givenVector * 0.5f,
                ParticleEffectOverrides.FlipX,
                Vector3.forward * (Random.Range(-30f, 30f) + (Globals.RandBool ? 0f : 180f)));

            // Activation Dust ejection here
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(30, 0.05f, emitPosition: parent.transform.position + (Vector3)givenVector * 0.5f);
        }
    }
    #endregion

    #region Vortex State

    /// <summary>
    /// Holds a slow spin while a vortex object gathers. On execute it arms the vortex's pull and
    /// attack for 1.25 to 1.5 s, with whip sounds every 0.1 s and a looping tornado sound. If a
    /// player is caught first, a tornado is spawned and the skill completes when that attack
    /// finishes. Otherwise the vortex is cleared when its time runs out.
    /// </summary>
    public class AirBossVortexState : BossSkillState {
        /// <summary>
        /// vortexDuration is replaced in OnEnter from difficulty; vortexPullForce is the pull set
        /// once the vortex goes live.
        /// </summary>
        private float vortexDuration = 1.25f, vortexPullForce = 10.5f;
        /// <summary>
        /// Starts at -1 until ExecuteSkill first starts the vortex stopwatch.
        /// </summary>
        private int vortexStopwatchID = -1;
        private bool vortexStarted;
        private AirBossVortex curVortex;
        private ParticleEffect vortexEffect;
        private Tornado currentTD;
        private bool tornadoStarted;
        /// <summary>
        /// The loop sound is restarted by ExecuteSkill if it stops early, and stopped with the
        /// other vortex effects.
        /// </summary>
        private AudioSource loopAudio;
        /// <summary>
        /// Spaces the whip sounds and loop checks 0.1 s apart.
        /// </summary>
        private ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.1f);

        public AirBoss parent;

        public AirBossVortexState(string newName, FSM newFSM, AirBoss newEnt) : base(newName, newFSM, newEnt) {
            parent = newEnt;
        }
        /// <summary>
        /// The windup is capped at 0.75 s. The vortex object is spawned now with a weak initial
        /// pull, and the boss spins at quarter speed until execute.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            // For example, a 0.5 s StdWindupTime would double to 1.0 and be capped to 0.75.
            windupStopwatchID = ChaosStopwatch.Begin(Mathf.Min(0.75f, StdWindupTime * 2f));
            exitTime = StdExitTime * 1.35f;
            tornadoStarted = false;

            // Start effects
            vortexStarted = false;
            vortexEffect = PoolManager.GetPoolItem<ParticleEffect>("AirVortex");
            // The vortex is instantiated at the attack origin during the windup but does no damage
            // until ExecuteSkill sets its attack.
            curVortex = this.ChaosInst<AirBossVortex>(AirBossVortex.Prefab, parent.attackOriginTrans.position);
            curVortex.initialGravityForce = 2.5f;
            
            parent.anim.speed = 0.25f;
            parent.anim.Play("Spin");

            // Start windup sound
            SoundManager.PlayWithDistAndSPR("AirWindup", parent.transform.position);

            // For example, difficulty 0.5 gives 1.375 s.
            vortexDuration = Mathf.Lerp(1.25f, 1.5f, currentDiffValue);
        }
        /// <summary>
        /// Speeds the animation to 1.5 on every call, then follows the tornado branch if a player
        /// was caught, or the vortex timer otherwise.
        /// </summary>
        public override void ExecuteSkill()
        {
            parent.anim.speed = 1.5f;

            // Once a tornado exists, this branch waits for its attack to finish before completing,
            // and skips all vortex logic.
            if(tornadoStarted && currentTD != null) {
                if(currentTD.AttackComplete) {
                    base.ExecuteSkill();
                    parent.anim.Play("PowerUpDown", -1, 0.5f);
                }
                else {
                    parent.anim.Play("PowerUpDown");
                }
                return;
            }

            // First call only: switches the vortex to full pull, sets its attack with OnHit, and
            // starts the timer, the vortex effect and the sounds.
            if(!vortexStarted) {
                vortexStarted = true;

                // Spawn attackBox and add event handler for tornado generation
                if(curVortex != null) {
                    // Raises the pull from the 2.5 set in OnEnter to vortexPullForce.
                    curVortex.gravityEffector.pullForce = vortexPullForce;
                    curVortex.attack.SetAttackInfo(parent.skillCategory, skillID, 1, false);
                    curVortex.attack.entityCollisionEventHandlers += OnHit;
                }

                vortexStopwatchID = ChaosStopwatch.Begin(vortexDuration);
                // The vortex effect follows the attack origin and uses override settings taken
                // from Player.UseWhirlwind.
                vortexEffect.Play(20, parent.attackOriginTrans.position, Player.UseWhirlwind.VortexOverrideBGWorld, followTransform: parent.attackOriginTrans);

                SoundManager.PlayWithDistAndSPR("TornadoStart", parent.transform.position, 1.15f);
                loopAudio = SoundManager.PlayAudioWithDistance("TornadoLoop", parent.transform.position);
            }

            // When time runs out without a catch, the skill completes, SpinEnd plays, dust bursts
            // and the vortex is cleared.
            if(ChaosStopwatch.Check(vortexStopwatchID)) {
                base.ExecuteSkill();

                // Stop effects to reveal tornado effect
                if(!tornadoStarted) { 
                    // Only reached when no tornado was started.
                    parent.anim.Play("SpinEnd");

                    // Dust ejection
                    PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 0.5f, emitPosition: parent.transform.position);
                    StopVortexEffects();
                }
                SoundManager.PlayWithDistAndSPR("Woosh", parent.transform.position, 1.25f);
            }
            else if(!audioStopwatch.IsRunning) {
                // Every 0.1 s while the vortex runs, the whip sound plays and the loop sound is
                // restarted if it has stopped.
                audioStopwatch.IsRunning = true;

                SoundManager.PlayWithDistAndSPR("WhipSwing", parent.transform.position, 0.8f);

                // Restart audio if destroyed
                if(loopAudio == null || !loopAudio.isPlaying) {
                    loopAudio = SoundManager.PlayAudioWithDistance("TornadoLoop", parent.transform.position);
                }
            }
        }

        /// <summary>
        /// Destroys the vortex object, stops the effect and stops the loop sound. Each step is
        /// skipped if already done, so OnHit, timeout and OnExit can all call it.
        /// </summary>
        private void StopVortexEffects() {
            if(curVortex != null && curVortex.gameObject != null) {
                Object.Destroy(curVortex.gameObject);
            }
            if(vortexEffect != null) {
                vortexEffect.Stop();
                vortexEffect = null;
            }
            if(loopAudio != null && loopAudio.isPlaying) {
                loopAudio.Stop();
                loopAudio = null;
            }
        }

        /// <summary>
        /// Acts only on the first Player the vortex touches. It stops that player's movement,
        /// spawns a six-hit tornado at the attack origin, clears the vortex and stops its timer, so
        /// ExecuteSkill switches to waiting on the tornado.
        /// </summary>
        private void OnHit(Entity entity) {
            // Once tornadoStarted is set, later collisions do nothing.
            if(tornadoStarted || !(entity is Player)) { return; }

            // Immobilize attacker
            entity.movement.EndMovement();
            
            // Spawn Tornado at vortex position
            currentTD = this.ChaosInst<Tornado>(Tornado.Prefab, parent.attackOriginTrans.position);
            currentTD.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            // Six hits at least 0.1 s apart, so the hits span at least 0.5 s.
            currentTD.maxHitCount = 6;
            currentTD.hitDelay = 0.1f;

            // Setting this flag sends ExecuteSkill into the tornado branch from then on.
            tornadoStarted = true;
            StopVortexEffects();

            // Stop and cancel current vortex stopwatch here
            ChaosStopwatch.Stop(vortexStopwatchID);

            // Speed is set to 1 here, but the next ExecuteSkill call sets it back to 1.5.
            parent.anim.speed = 1f;
            parent.anim.Play("PowerUpDown");
        }

        /// <summary>
        /// Restores animator speed, which windup and execute both changed, and clears any vortex
        /// leftovers.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            parent.anim.speed = 1f;
            StopVortexEffects();
        }
    }
    #endregion

    #region WindArrowBall State

    /// <summary>
    /// During a short windup the boss tracks the target with a backhand pose. It then throws three
    /// WindArrowBalls in a fan around the target direction, narrower the farther the target. When a
    /// timer based on distance runs out, each ball is stopped and a fast pooled arrow is shot from
    /// the boss through the ball's current position.
    /// </summary>
    public class AirBossWindArrowBallState : BossSkillState
    {
        /// <summary>
        /// Fixes the fan at three balls, one in the middle and one on each side.
        /// </summary>
        const int MaxProjCount = 3;
        /// <summary>
        /// Holds this state's three balls so the follow-up arrows and OnExit can reach them; the
        /// references are overwritten on each throw.
        /// </summary>
        private Projectile[] projRefs = new Projectile[MaxProjCount];
        private WindArrowBall currentWAB;
        private WindArcherChargedArrow currentCA;
        private Vector2 spawnPosition;
        private Vector2 perpendVec = Vector2.zero;
        /// <summary>
        /// Shot values start at these defaults and keep the values of the last throw that found a
        /// target.
        /// </summary>
        private float distLerpValue = 1f, calcMoveSpeed = 1f, calcFlyTime = 1f, diffMultiplier = 1f, spawnDelay = 0.5f;
        private bool throwCompleted;

        // Stopwatch Vars
        private ChaosQuickStopwatch throwStopwatch = new ChaosQuickStopwatch(1f);

        public AirBoss parent;

        public AirBossWindArrowBallState(string newName, FSM newFSM, AirBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        /// <summary>
        /// Windup is a quarter of standard and exit 1.5 times standard; the difficulty values are
        /// set before the first windup pose.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            // For example, a 0.5 s StdWindupTime gives a 0.125 s windup.
            windupTime = StdWindupTime * 0.25f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            exitTime = StdExitTime * 1.5f;

            // Update difficulty vars
            diffMultiplier = Mathf.Lerp(1f, 0.75f, currentDiffValue);
            // Higher difficulty shortens the balls' spawn delay from 0.5 to 0.375 s and, through
            // diffMultiplier 1 to 0.75, shortens flight and raises speed.
            spawnDelay = Mathf.Lerp(0.5f, 0.375f, currentDiffValue);

            throwCompleted = false;
            
            PlayWindupAnim();
        }

        public override void WindupUpdate()
        {
            base.WindupUpdate();
            PlayWindupAnim();
        }

        /// <summary>
        /// Only poses when a target exists: refreshes the aim, faces the target and holds the
        /// backhand clip.
        /// </summary>
        private void PlayWindupAnim() {
            if(parent.UpdateTargetInfo() != null) {
                UpdateTargetVector(false, true);
                parent.FaceTarget(parent.closestTargetInfo.position);
                parent.anim.PlayDirectional("Backhand" + parent.facingDirection);
            }
        }

        /// <summary>
        /// The first call throws the balls and starts the throw timer. Later calls wait for the
        /// timer, playing PBAoE from its halfway point, then fire the arrows and complete.
        /// </summary>
        public override void ExecuteSkill()
        {
            // throwCompleted limits the ball throw to one per entry.
            if(!throwCompleted) {
                // Shoot Arrow Ball(s)
                spawnPosition = parent.attackOriginTrans.position;

                // With no target, targetVector and the fan, speed and flight values from the
                // previous throw or the defaults are reused.
                if(parent.UpdateTargetInfo() != null) {
                    // Calculate Shot Vals
                    UpdateTargetVector(false, true);
                    // Distance times 0.04 maps 0 to 25 units onto 0 to 1; Lerp clamps anything
                    // farther to 1.
                    distLerpValue = Vector2.Distance(parent.transform.position, parent.closestTargetInfo.position) * 0.04f;
                    // At 10 units and difficulty 0: 0.125 + 1.225 × 0.4 = 0.615 s of flight.
                    calcFlyTime = Mathf.Lerp(0.125f, 1.35f, distLerpValue) * diffMultiplier;
                    // Dividing by diffMultiplier speeds the balls up as it shrinks; at full
                    // difficulty, 16 becomes about 21.3.
                    calcMoveSpeed = 16f / diffMultiplier;
                    // Spread falls from 0.9 to 0.2 with distance; at 10 units it is 0.62, so near
                    // targets get the widest fan.
                    perpendVec = Globals.GetPerpendicular(targetVector, true) * Mathf.Lerp(0.9f, 0.2f, distLerpValue);
                }

                projRefs[0] = CreateWindArrowBall(spawnPosition, targetVector);
                // The side directions are the aim plus or minus the spread, normalized.
                projRefs[1] = CreateWindArrowBall(spawnPosition, (targetVector + perpendVec).normalized);
                projRefs[2] = CreateWindArrowBall(spawnPosition, (targetVector - perpendVec).normalized);
                throwCompleted = true;
                
                // At 10 units and difficulty 0: 0.5 + Lerp(0.9225, 0.615, 0.4) = 0.5 + 0.7995,
                // about 1.3 s until the arrows fire.
                throwStopwatch.SetDelay(spawnDelay + Mathf.Lerp(calcFlyTime * 1.5f, calcFlyTime, distLerpValue), false, true);
                
                // Animation
                if(parent.closestTargetInfo != null) { parent.FaceTarget(parent.closestTargetInfo.position); }
                // The start point of the clip is 0.4 minus spawnDelay: -0.1 at difficulty 0 and
                // 0.025 at difficulty 1.
                parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0.4f - spawnDelay);
            }

            // Once the throw timer stops, each ball gets an arrow from the boss's current attack
            // origin toward where that ball is now.
            if(!throwStopwatch.IsRunning) {
                spawnPosition = parent.attackOriginTrans.position;
                SoundManager.PlayAudioWithDistance("WindArrowEnd", spawnPosition);

                // Null slots are skipped; the arrow direction comes from each ball's current
                // position, not its throw angle.
                for(int i = 0; i < MaxProjCount; i++) {
                    if(projRefs[i] != null) {
                        // The as check stops only slots that still hold a WindArrowBall.
                        if(projRefs[i] as WindArrowBall != null) {
                            ((WindArrowBall)projRefs[i]).StopBall();
                        }

                        // Shoot new arrow here
                        CreateWindArrow(spawnPosition, ((Vector2)projRefs[i].transform.position - spawnPosition).normalized);
                    }
                }

                // The cast pose plays from its midpoint as the skill completes.
                parent.anim.PlayDirectional("PBAoE" + parent.facingDirection, -1, 0.5f);
                base.ExecuteSkill();
            }
            else if(throwStopwatch.TimePercentage >= 0.5f) {
                // Halfway through the throw timer the cast pose starts from the beginning.
                parent.anim.PlayDirectional("PBAoE" + parent.facingDirection);
            }
        }

        /// <summary>
        /// Resets every ball still referenced, whether or not its arrow was fired.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();

            // Reset projectiles that were not cleared out
            for(int i = 0; i < MaxProjCount; i++) {
                // References stay in the array after exit and are overwritten on the next throw.
                if(projRefs[i] != null) {
                    projRefs[i].ResetProjectile();
                }
            }
        }

        /// <summary>
        /// Spawns a ball two units along givenVector, rotated to it, with this throw's speed and
        /// flight time, a lifetime of twice the flight time and the shared spawn delay.
        /// </summary>
        Projectile CreateWindArrowBall(Vector2 givenPosition, Vector2 givenVector) {
            currentWAB = this.ChaosInst<WindArrowBall>(WindArrowBall.Prefab, 
                givenPosition + givenVector * 2f, Globals.GetRotationQuaternion(givenVector));
            currentWAB.parentEntity = parent;
            currentWAB.parentObject = parent.gameObject;
            currentWAB.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            currentWAB.attackBox.knockbackOverwriteVector = givenVector;

            currentWAB.moveVector = givenVector;
            currentWAB.moveSpeed = calcMoveSpeed;
            currentWAB.flyTime = calcFlyTime;
            // For example, a 0.615 s flight gives a 1.23 s lifetime.
            currentWAB.lifeTime = calcFlyTime * 2f;
            currentWAB.parentTransform = parent.bossObjects;
            // The balls share the same spawnDelay that the throw timer added.
            currentWAB.spawnDelay = spawnDelay;

            return currentWAB;
        }

        /// <summary>
        /// Takes an item from the pool created by the rail state's constructor, returning without a
        /// shot if none is available. It fires at level 2, four times the ball speed and half its
        /// flight time, and marks the shot with a trail, an air burst and dust at the boss.
        /// </summary>
        void CreateWindArrow(Vector2 givenPosition, Vector2 givenVector) {
            currentCA = parent.GetBossPoolItem<WindArcherChargedArrow>();
            // A missing item skips this arrow only; the loop in ExecuteSkill goes on to the next
            // ball.
            if(currentCA == null || currentCA.transform == null) { return; }

            // The pooled arrow is recycled before this shot's settings are applied.
            currentCA.RecycleProjectile();
            currentCA.transform.position = givenPosition;
            currentCA.transform.rotation = Globals.GetRotationQuaternion(givenVector);

            currentCA.parentEntity = parent;
            currentCA.parentObject = parent.gameObject;
            currentCA.attackBox.SetAttackInfo(parent.skillCategory, skillID, 2, false);
            currentCA.attackBox.knockbackOverwriteVector = givenVector;

            currentCA.moveVector = givenVector;
            currentCA.goThroughWalls = true;
            currentCA.ignoreReflect = true;
            currentCA.ignoreProjectileCollisions = false;
            currentCA.alwaysWinCollision = true;
            currentCA.useLight = false;

            // For example, speed 16 and flight 0.615 give an arrow at 64 flying for about 0.31 s.
            currentCA.moveSpeed = calcMoveSpeed * 4f;
            currentCA.flyTime = calcFlyTime * 0.5f;
            currentCA.Show();
            // Scale is set back to one after Show, since the pool items are shared with the rail
            // state.
            currentCA.transform.localScale = Vector3.one;

            currentCA.hitCount = 1;
            currentCA.Release();

            // The trail spans one to five direction steps from the arrow's start, the same span
            // the rail shots use.
            PoolManager.GetPoolItem<SectionedTrailEmitter>("WindTrail").Emit(currentCA.transform.position + 
                (Vector3)currentCA.moveVector, currentCA.transform.position + (Vector3)currentCA.moveVector * 5f, 
                -1, false);
            PoolManager.GetPoolItem<DashAirBurst>().Burst(currentCA.transform.position + (Vector3)currentCA.moveVector, 
                currentCA.moveVector, true);

            // Dust burst at the boss
            PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(15, -Globals.GetRotationVector(currentCA.moveVector).z, emitPosition: parent.transform.position);
        }
    }
    #endregion
}
