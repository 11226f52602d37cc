/*
 * Implements the base enemy behaviour: an Entity driven by a state machine that spawns from named
 * prefabs, looks for targets in its target group and uses skills that are themselves states. Spawn
 * loads all prefabs on first use, may swap in a random elemental variant, and can hand the new,
 * inactive enemy to a card object. Awake creates the skill dictionary, cooldown manager and audio
 * IDs before InitFSM, so SkillState constructors can register into them. Idle, chase, attack, hurt
 * and frozen states pass decisions back to HandleExitTransitions, which uses HandleExtraSkills to
 * enter the highest-priority ready skill in range. Skills share static windup, exit and cooldown
 * multipliers, and enemies share a static pool of surround offsets.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Rewired;
using Chaos.ArrayExtensions;
using Chaos.AnimatorExtensions;

[AddComponentMenu("Chaos/Enemies/Enemy")]
public class Enemy : Entity
{
    #region EnemyEvents
    /// <summary>
    /// Raised by AddEnemy with the enemy's GameObject after the list check; the handler is static,
    /// so subscribers hear about every enemy added this way.
    /// </summary>
    public delegate void AddEnemyEventHandler(GameObject newEnemyObj);
    public static AddEnemyEventHandler addEnemyEventHandlers;

    /// <summary>
    /// Raised at the end of Start for each enemy, after it has joined its group, taken its palette
    /// and linked with its neighbours.
    /// </summary>
    public delegate void EnemySpawnEventHandler(Enemy newEnemy);
    public static EnemySpawnEventHandler enemySpawnEventHandlers;
    #endregion

    #region EnemyProperties
    /// <summary>
    /// A skill run as an FSM state. The full constructor registers it in the owner's
    /// availableEnemySkillsDict and cooldown manager. OnEnter flags a skill in progress, starts the
    /// cooldown and aims at the closest target; Update waits on windupStopwatchID, calls
    /// ExecuteSkill, then waits on exitStopwatchID and calls ExitTransition. OnEnter here leaves
    /// windupStopwatchID as it is, so subclasses that use the windup phase begin that stopwatch
    /// themselves.
    /// </summary>
    [Serializable]
    public class SkillState : State<Enemy>
    {
        #region MemberVariables
        #region ReadOnlyVariables
        /// <summary>
        /// Used as the key in availableEnemySkillsDict and in the cooldown manager, and passed to
        /// fsm.ChangeState by Transition, so it must equal the state's name for the skill to be
        /// entered.
        /// </summary>
        public string skillID;
        /// <summary>
        /// Compared with the owner's CurrentDifficulty in BaseSkillIsReady and again in
        /// HandleExtraSkills; the skill cannot be used while the difficulty is lower.
        /// </summary>
        public int requiredDifficultyLevel;
        /// <summary>
        /// The highest value wins in HandleExtraSkills; on a tie the skill met first while
        /// enumerating availableEnemySkillsDict stays selected, because the comparison is strict.
        /// </summary>
        public int priorityLevel;

        /// <summary>
        /// Distance band, both ends inclusive, that closestTargetInfo.distance must fall in for
        /// HandleExtraSkills to consider the skill.
        /// </summary>
        public float minActivationRadius;
        public float maxActivationRadius;
        /// <summary>
        /// Scaled by CooldownMultiStat and floored at 2 seconds in the constructor; RegisterSkill
        /// passes this value to the cooldown manager, so changing the field later does not change
        /// the registered cooldown.
        /// </summary>
        public float cooldownTime;
        #endregion

        #region ReadOnlyReferences
        /// <summary>
        /// Assigned only by RegisterSkill when addToCooldowns is true; InitChargeSkillSettings
        /// writes through it and so must run after that registration.
        /// </summary>
        public Cooldown cooldownRef; // For skills without charging, set to the duration of the skill
        #endregion

        #region ReadOnlyStatics
        /// <summary>
        /// Created lazily by the properties below; being static, one set of multipliers scales
        /// every SkillState of every enemy.
        /// </summary>
        private static SyncedNumVarStat windupMultiStat;
        private static SyncedNumVarStat exitMultiStat;
        private static SyncedNumVarStat cooldownMultiStat;
        #endregion
        #endregion

        #region MemberVariables

        #region ChildrenVariables
        #region PowerUp
        // PowerUpEffect
        public string castingAnimName = string.Empty; // Cast effect will be played when this is anim is active
        public bool usePowerUpEffect = true; // Cast effect will also play audio and spawn a white flash effect
        public bool playPowerUpAudio = true; // Will also play audio
        public Color spellCastColor = Enemy.defaultCastColor;
        /// <summary>
        /// The pooled effect taken by ActivatePowerUpEffect, kept so DeactivatePowerUpEffect can
        /// deactivate that same instance.
        /// </summary>
        public PowerUpEffect powerUpEffect;
        public Transform powerUpTrans;
        /// <summary>
        /// When true, ActivatePowerUpEffect does nothing and DeactivatePowerUpEffect returns right
        /// after deactivating any held effect, leaving the outline as it is.
        /// </summary>
        public bool disablePowerUpEffect;
        #endregion

        #region AutoTracking
        #region Planned
        /// <summary>
        /// Unit direction from the owner to its target, written by UpdateTargetVector; Vector2.zero
        /// when there is no usable target.
        /// </summary>
        public Vector2 targetVector;
        public bool isLegendary;
        /// <summary>
        /// Copied from the owner's DifficultyValue on each OnEnter, so it lies in [0, 1];
        /// StdWindupTime and StdExitTime interpolate on it.
        /// </summary>
        public float currentDiffValue;
        #endregion

        public bool useTargetHurtBox = true; // Targets will be set to their hurtBox if this var is true (and a valid entity)
        public bool requireLineOfSight = true;
        #endregion

        #region Timing
        #region Unplanned
        /// <summary>
        /// A negative windupTime or exitTime means the standard time is used: ExecuteSkill handles
        /// exitTime that way, and subclasses handle windupTime.
        /// </summary>
        public int windupStopwatchID = -1; // Initial windup time for animation
        public float windupTime = -1;
        public bool windupComplete;

        /// <summary>
        /// Set once the exit stopwatch has begun; Update tests the exit stopwatch only while this
        /// is true, and OnEnter clears it.
        /// </summary>
        public bool exitQueued;
        public float exitTime = -1; // Delay after skill use to simulate recovery
        public int exitStopwatchID = -1;
        #endregion
        #endregion
        
        /// <summary>
        /// Set by RegisterSkill; the short constructor never registers, so StartCooldown does
        /// nothing for such skills.
        /// </summary>
        private bool registered;

        // Charge Related Vars
        public bool isChargeSkill;
        #endregion
        #endregion

        /// <summary>
        /// Cooldown examples with CooldownMultiStat at 1: newCD 5 gives 5, newCD 1.5 gives 2
        /// because of the floor; with the multiplier at 0.5, newCD 3 gives 1.5 and is raised to 2.
        /// newAuto decides whether the skill joins availableEnemySkillsDict; a cooldown is added
        /// either way.
        /// </summary>
        public SkillState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true)
            : base(newName, newFSM, newEnt)
        {
            skillID = newName;
            requiredDifficultyLevel = newReq;
            priorityLevel = newPriority;

            minActivationRadius = newMin;
            maxActivationRadius = newMax;
            cooldownTime = Mathf.Max(2f, newCD * CooldownMultiStat.CurrentValue);
            // RegisterSkill reads parent.availableEnemySkillsDict and parent.cooldownManager, so
            // the owner's Awake must have created both before any skill is constructed.
            RegisterSkill(newAuto);
        }

        // A skill that its owner enters by name itself (bosses, attack checks): not registered with
        // the AI's skill list or the cooldowns.
        public SkillState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
            skillID = newName;
        }

        #region StaticProperties
        /// <summary>
        /// Each multiplier starts at base value 1 on first access and is shared by all skills;
        /// ApplyGlobalMods is the way the code here changes them.
        /// </summary>
        public static SyncedNumVarStat WindupMultiStat
        {
            get
            {
                if (windupMultiStat == null)
                    windupMultiStat = new SyncedNumVarStat(1);
                return windupMultiStat;
            }
        }
        public static SyncedNumVarStat ExitMultiStat
        {
            get
            {
                if (exitMultiStat == null)
                    exitMultiStat = new SyncedNumVarStat(1);
                return exitMultiStat;
            }
        }
        public static SyncedNumVarStat CooldownMultiStat
        {
            get
            {
                if (cooldownMultiStat == null)
                    cooldownMultiStat = new SyncedNumVarStat(1);
                return cooldownMultiStat;
            }
        }

        /// <summary>
        /// Passes each non-null modifier, with givenStatus, to the matching shared multiplier's
        /// Modify. Windup and exit changes show up at the next read of StdWindupTime or
        /// StdExitTime, but a cooldown change only reaches skills constructed afterwards, because
        /// cooldownTime is computed once in the constructor.
        /// </summary>
        public static void ApplyGlobalMods(NumVarStatMod givenCD = null, NumVarStatMod givenWindup = null, NumVarStatMod givenExit = null, bool givenStatus = true)
        {
            if (givenCD != null)
                CooldownMultiStat.Modify(givenCD, givenStatus);
            if (givenWindup != null)
                WindupMultiStat.Modify(givenWindup, givenStatus);
            if (givenExit != null)
                ExitMultiStat.Modify(givenExit, givenStatus);
        }

        /// <summary>
        /// Values with the multiplier at 1: difficulty 0 gives DifficultyValue 0 and 0.5 s,
        /// difficulty 1 gives 0.5 and 0.425 s, difficulty 2 or more gives 1 and 0.35 s. It uses
        /// currentDiffValue from the last OnEnter, so before the first entry it reads as difficulty
        /// 0.
        /// </summary>
        public virtual float StdWindupTime
        {
            get
            {
                return Mathf.Lerp(0.5f, 0.35f, currentDiffValue) * WindupMultiStat.CurrentValue; // [0.35, 0.5]
            }
        }
        /// <summary>
        /// Same interpolation for recovery: 0.75 s at difficulty 0, 0.625 s at difficulty 1, 0.5 s
        /// from difficulty 2, before the exit multiplier.
        /// </summary>
        public virtual float StdExitTime
        {
            get
            {
                return Mathf.Lerp(0.75f, 0.5f, currentDiffValue) * ExitMultiStat.CurrentValue; // [0.5, 0.75]
            }
        }

        /// <summary>
        /// Base Update considers the windup finished only once windupComplete is set, which base
        /// ExecuteSkill does; an override can end the windup on other conditions.
        /// </summary>
        public virtual bool WindupCheck
        {
            get
            {
                return windupComplete;
            }
        }
        #endregion

        /// <summary>
        /// Adds or removes the skill in the owner's AI dictionary under skillID, where a second
        /// skill with the same ID replaces the first. With addToCooldowns, a cooldown is added
        /// under the same key and then read back into cooldownRef, so cooldownRef refers to
        /// whatever object the manager stores for skillID. Passing makeAvailableToAI false takes
        /// the skill out of HandleExtraSkills' candidates.
        /// </summary>
        public void RegisterSkill(bool makeAvailableToAI = true, bool addToCooldowns = true)
        {
            // Make skill available once ready (if boss will call a skill according to a special set of requirements)
            if (makeAvailableToAI)
            {
                // ADD
                parent.availableEnemySkillsDict[skillID] = this;
            }
            else
            {
                // REMOVE
                parent.availableEnemySkillsDict.Remove(skillID);
            }

            // Set cooldown
            if (addToCooldowns)
            {
                parent.cooldownManager.Add(skillID, cooldownTime);
                cooldownRef = parent.cooldownManager.cooldowns[skillID]; // For skills without charging, set to the duration of the skill
            }
            // isChargeSkill must be initialized separately if this value is false and addToCooldowns is true
            // (It starts off as false and not initializing charges may lead to glitches)

            registered = true;
        }
        /// <summary>
        /// Turns the registered cooldown into a charge cooldown with full charges, so it requires
        /// RegisterSkill with addToCooldowns true beforehand. The cooldownTime parameter hides the
        /// field: only cooldownRef.MaxTime changes, while the field keeps the constructor's value,
        /// which StartCooldown still tests for being above 0.
        /// </summary>
        public void InitChargeSkillSettings(int maxCharges, float cooldownTime)
        {
            isChargeSkill = true;
            cooldownRef.isChargeSkill = true;
            cooldownRef.chargeCount = maxCharges;
            cooldownRef.MaxChargeCount = maxCharges;
            cooldownRef.remainingTimeStopwatchID = -1; // Reset 
            cooldownRef.MaxTime = cooldownTime;
        }
        /// <summary>
        /// Readiness that subclasses extend with movement, target, location or health conditions;
        /// some overrides also store values here that their OnEnter then uses.
        /// </summary>
        public virtual bool IsReady()
        {
            if (BaseSkillIsReady())
                return true;
            return false;
        }
        /// <summary>
        /// The difficulty gate comes first; then a charge skill is ready with at least one charge
        /// left, and any other skill when CheckCooldown(skillID) returns true.
        /// </summary>
        public bool BaseSkillIsReady()
        {
            if (parent.CurrentDifficulty < requiredDifficultyLevel)
                return false;
            if (isChargeSkill && parent.cooldownManager.cooldowns[skillID].chargeCount > 0)
                return true;
            if (!isChargeSkill && parent.cooldownManager.CheckCooldown(skillID))
                return true;
            return false;
        }
        /// <summary>
        /// Returns false without changing state when the current state name contains skillID, so
        /// the skill counts as already running, or, with checkIsReady, when IsReady fails.
        /// HandleExtraSkills passes false because it has just called IsReady.
        /// </summary>
        public bool Transition(bool checkIsReady = true)
        {
            if (fsm.currentStateName.Contains(skillID) || (checkIsReady && !IsReady()))
                return false;
            fsm.ChangeState(skillID, true);
            return true;
        }
        /// <summary>
        /// Hands control back to the owner's HandleExitTransitions, which may choose another skill,
        /// a chase, an attack or the default state.
        /// </summary>
        public virtual void ExitTransition()
        {
            parent.HandleExitTransitions();
        }
        /// <summary>
        /// Returns early for unregistered skills, for skills without a cooldown unless an override
        /// above 0 is given, and without a parent. A charge skill spends one charge, never going
        /// below 0, and starts the manager's charge-counter coroutine on the owner; other skills
        /// start their timer with overrideValue, passing the default -1 through unchanged.
        /// </summary>
        public void StartCooldown(float overrideValue = -1f)
        {
            if (!registered || (cooldownTime <= 0 && overrideValue <= 0) || parent == null)
                return;

            if (isChargeSkill)
            {
                if (cooldownRef.chargeCount > 0)
                    cooldownRef.chargeCount--;
                parent.StartCoroutine(parent.cooldownManager.StartChargeCounter(skillID));
            }
            else
                parent.cooldownManager.StartCooldownTimer(skillID, overrideValue);
        }

        #region StandardStateFunctions
        /// <summary>
        /// enemySkillUseInProgress is set first so HandleExtraSkills refuses other skills until
        /// OnExit. The cooldown starts on entry, not on completion. currentDiffValue is captured
        /// before any standard time is read, and the target vector uses the existing
        /// closestTargetInfo without refreshing it.
        /// </summary>
        public override void OnEnter()
        {
            parent.enemySkillUseInProgress = true;
            StartCooldown();

            currentDiffValue = parent.DifficultyValue;
            isLegendary = parent.IsLegendary;

            UpdateTargetVector();
            if (parent.closestTargetInfo != null)
                parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections);

            if (usePowerUpEffect)
                ActivatePowerUpEffect(spellCastColor);

            // Reset last so a re-entered skill runs its windup again instead of continuing a
            // previous exit wait.
            windupComplete = false;
            exitQueued = false;
        }
        /// <summary>
        /// Two phases: while WindupCheck is false, each frame either ends the windup through
        /// ExecuteSkill once the windup stopwatch checks as done, or runs WindupUpdate; after that
        /// it waits on the exit stopwatch that ExecuteSkill began, then leaves through
        /// ExitTransition.
        /// </summary>
        public override void Update()
        {
            if (!WindupCheck)
            {
                if (ChaosStopwatch.Check(windupStopwatchID))
                    ExecuteSkill();
                else
                    WindupUpdate();
                // Returning here keeps the exit check out of the frame in which ExecuteSkill ran,
                // so the exit is tested from the next frame.
                return;
            }


            if (exitQueued && ChaosStopwatch.Check(exitStopwatchID))
                ExitTransition();
        }
        /// <summary>
        /// Clears the in-progress flag so the owner can choose skills again; the power-up effect is
        /// undone only when usePowerUpEffect is true, matching OnEnter.
        /// </summary>
        public override void OnExit()
        {
            parent.enemySkillUseInProgress = false;

            if (usePowerUpEffect)
                DeactivatePowerUpEffect();
        }
        #endregion

        #region PowerupEffect
        /// <summary>
        /// Takes a pooled PowerUpEffect and attaches it to the sprite renderer's transform or,
        /// without a sprite renderer, to powerUpTrans or the owner's transform. The outline colours
        /// go through SetOutlineColor, where armorCastColor starts the flash-in coroutine instead
        /// of a direct write.
        /// </summary>
        public virtual void ActivatePowerUpEffect(Color color, Color? color2 = null, bool skipOutline = false)
        {
            if (disablePowerUpEffect)
                return;

            powerUpEffect = PoolManager.GetPoolItem<PowerUpEffect>();
            if (parent.spriteRenderer != null)
                powerUpEffect.Activate(parent.spriteRenderer.transform, color);
            else
                powerUpEffect.Activate(powerUpTrans ?? parent.transform, color);

            if (!skipOutline)
                parent.SetOutlineColor(color, color2);

            if (playPowerUpAudio)
                SoundManager.PlayAudioWithDistance("EnemyCast", (Vector2)parent.transform.position);
        }
        /// <summary>
        /// Deactivates the held effect even when disablePowerUpEffect is set. Unless
        /// skipBreakEffect is given, it emits 15 ArmorDissipateEffect particles when the outline
        /// currently equals armorCastColor and the owner's state name does not contain Dead, and it
        /// then clears both outline colours.
        /// </summary>
        public virtual void DeactivatePowerUpEffect(bool skipBreakEffect = false)
        {
            if (powerUpEffect != null)
                powerUpEffect.Deactivate();

            if (disablePowerUpEffect)
                return;

            if (!skipBreakEffect && parent.spriteRenderer.material.GetColor("_OutlineColor") == Enemy.armorCastColor && !parent.currentStateName.Contains("Dead"))
                PoolManager.GetPoolItem<ParticleEffect>("ArmorDissipateEffect").Emit(15, parent.transform.position);
            parent.SetOutlineColor(Color.clear, Color.clear);
        }
        #endregion

        #region TargetVector
        /// <summary>
        /// Picks one of four target points, hurt box or body, each from the stored position in
        /// closestTargetInfo or, with useTransform, from the live transform; it subtracts the
        /// owner's matching point and normalizes. Example: target hurt box at (3, 4), own hurt box
        /// at (0, 0) gives (0.6, 0.8). With useTransform, a missing transform or hurt box transform
        /// on the target gives Vector2.zero; updateInfo refreshes the target first.
        /// </summary>
        public virtual Vector2 UpdateTargetVector(bool updateInfo = false, bool useTransform = false)
        {
            if (updateInfo)
                parent.UpdateTargetInfo();

            if (parent.closestTargetInfo == null || (useTransform && (parent.closestTargetInfo.transform == null || parent.closestTargetInfo.hurtBoxTransform == null)))
                targetVector = Vector2.zero;
            else
            {
                targetVector = (Vector2)(useTargetHurtBox ? (useTransform ? parent.closestTargetInfo.hurtBoxTransform.position : parent.closestTargetInfo.hurtBoxPosition) : (useTransform ? parent.closestTargetInfo.transform.position : parent.closestTargetInfo.position));
                targetVector = (useTargetHurtBox ? targetVector - (Vector2)parent.hurtBoxTransform.position : targetVector - (Vector2)parent.transform.position).normalized;
            }
            return targetVector;
        }
        #endregion

        #region UpdateBehavior
        /// <summary>
        /// Called every frame of the windup phase until ExecuteSkill runs; empty here so subclasses
        /// can drive animation during the wait.
        /// </summary>
        public virtual void WindupUpdate()
        {
        }
        #endregion

        /// <summary>
        /// Marks the windup done so Update moves to its exit phase, and begins the exit stopwatch
        /// with exitTime, or StdExitTime when exitTime is negative, for example 0.625 s at
        /// difficulty 1; an exitTime of 0 is used as is.
        /// </summary>
        public virtual void ExecuteSkill()
        {
            windupComplete = true;

            exitStopwatchID = ChaosStopwatch.Begin((exitTime >= 0) ? exitTime : StdExitTime);
            exitQueued = true;
        }

        /// <summary>
        /// Defaults come from the owner: its parent transform as the new object's parent, its
        /// position, and identity rotation.
        /// </summary>
        public virtual T ChaosInst<T>(GameObject givenPrefab, Vector2? givenPosition = null, Quaternion? givenQuaternion = null, Transform parentTransform = null)
        {
            return Globals.ChaosInst<T>(givenPrefab, parentTransform ?? parent.transform.parent, givenPosition ?? parent.transform.position, givenQuaternion ?? Quaternion.identity);
        }
    }
    #endregion

    #region EnemyPrefabResources
    #region EnemyEnum
    /// <summary>
    /// Spawn(EName) turns a member into its name with ToString and looks that name up in
    /// enemyPrefabPaths, so each member must match a key there, as every member currently does.
    /// OrbMetalFamiliar is a key without a member and can only be spawned by string.
    /// </summary>
    public enum EName
    {
        // Environment
        Blob,
        BlobMini,
        BlobSpitter,
        BlobRoller,
        Ghoul,
        GhoulLarge,
        Coffin,
        MovingStatue,
        EnemyTurret,
        PoisonPlant,
        MimicEnemy,
        MimicEnemyLarge,

        // Familiars
        OrbChargeFamiliar,
        OrbRevolveFamiliar,
        OrbShootFamiliar,

        // BaseEnemies
        Archer,
        Knight,
        SkeletonMage,
        Rogue,
        Lancer,
        Summoner,

        // FrostElemental
        FrostArcher,
        FrostKnight,
        FrostMage,
        FrostRogue,
        FrostLancer,
        FrostSummoner,

        // EarthElemental
        EarthArcher,
        EarthKnight,
        EarthMage,
        EarthRogue,
        EarthLancer,
        EarthSummoner,

        // FlameElemental
        FlameArcher,
        FlameKnight,
        FlameMage,
        FlameRogue,
        FlameLancer,
        FlameSummoner,

        // WindElemental
        WindArcher,
        WindKnight,
        WindMage,
        WindRogue,
        WindLancer,
        WindSummoner,

        // ThunderElemental
        ThunderArcher,
        ThunderKnight,
        ThunderMage, 
        ThunderRogue,
        ThunderLancer,
        ThunderSummoner,

        // ZoneEnemies
        FrostZoneEnemy,
        EarthZoneEnemy,
        FlameZoneEnemy,
        WindZoneEnemy,
        ThunderZoneEnemy,

        // Misc/MiniBoss
        Cyclops,
        LaserOrb,
        Spider,
        SpikeSpider,
        Dove, Rat, Eagle,
        // SuperEnemies
        SuperKnight,
        SuperMage,
        SuperRogue,
        SuperArcher,
        SuperLancer,
        SuperSummoner,
        SuperCoffin,
        SuperBlob,
        SuperMovingStatue,
        Contestant
    }
    #endregion

    #region Pool
    #region BaseEnemies
    /// <summary>
    /// Base names that Spawn never swaps for an elemental variant.
    /// </summary>
    public static string[] neutralEnemyIDs = new string[6] { "Knight", "Archer", "SkeletonMage", "Rogue", "Lancer", "Summoner" };
    /// <summary>
    /// Each base name with its five elemental variants; GetRandomElementalEnemyPrefab draws from
    /// these arrays.
    /// </summary>
    public static Dictionary<string, string[]> enemyElementalVars = new Dictionary<string, string[]>()
    {
        {"Knight", new string[5]{"FrostKnight", "EarthKnight", "FlameKnight", "WindKnight", "ThunderKnight"}},
        {"Archer", new string[5]{"FrostArcher", "EarthArcher", "FlameArcher", "WindArcher", "ThunderArcher"}},
        {"SkeletonMage", new string[5]{"FrostMage", "EarthMage", "FlameMage", "WindMage", "ThunderMage"}},
        {"Rogue", new string[5]{"FrostRogue", "EarthRogue", "FlameRogue", "WindRogue", "ThunderRogue"}},
        {"Lancer", new string[5]{"FrostLancer", "EarthLancer", "FlameLancer", "WindLancer", "ThunderLancer"}},
        {"Summoner", new string[5]{"FrostSummoner", "EarthSummoner", "FlameSummoner", "WindSummoner", "ThunderSummoner"}} 
    };
    /// <summary>
    /// Reverse of enemyElementalVars, variant to base; only variants are keys. Example: with random
    /// elementals on, FlameKnight maps to Knight and is then replaced by any of the five Knight
    /// variants, possibly FlameKnight again.
    /// </summary>
    public static Dictionary<string, string> baseEnemyName = new Dictionary<string, string>()
    {
        {"FrostKnight", "Knight" }, {"EarthKnight", "Knight" }, {"FlameKnight", "Knight" }, {"WindKnight", "Knight" }, {"ThunderKnight", "Knight" },
        { "FrostArcher", "Archer" }, {"EarthArcher", "Archer" }, {"FlameArcher", "Archer" }, {"WindArcher", "Archer" }, {"ThunderArcher", "Archer" },
        { "FrostMage", "SkeletonMage" }, {"EarthMage", "SkeletonMage" }, {"FlameMage", "SkeletonMage" }, {"WindMage", "SkeletonMage" }, {"ThunderMage", "SkeletonMage" },
        { "FrostRogue", "Rogue" }, {"EarthRogue", "Rogue" }, {"FlameRogue", "Rogue" }, {"WindRogue", "Rogue" }, {"ThunderRogue", "Rogue" },
        { "FrostLancer", "Lancer" }, {"EarthLancer", "Lancer" }, {"FlameLancer", "Lancer" }, {"WindLancer", "Lancer" }, {"ThunderLancer", "Lancer" },
        { "FrostSummoner", "Summoner" }, {"EarthSummoner", "Summoner" }, {"FlameSummoner", "Summoner" }, {"WindSummoner", "Summoner" }, {"ThunderSummoner", "Summoner" }
    };
    #endregion

    /// <summary>
    /// Name-to-asset table read by EnemyPrefabObjects; every name Spawn can receive, after any
    /// elemental swap, needs an entry here, or the dictionary lookup in Spawn throws
    /// KeyNotFoundException.
    /// </summary>
    public static Dictionary<string, string> enemyPrefabPaths = new Dictionary<string, string>
    {
        #region Floor
        // Environment
        { "Blob", "Assets/Prefabs/Enemies/Blob.prefab" },
        { "BlobMini", "Assets/Prefabs/Enemies/BlobMini.prefab" },
        { "BlobSpitter", "Assets/Prefabs/Enemies/BlobSpitter.prefab" },
        { "BlobRoller", "Assets/Prefabs/Enemies/BlobRoller.prefab" },
        { "Ghoul", "Assets/Prefabs/Enemies/Ghoul.prefab" },
        { "GhoulLarge", "Assets/Prefabs/Enemies/GhoulLarge.prefab" },
        { "Coffin", "Assets/Prefabs/Enemies/Coffin.prefab" },
        { "MovingStatue", "Assets/Prefabs/Enemies/MovingStatue.prefab" },
        { "EnemyTurret", "Assets/Prefabs/Enemies/EnemyTurret.prefab" },
        { "PoisonPlant", "Assets/Prefabs/Enemies/PoisonPlant.prefab" },
        { "LaserOrb", "Assets/Prefabs/Enemies/LaserOrb.prefab" },

        // Misc/MiniBoss
        { "Cyclops", "Assets/Prefabs/Enemies/Cyclops.prefab" },
        { "MimicEnemy", "Assets/Prefabs/Enemies/MimicEnemy.prefab" },
        { "MimicEnemyLarge", "Assets/Prefabs/Enemies/MimicEnemyLarge.prefab" },
        { "Spider", "Assets/Prefabs/Enemies/Spider.prefab" },
        { "SpikeSpider", "Assets/Prefabs/Enemies/SpikeSpider.prefab" },

        // SkeletonBoss
        { "Archer", "Assets/Prefabs/Enemies/Archer.prefab" },
        { "Knight", "Assets/Prefabs/Enemies/Knight.prefab" },
        { "SkeletonMage", "Assets/Prefabs/Enemies/SkeletonMage.prefab" },
        { "Rogue", "Assets/Prefabs/Enemies/Rogue.prefab" },
        { "Lancer", "Assets/Prefabs/Enemies/Lancer.prefab" },
        { "Summoner", "Assets/Prefabs/Enemies/Summoner.prefab" },
        #endregion
        #region Elementals
        #region Familiars
        { "OrbChargeFamiliar", "Assets/Prefabs/Enemies/OrbChargeFamiliar.prefab" },
        { "OrbRevolveFamiliar", "Assets/Prefabs/Enemies/OrbRevolveFamiliar.prefab" },
        { "OrbShootFamiliar", "Assets/Prefabs/Enemies/OrbShootFamiliar.prefab" },
        #endregion
        #region NeutralElemental
        // FrostElemental
        { "FrostArcher", "Assets/Prefabs/Enemies/FrostArcher.prefab" },
        { "FrostKnight", "Assets/Prefabs/Enemies/FrostKnight.prefab" },
        { "FrostMage", "Assets/Prefabs/Enemies/FrostMage.prefab" },
        { "FrostRogue", "Assets/Prefabs/Enemies/FrostRogue.prefab" },
        { "FrostLancer", "Assets/Prefabs/Enemies/FrostLancer.prefab" },
        { "FrostSummoner", "Assets/Prefabs/Enemies/FrostSummoner.prefab" },

        // EarthElemental
        { "EarthArcher", "Assets/Prefabs/Enemies/EarthArcher.prefab" },
        { "EarthKnight", "Assets/Prefabs/Enemies/EarthKnight.prefab" },
        { "EarthMage", "Assets/Prefabs/Enemies/EarthMage.prefab" },
        { "EarthRogue", "Assets/Prefabs/Enemies/EarthRogue.prefab" },
        { "EarthLancer", "Assets/Prefabs/Enemies/EarthLancer.prefab" },
        { "EarthSummoner", "Assets/Prefabs/Enemies/EarthSummoner.prefab" },

        // FlameElemental
        { "FlameArcher", "Assets/Prefabs/Enemies/FlameArcher.prefab" },
        { "FlameKnight", "Assets/Prefabs/Enemies/FlameKnight.prefab" },
        { "FlameMage", "Assets/Prefabs/Enemies/FlameMage.prefab" },
        { "FlameRogue", "Assets/Prefabs/Enemies/FlameRogue.prefab" },
        { "FlameLancer", "Assets/Prefabs/Enemies/FlameLancer.prefab" },
        { "FlameSummoner", "Assets/Prefabs/Enemies/FlameSummoner.prefab" },

        // WindElemental
        { "WindArcher", "Assets/Prefabs/Enemies/WindArcher.prefab" },
        { "WindKnight", "Assets/Prefabs/Enemies/WindKnight.prefab" },
        { "WindMage", "Assets/Prefabs/Enemies/WindMage.prefab" },
        { "WindRogue", "Assets/Prefabs/Enemies/WindRogue.prefab" },
        { "WindLancer", "Assets/Prefabs/Enemies/WindLancer.prefab" },
        { "WindSummoner", "Assets/Prefabs/Enemies/WindSummoner.prefab" },

        // ThunderElemental
        { "ThunderArcher", "Assets/Prefabs/Enemies/ThunderArcher.prefab" },
        { "ThunderKnight", "Assets/Prefabs/Enemies/ThunderKnight.prefab" },
        { "ThunderMage", "Assets/Prefabs/Enemies/ThunderMage.prefab" },
        { "ThunderRogue", "Assets/Prefabs/Enemies/ThunderRogue.prefab" },
        { "ThunderLancer", "Assets/Prefabs/Enemies/ThunderLancer.prefab" },
        { "ThunderSummoner", "Assets/Prefabs/Enemies/ThunderSummoner.prefab" },
        #endregion
        #region ZoneEnemies
        { "FrostZoneEnemy", "Assets/Prefabs/Enemies/FrostZoneEnemy.prefab" },
        { "EarthZoneEnemy", "Assets/Prefabs/Enemies/EarthZoneEnemy.prefab" },
        { "FlameZoneEnemy", "Assets/Prefabs/Enemies/FlameZoneEnemy.prefab" },
        { "WindZoneEnemy", "Assets/Prefabs/Enemies/WindZoneEnemy.prefab" },
        { "ThunderZoneEnemy", "Assets/Prefabs/Enemies/ThunderZoneEnemy.prefab" },
        #endregion
        #endregion
        #region Super
        // Handled in MiniBoss
        { "SuperKnight", "Assets/Prefabs/Enemies/SuperKnight.prefab" },
        { "SuperMage", "Assets/Prefabs/Enemies/SuperMage.prefab" },
        { "SuperRogue", "Assets/Prefabs/Enemies/SuperRogue.prefab" },
        { "SuperArcher", "Assets/Prefabs/Enemies/SuperArcher.prefab" },
        { "SuperLancer", "Assets/Prefabs/Enemies/SuperLancer.prefab" },
        { "SuperSummoner", "Assets/Prefabs/Enemies/SuperSummoner.prefab" },
        { "SuperCoffin", "Assets/Prefabs/Enemies/SuperCoffin.prefab" },
        { "SuperBlob", "Assets/Prefabs/Enemies/SuperBlob.prefab" },
        { "SuperMovingStatue", "Assets/Prefabs/Enemies/SuperMovingStatue.prefab" },
        #endregion
        #region Destructible
        { "Contestant", "Assets/Prefabs/Enemies/Contestant.prefab" },

        { "OrbMetalFamiliar", "Assets/Prefabs/Enemies/OrbMetalFamiliar.prefab" },
        { "Dove", "Assets/Prefabs/Enemies/Dove.prefab" },
        { "Rat", "Assets/Prefabs/Enemies/Rat.prefab" },
        { "Eagle", "Assets/Prefabs/Enemies/Eagle.prefab" }
        #endregion
    };
    /// <summary>
    /// Backing store for EnemyPrefabObjects; null until the first access loads the prefabs.
    /// </summary>
    public static Dictionary<string, GameObject> _enemyPrefabObjects;
    /// <summary>
    /// Counts the entries of this instance's elementToPalette on first read and caches the count,
    /// -1 meaning not yet counted; with the table below the count is 6.
    /// </summary>
    public int EnemyElementCount 
    { 
        get
        {
            if (_enemyElementCount == -1)
                _enemyElementCount = elementToPalette.Values.Count;
            return _enemyElementCount;
        } 
    }
    /// <summary>
    /// The first access loads every prefab in enemyPrefabPaths through ChaosBundle in one pass;
    /// later accesses reuse the dictionary, so paths added to enemyPrefabPaths afterwards are not
    /// loaded.
    /// </summary>
    public static Dictionary<string, GameObject> EnemyPrefabObjects
    {
        get
        {
            if (_enemyPrefabObjects == null)
            {
                _enemyPrefabObjects = new Dictionary<string, GameObject>();
                foreach (KeyValuePair<string, string> enemyKV in enemyPrefabPaths)
                {
                    _enemyPrefabObjects[enemyKV.Key] = ChaosBundle.Get<GameObject>(enemyKV.Value);
                }
            }
            return _enemyPrefabObjects;
        }
    }

    // Base spawn function
    public static Enemy Spawn(EName enumName, Vector3 enemyPosition, Transform parentTrans = null, bool dropLoot = true, bool alerted = false, 
                              bool spawnCard = true, bool survivalMode = false, bool overrideCountDeath = false)
    {
        // Converts the enum to its name and forwards every option unchanged to the string
        // overload.
        return Spawn(enumName.ToString(), enemyPosition, parentTrans, dropLoot, alerted, spawnCard, survivalMode, overrideCountDeath);
    }
    /// <summary>
    /// The prefab is instantiated at the origin, parented, then moved, so enemyPosition is a world
    /// position whatever parentTrans is. The Enemy component comes from the root or, failing that,
    /// from the first Enemy found among the children. Without spawnCard the enemy is returned still
    /// active; with it, the object is deactivated, its palette applied, and it is handed to a card
    /// placed 0.25 units below.
    /// </summary>
    public static Enemy Spawn(string enemyName, Vector3 enemyPosition, Transform parentTrans = null, bool dropLoot = true, bool alerted = false, 
                              bool spawnCard = true, bool survivalMode = false, bool overrideCountDeath = false)
    {
        // The swapped name is used for every later lookup, including the MultiCard check and the
        // Super test; names that are not variants pass through unchanged.
        if (EnemyDecorator.useRandomElementalEnemies && !neutralEnemyIDs.Contains(enemyName) && baseEnemyName.ContainsKey(enemyName))
            enemyName = GetRandomElementalEnemyPrefab(baseEnemyName[enemyName]);

        GameObject enemyObject = Instantiate(EnemyPrefabObjects[enemyName], Vector3.zero, Quaternion.identity);
        enemyObject.transform.SetParent(parentTrans);
        enemyObject.transform.position = enemyPosition;
        Enemy enemyScript = enemyObject.GetComponent<Enemy>();
        if (enemyScript == null)
            enemyScript = enemyObject.GetComponentsInChildren<Enemy>()[0];

        enemyScript.dropLoot = dropLoot;
        // This can only turn stat counting off; false leaves the prefab's own setting.
        if (overrideCountDeath)
            enemyScript.countDeathInStats = false;

        enemyScript.spawnAlerted = alerted;
        // Survival mode sets alert, chase and escape distances to 999 and starts the enemy
        // alerted, so these range checks accept any target within 999 units.
        if (survivalMode)
        {
            enemyScript.alertRadius = 999;
            enemyScript.maxAlertDistance = 999;
            enemyScript.escapeRadius = 999;
            enemyScript.alerted = true;
        }

        if (!spawnCard)
            return enemyScript;

        // The object is left inactive here; InitElement runs first so the card receives a sprite
        // renderer whose palette index is already set.
        enemyObject.SetActive(false);
        enemyScript.InitElement();

        GameObject newCardObj = null;
        ICard newCardScript = null;
        // Names listed in MultiCard.validEnemies get a newly instantiated MultiCard; all others
        // use a pooled Arcana that is spawned before its card settings are set.
        if (MultiCard.validEnemies.Contains(enemyName))
        {
            newCardObj = Instantiate(MultiCard.Prefab, enemyObject.transform.position, Quaternion.identity);
        }
        else
        {
            Arcana newArcana = PoolManager.GetPoolItem<Arcana>("Arcana");
            newCardObj = newArcana.gameObject;
            newArcana.Spawn();
        }

        newCardScript = newCardObj.GetComponent<ICard>();
        // Names containing Super pass MiniBoss.miniBossPaletteIndex as the last argument; all
        // others pass -1.
        newCardScript.InitCardSettings(enemyScript, enemyObject, enemyScript.spriteRenderer, enemyScript.element, 
                                       enemyObject.transform.position - new Vector3(0, 0.25f, 0), enemyName.Contains("Super") ? MiniBoss.miniBossPaletteIndex : -1);

        return enemyScript;
    }

    /// <summary>
    /// Effect only: places a pooled spawn portal in the enemy colour and creates no enemy.
    /// </summary>
    public static void SpawnEnemyPortal(Vector2 givenPosition)
    {
        PoolManager.GetPoolItem<SpawnPortal>().Spawn(givenPosition, SpawnPortal.enemyColor);
    }

    /// <summary>
    /// Adds the object to GameController.enemies at most once, then raises addEnemyEventHandlers
    /// even when the object was already listed.
    /// </summary>
    public static void AddEnemy(GameObject newEnemyObj)
    {
        if (!GameController.enemies.Contains(newEnemyObj))
            GameController.enemies.Add(newEnemyObj);
        if (addEnemyEventHandlers != null)
            addEnemyEventHandlers(newEnemyObj);
    }
    #endregion
    #endregion

    #region Elemental
    /// <summary>
    /// Palette index per element. SetPaletteIndex returns 0 without touching the material for an
    /// element missing here; being an instance field, each enemy can hold its own table.
    /// </summary>
    public Dictionary<ElementType, int> elementToPalette = new Dictionary<ElementType, int>
    {
        { ElementType.Neutral, 0 },
        { ElementType.Water, 4 },
        { ElementType.Fire, 5 },
        { ElementType.Earth, 6 },
        { ElementType.Air, 7 },
        { ElementType.Lightning, 8 }
    };
    /// <summary>
    /// -1 until EnemyElementCount first counts elementToPalette.
    /// </summary>
    private int _enemyElementCount = -1;
    /// <summary>
    /// The last index SetPaletteIndex wrote to a material.
    /// </summary>
    protected int paletteIndex;

    /// <summary>
    /// Any running armor flash-in is stopped first, so a new colour replaces a flash in progress.
    /// When the material already shows the requested colour, and the second colour if one is given,
    /// nothing is written. armorCastColor is handed to the FlashInOutline coroutine, whose handle
    /// is kept for stopping; other colours go straight to _OutlineColor and, if given,
    /// _OutlineColor2.
    /// </summary>
    public virtual void SetOutlineColor(Color color, Color? color2 = null)
    {
        if (armorFlashInCoroutine != null)
        {
            StopCoroutine(armorFlashInCoroutine);
            armorFlashInCoroutine = null;
        }
        if (spriteRenderer != null)
        {
            if (spriteRenderer.material.GetColor("_OutlineColor") == color &&
                (!color2.HasValue || spriteRenderer.material.GetColor("_OutlineColor2") == color2.Value))
                return;

            if (color == armorCastColor)
                armorFlashInCoroutine = StartCoroutine(FlashInOutline(color, color2));
            else
            {
                spriteRenderer.material.SetColor("_OutlineColor", color);
                if (color2.HasValue)
                    spriteRenderer.material.SetColor("_OutlineColor2", color2.Value);
            }
        }
    }
    #endregion

    #region EnemySkills
    #region BaseSkillVariables
    #region EnemySkillDict
    /// <summary>
    /// One BoolVarStat per exact runtime type, shared by all enemies of that type and created at
    /// false on the first PreventSkills call for it.
    /// </summary>
    protected static Dictionary<Type, BoolVarStat> preventSkillDict = new Dictionary<Type, BoolVarStat>();

    /// <summary>
    /// Passes givenMod and givenStatus to the type's stat; CanUseSkills looks up each enemy's own
    /// GetType(), so preventing a base class does not affect its subclasses.
    /// </summary>
    public static void PreventSkills(Type givenType, BoolVarStatMod givenMod, bool givenStatus)
    {
        if (!preventSkillDict.ContainsKey(givenType))
            preventSkillDict[givenType] = new BoolVarStat(false);
        preventSkillDict[givenType].Modify(givenMod, givenStatus);
    }

    /// <summary>
    /// True when no entry exists for this enemy's type or the entry currently evaluates to false.
    /// Only HandleExtraSkills checks it; entering a skill through Transition or ChangeState does
    /// not.
    /// </summary>
    public bool CanUseSkills
    {
        get
        {
            return !preventSkillDict.ContainsKey(enemyType) || !preventSkillDict[enemyType].CurrentValue;
        }
    }
    #endregion
    #endregion



    #region EnemySkillDict
    #region Normal
    #region CooldownIndependentEnemySkillDict
    // Enemy ChaosSkillLocalstates, key is skillID
    private SkillState currentPrioritySkill;
    /// <summary>
    /// Candidates for HandleExtraSkills keyed by skillID, filled by RegisterSkill as skills are
    /// constructed; created in Awake before InitFSM.
    /// </summary>
    public Dictionary<string, SkillState> availableEnemySkillsDict;
    private List<SkillState> priorityEnemySkillsList; // Re-used list for checking all the available skills, prioritizing available ones

    /// <summary>
    /// True from a SkillState's OnEnter until its OnExit, and for RushState until its coroutine
    /// ends; while true, HandleExtraSkills returns false at once.
    /// </summary>
    [HideInInspector]
    public bool enemySkillUseInProgress;
    #endregion

    #region CooldownDependant
    #region Vars
    /// <summary>
    /// defaultCastColor is the initial spellCastColor of every SkillState; SetOutlineColor and
    /// DeactivatePowerUpEffect both compare against armorCastColor to pick their special paths.
    /// </summary>
    public static Color defaultCastColor = new Color(0, 1, 1, 0.9f), armorCastColor = new Color(1, 0.92f, 0.016f, 0.75f), armorCastColor2 = new Color32(255, 242, 92, 58);
    #endregion

    /// <summary>
    /// Per-enemy cooldowns keyed by skillID; created in Awake before InitFSM so skill constructors
    /// can register with it.
    /// </summary>
    public CooldownManager cooldownManager;
    #endregion
    #endregion

    #region SkillFunctions
    #region Initialize/Updates
    /// <summary>
    /// Returns false while a skill runs, while skills are prevented, or without a target, after
    /// optionally refreshing the target and line of sight. Candidates must meet difficulty, lie
    /// inside their distance band, have line of sight when required, and pass IsReady; the highest
    /// priorityLevel is entered. Example: priority 1 and 3 skills both valid at distance 4, so the
    /// priority 3 skill is entered. Returns true only when the state changed.
    /// </summary>
    public bool HandleExtraSkills(bool hasLOS = true, bool updateTarget = false, bool updateLOS = false)
    {
        if (enemySkillUseInProgress || !CanUseSkills)
            return false;

        // Update target is needed when changing states (Finding of enemy info should be done earlier in the main state anyways)
        if (updateTarget)
            UpdateTargetInfo();

        // Needed after the AI alerts another enemy (for example a rat that uses this function, needs LOS to function properly)
        if (updateLOS)
            hasLOS = HasTargetInfoLOS();

        if (closestTargetInfo == null)
            return false;

        // Check skills in priority order
        priorityEnemySkillsList.Clear();
        currentPrioritySkill = null;
        int gameDifficulty = CurrentDifficulty;
        // IsReady comes last in the condition, so it runs only for skills that passed the cheaper
        // checks; some overrides start short cooldowns or store dash and teleport data as side
        // effects.
        foreach (SkillState skillProperties in availableEnemySkillsDict.Values)
        {
            if (gameDifficulty >= skillProperties.requiredDifficultyLevel && 
                closestTargetInfo.distance >= skillProperties.minActivationRadius &&
                closestTargetInfo.distance <= skillProperties.maxActivationRadius &&
                (!skillProperties.requireLineOfSight || hasLOS) && skillProperties.IsReady())
                priorityEnemySkillsList.Add(skillProperties);
        }
        foreach (SkillState skillProperties in priorityEnemySkillsList)
        {
            if (currentPrioritySkill == null || currentPrioritySkill.priorityLevel < skillProperties.priorityLevel)
                currentPrioritySkill = skillProperties;
        }

        // Transition(false) skips a second IsReady, but still refuses when the current state name
        // already contains the skill's ID.
        if (currentPrioritySkill != null && currentPrioritySkill.Transition(false))
            return true;

        return false;
    }

    /// <summary>
    /// One value is drawn from [min, max] and used as the cooldown override for every skill that is
    /// ready now, so after an alert each of those skills waits that same time; skills still cooling
    /// down are left alone, and charge skills spend a charge through StartCooldown.
    /// </summary>
    public virtual void RandomizeExtraSkillCDs(float min = 0f, float max = 1.5f)
    {
        float randomCDValue = UnityEngine.Random.Range(min, max);
        foreach (SkillState skillProperties in availableEnemySkillsDict.Values)
        {
            if (skillProperties.IsReady())
                skillProperties.StartCooldown(randomCDValue);
        }
    }
    #endregion
    #endregion
    #endregion

    #region IndependentVariables
    #region Movement
    /// <summary>
    /// Passed to GetClosestTarget by UpdateTargetInfo.
    /// </summary>
    public bool onlyTargetPlayers;
    /// <summary>
    /// Combined with MovementEnabled in CanMove, which the dash, rush, lunge, chase and go-back
    /// decisions test.
    /// </summary>
    public bool canMove = true;
    /// <summary>
    /// When true, arrival and exit transitions prefer a Surround state, and ChaseState stops at
    /// surroundRadius instead of attackRadius.
    /// </summary>
    public bool surroundTarget;
    #endregion

    #region Behavior
    /// <summary>
    /// Gates alerting neighbours on hurt, death and exit transitions; an enemy with it false is
    /// also skipped when others alert their neighbours.
    /// </summary>
    public bool canAlertOthers = true;
    /// <summary>
    /// Read by EnemyDeadState after the death animation: destroy the object when true, otherwise
    /// only disable this component.
    /// </summary>
    public bool destroyOnDeath = true;
    /// <summary>
    /// When false, the killer's OnEnemyKill is skipped while OnEnemyKillAbs still runs; Spawn can
    /// clear it, and SummonState's minions always have it cleared.
    /// </summary>
    public bool countDeathInStats = true;
    /// <summary>
    /// Checked by EnemyDeadState before any drop; summoned minions spawn with it false.
    /// </summary>
    public bool dropLoot = true;
    /// <summary>
    /// Drops a TreasureChest instead of using the loot table, with chestLootTableID as the chest's
    /// table when it is not empty.
    /// </summary>
    public bool dropLootChest;
    public string chestLootTableID = string.Empty;

    // Enemy states
    public float alertRadius = 10f, alertNearbyEnemiesRadius = 8f, maxAlertDistance = 30f;
    /// <summary>
    /// alerted makes target searches use maxAlertDistance through CurrentAlertRadius; spawnAlerted
    /// forces alerted back on each time IdleState is entered.
    /// </summary>
    public bool alerted = false, spawnAlerted;
    /// <summary>
    /// With the defaults this is 10 while calm and 30 once alerted.
    /// </summary>
    public float CurrentAlertRadius
    {
        get
        {
            return alerted ? maxAlertDistance : alertRadius;
        }
    }
    #endregion

    #region Difficulty
    /// <summary>
    /// The global difficulty level, the same for every enemy.
    /// </summary>
    public int CurrentDifficulty
    {
        get
        {
            return GameController.CurrentDifficulty;
        }
    }
    /// <summary>
    /// Difficulty mapped to [0, 1]: level 0 gives 0, level 1 gives 0.5, level 2 and above give 1.
    /// </summary>
    public virtual float DifficultyValue
    {
        get
        {
            return Mathf.Clamp01(CurrentDifficulty * 0.5f);
        }
    }
    /// <summary>
    /// True from difficulty level 4.
    /// </summary>
    public virtual bool IsLegendary
    {
        get
        {
            return CurrentDifficulty >= 4;
        }
    }
    public bool CanMove
    {
        get
        {
            return canMove && MovementEnabled;
        }
    }
    #endregion

    #region Behavior
    /// <summary>
    /// Assigned from Pathfinder.nodeMap in Awake; used for path requests and for reachability
    /// checks in CanApproachTarget.
    /// </summary>
    protected Dictionary<Vector2, Node> traversableNodeMap;
    /// <summary>
    /// Passed to FindAndTraversePath as its minimum node distance.
    /// </summary>
    protected float minNodeDist = 0.25f;

    /// <summary>
    /// Neighbours that AlertNearbyEnemies can alert; filled both ways by InitNearbyEnemyList in
    /// Start and one way by SummonState for its minions.
    /// </summary>
    protected List<Enemy> nearbyEnemyList = new List<Enemy>();

    [HideInInspector]
    public List<Enemy> parentFactoryList; // Module this gets enabled from. Used to remove this from the enabled module NOT THE ACTUAL MINION LIST IF UNAVAILABLE -> MEMORY LEAK

    /// <summary>
    /// Set in Awake from GetType(), so it is the concrete subclass; it keys preventSkillDict, and
    /// enemyTypeString is its name, used for stats and loot tables.
    /// </summary>
    public Type enemyType;
    public string enemyTypeString;
    #endregion

    #region Movement
    public int animFacingDirections = 2; // Down/Right - Up/Left/(Right Down=Right/Up=Left)

    #region Movement
    /// <summary>
    /// escapeRadius is the chase range of a calm enemy and the search range of SurroundState;
    /// attackRadius is the distance that triggers Attack and the default chase stop distance.
    /// </summary>
    public float escapeRadius = 10f;
    public float attackRadius = 2f;
    #endregion

    #region Skills
    /// <summary>
    /// Assigned to skillCategory at the start of Awake, before base.Awake runs.
    /// </summary>
    public static string globalEnemySkillCategory = "EnemyScaled";
    public string attackSkillID = string.Empty; // Separate ATK skill ID used for all attacks

    #region Surround
    /// <summary>
    /// Chase stop distance when surroundTarget is set, and the largest distance at which
    /// SurroundState keeps circling instead of chasing.
    /// </summary>
    public float surroundRadius = 2f;
    public Vector2 currentSurroundPoint; // Selected in GetSurroundPoint
    public static List<Vector2> surroundPoints; // Kind of like spiral (circular) multiple enemies can spread out at once
    #endregion
    #endregion
    #region TargetInfo
    /// <summary>
    /// The last UpdateTargetInfo result, or a neighbour's shared object set by AlertNearbyEnemies;
    /// null when no target is in range.
    /// </summary>
    public TargetInfo closestTargetInfo;
    /// <summary>
    /// Line of sight stored by HandleExitTransitions for its skill and attack checks.
    /// </summary>
    protected bool hasLOS;
    #endregion
    #endregion

    #region Timing
    /// <summary>
    /// Interval between path requests, drawn once per enemy in Awake from [1.5, 2] seconds;
    /// requestPathStopwatchID times it and followingPath records whether a path is being walked.
    /// </summary>
    protected float requestPathTime;
    protected int requestPathStopwatchID;
    protected bool followingPath;
    #endregion

    #region Audio
    /// <summary>
    /// Animation progress passed to AnimPlayed before the attack sound plays; an empty
    /// attackAudioID plays no sound.
    /// </summary>
    protected float attackAnimAudioPlayTime;
    protected string attackAudioID = string.Empty;

    /// <summary>
    /// Filled by InitAudio in Awake before InitFSM, because the hurt and dead states read the array
    /// lengths in their constructors.
    /// </summary>
    protected string[] hurtAudioIDs, deadAudioIDs;

    /// <summary>
    /// Random pitch range for attack, hurt and dead sounds.
    /// </summary>
    protected float minPitch = 0.95f, maxPitch = 1.05f;
    #endregion

    #region Rendering
    /// <summary>
    /// When false, HandleExitTransitions returns at once and AlertNearbyEnemies never calls it.
    /// </summary>
    [HideInInspector]
    public bool useExitTransitions = true;
    #endregion

    #region EnemyVariables
    #region SpawnVariables
    /// <summary>
    /// Set by SummonState on the minions it creates.
    /// </summary>
    public GameObject parentSummoner;
    public bool summoned;
    #endregion

    #region Components
    // Bones
    [HideInInspector]
    public Transform leftHandTrans, rightHandTrans;
    /// <summary>
    /// floorContact's layer as found in Awake; both floor-contact toggles restore it.
    /// </summary>
    private int originalFloorContactLayermask;
    #endregion

    #region Colors
    /// <summary>
    /// Handle of the FlashInOutline coroutine started by SetOutlineColor, kept so later outline
    /// changes can stop it.
    /// </summary>
    public Coroutine armorFlashInCoroutine;
    #endregion
    #endregion

    #region EnemyComponents
    /// <summary>
    /// targetGroup is searched for targets and currentGroup holds this enemy; Start defaults them
    /// to allies and enemies, and SetAffiliation swaps them.
    /// </summary>
    public List<GameObject> targetGroup { get; set; }
    public List<GameObject> currentGroup { get; set; }

    /// <summary>
    /// Called last in Awake, once the skill containers, cooldown manager, sprite renderer and audio
    /// IDs exist; subclasses build their states here.
    /// </summary>
    public virtual void InitFSM() { }
    #endregion

    /// <summary>
    /// The order matters for InitFSM: skillCategory before base.Awake, then the shared surround
    /// pool, skill containers and cooldown manager, the sprite and hand transforms found by child
    /// name, audio IDs, and finally the states.
    /// </summary>
    public override void Awake()
    {
        skillCategory = globalEnemySkillCategory;
        base.Awake();
        multiAnimHurt = false;

        // Enemy Surround Points
        if (surroundPoints == null)
        {
            // The first enemy to wake builds the shared pool of eight offsets; GetSurroundPoint
            // takes offsets out and ReleaseSurroundPoint puts them back, so the list only holds
            // free offsets.
            surroundPoints = new List<Vector2>();

            int circleSegNum = 8;
            for (int i = 0; i < circleSegNum; i++)
                surroundPoints.Add(Globals.GetCirclePositionVector(circleSegNum, i));
        }

        // Enemy ChaosSkillLocalstates, key is skillID
        availableEnemySkillsDict = new Dictionary<string, SkillState>();
        priorityEnemySkillsList = new List<SkillState>();

        enemySkillUseInProgress = false;
        cooldownManager = new CooldownManager();

        traversableNodeMap = Pathfinder.nodeMap;

        requestPathTime = UnityEngine.Random.Range(1.5f, 2.0f);

        enemyType = base.GetType();
        enemyTypeString = enemyType.Name;

        // The sprite is looked up by the child name EnemySprite; without that child,
        // spriteRenderer keeps whatever value it already had.
        Transform enemySpriteTrans = transform.Find("EnemySprite");
        if (enemySpriteTrans != null)
            spriteRenderer = enemySpriteTrans.GetComponent<SpriteRenderer>();

        leftHandTrans = transform.Find("EnemyLeftHand");
        rightHandTrans = transform.Find("EnemyRightHand");

        if (floorContact != null)
            originalFloorContactLayermask = floorContact.layer;

        InitAudio();
        InitFSM();
    }

    /// <summary>
    /// Builds the IDs EnemyHurt0 to EnemyHurt4 and EnemyDead0 to EnemyDead6, from which the hurt
    /// and dead states pick at random.
    /// </summary>
    public virtual void InitAudio()
    {
        int hurtAudioCount = 5;
        hurtAudioIDs = new string[hurtAudioCount];
        for (int i = 0; i < hurtAudioCount; i++)
            hurtAudioIDs[i] = "EnemyHurt" + i;

        int deadAudioCount = 7;
        deadAudioIDs = new string[deadAudioCount];
        for (int i = 0; i < deadAudioCount; i++)
            deadAudioIDs[i] = "EnemyDead" + i;
    }

    /// <summary>
    /// Returns 0 without changing the material when the renderer, its material or its _PaletteCount
    /// property is missing, or the element has no table entry. A neutral enemy whose material has
    /// more than EnemyElementCount + 1 palettes uses the difficulty capped at 2 once difficulty is
    /// above 0; everything else uses the table. Example: neutral with 9 palettes at difficulty 3
    /// gives 2; Fire gives 5.
    /// </summary>
    public int SetPaletteIndex(SpriteRenderer sRenderer)
    {
        int index = 0;
        if (sRenderer == null || !elementToPalette.ContainsKey(element) || sRenderer.material == null || !sRenderer.material.HasProperty("_PaletteCount"))
            return index;

        int paletteCount = (int)sRenderer.material.GetFloat("_PaletteCount");
        if (element == ElementType.Neutral && paletteCount > (EnemyElementCount + 1) && GameController.CurrentDifficulty > 0)
            index = Mathf.Clamp(GameController.CurrentDifficulty, 0, 2);
        else
            index = elementToPalette[element];
        
        sRenderer.material.SetFloat("_PaletteIndex", index);
        paletteIndex = index;
        return index;
    }
    /// <summary>
    /// Applies the palette to the main sprite renderer; called in Start and, for carded spawns,
    /// already in Spawn.
    /// </summary>
    public virtual void InitElement()
    {
        SetPaletteIndex(spriteRenderer);
    }
    /// <summary>
    /// Applies the palette to each renderer in the list; an element without a table entry skips the
    /// whole list.
    /// </summary>
    public virtual void InitElement(List<SpriteRenderer> spriteRenderers)
    {
        if (spriteRenderers == null || !elementToPalette.ContainsKey(element))
            return;
        int spriteRendererCount = spriteRenderers.Count;
        for (int count = 0; count < spriteRendererCount; count++)
            SetPaletteIndex(spriteRenderers[count]);
    }
    #endregion

    #region Initialize
    /// <summary>
    /// Adds the global health modifier; called once from Start.
    /// </summary>
    public virtual void ApplyGlobalStats()
    {
        health.healthStat.AddMod(EnemyGlobalStatManager.healthMod);
    }

    /// <summary>
    /// Joins currentGroup without a duplicate check, records myOrigin, the position that GoBack and
    /// ResetEnemy return to, applies the palette, links with nearby enemies, and raises
    /// enemySpawnEventHandlers last.
    /// </summary>
    public override void Start()
    {
        base.Start();

        ApplyGlobalStats();

        if (targetGroup == null)
            targetGroup = GameController.allies;
        if (currentGroup == null)
            currentGroup = GameController.enemies;
        currentGroup.Add(gameObject);
        myOrigin = transform.position;
        InitElement();

        InitNearbyEnemyList();

        if (enemySpawnEventHandlers != null)
            enemySpawnEventHandlers(this);
    }
    #endregion

    /// <summary>
    /// Forwards the physics tick to the current state, where the dash and lunge states advance
    /// their movement.
    /// </summary>
    public override void FixedUpdate()
    {
        base.FixedUpdate();
        fsm.currentState.FixedUpdate();
    }

    /// <summary>
    /// Vector2.zero marks that no offset is held, so a second call adds nothing to the pool.
    /// </summary>
    public void ReleaseSurroundPoint()
    {
        if (currentSurroundPoint != Vector2.zero)
        {
            surroundPoints.Add(currentSurroundPoint);
            currentSurroundPoint = Vector2.zero;
        }
    }

    #region Pool
    /// <summary>
    /// false moves floorContact to the IgnoreAllyEnemyFloorContact layer; true restores the layer
    /// captured in Awake.
    /// </summary>
    public void ToggleFloorContact(bool allyCollisionOn = true)
    {
        if (allyCollisionOn)
            floorContact.layer = originalFloorContactLayermask;
        else
            floorContact.layer = LayerMask.NameToLayer("IgnoreAllyEnemyFloorContact");
    }

    /// <summary>
    /// Same pattern with the IgnoreEnemyFloorContact layer.
    /// </summary>
    public void ToggleEnemyFloorContact(bool givenStatus)
    {
        if (givenStatus)
            floorContact.layer = originalFloorContactLayermask;
        else
            floorContact.layer = LayerMask.NameToLayer("IgnoreEnemyFloorContact");
    }

    /// <summary>
    /// Restores spawn position, scale, rotation and full health (ModifiedValue), then enters the
    /// default state.
    /// </summary>
    public virtual void ResetEnemy()
    {
        transform.position = myOrigin;
        transform.localScale = originalScale;
        transform.eulerAngles = originalRotation;
        health.healthStat.CurrentValue = health.healthStat.ModifiedValue;
        fsm.ChangeState(fsm.defaultStateName);
    }
    #endregion

    /// <summary>
    /// An enemy targets allies with EnemyScaled attacks; an ally targets enemies with EnemyOnly.
    /// The hurt box and floor contact are renamed to match, and myOrigin moves to the current
    /// position. The final remove, remove, add leaves exactly one entry in the new group and none
    /// in the target group.
    /// </summary>
    public virtual void SetAffiliation(bool isEnemy = true)
    {
        myOrigin = transform.position;
        if (currentGroup != null)
            currentGroup.Remove(gameObject);
        if (isEnemy == true)
        {
            skillCategory = "EnemyScaled";
            targetGroup = GameController.allies;
            currentGroup = GameController.enemies;
            hurtBoxTransform.name = Globals.enemyHBStr;
            floorContact.name = Globals.enemyFCStr;
        }
        else
        {
            skillCategory = "EnemyOnly";
            targetGroup = GameController.enemies;
            currentGroup = GameController.allies;
            hurtBoxTransform.name = Globals.ffaHBStr;
            floorContact.name = Globals.ffaFCStr;
        }
        targetGroup.Remove(gameObject);
        currentGroup.Remove(gameObject);
        currentGroup.Add(gameObject);
    }

    /// <summary>
    /// Finds the free offset whose point (target + offset) is nearest by squared distance, starting
    /// from a 9999 ceiling, and switches only when the held offset's point is farther, returning
    /// the old one to the pool. Example: held point 9 squared units away, free one 4 away, so it
    /// switches. With none held the comparison is against the target itself, so a free offset is
    /// claimed only when its point is nearer than the target.
    /// </summary>
    public Vector2 GetSurroundPoint()
    {
        // Definitions
        Vector2 selfPosition = (Vector2)transform.position;
        Vector2 targetPosition = (Vector2)closestTargetInfo.position;

        Vector2 closestSurroundPoint = Vector2.zero;
        float surroundPointDist;
        float closestSurroundPointDist = 9999;
        for (int i = surroundPoints.Count - 1; i >= 0; i--)
        {
            surroundPointDist = Vector2.SqrMagnitude((targetPosition + surroundPoints[i]) - selfPosition);
            if (surroundPointDist < closestSurroundPointDist)
            {
                closestSurroundPointDist = surroundPointDist;
                closestSurroundPoint = surroundPoints[i];
            }
        }

        // Refresh surround point (if there's a more suitable option)
        if (closestSurroundPoint != Vector2.zero && Vector2.SqrMagnitude((targetPosition + currentSurroundPoint) - selfPosition) > closestSurroundPointDist)
        {
            ReleaseSurroundPoint();
            surroundPoints.Remove(closestSurroundPoint);
            currentSurroundPoint = closestSurroundPoint;
        }

        return currentSurroundPoint;
    }

    // Whether a target's location can be reached in a straight line or through pathfinding
    public bool CanApproachTarget(Vector3 startPos, Vector3 targetPos, float maxDist, LayerMask losLM, Dictionary<Vector2, Node> nodemap)
    {
        // The straight-line check runs first and the path search only when it fails; the path is
        // searched from targetPos to startPos.
        return HasLineOfSight((Vector2)startPos, (Vector2)targetPos, maxDist, losLM) || Pathfinder.GetPath(nodemap, targetPos, startPos, losLM) != null;
    }

    /// <summary>
    /// Links this enemy with each listed enemy closer than alertNearbyEnemiesRadius, 8 by default,
    /// in both directions and without duplicates. It runs once from Start, so later spawns link
    /// themselves to existing enemies, but the lists are not refreshed as enemies move.
    /// </summary>
    private void InitNearbyEnemyList()
    {
        GameObject curEnemy;
        Enemy curEnemyScript;
        Vector2 selfPosition = (Vector2)transform.position;
        for (int i = GameController.enemies.Count - 1; i >= 0; i--)
        {
            curEnemy = GameController.enemies[i];
            if (curEnemy == null || curEnemy == gameObject)
                continue;

            if (Vector2.Distance(selfPosition, curEnemy.transform.position) < alertNearbyEnemiesRadius)
            {
                curEnemyScript = curEnemy.GetComponent<Enemy>();
                if (curEnemyScript != null)
                {
                    if (!nearbyEnemyList.Contains(curEnemyScript))
                        nearbyEnemyList.Add(curEnemyScript);
                    if (!curEnemyScript.nearbyEnemyList.Contains(this))
                        curEnemyScript.nearbyEnemyList.Add(this);
                }
            }
        }
    }

    /// <summary>
    /// Searches for a target within maxAlertDistance; if one with a live transform is found, each
    /// neighbour that is calm, allowed to alert, and in a state whose name contains Idle or GoBack
    /// receives that same TargetInfo object, randomized cooldowns and the alert flag, without a
    /// state change. With setAlert the caller becomes alerted as well, randomizing its own
    /// cooldowns on its first alert.
    /// </summary>
    public void AlertNearbyEnemies(bool setAlert = true, bool callExitTransitions = false)
    {
        // Update target info
        UpdateTargetInfo(maxAlertDistance);

        // Alert nearbyEnemyCount
        if (closestTargetInfo != null && closestTargetInfo.transform != null)
        {
            Enemy curEnemy;
            // Iterates backwards; entries that are null are skipped, not removed.
            for (int i = nearbyEnemyList.Count - 1; i >= 0; i--)
            {
                curEnemy = nearbyEnemyList[i];
                if (curEnemy == null || curEnemy.alerted || !curEnemy.canAlertOthers)
                    continue;

                if (curEnemy.fsm.currentStateName.Contains("Idle") || curEnemy.fsm.currentStateName.Contains("GoBack"))
                {
                    curEnemy.closestTargetInfo = closestTargetInfo;
                    if (!curEnemy.alerted)
                        curEnemy.RandomizeExtraSkillCDs(0, 1.5f);
                    curEnemy.alerted = true;
                }
            }
        }
        if (setAlert)
        {
            if (!alerted)
                RandomizeExtraSkillCDs(0, 1.5f);
            alerted = true;
        }

        // FSM Handle exit transitions
        if (callExitTransitions && useExitTransitions)
        {
            // Exact name comparison, unlike the Contains checks above, so this runs only from
            // states named exactly Idle or GoBack.
            if (fsm.currentStateName == "Idle" || fsm.currentStateName == "GoBack")
                HandleExitTransitions();
        }
    }

    #region Movement
    // For chasing an approaching states
    public bool MoveToTargetOrFollowPath(bool chasingTarget, Vector3 startPos, Vector3 targetPos, float losRange, float moveToRadius = 0f, string moveAnimName = "Run", bool faceTarget = true)
    {
        // Straight line approach
        if (HasLineOfSight((Vector2)startPos, (Vector2)targetPos, losRange, lineOfSightLayerMask))
        {
            // Returns true when the call ended the movement by changing state or entering a skill,
            // false while still on the way. With line of sight, any path timing is stopped and the
            // enemy moves straight at targetPos; without it, a path is requested every
            // requestPathTime seconds and followed in between.
            ChaosStopwatch.Stop(requestPathStopwatchID);
            PlayAnimOnFaceDirChange(moveAnimName, targetPos, animFacingDirections, faceTarget);
            // A chaser tries skills before moving, so a ready skill in range takes precedence over
            // the walk.
            if (chasingTarget && HandleExtraSkills())
                return true;
            if (movement.MoveToTarget(targetPos, moveToRadius, 0f, false))
            {
                if (faceTarget)
                    FaceTarget(targetPos, animFacingDirections);
                // On arrival a chaser goes to Surround, Attack or the default state in that order
                // of preference; a non-chaser goes to the default state.
                if (chasingTarget)
                {
                    if (surroundTarget && fsm.HasState("Surround"))
                        fsm.ChangeState("Surround");
                    else if (fsm.HasState("Attack"))
                        fsm.ChangeState("Attack");
                    else
                        fsm.ChangeState(fsm.defaultStateName);
                }
                else
                    fsm.ChangeState(fsm.defaultStateName);
                return true;
            }
        }
        else
        {
            // hasLOS false keeps skills that require line of sight out of the choice.
            if (chasingTarget && HandleExtraSkills(false))
                return true;
            // Pathfinder approach
            if (ChaosStopwatch.Check(requestPathStopwatchID))
            {
                requestPathStopwatchID = ChaosStopwatch.Begin(requestPathTime);
                followingPath = false;
                // A result of -1 ends the approach: a chaser goes to GoBack when it has that
                // state, otherwise the default state is entered.
                if (FindAndTraversePath(traversableNodeMap, startPos, targetPos, minNodeDist, moveAnimName, faceTarget, animFacingDirections, true) == -1)
                {
                    fsm.ChangeState((chasingTarget && fsm.HasState("GoBack")) ? "GoBack" : fsm.defaultStateName);
                    return true;
                }
                followingPath = true;
            }
            else if (followingPath)
            {
                // Between requests, any non-zero result from following ends the path; a chaser
                // then decides again through HandleExitTransitions with the alert kept.
                if (FindAndTraversePath(traversableNodeMap, startPos, targetPos, minNodeDist, moveAnimName, faceTarget, animFacingDirections, false) != 0)
                {
                    followingPath = false;
                    if (chasingTarget)
                        HandleExitTransitions(true);
                    else
                        fsm.ChangeState(fsm.defaultStateName);
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Searches targetGroup within rangeOverride when positive, else CurrentAlertRadius, excluding
    /// this object; the line-of-sight mask is passed only with reqLOS, mask 0 otherwise. The result
    /// replaces closestTargetInfo even when it is null.
    /// </summary>
    public virtual TargetInfo UpdateTargetInfo(float rangeOverride = -1, bool reqLOS = false)
    {
        closestTargetInfo = GetClosestTarget(targetGroup, transform.position, (rangeOverride > 0) ? rangeOverride : CurrentAlertRadius, onlyTargetPlayers, null, gameObject, reqLOS, reqLOS ? lineOfSightLayerMask : 0);
        return closestTargetInfo;
    }
    /// <summary>
    /// Tests sight to the stored target position within CurrentAlertRadius using the enemy's own
    /// line-of-sight mask.
    /// </summary>
    public virtual bool HasTargetInfoLOS()
    {
        if (closestTargetInfo == null)
            return false;
        return HasLineOfSight(transform.position, closestTargetInfo.position, CurrentAlertRadius, lineOfSightLayerMask);
    }
    #endregion

    #region StateTransitions
    /// <summary>
    /// A calm enemy first alerts neighbours without alerting itself; setAlert can then switch
    /// alerted on, and nothing here switches it off. With a target: chase if it can move, has a
    /// ChaseState and is not at the target; otherwise try a skill, then Surround within
    /// surroundRadius, Attack with sight within attackRadius, else the default state. Without a
    /// target: GoBack if it can move, else default.
    /// </summary>
    public virtual void HandleExitTransitions(bool setAlert = false)
    {
        if (!useExitTransitions)
            return;

        if (!alerted && canAlertOthers)
            AlertNearbyEnemies(false);
        alerted = setAlert || alerted;
        UpdateTargetInfo();
        if (closestTargetInfo != null)
        {
            if (CanMove && fsm.HasState("Chase") && fsm.GetState("Chase") is ChaseState && !((ChaseState)fsm.GetState("Chase")).IsAtTarget())
                fsm.ChangeState("Chase");
            else
            {
                // Stored in hasLOS and reused for both the skill choice and the attack check
                // below.
                hasLOS = HasTargetInfoLOS();
                if (!HandleExtraSkills(hasLOS))
                {
                    if (surroundTarget && fsm.HasState("Surround") && !fsm.currentStateName.Contains("Surround") && closestTargetInfo.distance <= surroundRadius)
                        fsm.ChangeState("Surround");
                    else if (hasLOS && closestTargetInfo.distance <= attackRadius && fsm.HasState("Attack"))
                        fsm.ChangeState("Attack", true);
                    else
                        fsm.ChangeState(fsm.defaultStateName);
                }
            }
        }
        else
        {
            if (CanMove && fsm.HasState("GoBack"))
                fsm.ChangeState("GoBack");
            else
                fsm.ChangeState(fsm.defaultStateName);
        }
    }
    #endregion

    #region GeneralTasks
    /// <summary>
    /// Only before the first state change, when there is no previous state name: faces Down or
    /// Right with equal chance.
    /// </summary>
    public void RandomizeFacingDir()
    {
        if (fsm.previousStateName == string.Empty)
            facingDirection = (UnityEngine.Random.value < 0.5) ? FacingDirection.Down : FacingDirection.Right;
    }
    #endregion

    #region StaticEnemySpawn
    /// <summary>
    /// Takes a base name such as Knight and returns one of its five variants; a name without an
    /// entry throws KeyNotFoundException.
    /// </summary>
    public static string GetRandomElementalEnemyPrefab(string enemyName)
    {
        return enemyElementalVars[enemyName].GetRandomValue();
    }

    /// <summary>
    /// Effect only: pooled emitters stacked at offsets up to 2.75 units above emitPos, plus a ring
    /// of 30 dust particles on the ground.
    /// </summary>
    public static void PlayTeleportSmokeEffect(Vector3 emitPos)
    {
        PoolManager.GetPoolItem<ParticleEffect>("CursedAuraBurstEffect").Emit(6, emitPos + (Vector3.up * 0.5f), ParticleEffectOverrides.StartColorBlackAlpha0p25);
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(10, emitPos - (Vector3.right * 0.5f), ParticleEffectOverrides.StartLifeTimeOne); // Cloud up
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(10, emitPos + (Vector3.right * 0.5f), ParticleEffectOverrides.StartLifeTimeOne); // Cloud up
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(10, emitPos + (Vector3.up * 0.75f), ParticleEffectOverrides.StartLifeTimeOne); // Cloud up
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(10, emitPos + (Vector3.up * 1.5f), ParticleEffectOverrides.StartLifeTimeOne); // Cloud up
        PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(10, emitPos + (Vector3.up * 2.25f), ParticleEffectOverrides.StartLifeTimeOne); // Cloud up
        PoolManager.GetPoolItem<ParticleEffect>("SmokeSmallEmitter").Emit(10, emitPos + (Vector3.up * 2f), ParticleEffectOverrides.StartLifeTimeOne); // Cloud up
        PoolManager.GetPoolItem<ParticleEffect>("SmokeSmallEmitter").Emit(8, emitPos + (Vector3.up * 2.75f), ParticleEffectOverrides.StartLifeTimeOne); // Cloud up
        DustEmitter dustBurst = PoolManager.GetPoolItem<DustEmitter>();
        dustBurst.EmitCircle(30, 0.15f, -1, -1, emitPos); // Ground cloud up

    }
    #endregion

    /// <summary>
    /// Straight dash toward or away from the target. IsReady computes dashVector, the destination
    /// and its safety, so it must run right before OnEnter, which turns the destination into a
    /// duration at dashSpeed and pushes speed, duration and airborne modifiers onto the owner.
    /// FixedUpdate advances the dash until it stops; Update then waits on the exit stopwatch,
    /// bypassing the base windup phase.
    /// </summary>
    public class DashState : SkillState
    {
        #region DashVariables
        public bool dashRandom;
        public bool dashAway;
        public float dashSpeed;
        public float dashDuration;
        public float dashRange;
        /// <summary>
        /// dashOverPits lets IsReady accept early when a pit lies between the enemy and its target;
        /// onlyDashOverPits rejects every other case with a 0.5 s cooldown.
        /// </summary>
        public bool dashOverPits;
        public bool onlyDashOverPits;
        /// <summary>
        /// Radius of the random vector added to the aim before normalizing; 0 aims straight.
        /// </summary>
        public float randomOffSet;
        /// <summary>
        /// When true, floor contact moves to the IgnoreAllyEnemyFloorContact layer for the dash.
        /// </summary>
        public bool disableFloorContact;
        public bool playDashEffects;
        #endregion

        #region State
        public bool isDashing;
        public Vector2 dashVector;
        public Vector2 destinationPosition;
        public bool destinationIsSafe;
        public float distanceTodestination;
        /// <summary>
        /// Copied from dashOverPits on each entry and false before the first one, so the pit case
        /// in IsReady can only accept after one dash has started.
        /// </summary>
        public bool allowReset;
        #endregion

        #region Modifiers
        public NumVarStatMod dashSpeedMod, dashDurationMod;
        public BoolVarStatMod airborneStatMod;
        #endregion

        /// <summary>
        /// When dashing toward a target closer than dashRange, the destination is the target itself
        /// instead of the full range.
        /// </summary>
        public bool trackTarget = true;
        public bool getRandomNearby = true;

        /// <summary>
        /// If the skill's difficulty is already met here, the owner's line-of-sight mask is set to
        /// walls and obstacles for all its checks. The speed and duration modifiers share the ID
        /// dashOverride with DiagonalDashState's, which is the ID OnExit removes.
        /// </summary>
        public DashState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) 
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            if (newReq <= parent.CurrentDifficulty)
                parent.lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;

            playPowerUpAudio = false;
            dashOverPits = false;
            onlyDashOverPits = false;
            dashRandom = false;
            dashAway = false;
            dashSpeed = 30f;
            dashRange = 6f;
            randomOffSet = 0f;
            disableFloorContact = true;
            playDashEffects = true;

            dashSpeedMod = new NumVarStatMod("dashOverride", dashSpeed, 10, VarStatModType.OverrideWithMods, false);
            dashDurationMod = new NumVarStatMod("dashOverride", dashDuration, 10, VarStatModType.OverrideWithMods, false);
            airborneStatMod = new BoolVarStatMod(skillID, true, 5);
        }

        /// <summary>
        /// Needs a movable owner and a target, otherwise a 1 s cooldown is forced. It then fixes
        /// dashVector and destinationPosition for OnEnter and rejects a destination that is zero or
        /// overlaps the pit layer, again with a 1 s cooldown.
        /// </summary>
        public override bool IsReady()
        {
            if (!base.IsReady())
                return false;

            if (!parent.CanMove || parent.closestTargetInfo == null)
            {
                StartCooldown(1f);
                return false;
            }

            dashVector = GetDashVector(parent.closestTargetInfo.position);
            destinationPosition = GetDestinationVector(parent.transform.position, parent.closestTargetInfo.position);
            // The destination counts as safe only when it is non-zero and IsCircleClear returns true
            // for it on the pit layer.
            destinationIsSafe = destinationPosition != Vector2.zero && Globals.IsCircleClear(destinationPosition, 0.25f, ChaosCollisions.layerPit);
            if (!destinationIsSafe)
            {
                StartCooldown(1f);
                return false;
            }

            // With dashOverPits and allowReset, the dash is accepted when the pit-layer sight
            // check toward the target, limited to 1.5 units, fails.
            if (dashOverPits && allowReset && !Entity.HasLineOfSight(parent.transform.position, parent.closestTargetInfo.position, 1.5f, ChaosCollisions.layerPit, true))
                return true;

            if (onlyDashOverPits)
            {
                StartCooldown(0.5f);
                return false;
            }
            return true;
        }

        /// <summary>
        /// A random point inside a circle of radius randomOffSet.
        /// </summary>
        public virtual Vector2 GetRandomVector()
        {
            return UnityEngine.Random.insideUnitCircle * randomOffSet;
        }

        /// <summary>
        /// With dashRandom each call flips a coin for dashAway and leaves it set. Example: target 4
        /// units to the right with no offset gives (1, 0), or (-1, 0) when dashing away.
        /// </summary>
        public virtual Vector2 GetDashVector(Vector2 givenTargetLoc)
        {
            if (dashRandom)
                dashAway = Globals.RandBool;
            return ((givenTargetLoc - (Vector2)parent.transform.position) * (dashAway ? -1 : 1) + GetRandomVector()).normalized;
        }

        /// <summary>
        /// Example: from (0, 0) with a target at (10, 0) and range 6, the end is (6, 0); the
        /// linecast stops at the first wall or obstacle and the point is pulled back 0.25 along
        /// dashVector, giving (5.75, 0) in open ground. A target at (3, 0) is used directly and
        /// becomes (2.75, 0).
        /// </summary>
        public virtual Vector2 GetDestinationVector(Vector2 givenPosition, Vector2 givenTargetLoc)
        {
            return Globals.GetLinecastVector(givenPosition, (!dashAway && trackTarget && Vector2.Distance(givenPosition, givenTargetLoc) < dashRange) ? givenTargetLoc : givenPosition + (dashVector * dashRange),
                                             ChaosCollisions.layerAllWallAndObst) - (dashVector * 0.25f);
        }

        /// <summary>
        /// dashVector is recomputed from the stored destination so the dash ends there, and
        /// duration is distance over speed, for example 5.75 / 30 ≈ 0.19 s. The prevent-fall
        /// collider is off for the dash.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            parent.anim.Play(castingAnimName, -1, 0f);

            dashVector = (destinationPosition - (Vector2)parent.transform.position).normalized;
            distanceTodestination = Vector2.Distance(parent.transform.position, destinationPosition);
            dashDuration = distanceTodestination / dashSpeed;
            allowReset = dashOverPits;

            parent.movement.dashVector = dashVector;
            dashSpeedMod.modValue = dashSpeed;
            dashDurationMod.modValue = dashDuration;
            parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
            parent.movement.dashDurationStat.AddMod(dashDurationMod);
            parent.movement.dashTimer = dashDuration;
            parent.airborneStat.AddMod(airborneStatMod);

            if (playDashEffects)
                PlayDashEffects();

            isDashing = true;
            parent.ToggleFloorContact(!disableFloorContact);
            parent.TogglePreventFallCollider(false);
        }

        /// <summary>
        /// Waits for the dash to end and the exit stopwatch begun by IsDashing to finish.
        /// </summary>
        public override void Update()
        {
            if (!isDashing && ChaosStopwatch.Check(exitStopwatchID))
                ExitTransition();
        }

        /// <summary>
        /// Once IsDashing returns false it is not called again during this entry.
        /// </summary>
        public override void FixedUpdate()
        {
            if (isDashing)
                isDashing = IsDashing();
        }

        public override void OnExit()
        {
            base.OnExit();

            parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod.ID);
            parent.movement.dashDurationStat.RemoveMod(dashDurationMod.ID);
            parent.movement.EndMovement();
            parent.ToggleFloorContact(true);
            parent.airborneStat.RemoveMod(airborneStatMod);
            parent.TogglePreventFallCollider(true);
        }

        /// <summary>
        /// While DashToTarget returns false, the dash continues if dashSpeed squared (900 at the
        /// default 30) exceeds Fall.minSqrVelocityToNotFall or the 2-unit line ahead passes the
        /// sight check. Otherwise, or once DashToTarget returns true, the exit stopwatch begins
        /// with exitTime and false is returned.
        /// </summary>
        public virtual bool IsDashing()
        {
            if (!parent.movement.DashToTarget())
            {
                if (dashSpeed * dashSpeed > Fall.minSqrVelocityToNotFall ||
                    Entity.HasLineOfSight(parent.transform.position, parent.transform.position + (Vector3)(dashVector * 2f), 5f, ChaosCollisions.layerAll))
                    return true;
            }
            exitStopwatchID = ChaosStopwatch.Begin(exitTime);
            return false;
        }

        /// <summary>
        /// The dust burst is rotated by the angle of the reversed dash direction and emitted at the
        /// enemy's feet.
        /// </summary>
        public virtual void PlayDashEffects()
        {
            SoundManager.PlayAudioWithDistance("StandardDash", (Vector2)parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
            PoolManager.GetPoolItem<DashAirBurst>().Burst(parent.hurtBoxTransform.position, parent.movement.dashVector, true);
            DustEmitter dustBurst = PoolManager.GetPoolItem<DustEmitter>();
            dustBurst.EmitDirBurst(15, Globals.GetRotationVector(-dashVector).z, -1f, -1f, -1f, parent.transform.position);
        }
    }

    /// <summary>
    /// Two-leg dash toward a free spot near the target. With a unit perpendicular, each leg is 45°
    /// off the straight line, on opposite sides, and its length is the straight distance times
    /// 0.7071, so the two legs together cover it: for 10 units, two legs of 7.071 at speed 30 last
    /// about 0.236 s each. A delay may separate the legs.
    /// </summary>
    public class DiagonalDashState : SkillState
    {
        #region DashVariables
        /// <summary>
        /// Ends the skill after the first leg.
        /// </summary>
        public bool singleDash;
        private float dashDistance;
        private Vector2 currentPosition, targetLocation, diffVector, perpendVector, primaryDashVector, secondaryDashVector;

        public NumVarStatMod dashSpeedMod, dashDurationMod;
        public BoolVarStatMod airborneStatMod;
        #endregion

        #region State
        private bool positiveArc;
        private bool isDashing, dashComplete, firstDashComplete, dashEffectPlayed;

        /// <summary>
        /// Pause between legs; the stopwatch is built from the value dashDelay holds when the
        /// constructor runs.
        /// </summary>
        public float dashDelay;
        private ChaosQuickStopwatch delayStopwatch;

        /// <summary>
        /// Chance, rolled once after the first leg, of re-entering this state; 0 or less skips the
        /// roll.
        /// </summary>
        public float repeatChance;
        private bool repeatChecked;
        #endregion

        public float dashSpeed = 30f;
        public float dashDuration = 0.125f;

        public DiagonalDashState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) 
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            if (newReq <= parent.CurrentDifficulty)
                parent.lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;

            playPowerUpAudio = false;
            delayStopwatch = new ChaosQuickStopwatch(dashDelay);

            dashSpeedMod = new NumVarStatMod("dashOverride", dashSpeed, 10, VarStatModType.OverrideWithMods, false);
            dashDurationMod = new NumVarStatMod("dashOverride", dashDuration, 10, VarStatModType.OverrideWithMods, false);
            airborneStatMod = new BoolVarStatMod(skillID, true, 5);
        }

        public override bool IsReady()
        {
            return parent.CanMove && base.IsReady();
        }

        /// <summary>
        /// When no free spot is found (Vector2.zero), the cooldown starts and the state leaves
        /// before base.OnEnter, so no in-progress flag or effect is set. The side of the first leg
        /// is chosen at random.
        /// </summary>
        public override void OnEnter()
        {
            targetLocation = (parent.closestTargetInfo == null) ? Vector2.zero : Entity.GetAvailableNearbyLocation(parent.closestTargetInfo.position, false, true);
            if (targetLocation == Vector2.zero)
            {
                StartCooldown();
                ExitTransition();
                return;
            }

            base.OnEnter();

            currentPosition = (Vector2)parent.transform.position;
            dashDistance = Vector2.Distance(targetLocation, currentPosition) * 0.7071f;
            diffVector = (targetLocation - currentPosition).normalized;
            perpendVector = Globals.GetPerpendicular(diffVector, UnityEngine.Random.value < 0.5f);
            primaryDashVector = (diffVector + perpendVector).normalized;
            secondaryDashVector = (diffVector - perpendVector).normalized;

            dashDuration = dashDistance / dashSpeed;
            dashSpeedMod.modValue = dashSpeed;
            dashDurationMod.modValue = dashDuration;
            parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
            parent.movement.dashDurationStat.AddMod(dashDurationMod);
            parent.movement.dashTimer = dashDuration;

            targetVector = primaryDashVector;
            parent.movement.dashVector = targetVector;

            isDashing = true;
            firstDashComplete = false;
            dashEffectPlayed = false;
            // Starts true when repeatChance cannot trigger, which skips the roll.
            repeatChecked = repeatChance <= 0f;

            parent.ToggleFloorContact(false);
            parent.TogglePreventFallCollider(false);
            parent.airborneStat.AddMod(airborneStatMod);
            parent.FaceTarget(currentPosition + targetVector, parent.animFacingDirections);
            parent.anim.Play(castingAnimName, -1, 0f);
        }

        /// <summary>
        /// Does nothing while the leg delay runs. It plays effects once per leg, rolls the repeat
        /// once after the first leg, and leaves once dashComplete and firstDashComplete both hold;
        /// it also re-arms isDashing for the second leg, since FixedUpdate clears it at the end of
        /// each leg.
        /// </summary>
        public override void Update()
        {
            if (delayStopwatch.IsRunning)
                return;

            if (!dashEffectPlayed)
            {
                dashEffectPlayed = true;
                PlayDashEffects(targetVector);
            }

            if (firstDashComplete && !repeatChecked)
            {
                if (UnityEngine.Random.value < repeatChance)
                {
                    fsm.ChangeState(name, true);
                    return;
                }
                repeatChecked = true;
            }

            isDashing = !(dashComplete && firstDashComplete);
            if (!isDashing)
                ExitTransition();
        }

        /// <summary>
        /// At the end of the first leg, dashComplete and dashEffectPlayed take singleDash: a single
        /// dash is then finished, otherwise the second leg gets its own effects. The second leg
        /// starts at once without a delay, or after the delay with the Idle animation.
        /// </summary>
        public override void FixedUpdate()
        {
            if (!isDashing)
                return;

            currentPosition = (Vector2)parent.transform.position;
            dashComplete = parent.movement.DashToTarget(null, false, false, false);
            if (dashComplete)
            {
                isDashing = false;
                if (!firstDashComplete)
                {
                    firstDashComplete = true;
                    dashComplete = singleDash;
                    dashEffectPlayed = singleDash;
                    if (singleDash)
                        return;

                    targetVector = secondaryDashVector;
                    parent.movement.dashVector = targetVector;
                    parent.FaceTarget(currentPosition + targetVector, parent.animFacingDirections);
                    if (dashDelay > 0f)
                    {
                        delayStopwatch.IsRunning = true;
                        parent.anim.Play("Idle", -1, 0f);
                    }
                    else
                        dashComplete = parent.movement.DashToTarget();
                }
                return;
            }
            parent.anim.Play(castingAnimName, -1, 0f);
        }

        public override void OnExit()
        {
            base.OnExit();

            parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod.ID);
            parent.movement.dashDurationStat.RemoveMod(dashDurationMod.ID);
            parent.movement.EndMovement();
            parent.ToggleFloorContact(true);
            parent.TogglePreventFallCollider(true);
            parent.airborneStat.RemoveMod(airborneStatMod);
        }

        /// <summary>
        /// The burst angle is measured from up to the vector with its y mirrored.
        /// </summary>
        public void PlayDashEffects(Vector2 givenVector)
        {
            SoundManager.PlayAudioWithDistance("StandardDash", (Vector2)parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
            PoolManager.GetPoolItem<DashAirBurst>().Burst(parent.hurtBoxTransform.position, givenVector, true);
            DustEmitter dustBurst = PoolManager.GetPoolItem<DustEmitter>();
            dustBurst.EmitDirBurst(15, Globals.Vector3AngleWithPivot(Vector3.up, Vector3.zero, new Vector3(givenVector.x, -givenVector.y, 0f)), -1f, -1f, -1f, parent.transform.position);
        }
    }

    /// <summary>
    /// Speed burst toward the target. The state exits once the charge-up wait ends, but the
    /// coroutine started on the owner keeps the modifiers, the trail and enemySkillUseInProgress
    /// until the rush stops; the empty OnExit leaves the power-up effect and the flag to that
    /// coroutine.
    /// </summary>
    public class RushState : SkillState
    {
        #region AttackVariables
        public float maxRushTime = 2f;
        /// <summary>
        /// Speed multiplier reached at DifficultyValue 1; maxRushTime caps the rush in seconds.
        /// </summary>
        public float rushSpeedIncrease = 1.75f;
        #endregion

        #region CastVariables
        #region ReadOnly
        private GameObject rushTrailPrefab;
        #endregion

        #region Modifiers
        private NumVarStatMod animSpeedMod;
        private NumVarStatMod rushSpeedMod;
        #endregion

        #region State
        private bool chargeUpComplete;
        #endregion
        #endregion

        public RushState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) 
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            rushTrailPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/RushTrail.prefab");

            // Doubles animation speed while rushing, applied and removed through animSpeedHandler.
            animSpeedMod = new NumVarStatMod(skillID, 2, 10, VarStatModType.Multiplicative, false);
            rushSpeedMod = new NumVarStatMod(skillID, rushSpeedIncrease, 10, VarStatModType.Multiplicative, false);
        }

        public override bool IsReady()
        {
            return (base.IsReady() && parent.CanMove);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();
            chargeUpComplete = false;
            SoundManager.PlayAudioWithDistance("RushChargeUp", (Vector2)parent.transform.position);
            // Example: DifficultyValue 0.5 gives 1 + 0.5 × 0.75 = 1.375.
            rushSpeedMod.modValue = Mathf.Lerp(1f, rushSpeedIncrease, currentDiffValue);
            parent.StartCoroutine(Rushing());
        }

        /// <summary>
        /// Plays the directional attack animation each frame until the coroutine reports the
        /// charge-up done.
        /// </summary>
        public override void Update()
        {
            parent.anim.PlayDirectional("Attack" + parent.facingDirection);
            if (chargeUpComplete)
                ExitTransition();
        }

        public override void OnExit()
        {
        }

        /// <summary>
        /// Attaches the trail to the hurt box (or the body), waits StdWindupTime, adds the
        /// modifiers, then keeps going until maxRushTime passes, the state name contains Attack,
        /// Hurt or Dead, no target remains, or the target is within attackRadius; cleanup follows
        /// the loop.
        /// </summary>
        private IEnumerator Rushing()
        {
            parent.enemySkillUseInProgress = true; // if skill chosen during windup -> Quit windup + change state

            Transform trailParentTrans = (parent.hurtBoxTransform == null) ? parent.transform : parent.hurtBoxTransform;
            GameObject trail = Instantiate(rushTrailPrefab, trailParentTrans.position, Quaternion.identity);
            trail.transform.SetParent(trailParentTrans); // Play trail during windup -> destroy after

            yield return new WaitForSeconds(StdWindupTime);

            chargeUpComplete = true;

            int rushStopwatchID = ChaosStopwatch.Begin(maxRushTime);
            parent.movement.moveSpeedStat.AddMod(rushSpeedMod);
            parent.animSpeedHandler.Modify(animSpeedMod, true);

            // One frame passes before the first loop check.
            yield return null;
            while (!ChaosStopwatch.Check(rushStopwatchID) && !fsm.currentStateName.Contains("Attack") && !fsm.currentStateName.Contains("Hurt") && !fsm.currentStateName.Contains("Dead") &&
                   parent.UpdateTargetInfo() != null && Vector2.Distance(parent.transform.position, parent.closestTargetInfo.position) > parent.attackRadius)
                yield return null;

            DeactivatePowerUpEffect();
            Destroy(trail);
            parent.movement.moveSpeedStat.RemoveMod(rushSpeedMod.ID);
            parent.animSpeedHandler.Modify(animSpeedMod, false);
            parent.enemySkillUseInProgress = false;
        }
    }

    /// <summary>
    /// Airborne leap carrying the attack. OnEnter primes the dash modifiers and the windup
    /// stopwatch. After the windup, base Update calls ExecuteSkill every frame: the first call
    /// starts the lunge, FixedUpdate advances it until DashToTarget completes, OnLungeComplete
    /// queues the exit, and the next ExecuteSkill call marks the windup done so the exit stopwatch
    /// is awaited.
    /// </summary>
    public class LungeState : SkillState
    {
        #region AnimVars
        public string attackAnimName = "Attack";
        public bool appendFacingDirectionToAtkAnim = true;
        public float attackAnimActiveTime;

        /// <summary>
        /// Attack info used during the lunge, separate from the owner's attackSkillID that OnExit
        /// puts back.
        /// </summary>
        public string attackSkillID = string.Empty;
        #endregion

        #region DashVariables
        public float dashSpeed = 20f;
        public float dashDuration = 0.15f;

        private string originalAttackSkillID;
        public NumVarStatMod dashSpeedMod, dashDurationMod;
        public BoolVarStatMod airborneStatMod;
        #endregion

        #region State
        public bool rotationalAttackAnim;
        public Vector2 rotationVec;

        private bool attackAudioPlayed;
        public bool lungeStarted, lungeCompleted;
        #endregion

        public LungeState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) 
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            airborneStatMod = new BoolVarStatMod(skillID, true, 5);
            dashSpeedMod = new NumVarStatMod(skillID, dashSpeed, 10, VarStatModType.OverrideWithMods, false);
            dashDurationMod = new NumVarStatMod(skillID, dashDuration, 10, VarStatModType.OverrideWithMods, false);
        }

        /// <summary>
        /// An owner that cannot move leaves right after base.OnEnter, which has already started the
        /// cooldown. dashVector takes the targetVector just computed. windupTime is fixed on the
        /// first entry to twice StdWindupTime, for example 0.85 s at difficulty 1, and kept for
        /// later entries.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            if (!parent.CanMove)
            {
                ExitTransition();
                return;
            }

            parent.movement.EndMovement();
            parent.movement.dashVector = targetVector;

            if (windupTime < 0)
                windupTime = StdWindupTime * 2;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);

            lungeStarted = false;
            lungeCompleted = false;

            // atkFunctionsOverrides
            if (parent.attack != null)
                parent.attack.SetAttackInfo(parent.skillCategory, attackSkillID);

            // airborneDashModifications
            dashSpeedMod.modValue = dashSpeed;
            dashDurationMod.modValue = dashDuration;
            parent.movement.dashSpeedStat.AddMod(dashSpeedMod);
            parent.movement.dashDurationStat.AddMod(dashDurationMod);

            parent.movement.dashTimer = dashDuration;

            attackAudioPlayed = false;
            SoundManager.PlayAudioWithDistance("AirWindup", (Vector2)parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);

            parent.TogglePreventFallCollider(false);
        }

        /// <summary>
        /// Advances the lunge between its start in ExecuteSkill and its completion.
        /// </summary>
        public override void FixedUpdate()
        {
            if (lungeStarted && !lungeCompleted)
            {
                if (parent.movement.DashToTarget())
                    OnLungeComplete();
            }
        }

        /// <summary>
        /// Without a casting animation, the attack animation plays during the windup, with the
        /// facing direction appended when enabled.
        /// </summary>
        public override void WindupUpdate()
        {
            if (castingAnimName == string.Empty)
                parent.anim.PlayDirectional(attackAnimName + (appendFacingDirectionToAtkAnim ? parent.facingDirection.ToString() : string.Empty));
            else
                parent.anim.Play(castingAnimName);
        }

        /// <summary>
        /// The modifiers are removed by object, the owner's attack info is restored, and floor
        /// contact returns to its original layer through the default argument true.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();

            // Remove modifiers
            parent.airborneStat.RemoveMod(airborneStatMod);
            parent.movement.dashSpeedStat.RemoveMod(dashSpeedMod);
            parent.movement.dashDurationStat.RemoveMod(dashDurationMod);

            parent.movement.EndMovement();
            parent.attack.SetAttackInfo(parent.skillCategory, parent.attackSkillID);

            parent.TogglePreventFallCollider(true);
            parent.ToggleFloorContact();
        }

        public override void ExecuteSkill()
        {
            if (lungeCompleted)
                base.ExecuteSkill();

            if (!lungeStarted)
            {
                lungeStarted = true;

                parent.airborneStat.AddMod(airborneStatMod);
                parent.ToggleFloorContact(false);

                // Rotates the attack transform toward the aim, with x mirrored when facing left,
                // and starts the animation at attackAnimActiveTime.
                if (rotationalAttackAnim)
                {
                    rotationVec = targetVector;
                    if (!parent.isFacingRight)
                        rotationVec.x *= -1;

                    parent.attack.transform.localEulerAngles = Globals.GetRotationVector(rotationVec);
                    parent.anim.Play(attackAnimName, -1, attackAnimActiveTime);
                }
                else
                    parent.anim.PlayDirectional(attackAnimName + (appendFacingDirectionToAtkAnim ? parent.facingDirection.ToString() : string.Empty), -1, attackAnimActiveTime);

                // Play audio
                if (!attackAudioPlayed && parent.attackAudioID != string.Empty)
                {
                    attackAudioPlayed = true;

                    SoundManager.PlayAudioWithDistance(parent.attackAudioID, (Vector2)parent.transform.position, null, 24f,
                                                       -1f, UnityEngine.Random.Range(parent.minPitch, parent.maxPitch));
                }
            }
        }

        /// <summary>
        /// exitTime is fixed to StdExitTime on first use; base.ExecuteSkill begins the exit
        /// stopwatch again on the next frame with the same exitTime.
        /// </summary>
        public virtual void OnLungeComplete()
        {
            lungeCompleted = true;
            DeactivatePowerUpEffect();

            parent.airborneStat.RemoveMod(airborneStatMod);
            exitQueued = true;
            if (exitTime < 0)
                exitTime = StdExitTime;
            exitStopwatchID = ChaosStopwatch.Begin(exitTime);
        }
    }

    /// <summary>
    /// Area spell: OnEnter chooses a point at most castRange from the enemy toward the target and
    /// draws a casting circle that lasts the windup; ExecuteSkill spawns the Blizzard there and
    /// hands it the circle. Leaving before the windup ends resets the circle.
    /// </summary>
    public class BlizzardState : SkillState
    {
        private CastingCircle castingCircle;
        public Color castingCircleColor;
        public Vector2 targetLocation;

        public float blizzardRadius = 4;
        public int maxHits = 10;
        public float castRange = 5;

        public BlizzardState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) 
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            castRange = 5f;
            castingCircleColor = CastingCircle.enemyColor;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.anim.Play(castingAnimName);

            // Example: enemy at (0, 0), target at (8, 6), castRange 5: the offset (8, 6) has
            // length 10 and is scaled to (4, 3), which is the cast point.
            targetLocation = (Vector2)((parent.closestTargetInfo == null) ? parent.transform.position : parent.closestTargetInfo.position - parent.transform.position);
            if (targetLocation.magnitude > castRange)
                targetLocation = (targetLocation).normalized * castRange;
            targetLocation += (Vector2)parent.transform.position;

            // Fixed on the first entry to twice StdExitTime, 1.5 s at difficulty 0, and reused
            // afterwards.
            if (windupTime < 0)
                windupTime = StdExitTime * 2;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);

            castingCircle = CastingCirclePool.Spawn("Draw", targetLocation, false, null, true, false, 0, blizzardRadius, 0, castingCircleColor, windupTime);
            SoundManager.PlayAudioWithDistance("WindHowl", (Vector2)parent.transform.position, null, 24f, 1f);
        }

        public override void OnExit()
        {
            base.OnExit();

            if (!WindupCheck && castingCircle != null)
                castingCircle.Reset();
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            Blizzard newBlizzard = ChaosInst<Blizzard>(Blizzard.Prefab, targetLocation);
            newBlizzard.attackBox.SetAttackInfo(parent.skillCategory, skillID);
            newBlizzard.maxHitCount = maxHits;
            newBlizzard.castingCircle = castingCircle;
            newBlizzard.castingCircleColor = castingCircleColor;

            CameraController.ShakeCamera(1f);
        }
    }

    /// <summary>
    /// OnEnter plays the cast; halfway through stealthEnterTime the power-up effect is removed and
    /// the stealth colours go on, and at the end StealthMode starts on the owner and the state
    /// exits. StealthMode hides the chosen parts, slows movement and keeps the owner out of
    /// GameController.enemies until the duration ends, a non-hit-stun hit ends it, or an interrupt
    /// state begins.
    /// </summary>
    public class StealthState : SkillState
    {
        #region StealthReferences
        public SpriteRenderer parentSprite;
        public SpriteRenderer parentShadowSprite;
        #endregion

        #region StealthVariables
        public float stealthEnterTime;
        public float stealthDuration;
        /// <summary>
        /// Value of the multiplicative move speed modifier while stealthed.
        /// </summary>
        public float stealthMoveSpeedReduction;

        public bool endStealth;
        public bool isStealthed;
        private bool effectDeactivated;
        #endregion

        #region ClassToggleVariables
        public bool disableParentSprite;
        public bool disableShadowSprite = true;
        public bool disableHurtBox;
        public bool disableFloorCollider;

        private AnimationClip stealthAnim;

        public int stealthStopwatchID = -1;
        public Color outlineColor = new Color32(200, 200, 200, 30);
        public Color stealthColor = new Color32(0, 0, 0, 30);
        /// <summary>
        /// Material values saved on each entry, before any outline change, and written back when
        /// stealth effects are turned off.
        /// </summary>
        public Color prevFlashColor, prevOutlineColor;
        public float prevFlashAmount;
        private Material curMaterial;
        #endregion

        #region InterruptVariables
        /// <summary>
        /// A state whose name contains any of these ends StealthMode's loop; after
        /// flashAlteringStates the saved flash amount is not restored.
        /// </summary>
        public string[] interruptStates;

        public string[] flashAlteringStates;
        public bool ignoreFlashAlteringStates;

        /// <summary>
        /// Set when a hit without hit stun ended stealth; it forces the flash amount to be
        /// restored.
        /// </summary>
        public bool noHitStunInterrupt;
        #endregion

        public StealthState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) 
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            parentSprite = null;
            parentShadowSprite = null;
            stealthEnterTime = 1;
            stealthDuration = 3;
            stealthMoveSpeedReduction = -0.25f;

            disableHurtBox = false;
            disableParentSprite = false;
            disableFloorCollider = false;

            interruptStates = new string[] { "Attack", "Hurt", "Dead", "Fall" };

            flashAlteringStates = new string[] { "Hurt", "Dead", "Fall" };

            usePowerUpEffect = false;
            playPowerUpAudio = false;
        }

        /// <summary>
        /// Saves the material values before base.OnEnter and ActivatePowerUpEffect can change the
        /// outline. usePowerUpEffect is false here, so the effect is started explicitly and base
        /// OnExit does not undo it.
        /// </summary>
        public override void OnEnter()
        {
            curMaterial = parent.spriteRenderer.material;
            prevFlashColor = curMaterial.GetColor("_FlashColor");
            prevFlashAmount = curMaterial.GetFloat("_FlashAmount");
            prevOutlineColor = curMaterial.GetColor("_OutlineColor");

            if (stealthAnim == null)
                stealthAnim = parent.anim.GetAnimClip(castingAnimName);

            base.OnEnter();
            parent.anim.Play(castingAnimName);
            ActivatePowerUpEffect(spellCastColor);
			stealthStopwatchID = ChaosStopwatch.Begin(stealthEnterTime);

			endStealth = false;
            effectDeactivated = false;
        }

        /// <summary>
        /// Example with stealthEnterTime 1: past 0.5 s the cast effect is removed without the armor
        /// burst and the stealth colours go on; at 1 s stealth mode starts and the state exits.
        /// </summary>
        public override void Update()
        {
            float castTimePercentage = ChaosStopwatch.GetTimePercentage(stealthStopwatchID);
            if (!effectDeactivated && castTimePercentage > 0.5f)
            {
                effectDeactivated = true;
                DeactivatePowerUpEffect(true);
                ToggleStealthEffects(true);
            }
            if (castTimePercentage >= 1)
            {
                parent.StartCoroutine(StealthMode());
                ExitTransition();
            }
        }

        /// <summary>
        /// The stealth look is reverted when the next state's name contains an interrupt state, for
        /// example a Hurt state during the cast.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            if (!effectDeactivated)
                DeactivatePowerUpEffect();

            if (!StealthCheck(false))
                ToggleStealthEffects();
        }

        /// <summary>
        /// Stops any armor flash-in first so it cannot overwrite the stealth outline. ignoreFlash
        /// leaves _FlashAmount as it is while the colours are still restored.
        /// </summary>
        public virtual void ToggleStealthEffects(bool status = false, bool ignoreFlash = false)
        {
            if (parent.armorFlashInCoroutine != null)
                parent.StopCoroutine(parent.armorFlashInCoroutine);

            if (status)
            {
                curMaterial.SetColor("_FlashColor", stealthColor);
                parent.SetOutlineColor(outlineColor);
                curMaterial.SetFloat("_FlashAmount", 1);
            }
            else
            {
                curMaterial.SetColor("_FlashColor", prevFlashColor);
                if (!ignoreFlash)
                    curMaterial.SetFloat("_FlashAmount", prevFlashAmount);
                parent.SetOutlineColor(prevOutlineColor);
            }
        }
        /// <summary>
        /// Each part is hidden only when its toggle is set and the part exists; the colour effects
        /// follow the same status.
        /// </summary>
        public virtual void ToggleStealth(bool status = false, bool ignoreFlash = false)
        {
            if (disableParentSprite && parentSprite != null)
                parentSprite.gameObject.SetActive(!status);
            if (disableShadowSprite && parentShadowSprite != null)
                parentShadowSprite.gameObject.SetActive(!status);
            if (disableHurtBox && parent.hurtBoxCollider != null)
                parent.hurtBoxTransform.gameObject.SetActive(!status);
            if (disableFloorCollider && parent.floorCollider != null)
                parent.floorContact.SetActive(!status);

            isStealthed = status;
            ToggleStealthEffects(status, ignoreFlash);
        }

        public void EndStealth()
        {
            endStealth = true;
            isStealthed = false;
        }

        /// <summary>
        /// Only hits that cannot hit-stun end stealth here; hits that can hit-stun return without
        /// ending it.
        /// </summary>
        public void OnTakeDamage(AttackInfo givenAtkInfo, Entity attackEntity = null)
        {
            if (givenAtkInfo.canHitStun)
                return;
            EndStealth();
            noHitStunInterrupt = true;
        }

        public virtual IEnumerator StealthMode()
        {
            noHitStunInterrupt = false;
            ToggleStealth(true);
            int durationStopwatchID = ChaosStopwatch.Begin(stealthDuration);

            // A new modifier is created on each stealth and removed at the end by its ID
            // StealthSlow.
            parent.movement.moveSpeedStat.AddMod(new NumVarStatMod("StealthSlow", stealthMoveSpeedReduction, 5, VarStatModType.Multiplicative, false));
            GameController.enemies.Remove(parent.gameObject);

            parent.health.takeDamageActualHandlers += OnTakeDamage;
            while (!ChaosStopwatch.Check(durationStopwatchID) && !endStealth && StealthCheck())
                yield return null;

            // ignoreFlash becomes true when the current state name contains a flash-altering
            // state, unless ignoreFlashAlteringStates is set; a stealth ended by a non-hit-stun
            // hit sets it back to false.
            bool ignoreFlash = false;
            if (!ignoreFlashAlteringStates)
            {
                for (int count = 0; count < flashAlteringStates.Length; count++)
                {
                    if (fsm.currentStateName.Contains(flashAlteringStates[count]))
                    {
                        ignoreFlash = true;
                        break;
                    }
                }
            }
            if (noHitStunInterrupt)
                ignoreFlash = false;

            parent.health.takeDamageActualHandlers -= OnTakeDamage;

            ToggleStealth(false, ignoreFlash);
            StartCooldown();
            parent.movement.moveSpeedStat.RemoveMod("StealthSlow");

            // A dead owner is not put back; otherwise AddEnemy lists it again once and raises the
            // add event.
            if (!fsm.currentStateName.Contains("Dead"))
                Enemy.AddEnemy(parent.gameObject);
        }

        /// <summary>
        /// False when the checked state name contains any interrupt name; with checkCurrentState
        /// false, the state being entered next is checked.
        /// </summary>
        public virtual bool StealthCheck(bool checkCurrentState = true)
        {
            string activeState = checkCurrentState ? fsm.currentStateName : fsm.nextStateName;
            for (int count = 0; count < interruptStates.Length; count++)
            {
                if (activeState.Contains(interruptStates[count]))
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Blink to a spot near the target. IsReady finds the spot, OnEnter moves the enemy there at
    /// once with a portal at the old position, and ExecuteSkill adds the exit portal, sound and
    /// facing. windupTime and exitTime are set to 0.
    /// </summary>
    public class RandomTeleportState : SkillState
    {
        private Vector2 currentPosition;
        public Vector2 targetPosition, teleportVector, teleportLocation;
        public float teleportRange;
        public bool spawnInitialPortal = true, spawnExitPortal = true;

        public RandomTeleportState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) 
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            usePowerUpEffect = false;
            windupTime = exitTime = 0;
            teleportRange = 6.5f;
        }

        /// <summary>
        /// Uses BaseSkillIsReady directly, then LocationIsReady, whose found location is where
        /// OnEnter teleports.
        /// </summary>
        public override bool IsReady()
        {
            if (BaseSkillIsReady() && LocationIsReady())
                return true;
            return false;
        }

        /// <summary>
        /// Up to three random tries; a spot needs a 0.25 radius clear on all layers and a wall-free
        /// line from the enemy. With no target, or after three failures, it returns false and
        /// teleportLocation holds the last spot tried.
        /// </summary>
        public bool LocationIsReady()
        {
            if (parent.closestTargetInfo != null)
            {
                currentPosition = (Vector2)parent.transform.position;
                targetPosition = (Vector2)parent.closestTargetInfo.position;

				// 3 tries
				for (int tries = 0; tries < 3; tries++)
				{
					teleportLocation = GetTeleportLocation(targetPosition);
					if (Globals.IsCircleClear(teleportLocation, 0.25f, ChaosCollisions.layerAll) && 
						Globals.IsLineClear(currentPosition, teleportLocation, ChaosCollisions.layerAllWall))
						return true;
				}
            }
            return false;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            if (spawnInitialPortal)
                CreatePortalEffect(parent.transform.position);

            parent.anim.Play(castingAnimName);
            parent.movement.EndMovement();
            // Floor contact ignores allies and enemies until OnExit restores it.
            parent.ToggleFloorContact(false);
            parent.transform.position = teleportLocation;
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            if (spawnExitPortal)
                CreatePortalEffect();

            SoundManager.PlayAudioWithDistance("ChaosBeamStart", (Vector2)parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
            parent.FaceTarget(targetPosition, parent.animFacingDirections);
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.ToggleFloorContact();
        }

        /// <summary>
        /// Defaults to the enemy's current position, which after OnEnter is the teleport
        /// destination.
        /// </summary>
        public void CreatePortalEffect(Vector3? givenPos = null)
        {
            Vector3 teleportEmitPos = givenPos ?? parent.transform.position;
            PoolManager.GetPoolItem<SpawnPortal>().Spawn(teleportEmitPos, SpawnPortal.enemyColor);
            SoundManager.PlayAudioWithDistance("EnemyDead", (Vector2)teleportEmitPos, null, 24f, -1f, UnityEngine.Random.Range(1.1f, 1.2f));
        }

        /// <summary>
        /// Casts teleportRange in a random direction from the target until the owner's
        /// line-of-sight mask, then pulls back 0.3 toward the target. Example: target at (0, 0),
        /// direction (1, 0), nothing hit, gives (6.2, 0).
        /// </summary>
        public Vector2 GetTeleportLocation(Vector2 givenPosition)
        {
            teleportVector = UnityEngine.Random.insideUnitCircle.normalized; // Random direction
            return Globals.GetLinecastVector(givenPosition, givenPosition + (teleportRange * teleportVector), parent.lineOfSightLayerMask) - (teleportVector * 0.3f);
        }
    }

    /// <summary>
    /// Heals over time when health is below healThreshold of the maximum. Example: maximum 100,
    /// current 40, so 60 missing and ceil(60 / 5) = 12 intervals of 1 s, each restoring 5.
    /// </summary>
    public class RegenState : SkillState
    {
        public float healThreshold = 0.5f;
        private int healAmount;

        public int healthPerInterval = 5;

        public float intervalTime = 1.0f;
        private float healDuration;
        private int healStopwatchID;

        public RegenState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) 
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
        }

        /// <summary>
        /// Example: threshold 0.5 and maximum 100, so the skill is considered only below 50 health.
        /// </summary>
        public override bool IsReady()
        {
            if (parent.health.healthStat.CurrentValue < parent.health.healthStat.ModifiedValue * healThreshold)
                return base.IsReady();
            return false;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            if (castingAnimName != string.Empty)
                parent.anim.Play(castingAnimName);

            // The int cast truncates a fractional missing amount.
            healAmount = (int)(parent.health.healthStat.ModifiedValue - parent.health.healthStat.CurrentValue);
            healStopwatchID = ChaosStopwatch.Begin(0, true, intervalTime, Mathf.CeilToInt((float)healAmount / healthPerInterval));
        }

        /// <summary>
        /// Runs on the interval stopwatch instead of the base windup and exit phases: heal on each
        /// Ready tick, leave once Done.
        /// </summary>
        public override void Update()
        {
            switch (ChaosStopwatch.CheckInterval(healStopwatchID))
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    // Heal and play effect every interval
                    parent.health.RestoreHealth(healthPerInterval, true);
                    SoundManager.PlayAudioWithDistance("Heal", (Vector2)parent.transform.position, null, 24f, -1f, 1.15f);
                    break;
                case StopwatchState.Done:
                    ExitTransition();
                    break;
            }
        }
    }

    /// <summary>
    /// Raises minions up to maxMinionCount. OnEnter refuses at the cap, otherwise runs a windup and
    /// spawns either at once or in ExecuteSkill. Each minion's death removes it from the lists and
    /// restarts the cooldown with cdResetTime.
    /// </summary>
    public class SummonState : SkillState
    {
        public int maxMinionCount = 1, curMinionCount;
        public List<Entity> minions = new List<Entity>();

        public string enemyPrefabKey = string.Empty;
        /// <summary>
        /// Health override for minions; copied into healthMod at each summon, while the modifier
        /// was built with the value held at construction.
        /// </summary>
        public int healthValue = 25;
        public float spawnRange = 2;
        public List<Entity> parentSummonsList;
        protected NumVarStatMod healthMod;

        public bool useCDResetTime = true;

        public Vector2 currentPosition, spawnPosition;
        public int spawnCount;
        /// <summary>
        /// The constructor's raw cooldown, neither scaled by CooldownMultiStat nor floored at 2.
        /// </summary>
        public float cdResetTime;

        public bool summonOnExecute;

        public SummonState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) 
            : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            healthMod = new NumVarStatMod(newName, healthValue, 10, VarStatModType.Override, true);
            cdResetTime = newCD;
        }

        /// <summary>
        /// At the cap, the cooldown starts and the default state is entered without base.OnEnter.
        /// Otherwise exitTime is reset on each entry to 1.5 × StdExitTime, for example 1.125 s at
        /// difficulty 0.
        /// </summary>
        public override void OnEnter()
        {
            curMinionCount = minions.Count;
            if (curMinionCount >= maxMinionCount)
            {
                StartCooldown();
                fsm.ChangeState(fsm.defaultStateName);
                return;
            }

            base.OnEnter();
            parent.anim.Play(castingAnimName);
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);
            exitTime = StdExitTime * 1.5f;

            if (!summonOnExecute)
                SummonEnemies();
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            if (summonOnExecute)
                SummonEnemies();
        }

        /// <summary>
        /// Prefers Flee, then Reposition, then the default state, instead of the owner's general
        /// decision.
        /// </summary>
        public override void ExitTransition()
        {
            if (fsm.HasState("Flee"))
                fsm.ChangeState("Flee");
            else if (fsm.HasState("Reposition"))
                fsm.ChangeState("Reposition");
            else
                fsm.ChangeState(fsm.defaultStateName);
        }

        /// <summary>
        /// Spawns the missing count at circle segments 1 to n of n + 1, so segment 0 is skipped;
        /// two minions use segments 1 and 2 of 3. Each position lies spawnRange out, cut short at
        /// walls and obstacles.
        /// </summary>
        public virtual void SummonEnemies()
        {
            spawnCount = maxMinionCount - curMinionCount;

            healthMod.modValue = healthValue;
            currentPosition = (Vector2)parent.transform.position;
            for (int i = 0; i < spawnCount; i++)
            {
                spawnPosition = Globals.GetLinecastVector(currentPosition, currentPosition + (Globals.GetCirclePositionVector(spawnCount + 1, i + 1) * spawnRange), 
                                                          ChaosCollisions.layerAllWallAndObst);

                SummonEnemy(spawnPosition);
            }
        }

        /// <summary>
        /// Spawn options: no loot, alerted, with card, not survival, not counted in stats. The
        /// death handler is removed before being added so it is attached once. The minion joins the
        /// summoner's neighbour list in one direction only.
        /// </summary>
        public virtual void SummonEnemy(Vector2 givenPosition)
        {
            Enemy summonedEnemyScript = Spawn(enemyPrefabKey, givenPosition, parent.transform.parent, false, true, true, false, true);
            summonedEnemyScript.health.deathEventHandlers -= RemoveMinion;
            summonedEnemyScript.health.deathEventHandlers += RemoveMinion;
            summonedEnemyScript.health.healthStat.AddMod(healthMod);
            summonedEnemyScript.parentSummoner = parent.gameObject;
            summonedEnemyScript.summoned = true;

            parent.nearbyEnemyList.Add(summonedEnemyScript);
            minions.Add(summonedEnemyScript);
            if (parentSummonsList != null)
                parentSummonsList.Add(summonedEnemyScript);
        }

        /// <summary>
        /// Restarts the cooldown with cdResetTime when useCDResetTime is set.
        /// </summary>
        public virtual void RemoveMinion(Entity entityScript)
        {
            minions.Remove(entityScript);
            if (parentSummonsList != null)
                parentSummonsList.Remove(entityScript);
            if (useCDResetTime)
                StartCooldown(cdResetTime);
        }
    }
    #endregion

    /// <summary>
    /// Polls for a target every 0.5 to 0.75 s, an interval drawn once per state. A target counts
    /// when it is in range, the enemy is alerted or sees it past walls and obstacles, and it is
    /// reachable by sight or by path; the enemy then leaves through HandleExitTransitions with the
    /// alert set.
    /// </summary>
    public class IdleState : State<Enemy>
    {
        public bool multiAnimIdle;
        public bool resetAlert;
        private ChaosQuickStopwatch checkQSW;

        public IdleState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
            checkQSW = new ChaosQuickStopwatch(UnityEngine.Random.Range(0.5f, 0.75f));
        }

        public override void OnEnter()
        {
            // spawnAlerted forces the alert on; otherwise resetAlert clears it and the default
            // keeps it.
            parent.alerted = parent.spawnAlerted ? true : (!resetAlert && parent.alerted);
            parent.RandomizeFacingDir();

            parent.anim.Play(multiAnimIdle ? "IdleDown" : "Idle");
        }
        /// <summary>
        /// While the quick stopwatch runs nothing happens; once it stops, it is set running again
        /// and one check runs.
        /// </summary>
        public override void Update()
        {
            if (checkQSW.IsRunning)
                return;
            else
                checkQSW.IsRunning = true;

            if (HandleTargetAcquisition())
            {
                // Cooldowns are randomized only on the first alert.
                if (!parent.alerted)
                    parent.RandomizeExtraSkillCDs();
                parent.HandleExitTransitions(true);
            }
        }
        public virtual bool HandleTargetAcquisition()
        {
            // Acquire new target
            if (parent.UpdateTargetInfo() != null && (parent.alerted || Entity.HasLineOfSight(parent.transform.position, parent.closestTargetInfo.position,
                                                                                              parent.CurrentAlertRadius, ChaosCollisions.layerAllWallAndObst)))
            {
                // Check if accessible before alerting others
                if (parent.CanApproachTarget(parent.transform.position, parent.closestTargetInfo.position, parent.CurrentAlertRadius, parent.lineOfSightLayerMask, 
                                             parent.traversableNodeMap))
                    return true;
            }
            return false;
        }
    }

    /// <summary>
    /// An enemy that is not alerted skips target polling here and goes to Roam after roamDelay plus
    /// a random part below randomRoamDelay, for example 1 + 0.4 = 1.4 s.
    /// </summary>
    public class IdleRoamState : IdleState
    {
        public float roamDelay = 1f;
        public float randomRoamDelay = 1f;
        public int roamStopwatchID;
        public IdleRoamState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
            resetAlert = false;
        }
        public override void OnEnter()
        {
            base.OnEnter();
            roamStopwatchID = ChaosStopwatch.Begin(((randomRoamDelay > 0) ? UnityEngine.Random.Range(0, randomRoamDelay) : 0) + roamDelay);
        }
        public override void Update()
        {
            if (parent.alerted)
                base.Update();
            else if (ChaosStopwatch.Check(roamStopwatchID))
            {
                fsm.ChangeState("Roam");
                return;
            }
        }
    }

    /// <summary>
    /// Returns to myOrigin while no target is in sight within the calm alert radius; alerted is
    /// cleared on entry, so searches use alertRadius. forceGoBack ignores targets.
    /// </summary>
    public class GoBackState : State<Enemy>
    {
        public bool forceGoBack;

        public GoBackState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
        }

        public override void OnEnter()
        {
            parent.alerted = false;
            parent.anim.PlayDirectional("Run" + (parent.animFacingDirections == 2 ? "Right" : parent.facingDirection.ToString()));
            // Replaces any old path stopwatch ID before the first path check.
            parent.requestPathStopwatchID = -1;
        }

        public override void Update()
        {
            if (forceGoBack || parent.UpdateTargetInfo(-1, true) == null)
                parent.MoveToTargetOrFollowPath(false, parent.transform.position, parent.myOrigin, 999, 0.5f);
            else
                parent.HandleExitTransitions();
        }
    }

    /// <summary>
    /// Follows the target while it stays within goBackRadius; arrival, skills and giving up happen
    /// inside MoveToTargetOrFollowPath.
    /// </summary>
    public class ChaseState : State<Enemy>
    {
        public float chaseRadius;
        public float goBackRadius;

        public ChaseState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
        }

        public override void OnEnter()
        {
            chaseRadius = parent.surroundTarget ? parent.surroundRadius : parent.attackRadius;
            // Read before alerted is set below, so a calm enemy chases within escapeRadius and an
            // already alerted one within maxAlertDistance.
            goBackRadius = parent.alerted ? parent.maxAlertDistance : parent.escapeRadius;

            parent.anim.PlayDirectional("Run" + (parent.animFacingDirections == 2 ? "Right" : parent.facingDirection.ToString()));
            parent.requestPathStopwatchID = -1;
            parent.alerted = true;
        }

        public override void Update()
        {
            parent.UpdateTargetInfo(goBackRadius);
            if (parent.closestTargetInfo == null)
            {
                fsm.ChangeState(fsm.HasState("GoBack") ? "GoBack" : fsm.defaultStateName);
                return;
            }

            if (parent.MoveToTargetOrFollowPath(true, parent.transform.position, parent.closestTargetInfo.position, goBackRadius, chaseRadius))
            {
                return;
            }
        }
        /// <summary>
        /// At target means MoveToTarget reports arrival within chaseRadius and the target is in
        /// sight.
        /// </summary>
        public bool IsAtTarget()
        {
            return parent.movement.MoveToTarget(parent.closestTargetInfo.position, chaseRadius, 0, false) && parent.HasTargetInfoLOS();
        }
    }

    /// <summary>
    /// Wanders to a random reachable point up to roamDistance away and gives up after maxTime
    /// seconds.
    /// </summary>
    public class RoamState : State<Enemy>
    {
        public int losLayerMask;
        public int maxRetries = 3;
        public float roamDistance = 6, castRadius = 0.125f;
        public float approachRadius = 0.5f;
        public Vector2 newPosition;
        public bool isRoaming;
        public string animName = "Run";
        public bool updateFacingDirection = true;
        public int maxStopwatchID;
        public float maxTime = 2f;

        public RoamState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
            losLayerMask = ChaosCollisions.layerAll;
        }

        public override void OnEnter()
        {
            isRoaming = false;
            // Earlier tries reject points closer than half roamDistance, 3 units by default; the
            // last try takes any reachable point. When none is reachable, isRoaming stays false
            // and the first Update exits.
            for (int att = 0; att < maxRetries; att++)
            {
                newPosition = GetNewPosition();
                if (att + 1 < maxRetries && Vector2.Distance(parent.transform.position, newPosition) < 0.5f * roamDistance)
                    continue;
                if (parent.CanApproachTarget(parent.transform.position, newPosition, 30, losLayerMask, parent.traversableNodeMap))
                {
                    isRoaming = true;
                    maxStopwatchID = ChaosStopwatch.Begin(maxTime);
                    parent.anim.PlayDirectional(animName + (updateFacingDirection ? parent.facingDirection.ToString() : string.Empty));
                    break;
                }
            }
        }

        /// <summary>
        /// MoveToTargetOrFollowPath returning true means it has already changed state on arrival or
        /// failure.
        /// </summary>
        public override void Update()
        {
            if (!isRoaming || ChaosStopwatch.Check(maxStopwatchID))
                ExitTransition();
            else
                isRoaming = !parent.MoveToTargetOrFollowPath(false, parent.transform.position, newPosition, roamDistance, approachRadius, animName, updateFacingDirection);
        }

        /// <summary>
        /// Casts a small circle in a random direction and stops at the first hit within
        /// roamDistance.
        /// </summary>
        public virtual Vector2 GetNewPosition()
        {
            return Globals.GetCirclecastVector((Vector2)parent.transform.position, castRadius, UnityEngine.Random.insideUnitCircle.normalized, roamDistance, losLayerMask);
        }

        public virtual void ExitTransition()
        {
            fsm.ChangeState(fsm.defaultStateName);
        }
    }

    /// <summary>
    /// Waits waitTime seconds, then enters the default state.
    /// </summary>
    public class WaitState : State<Enemy>
    {
        public float waitTime = 1f;
        public int waitStopwatchID;
        public WaitState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
        }
        public override void OnEnter()
        {
            waitStopwatchID = ChaosStopwatch.Begin(waitTime);
        }

        public override void Update()
        {
            if (ChaosStopwatch.Check(waitStopwatchID))
                ExitTransition();
        }
        public virtual void ExitTransition()
        {
            fsm.ChangeState(fsm.defaultStateName);
        }
    }

    /// <summary>
    /// Roam variant biased toward the target. Example: a random value of 0.5 cancels the
    /// perpendicular part and moves straight at the target; 0 or 1 moves about 53° off it, since
    /// atan(1 / 0.75) ≈ 53°.
    /// </summary>
    public class RepositionState : RoamState
    {
        private Vector2 currentPosition;
        private Vector2 moveVec, perpendVec;
        public RepositionState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
            roamDistance = 5;
        }

        public override void OnEnter()
        {
            // Without a target, base OnEnter is skipped and isRoaming false makes the first Update
            // leave.
            if (parent.UpdateTargetInfo() == null)
            {
                isRoaming = false;
                return;
            }

            currentPosition = (Vector2)parent.transform.position;
            moveVec = ((Vector2)parent.closestTargetInfo.position - currentPosition).normalized;
            perpendVec = Globals.GetPerpendicular(moveVec, true);
            moveVec *= 0.75f; // Prioritize aiming directly at player (rather than being perpendicular)

            base.OnEnter();
        }

        public override Vector2 GetNewPosition()
        {
            return Globals.GetCirclecastVector(currentPosition, castRadius, (moveVec + Vector2.Lerp(-perpendVec, perpendVec, UnityEngine.Random.value)).normalized, roamDistance, losLayerMask);
        }

        public override void OnExit()
        {
            if (parent.closestTargetInfo != null)
                parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections);
        }
    }

    /// <summary>
    /// Roam variant that moves away from the target, adding a random unit vector scaled by 0.75
    /// before normalizing, with a move speed modifier for the duration.
    /// </summary>
    public class FleeState : RoamState
    {
        private NumVarStatMod moveSpeedMod;
        private Vector2 fleeVector;
        private float moveSpeedIncrease = 0.5f;

        public FleeState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
            roamDistance = 3f;
            moveSpeedMod = new NumVarStatMod(newName + "FleeMoveSpeedMod", moveSpeedIncrease, 10, VarStatModType.Multiplicative, false);
        }

        public override void OnEnter()
        {
            if (parent.UpdateTargetInfo() == null)
            {
                isRoaming = false;
                return;
            }
            fleeVector = (Vector2)(parent.transform.position - parent.closestTargetInfo.position).normalized;
            base.OnEnter();
            if (parent.movement != null)
                parent.movement.moveSpeedStat.AddMod(moveSpeedMod);
        }

        public override Vector2 GetNewPosition()
        {
            return Globals.GetCirclecastVector((Vector2)parent.transform.position, castRadius, (fleeVector + UnityEngine.Random.insideUnitCircle.normalized * 0.75f).normalized, roamDistance, losLayerMask);
        }

        public override void OnExit()
        {
            // Faces the target using four directions on exit.
            if (parent.closestTargetInfo != null)
                parent.FaceTarget(parent.closestTargetInfo.position, 4);

            if (parent.movement != null)
                parent.movement.moveSpeedStat.RemoveMod(moveSpeedMod.ID);
        }
    }

    /// <summary>
    /// Closes in at a claimed offset around the target. Each update sends a target beyond
    /// escapeRadius to GoBack and a hidden one to Chase, tries skills, attacks within attackRadius,
    /// and otherwise walks to the target plus the offset direction times attackRadius, attacking on
    /// arrival or chasing when farther than surroundRadius.
    /// </summary>
    public class SurroundState : State<Enemy>
    {
        public SurroundState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {

        }

        public override void OnEnter()
        {
            parent.currentSurroundPoint = parent.GetSurroundPoint();
            parent.anim.PlayDirectional("Run" + (parent.animFacingDirections == 2 ? "Right" : parent.facingDirection.ToString()));
        }

        public override void Update()
        {
            // Get new enemy
            parent.UpdateTargetInfo(parent.escapeRadius);
            if (parent.closestTargetInfo == null)
            {
                fsm.ChangeState(fsm.HasState("GoBack") ? "GoBack" : fsm.defaultStateName);
                return;
            }
            if (!Entity.HasLineOfSight(parent.transform.position, parent.closestTargetInfo.position, parent.CurrentAlertRadius, parent.lineOfSightLayerMask))
            {
                fsm.ChangeState("Chase");
                return;
            }
            parent.PlayAnimOnFaceDirChange("Run", parent.closestTargetInfo.position, parent.animFacingDirections, true);

            // Get new surround point
            parent.currentSurroundPoint = parent.GetSurroundPoint();

            // Handle skills and retarget if necessary
            float distToTarget = parent.closestTargetInfo.distance;
            if (parent.HandleExtraSkills(true, false, true))
                return;

            if (distToTarget <= parent.attackRadius)
            {
                fsm.ChangeState("Attack");
                return;
            }

            // Example: target at (5, 5), offset (1, 0), attackRadius 2, so the walk goes to (7,
            // 5).
            Vector2 actualTargetPosition = (Vector2)parent.closestTargetInfo.position + (parent.currentSurroundPoint.normalized * parent.attackRadius);
            if (parent.currentSurroundPoint != Vector2.zero && parent.movement.MoveToTarget(actualTargetPosition, 0, 0, false))
                fsm.ChangeState("Attack");
            else if (Vector2.Distance(actualTargetPosition, parent.transform.position) > parent.surroundRadius)
                fsm.ChangeState("Chase");
        }

        /// <summary>
        /// The offset is kept when going into Attack, whose OnExit releases it when surroundTarget
        /// is set.
        /// </summary>
        public override void OnExit()
        {
            if (!fsm.nextState.name.Contains("Attack"))
                parent.ReleaseSurroundPoint();
        }
    }

    /// <summary>
    /// Plays one attack animation and decides again when it has finished.
    /// </summary>
    public class AttackState : State<Enemy>
    {
        public bool soundPlayed;
        public float atkAnimStartTime;
        public bool multiAnimAttack = true, ignoreEndMovement;

        public AttackState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {

        }

        /// <summary>
        /// Faces the target in four directions and starts the animation at atkAnimStartTime;
        /// closestTargetInfo must be set on entry.
        /// </summary>
        public override void OnEnter()
        {
            parent.FaceTarget(parent.closestTargetInfo.position, 4);
            parent.anim.PlayDirectional("Attack" + (multiAnimAttack ? parent.facingDirection.ToString() : string.Empty), -1, atkAnimStartTime);
            if (parent.movement != null && !ignoreEndMovement)
                parent.movement.EndMovement();
            if (parent.attack != null && parent.attackSkillID != string.Empty)
                parent.attack.SetAttackInfo(parent.skillCategory, parent.attackSkillID);
            soundPlayed = false;
        }

        /// <summary>
        /// Exits through ExitTransition once AnimPlayed(1f) returns true.
        /// </summary>
        public override void Update()
        {
            PlayAttackAudio();
            if (parent.anim.AnimPlayed(1f))
                ExitTransition();
        }

        public override void OnExit()
        {
            if (parent.movement != null && !ignoreEndMovement)
                parent.movement.EndMovement();
            if (parent.surroundTarget)
                parent.ReleaseSurroundPoint();
        }

        /// <summary>
        /// Plays the attack sound once per entry when the animation reaches
        /// attackAnimAudioPlayTime.
        /// </summary>
        public void PlayAttackAudio()
        {
            if (!soundPlayed && parent.attackAudioID != string.Empty && parent.anim.AnimPlayed(parent.attackAnimAudioPlayTime))
            {
                soundPlayed = true;
                SoundManager.PlayAudioWithDistance(parent.attackAudioID, (Vector2)parent.transform.position, null, 24f,
                                                                 -1f, UnityEngine.Random.Range(parent.minPitch, parent.maxPitch));
            }
        }

        /// <summary>
        /// Keeps the alert set while deciding what follows the attack.
        /// </summary>
        public virtual void ExitTransition()
        {
            parent.HandleExitTransitions(true);
        }
    }
    /// <summary>
    /// multiAnimAttack here is a separate field from AttackState's and defaults to false; this
    /// OnEnter does not call the base one and reads its own field.
    /// </summary>
    public class AttackStateRotational : AttackState
    {
        public bool multiAnimAttack, ignoreRotation;

        public AttackStateRotational(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
        }

        public override void OnEnter()
        {
            parent.FaceTarget(parent.closestTargetInfo.position, multiAnimAttack ? 4 : parent.animFacingDirections);
            parent.anim.PlayDirectional("Attack" + (multiAnimAttack ? parent.facingDirection.ToString() : string.Empty), -1, atkAnimStartTime);
            // Rotation follows the direction from the owner's hurt box to the target's hurt box,
            // negated when facing left.
            if (!ignoreRotation)
                parent.attack.transform.localEulerAngles = Globals.GetRotationVector((parent.closestTargetInfo.hurtBoxTransform.position - parent.hurtBoxTransform.position).normalized) * (parent.isFacingRight ? 1 : -1);
            if (parent.movement != null && !ignoreEndMovement)
                parent.movement.EndMovement();
            soundPlayed = false;
            if (parent.attack != null && parent.attackSkillID != string.Empty)
                parent.attack.SetAttackInfo(parent.skillCategory, parent.attackSkillID);
        }
    }

    /// <summary>
    /// The number of hurt sounds is read from the owner at construction, which needs InitAudio to
    /// have run first, as Awake ensures.
    /// </summary>
    public class EnemyHurtState : Entity.HurtState
    {
        int hurtAudioCount = -1;
        public Enemy parent;
        public EnemyHurtState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            if (parent.hurtAudioIDs != null)
                hurtAudioCount = parent.hurtAudioIDs.Length;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            if (!parent.alerted)
            {
                parent.alerted = true;
                if (parent.canAlertOthers)
                    parent.AlertNearbyEnemies();
            }
            PlayHurtAudio();
        }

        /// <summary>
        /// A hit that re-enters this same state skips the decision.
        /// </summary>
        public override void ExitTransition()
        {
            if (fsm.nextStateName != name)
                parent.HandleExitTransitions();
        }

        /// <summary>
        /// Random.Range with int arguments excludes the maximum, so indexes run from 0 to count −
        /// 1.
        /// </summary>
        public virtual void PlayHurtAudio()
        {
            if (hurtAudioCount >= 0)
                SoundManager.PlayAudioWithDistance(parent.hurtAudioIDs[UnityEngine.Random.Range(0, hurtAudioCount)], (Vector2)parent.transform.position, null,
                                                    24f, -1f, UnityEngine.Random.Range(parent.minPitch, parent.maxPitch));
        }
    }

    /// <summary>
    /// Decides again through HandleExitTransitions, keeping the alert, once the freeze stopwatch
    /// finishes.
    /// </summary>
    public class EnemyFrozenState : Entity.FrozenState
    {
        public Enemy parent;
        public EnemyFrozenState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }
        public override void Update()
        {
            if (ChaosStopwatch.Check(freezeStopwatchID))
            {
                parent.HandleExitTransitions(true);
                return;
            }
        }
    }
    /// <summary>
    /// Runs the death side effects once, guarded by isDead: alert, loot, sound, surround release,
    /// removal from the current group, stats and kill credit to a player killer. Update then
    /// destroys the object or disables the component after the death animation.
    /// </summary>
    public class EnemyDeadState : Entity.DeadState
    {
        public Vector3 lootSpawnLocation;
        public bool isDead;
        private AttackInfo lastAtk;
        public Enemy parent;
        int deadAudioCount = -1;
        public bool playDeadEffectAudio = true;
        public EnemyDeadState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
            isDead = false;
            lootSpawnLocation = Vector3.zero;
            if (parent.deadAudioIDs != null)
                deadAudioCount = parent.deadAudioIDs.Length;
        }

        public override void OnEnter()
        {
            if (isDead)
                return;

            base.OnEnter();

            if (parent.canAlertOthers)
                parent.AlertNearbyEnemies();
            EnemyDropLoot();
            if (playDeadEffectAudio)
                PlayDeadAudio();
            parent.ReleaseSurroundPoint();
            parent.currentGroup.Remove(parent.gameObject);

            GameDataManager.gameData.gameStats.EnemyDefeated(parent.enemyTypeString);

            isDead = true;
            Level.enemiesDefeatedCount++;
            lastAtk = parent.health.lastAttack;
            // OnEnemyKill is skipped for enemies not counted in stats, such as summons;
            // OnEnemyKillAbs runs for every player kill.
            if (lastAtk != null && lastAtk.entity is Player)
            {
                if (parent.countDeathInStats)
                    (lastAtk.entity as Player).OnEnemyKill(parent);
                (lastAtk.entity as Player).OnEnemyKillAbs(parent, lastAtk);
            }
        }

        public override void Update()
        {
            base.Update();
            if (!animPlayed)
                return;
            if (parent.destroyOnDeath)
                Destroy(parent.gameObject);
            else
                parent.GetComponent<Enemy>().enabled = false;
        }

        /// <summary>
        /// Vector3.zero in lootSpawnLocation means the current position is used; a location set
        /// beforehand is kept.
        /// </summary>
        public virtual void EnemyDropLoot()
        {
            if (lootSpawnLocation == Vector3.zero)
                lootSpawnLocation = parent.transform.position;

            if (parent.dropLoot)
            {
                if (parent.dropLootChest)
                {
                    TreasureChest spawnedChest = Instantiate(TreasureChest.Prefab, lootSpawnLocation, Quaternion.identity).GetComponent<TreasureChest>();
                    if (parent.chestLootTableID != string.Empty)
                        spawnedChest.lootTableName = parent.chestLootTableID;
                }
                else
                    LootManager.DropLoot(parent.enemyTypeString, (Vector2)lootSpawnLocation);
            }
        }

        /// <summary>
        /// Always plays the generic EnemyDead sound, plus a random variant when the IDs existed at
        /// construction.
        /// </summary>
        public virtual void PlayDeadAudio()
        {
            SoundManager.PlayAudioWithDistance("EnemyDead", (Vector2)parent.transform.position);
            if (deadAudioCount >= 0)
                SoundManager.PlayAudioWithDistance(parent.deadAudioIDs[UnityEngine.Random.Range(0, deadAudioCount)], (Vector2)parent.transform.position,
                                                   null, 24f, -1, UnityEngine.Random.Range(parent.minPitch, parent.maxPitch));
        }
    }

    /// <summary>
    /// Falling removes the enemy from play at once: health set to -1, surround offset released,
    /// removed from the enemies list, hurt box and floor contact off. When the base state reports
    /// the fall finished, it switches to Dead and emits a hit spark aimed 2 units below.
    /// </summary>
    public class EnemyFallState : Entity.FallState
    {
        public Enemy parent;
        public EnemyFallState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            parent.health.healthStat.CurrentValue = -1;
            parent.ReleaseSurroundPoint();
            GameController.enemies.Remove(parent.gameObject);

            parent.anim.PlayDirectional("Hurt" + (parent.multiAnimHurt ? parent.facingDirection.ToString() : string.Empty));

            if (parent.hurtBoxTransform != null)
                parent.hurtBoxTransform.gameObject.SetActive(false);
            if (parent.floorContact != null)
                parent.floorContact.SetActive(false);
        }

        public override void Update()
        {
            base.Update();
            if (finishedFalling)
            {
                fsm.ChangeState("Dead");
                PoolManager.GetPoolItem<HitSparkEmitter>().EmitSingle(HitSparkType.Medium, parent.transform.position, parent.transform.position + Vector3.down * 2f);
            }
        }

        /// <summary>
        /// Empty override, so the base FallState exit logic is not run.
        /// </summary>
        public override void OnExit()
        {

        }
    }
}
