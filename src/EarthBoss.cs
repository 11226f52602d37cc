/*
 * Runs an earth-themed boss on the Boss base class: it wires up components, hurt audio IDs and a
 * finite state machine whose states cover intro, idle, ready, hurt, death, outro and seven attack
 * skills. Start fixes a stage centre below the spawn origin and builds lists of five-skill attack
 * patterns, adding more in boss rush mode or at higher difficulty. The skill states reach the
 * boss's ThrownItem, dust emitter, leaf emitter and looping earth audio through their parent
 * reference, and each state that switches the loop or the leaves on also switches them off on
 * exit. Timing comes from ChaosStopwatch IDs and ChaosQuickStopwatch objects, which the states
 * check on every Update or FixedUpdate.
 */
using System.Collections.Generic;
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public class EarthBoss : Boss {
    /// <summary>
    /// Created once in InitComponents as a child of the boss and reused by every skill. The skills
    /// use pooled emitters for their other effects.
    /// </summary>
    private DustEmitter dustEmitter;
    /// <summary>
    /// Moves the boss along an arc during the leap attack. The leap state subscribes to its landing
    /// event and sets its flight time and height on each entry.
    /// </summary>
    private ThrownItem throwScript;
    /// <summary>
    /// Holds the pooled leaf emitter that is currently playing so SetLeafEmitter(false) can stop
    /// it. It is null when no emitter is active.
    /// </summary>
    private LeafEmitter leafEmitter;
    /// <summary>
    /// These state references are filled in by InitFSM and then reused as entries in the attack
    /// pattern lists.
    /// </summary>
    private Boss.BossSkillState leapState;
    private Boss.BossSkillState rockState;
    private Boss.BossSkillState drillState;
    private Boss.BossSkillState clapState;
    private Boss.BossSkillState wallState;
    private Boss.BossSkillState poisonState;
    private Boss.BossSkillState pillarState;
    /// <summary>
    /// Holds the looping earth sound that is currently playing, or null. PlayEarthLoop uses it to
    /// avoid starting a second loop.
    /// </summary>
    private AudioSource earthLoopAudio;

    public EarthBoss() {
    }

    public override void Awake() {
        // The display name and the four facing directions are assigned before base.Awake runs, so
        // both values are already set when it executes.
        bossDisplayName = TextManager.GetUIText("enemyName-bossEarth");
        animFacingDirections = 4;
        base.Awake();
    }

    public override void InitComponents() {
        base.InitComponents();
        throwScript = GetComponent<ThrownItem>();
        // The thrown movement tests against every collision layer. Its floor contact is a child
        // that must be named "EnemyFloorContact", because Find returns null for a missing child
        // and reading .gameObject from null would throw.
        throwScript.layerMask = ChaosCollisions.layerAll;
        throwScript.floorContact = transform.Find("EnemyFloorContact").gameObject;
        // Instantiated under the boss transform and initialized with it, so this dust emitter
        // follows the boss.
        dustEmitter = Globals.ChaosInst<DustEmitter>(DustEmitter.Prefab, transform, null, null);
        dustEmitter.Initialize(transform);
    }

    public override void InitAudio() {
        hurtAudioIDs = new string[4];
        // Builds the IDs EarthBossHurt0 to EarthBossHurt3.
        for (int i = 0; i < 4; i++) {
            hurtAudioIDs[i] = "EarthBossHurt" + i.ToString();
        }
    }

    public override void InitFSM() {
        fsm = new FSM();
        // The state named here is both the fallback state and the first state when the intro is
        // skipped.
        fsm.defaultStateName = "Idle";
        fsm.AddState(new EarthBoss.EarthBossIntroState("Intro", fsm, this));
        fsm.AddState(new EarthBoss.EarthBossOutroState("Outro", fsm, this));
        fsm.AddState(new EarthBoss.EarthBossIdleState("Idle", fsm, this));
        fsm.AddState(new EarthBoss.EarthBossDeadState("Dead", fsm, this));
        // The ready and hurt states are also stored in base-class fields, so shared Boss logic can
        // reach them.
        fsm.AddState(bossReadyState = new EarthBoss.EarthBossReadyState("Ready", fsm, this));
        fsm.AddState(bossHurtState = new Boss.BossHurtState("Hurt", fsm, this));
        fsm.AddState(leapState = new EarthBoss.EarthBossLeapAttackState("EarthBossLeapAttack", fsm, this));
        fsm.AddState(rockState = new EarthBoss.EarthBossRockThrowState("EarthBossRockThrow", fsm, this));
        fsm.AddState(drillState = new EarthBoss.EarthBossDrillAttackState("EarthBossDrillAttack", fsm, this));
        fsm.AddState(poisonState = new EarthBoss.EarthBossPoisonBombState("EarthBossPoisonBomb", fsm, this));
        fsm.AddState(pillarState = new EarthBoss.EarthBossEarthPillarState("EarthBossEarthPillar", fsm, this));
        fsm.AddState(clapState = new EarthBoss.EarthBossEarthClapState("EarthBossEarthClap", fsm, this));
        fsm.AddState(wallState = new EarthBoss.EarthBossWallWaveState("EarthBossWallWave", fsm, this));
        // The leap state derives from BossUltimateState, so this cast succeeds and the leap
        // doubles as the ultimate attack.
        bossUltimateState = leapState as Boss.BossUltimateState;
        // Starts in Intro when transitionToIntro is set; otherwise it starts in Idle.
        fsm.ChangeState(transitionToIntro ? "Intro" : fsm.defaultStateName, false);
    }

    public override void Start() {
        base.Start();
        // The stage centre is 4 units below the spawn origin. The ultimate leap aims at this
        // point.
        stageCenter = myOrigin + Vector3.down * 4f;
        // The pattern lists hold the state fields, so InitFSM must have assigned them before this
        // runs; otherwise the lists would contain nulls.
        InitAttackPatterns();
    }

    private void InitAttackPatterns() {
        // Every pattern is an ordered list of five skills. Which pattern runs is decided outside
        // this class.
        attackPatternList = new List<List<Boss.BossSkillState>>();
        attackPatternList.Add(new List<Boss.BossSkillState> { rockState, poisonState, pillarState, clapState, wallState });
        attackPatternList.Add(new List<Boss.BossSkillState> { leapState, rockState, drillState, pillarState, clapState });
        attackPatternList.Add(new List<Boss.BossSkillState> { drillState, leapState, pillarState, clapState, wallState });
        // Three patterns always exist. Difficulty above 0 or boss rush adds two, and difficulty
        // above 1 or boss rush adds two more. For example, difficulty 1 outside boss rush gives 5
        // patterns, and boss rush gives 7.
        if (Level.isBossRushMode || CurrentDifficulty > 0) {
            attackPatternList.Add(new List<Boss.BossSkillState> { clapState, pillarState, rockState, drillState, wallState });
            attackPatternList.Add(new List<Boss.BossSkillState> { poisonState, rockState, clapState, leapState, drillState });
        }
        if (Level.isBossRushMode || CurrentDifficulty > 1) {
            attackPatternList.Add(new List<Boss.BossSkillState> { wallState, leapState, clapState, rockState, pillarState });
            attackPatternList.Add(new List<Boss.BossSkillState> { pillarState, poisonState, leapState, wallState, drillState });
        }
        // The count is cached so code that picks a pattern does not have to read the list.
        attackPatternCount = attackPatternList.Count;
    }

    /// <summary>
    /// Spawns a ring of pillars and returns, through introStopwatchID, a stopwatch that finishes
    /// when the pillars are done. The caller polls that ID to know when to continue.
    /// </summary>
    public static void SpawnIntroPillars(Vector3 spawnPos, Transform parentTrans, ref int introStopwatchID, float givenDelay = 1f) {
        EarthPillar pillar = null;
        for (int i = 0; i < 8; i++) {
            // Eight pillars sit evenly on a circle of radius 1.25 around spawnPos.
            pillar = Globals.ChaosInst<EarthPillar>(EarthPillar.Prefab, parentTrans, spawnPos + (Vector3)Globals.GetCirclePositionVector(8, i) * 1.25f, null);
            pillar.destroyDelay = givenDelay;
            pillar.useWarnAnim = false;
            // Only the first pillar plays audio, so one sound plays instead of eight stacked
            // copies.
            pillar.playAudio = i == 0;
        }
        // The duration is the Spawn clip length of the last pillar plus the delay. For example, a
        // 0.5-second clip with a 1-second delay gives 1.5 seconds. Every pillar prefab needs a
        // "Spawn" clip.
        introStopwatchID = ChaosStopwatch.Begin(pillar.anim.GetAnimClip("Spawn").length + givenDelay, false, 0f, 0, 0);
    }

    /// <summary>
    /// Plays the effects for a burst of boss movement. givenVector is the direction of travel, and
    /// a zero vector is used when there is no direction, as in the leap.
    /// </summary>
    protected void SpawnMovementBurstEffects(Vector2 givenVector, bool playBurst = true, bool playAudio = true) {
        if (playBurst) {
            PoolManager.GetPoolItem<DashAirBurst>().Burst(attackOriginTrans.position, (Vector3)givenVector, true);
        }
        if (playAudio) {
            SoundManager.PlayAudioWithDistance("GroundSlam", (Vector2)transform.position, null, 24f, -1f, 1f, false);
        }
        // The debris is rotated toward the negated vector, so it sprays out behind the movement.
        PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(10, transform.position, RockMedDebrisEmitter.FloorExplosionOverride, Globals.GetRotationVector((Vector3)(-givenVector)), 0f, null);
        PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, transform.position, null, null, 0f, null, null);
    }

    /// <summary>
    /// true starts the loop only when none is playing, so repeated calls do not stack sounds; a
    /// loop that finished on its own is replaced. false stops the loop and clears the reference.
    /// </summary>
    protected void PlayEarthLoop(bool status) {
        if (status) {
            if (earthLoopAudio == null || !earthLoopAudio.isPlaying) {
                earthLoopAudio = SoundManager.PlayAudioWithDistance("EarthLoop", (Vector2)transform.position, null, 24f, -1f, 1f, false);
            }
        }
        else if (earthLoopAudio != null) {
            earthLoopAudio.Stop();
            earthLoopAudio = null;
        }
    }

    /// <summary>
    /// true takes a pooled emitter and plays it attached to the sprite's transform, with a 5 passed
    /// as the fourth argument. false stops the held emitter and clears it. The leap's ultimate
    /// passes 75 as the rate; every other caller uses 25.
    /// </summary>
    public void SetLeafEmitter(bool givenStatus, int givenRate = 25) {
        if (givenStatus) {
            leafEmitter = PoolManager.GetPoolItem<LeafEmitter>("FallingLeafBurstEmitter");
            leafEmitter.PlaySingle(givenRate, null, null, 5f, spriteRenderer.transform, null, 0f, true);
        }
        else if (leafEmitter != null) {
            leafEmitter.Stop();
            leafEmitter = null;
        }
    }

    /// <summary>
    /// The boss begins hidden while a ring of pillars rises. The intro animation plays once the
    /// pillar stopwatch finishes.
    /// </summary>
    public class EarthBossIntroState : Boss.BossIntroState {
        private bool introAnimPlayed;
        public EarthBoss parent;
        private int earthPillarStopwatchID = -1;

        public EarthBossIntroState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt) {
            parent = newEnt;
        }

        public override void OnEnter() {
            base.OnEnter();
            // The pillar delay is halved in boss rush mode, which shortens the wait before the
            // intro.
            EarthBoss.SpawnIntroPillars(parent.transform.position, parent.bossObjects, ref earthPillarStopwatchID, Level.isBossRushMode ? 0.5f : 1f);
            // The boss is held in the Hidden animation until the pillar stopwatch reports done.
            parent.anim.Play("Hidden", -1, 0f);
        }

        public override void Update() {
            // The flag makes the sound and the animation fire once, not on every frame after the
            // stopwatch ends.
            if (!introAnimPlayed && ChaosStopwatch.Check(earthPillarStopwatchID)) {
                SoundManager.PlayAudio("EarthBossHmph", 1f, false, -1f, -1f);
                parent.anim.Play("Intro", -1, 0f);
                introAnimPlayed = true;
            }
        }
    }

    /// <summary>
    /// Plays the outro, raises the pillar ring part way through, and then destroys the boss object.
    /// </summary>
    public class EarthBossOutroState : State<EarthBoss> {
        private bool outroAnimPlayed;
        private int earthPillarStopwatchID = -1;

        public EarthBossOutroState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt) {
        }

        public override void OnEnter() {
            parent.anim.Play("Outro", -1, 0f);
        }

        public override void Update() {
            // At animation time 0.8 the pillars spawn once, guarded by the flag.
            if (parent.anim.GetAnimTime() >= 0.8f && !outroAnimPlayed) {
                EarthBoss.SpawnIntroPillars(parent.transform.position, parent.bossObjects, ref earthPillarStopwatchID, 1f);
                outroAnimPlayed = true;
            }
            // The boss object is only destroyed once the animation time reaches 1.4.
            if (parent.anim.GetAnimTime() < 1.4f) {
                return;
            }
            if (parent.gameObject != null) {
                Object.Destroy(parent.gameObject);
            }
        }
    }

    /// <summary>
    /// Cycles through flex animations, never repeating the previous one, and updates the facing for
    /// the left and right flexes.
    /// </summary>
    public class EarthBossIdleState : Boss.BossIdleState {
        private int animCount;
        private int animIndex;
        private string currentAnimName;
        /// <summary>
        /// Makes the first Update after entry skip the AnimPlayed check. That keeps the animation
        /// that was playing before entry from counting as finished before PlayAnimation's new clip
        /// takes over.
        /// </summary>
        private bool firstFrame;
        public EarthBoss parent;
        private string[] animNames = new string[] { "FlexDown", "FlexRight", "FlexLeft" };

        public EarthBossIdleState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt) {
            parent = newEnt;
            animCount = animNames.Length;
        }

        public override void OnEnter() {
            base.OnEnter();
            PlayAnimation();
            firstFrame = true;
        }

        public override void Update() {
            base.Update();
            if (firstFrame) {
                firstFrame = false;
                return;
            }
            // Once the current flex has fully played, a different flex is chosen.
            if (parent.anim.AnimPlayed(1f)) {
                PlayAnimation();
            }
        }

        private void PlayAnimation() {
            // Random.Range with ints excludes its maximum, so the offset is 1 to animCount-1 and
            // the new index always differs from the old one. For example, index 0 with 3
            // animations moves to 1 or 2.
            animIndex = (animIndex + Random.Range(1, animCount)) % animCount;
            currentAnimName = animNames[animIndex];
            // FlexDown changes neither facing field, so the boss keeps its previous facing.
            if (currentAnimName.Contains("Left")) {
                parent.isFacingRight = false;
                parent.facingDirection = FacingDirection.Left;
            }
            else if (currentAnimName.Contains("Right")) {
                parent.isFacingRight = true;
                parent.facingDirection = FacingDirection.Right;
            }
            parent.anim.PlayDirectional(currentAnimName, -1, 0f);
            // One of four flex sounds is picked at random, EarthBossFlex0 to EarthBossFlex3.
            SoundManager.PlayAudio("EarthBossFlex" + Random.Range(0, 4).ToString(), 1f, false, -1f, -1f);
        }
    }

    /// <summary>
    /// Raises a ring of six rock cubes around the boss during the ready phase and bursts any that
    /// are left when the state ends.
    /// </summary>
    public class EarthBossReadyState : Boss.BossReadyState {
        private Vector2 currentPosition;
        private EarthBossCube[] earthBossCubes;
        public EarthBoss parent;
        /// <summary>
        /// The cube array is allocated once in the constructor with this size and refilled on each
        /// PlayFlair.
        /// </summary>
        private int maxCubeCount = 6;

        public EarthBossReadyState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt) {
            parent = newEnt;
            earthBossCubes = new EarthBossCube[maxCubeCount];
            idleNormalizedTime = 0.8f;
        }

        public override void OnEnter() {
            base.OnEnter();
            // The total stays at twice the standard exit time and is split 25% windup and 75%
            // exit. For example, a standard exit of 1 gives a 0.5 windup and a 1.5 exit.
            exitTime = StdExitTime * 2f;
            float windupDelay = exitTime * 0.25f;
            exitTime = exitTime - windupDelay;
            windupStopwatchID = ChaosStopwatch.Begin(windupDelay, false, 0f, 0, 0);
        }

        public override void PlayFlair() {
            base.PlayFlair();
            currentPosition = parent.transform.position;
            for (int i = 0; i < maxCubeCount; i++) {
                // The cubes sit evenly on a circle of radius 1.5 around the boss position taken at
                // flair time.
                earthBossCubes[i] = Globals.ChaosInst<EarthBossCube>(EarthBossCube.Prefab, parent.bossObjects, (Vector3)(currentPosition + Globals.GetCirclePositionVector(maxCubeCount, i) * 1.5f), null);
                PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, earthBossCubes[i].transform.position, null, null, 0f, null);
            }
            SoundManager.PlayAudioWithDistance("RockForm", currentPosition, null, 24f, -1f, 1f, false);
            PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, (Vector3)currentPosition, null, null, 0f, null, null);
            SoundManager.PlayAudioWithDistance("GroundSlam", currentPosition, null, 24f, -1f, SoundManager.StandardPitchRange, false);
        }

        public override void PlayEndFlair() {
            base.PlayEndFlair();
            for (int i = 0; i < maxCubeCount; i++) {
                // This indexes cubes created by PlayFlair, so PlayFlair must run before
                // PlayEndFlair.
                earthBossCubes[i].anim.speed = 2f;
            }
        }

        public override void OnExit() {
            for (int i = 0; i < maxCubeCount; i++) {
                // The null check skips cubes that were destroyed before exit.
                if (earthBossCubes[i] != null) {
                    earthBossCubes[i].Burst();
                }
            }
        }
    }

    public class EarthBossDeadState : Boss.BossDeadState {
        public EarthBoss parent;

        public EarthBossDeadState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt) {
            parent = newEnt;
        }

        public override void OnEnter() {
            base.OnEnter();
            // Defeat unlocks the earth boss achievement before the grunt plays.
            AchievementManager.UnlockAchievement(Achievement.DefeatEarthBoss, false);
            SoundManager.PlayAudio("EarthBossGrunt", Random.Range(0.7f, 0.9f), false, -1f, -1f);
        }
    }

    /// <summary>
    /// Leaps at the closest target, or at the stage centre as an ultimate. An explosion is timed to
    /// the landing, and as an ultimate the landing sends out homing earth waves in a ring.
    /// </summary>
    public class EarthBossLeapAttackState : Boss.BossUltimateState {
        private bool leapStarted;
        private bool fallStarted;
        private Vector2 targetLocation;
        private int ultWaveCount;
        private int ultSpawnCount;
        private float ultSpawnRate;
        private int ultHomingBias;
        private Vector2 currentPosition;
        public EarthBoss parent;
        private float attackRadius = 3f;
        private string ultSkillID = "EarthBossEarthWave";

        public EarthBossLeapAttackState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt) {
            parent = newEnt;
            powerUpTrans = parent.spriteRenderer.transform;
            // OnLanding runs on every landing of the shared ThrownItem. The falling threshold
            // decides when isFalling turns on and the fall animation starts.
            parent.throwScript.onLandingEventHandlers += OnLanding;
            parent.throwScript.isFallingThreshold = 0.65f;
        }

        public override void OnEnter() {
            base.OnEnter();
            parent.anim.Play("JumpWindup", -1, 0f);
            windupTime = StdWindupTime;
            // The ultimate clears the windup stopwatch, uses six times the standard exit time, and
            // flies for three windups at height 10. A normal leap flies for 1.25 windups at height
            // 8.
            if (isUltimate) {
                windupStopwatchID = -1;
                exitTime = StdExitTime * 6f;
                parent.throwScript.baseFlightTime = windupTime * 3f;
                parent.throwScript.throwHeight = 10f;
                // Mathf.Lerp clamps its weight to 0..1, and the casts truncate. At difficulty 0
                // this gives 5 waves of 50 with rate 0.09. At 1 it gives 7, 60 and 0.07. At 0.5 it
                // gives 6, 55 and 0.08. At 0.4 it gives (int)5.8, which is 5 waves.
                ultWaveCount = (int)Mathf.Lerp(5f, 7f, currentDiffValue);
                ultSpawnCount = (int)Mathf.Lerp(50f, 60f, currentDiffValue);
                ultSpawnRate = Mathf.Lerp(0.09f, 0.07f, currentDiffValue);
                ultHomingBias = 7;
            }
            else {
                windupStopwatchID = ChaosStopwatch.Begin(windupTime, false, 0f, 0, 0);
                exitTime = StdExitTime;
                parent.throwScript.baseFlightTime = windupTime * 1.25f;
                parent.throwScript.throwHeight = 8f;
            }
            // The loop plays during the windup only, because StartLeap stops it once the boss is
            // in the air.
            parent.PlayEarthLoop(true);
            leapStarted = false;
            fallStarted = false;
        }

        public override void ExecuteSkill() {
            // The leap starts on the first ExecuteSkill call only.
            if (!leapStarted) {
                leapStarted = true;
                StartLeap();
            }
            if (!parent.throwScript.throwComplete) {
                // The Falling animation starts once, when the arc passes its falling threshold.
                // After that, from 95% of the flight onward, the animation is pinned to its
                // midpoint every frame. The else-if skips that pinning on the frame the fall
                // begins.
                if (!fallStarted && parent.throwScript.isFalling) {
                    fallStarted = true;
                    parent.anim.Play("Falling", -1, 0f);
                }
                else if (parent.throwScript.PercentComplete >= 0.95f) {
                    parent.anim.Play("Falling", -1, 0.5f);
                }
                return;
            }
            // The base skill logic runs only after the flight is complete, so exit timing begins
            // at landing.
            base.ExecuteSkill();
        }

        public override void OnExit() {
            base.OnExit();
            // HasLanded runs again here, so layer, hurt box, fall collider and leaves are restored
            // even when the leap ends without landing, for example when StartLeap finds no target.
            HasLanded();
            parent.PlayEarthLoop(false);
        }

        private void StartLeap() {
            // The boss is drawn on the UI sorting layer, its hurt box is disabled and the
            // fall-prevention collider is off for the whole flight. HasLanded undoes all three.
            parent.spriteRenderer.sortingLayerName = "UI";
            parent.anim.Play("Jumping", -1, 0f);
            parent.hurtBoxTransform.gameObject.SetActive(false);
            parent.TogglePreventFallCollider(false);
            parent.SetLeafEmitter(true, isUltimate ? 75 : 25);
            parent.dustEmitter.EmitCircle(80, 0.5f, 16f, -1f, parent.transform.position, null);
            parent.SpawnMovementBurstEffects(Vector2.zero, false, true);
            // With no target, the state exits right away. The flight-time settings above are then
            // restored by OnExit's call to HasLanded.
            if (parent.UpdateTargetInfo(-1f, false) == null) {
                ExitTransition();
                return;
            }
            targetLocation = isUltimate ? parent.stageCenter : (Vector2)parent.closestTargetInfo.position;
            parent.throwScript.ThrowToTargetVector(targetLocation);
            // The explosion's warm-up equals the flight time, so it goes off as the boss arrives.
            CreateEarthExplosion(targetLocation, parent.throwScript.GetFlightTime);
            CameraController.ShakeCamera(1f, false);
            parent.PlayEarthLoop(false);
        }

        public void OnLanding() {
            // Landing effects are placed at the boss position at landing, which also becomes the
            // centre of the earth waves.
            currentPosition = parent.transform.position;
            parent.dustEmitter.EmitCircle(100, 1.5f, 25f, -1f, (Vector3)currentPosition, null);
            SoundManager.PlayAudioWithDistance("EarthExplosion", currentPosition, null, 24f, -1f, 1f, false);
            PoolManager.GetPoolItem<ParticleEffect>("FloorCraterLarge").Emit(1, (Vector3)currentPosition, null, null, 0f, null, null);
            HasLanded();
            if (isUltimate) {
                parent.OverdriveBurst(80);
                CreateEarthWaves(currentPosition);
            }
        }

        public void HasLanded() {
            parent.spriteRenderer.sortingLayerName = "Actor";
            parent.anim.Play("Landing", -1, 0f);
            parent.hurtBoxTransform.gameObject.SetActive(true);
            parent.TogglePreventFallCollider(true);
            parent.SetLeafEmitter(false, 25);
        }

        /// <summary>
        /// Places an explosion on the landing point with 2 waves of 8 spikes within 1.5 units,
        /// hitting a radius of 3.
        /// </summary>
        public void CreateEarthExplosion(Vector2 givenPosition, float givenDelay) {
            EarthExplosion explosion = this.ChaosInst<EarthExplosion>(EarthExplosion.Prefab, givenPosition, null, null);
            explosion.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            explosion.warmUpTime = givenDelay;
            explosion.waveCount = 2;
            explosion.spikeCount = 8;
            explosion.spawnRange = 1.5f;
            explosion.attackRadius = attackRadius;
        }

        public void CreateEarthWaves(Vector2 givenPosition) {
            for (int i = 0; i < ultWaveCount; i++) {
                // This writes the state's shared targetVector, which holds the last wave's
                // direction afterward. Waves are spaced evenly around a circle, start 3 units out
                // and move outward.
                targetVector = Globals.GetCirclePositionVector(ultWaveCount, i);
                EarthWave wave = this.ChaosInst<EarthWave>(EarthWave.Prefab, givenPosition + targetVector * 3f, null, null);
                wave.SetSkillData(parent.skillCategory, ultSkillID, -1, false, false);
                wave.moveVector = targetVector;
                wave.targetGroup = parent.targetGroup;
                // After 0.25 seconds each wave homes on the target group within the boss's alert
                // radius, with a bias of 7.
                wave.homingRange = parent.alertRadius;
                wave.homingBias = ultHomingBias;
                wave.homingDelay = 0.25f;
                wave.maxWaveCount = ultSpawnCount;
                wave.spawnRate = ultSpawnRate;
                wave.waveStartDelay = 0f;
                wave.lerpSpacing = true;
                // Wave spacing eases from 0.125 to 1 over 2 seconds. A stop mask of 0 matches no
                // layer, so no layer stops the waves.
                wave.lerpSpacingTime = 2f;
                wave.initSpacing = 0.125f;
                wave.spacing = 1f;
                wave.stopLayerMask = 0;
                wave.ignoreWaveCollisions = true;
                wave.disableCastingCircle = true;
            }
            CameraController.ShakeCamera(1f, false);
            SoundManager.PlayAudioWithDistance("EarthCrumble", (Vector2)parent.transform.position, null, 24f, -1f, 1f, false);
        }
    }

    /// <summary>
    /// Raises up to three rocks one after another in front of the boss and punches each one toward
    /// the target. The hook animation alternates between the two options.
    /// </summary>
    public class EarthBossRockThrowState : Boss.BossSkillState {
        protected int currentSpawnCount;
        protected Boulder currentRT;
        private Vector2 currentPosition;
        private Vector2 spawnPosition;
        private Vector2 readyPosition;
        /// <summary>
        /// Set from the attack origin's local offset. Each rock rises from its spawn point by this
        /// offset before it is thrown.
        /// </summary>
        private Vector2 riseVector;
        private float punchDelay;
        private int punchStopwatchID;
        private bool forehandAnim;
        private string animName;
        protected string animOption0;
        protected string animOption1;
        protected float animActiveTime;
        private bool rockCreated;
        private bool rockThrown;
        private float rockSpeed;
        /// <summary>
        /// The number of rocks per use of the skill. Reaching it ends the skill.
        /// </summary>
        private int maxSpawnCount = 3;
        private float spawnRange = 1.5f;

        public EarthBossRockThrowState(string newName, FSM newFSM, Boss newEnt) : base(newName, newFSM, newEnt) {
            riseVector = parent.attackOriginTrans.localPosition;
            animOption0 = "Hook";
            animOption1 = "Hook2";
            animActiveTime = 0.33f;
        }

        public override void OnEnter() {
            base.OnEnter();
            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime, false, 0f, 0, 0);
            // The delay between a punch and the next rock is half the windup.
            punchDelay = windupTime * 0.5f;
            // Rock speed scales from 32 to 40 with difficulty.
            rockSpeed = Mathf.Lerp(32f, 40f, currentDiffValue);
            rockCreated = false;
            currentSpawnCount = 0;
            // The count is reset first, so HandleRockSpawnMove creates the first rock and the
            // count becomes 1.
            PlayAnim(false);
            HandleRockSpawnMove();
        }

        public override void WindupUpdate() {
            HandleRockSpawnMove();
        }

        public override void ExecuteSkill() {
            // Each rock is thrown once. HandleRockSpawnMove clears rockThrown when it creates the
            // next rock.
            if (!rockThrown) {
                rockThrown = true;
                PlayAnim(true);
                ThrowRock();
                punchStopwatchID = ChaosStopwatch.Begin(punchDelay, false, 0f, 0, 0);
            }
            // After the third rock is thrown the count is 3, so the base logic takes over on the
            // same frame. With fewer rocks, the punch delay must expire before the next rock is
            // created.
            if (currentSpawnCount >= maxSpawnCount) {
                base.ExecuteSkill();
            }
            else if (ChaosStopwatch.Check(punchStopwatchID)) {
                rockCreated = false;
                // The windup stopwatch restarts at half length for the follow-up rocks, and the
                // rise lerp in HandleRockSpawnMove follows it.
                windupStopwatchID = ChaosStopwatch.Begin(windupTime * 0.5f, false, 0f, 0, 0);
                HandleRockSpawnMove();
            }
        }

        public virtual void PlayAnim(bool switchAnim = false) {
            // facingDirection is appended to the option name. For example, facing Right with
            // forehandAnim false gives "HookRight", which is passed on to PlayDirectional.
            animName = (forehandAnim ? animOption1 : animOption0) + parent.facingDirection;
            // While the windup runs, the hook is held at its start. After the windup it plays from
            // 0.33, and switchAnim flips the option so the next rock uses the other hook.
            if (!ChaosStopwatch.Check(windupStopwatchID)) {
                parent.anim.PlayDirectional(animName, -1, 0f);
            }
            else {
                parent.anim.PlayDirectional(animName, -1, animActiveTime);
                if (switchAnim) {
                    forehandAnim = !forehandAnim;
                }
            }
        }

        private void HandleRockSpawnMove() {
            // A rock is created once per windup cycle, and each creation counts toward
            // maxSpawnCount.
            if (!rockCreated) {
                rockCreated = true;
                rockThrown = false;
                currentSpawnCount++;
                CreateRock();
            }
            if (currentRT == null) {
                return;
            }
            // The rock moves from its spawn point toward its ready point as the windup progresses.
            // At 50% of the windup it is halfway up.
            currentRT.rigidbody2D.MovePosition(Vector2.Lerp(spawnPosition, readyPosition, ChaosStopwatch.GetTimePercentage(windupStopwatchID)));
            // Only the first rock refreshes the windup pose here. Later rocks rely on the punch
            // animation that is already playing.
            if (currentSpawnCount == 1) {
                PlayAnim(false);
            }
        }

        private void CreateRock() {
            // The rock is aimed at the current target, and the boss turns to face it before the
            // spawn point is placed 1.5 units along the aim.
            UpdateTargetVector(true, false);
            currentPosition = parent.transform.position;
            parent.FaceTarget((Vector3)(currentPosition + targetVector), parent.animFacingDirections, false);
            spawnPosition = currentPosition + targetVector * spawnRange;
            readyPosition = spawnPosition + riseVector;
            currentRT = this.ChaosInst<Boulder>(Boulder.Prefab, spawnPosition, null, null);
            currentRT.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            currentRT.attackBox.knockbackOverwriteVector = targetVector;
            // The attack box stays off while the rock rises and is switched on in ThrowRock, so a
            // rising rock deals no damage.
            currentRT.attackBox.gameObject.SetActive(false);
            currentRT.moveSpeed = rockSpeed;
            currentRT.rotationsPerSecond = 0f;
            // The rock is shown as a cube while it rises and switches to a fist shape matching the
            // boss's facing when thrown.
            currentRT.SetMode(BoulderType.Cube);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 0.5f, -1f, -1f, (Vector3)spawnPosition, null);
            PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, (Vector3)spawnPosition, null, null, 0f, null, null);
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, (Vector3)spawnPosition, RockDebrisEmitter.SmallCircleExplosionOverride, null, 0f, null);
            PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(4, (Vector3)spawnPosition, RockMedDebrisEmitter.SmallCircleExplosionOverride, null, 0f, null);
            SoundManager.PlayAudioWithDistance("EarthCrumble", currentPosition, null, 24f, -1f, 1f, false);
            CameraController.ShakeCamera(1f, false);
        }

        private void ThrowRock() {
            // The throw is skipped when the current rock has already been destroyed.
            if (currentRT == null) {
                return;
            }
            // The rock flies along the targetVector chosen in CreateRock and turns to point along
            // its motion.
            currentRT.pointTowardMoveVector = true;
            currentRT.moveVector = targetVector;
            currentRT.attackBox.gameObject.SetActive(true);
            switch (parent.facingDirection) {
                case FacingDirection.Right:
                    currentRT.SetMode(BoulderType.FistRight);
                    break;
                case FacingDirection.Left:
                    currentRT.SetMode(BoulderType.FistLeft);
                    break;
                case FacingDirection.Up:
                    currentRT.SetMode(BoulderType.FistUp);
                    break;
                case FacingDirection.Down:
                    currentRT.SetMode(BoulderType.FistDown);
                    break;
            }
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(5, currentRT.transform.position, RockDebrisEmitter.SmallCircleFastExplosionOverride, null, 0f, null);
            PoolManager.GetPoolItem<DashAirBurst>().Burst((Vector3)readyPosition, (Vector3)targetVector, false);
            SoundManager.PlayAudioWithDistance("RockPunchImpact", (Vector2)parent.transform.position, null, 24f, -1f, Random.Range(0.5f, 0.6f), false);
            SoundManager.PlayAudioWithDistance("RockForm", (Vector2)parent.transform.position, null, 24f, -1f, 1f, false);
            CameraController.ShakeCamera(1f, false);
        }
    }

    /// <summary>
    /// Charges a drill on the boss's hand, dashes toward the target, and on hitting a player holds
    /// it in a multi-hit interval before a stronger final hit. A dash that stops without a hit goes
    /// straight to the exit timer.
    /// </summary>
    public class EarthBossDrillAttackState : Boss.BossSkillState {
        private EarthDrill currentED;
        private int dustEmitterTimerID;
        private bool chargeUpComplete;
        private bool dashInitiated;
        private bool isDashing;
        private bool targetHit;
        private bool drillStopped;
        private bool finalHit;
        private float dustEmitAngle;
        private string punchAnimStr;
        public EarthBoss parent;

        public EarthBossDrillAttackState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt) {
            parent = newEnt;
        }

        /// <summary>
        /// Uses the directional punch animation picked in OnEnter, held at the given normalized
        /// time.
        /// </summary>
        private void PlayAnim(float givenTime = 0f) {
            parent.anim.PlayDirectional(punchAnimStr, -1, givenTime);
        }

        public override void OnEnter() {
            base.OnEnter();
            punchAnimStr = "Punch" + parent.facingDirection;
            PlayAnim(0f);
            // The charge-up shortens from 0.75 to 0.4 seconds as difficulty rises.
            windupStopwatchID = ChaosStopwatch.Begin(Mathf.Lerp(0.75f, 0.4f, currentDiffValue), false, 0f, 0, 0);
            exitTime = StdExitTime;
            // The dash uses the current targetVector, which CreateDrill also uses for knockback
            // and rotation.
            parent.movement.dashVector = targetVector;
            CreateDrill();
            // Adding 180 degrees to the target angle sends dust backward, away from the dash.
            dustEmitAngle = Globals.GetRotationVector((Vector3)targetVector).z + 180f;
            chargeUpComplete = false;
            dashInitiated = false;
            isDashing = false;
            targetHit = false;
            drillStopped = false;
            finalHit = false;
            // A repeating 0.1-second timer drives the dust bursts until a hit or the end of the
            // dash stops it.
            dustEmitterTimerID = ChaosStopwatch.Begin(0.1f, true, 0.1f, 100, 0);
        }

        public override void Update() {
            if (ChaosStopwatch.CheckInterval(dustEmitterTimerID, true) == StopwatchState.Ready) {
                parent.dustEmitter.EmitDirBurst(10, dustEmitAngle, -1f, -1f, -1f, null);
            }
            // During charge-up the punch is held at frame 0. When the windup finishes it jumps to
            // the end of the clip.
            if (!chargeUpComplete) {
                PlayAnim(0f);
                if (ChaosStopwatch.Check(windupStopwatchID)) {
                    chargeUpComplete = true;
                    PlayAnim(1f);
                }
                return;
            }
            // The dash starts once. Floor contact is switched off for the dash and restored by
            // DashStopped or OnExit.
            if (!dashInitiated) {
                dashInitiated = true;
                isDashing = true;
                parent.ToggleFloorContact(false);
                parent.SpawnMovementBurstEffects(targetVector, true, true);
                parent.SetLeafEmitter(true, 25);
                currentED.Activate();
                PlayAnim(0.33f);
                return;
            }
            // While dashing with no hit, the punch stays on its 0.33 pose. FixedUpdate does the
            // movement.
            if (isDashing && !targetHit) {
                PlayAnim(0.33f);
                return;
            }
            // Once a hit lands, the state waits for the drill's hit interval to finish. It then
            // replays the punch, and past 35% of the clip it reactivates the drill at attack level
            // 2 for the final blow.
            if (targetHit && !drillStopped) {
                ChaosStopwatch.Stop(dustEmitterTimerID);
                if (finalHit) {
                    if (parent.anim.AnimPlayed(0.35f)) {
                        currentED.attack.ChangeAttackInfoLevel(2);
                        currentED.Activate();
                        drillStopped = true;
                        // This restarts the exit stopwatch that DashStopped already began at the
                        // hit, so the exit is counted from the final blow.
                        exitStopwatchID = ChaosStopwatch.Begin(exitTime, false, 0f, 0, 0);
                    }
                    return;
                }
                if (!currentED.hitIntervalRunning && !finalHit) {
                    finalHit = true;
                    PlayAnim(0f);
                }
                return;
            }
            // This is reached after the drill has stopped, either from the final blow or from a
            // dash that ended with no hit.
            if (ChaosStopwatch.Check(exitStopwatchID)) {
                ExitTransition();
            }
        }

        public override void FixedUpdate() {
            if (isDashing && !targetHit) {
                // DashToTarget returns true when the dash is finished, so isDashing becomes false
                // and the dash is treated as stopped without a hit.
                isDashing = !parent.movement.DashToTarget(null, false, false, true);
                if (!isDashing) {
                    ChaosStopwatch.Stop(dustEmitterTimerID);
                    drillStopped = true;
                    DashStopped();
                }
            }
        }

        public override void OnExit() {
            base.OnExit();
            parent.ToggleFloorContact(true);
            parent.SetLeafEmitter(false, 25);
            // The drill is reset on every exit, so the next use begins clean.
            if (currentED != null) {
                currentED.Reset();
            }
        }

        private void CreateDrill() {
            currentED = this.ChaosInst<EarthDrill>(EarthDrill.Prefab, null, null, null);
            currentED.followTransform = parent.rightHandTrans;
            currentED.attack.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            currentED.attack.knockbackOverwriteVector = targetVector;
            // Removing the handler before adding it keeps a single subscription, even if the same
            // drill object comes back from ChaosInst.
            currentED.attack.entityCollisionEventHandlers -= OnTargetHit;
            currentED.attack.entityCollisionEventHandlers += OnTargetHit;
            // The sorting offset is -2.25 for left and right, -3 for up and -2.75 for down.
            float yOffset = -2.25f;
            switch (parent.facingDirection) {
                case FacingDirection.Up:
                    yOffset = -3f;
                    break;
                case FacingDirection.Down:
                    yOffset = -2.75f;
                    break;
            }
            // The drill points halfway between the target direction and the facing direction. For
            // example, a target of (1,0) while facing Right gives (2,0), which normalizes to
            // (1,0).
            currentED.transform.localEulerAngles = Globals.GetRotationVector((Vector3)(targetVector + Entity.GetFacingDirectionVector(parent.facingDirection)).normalized);
            currentED.spriteSorter.yValueOffset = yOffset;
        }

        private void DashStopped() {
            parent.movement.EndMovement();
            parent.ToggleFloorContact(true);
            parent.SetLeafEmitter(false, 25);
            CameraController.ShakeCamera(1f, false);
            exitStopwatchID = ChaosStopwatch.Begin(exitTime, false, 0f, 0, 0);
        }

        /// <summary>
        /// Only the first hit on a Player counts. Other entities and later hits are ignored.
        /// </summary>
        private void OnTargetHit(Entity givenEntity) {
            if (targetHit || givenEntity == null || !(givenEntity is Player)) {
                return;
            }
            isDashing = false;
            targetHit = true;
            DashStopped();
            currentED.StartInterval();
        }
    }

    /// <summary>
    /// Claps and throws a ring of six poison bombs, 0.05 seconds apart, around the target's
    /// position as fixed at the start of the skill. Slots over pits are skipped.
    /// </summary>
    public class EarthBossPoisonBombState : Boss.BossSkillState {
        private PoisonBomb currentPB;
        private Vector2 targetLocation;
        private int spawnStopwatchID;
        private int spawnIndex;
        private bool targetLocked;
        public EarthBoss parent;
        private float spawnRange = 3f;
        private int maxSpawnCount = 6;
        private float spawnDelay = 0.05f;
        private float bombPoisonDuration = 3f;
        private float bombAttackRadius = 1.5f;
        private float bombSpacing = 3f;

        public EarthBossPoisonBombState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt) {
            parent = newEnt;
        }

        public override void OnEnter() {
            base.OnEnter();
            parent.anim.Play("Clap", -1, 0f);
            parent.PlayEarthLoop(true);
            windupTime = StdWindupTime * 0.75f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime, false, 0f, 0, 0);
            exitTime = StdExitTime * 2f;
            // An interval stopwatch with a 0.05-second step and a count of maxSpawnCount paces the
            // throws and reports Done after the last one.
            spawnStopwatchID = ChaosStopwatch.Begin(0f, true, spawnDelay, maxSpawnCount, 0);
            // The ring begins at a random slot, so the throw order varies between uses.
            spawnIndex = Random.Range(0, maxSpawnCount);
            targetLocked = false;
        }

        public override void ExecuteSkill() {
            // The target position is taken once, on the first call, so bombs land around where the
            // target stood even if it moves.
            if (!targetLocked) {
                targetLocked = true;
                if (parent.UpdateTargetInfo(-1f, false) == null) {
                    ExitTransition();
                    return;
                }
                targetLocation = parent.closestTargetInfo.transform.position;
            }
            switch (ChaosStopwatch.CheckInterval(spawnStopwatchID, true)) {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    parent.anim.Play("Clap", -1, 0.75f);
                    // Each bomb lands 3 units from the locked position along the circle direction
                    // for its slot.
                    ThrowBomb(targetLocation + spawnRange * Globals.GetCirclePositionVector(maxSpawnCount, spawnIndex));
                    spawnIndex++;
                    SoundManager.PlayAudioWithDistance("StandardThrow", (Vector2)parent.transform.position, null, 24f, -1f, 1f, false);
                    break;
                case StopwatchState.Done:
                    parent.PlayEarthLoop(false);
                    base.ExecuteSkill();
                    break;
            }
        }

        public override void OnExit() {
            base.OnExit();
            parent.PlayEarthLoop(false);
        }

        private void ThrowBomb(Vector2 givenPosition) {
            // A landing point whose 0.25-radius circle touches the pit layer gets no bomb, but the
            // slot is still used.
            if (!Globals.IsCircleClear((Vector3)givenPosition, 0.25f, ChaosCollisions.layerPit)) {
                return;
            }
            currentPB = this.ChaosInst<PoisonBomb>(PoisonBomb.Prefab, (Vector2)parent.attackOriginTrans.position, null, null);
            currentPB.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            currentPB.targetPosition = givenPosition;
            currentPB.randomOffset = 0f;
            currentPB.rotationCount = 1f;
            // The bomb's explosion delay equals the windup time.
            currentPB.explosionDelay = windupTime;
            currentPB.poisonDuration = bombPoisonDuration;
            currentPB.attackRadius = bombAttackRadius;
            currentPB.poisonType = PoisonType.Purple;
        }
    }

    /// <summary>
    /// Sends two pillar waves in from behind the boss, angled to either side, and then three waves
    /// straight at the target, one per spawn interval. All of them come from a boss pool of five
    /// pre-configured pillar waves.
    /// </summary>
    public class EarthBossEarthPillarState : Boss.BossSkillState {
        private PillarWave currentPW;
        private int spawnStopwatchID;
        private float perpendWeight;
        private Vector2 perpendVector;
        private bool offsetPillarsSpawned;
        private bool animDustEmitted;
        public EarthBoss parent;
        private int spawnCount = 3;
        private int pillarCount = 25;
        private float pillarSpawnRate = 0.025f;
        private float pillarSpacing = 1.5f;

        public EarthBossEarthPillarState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt) {
            parent = newEnt;
            useTargetHurtBox = false;
            // The pool holds five waves, matching the two side waves plus three aimed waves used
            // per skill.
            parent.CreateBossPool<PillarWave>(PillarWave.Prefab, 5);
            SetBossPoolVars();
        }

        /// <summary>
        /// Sets the shared settings on the pool's waves once: 25 pillars spaced 1.5 apart, one
        /// spawned every 0.025 seconds. A wave stops at pits and is kept rather than destroyed.
        /// StopWave leaves each wave idle until CreatePillarWave resets it.
        /// </summary>
        private void SetBossPoolVars() {
            GenericPool<PillarWave> pool = parent.GetBossPool<PillarWave>(typeof(PillarWave));
            int itemCount = pool.ItemCount;
            for (int i = 0; i < itemCount; i++) {
                currentPW = pool.GetItem();
                currentPW.wavePoolSize = pillarCount;
                currentPW.maxWaveCount = pillarCount;
                currentPW.spacing = pillarSpacing;
                currentPW.spawnRate = pillarSpawnRate;
                currentPW.spawnAtOrigin = true;
                currentPW.stopLayerMask = ChaosCollisions.layerPit;
                currentPW.destroyWaveOnStop = false;
                currentPW.StopWave(true);
            }
        }

        public override void OnEnter() {
            base.OnEnter();
            parent.anim.Play("PBAoE", -1, 0f);
            parent.PlayEarthLoop(true);
            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime, false, 0f, 0, 0);
            exitTime = StdExitTime * 2.5f;
            // The first aimed wave fires after one windup, and the next ones follow every 1.5
            // windups, three in total.
            spawnStopwatchID = ChaosStopwatch.Begin(windupTime, true, windupTime * 1.5f, spawnCount, 0);
            // This needs a closest target. The side angle narrows with distance: 0 units gives
            // 0.65, 5 units gives 0.5, and 10 or more gives 0.35, because Lerp clamps its weight.
            perpendWeight = Mathf.Lerp(0.65f, 0.35f, 0.1f * Vector2.Distance(parent.transform.position, parent.closestTargetInfo.position));
            perpendVector = Globals.GetPerpendicular(targetVector, false) * perpendWeight;
            offsetPillarsSpawned = false;
            animDustEmitted = false;
        }

        private void EmitDust() {
            // The dust circle fires once, when the PBAoE animation passes 70%.
            if (!animDustEmitted && parent.anim.AnimPlayed(0.7f)) {
                animDustEmitted = true;
                parent.dustEmitter.EmitCircle(80, 1.25f, -1f, -1f, parent.transform.position, null);
            }
        }

        public override void WindupUpdate() {
            base.WindupUpdate();
            EmitDust();
        }

        public override void ExecuteSkill() {
            EmitDust();
            // Both side waves start 5 units behind the boss and head forward, blended sideways in
            // mirror image. For example, a weight of 0.5 gives directions of 0.5 times the target
            // direction plus or minus 0.5 times the perpendicular.
            if (!offsetPillarsSpawned) {
                offsetPillarsSpawned = true;
                CreatePillarWave((Vector2)parent.transform.position - targetVector * 5f, targetVector * (1f - perpendWeight) - perpendVector, true);
                CreatePillarWave((Vector2)parent.transform.position - targetVector * 5f, targetVector * (1f - perpendWeight) + perpendVector, true);
            }
            switch (ChaosStopwatch.CheckInterval(spawnStopwatchID, true)) {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    // Each aimed wave re-aims at the target and starts 1.5 units in front of the
                    // boss.
                    UpdateTargetVector(true, true);
                    CreatePillarWave((Vector2)parent.transform.position + targetVector * 1.5f, targetVector, false);
                    break;
                case StopwatchState.Done:
                    base.ExecuteSkill();
                    break;
            }
        }

        public override void OnExit() {
            base.OnExit();
            parent.PlayEarthLoop(false);
        }

        private void CreatePillarWave(Vector2 givenPosition, Vector2 givenVector, bool isOffset = false) {
            currentPW = parent.GetBossPoolItem<PillarWave>();
            // This returns early when the pool returns no item.
            if (currentPW == null || currentPW.transform == null) {
                return;
            }
            currentPW.transform.position = givenPosition;
            currentPW.SetSkillData(parent.skillCategory, skillID, -1, false, false);
            currentPW.moveVector = givenVector.normalized;
            // Side waves raise pillars after 0.125 seconds and keep them for four windups. Aimed
            // waves wait 0.5 seconds and keep them for one windup.
            if (isOffset) {
                currentPW.pillarSpawnDelay = 0.125f;
                currentPW.pillarDestroyDelay = windupTime * 4f;
            }
            else {
                currentPW.pillarSpawnDelay = 0.5f;
                currentPW.pillarDestroyDelay = windupTime;
            }
            currentPW.ResetWave();
        }
    }

    /// <summary>
    /// Winds up a clap effect, dashes to about 2.5 units from the target with the clap following
    /// the boss, and triggers the clap when the dash ends.
    /// </summary>
    public class EarthBossEarthClapState : Boss.BossSkillState {
        private string animStr;
        private NumVarStatMod dashDurationMod;
        private bool dashStarted;
        private bool dashComplete;
        private Transform clapRotator;
        private EarthClap currentEC;
        public EarthBoss parent;

        public EarthBossEarthClapState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt) {
            parent = newEnt;
            useTargetHurtBox = false;
            // An override modifier keyed by skillID. It is added to the dash-duration stat for
            // each dash and removed on exit.
            dashDurationMod = new NumVarStatMod(skillID, 0f, 10, VarStatModType.OverrideWithMods, false);
        }

        public override void OnEnter() {
            base.OnEnter();
            animStr = "Swing" + parent.facingDirection.ToString();
            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime, false, 0f, 0, 0);
            exitTime = StdExitTime * 2f;
            // The clap is created while the windup starts, so its 0.75-windup explode time runs
            // from here.
            CreateEarthClap();
            parent.dustEmitter.EmitCircle(40, 1f, -1f, -1f, null, null);
            SoundManager.PlayAudioWithDistance("EarthRumble", (Vector2)parent.transform.position, null, 24f, -1f, 1f, false);
            dashStarted = false;
            dashComplete = false;
        }

        public override void WindupUpdate() {
            parent.anim.PlayDirectional(animStr, -1, 0f);
        }

        public override void ExecuteSkill() {
            if (!dashStarted) {
                dashStarted = true;
                UpdateTargetVector(true, true);
                // With no target the skill exits before any dash setup, so there is nothing to
                // undo.
                if (parent.closestTargetInfo == null) {
                    ExitTransition();
                    return;
                }
                parent.movement.dashVector = targetVector;
                // The dash lasts long enough to stop about 2.5 units short of the target. For
                // example, 10 units at a dash speed of 15 gives 0.5 seconds.
                dashDurationMod.modValue = (Vector2.Distance(parent.transform.position, parent.closestTargetInfo.position) - 2.5f) / parent.movement.dashSpeedStat.CurrentValue;
                parent.movement.dashDurationStat.AddMod(dashDurationMod);
                parent.ToggleFloorContact(false);
                parent.SpawnMovementBurstEffects(targetVector, true, false);
                parent.SetLeafEmitter(true, 25);
            }
            parent.anim.PlayDirectional(animStr, -1, 0.25f);
            // The swing holds its 0.25 pose during the dash, moves to 0.33 when the dash
            // completes, and then hands off to the base logic.
            if (dashComplete) {
                parent.anim.PlayDirectional(animStr, -1, 0.33f);
                base.ExecuteSkill();
            }
        }

        public override void FixedUpdate() {
            if (dashStarted && !dashComplete) {
                if (clapRotator != null) {
                    // The rotator follows the attack origin during the dash, so the clap travels
                    // with the boss.
                    clapRotator.position = parent.attackOriginTrans.position;
                }
                if (parent.movement.DashToTarget(null, false, false, true)) {
                    dashComplete = true;
                    if (currentEC != null) {
                        currentEC.anim.Play("LeftClap", -1, 0f);
                    }
                    parent.SetLeafEmitter(false, 25);
                }
            }
        }

        public override void OnExit() {
            base.OnExit();
            // Removing the modifier returns the dash duration to its unmodified value for later
            // dashes.
            parent.movement.dashDurationStat.RemoveMod(dashDurationMod);
            parent.ToggleFloorContact(true);
            parent.SetLeafEmitter(false, 25);
        }

        private void CreateEarthClap() {
            // The rotator is created once, under bossObjects, and reused on later uses.
            if (clapRotator == null) {
                clapRotator = new GameObject("EarthClapRotator").transform;
                clapRotator.SetParent(parent.bossObjects);
                clapRotator.position = parent.transform.position;
            }
            clapRotator.position = parent.attackOriginTrans.position;
            // Rotation and scale are reset before the clap is instantiated as a child, then set to
            // face the target. The rotator is mirrored horizontally when the boss faces left.
            clapRotator.localEulerAngles = Vector3.zero;
            clapRotator.localScale = Vector3.one;
            currentEC = this.ChaosInst<EarthClap>(EarthClap.Prefab, null, null, clapRotator);
            currentEC.SetAttack(parent.skillCategory, skillID, targetVector);
            currentEC.explodeTime = windupTime * 0.75f;
            currentEC.anim.Play("LeftClapWindup", -1, 0f);
            currentEC.transform.localPosition = Vector3.zero;
            clapRotator.localEulerAngles = Globals.GetRotationVector((Vector3)targetVector);
            clapRotator.localScale = parent.facingDirection == FacingDirection.Left ? new Vector3(-1f, 1f, 1f) : Vector3.one;
        }
    }

    /// <summary>
    /// Raises a row of five rooted knockback walls in front of the boss, then punches them toward
    /// the target after two timed phases. The state exits once the exit timer ends.
    /// </summary>
    public class EarthBossWallWaveState : Boss.BossSkillState {
        private Vector2 wallVector;
        private Vector2 directionalVector;
        private bool punched;
        private bool summoned;
        public EarthBoss parent;
        private List<KnockbackWall> wallList = new List<KnockbackWall>();
        /// <summary>
        /// The three quick stopwatches begin at 1 second and are given their real delays in each
        /// OnEnter.
        /// </summary>
        private ChaosQuickStopwatch summonStopwatch = new ChaosQuickStopwatch(1f);
        private ChaosQuickStopwatch punchStopwatch = new ChaosQuickStopwatch(1f);
        private ChaosQuickStopwatch exitStopwatch = new ChaosQuickStopwatch(1f);
        private int wallCount = 5;
        private float spawnDistance = 1.5f;
        private int wallDamage = 10;
        private float wallForce = 1000f;

        public EarthBossWallWaveState(string newName, FSM newFSM, EarthBoss newEnt) : base(newName, newFSM, newEnt) {
            parent = newEnt;
            useTargetHurtBox = false;
        }

        public override void OnEnter() {
            base.OnEnter();
            // Any leftover movement is stopped so the walls line up with a stationary boss.
            parent.movement.EndMovement();
            parent.anim.Play("PBAoE", -1, 0f);
            windupTime = StdWindupTime;
            summonStopwatch.SetDelay(windupTime, false, false);
            punchStopwatch.SetDelay(windupTime, false, false);
            exitStopwatch.SetDelay(StdExitTime, false, false);
            // The list is cleared before SummonWall refills it, so earlier walls are never struck.
            wallList.Clear();
            summonStopwatch.IsRunning = true;
            punched = false;
            summoned = false;
            SummonWall();
        }

        public override void Update() {
            if (!punched) {
                if (!summoned) {
                    // Phase one waits for the summon timer, then ends the PBAoE animation, shakes
                    // the camera and starts the punch timer.
                    if (!summonStopwatch.IsRunning) {
                        summoned = true;
                        parent.anim.Play("PBAoE", -1, 1f);
                        CameraController.ShakeCamera(1f, false);
                        punchStopwatch.IsRunning = true;
                    }
                    return;
                }
                if (punchStopwatch.IsRunning) {
                    // In the second half of the punch timer, the punch is held at its first frame
                    // as a windup.
                    if (punchStopwatch.TimePercentage > 0.5f) {
                        parent.anim.PlayDirectional("Punch" + parent.facingDirection, -1, 0f);
                    }
                    return;
                }
                punched = true;
                parent.anim.PlayDirectional("Punch" + parent.facingDirection, -1, 0.33f);
                SoundManager.PlayAudioWithDistance("GroundSlam", (Vector2)parent.transform.position, null, 24f, -1f, 1f, false);
                // Walls destroyed before the punch are skipped. Each remaining wall is struck
                // along targetVector for 10 damage with a force of 1000.
                foreach (KnockbackWall knockbackWall in wallList) {
                    if (knockbackWall == null) {
                        continue;
                    }
                    knockbackWall.WallStruck(targetVector, parent.skillCategory, wallDamage, wallForce);
                }
                exitStopwatch.IsRunning = true;
            }
            // This check runs every frame after the punch and exits when the exit timer has run
            // out.
            if (!exitStopwatch.IsRunning) {
                ExitTransition();
            }
        }

        public void SummonWall() {
            // The direction is targetVector rotated 90 degrees counterclockwise, and it sets the
            // spacing between walls.
            directionalVector = new Vector2(-targetVector.y, targetVector.x);
            // The row starts 1.5 units ahead and is shifted back by floor(5 × 0.5), which is 2
            // steps, so the five walls sit at offsets -2 to +2, centred on the aim line.
            wallVector = targetVector * spawnDistance - Mathf.FloorToInt(wallCount * 0.5f) * directionalVector + (Vector2)parent.transform.position;
            for (int i = 0; i < wallCount; i++) {
                KnockbackWall knockbackWall = this.ChaosInst<KnockbackWall>(KnockbackWall.Prefab, wallVector, null, null);
                knockbackWall.attack.SetAttackInfo(parent.skillCategory, KnockbackWall.skillID, 1, false);
                // The wall's cast time matches the summon delay, so the walls finish rising as the
                // summon phase ends.
                knockbackWall.castTime = summonStopwatch.Delay;
                knockbackWall.lifeTime = 1.5f;
                knockbackWall.rootTime = 2f;
                knockbackWall.IgnoreWallToWallCollisions = true;
                knockbackWall.spawnExplosionOnDestroy = true;
                knockbackWall.destroyOnImpact = false;
                knockbackWall.IsRooted = true;
                wallList.Add(knockbackWall);
                wallVector += directionalVector;
            }
        }
    }
}
