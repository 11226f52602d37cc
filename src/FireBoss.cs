/*
 * Sets up a four-direction fire boss: its components, audio, a named state machine, attack
 * patterns that grow with difficulty, and the per-frame placement of its fire-hair effects, plus a
 * nested state class for each phase and skill. InitFSM registers the states by name and keeps the
 * seven skill states in fields. Start then groups those same instances into five-skill lists in
 * attackPatternList. The nested states reach the boss through their parent reference and use its
 * movement, animator, throw script, fire wings and boss pools, timing their steps with
 * ChaosStopwatch IDs or ChaosQuickStopwatch objects. The intro and outro both use the static
 * PlaySpawnEffects burst.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Chaos.AnimatorExtensions;
using Chaos.VectorExtensions;

/// <summary>
/// Boss subclass whose fields hold the seven skill-state instances, the hair-effect transforms and
/// the follower wings. The nested state classes read even the private fields through their parent
/// reference, which C# allows for nested types.
/// </summary>
public class FireBoss : Boss
{
    /// <summary>
    /// ThrownItem on the same object, fetched in InitComponents. The heel-drop state uses it for
    /// its jump arc and subscribes to its landing event.
    /// </summary>
    private ThrownItem throwScript;

    //Move Sets
    private BossSkillState comboState;
    private BossSkillState heelState;
    private BossSkillState vacuumState;
    private BossSkillState dashState;
    private BossSkillState lineState;
    private BossSkillState barrageState;

    /// <summary>
    /// Used like the skills above; it appears in five of the seven patterns built in
    /// InitAttackPatterns.
    /// </summary>
    private BossSkillState flareState;

    //Cosmetics
    private Transform hairSpriteTrans;
    private Transform hairEffectTrans;
    private GameObject hairSideEffectObj;
    private SortParticleLayer hairEffectSorter0;
    private SortParticleLayer hairEffectSorter1;
    private Transform hairSideSpriteTrans;
    private Transform hairSideEffectTrans;
    private GameObject hairEffectObj;
    /// <summary>
    /// Set in InitComponents: the top emitter sits 0.25 above the hair sprite, the side emitter 0.5
    /// above and 0.25 to the side, tilted 100 degrees about z.
    /// </summary>
    private Vector3 hairEffectYOffset;
    private Vector3 hairSideEffectYOffset;
    private Vector3 hairEffectXOffset;
    private Vector3 hairSideEffectRotation;
    /// <summary>
    /// Read as a float every frame by UpdateHairPosition. A value other than 0 or 2 whose integer
    /// part is neither 1 nor 3 takes the side branch but matches no case, so the side emitter stays
    /// where the top of that method put it.
    /// </summary>
    public float hairOffsetMode = 2f; //0 = down, 1 = left, 2 = up, 3 = right

    /// <summary>
    /// Wing object that follows the boss; the ready, combo, flare and heel-drop states switch its
    /// animator between Open and Hidden.
    /// </summary>
    protected FireWings fireWings;

    public FireBoss()
    {
    }

    /// <summary>
    /// Sets the display name from the UI text table and four animation facing directions, both
    /// before base.Awake runs.
    /// </summary>
    public override void Awake()
    {
        bossDisplayName = TextManager.GetUIText("enemyName-bossFire");
        animFacingDirections = 4;
        base.Awake();
    }

    /// <summary>
    /// Runs base setup first, then points the throw script at all layers and the enemy
    /// floor-contact child, looks up the hair sprite and both hair emitters by child path, and
    /// spawns the wings. Transform.Find returns null for a missing path, so the gameObject and
    /// GetComponent calls below need those children to exist in the prefab.
    /// </summary>
    public override void InitComponents()
    {
        base.InitComponents();
        throwScript = GetComponent<ThrownItem>();
        throwScript.layerMask = ChaosCollisions.layerAll;
        throwScript.floorContact = transform.Find("EnemyFloorContact").gameObject;
        hairSpriteTrans = transform.Find("EnemySprite/HairSprite");
        hairEffectTrans = transform.Find("FireHairEmitter");
        hairEffectObj = hairEffectTrans.gameObject;
        hairEffectSorter0 = hairEffectTrans.GetComponent<SortParticleLayer>();
        // The second sorter sits on the FireSecondaryBlast child of the top emitter;
        // UpdateHairPosition gives both sorters the same y offset.
        hairEffectSorter1 = hairEffectTrans.Find("FireSecondaryBlast").GetComponent<SortParticleLayer>();
        hairSideEffectTrans = transform.Find("FireSideHairEmitter");
        hairSideEffectObj = hairSideEffectTrans.gameObject;

        hairEffectYOffset = new Vector3(0f, 0.25f, 0f);
        hairSideEffectYOffset = new Vector3(0f, 0.5f, 0f);
        hairEffectXOffset = new Vector3(0.25f, 0f, 0f);
        hairSideEffectRotation = new Vector3(0f, 0f, 100f);

        // The wings are created under bossObjects and track the boss through followTrans with the
        // offset on the next lines.
        fireWings = Globals.ChaosInst<FireWings>(FireWings.Prefab, bossObjects);
        fireWings.followTrans.followTransform = transform;
        fireWings.followTrans.followOffset = new Vector3(0f, 1.625f, 0f); //Up so it would always be on top of the head
    }

    /// <summary>
    /// Narrow pitch range of 1.0 to 1.05 and three hurt clip IDs.
    /// </summary>
    public override void InitAudio()
    {
        minPitch = 1.0f;
        maxPitch = 1.05f;

        hurtAudioIDs = new string[]
        {
            "FireBossHurt0",
            "FireBossHurt1",
            "FireBossHurt2"
        };
    }

    /// <summary>
    /// Registers each state under the name ChangeState uses. It keeps typed references for the base
    /// Boss fields (ready, hurt, ultimate) and for the skill fields that InitAttackPatterns groups
    /// later. Idle is the default name; the machine starts in Intro when transitionToIntro is set,
    /// otherwise in Idle.
    /// </summary>
    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new FireBossIntroState("Intro", fsm, this));
        fsm.AddState(new FireBossOutroState("Outro", fsm, this));
        fsm.AddState(new FireBossIdleState("Idle", fsm, this));
        fsm.AddState(new FireBossDeadState("Dead", fsm, this));
        fsm.AddState(bossReadyState = new FireBossReadyState("Ready", fsm, this));
        fsm.AddState(bossHurtState = new BossHurtState("Hurt", fsm, this));
        fsm.AddState(heelState = new FireBossHeelDropState("FireBossHeelDrop", fsm, this));
        fsm.AddState(lineState = new FireBossDragonLineState("FireBossDragonLine", fsm, this));
        fsm.AddState(comboState = new FireBossFireComboState("FireBossFireCombo", fsm, this));
        fsm.AddState(barrageState = new FireBossFireBarrageState("FireBossFireBarrage", fsm, this));
        fsm.AddState(flareState = new FireBossFlareFadeState("FireBossFlareFade", fsm, this));
        fsm.AddState(vacuumState = new FireBossVacuumExplosionState("FireBossVacuumExplosion", fsm, this));
        fsm.AddState(dashState = new FireBossFireDashState("FireBossFireDash", fsm, this));

        // The heel-drop class derives from BossUltimateState, so this cast yields that same
        // instance and the heel drop doubles as the ultimate.
        bossUltimateState = heelState as BossUltimateState;
        fsm.ChangeState(transitionToIntro ? "Intro" : fsm.defaultStateName);
    }

    /// <summary>
    /// useLineCastPosition is set before base.Start runs. stageCenter is copied from myOrigin, and
    /// the dragon line, flare fade, heel-drop ultimate and meteor rain all measure from it.
    /// </summary>
    public override void Start()
    {
        throwScript.useLineCastPosition = true;
        base.Start();
        stageCenter = (Vector2)myOrigin;
        InitAttackPatterns();
    }

    /// <summary>
    /// Builds the pattern lists from the skill instances stored by InitFSM. Three patterns are
    /// always added, two more when boss rush is on or CurrentDifficulty is above 0, and two more
    /// when it is above 1. Boss rush therefore always gets seven; outside boss rush, difficulty 0
    /// gets 3 and difficulty 1 gets 5. Each pattern holds five distinct skills.
    /// </summary>
    private void InitAttackPatterns()
    {
        attackPatternList = new List<List<BossSkillState>>();
        attackPatternList.Add(new List<BossSkillState> { comboState, barrageState, lineState, flareState, dashState });
        attackPatternList.Add(new List<BossSkillState> { heelState, lineState, barrageState, vacuumState, flareState });
        attackPatternList.Add(new List<BossSkillState> { flareState, heelState, comboState, barrageState, dashState });

        if (Level.isBossRushMode == true || CurrentDifficulty > 0)
        {
            attackPatternList.Add(new List<BossSkillState> { vacuumState, lineState, barrageState, comboState, dashState });
            attackPatternList.Add(new List<BossSkillState> { barrageState, flareState, vacuumState, heelState, comboState });
        }

        if (Level.isBossRushMode == true || CurrentDifficulty > 1)
        {
            attackPatternList.Add(new List<BossSkillState> { dashState, flareState, comboState, heelState, lineState });
            attackPatternList.Add(new List<BossSkillState> { lineState, vacuumState, dashState, heelState, barrageState });
        }

        // Taken after the conditional additions, so it is 3, 5 or 7.
        attackPatternCount = attackPatternList.Count;
    }

    /// <summary>
    /// The hair emitters are repositioned after base.Update on every frame.
    /// </summary>
    public override void Update()
    {
        base.Update();
        UpdateHairPosition();
    }

    /// <summary>
    /// Places the hair fire on the hair sprite and shows exactly one of the two emitters, chosen by
    /// hairOffsetMode. Both emitter positions and both sort offsets are first reset to the top
    /// placement and zero; the branch below then overrides them.
    /// </summary>
    private void UpdateHairPosition()
    {
        hairEffectTrans.position = hairSpriteTrans.position + hairEffectYOffset;
        hairSideEffectTrans.position = hairSpriteTrans.position + hairEffectYOffset;
        // Zeroed every frame so the -1.75 set in mode 0 does not stay after the mode changes.
        hairEffectSorter0.yValueOffset = 0f;
        hairEffectSorter1.yValueOffset = 0f;

        // Modes 0 and 2 show the upright emitter and hide the side one; mode 0 also gives both
        // sorters a y offset of -1.75.
        if (hairOffsetMode == 0f || hairOffsetMode == 2f)
        {
            if (hairOffsetMode == 0f)
            {
                hairEffectSorter0.yValueOffset = -1.75f;
                hairEffectSorter1.yValueOffset = -1.75f;
            }

            hairEffectObj.SetActive(true);
            hairSideEffectObj.SetActive(false);
        }
        else
        {
            // Modes 1 and 3 move the side emitter 0.5 up and 0.25 times localScale.x sideways,
            // subtracting for 1 and adding for 3, and tilt it by +100 or -100 degrees. With
            // localScale.x of 1 in mode 1, the offset from the hair sprite is (-0.25, 0.5, 0); a
            // negative localScale.x puts it on the other side.
            switch ((int)hairOffsetMode)
            {
                case 1:
                    hairSideEffectTrans.position = hairSpriteTrans.position + hairSideEffectYOffset - hairEffectXOffset * transform.localScale.x;
                    hairSideEffectTrans.localEulerAngles = hairSideEffectRotation;
                    break;
                case 3:
                    hairSideEffectTrans.position = hairSpriteTrans.position + hairSideEffectYOffset + hairEffectXOffset * transform.localScale.x;
                    hairSideEffectTrans.localEulerAngles = -hairSideEffectRotation;
                    break;
            }

            hairSideEffectObj.SetActive(true);
            hairEffectObj.SetActive(false);
        }
    }

    /// <summary>
    /// Static burst used when the boss appears and when it leaves: 30 floor-flame particles, a
    /// pooled dust circle emit of 70, a positional FireBlast sound and a camera shake of 1.
    /// </summary>
    public static void PlaySpawnEffects(Vector3 spawnPos)
    {
        PoolManager.GetPoolItem<ParticleEffect>("FloorFlameBurstEffect").Emit(30, spawnPos);
        PoolManager.GetPoolItem<DustEmitter>().EmitCircle(70, 0.5f, emitPosition: spawnPos);
        SoundManager.PlayAudioWithDistance("FireBlast", spawnPos);
        CameraController.ShakeCamera(1f, false);
    }

    /// <summary>
    /// Reveal sequence. The boss starts on the Hidden clip and switches to Idle after revealDelay.
    /// Outside boss rush it then waits idleDelay and plays a stretch routine before settling back
    /// in Idle.
    /// </summary>
    public class FireBossIntroState : BossIntroState
    {
        public FireBoss parent;
        /// <summary>
        /// Seconds before Idle replaces Hidden (0.2) and, on the next field, before the stretch
        /// routine begins (0.75).
        /// </summary>
        private float revealDelay = 0.2f;
        private float idleDelay = 0.75f;
        private bool bossRevealed;
        private bool idlePausePlayed;
        private bool stretchLeftPlayed;
        private bool stretchRightPlayed;
        private bool squatPlayed;
        private ChaosQuickStopwatch revealStopwatch;
        private ChaosQuickStopwatch idleStopwatch;

        public FireBossIntroState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        /// <summary>
        /// Resets every step flag so each entry replays the whole sequence, then plays the spawn
        /// burst at the boss position and starts the reveal timer.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            bossRevealed = false;
            idlePausePlayed = false;
            stretchLeftPlayed = false;
            stretchRightPlayed = false;
            squatPlayed = false;
            parent.anim.Play("Hidden", -1, 0f);
            PlaySpawnEffects(parent.transform.position);
            revealStopwatch = new ChaosQuickStopwatch(revealDelay);
            revealStopwatch.IsRunning = true;
        }

        /// <summary>
        /// Advances the sequence one stage per condition and treats a timer whose IsRunning has
        /// turned false as finished. In boss rush the routine stops after the reveal and leaves the
        /// boss in Idle.
        /// </summary>
        public override void Update()
        {
            if (bossRevealed == false)
            {
                if (revealStopwatch.IsRunning == false)
                {
                    parent.anim.Play("Idle", -1, 0f);
                    idleStopwatch = new ChaosQuickStopwatch(idleDelay);
                    idleStopwatch.IsRunning = true;
                    bossRevealed = true;
                }

                return;
            }

            if (Level.isBossRushMode == true)
            {
                return;
            }

            if (idlePausePlayed == false)
            {
                if (idleStopwatch.IsRunning == false)
                {
                    parent.anim.Play("StretchLeft", -1, 0f);
                    idlePausePlayed = true;
                }
            }
            else
            {
                // After StretchLeft, each clip that finishes starts the next one: StretchRight,
                // then Squat, then Idle. The flag set at each step is the one tested next, so once
                // all three are set, later finishes start nothing new.
                if (parent.anim.AnimPlayed())
                {
                    if (stretchRightPlayed == false)
                    {
                        stretchRightPlayed = true;
                        parent.anim.Play("StretchRight", -1, 0f);
                    }
                    else if (stretchLeftPlayed == false)
                    {
                        stretchLeftPlayed = true;
                        parent.anim.Play("Squat", -1, 0f);
                    }
                    else if (squatPlayed == false)
                    {
                        squatPlayed = true;
                        parent.anim.Play("Idle", -1, 0f);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Exit sequence: hold the first frame of Stomp, jump to its last frame near the stomp time,
    /// fire the spawn burst, then destroy the boss object after a short hide delay. It derives from
    /// State&lt;FireBoss&gt; directly and gets its parent from that base.
    /// </summary>
    public class FireBossOutroState : State<FireBoss>
    {
        private float stompDelay = 0.4f;
        private float hideDelay = 0.2f;
        private bool frameSkipped;
        private bool stompPlayed;
        private ChaosQuickStopwatch hideStopwatch;
        private ChaosQuickStopwatch stompStopwatch;

        public FireBossOutroState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {

        }

        /// <summary>
        /// Starts the 0.4 s stomp timer; hideStopwatch is created only once the stomp lands.
        /// </summary>
        public override void OnEnter()
        {
            frameSkipped = false;
            stompPlayed = false;
            parent.anim.Play("Stomp", -1, 0f);
            stompStopwatch = new ChaosQuickStopwatch(stompDelay);
            stompStopwatch.IsRunning = true;
        }

        public override void Update()
        {
            // The first Update after entering does nothing else.
            if (frameSkipped == false)
            {
                frameSkipped = true;
                return;
            }

            if (stompPlayed == false)
            {
                if (stompStopwatch.IsRunning == false)
                {
                    PlaySpawnEffects(parent.transform.position);
                    stompPlayed = true;

                    hideStopwatch = new ChaosQuickStopwatch(hideDelay);
                    hideStopwatch.IsRunning = true;
                }
                else
                {
                    // For most of the 0.4 s stomp the clip is pinned to its first frame. Once more
                    // than 75% (0.3 s) has passed it is pinned to its last frame, so the pose
                    // changes in one jump instead of animating.
                    if (stompStopwatch.TimePercentage > 0.75f)
                    {
                        parent.anim.Play("Stomp", -1, 1);
                    }
                    else
                    {
                        parent.anim.Play("Stomp", -1, 0);
                    }
                }
            }
            else
            {
                // The hide timer is 0.2 s; destruction happens on the first Update after it stops
                // running.
                if (hideStopwatch.IsRunning == true)
                {
                    return;
                }

                // UnityEngine.Object overloads ==, so this test is also false for an object that
                // has already been destroyed.
                if (parent.gameObject != null)
                {
                    Object.Destroy(parent.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// Cycles flex clips while idle. Each time a clip finishes, another of Squat, StretchRight and
    /// StretchLeft is picked, never the same one twice in a row, and a flex voice line plays with
    /// it.
    /// </summary>
    public class FireBossIdleState : BossIdleState
    {
        public FireBoss parent;
        private string[] animNames = new string[] { "Squat", "StretchRight", "StretchLeft" };
        private int animCount;
        private int animIndex;
        private string currentAnimName;
        private bool firstFrame;
        private AudioSource flexAudio;

        public FireBossIdleState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            // Fixed at 3 by the length of animNames.
            animCount = animNames.Length;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            PlayAnimation();

            // Set after PlayAnimation, so the next Update only clears it and the finish check
            // starts one frame after the first clip begins.
            firstFrame = true;
        }

        public override void Update()
        {
            base.Update();

            if (firstFrame == true)
            {
                firstFrame = false;
                return;
            }

            if (parent.anim.AnimPlayed())
            {
                PlayAnimation();
            }
        }

        /// <summary>
        /// Stops the latest flex voice line if one is still held, so it does not play on into the
        /// next state.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();

            if (flexAudio != null)
            {
                flexAudio.Stop();
                flexAudio = null;
            }
        }

        private void PlayAnimation()
        {
            // With int bounds, Random.Range excludes its upper bound, so the step is 1 or 2 out of
            // 3 and the index always changes. From index 0 a step of 2 gives 2, StretchLeft; from
            // 2 a step of 2 gives (2 + 2) % 3 = 1, StretchRight.
            animIndex = (animIndex + Random.Range(1, animCount)) % animCount;
            currentAnimName = animNames[animIndex];

            // The stretch clips also set facing and isFacingRight to match their side; Squat keeps
            // the current facing.
            if (currentAnimName.Contains("Left") == true)
            {
                parent.isFacingRight = false;
                parent.facingDirection = FacingDirection.Left;
            }
            else if (currentAnimName.Contains("Right") == true)
            {
                parent.isFacingRight = true;
                parent.facingDirection = FacingDirection.Right;
            }

            parent.anim.PlayDirectional(currentAnimName);

            // Random.Range(0, 2) yields 0 or 1, so the clip is FireBossFlex0 or FireBossFlex1.
            // Only the latest source is kept for OnExit to stop.
            flexAudio = SoundManager.PlayAudio("FireBossFlex" + Random.Range(0, 2).ToString());
        }
    }

    /// <summary>
    /// Adds wing and sound cues to the base ready flair: the wings open with a fireball-release
    /// sound at the start and are hidden again at the end.
    /// </summary>
    public class FireBossReadyState : BossReadyState
    {
        public FireBoss parent;

        public FireBossReadyState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void PlayFlair()
        {
            base.PlayFlair();
            parent.fireWings.anim.Play("Open", -1, 0f);
            SoundManager.PlayAudioWithDistance("MageFireballRelease", parent.transform.position);
        }

        public override void PlayEndFlair()
        {
            base.PlayEndFlair();
            parent.fireWings.anim.Play("Hidden", -1, 0f);
        }
    }

    public class FireBossDeadState : BossDeadState
    {
        public FireBoss parent;

        public FireBossDeadState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        /// <summary>
        /// Unlocks the fire boss achievement after the base death handling.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            AchievementManager.UnlockAchievement(Achievement.DefeatFireBoss);
        }
    }

    /// <summary>
    /// Chase-then-combo skill. The boss dashes after the closest target and, on arrival, slides and
    /// lands three alternating kicks on a repeating stopwatch. Each kick spawns a flame swing and a
    /// short lunge, and the third adds an explosion.
    /// </summary>
    public class FireBossFireComboState : BossSkillState
    {
        public FireBoss parent;
        /// <summary>
        /// Speed while chasing (32) and during the lunge after each hit (20).
        /// </summary>
        private float chaseMoveSpeed = 32f;
        private float atkMoveSpeed = 20f;
        private ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(0.1f);
        private bool chasing;
        private int maxComboCount = 3;
        private int comboStopwatchID;
        private float comboInterval;
        private int comboCounter;
        private string roundAnimStr = "RoundhouseKick";
        private string spinAnimStr = "SpinKick";
        private bool switchAnim;
        private FireBurst currentFB;
        /// <summary>
        /// Limits chase trail bursts to one per 0.0625 s.
        /// </summary>
        private ChaosQuickStopwatch effectStopwatch = new ChaosQuickStopwatch(0.0625f);
        private Vector2 currentPosition;

        public FireBossFireComboState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            useTargetHurtBox = false;
        }

        /// <summary>
        /// Floor contact is off for the whole skill and restored in OnExit. comboInterval is half
        /// the windup: with a 1 s windup, the first hit comes 0.75 s after arrival and the next
        /// ones every 0.5 s. The FireBurst is created on the first entry and reused after that.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            parent.anim.PlayDirectional("Dash" + parent.facingDirection);
            parent.movement.EndMovement();
            parent.ToggleFloorContact(false);
            windupTime = StdWindupTime;

            comboInterval = windupTime * 0.5f;
            comboCounter = 0;
            chasing = true;
            switchAnim = true;

            if (currentFB == null)
            {
                currentFB = this.ChaosInst<FireBurst>(FireBurst.Prefab);

                currentFB.SetSortLayer("Effect");
            }
        }

        public override void FixedUpdate()
        {
            if (chasing == true && parent.closestTargetInfo.transform != null)
            {
                parent.FaceTarget(parent.closestTargetInfo.transform.position, parent.animFacingDirections);
                parent.anim.PlayDirectional("Dash" + parent.facingDirection, -1, 0.5f);

                currentPosition = parent.transform.position;

                // MoveToTarget is called with 2 and the chase speed and returns true on arrival,
                // which ends the chase. The move vector is then aimed with UpdateTargetVector,
                // movement stops, the boss faces along it, and the combo stopwatch starts with
                // maxComboCount + 1 = 4 ticks.
                if (parent.movement.MoveToTarget(parent.closestTargetInfo.transform.position, 2f, chaseMoveSpeed) == true)
                {
                    chasing = false;

                    parent.movement.moveVector = UpdateTargetVector(false, true);

                    parent.movement.EndMovement();

                    parent.FaceTarget(currentPosition + targetVector, 2);

                    parent.anim.Play("Slide", -1, 0f);

                    comboStopwatchID = ChaosStopwatch.Begin(windupTime * 0.75f, true, comboInterval, maxComboCount + 1);

                    parent.PlayFireEffect(currentPosition);

                    parent.fireWings.anim.Play("Open", -1, 0f);
                }

                // Trail bursts are placed 1.5 units along the move vector from the attack origin
                // and rotated to point against it.
                if (effectStopwatch.IsRunning == false)
                {
                    effectStopwatch.IsRunning = true;

                    SoundManager.PlayAudioWithDistance("FireArcEnd", currentPosition);

                    currentFB.EmitSingle(5, parent.attackOriginTrans.position + (Vector3)parent.movement.moveVector * 1.5f, localEulerAngles: Globals.GetRotationVector(-parent.movement.moveVector));
                }
            }

            //moveStopwatch represents how long the movement would play after every combo hit.
            if (moveStopwatch.IsRunning == true)
            {
                // The lunge reuses the movement.moveVector set on arrival; each hit restarts this
                // 0.1 s timer.
                parent.movement.MoveToMoveVector(atkMoveSpeed);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.ToggleFloorContact(true);
        }

        public override void ExecuteSkill()
        {
            // While chasing is true the combo has not started, so ExecuteSkill returns at once.
            if (chasing == true)
            {
                return;
            }

            // The stopwatch is read once per call: Running waits, each Ready is one combo tick,
            // and Done ends the skill through the base class.
            switch (ChaosStopwatch.CheckInterval(comboStopwatchID))
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    // Ticks 1 to 3 are hits. The fourth Ready finds comboCounter at 3 and instead
                    // reverses the move vector and steps back at attack speed.
                    if (comboCounter == maxComboCount)
                    {
                        parent.movement.moveVector *= -1f;
                        parent.movement.MoveToMoveVector(atkMoveSpeed);
                        return;
                    }
                    
                    // The sound is chosen before comboCounter is incremented, so the third hit
                    // (counter 2) plays FireBlast and the first two play FlameStrikeBasic.
                    SoundManager.PlayAudioWithDistance(comboCounter == maxComboCount - 1 ? "FireBlast" : "FlameStrikeBasic", parent.transform.position);
                    
                    parent.FaceTarget(parent.transform.position + (Vector3)targetVector, 2);
                    // Clips alternate starting with RoundhouseKick (round, spin, round), each
                    // started at normalized time 0.55.
                    parent.anim.Play(switchAnim ? roundAnimStr : spinAnimStr, -1, 0.55f);
                    switchAnim = !switchAnim;
                    comboCounter++;
                    CreateFlameCombo();
                    moveStopwatch.IsRunning = true;
                    CameraController.ShakeCamera(0.5f, false);

                    break;
                case StopwatchState.Done:
                    base.ExecuteSkill();
                    break;
            }
        }

        /// <summary>
        /// Spawns a flame swing at the attack origin, rotated along targetVector, tags it with the
        /// hit number and forces its knockback along targetVector. comboCounter has already been
        /// incremented, so the third hit reads 3 and also spawns an explosion at the attack origin
        /// plus targetVector.
        /// </summary>
        private void CreateFlameCombo()
        {
            FlameSwing currentFS = this.ChaosInst<FlameSwing>(FlameSwing.Prefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(targetVector));

            currentFS.attack.SetAttackInfo(parent.skillCategory, skillID, comboCounter);
            currentFS.attack.knockbackOverwriteVector = targetVector;

            if (comboCounter == maxComboCount)
            {
                FireExplosion.SpawnExplosion((Vector2)parent.attackOriginTrans.position + targetVector, 1f, 1f, 80, 100);
            }
        }
    }

    /// <summary>
    /// Stomp skill that places delayed explosions on the closest target and on four of eight points
    /// in a ring around it.
    /// </summary>
    public class FireBossVacuumExplosionState : BossSkillState
    {
        /// <summary>
        /// Ring radius 5 on an eight-point circle, taking every second point.
        /// </summary>
        private float spawnDistance = 5f;
        private int totalPosition = 8;
        private int countOffset = 2;
        private Vector2 spawnPosition;
        private VacuumExplosion currentVS;

        public FireBoss parent;

        public FireBossVacuumExplosionState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        /// <summary>
        /// Exit time is doubled, and WindupUpdate holds the stomp pose at frame 0 through the
        /// windup.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            parent.movement.EndMovement();
            windupTime = StdWindupTime;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            exitTime = StdExitTime * 2f;
            parent.anim.Play("Stomp", -1, 0f);
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("Stomp", -1, 0f);
        }

        /// <summary>
        /// base.ExecuteSkill is called before the target check, so it runs whether or not any
        /// explosion is spawned.
        /// </summary>
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            if (parent.UpdateTargetInfo() == null)
            {
                return;
            }

            spawnPosition = parent.closestTargetInfo.position;
            CreateVacuumExplosion(spawnPosition);

            int startValue = Random.value < 0.5f ? 0 : 1; //This is added so it wouldn't be easier to have the target in between spawns

            // Starting at 0 or 1 and stepping by 2 picks indices 0, 2, 4, 6 or 1, 3, 5, 7. The
            // four ring explosions fall on one of two interleaved layouts, five explosions in all
            // with the centre one.
            for (int i = startValue; i < totalPosition; i += countOffset)
            {
                CreateVacuumExplosion(spawnPosition + spawnDistance * Globals.GetCirclePositionVector(totalPosition, i));
            }

            SoundManager.PlayAudioWithDistance("EarthExplosion", parent.transform.position);
            parent.anim.Play("Stomp", -1, 0.5f);
            parent.PlayFireEffect(parent.transform.position);

            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(70, 0.5f, emitPosition: parent.transform.position);
        }

        /// <summary>
        /// Each explosion waits twice the windup and then fuses for one windup; with a 1 s windup
        /// that is a 2 s delay and a 1 s fuse. It is parented to bossObjects, and currentVS is
        /// overwritten on every call.
        /// </summary>
        private void CreateVacuumExplosion(Vector2 givenPosition)
        {
            currentVS = this.ChaosInst<VacuumExplosion>(VacuumExplosion.Prefab, givenPosition.Randomize(1f, 1.5f, 1f));
            currentVS.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentVS.delayDuration = windupTime * 2f;
            currentVS.fuseDuration = windupTime;

            currentVS.transform.SetParent(parent.bossObjects);
        }
    }

    /// <summary>
    /// Three-dash skill. After a windup the boss dashes along the target vector, slides and leaves
    /// a fire burst, then re-aims and winds up again at half length. It ends after the third burst,
    /// or as soon as a burst hits a player.
    /// </summary>
    public class FireBossFireDashState : BossSkillState
    {
        public FireBoss parent;
        private float dashSpeed = 32f;
        private float dashDuration = 0.25f;
        /// <summary>
        /// These mods override the movement's dash speed and duration with 32 and 0.25 while the
        /// state is active; OnEnter adds them and OnExit removes them.
        /// </summary>
        public NumVarStatMod dashSpeedMod;
        public NumVarStatMod dashDurationMod;
        private int maxDashCount = 3;
        private int dashCounter;
        private bool dashStarted;
        private bool isDashing;
        private Attack burstAttack;
        private Vector3 fireRotationVector;

        public FireBossFireDashState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            useTargetHurtBox = false;
            dashSpeedMod = new NumVarStatMod(newName, dashSpeed, 10, VarStatModType.OverrideWithMods);
            dashDurationMod = new NumVarStatMod(newName, dashDuration, 10, VarStatModType.OverrideWithMods);
        }

        /// <summary>
        /// The windup is 1.25 times standard. The counter and flags are reset so each entry makes
        /// three dashes again.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            parent.anim.PlayDirectional("Dash" + parent.facingDirection);
            dashSpeedMod.modValue = dashSpeed;
            parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
            dashDurationMod.modValue = dashDuration;
            parent.movement.dashDurationStat.AddMod(dashDurationMod);
            parent.ToggleFloorContact(false);
            windupTime = StdWindupTime * 1.25f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime, false, 0f, 0, 0);
            dashCounter = 0;
            dashStarted = false;
            isDashing = false;
        }

        /// <summary>
        /// DashToTarget returns true when the dash ends. isDashing then clears, and the next
        /// ExecuteSkill call handles the landing.
        /// </summary>
        public override void FixedUpdate()
        {
            if (isDashing == true)
            {
                isDashing = !parent.movement.DashToTarget(null, false, false, true);
            }
        }

        /// <summary>
        /// Each windup frame emits a burst rotated by fireRotationVector, which points opposite
        /// targetVector. Before the first dash the boss shows its directional Dash clip; between
        /// dashes it holds the Slide pose.
        /// </summary>
        public override void WindupUpdate()
        {
            PoolManager.GetPoolItem<FireBurst>().EmitDouble(1, parent.transform.position, localEulerAngles: fireRotationVector);

            if (isDashing == false)
            {
                parent.FaceTarget(parent.transform.position + (Vector3)targetVector, 2);

                if (dashCounter == 0)
                {
                    parent.anim.PlayDirectional("Dash" + parent.facingDirection);
                }
                else
                {
                    parent.anim.Play("Slide", -1, 0f);
                }
            }
        }

        /// <summary>
        /// Skips while a dash runs; otherwise it either starts a dash or, once one has ended,
        /// slides, bursts, and then rearms or ends. With maxDashCount 3 the counter reads 1, 2, 3
        /// at the three bursts, so the third burst calls base.ExecuteSkill.
        /// </summary>
        public override void ExecuteSkill()
        {
            if (isDashing == true)
            {
                return;
            }

            if (dashStarted == false)
            {
                dashStarted = true;
                isDashing = true;

                UpdateMovementVars();
                parent.CreateFireTrail(12, 0.025f);
                parent.FaceTarget(parent.transform.position + (Vector3)targetVector, parent.animFacingDirections);

                parent.anim.PlayDirectional("Dash" + parent.facingDirection, -1, 0.5f);
            }
            else
            {
                parent.FaceTarget(parent.transform.position + (Vector3)targetVector, 2);
                parent.anim.Play("Slide", -1, 0f);
                // The slide moves at half the dash speed, 16, along the move vector set for the
                // dash.
                parent.movement.MoveToMoveVector(dashSpeed * 0.5f);
                CreateFireBurst(parent.transform.position);

                if (dashCounter < maxDashCount)
                {
                    dashStarted = false;
                    UpdateTargetVector(true);
                    // Restarting the windup stopwatch at half length gives a shorter pause before
                    // the next dash.
                    windupStopwatchID = ChaosStopwatch.Begin(windupTime * 0.5f, false, 0f, 0, 0);
                }
                else
                {
                    base.ExecuteSkill();
                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.movement.EndMovement();
            parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod);
            parent.movement.dashDurationStat.RemoveMod(dashDurationMod);
            parent.ToggleFloorContact(true);
        }

        /// <summary>
        /// Keeps fireRotationVector in step with every target vector update, so windup bursts
        /// always point away from the aim.
        /// </summary>
        public override Vector2 UpdateTargetVector(bool updateInfo = false, bool updateTranform = false)
        {
            targetVector = base.UpdateTargetVector(updateInfo, updateTranform);
            fireRotationVector = Globals.GetRotationVector(-targetVector);
            return targetVector;
        }

        /// <summary>
        /// Re-aims with fresh target info, gives the same vector to move and dash, sets the dash
        /// timer to 0.25 s and counts the dash.
        /// </summary>
        private void UpdateMovementVars()
        {
            UpdateTargetVector(true);

            parent.movement.moveVector = targetVector;
            parent.movement.dashVector = targetVector;
            parent.movement.dashTimer = dashDuration;
            dashCounter++;
        }

        /// <summary>
        /// Spawns a circle attack scaled 4x and tagged with this skill, which is destroyed after
        /// 0.125 s, together with a fire effect, an explosion, a sound and a large burn mark.
        /// Removing the handler before adding it keeps OnTargetHit subscribed only once.
        /// </summary>
        private void CreateFireBurst(Vector2 givenPosition)
        {
            burstAttack = this.ChaosInst<Attack>(Attack.CirclePrefab, givenPosition);
            burstAttack.transform.localScale = Vector3.one * 4f;
            burstAttack.SetAttackInfo(parent.skillCategory, skillID, 1);
            burstAttack.entityCollisionEventHandlers -= OnTargetHit;
            burstAttack.entityCollisionEventHandlers += OnTargetHit;
            parent.PlayFireEffect(givenPosition);
            FireExplosion.SpawnExplosion(givenPosition, 2f, 1f, 40, 50);
            SoundManager.PlayAudioWithDistance("BlazingBlitzEnd", givenPosition, null, 24f, -1f, SoundManager.StandardPitchRange);
            PoolManager.GetPoolItem<ParticleEffect>("BurnMarkLargeEmitter").Emit(1, givenPosition, ParticleEffectOverrides.StartLifeTimeTwo);
            Object.Destroy(burstAttack.gameObject, 0.125f);
        }

        /// <summary>
        /// Only a Player hit ends the skill early through base.ExecuteSkill; null and other
        /// entities are ignored.
        /// </summary>
        private void OnTargetHit(Entity givenEntity)
        {
            if (givenEntity == null || (givenEntity is Player) == false)
            {
                return;
            }

            base.ExecuteSkill();
        }
    }


    /// <summary>
    /// Line-rush skill. The boss is moved to one side of the stage centre and the line toward the
    /// target is marked. It then sweeps through the centre to the other side while pooled fire arcs
    /// launch in waves of five.
    /// </summary>
    public class FireBossDragonLineState : BossSkillState
    {
        /// <summary>
        /// Ten waves, one every 0.1 s.
        /// </summary>
        private int shotCount = 10;
        private float shotInterval = 0.1f;
        private Vector2 warningPosition;
        private Vector2 startPosition;
        private Vector2 endPosition;
        private int lerpStopwatchID;
        private bool isLerping;
        private FireArc currentFA;
        private Vector2 spawnPosition;
        private Vector2 secondaryOffset;
        private int shotStopwatchID;
        private bool shotArc;
        private bool shotStarted;
        /// <summary>
        /// Start and end lie 10 units each side of the stage centre, 20 apart, and the warning
        /// marks one point per unit over those 20.
        /// </summary>
        private float travelDistance = 10f;
        private int totalIntDistance = 20;
        private float arcSpeed;
        private float arcTime;
        protected string slideAnimName;
        protected float slideAnimTime;
        protected bool slideAnimDirectional;

        /// <summary>
        /// Creates a 60-item FireArc boss pool and presets its items. The slide settings select the
        /// plain Slide clip at time 0 for the final pose.
        /// </summary>
        public FireBossDragonLineState(string newName, FSM newFSM, Boss newEnt) : base(newName, newFSM, newEnt)
        {
            slideAnimName = "Slide";
            slideAnimTime = 0;
            slideAnimDirectional = false;

            parent.CreateBossPool<FireArc>(FireArc.Prefab, 60);
            SetBossPoolVars();
        }

        /// <summary>
        /// Sets the arc flight time from difficulty: 1 s at currentDiffValue 0, 0.9 s at 0.5 and
        /// 0.8 s at 1. Over ItemCount calls to GetItem, each pooled arc gets that time, is marked
        /// to survive being disabled, and is reset.
        /// </summary>
        public void SetBossPoolVars()
        {
            arcTime = Mathf.Lerp(1, 0.8f, currentDiffValue);

            GenericPool<FireArc> currentPool = parent.GetBossPool<FireArc>(typeof(FireArc));

            for (int i = 0; i < currentPool.ItemCount; i++)
            {
                currentFA = currentPool.GetItem();

                currentFA.flyTime = arcTime;

                currentFA.destroyOnDisable = false;
                currentFA.ResetProjectile();
            }
        }

        /// <summary>
        /// Everything is measured from stageCenter. targetVector points from it toward the closest
        /// target, and the path runs 10 units each side of it along that line. spawnPosition sits
        /// 12 units back, one unit up and two arc spacings to the side. With the centre at (0,0)
        /// and the target to the right, targetVector is (1,0), start (-10,0) and end (10,0).
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            targetVector = ((Vector2)parent.closestTargetInfo.position - parent.stageCenter).normalized;
            secondaryOffset = Globals.GetPerpendicular(targetVector) * 0.75f;
            spawnPosition = parent.stageCenter + Vector2.up - targetVector * 12f - secondaryOffset * 2f;
            startPosition = parent.stageCenter - targetVector * travelDistance;
            endPosition = parent.stageCenter + targetVector * travelDistance;

            //spawn animation
            parent.PlayFireEffect(parent.transform.position);
            parent.PlayFireEffect(startPosition);
            // The boss is placed at startPosition directly, with fire effects at both the old spot
            // and the new one.
            parent.transform.position = startPosition;
            parent.movement.moveVector = targetVector;
            parent.FaceTarget(endPosition, parent.animFacingDirections);
            PlayAnim(0);

            SoundManager.PlayAudioWithDistance("FireWallStart", parent.transform.position);

            var currentFBP = PoolManager.GetPoolItem<FireBurst>();

            // Warning line: one burst and one short burn mark per unit from startPosition, i = 0
            // to 19.
            for (int i = 0; i < totalIntDistance; i++)
            {
                warningPosition = startPosition + targetVector * i;
                currentFBP.EmitSingle(1, warningPosition);
                PoolManager.GetPoolItem<ParticleEffect>("BurnMarkSmallEmitter").Emit(1, warningPosition, ParticleEffectOverrides.StartLifeTime0p5);
            }

            // The windup, and later the sweep, last 0.75 of the standard exit time; the exit time
            // is twice it.
            windupTime = StdExitTime * 0.75f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);

            exitTime = StdExitTime * 2f;
            shotStarted = false;
            parent.ToggleFloorContact(false);

            // Arc speed scales from 28 to 32 with difficulty.
            arcSpeed = Mathf.Lerp(28, 32, currentDiffValue);
        }

        public override void WindupUpdate()
        {
            if (shotStarted == false)
            {
                PlayAnim(0);
            }
        }

        /// <summary>
        /// The first call starts the shot stopwatch (no delay, 10 ticks 0.1 s apart), the sweep
        /// timer over windupTime, and a 20-segment fire trail spread over the same time. Each Ready
        /// flips shotArc before firing, so consecutive waves bend opposite ways; Done ends the
        /// skill.
        /// </summary>
        public override void ExecuteSkill()
        {
            if (shotStarted == false)
            {
                shotStarted = true;
                shotStopwatchID = ChaosStopwatch.Begin(0f, true, shotInterval, shotCount);
                lerpStopwatchID = ChaosStopwatch.Begin(windupTime);
                isLerping = true;
                parent.CreateFireTrail(totalIntDistance, windupTime / totalIntDistance);
                CameraController.ShakeCamera(0.6f, false);
            }

            switch (ChaosStopwatch.CheckInterval(shotStopwatchID))
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    shotArc = !shotArc;
                    CreateFireArcs(spawnPosition, targetVector, shotArc);
                    break;
                case StopwatchState.Done:
                    base.ExecuteSkill();
                    break;
            }
        }

        /// <summary>
        /// Moves the boss from start to end by the sweep timer's percentage while holding the end
        /// frame of Dash. When the timer completes, movement is zeroed, the boss faces along
        /// targetVector and takes the final slide pose with a camera shake.
        /// </summary>
        public override void FixedUpdate()
        {
            if (isLerping == false)
            {
                return;
            }

            parent.transform.position = Vector2.Lerp(startPosition, endPosition, ChaosStopwatch.GetTimePercentage(lerpStopwatchID));
            PlayAnim(1);

            if (ChaosStopwatch.Check(lerpStopwatchID))
            {
                isLerping = false;
                parent.movement.MoveToMoveVector(0f);
                parent.FaceTarget(parent.transform.position + (Vector3)targetVector);
                PlayAnim(2);
                CameraController.ShakeCamera(1f, false);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.ToggleFloorContact(true);
        }

        /// <summary>
        /// Status 0 plays the directional Dash clip from its start and 1 pins it at its end. Status
        /// 2 plays the clip named by slideAnimName, directional or not according to
        /// slideAnimDirectional.
        /// </summary>
        public virtual void PlayAnim(int givenStatus)
        {
            switch (givenStatus)
            {
                case 0:
                    parent.anim.PlayDirectional("Dash" + parent.facingDirection);
                    break;
                case 1:
                    parent.anim.PlayDirectional("Dash" + parent.facingDirection, -1, 1);
                    break;
                case 2:
                    if (slideAnimDirectional == true)
                    {
                        parent.anim.PlayDirectional(slideAnimName + parent.facingDirection, -1, slideAnimTime);
                    }
                    else
                    {
                        parent.anim.Play(slideAnimName, -1, slideAnimTime);
                    }
                    break;
            }
        }

        /// <summary>
        /// Takes five arcs from the boss pool and launches them from spawnPosition plus i spacings,
        /// i = 0 to 4. Because spawnPosition was shifted back by two spacings, they span two
        /// spacings each side of the line. If the pool returns nothing, the rest of the wave is
        /// skipped.
        /// </summary>
        private void CreateFireArcs(Vector2 givenPosition, Vector2 givenVector, bool givenArc)
        {
            float step = (givenArc == true ? -0.25f : 0.25f);

            for (int i = 0; i < 5; i++)
            {
                currentFA = parent.GetBossPoolItem<FireArc>();

                if (currentFA == null || currentFA.transform == null)
                {
                    return;
                }

                currentFA.transform.position = givenPosition + secondaryOffset * i;
                currentFA.transform.localEulerAngles = Globals.GetRotationVector(givenVector);
                currentFA.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);

                currentFA.positiveApproach = givenArc;
                currentFA.targetVector = givenVector;
                currentFA.attackBox.knockbackOverwriteVector = givenVector;
                // For a true arc the range steps down 5, 4.75, 4.5, 4.25, 4 while the speed rises
                // by 2 per arc. For a false arc the range rises to 6 and the speed order reverses.
                // With arcSpeed 28, a true arc gives speeds 28, 30, 32, 34, 36.
                currentFA.arcRange = 5f + i * step;
                currentFA.moveSpeed = arcSpeed + (givenArc == true ? i : (4 - i)) * 2f;

                // RecycleProjectile is called after every field has been set.
                currentFA.RecycleProjectile();
            }
        }
    }

    /// <summary>
    /// Forms five fireballs in a fan ahead of the boss, holds them in place through the windup,
    /// then releases them one at a time from the middle outward.
    /// </summary>
    public class FireBossFireBarrageState : BossSkillState
    {
        public FireBoss parent;
        private Vector2 currentPosition;
        private List<Fireball> fbList = new List<Fireball>();
        private int counter;
        /// <summary>
        /// Release order by list index: middle first, then the inner pair, then the outer pair,
        /// alternating sides.
        /// </summary>
        private int[] fireSequence = new int[] { 2, 1, 3 , 0, 4 };
        private int totalCount;
        private int halfCount;
        private Transform fbContainer;
        private float spawnRange = 3f;
        private int spawnCount = 5;
        private Fireball currentFB;
        private float fireballSpeed = 32f;
        private int barrageStopwatchID;

        public FireBossFireBarrageState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        /// <summary>
        /// fbList is cleared and refilled on every entry; the container object is created once and
        /// reused.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            parent.anim.PlayDirectional("Point" + parent.facingDirection);
            windupTime = StdWindupTime * 0.75f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime, false, 0f, 0, 0);
            exitTime = StdExitTime * 1.25f;

            fbList.Clear();

            if (fbContainer == null)
            {
                fbContainer = new GameObject("FireBarrageContainer").transform;
            }

            fbContainer.SetParent(parent.bossObjects);

            // totalCount is 10 and halfCount is (int)2.5 = 2, so i runs from -2 to 2. The five
            // fireballs sit on five adjacent points of a 10-point circle of radius 3, local to the
            // container, and list index i + 2 holds point i.
            totalCount = spawnCount * 2;
            halfCount = (int)(spawnCount * 0.5f);
            currentPosition = parent.attackOriginTrans.position;

            for (int i = -halfCount; i <= halfCount; i++)
            {
                currentFB = CreateFireball(currentPosition, targetVector);
                currentFB.transform.localPosition = spawnRange * Globals.GetCirclePositionVector(totalCount, i);
                fbList.Add(currentFB);
            }

            SoundManager.PlayAudioWithDistance("MageFireballForm", parent.transform.position);
            // The container is moved to the attack origin minus targetVector and rotated to
            // targetVector after the fireballs are added, so the whole fan turns toward the aim as
            // children.
            fbContainer.transform.position = currentPosition - targetVector;
            fbContainer.localEulerAngles = Globals.GetRotationVector(targetVector);
            CameraController.ShakeCamera(0.5f, false);
            // Barrage ticks come first after one windup, then every quarter windup, five in all,
            // matching the five fireballs and the length of fireSequence.
            barrageStopwatchID = ChaosStopwatch.Begin(windupTime, true, windupTime * 0.25f, spawnCount);
            counter = 0;
        }

        public override void WindupUpdate()
        {
            parent.anim.PlayDirectional("Point" + parent.facingDirection);

            // Refreshes each held fireball's flight time on every windup frame.
            foreach (Fireball a in fbList)
            {
                a.RefreshFlightTime(false);
            }
        }

        public override void ExecuteSkill()
        {
            parent.anim.PlayDirectional("Point" + parent.facingDirection, -1, 0.5f);

            switch (ChaosStopwatch.CheckInterval(barrageStopwatchID))
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    // counter indexes fireSequence, and the five Ready ticks use indexes 0 to 4.
                    ShootFireball(fbList[fireSequence[counter]]);
                    SoundManager.PlayAudioWithDistance("FireballCast", parent.transform.position);
                    CameraController.ShakeCamera(0.3f, false);
                    counter++;
                    break;
                case StopwatchState.Done:
                    base.ExecuteSkill();
                    break;
            }
        }

        /// <summary>
        /// Spawns a stationary fireball as a child of the container, with its attack box off, the
        /// boss set as owner, a 1 s flight time and wall pass-through.
        /// </summary>
        private Fireball CreateFireball(Vector2 givenPosition, Vector2 givenVector)
        {
            currentFB = this.ChaosInst<Fireball>(Fireball.Prefab, givenPosition, Globals.GetRotationQuaternion(givenVector), fbContainer);
            currentFB.parentObject = parent.gameObject;
            currentFB.parentEntity = parent;
            currentFB.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentFB.attackBox.gameObject.SetActive(false);
            currentFB.moveVector = givenVector;
            currentFB.moveSpeed = 0f;
            currentFB.flyTime = 1f;
            currentFB.goThroughWalls = true;

            return currentFB;
        }

        /// <summary>
        /// Gives the fireball speed 32, moves it out of the container into bossObjects, turns on
        /// its attack box, ignores walls for 0.125 s and adds an explosion effect at its spot.
        /// </summary>
        private void ShootFireball(Fireball givenFB)
        {
            if (givenFB == null)
            {
                return;
            }

            givenFB.moveSpeed = fireballSpeed;
            givenFB.transform.SetParent(parent.bossObjects);
            givenFB.attackBox.gameObject.SetActive(true);
            givenFB.SetTimedIgnoreWalls(0.125f);
            FireExplosion.SpawnExplosion(givenFB.transform.position, 1f, 1f, 0, 0);
        }
    }

    /// <summary>
    /// Backhand skill. After the windup the boss dashes 4 units, then throws five homing fire
    /// shurikens spread around the target direction and slides back.
    /// </summary>
    public class FireBossFlareFadeState : BossSkillState
    {
        public FireBoss parent;
        private float dashSpeed = 32f;
        private float dashDuration = 0.125f;
        private float homingDuration = 0.5f;
        public NumVarStatMod dashSpeedMod;
        public NumVarStatMod dashDurationMod;
        private bool dashStarted;
        private bool isDashing;
        private Vector2 perpendVector;
        private float flareSpeed;
        private float flareBias;

        public FireBossFlareFadeState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            dashSpeedMod = new NumVarStatMod(newName, dashSpeed, 10, VarStatModType.OverrideWithMods);
            dashDurationMod = new NumVarStatMod(newName, dashDuration, 10, VarStatModType.OverrideWithMods);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // 2 * centre - target - boss is the sum of the vectors from the target to the stage
            // centre and from the boss to the centre. With the centre at (0,0), the target at
            // (4,0) and the boss at (0,-3), it gives (-4,3), normalized to (-0.8,0.6).
            targetVector = (2f * (Vector3)parent.stageCenter - parent.closestTargetInfo.position - parent.transform.position).normalized;
            parent.anim.PlayDirectional("Backhand" + parent.facingDirection);
            windupTime = StdWindupTime * 0.75f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            exitTime = StdExitTime * 2f;
            dashSpeedMod.modValue = dashSpeed;
            parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
            dashDurationMod.modValue = dashDuration;
            parent.movement.dashDurationStat.AddMod(dashDurationMod);
            parent.ToggleFloorContact(false);
            dashStarted = false;

            // Shuriken speed runs 8 to 12 and homing bias 5 to 7 with difficulty; at 0.5 they are
            // 10 and 6.
            flareSpeed = Mathf.Lerp(8, 12, currentDiffValue);
            flareBias = Mathf.Lerp(5, 7, currentDiffValue);
        }

        public override void WindupUpdate()
        {
            parent.anim.PlayDirectional("Backhand" + parent.facingDirection);
        }

        public override void ExecuteSkill()
        {
            if (isDashing == true)
            {
                return;
            }

            // The first call starts the dash. 32 speed for 0.125 s covers 4 units, so the trail
            // gets (int)(32 * 0.125) = 4 segments.
            if (dashStarted == false)
            {
                dashStarted = true;
                isDashing = true;
                parent.movement.dashVector = targetVector;
                parent.movement.dashTimer = dashDuration;
                parent.FaceTarget(parent.transform.position + (Vector3)targetVector, parent.animFacingDirections);
                parent.CreateFireTrail((int)(dashSpeed * dashDuration), 0.03f);
            }
            else
            {
                parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections);
                parent.anim.PlayDirectional("Backhand" + parent.facingDirection, -1, 0.5f);
                parent.fireWings.anim.Play("Open", -1, 0f);
                targetVector = UpdateTargetVector(true);

                perpendVector = Globals.GetPerpendicular(targetVector);

                // After the dash, with fresh aim, flares go along the target vector, both
                // perpendiculars and the two diagonals between the target vector and each
                // perpendicular.
                CreateFlare(targetVector);
                CreateFlare(perpendVector);
                CreateFlare(-perpendVector);
                CreateFlare((targetVector + perpendVector).normalized);
                CreateFlare((targetVector - perpendVector).normalized);

                // The boss then moves back, away from the target, at speed 20 before the skill
                // ends.
                parent.movement.moveVector = -targetVector;
                parent.movement.MoveToMoveVector(20);
                parent.PlayFireEffect(parent.transform.position);

                base.ExecuteSkill();
            }
        }

        public override void FixedUpdate()
        {
            if (isDashing == true)
            {
                isDashing = !parent.movement.DashToTarget(null, false, false, true);
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.movement.EndMovement();
            parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod);
            parent.movement.dashDurationStat.RemoveMod(dashDurationMod);
            parent.ToggleFloorContact(true);
        }

        /// <summary>
        /// Each shuriken starts at the attack origin plus its direction vector. It ignores walls
        /// for 0.5 s, flies for 3 s and, when a hurt box is known, homes on it for 0.5 s.
        /// </summary>
        private void CreateFlare(Vector2 givenVector)
        {
            FireShuriken currentFS = this.ChaosInst<FireShuriken>(FireShuriken.Prefab, (Vector2)parent.attackOriginTrans.position + givenVector);
            currentFS.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentFS.SetTimedIgnoreWalls(0.5f);
            currentFS.moveVector = givenVector;
            currentFS.flyTime = 3f;
            currentFS.moveSpeed = flareSpeed;
            currentFS.homingBias = flareBias;
            currentFS.homingDuration = homingDuration;

            if (parent.closestTargetInfo != null && parent.closestTargetInfo.hurtBoxTransform != null)
            {
                currentFS.targetTrans = parent.closestTargetInfo.hurtBoxTransform;
            }
        }
    }

    /// <summary>
    /// Jump-and-land skill that also serves as the ultimate. The normal version leaps to just short
    /// of the target and sends three combustion waves; the ultimate leaps to the stage centre and
    /// starts a meteor rain coroutine.
    /// </summary>
    public class FireBossHeelDropState : BossUltimateState
    {
        public FireBoss parent;
        private bool jumpStarted;
        private bool fallStarted;
        private Vector2 targetLocation;
        private Vector2 currentPosition;
        private Vector2 perpendVector;
        private bool ultIsActive;

        /// <summary>
        /// OnLanding is subscribed here, once per state instance, so it runs for every landing of
        /// this throw script and checks for the Dead state itself. The falling threshold is set to
        /// 0.75.
        /// </summary>
        public FireBossHeelDropState(string newName, FSM newFSM, FireBoss newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            useTargetHurtBox = false;
            powerUpTrans = parent.spriteRenderer.transform;
            parent.throwScript.isFallingThreshold = 0.75f;
            parent.throwScript.onLandingEventHandlers += OnLanding;
        }

        /// <summary>
        /// The hurt box is disabled and floor contact turned off for the jump; HasLanded restores
        /// both, along with the sprite layer.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            parent.FaceTarget(parent.transform.position + (Vector3)targetVector, 2);
            parent.anim.Play("Slide", -1, 0f);
            windupTime = StdWindupTime * 0.75f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime, false, 0f, 0, 0);
            exitTime = StdExitTime * 1.75f;
            parent.movement.moveVector = targetVector;
            parent.hurtBoxTransform.gameObject.SetActive(false);
            parent.ToggleFloorContact(false);
            jumpStarted = false;
            fallStarted = false;
        }

        /// <summary>
        /// The first call launches the jump. Later calls hold the Heel pose and note when the throw
        /// begins falling, and the call that finds throwComplete ends the skill.
        /// </summary>
        public override void ExecuteSkill()
        {
            if (jumpStarted == false)
            {
                jumpStarted = true;
                StartJump();
            }
            else
            {
                if (parent.throwScript.throwComplete == false)
                {
                    parent.anim.Play("Heel", -1, 0f);

                    if (fallStarted == false)
                    {
                        if (parent.throwScript.isFalling == true)
                        {
                            fallStarted = true;
                        }
                    }
                }
                else
                {
                    parent.anim.Play("Heel", -1, 0.5f);
                    base.ExecuteSkill();
                }
            }
        }

        /// <summary>
        /// While the meteor rain runs, the base exit transition is withheld, keeping the state
        /// active until the coroutine clears ultIsActive.
        /// </summary>
        public override void ExitTransition()
        {
            if (ultIsActive == false)
            {
                base.ExitTransition();
            }
        }

        /// <summary>
        /// Restores the layer, hurt box and floor contact even if no landing occurred. It also
        /// clears ultIsActive, so a running meteor coroutine stops on its next frame.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            HasLanded();
            ultIsActive = false;
        }

        private void StartJump()
        {
            // The sprite is drawn on the Effect layer while airborne.
            parent.spriteRenderer.sortingLayerName = "Effect";

            parent.PlayFireEffect(parent.transform.position);
            SoundManager.PlayAudioWithDistance("StandardJump", parent.transform.position);
            
            UpdateTargetVector(false, true);

            // The ultimate leaps to the stage centre, 5 high over 1 s.
            if (isUltimate == true)
            {
                targetLocation = parent.stageCenter;
                parent.throwScript.throwHeight = 5f;
                parent.throwScript.baseFlightTime = 1f;
            }
            else
            {
                // The normal drop aims along targetVector for the target distance minus 2.5,
                // clamped at 0 and cut short by walls. A target 6 units away gives a 3.5-unit
                // leap, and one within 2.5 units gives none. The height is 2.5 and the flight time
                // equals the windup.
                targetLocation = Globals.GetSafeLinecastVector(parent.transform.position, targetVector, Mathf.Max(0f, Vector2.Distance(parent.transform.position, parent.closestTargetInfo.position) - 2.5f), ChaosCollisions.layerAllWall);
                parent.throwScript.throwHeight = 2.5f;
                parent.throwScript.baseFlightTime = windupTime;
            }

            parent.throwScript.ThrowToTargetVector(targetLocation);
            parent.FaceTarget(targetLocation);

            parent.anim.Play("Heel", -1, 0f);
        }

        public void OnLanding()
        {
            // Ignored once the state machine's current state name contains Dead.
            if (parent.fsm.currentStateName.Contains("Dead"))
            {
                return;
            }

            currentPosition = parent.transform.position;
            parent.PlayFireEffect(currentPosition);
            parent.fireWings.anim.Play("Open", -1, 0f);
            HasLanded();
            SoundManager.PlayAudioWithDistance("MeteorExplosion", parent.transform.position);
            parent.anim.Play("Slide");

            if (isUltimate == true)
            {
                parent.OverdriveBurst(80);
                parent.StartCoroutine(MeteorRain(parent.facingDirection));
            }
            else
            {
                // Adding or subtracting the perpendicular scaled by 0.75 tilts the two side waves
                // by about 37 degrees each way, assuming targetVector and the perpendicular are
                // unit length.
                perpendVector = Globals.GetPerpendicular(targetVector) * 0.75f;
                CreateCombustionWave(currentPosition, targetVector, true);
                CreateCombustionWave(currentPosition, (targetVector + perpendVector).normalized);
                CreateCombustionWave(currentPosition, (targetVector - perpendVector).normalized);
            }
        }

        public void HasLanded()
        {
            parent.spriteRenderer.sortingLayerName = "Actor";
            parent.hurtBoxTransform.gameObject.SetActive(true);
            parent.ToggleFloorContact(true);
        }

        private IEnumerator MeteorRain(FacingDirection givenDir)
        {
            // Left or right facing gives DropLeft or DropRight; up or down gives plain Drop.
            string dropDirectionStr = "Drop" + ((givenDir == FacingDirection.Right || givenDir == FacingDirection.Left) ? givenDir.ToString() : string.Empty);
            string meteorID = "FireBossMeteorStrike";
            // The interval is 0.3 of the windup with a floor of 0.05 s. The count runs from 21 to
            // 30 with difficulty, truncated, so it is 25 at currentDiffValue 0.5.
            float meteorInterval = Mathf.Max(windupTime * 0.3f, 0.05f);
            int meteorCount = (int)Mathf.Lerp(21, 30, currentDiffValue);
            int meteorStopwatchID = ChaosStopwatch.Begin(0f, true, meteorInterval, meteorCount);
            int lockOnFrequency = 5;
            int lockOnCount = lockOnFrequency;
            bool lockOn = false;
            Vector2 dropLocation = Vector2.zero;
            MeteorStrike currentMS;
            ultIsActive = true;

            while (ultIsActive == true)
            {
                StopwatchState meteorState = ChaosStopwatch.CheckInterval(meteorStopwatchID);

                switch (meteorState)
                {
                    case StopwatchState.Running:
                        break;
                    case StopwatchState.Ready:
                        // lockOnCount starts equal to lockOnFrequency, so meteor 1 locks on; the
                        // counter then resets to 0 and climbs back to 5. Meteors 1, 7, 13, 19 and
                        // so on (every sixth) drop near the target, and the rest land around the
                        // stage centre. A lock-on that finds no target also falls back to the
                        // centre.
                        lockOn = lockOnCount == lockOnFrequency;
                        lockOnCount = lockOn == true ? 0 : lockOnCount + 1;
                        dropLocation = (lockOn == true && parent.UpdateTargetInfo() != null) ? (Vector2)parent.closestTargetInfo.position.Randomize(1f, 2f, 1f) : parent.stageCenter.Randomize(1f, 10f, 1.5f);
                        
                        currentMS = PoolManager.GetPoolItem<MeteorStrike>();
                        currentMS.Initialize(dropLocation);
                        currentMS.attack.SetAttackInfo(parent.skillCategory, meteorID, 1);
                        currentMS.anim.speed = 7f;
                        currentMS.forceAnimDirection = dropDirectionStr;

                        break;
                    // Any other state ends the loop only when it is Done.
                    default:
                        if (meteorState == StopwatchState.Done)
                        {
                            ultIsActive = false;
                        }
                        break;
                }

                // One check per frame; the loop also ends when OnExit clears ultIsActive.
                yield return null;
            }
        }

        /// <summary>
        /// Each wave chain spawns up to 7 pieces, 1.25 apart and one every 0.075 s, from the
        /// landing point along givenVector; only the forward wave plays audio.
        /// </summary>
        private void CreateCombustionWave(Vector2 givenPosition, Vector2 givenVector, bool playAudio = false)
        {
            CombustionWave currentCW = this.ChaosInst<CombustionWave>(CombustionWave.Prefab, givenPosition);
            currentCW.SetSkillData(parent.skillCategory, skillID);
            currentCW.moveVector = givenVector;
            currentCW.maxWaveCount = 7;
            currentCW.spawnRate = 0.075f;
            currentCW.spacing = 1.25f;
            currentCW.spawnAtOrigin = true;
            currentCW.playAudio = playAudio;
        }
    }
}
