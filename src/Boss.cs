/*
 * Provides the shared base for boss enemies. It sets up difficulty-scaled health, a hidden health
 * bar and a detached container for spawned objects, and it picks a random target in range. Its
 * nested state classes drive the fight loop: an idle state waits, then moves to Ready, which
 * chooses an attack pattern. Each skill's ExitTransition calls TransitionToNextState until the
 * pattern ends and the machine returns to its default state. Hits send the boss into Hurt, which
 * stacks a stun window and then returns to Ready. The nested states read and write boss fields
 * such as attackPatternIndex, attackIndex, ultUsed and powerUpEffectActive, and static delegates
 * broadcast spawn, death and combo events.
 */
#pragma warning disable RECS0017

using System.Collections.Generic;
using UnityEngine;

// ReSharper disable once CheckNamespace

    /* Boss
    /*===============================================================================*/
    public class Boss : Enemy
    {
        /*===============================================================================*/
        public delegate void BossDeadEvent(Boss boss);

        public delegate void BossSpawnEvent(Boss boss);

        /// <summary>
        /// Raised from BossHurtState.Update with the final hitCounter, only when a stun ends with
        /// at least minComboCount hits.
        /// </summary>
        public delegate void BossComboEvent(Boss boss, int comboCount); // how long was the full combo window

        /// <summary>
        /// Static, so it is shared by every boss instance; it is null-checked before being invoked
        /// in BossDeadState.OnEnter, so having no subscribers is fine.
        /// </summary>
        public static BossDeadEvent bossDeadEventHandlers;

        /// <summary>
        /// Raised at the end of Start, after the boss has been added to GameController.bosses, so
        /// listeners already find it there.
        /// </summary>
        public static BossSpawnEvent globalBossSpawnEventHandlers;

        public static BossComboEvent bossComboEventHandlers;

        /// <summary>
        /// Base of the boss HP override; with DiffHealthInc the HP becomes 1500 + 125 × difficulty,
        /// e.g. 1750 at difficulty 2.
        /// </summary>
        private const int BaseHealthValue = 1500;

        private const int DiffHealthInc = 125;

        /// <summary>
        /// Passed to the health bar in InitComponents, so a subclass must set it before
        /// base.InitComponents runs or the bar gets an empty name.
        /// </summary>
        protected string bossDisplayName = string.Empty;
        public string BossDisplayName { get { return bossDisplayName; } }

        /// <summary>
        /// Holds one GenericPool per item type, keyed by typeof(T); filled by CreateBossPool and
        /// read by GetBossPool and GetBossPoolItem.
        /// </summary>
        protected GenericTypeKeyDict bossPoolDict = new GenericTypeKeyDict();

        /// <summary>
        /// Lower bound for attackIndexCurrentMax; Start adds the difficulty to it and clamps the
        /// result to attackIndexAbsMax.
        /// </summary>
        [HideInInspector]
        public int attackIndexMin = 3;

        [HideInInspector]
        public int attackIndexAbsMax = 5;

        /// <summary>
        /// Root of a separate GameObject made in CreateBossObjects rather than a child of the boss;
        /// pools, effects and skill spawns are parented here, and BossDeadState destroys it.
        /// </summary>
        [HideInInspector]
        public Transform bossObjects;

        [HideInInspector]
        public Transform attackOriginTrans;

        /// <summary>
        /// Overwritten by every UpdateTargetInfo call with all targets currently in range.
        /// </summary>
        [HideInInspector]
        public List<GameObject> bossTargetList;

        [HideInInspector]
        public EnemyHealthBar healthBar;

        [HideInInspector]
        public OverdriveEffects overdriveEffects;

        [HideInInspector]
        public Vector2 stageCenter;

        /// <summary>
        /// The outer index is the pattern chosen by BossReadyState; the inner list is the sequence
        /// of skill states run in order, indexed by attackIndex.
        /// </summary>
        [HideInInspector]
        public List<List<BossSkillState>> attackPatternList;

        /// <summary>
        /// Divisor for the modulo in GetAttackPatternIndex when picking the next pattern.
        /// </summary>
        [HideInInspector]
        public int attackPatternCount;

        [HideInInspector]
        public int attackPatternIndex;

        /// <summary>
        /// Position within the current pattern; it is set to -1 before a pattern starts, so the
        /// first TransitionToNextState increments it to 0.
        /// </summary>
        [HideInInspector]
        public int attackIndex;

        /// <summary>
        /// Number of attacks run per pattern; with the defaults, difficulty 0 gives 3, difficulty 1
        /// gives 4, and difficulty 3 would give 6 but is clamped to 5.
        /// </summary>
        [HideInInspector]
        public int attackIndexCurrentMax;

        public bool transitionToIntro = true;

        private static SyncedNumVarStat _baseHurtDurationMultiplier;

        /// <summary>
        /// Created lazily with value 1.0 and shared by all bosses; SetHurtVars multiplies the base
        /// stun time by its current value.
        /// </summary>
        public static SyncedNumVarStat BaseHurtDurationMultiplier
        {
            get
            {
                if (_baseHurtDurationMultiplier == null)
                {
                    _baseHurtDurationMultiplier = new SyncedNumVarStat(1.0f);
                }
                return _baseHurtDurationMultiplier;
            }
        }

        public BossHurtState bossHurtState;

        public BossReadyState bossReadyState;

        /// <summary>
        /// Health fraction below which Ready forces the ultimate pattern, provided no ultimate has
        /// run yet.
        /// </summary>
        protected float forceUltHealthPercentage = 0.6f;

        /// <summary>
        /// When true, InitComponents overrides max HP with the difficulty-scaled boss value.
        /// </summary>
        protected bool applyHealthModifier = true;

        protected bool useUltimate;

        /// <summary>
        /// Set when an ultimate actually runs; it stops the low-health fallback in Ready from
        /// forcing another one.
        /// </summary>
        protected bool ultUsed;

        protected BossUltimateState bossUltimateState;

        /// <summary>
        /// Pattern index Ready returns when the ultimate is due; it defaults to 0, the only case in
        /// which TransitionToNextState swaps in the ultimate state.
        /// </summary>
        protected int bossUltimateAttackPatternIndex;

        /// <summary>
        /// Carried between chained skill states so that a following skill can continue an active
        /// power-up effect; it is cleared when a skill exits to idle, hurt or dead.
        /// </summary>
        protected bool powerUpEffectActive;

        public Transform leftArmTrans, rightArmTrans;

        /// <summary>
        /// A single modifier object is applied to both the ignore-hurt and the ignore-knockback
        /// stats, so repeated toggles modify the same mod instead of stacking new ones.
        /// </summary>
        protected BoolVarStatMod bossIgnoreMod = new BoolVarStatMod("BossIgnoreMod", true);

        /*===============================================================================*/

        public override void InitComponents()
        {
            // Order matters: the base call prepares health and the other components used below,
            // and the object container must exist before the overdrive effects are parented to it.
            base.InitComponents();
            attackOriginTrans = transform.Find("AttackOrigin");

            CreateBossObjects();

            if (applyHealthModifier)
            {
                // Override mod at priority 10 replaces max HP; difficulty 3, for example, gives
                // 1500 + 375 = 1875.
                health.healthStat.AddMod(new NumVarStatMod("BossHP", BaseHealthValue + (DiffHealthInc * GameController.CurrentDifficulty), 10, VarStatModType.Override));
            }

            // The bar starts hidden; BossIntroState.OnEnter fades it in.
            healthBar = Globals.ChaosInst<EnemyHealthBar>(EnemyHealthBar.Prefab);
            healthBar.Claim(this);
            healthBar.gameObject.SetActive(false);
            healthBar.SetName(bossDisplayName);

            // Bosses start out ignoring hurt and knockback; only BossIdleState turns damage
            // reactions back on.
            AllowHurtState(false);

            rightArmTrans = transform.Find("RightArm");
            leftArmTrans = transform.Find("LeftArm");
        }

        /*===============================================================================*/

        public virtual void CreateBossObjects()
        {
            // Created by name outside the boss hierarchy, so its children do not inherit the boss
            // transform; SetFollowTransform keeps the overdrive effects tracking the boss instead.
            bossObjects = new GameObject("SpawnedBossObjects").transform;
            overdriveEffects = Globals.ChaosInst<OverdriveEffects>(OverdriveEffects.Prefab, bossObjects);
            overdriveEffects.SetFollowTransform(transform);
        }

        /*===============================================================================*/

        public override void Start()
        {
            base.Start();
            // Registers the boss globally before the spawn event fires, and restricts targeting to
            // players.
            GameController.bosses.Add(gameObject);
            targetGroup = GameController.players;
            onlyTargetPlayers = true;

            chestLootTableID = "TreasureChestBoss";
            // Zero layer mask; UpdateTargetInfo passes it only when line of sight is requested.
            lineOfSightLayerMask = 0;

            // At difficulty 1, for example, this is Clamp(4, 3, 5) = 4 attacks per pattern.
            attackIndexCurrentMax = Mathf.Clamp(CurrentDifficulty + attackIndexMin, attackIndexMin, attackIndexAbsMax);
            // Override mod at priority 10 sets the boss knockback modifier to 0.25.
            health.knockbackModifierStat.AddMod(new NumVarStatMod("BossKnockback", 0.25f, 10, VarStatModType.Override, false));

            if (globalBossSpawnEventHandlers != null)
            {
                globalBossSpawnEventHandlers(this);
            }
        }

        /*===============================================================================*/

        #region TARGETTING

        public override TargetInfo UpdateTargetInfo(float rangeOverride = -1, bool reqLOS = false)
        {
            // A non-positive rangeOverride falls back to CurrentAlertRadius, and the layer mask is
            // used only when reqLOS is set.
            bossTargetList = Entity.GetAllTargetsInRange(targetGroup, transform.position, rangeOverride > 0 ? rangeOverride : CurrentAlertRadius, onlyTargetPlayers, null, gameObject, reqLOS, reqLOS ? lineOfSightLayerMask : 0);

            if (bossTargetList.Count > 0)
            {
                // Chooses a random target in range, not the nearest one, yet stores it in
                // closestTargetInfo because every state reads the target from there.
                int index = UnityEngine.Random.Range(0, bossTargetList.Count);
                return (closestTargetInfo = Entity.GetTargetInfoFromObject(bossTargetList[index],
                    Vector2.Distance(transform.position, bossTargetList[index].transform.position)));
            }
            // With no targets, closestTargetInfo keeps its previous value, so callers check this
            // return value rather than the field.
            return null;
        }

        /*===============================================================================*/

        public virtual void TransitionToNextState()
        {
            // Advances through the current pattern; the pattern ends and the machine falls back to
            // its default state once the index reaches attackIndexCurrentMax or no target is in
            // range.
            attackIndex++;

            if (attackIndex >= 0 && attackIndex < attackIndexCurrentMax && UpdateTargetInfo() != null)
            {
                switch (attackPatternIndex)
                {
                    case 0:
                        {
                            // Only in pattern 0 is the final slot replaced by the ultimate once
                            // its cooldown is over; e.g. with attackIndexCurrentMax 4 that slot is
                            // attackIndex 3. queueUltimate tells BossUltimateState.OnEnter that
                            // this entry is a real ultimate.
                            if (attackIndex == (attackIndexCurrentMax - 1) && bossUltimateState != null && bossUltimateState.UltIsReady)
                            {
                                bossUltimateState.queueUltimate = true;
                                fsm.ChangeState(bossUltimateState.name);
                                return;
                            }
                            break;
                        }
                }

                fsm.ChangeState(attackPatternList[attackPatternIndex][attackIndex].name);
            }
            else
            {
                fsm.ChangeState(fsm.defaultStateName);
            }
        }

        #endregion

        #region CONDITION SETTERS

        /*===============================================================================*/

        public virtual void AllowHurtState(bool status)
        {
            // The null check covers calls made before health exists, since InitComponents and the
            // hurt state's Reset both call this.
            if (health == null)
            {
                return;
            }

            // Hurt and knockback are enabled together, because both ignore stats take the inverse
            // of status.
            health.ignoreHurtVarStat.Modify(bossIgnoreMod, !status);
            health.ignoreKnockbackVarStat.Modify(bossIgnoreMod, !status);

            // Red flashing and turning toward the hit are wanted only while the boss can be hurt.
            health.flashRedOnHit = status;
            health.faceHurtDirection = status;
        }

        /*===============================================================================*/

        public virtual void AllowKnockback(bool status)
        {
            // Touches the same shared mod as AllowHurtState, so a later AllowHurtState call
            // overrides what is set here.
            health.ignoreKnockbackVarStat.Modify(bossIgnoreMod, !status);
        }

        /*===============================================================================*/

        public virtual void SetInvulnerable(bool status)
        {
            if (health != null)
            {
                health.invulnerable = status;
            }
        }

        /*===============================================================================*/

        public virtual void OverdriveBurst(int count = 80)
        {
            // Default burst size is 80; the hurt state passes 200 when a stun is broken early.
            overdriveEffects.Burst(count);
        }

        /*===============================================================================*/

        public virtual void CreateBossPool<T>(GameObject givenPrefab, int givenCount) where T : class
        {
            // Keyed by the item type T, with pooled objects parented under bossObjects, so they
            // are destroyed along with the container when the boss dies.
            bossPoolDict.Add<GenericPool<T>>(typeof(T), new GenericPool<T>(givenPrefab, givenCount, bossObjects));
        }

        /*===============================================================================*/

        public virtual GenericPool<T> GetBossPool<T>(System.Type givenType) where T : class
        {
            return bossPoolDict.GetValue<GenericPool<T>>(givenType);
        }

        /*===============================================================================*/

        public virtual T GetBossPoolItem<T>() where T : class
        {
            // Returns null once the container is gone, as it is after death, or when no pool was
            // created for T, so callers must handle null.
            return bossObjects == null ? null : (bossPoolDict.ContainsKey(typeof (T)) ? bossPoolDict.GetValue<GenericPool<T>>(typeof (T)).GetItem() : null);
        }

        /*===============================================================================*/

        public virtual void ExitIntro()
        {

        }

        /*===============================================================================*/

        public FireWall CreateFireTrail(int givenCount, float givenRate)
        {
            // Parented under bossObjects so the trail is removed with the boss; givenCount sets
            // both the wave pool size and the maximum wave count.
            FireWall newWall = Globals.ChaosInst<FireWall>(FireWall.Prefab, bossObjects, transform.position);
            newWall.SetSkillData(skillCategory, "FireBossFireTrail", -1);
            newWall.wavePoolSize = givenCount;
            newWall.maxWaveCount = givenCount;
            newWall.spawnRate = givenRate;
            newWall.destroyDelay = 0.125f;
            // Waves spawn from the boss transform, so the trail follows the boss as it moves.
            newWall.spawnTransform = transform;
            return newWall;
        }

        /*===============================================================================*/

        public void PlayFireEffect(Vector2 givenPosition)
        {
            // Spawns an explosion, one burn-mark particle with a start-lifetime override, and a
            // camera shake at the given point.
            FireExplosion.SpawnExplosion((Vector3)givenPosition);
            PoolManager.GetPoolItem<ParticleEffect>("BurnMarkMedEmitter").Emit(1, (Vector3)givenPosition, ParticleEffectOverrides.StartLifeTimeOne);
            CameraController.ShakeCamera(0.5f);
        }

        #endregion

        #region BOSS INTRO STATE

        /*===============================================================================*/

        public class BossIntroState : State<Boss>
        {
            /*===============================================================================*/
            public BossIntroState(string newName, FSM newFSM, Boss newEnt) : base(newName, newFSM, newEnt)
            {
            }

            public override void OnEnter()
            {
                // Reveals the health bar that InitComponents created hidden.
                parent.healthBar.FadeIn();
            }

            public override void OnExit()
            {
                if (parent.bossUltimateState != null)
                {
                    // Setting this to false starts the ultimate cooldown, so no ultimate is due
                    // until UltCDTime has passed after the intro.
                    parent.bossUltimateState.UltIsReady = false;
                }
            }
        }

        #endregion

        #region BOSS IDLE STATE

        /* BossIdleState
        /*===============================================================================*/
        public class BossIdleState : IdleState
        {
            public Boss parent;
            /// <summary>
            /// Stays at -1 until the first OnEnter starts a stopwatch.
            /// </summary>
            public int idleStopwatchID = -1;
            public float minTime = 1.45f;
            public float maxTime = 2.0f;

            /*===============================================================================*/

            public BossIdleState(string newName, FSM newFSM, Boss newEnt) : base(newName, newFSM, newEnt)
            {
                parent = newEnt;
            }

            /*===============================================================================*/

            public override void OnEnter()
            {
                base.OnEnter();
                // Idle time shrinks from maxTime to minTime as DifficultyValue goes from 0 to 1;
                // it is scaled by the global cooldown multiplier and floored at 0.5 s.
                // DifficultyValue 0.5 with multiplier 1 gives 1.725 s.
                idleStopwatchID = ChaosStopwatch.Begin(Mathf.Max(0.5f, Mathf.Lerp(maxTime, minTime, parent.DifficultyValue) * SkillState.CooldownMultiStat.CurrentValue));
                // The idle window is the stretch in which this class re-enables hurt and
                // knockback.
                parent.AllowHurtState(true);
            }

            /*===============================================================================*/

            public override void Update()
            {
                // When time is up but there is no target, the state stays and retries every frame,
                // leaving the boss vulnerable meanwhile.
                if (ChaosStopwatch.Check(idleStopwatchID))
                {
                    if (parent.UpdateTargetInfo() == null || parent.closestTargetInfo.entity == null)
                    {
                        return;
                    }

                    // Damage reactions are switched off again before the Ready telegraph starts.
                    parent.AllowHurtState(false);
                    fsm.ChangeState(parent.bossReadyState.name, false);
                }
            }
        }

        #endregion

        #region BOSS READY STATE

        /*===============================================================================*/
        public class BossReadyState : BossSkillState
        {
            public Boss parent;
            protected bool flairPlayed;
            protected bool flairEndPlayed;
            protected bool idlePlayed;
            protected string idleAnimName;
            /// <summary>
            /// Fraction of the exit stopwatch after which the idle animation replaces the ready
            /// pose.
            /// </summary>
            protected float idleNormalizedTime = 0.33f;
            protected float endFlairNormalizedTime = 0.85f;

            /*===============================================================================*/

            public BossReadyState(string newName, FSM newFSM, Boss newEnt) : base(newName, newFSM, newEnt)
            {
                parent = newEnt;
                // Ready is only a telegraph, so BossSkillState.OnEnter skips the power-up effect
                // for it.
                disablePowerUpEffect = true;
                castingAnimName = "Ready";
                // Uses the default state's name as an animation name, so the animator needs a clip
                // with exactly that name.
                idleAnimName = parent.fsm.defaultStateName;
            }

            /*===============================================================================*/

            public override void OnEnter()
            {
                base.OnEnter();
                flairPlayed = false;
                flairEndPlayed = false;
                idlePlayed = false;
                parent.anim.Play(castingAnimName, -1, 0);
                // Ready lasts twice a normal skill exit, split into one third windup and two
                // thirds exit; StdExitTime 0.5 gives 1.0 s in total, about 0.33 s of windup and
                // 0.67 s of exit.
                exitTime = StdExitTime * 2f;

                float windupTime = exitTime * 0.33f;
                exitTime = exitTime - windupTime;
                windupStopwatchID = ChaosStopwatch.Begin(windupTime);
            }

            /*===============================================================================*/

            public override void WindupUpdate()
            {
                // Restarting the clip at time 0 every frame holds the first frame of the ready
                // pose throughout the windup.
                parent.anim.Play(castingAnimName, -1, 0);
            }

            /*===============================================================================*/

            public override void ExecuteSkill()
            {
                base.ExecuteSkill();

                // ExecuteSkill may run more than once per entry, so the flag limits the flair to
                // one play.
                if (!flairPlayed)
                {
                    PlayFlair();
                    flairPlayed = true;
                }
            }

            /*===============================================================================*/

            public override void Update()
            {
                base.Update();

                // Runs only during the exit phase; timePercentage is the elapsed fraction of the
                // exit stopwatch.
                if (!flairEndPlayed && exitQueued)
                {
                    float timePercentage = ChaosStopwatch.GetTimePercentage(exitStopwatchID);

                    if (!idlePlayed && timePercentage > idleNormalizedTime)
                    {
                        parent.anim.Play(idleAnimName, -1, 0);
                        idlePlayed = true;
                    }

                    // The end flair fires once at 85% of the exit time; PlayEndFlair is empty here
                    // and left to subclasses.
                    if (timePercentage >= 0.85f)
                    {
                        PlayEndFlair();
                        flairEndPlayed = true;
                    }
                }
            }

            /*===============================================================================*/

            public virtual void PlayFlair()
            {
                // Jumps to the middle of the ready clip, shakes the camera and emits a circle of
                // 70 dust particles at the boss.
                parent.anim.Play(castingAnimName, -1, 0.5f);
                CameraController.ShakeCamera();
                PoolManager.GetPoolItem<DustEmitter>().EmitCircle(70, 0.5f, -1, -1, parent.transform.position);
            }

            /*===============================================================================*/

            public virtual void PlayEndFlair()
            {
            }

            /*===============================================================================*/

            public override void ExitTransition()
            {
                // Instead of returning to idle, the end of Ready launches an attack pattern.
                StartAttackPattern();
            }

            /*===============================================================================*/

            public virtual void StartAttackPattern()
            {
                parent.attackPatternIndex = GetAttackPatternIndex();
                // Set to -1 so that the increment in TransitionToNextState starts the pattern at
                // index 0.
                parent.attackIndex = -1;
                parent.TransitionToNextState();
            }

            /*===============================================================================*/

            public virtual int GetAttackPatternIndex()
            {
                // A ready ultimate wins first; otherwise, the first time health drops below
                // forceUltHealthPercentage, the cooldown is ended early and the ultimate pattern
                // is forced.
                if (parent.bossUltimateState != null)
                {
                    if (parent.bossUltimateState.UltIsReady)
                    {
                        return parent.bossUltimateAttackPatternIndex;
                    }
                    if (!parent.ultUsed && parent.health.HealthPercentage < parent.forceUltHealthPercentage)
                    {
                        parent.bossUltimateState.UltIsReady = true;
                        return parent.bossUltimateAttackPatternIndex;
                    }
                }

                // Adding 1 to count-1 means the same pattern never runs twice in a row when there
                // are several; with count 4 and current 2 the result is 3, 0 or 1. With count 1,
                // Random.Range(1, 1) returns 1 and the result stays 0.
                return (parent.attackPatternIndex + UnityEngine.Random.Range(1, parent.attackPatternCount)) % parent.attackPatternCount;
            }
        }

        #endregion

        #region BOSS HURT STATE

        /*===============================================================================*/
        public class BossHurtState : EnemyHurtState
        {
            public Boss parent;
            public string animName = "Hurt";
            /// <summary>
            /// Filled in lazily by SetHurtVars on the first hurt entry, not in the constructor.
            /// </summary>
            public float baseHurtDuration;
            public float maxHurtDuration;
            public int hurtStopwatchID;
            /// <summary>
            /// Makes SetHurtVars run once, so difficulty and the multiplier are read at the first
            /// hurt entry rather than on every hit.
            /// </summary>
            protected bool varsSet;
            /// <summary>
            /// Scales the time each extra hit adds in HandleDurationIncrease.
            /// </summary>
            public float durationIncreaseMultiplier = 1f;
            public AttackInfo lastAttackInfo;
            /// <summary>
            /// Counts the non-status hits of the current combo; Reset clears it.
            /// </summary>
            public int hitCounter;
            public float stunOverrideValue = 2f;
            public float maxDmgMultiplier = 0.5f;
            public float hitToDmgRatio = 0.02f;
            public int minComboCount = 5;
            /// <summary>
            /// How far health may fall within one combo before the stun is cut short.
            /// </summary>
            private float maxHealthDiff = 0.3f;
            private float recoveryHealthPercentage;

            /*===============================================================================*/

            public BossHurtState(string newName, FSM newFSM, Boss newEnt) : base(newName, newFSM, newEnt)
            {
                parent = newEnt;
                // Reset also leaves the boss with hurt and knockback disabled from construction
                // onward.
                Reset();
            }

            /*===============================================================================*/

            public virtual void SetHurtVars()
            {
                // Runs from 0.9 s at DifficultyValue 0 to 0.7 s at 1, times the shared multiplier,
                // floored at 0.5 s; the cap is double the base, so a 0.9 s base gives 1.8 s.
                baseHurtDuration = Mathf.Max(0.5f, Mathf.Lerp(0.9f, 0.7f, parent.DifficultyValue) * BaseHurtDurationMultiplier.CurrentValue);
                maxHurtDuration = baseHurtDuration * 2;
            }

            /*===============================================================================*/

            public override void OnEnter()
            {
                if (!varsSet)
                {
                    varsSet = true;
                    SetHurtVars();
                }

                if (animName != string.Empty)
                {
                    parent.anim.Play(animName);
                }

                PlayHurtAudio();
                lastAttackInfo = parent.health.lastAttack;

                // A fresh entry from another state starts a new combo and records a health floor,
                // e.g. a combo begun at 0.8 health gets a floor of 0.5. A re-entry from Hurt
                // either breaks the stun, once health has sunk below that floor, or extends it.
                if (fsm.previousStateName != this.name)
                {
                    HandleDurationIncrease(true);
                    recoveryHealthPercentage = parent.health.HealthPercentage - maxHealthDiff;
                }
                else if (parent.health.HealthPercentage < recoveryHealthPercentage)
                {
                    // UltIsReady's setter uses Stop to mark a cooldown as done, so the next Update
                    // check here sees the stun as over and leaves; the 200-particle burst marks
                    // the break.
                    ChaosStopwatch.Stop(hurtStopwatchID);
                    parent.OverdriveBurst(200);
                }
                else
                {
                    HandleDurationIncrease();
                }

                HandleStunEffect();

                if (parent.health != null)
                {
                    parent.ApplyKnockback(lastAttackInfo);
                }

                // While the count is at least minComboCount, every hit shows a running combo
                // notice, except in boss rush mode.
                if (!Level.isBossRushMode && hitCounter >= minComboCount)
                {
                    GameUI.BroadcastNoticeMessage(hitCounter + TextManager.GetUIText("bossRoom-comboCounter"), 3);
                }
            }

            /*===============================================================================*/

            public override void Update()
            {
                // Each restart in HandleDurationIncrease moves this end time, so repeated hits
                // keep the boss in this state.
                exitHurtState = ChaosStopwatch.Check(hurtStopwatchID);

                if (exitHurtState)
                {
                    // The final combo announcement and the combo event fire once, when the stun
                    // ends.
                    if (hitCounter >= minComboCount)
                    {
                        GameController.stageTitleUI.AnnounceCombo(hitCounter);

                        if (bossComboEventHandlers != null)
                        {
                            bossComboEventHandlers(parent, hitCounter);
                        }
                    }

                    if (hitCounter >= 50)
                    {
                        AchievementManager.UnlockAchievement(Achievement.HitSpellCombo);
                    }

                    ExitTransition();
                }
            }

            /*===============================================================================*/

            public override void OnExit()
            {
                // Moving into another Hurt state keeps the combo going; any other next state
                // clears the counter, disables hurt again and stops the stun effect.
                if (!parent.fsm.nextStateName.Contains("Hurt"))
                {
                    Reset();
                }
            }

            /*===============================================================================*/

            public override void ExitTransition()
            {
                // After a stun the boss goes straight to Ready, which then picks a new pattern.
                fsm.ChangeState(parent.bossReadyState.name);
            }

            /*===============================================================================*/

            public virtual void Reset(bool playStunRecoveryFX = true)
            {
                hitCounter = 0;
                parent.AllowHurtState(false);

                if (stunEffect != null)
                {
                    // Stop receives true only when the next state is a fall state and not a dead
                    // state.
                    stunEffect.Stop(!fsm.nextStateName.Contains("Dead") && fsm.nextStateName.Contains("Fall"));
                    stunEffect = null;
                }
            }

            /*===============================================================================*/

            public virtual void HandleDurationIncrease(bool first = false)
            {
                if (first)
                {
                    // The first hit restarts the count and gives the base duration.
                    hitCounter = 1;
                    hurtStopwatchID = ChaosStopwatch.Begin(baseHurtDuration);
                }
                else
                {
                    // Status-effect ticks still extend the stun but do not raise the combo count.
                    if (lastAttackInfo != null && !lastAttackInfo.isStatusEffect)
                    {
                        hitCounter++;
                    }

                    // Each extra hit adds baseHurtDuration/hitCounter to the remaining time,
                    // capped at maxHurtDuration, so later hits add less. With base 0.9 and cap
                    // 1.8, hit 2 adds 0.45 and hit 3 adds 0.3.
                    hurtStopwatchID = ChaosStopwatch.Begin(Mathf.Min(maxHurtDuration, (durationIncreaseMultiplier * baseHurtDuration) / hitCounter + ChaosStopwatch.GetRemainingTime(hurtStopwatchID)));
                }
            }

            /*===============================================================================*/

            public virtual void HandleStunEffect()
            {
                if (stunEffect == null)
                {
                    // The pooled effect sits 3.25 units above the boss and is bound to the stun
                    // stopwatch; because every extension begins a new stopwatch, later hits
                    // re-bind the existing effect to the new ID.
                    stunEffect = PoolManager.GetPoolItem<StunEffect>();
                    stunEffect.fullStunOverride = stunOverrideValue;
                    stunEffect.Play(hurtStopwatchID, parent.transform, Vector3.up * 3.25f);
                }
                else
                {
                    stunEffect.Readjust(-1, hurtStopwatchID);
                }
            }
        }

        #endregion

        #region BOSS DEAD STATE

        /*===============================================================================*/
        public class BossDeadState : EnemyDeadState
        {
            public Boss parent;

            /*===============================================================================*/

            public BossDeadState(string newName, FSM newFSM, Boss newEnt) : base(newName, newFSM, newEnt)
            {
                parent = newEnt;
                // Loot spawns four units below the boss's origin point.
                lootSpawnLocation = parent.myOrigin + Vector3.down * 4;
            }

            /*===============================================================================*/

            public override void OnEnter()
            {
                base.OnEnter();
                // Outline colours are cleared and movement stopped before death listeners are
                // notified.
                parent.SetOutlineColor(Color.clear, Color.clear);
                parent.movement.EndMovement();

                if (bossDeadEventHandlers != null)
                {
                    bossDeadEventHandlers(parent);
                }

                TimeScaleController.StandardFreezeIntoEaseOutTimeScale();

                // destroy boss objects
                if (parent.bossObjects != null)
                {
                    // Destroys every pool item, effect and skill spawn parented under bossObjects;
                    // after this GetBossPoolItem returns null.
                    Destroy(parent.bossObjects.gameObject);
                }
            }

            /*===============================================================================*/

            public override void Update()
            {

            }
        }

        #endregion

        #region BOSS ULTIMATE STATE

        /*===============================================================================*/
        public class BossUltimateState : BossSkillState
        {
            /// <summary>
            /// Set by TransitionToNextState when this state takes the last slot of pattern 0, and
            /// consumed in OnEnter.
            /// </summary>
            public bool queueUltimate;
            /// <summary>
            /// True only while an entry triggered through queueUltimate is running; entering as an
            /// ordinary pattern skill leaves it false.
            /// </summary>
            public bool isUltimate;
            public int ultCooldownStopwatchID;
            public Boss parent;

            /*===============================================================================*/

            public BossUltimateState(string newName, FSM newFSM, Boss newEnt) : base(newName, newFSM, newEnt)
            {
                parent = newEnt;
            }

            /*===============================================================================*/

            public virtual float UltCDTime
            {
                get
                {
                    // The cooldown falls from 30 s to 20 s as DifficultyValue rises, e.g. 25 s at
                    // 0.5.
                    return Mathf.Lerp(30f, 20f, parent.DifficultyValue);
                }
            }

            /*===============================================================================*/

            public virtual bool UltIsReady
            {
                get
                {
                    // Ready once the cooldown stopwatch has run out.
                    return ChaosStopwatch.Check(ultCooldownStopwatchID);
                }
                set
                {
                    // Assigning true ends the cooldown at once; assigning false starts a new full
                    // cooldown.
                    if (value)
                    {
                        ChaosStopwatch.Stop(ultCooldownStopwatchID);
                    }
                    else
                    {
                        ultCooldownStopwatchID = ChaosStopwatch.Begin(UltCDTime);
                    }
                }
            }

            /*===============================================================================*/

            public override void OnEnter()
            {
                base.OnEnter();

                if (queueUltimate)
                {
                    // Marks the ultimate as used, so Ready's low-health fallback cannot force
                    // another one, and plays the default overdrive burst.
                    queueUltimate = false;
                    isUltimate = true;
                    parent.ultUsed = true;
                    parent.OverdriveBurst();
                }
            }

            /*===============================================================================*/

            public override void OnExit()
            {
                base.OnExit();

                // Only a real ultimate restarts the cooldown on exit.
                if (isUltimate)
                {
                    isUltimate = false;
                    UltIsReady = false;
                }
            }
        }

    #endregion

        #region BOSS SKILL STATE

        /* BossSkillState
        /*===============================================================================*/
        public class BossSkillState : SkillState
        {
            public Boss parent;

            /*===============================================================================*/

            public BossSkillState(string newName, FSM newFSM, Boss newEnt) : base(newName, newFSM, newEnt)
            {
                parent = newEnt;
                // Boss skills use the armour cast colour as their spell cast colour.
                spellCastColor = armorCastColor;
            }

            /*===============================================================================*/

            public override float StdWindupTime
            {
                get
                {
                    // Runs from 0.5 s at difficulty value 0 to 0.375 s at 1, times the shared
                    // windup multiplier; StdExitTime uses the same curve with the exit multiplier.
                    return Mathf.Lerp(0.5f, 0.375f, currentDiffValue) * WindupMultiStat.CurrentValue;
                }
            }

            /*===============================================================================*/

            public override float StdExitTime
            {
                get
                {
                    return Mathf.Lerp(0.5f, 0.375f, currentDiffValue) * ExitMultiStat.CurrentValue;
                }
            }

            /*===============================================================================*/

            public override void OnEnter()
            {
                // Difficulty and the legendary flag are copied on every entry so that the timing
                // properties use current values.
                currentDiffValue = parent.DifficultyValue;
                isLegendary = parent.IsLegendary;

                // Picks a random target in range and faces it before the aim direction is
                // computed.
                parent.UpdateTargetInfo();
                if (parent.closestTargetInfo != null)
                {
                    parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections);
                }
                UpdateTargetVector();

                if (usePowerUpEffect && !disablePowerUpEffect)
                {
                    // The boss-level flag lets a skill that follows one with an active effect
                    // carry that effect on; it is then set for the next skill.
                    ActivatePowerUpEffect(spellCastColor, armorCastColor2, parent.powerUpEffectActive);
                    parent.powerUpEffectActive = true;
                }

                windupComplete = false;
                // Clears the per-entry phase flags so that windup and exit run again.
                exitQueued = false;
            }

            /*===============================================================================*/

            public override void OnExit()
            {
                if (usePowerUpEffect)
                {
                    // The full power-up effect ends only when leaving the pattern for idle, hurt
                    // or dead; between chained skills only this state's effect object is
                    // deactivated.
                    if (parent.fsm.nextStateName.Contains("Idle") || parent.fsm.nextStateName.Contains("Hurt") || parent.fsm.nextStateName.Contains("Dead"))
                    {
                        DeactivatePowerUpEffect(false);
                        parent.powerUpEffectActive = false;
                    }

                    if (powerUpEffect != null)
                    {
                        powerUpEffect.Deactivate();
                    }
                }
            }

            /*===============================================================================*/

            public override void ExitTransition()
            {
                // Chains to the next skill in the pattern, or ends the pattern.
                parent.TransitionToNextState();
            }

            /*===============================================================================*/

            public override T ChaosInst<T>(GameObject givenPrefab, Vector2? givenPosition = null, Quaternion? givenQuaternion = null, Transform parentTransform = null)
            {
                // Spawned objects default to the boss position, no rotation and the bossObjects
                // container, so they are removed when the boss dies.
                return base.ChaosInst<T>(givenPrefab, givenPosition.HasValue ? givenPosition.Value : (Vector2)parent.transform.position, givenQuaternion.HasValue ? givenQuaternion.Value : Quaternion.identity, parentTransform ?? parent.bossObjects);
            }

            /*===============================================================================*/

            public override Vector2 UpdateTargetVector(bool updateInfo = false, bool useTransform = false)
            {
                if (updateInfo)
                {
                    parent.UpdateTargetInfo();
                }

                // With useTransform, both the target transform and its hurt-box transform must
                // exist; otherwise, or with no target, the vector becomes zero.
                if (parent.closestTargetInfo != null && (!useTransform || (parent.closestTargetInfo.transform != null && parent.closestTargetInfo.hurtBoxTransform != null)))
                {
                    targetVector = useTargetHurtBox ? (useTransform ? parent.closestTargetInfo.hurtBoxTransform.position : parent.closestTargetInfo.hurtBoxPosition) : (useTransform ? parent.closestTargetInfo.transform.position : parent.closestTargetInfo.position);
                    // Aiming at the hurt box measures from attackOriginTrans, aiming at the body
                    // measures from the boss position; the result is a unit direction.
                    targetVector = (useTargetHurtBox ? (targetVector - (Vector2) parent.attackOriginTrans.position) : (targetVector - (Vector2) parent.transform.position)).normalized;
                }
                else
                {
                    targetVector = Vector2.zero;
                }
                return targetVector;
            }
        }

        #endregion

        #region BOSS DASH SKILL STATE

        /*===============================================================================*/
        public class BossDashSkillState : BossSkillState
        {
            public float dashSpeed = 40f;
            public float dashDuration = 0.15f;
            public float dashInterval = 0.5f;
            /// <summary>
            /// Dashes per entry; each StartDash counts one.
            /// </summary>
            public int maxDashCount = 1;
            public NumVarStatMod dashSpeedMod;
            public NumVarStatMod dashDurationMod;
            public bool useRetargetting = true;
            /// <summary>
            /// When above 0, the boss keeps moving at this speed after each dash ends.
            /// </summary>
            public float endDashSpeed = 0;

            public int dashCounter;
            public bool dashStarted;
            public bool dashCompleted;
            public bool isDashing;
            public Vector2 dashVector;

            /*===============================================================================*/

            public BossDashSkillState(string newName, FSM newFSM, Boss newEnt) : base(newName, newFSM, newEnt)
            {
                // Mods are named after the state at priority 10; OnEnter refreshes their values
                // from the fields, so field changes after construction still apply.
                dashSpeedMod = new NumVarStatMod(newName, dashSpeed, 10, VarStatModType.OverrideWithMods, false);
                dashDurationMod = new NumVarStatMod(newName, dashDuration, 10, VarStatModType.OverrideWithMods, false);
            }

            /*===============================================================================*/

            public bool AllDashesCompleted
            {
                get
                {
                    // With maxDashCount 3 this becomes true after the third StartDash.
                    return dashCounter >= maxDashCount;
                }
            }

            /*===============================================================================*/

            public override void OnEnter()
            {
                base.OnEnter();
                dashSpeedMod.modValue = dashSpeed;
                // Added on entry and removed in OnExit, so the dash values apply only while this
                // state runs.
                parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
                dashDurationMod.modValue = dashDuration;
                parent.movement.dashDurationStat.AddMod(dashDurationMod);
                // Floor contact stays off for the whole state and is restored in OnExit.
                parent.ToggleFloorContact(false);
                dashCounter = 0;
                ResetReadyVars();
            }

            /*===============================================================================*/

            public override void FixedUpdate()
            {
                if (isDashing)
                {
                    // Steps the dash every physics tick until DashToTarget reports that it has
                    // finished.
                    if (parent.movement.DashToTarget(null, false, false, true))
                    {
                        isDashing = false;

                        if (endDashSpeed > 0)
                        {
                            parent.movement.MoveToMoveVector(endDashSpeed, false);
                        }
                    }
                }
            }

            /*===============================================================================*/

            public override void ExecuteSkill()
            {
                // Works as a step machine across calls: start a dash, wait while it runs, end it
                // by starting a dashInterval pause, then reset for the next dash, and run the base
                // ExecuteSkill only when all dashes are done. With maxDashCount 2, start and end
                // each happen twice.
                if (isDashing)
                {
                    return;
                }

                if (!dashStarted)
                {
                    if (StartDash())
                    {
                        dashStarted = true;
                        isDashing = true;
                    }
                }
                else if (!dashCompleted)
                {
                    dashCompleted = EndDash();
                }
                else if (!AllDashesCompleted)
                {
                    ResetReadyVars();
                }
                else
                {
                    base.ExecuteSkill();
                }
            }

            /*===============================================================================*/

            public override void OnExit()
            {
                base.OnExit();
                parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod);
                parent.movement.dashDurationStat.RemoveMod(dashDurationMod);
                parent.ToggleFloorContact();
            }

            /*===============================================================================*/

            public virtual bool StartDash()
            {
                // With retargetting on, dashVector is copied into the movement before each dash;
                // with it off, the movement keeps its existing vectors.
                if (useRetargetting)
                {
                    UpdateMovementVars();
                }

                // Faces along targetVector, the direction computed when the state was entered.
                parent.FaceTarget(parent.transform.position + (Vector3)targetVector, parent.animFacingDirections);
                dashCounter++;
                return true;
            }

            /*===============================================================================*/

            public virtual bool EndDash()
            {
                // The windup stopwatch is reused as the pause between dashes.
                windupStopwatchID = ChaosStopwatch.Begin(dashInterval);
                parent.FaceTarget(parent.transform.position + (Vector3) targetVector, parent.animFacingDirections);
                return true;
            }

            /*===============================================================================*/

            public virtual void ResetReadyVars()
            {
                isDashing = false;
                dashStarted = false;
                dashCompleted = false;
            }

            /*===============================================================================*/
            public virtual void UpdateMovementVars()
            {
                // Copies whatever dashVector currently holds; dashTimer takes the plain
                // dashDuration field, not the modded stat.
                parent.movement.moveVector = dashVector;
                parent.movement.dashVector = dashVector;
                parent.movement.dashTimer = dashDuration;
            }
        }

        #endregion
    }
