/*
 * Nested Player skill states for ice, lightning and ion skills, each run by an FSM through
 * overridden hooks: OnEnter, HandleHoldButton, ExecuteSkill or ExecuteAttack, ConcludeSkill,
 * OnCharged and OnExit. Each hook reads the player's attack origin, inputVector and the empowered
 * and ultimate flags, then spawns prefab objects through CreateProjectile, ChaosInst or
 * PoolManager and configures them. Each state instance keeps fields for its spawned objects so
 * later hooks can reach them: charge swords are created on entry, swung on execution and reset on
 * exit, and lightning effects live from hold to attack. Heroic Leap links a collision handler, a
 * landing event and OnExit through flags such as targetHit, hasJumped and hasLanded.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public partial class Player : Entity
{
    #region Ice

    #region Boomerang

    /// <summary>
    /// Chain projectile state whose ultimate variant fires a six-boomerang star instead of a single
    /// boomerang.
    /// </summary>
    public class UseIceBoomerang : ProjectileChainAttackState
    {
        public static string staticID = "UseIceBoomerang";

        /// <summary>
        /// Holds only the boomerang being set up inside CreateIceBoomerang; it is overwritten on
        /// every spawn.
        /// </summary>
        private IceBoomerang currentIB;
        /// <summary>
        /// Captured once per FireChainProjectile call, so every boomerang in an ultimate volley
        /// starts from the same origin.
        /// </summary>
        private Vector2 spawnPosition;

        public UseIceBoomerang(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;

            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, odPauseValue, 1f);
        }

        /// <summary>
        /// Ultimate entry plays parent.PBAoEAnimStr; normal entry and holding both play
        /// parent.NextHandAnimStr.
        /// </summary>
        public override string OnEnterAnimStr => isUltimate ? parent.PBAoEAnimStr : parent.NextHandAnimStr;
        public override string OnHoldAnimStr => parent.NextHandAnimStr;

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            // The skill level follows the empowered flag and is reapplied on every change: 2 when
            // empowered, 1 otherwise.
            SetSkillLevel(IsEmpowered ? 2 : 1);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();

            if (isUltimate)
            {
                // Ultimate entry also starts the cooldown timer with 10 and adds a 0.2 shake;
                // entering from another state then adds the 0.1 shake as well.
                StartCooldownTimer(10);
                CameraController.ShakeCamera(0.2f);
            }

            // The small shake only happens when the previous state had a different name, so
            // repeated entries of this same state skip it.
            if (fsm.previousStateName != name)
                CameraController.ShakeCamera(0.1f);
        }

        public override void HandleHoldButton()
        {
            base.HandleHoldButton();

            // After the first animation, holdReleased flips to true once the "Skill" + skillSlot
            // button (for example "Skill2") is no longer held; after that the check is skipped, so
            // it stays true.
            if (!firstAnim && !holdReleased)
                holdReleased = !parent.inputDevice.GetButton("Skill" + skillSlot);
        }

        public override void FireChainProjectile()
        {
            // The non-ultimate shot is a single boomerang along inputVector, and its arc flag is
            // true when forehandAnimPlayed equals isFacingRight. For example, a forehand played
            // while facing left gives false.
            spawnPosition = parent.attackOriginTrans.position;

            // Fire off in a star pattern if ultimate
            if (isUltimate)
            {
                ChaosStopwatch.Stop(shotStopwatchID);
                // The loop runs i from -5 to 5 and skips even values, zero included. C#'s % keeps
                // the sign, so -5 % 2 is -1 and negative odd values are kept. That leaves -5, -3,
                // -1, 1, 3, 5: six boomerangs, and only the three positive indices get givenArc
                // true.
                for (int i = -5; i <= 5; i++)
                {
                    if (i % 2 == 0) continue;
                    CreateIceBoomerang(Globals.GetRotatedCircleVector(32, i, inputVector), (i > 0));
                }
            }
            else
            {
                // Default
                CreateIceBoomerang(inputVector, parent.forehandAnimPlayed == parent.isFacingRight);
            }
        }

        private void CreateIceBoomerang(Vector2 givenVector, bool givenArc)
        {
            // Each boomerang spawns offset from spawnPosition by its direction vector and is
            // rotated from the negated vector.
            currentIB = (IceBoomerang)CreateProjectile(IceBoomerang.Prefab, (Vector3)(spawnPosition + givenVector),
                                         Globals.GetRotationQuaternion(-givenVector));
            // Init runs before FireProjectile, so the boomerang already knows its origin transform
            // and its flags when it is launched.
            currentIB.Init(parent.attackOriginTrans, IsEmpowered, isUltimate, givenArc);

            FireProjectile(currentIB, givenVector);
        }
    }

    #endregion

    #region Chakram

    /// <summary>
    /// Spawns three chakrams around the attack origin, or six on ultimate with mirrored copies, and
    /// gives them orbit settings chosen by variant.
    /// </summary>
    public class UseIceChakram : SkillState
    {
        public static string staticID = "UseIceChakram";

        private IceChakram currentIC;

        /// <summary>
        /// atkPos and atkVec are refreshed on each execution. The tuning fields below start at the
        /// default-variant values, and SetChakramVars rewrites them before any chakram is created.
        /// </summary>
        Vector2 atkPos;
        Vector2 atkVec;
        float orbitSpeed = 8;
        float expandRate = 1.25f;
        float resetDelay = 0;
        float returnRadius = 2.75f;
        bool returnCenter = false;

        public UseIceChakram(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;

            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        public override string OnEnterAnimStr => parent.PBAoEAnimStr;

        public override void OnEnter()
        {
            // Ultimate begins its animation at animExecTime rather than 0.1; the value is assigned
            // before base.OnEnter runs.
            animStartTime = isUltimate ? animExecTime : 0.1f;
            base.OnEnter();
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // Must run before the loop, because each CreateIceChakram copies the tuning fields
            // into the new chakram.
            SetChakramVars();

            atkPos = parent.attackOriginTrans.position;

            // Create Chakram
            for (int i = 0; i < 3; i++)
            {
                // Three rotated directions come from indices 0 to 2; on ultimate each one also
                // gets a chakram along its negation.
                atkVec = Globals.GetRotatedCircleVector(3, i, inputVector);
                CreateIceChakram(atkVec);

                // Also fire projectiles in the opposite direction if ultimate
                if (isUltimate)
                    CreateIceChakram(-atkVec);
            }

            // A single pooled burst of 100 particles marks the cast point, whatever the chakram
            // count.
            PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect")
                       .Emit(particleCount:      100,
                             position:  atkPos);

            SoundManager.PlayWithDistAndSPR("IceFormQuick", atkPos);

            CameraController.ShakeCamera(0.2f);
        }

        /// <summary>
        /// Priority is ultimate, then empowered, then default. Empowered differs from default only
        /// in expandRate (1.75 against 1.25) and returnCenter (true). Ultimate orbits slower (5),
        /// expands fastest (3), waits 2.5 before reset and returns at radius 3.25.
        /// </summary>
        private void SetChakramVars()
        {
            if (isUltimate)
            {
                orbitSpeed = 5;
                expandRate = 3;
                resetDelay = 2.5f;
                returnRadius = 3.25f;
                returnCenter = true;
            }
            else if (IsEmpowered)
            {
                orbitSpeed = 8;
                expandRate = 1.75f;
                resetDelay = 0;
                returnRadius = 2.75f;
                returnCenter = true;
            }
            else // Default
            {
                orbitSpeed = 8;
                expandRate = 1.25f;
                resetDelay = 0;
                returnRadius = 2.75f;
                returnCenter = false;
            }
        }

        private void CreateIceChakram(Vector2 givenVec)
        {
            // Each chakram spawns at atkPos plus its direction and has the player object's name
            // appended to its own name.
            currentIC = ChaosInst<IceChakram>(IceChakram.Prefab, givenPosition: atkPos + givenVec);
            currentIC.name += parent.gameObject.name;
            currentIC.parentTrans = parent.attackOriginTrans;
            // The orbit angle is seeded from the spawn direction, so the chakrams keep their
            // rotated spacing while orbiting.
            currentIC.movement.InitOrbitAngle(givenVec);
            currentIC.maxRadius = 6;
            // The speed is stored negated, so the chakram gets the opposite sign of the configured
            // orbitSpeed; maxRadius is 6 for every variant.
            currentIC.orbitSpeed = -orbitSpeed;
            currentIC.expandRate = expandRate;
            currentIC.resetDelay = resetDelay;
            currentIC.minReturnRadius = returnRadius;
            currentIC.returnToCenter = returnCenter;
            // Attack level is always 1 here, and the ultimate flag is passed through.
            currentIC.attack.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
        }
    }

    #endregion

    #region Charge Blade

    /// <summary>
    /// Three-hit basic melee combo that spawns its own ice swords through CreateSword instead of
    /// the base attack object spawn.
    /// </summary>
    public class UseIceChargeSwordBasic : NegMeleeState
    {
        public static string staticID = "UseIceChargeSwordBasic";

        /// <summary>
        /// firstSword is set on every entry; secondSword is non-null only on the final hit of the
        /// combo.
        /// </summary>
        private IceChargeSword firstSword;
        private IceChargeSword secondSword;
        /// <summary>
        /// Always the most recently created sword, so on the final hit it is the secondary one.
        /// </summary>
        private IceChargeSword currentIS;

        /// <summary>
        /// Stored before base.OnEnter so the code can tell whether that call changed the facing
        /// direction.
        /// </summary>
        private bool prevFacingRight;

        public UseIceChargeSwordBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isBasic = true;
            isMeleeSkill = true;

            // Set attack object/prefab
            skipAtkObjSpawn = true;
            // CreateSword uses this prefab; setParent false and skipAtkObjSpawn keep the base from
            // spawning or parenting one itself.
            attackPrefab = IceChargeSword.Prefab;
            setParent = false;

            // Attack Count
            maxComboCount = 3;

            // Anim Time Altering Extension Vars (for basic melee attacks only)
            animStartTime = 0.08f;
            animExecTime = 0.2f;
            baseCancelThreshold = 0.5f;
            finalCancelThreshold = 0.6f;
            baseRunThreshold = 0.7f;
            finalRunThreshold = 0.8f;
            baseExitThreshold = 1;
            finalExitThreshold = 1;

            destroyAttackObjectOnExit = false;

            // One sound name for each combo hit, all three the same.
            sfxNames = new string[maxComboCount];
            for (int i = 0; i < maxComboCount; i++)
                sfxNames[i] = "WindSlashBasic";

            // Normal hits use 6 and the final hit uses 12 for the attack move speed override.
            attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 6, 10, VarStatModType.OverrideWithMods);
            finalAttackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 12, 10, VarStatModType.OverrideWithMods);
            chargeAtkMoveSpeed = 20;

            autoHoldStat.BaseValue = true;
        }

        public override string OnHoldAnimStr => parent.PBAoEAnimStr;

        public override void OnEnter()
        {
            prevFacingRight = parent.isFacingRight;

            base.OnEnter();

            // Deduce Rotation vector before
            rotationVector = inputVector;
            // If base.OnEnter flipped the facing, the x component is mirrored. For example, an
            // input of (1, 0.5) with the facing changed gives a rotationVector of (-1, 0.5).
            if (prevFacingRight != parent.isFacingRight)
                rotationVector.x *= -1;

            // Create a single sword slash when regular attacks, and two when it is the final attack of the combo
            if (HitsRemaining > 0)
            {
                // Intermediate hits spawn one sword at level comboCounter, mirrored when the
                // forehand animation was not played.
                firstSword = CreateSword(level:     comboCounter,
                                         isPrimary: true,
                                         isDouble:  false,
                                         isFlipped: !parent.forehandAnimPlayed);
                secondSword = null;
            }
            else
            {
                // When HitsRemaining is zero or below, two level-3 swords spawn: a flipped primary
                // and an unflipped secondary.
                firstSword = CreateSword(level:     3,
                                         isPrimary: true,
                                         isDouble:  true,
                                         isFlipped: true);
                secondSword = CreateSword(level:     3,
                                          isPrimary: false,
                                          isDouble:  true,
                                          isFlipped: false);
            }

            // The base state tracks only the last created sword. Enemy floor collisions are then
            // turned off until OnExit turns them back on.
            currentAttackObject = currentIS;

            // Disable enemy floor collision
            parent.ToggleEnemyFloorCollisions(false);
        }

        public override void ExecuteAttack()
        {
            // Both swords swing with the charge flag. The shake strength is chosen as charged
            // 0.25, two swords 0.18, otherwise 0.12.
            base.ExecuteAttack();

            if (firstSword != null)
                firstSword.Swing(isCharged);
            if (secondSword != null)
                secondSword.Swing(isCharged);

            // Shakeroni
            if (isCharged)
                CameraController.ShakeCamera(0.25f);
            else if (firstSword != null && secondSword != null)
                CameraController.ShakeCamera(0.18f);
            else
                CameraController.ShakeCamera(0.12f);
        }

        public override void OnExit()
        {
            base.OnExit();

            // Reenable enemy floor collision
            parent.ToggleEnemyFloorCollisions(true);

            // Reset weapons to default animations
            if (firstSword != null)
                firstSword.Reset(!attackExecuted);
            // Reset gets true when the state exits before the attack executed, for example on a
            // cancel.
            if (secondSword != null)
                secondSword.Reset(!attackExecuted);
        }

        public override void OnCharged()
        {
            // Charging spawns an IceBurst at level 1 and scale 1 at the attack origin, with empty
            // strings for its two string arguments, then notifies each existing sword.
            IceBurst.CreateBurst(parent.attackOriginTrans.position, string.Empty,
                                 skillID: string.Empty, skillLevel: 1, givenScale: 1f);

            if (firstSword != null)
                firstSword.OnCharged();
            if (secondSword != null)
                secondSword.OnCharged();
        }

        private IceChargeSword CreateSword(int     level,
                                           bool    isPrimary,
                                           bool    isDouble,
                                           bool    isFlipped)
        {
            // Swords spawn at the attack origin, rotated by rotationVector and parented to
            // attackOriginTrans; the result is both stored in currentIS and returned.
            currentIS = ChaosInst<IceChargeSword>(attackPrefab, givenPosition: parent.attackOriginTrans.position,
                                                 givenQuaternion: Globals.GetRotationQuaternion(rotationVector),
                                                 parentTransform: parent.attackOriginTrans);
            currentIS.Init(parent.skillCategory, skillID, level, inputVector, IsEmpowered, isPrimary, isDouble);
            // Flipping replaces the whole local scale with Globals.ScaleVecFlipX.
            if (isFlipped) currentIS.transform.localScale = Globals.ScaleVecFlipX;

            return currentIS;
        }
    }

    #endregion

    #endregion

    #region Lightning

    #region Lightning Combo (Raiu)

    /// <summary>
    /// Fires a single lightning projectile along inputVector from the attack origin.
    /// </summary>
    public class UseLightningCombo : ProjectileAttackState
    {
        public static string staticID = "UseLightningCombo";

        private LightningComboProjectile curProj;

        public UseLightningCombo(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.55f, odPauseValue, 1.0f);
        }

        public override string OnEnterAnimStr => parent.PBAoEAnimStr;

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            CreateProj(parent.attackOriginTrans.position,
                       inputVector);

            CameraController.ShakeCamera(0.25f);
        }

        public void CreateProj(Vector2 givenPos, Vector2 givenVec)
        {
            // The spawn point sits half the vector ahead of givenPos. For example, position (2, 3)
            // with vector (1, 0) spawns at (2.5, 3).
            curProj = (LightningComboProjectile)CreateProjectile(LightningComboProjectile.Prefab,
                                            givenPosition: givenPos + (givenVec * 0.5f));
            curProj.facingDir = parent.facingDirection;
            curProj.isEmpowered = IsEmpowered;

            FireProjectile(curProj, givenVec);
        }
    }

    #endregion

    #region Lightning Fist

    #region Lightning Fist (Special)

    /// <summary>
    /// Hold skill that first holds a pose, then dashes the player along inputVector, then activates
    /// a lightning fist that trails behind the attack origin.
    /// </summary>
    public class UseLightningFist : SkillState
    {
        public static string staticID = "UseLightningFist";

        private LightningFist curLightningFist;
        /// <summary>
        /// delayStopwatch decides whether HandleHoldButton holds or dashes; exitStopwatch holds
        /// back ConcludeSkill after activation. Their durations are 0.0625 and 0.125.
        /// </summary>
        private ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.0625f);
        private ChaosQuickStopwatch exitStopwatch = new ChaosQuickStopwatch(0.125f);

        public UseLightningFist(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            isMeleeSkill = true;
            isHoldSkill = true;

            SetAnimTimes(0.25f, 0.25f, 0.3f, 0.45f, 0.45f, 0.45f);
        }

        /// <summary>
        /// Ultimate takes precedence: 15 hits, otherwise 8 when empowered and 6 by default.
        /// </summary>
        private int MaxHitCount => isUltimate ? 15 : IsEmpowered ? 8 : 6;

        public override string OnEnterAnimStr => parent.ForehandAnimStr;
        public override string OnHoldAnimStr => parent.ForehandAnimStr;

        public override void OnEnter()
        {
            base.OnEnter();

            // Initialize Lightning Fist Component
            curLightningFist = ChaosInst<LightningFist>(LightningFist.Prefab,
                                                        givenPosition: (Vector2)parent.attackOriginTrans.position
                                                                    - inputVector);
            // This uses staticID rather than skillID, with level 2 on ultimate and 1 otherwise.
            // The delay stopwatch then starts at the end of OnEnter.
            curLightningFist.attack.SetAttackInfo(parent.skillCategory, staticID, isUltimate ? 2 : 1, isUltimate);
            curLightningFist.maxHitCount = MaxHitCount;
            curLightningFist.isEmpowered = IsEmpowered;
            curLightningFist.isUltimate = isUltimate;

            // Attach to parent
            curLightningFist.followTrans = parent.attackOriginTrans;
            // The offset equals the spawn offset (origin minus inputVector), so the fist stays
            // where it first appeared relative to the origin.
            curLightningFist.followOffset = -inputVector;

            // Activate Stopwatch
            delayStopwatch.IsRunning = true;
        }

        public override void HandleHoldButton()
        {
            // This override never calls base.HandleHoldButton. While the delay stopwatch runs, the
            // hold animation is pinned at animHoldTime.
            if (delayStopwatch.IsRunning) // Set to hold
            {
                parent.anim.PlayDirectional(OnHoldAnimStr, normalizedTime: animHoldTime);
            }
            else // Set to dash towards input vector
            {
                // Once the stopwatch is no longer running, the hold is forced released and the
                // player moves along inputVector at 10, the fist starts moving and the animation
                // restarts from animStartTime.
                holdReleased = true;
                parent.movement.moveVector = inputVector;
                parent.movement.MoveToMoveVector(10, false);
                if (curLightningFist != null)
                    curLightningFist.StartMovement();
                parent.anim.PlayDirectional(OnHoldAnimStr, normalizedTime: animStartTime);
            }
        }

        public override void ExecuteSkill()
        {
            // Does nothing until the animation reaches animExecTime, so base.ExecuteSkill only
            // runs after the dash ends, the fist activates and the exit stopwatch starts.
            if (!parent.anim.AnimPlayed(animExecTime)) return;

            parent.movement.EndMovement();

            if (curLightningFist != null)
                curLightningFist.Activate();

            // Wait for state to be removed once the dash is finished since it is cancellable
            exitStopwatch.IsRunning = true;

            base.ExecuteSkill();
        }

        public override void ConcludeSkill()
        {
            // So the LF swings back on the initial movement if the skill is cancelled
            if (parent.anim.AnimPlayed(cancelThreshold))
                parent.anim.PlayDirectional(parent.ForehandAnimStr, normalizedTime: 0.35f);

            // base.ConcludeSkill is held back while exitStopwatch runs, even when the forehand
            // pose was replayed at 0.35 past the cancel threshold.
            if (!exitStopwatch.IsRunning)
                base.ConcludeSkill();
        }

        public override void OnExit()
        {
            base.OnExit();

            if (curLightningFist != null)
            {
                curLightningFist.followTrans = null;

                // The fist is always detached from the origin on exit, but it is disabled only if
                // the skill never executed.
                if (!skillExecuted)
                    curLightningFist.Disable();
            }
        }
    }

    #endregion

    #region Lightning Fist (Melee)

    /// <summary>
    /// Three-hit basic melee combo with charge particle effects on the right hand while the button
    /// is held.
    /// </summary>
    public class UseLightningFistBasic : NegMeleeState
    {
        public static string staticID = "UseLightningFistBasic";

        private LightningFistBasic currentLF;
        private ParticleEffect auraEffect;
        private ParticleEffect chargeEffect;

        private bool isFinal;

        public UseLightningFistBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            isBasic = true;
            isMeleeSkill = true;

            setParent = false;
            attackPrefab = LightningFistBasic.Prefab;

            destroyAttackObjectOnExit = false;
            // updateSkillLevel is false because ExecuteAttack sets the level itself for each hit.
            updateSkillLevel = false;

            // Attack Count
            maxComboCount = 3;

            // Anim Time Altering Extension Vars (for basic melee attacks only)
            animStartTime = 0.20f;
            animExecTime = 0.30f;
            baseCancelThreshold = 0.55f;
            finalCancelThreshold = 0.70f;
            // Only the non-final run threshold uses odPauseValue; the final hit uses 0.80.
            baseRunThreshold = odPauseValue;
            finalRunThreshold = 0.80f;
            baseExitThreshold = 1f;
            finalExitThreshold = 1f;

            attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 4, 10, VarStatModType.OverrideWithMods);
            // The final hit shares the same mod object, so both hits move at 4.
            finalAttackMoveSpeedMod = attackMoveSpeedMod;
            chargeAtkMoveSpeed = 6;

            autoHoldStat.BaseValue = true;
        }

        public override void HandleHoldButton()
        {
            // Each effect is fetched from the pool only while its field is null, so one aura and
            // one charge effect exist per hold.
            base.HandleHoldButton();

            // Spawn Particle Effect
            if (auraEffect == null)
                (auraEffect = PoolManager.GetPoolItem<ParticleEffect>("LightningAuraEffect"))
                                        .Play(followTransform: parent.rightHandTransform,
                                              overrides: LightningAuraEffect.EffectBGOverride);

            if (chargeEffect == null)
                (chargeEffect = PoolManager.GetPoolItem<ParticleEffect>("LightningChargeEffect"))
                                          .Play(playTime:    2f,
                                                position:    parent.rightHandTransform.position,
                                                followTransform: parent.rightHandTransform);

            // Mathf.Lerp clamps ChargePercentage to 0..1, so the emission rate goes from 4 to 10.
            // For example, 0.5 gives 7.
            chargeEffect.effectEmitter.emissionRate = Mathf.Lerp(4, 10, ChargePercentage);
        }

        public override void ExecuteAttack()
        {
            // Hold effects stop as soon as the hit fires, before the level and the offset are
            // chosen.
            StopEffects();

            // The final hit is HitsRemaining == 0. Its spawn is 1.75 × inputVector ahead instead
            // of 1.5 ×, and its level is 3 if empowered or 2 otherwise; earlier hits are level 1.
            isFinal = HitsRemaining == 0;
            spawnOffset = inputVector * (isFinal ? 1.75f : 1.5f);
            SetSkillLevel(isFinal ? (IsEmpowered ? 3 : 2) : 1);

            // After this call the code casts currentAttackObject to LightningFistBasic, the
            // attackPrefab type, and initializes it with the level and the charge flag.
            base.ExecuteAttack();

            ((LightningFistBasic)currentAttackObject).Initialize(currentLevel, isCharged);
        }

        public override void OnExit()
        {
            base.OnExit();

            StopEffects();
        }

        public override void OnCharged()
        {
            // Charging emits a 10-particle burst at the hand and replays the aura for 2.
            base.OnCharged();

            // Do burst
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect")
                       .Emit(particleCount:       10,
                             position:   parent.rightHandTransform.position,
                             overrides:     ParticleEffectOverrides.Radius0p5);

            // Update/replace particle effects
            auraEffect?.Play(playTime: 2f);

            if (chargeEffect != null)
            {
                // The charge effect is cleared, seeded with 2 particles, then replayed following
                // the hand with the StartSize3 override.
                chargeEffect.effectEmitter.Clear();
                chargeEffect.Emit(particleCount:      2,
                                  position:  parent.rightHandTransform.position);

                chargeEffect.Play(playTime:    2f,
                                  position:    parent.rightHandTransform.position,
                                  followTransform: parent.rightHandTransform,
                                  overrides: ParticleEffectOverrides.StartSize3);
            }
        }

        /// <summary>
        /// Stops both effects and nulls their fields, so the next hold fetches fresh pool items.
        /// The null checks let ExecuteAttack and OnExit both call this.
        /// </summary>
        private void StopEffects()
        {
            if (auraEffect != null)
            {
                auraEffect.Stop();
                auraEffect = null;
            }

            if (chargeEffect != null)
            {
                chargeEffect.Stop();
                chargeEffect.effectEmitter.Clear();
                chargeEffect = null;
            }
        }
    }

    #endregion

    #endregion

    #region Lightning Shuriken (Bank)

    public partial class UseLightningShuriken : ProjectileAttackState
    {
        /// <summary>
        /// allowSelfTransition and allowRepeating let this projectile state be entered again from
        /// itself.
        /// </summary>
        public UseLightningShuriken(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            allowSelfTransition = true;
            allowRepeating = true;

            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.45f, 0.6f, 1.0f);

            // Passes 3 and 0 with this state's skillData into the charge skill settings.
            InitChargeSkillSettings(3, 0, skillData, this);
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            // As with the boomerang, the level is 2 when empowered and 1 otherwise, reapplied on
            // every change.
            SetSkillLevel(IsEmpowered ? 2 : 1);
        }
    }

    #endregion

    #endregion

    #region Ion Techs

    #region Ion Technique

    /// <summary>
    /// Spawns three ion spikes from the attack origin: one behind the input direction and one on
    /// each side.
    /// </summary>
    public class UseIonSpike : SkillState
    {
        public static string staticID = "UseIonSpike";

        private IonSpike currentIS;
        private Vector2 spawnPos;
        private Vector2 perpendVec;
        /// <summary>
        /// Starts at -1 and is replaced on each execution by a new 1-length stopwatch that all
        /// three spikes share through delayStopwatchID.
        /// </summary>
        private int atkStopwatchID = -1;

        public UseIonSpike(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.5f, 0.6f, 1.0f);
        }

        public override string OnEnterAnimStr => parent.PBAoEAnimStr;

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // Store positions for the three spikes
            spawnPos = parent.attackOriginTrans.position;
            // The side offsets are the perpendicular of inputVector scaled by 1.25.
            perpendVec = Globals.GetPerpendicular(inputVector, true) * 1.25f;

            atkStopwatchID = ChaosStopwatch.Begin(1f);

            // The rear spike gets range 12; the two side spikes use the default of 10.
            CreateIonSpike(-inputVector, 12);
            CreateIonSpike(perpendVec);
            CreateIonSpike(-perpendVec);
        }

        private void CreateIonSpike(Vector2 givenVec, float givenRange = 10)
        {
            // Each spike is placed by a linecast from spawnPos along givenVec against
            // ChaosCollisions.layerUpperWallAndObst, with 1 as the third argument.
            currentIS = ChaosInst<IonSpike>(
                IonSpike.Prefab,
                givenPosition: Globals.GetSafeLinecastVector(
                    spawnPos,
                    givenVec,
                    1,
                    ChaosCollisions.layerUpperWallAndObst
                )
            );
            currentIS.SetSkillInfo(parent.skillCategory, skillID, IsEmpowered);
            // Every spike attacks along inputVector, whichever direction it was spawned in.
            currentIS.attackVector = inputVector;
            currentIS.delayStopwatchID = atkStopwatchID;
            currentIS.maxRange = givenRange;
            // Each spike runs 10 intervals 0.1 apart.
            currentIS.intervalCount = 10;
            currentIS.intervalDelay = 0.1f;
        }
    }

    #endregion

    #region Heroic Leap

    public partial class UseHeroicLeap : SkillState
    {
        /// <summary>
        /// Dash that may grab an unshielded enemy, leap with it, slam it down and spawn tornadoes;
        /// the hooks are linked by the targetHit, hasJumped and hasLanded flags.
        /// </summary>
        public static string staticID = "UseHeroicLeap";

        public override void OnExit()
        {
            // If the leap is cut short in mid-air, landing runs here, and a grabbed target still
            // held is moved onto the player both by transform and by rigidbody.
            if (hasJumped && !hasLanded) // Just in case the skill is cancelled early
            {
                OnLanding();

                if (targetHit && !targetReleased && targetEntity != null)
                {
                    targetEntity.transform.position = parent.transform.position;
                    MoveTargetEntity(parent.transform.position);
                }
            }

            base.OnExit();

            ToggleObjects(true);
            parent.ToggleEnemyFloorCollisions(true);

            // Teardown runs on every exit: objects are toggled back on, floor collisions are
            // restored, the dash duration mod is removed, the hitbox is destroyed and OnLanding is
            // unsubscribed.
            parent.movement.dashDurationStat.RemoveMod(dashDurMod);
            CleanUpObjects();

            parentThrow.onLandingEventHandlers -= OnLanding;
        }

        /// <summary>
        /// Collision handler attached to the dash hitbox; it ends the dash on the first valid
        /// entity contact.
        /// </summary>
        private void SetHitTarget(Entity givenEnt)
        {
            // Contacts are ignored once a target is recorded, after the jump, or when the entity
            // is null or a Destructible.
            if (targetHit || hasJumped || givenEnt == null || givenEnt is Destructible) return;

            targetEntity = givenEnt;
            targetEntity.ignorePrevHitStunDuration = true;
            targetHit = true;
            finishedDashing = true;
            parent.movement.EndMovement();

            // Can only grab an enemy if they don't have a shield
            targetGrabbed = targetEntity.health != null && !targetEntity.health.ignoreGrab && targetEntity.health.shieldStat.CurrentValue <= 0;
            // A grab also needs a health component that does not set ignoreGrab, and a shield
            // value of 0 or less.
            if (targetGrabbed)
            {
                currentAtk.atkInfo.showDamageEffect = true;
            }
            else // Do default behavior
            {
                // targetEntity is cleared, but targetHit stays true, so later contacts are still
                // ignored.
                targetEntity = null;
            }

            // The hitbox is hidden after the first valid contact, whether or not a grab happened.
            currentAtkObj.SetActive(false);
        }

        /// <summary>
        /// Initializes "Throwing" the player upwards towards the input vector.
        /// </summary>
        private void InitJump()
        {
            CameraController.ShakeCamera(0.25f);
            parent.anim.PlayDirectional(parent.JumpAnimStr, normalizedTime: animStartTime);
            SoundManager.PlayAudioWithDistance("ThrowBoulder", parent.transform.position);

            // The throw uses fixed values (flight 0.625, height 5, move speed 1, falling threshold
            // 0.8) instead of calculated ones, and all of them are set before ThrowToTargetVector.
            parentThrow.useCalculatedValues = false;
            parentThrow.moveSpeed = 1;
            parentThrow.baseFlightTime = 0.625f;
            parentThrow.throwHeight = 5;
            parentThrow.isFallingThreshold = 0.8f;
            parentThrow.useLineCastPosition = true;

            // The target is half of inputVector ahead. For example, a player at (0, 0) with input
            // (1, 0) aims at (0.5, 0).
            parentThrow.ThrowToTargetVector((Vector2)parent.transform.position + (inputVector * 0.5f));
            parentThrow.onLandingEventHandlers += OnLanding;

            // The jump tornado skips the grabbed target's hurtbox object, if there is a grabbed
            // target.
            ToggleObjects(false);

            // Instantiate a tornado to appear under the player while jumping.
            CreateTornado(targetGrabbed ? targetEntity.hurtBoxTransform.gameObject : null);
        }

        /// <summary>
        /// Creates a hit detection circle for detecting an enemy hit or not.
        /// </summary>
        private void CreateDashAttack()
        {
            // A circle hitbox parented to the attack origin at level 3, knocking back along
            // inputVector.
            currentAtk = ChaosInst<Attack>(Attack.CirclePrefab, parentTransform: parent.attackOriginTrans);
            currentAtk.SetAttackInfo(parent.skillCategory, skillID, newSkillLevel: 3);
            // Removing the handler before adding it keeps it registered once, even if the same
            // Attack receives it again.
            currentAtk.entityCollisionEventHandlers -= SetHitTarget;
            currentAtk.entityCollisionEventHandlers += SetHitTarget;
            currentAtk.knockbackOverwriteVector = inputVector;
            currentAtkObj = currentAtk.gameObject;

            // The empowered variant multiplies the hitbox scale by 1.5.
            if (IsEmpowered)
                currentAtkObj.transform.localScale *= 1.5f;
        }

        /// <summary>
        /// Runs from the throw's landing event or from OnExit; it restores the toggled objects and
        /// gives the largest shake in this state.
        /// </summary>
        public void OnLanding()
        {
            hasLanded = true;
            ToggleObjects(true);
            CameraController.ShakeCamera(0.5f);
        }

        /// <summary>
        /// The final step of Heroic Leap, in which the grabbed/tagged enemy is hit down onto the ground and the players gets
        /// enveloped by a tornado.
        /// </summary>
        private void FinalHitEnemy()
        {
            // The slam animation starts at animExecTime; the target is snapped to the player
            // before any damage.
            parent.anim.PlayDirectional(parent.GSlamAnimStr, normalizedTime: animExecTime);

            // Reposition enemy hit down to around player position.
            if (targetGrabbed && targetEntity != null)
            {
                targetEntity.transform.position = parent.transform.position;
                // The level is raised to 5 on the same attack object before its atkInfo is used
                // for TakeDamage.
                currentAtk.ChangeAttackInfoLevel(5);
                targetEntity.ignorePrevHitStunDuration = true;

                // hit enemy if within range
                if (Vector2.Distance(targetEntity.transform.position, parent.transform.position) < 4)
                {
                    targetEntity.health.TakeDamage(currentAtk.atkInfo, parent);
                }
                CreateTornado(targetEntity.gameObject, true);
            }
            else
                CreateTornado(null, true);
        }

        /// <summary>
        /// Toggles various components based on if the player is jumping or landing.
        /// </summary>
        public void ToggleObjects(bool status)
        {
            // false means airborne: an airborne mod is applied, the prevent-fall collider turns
            // off, the sprite moves to the "UI" sorting layer, and the hurtbox and floor contact
            // are disabled. true reverses all of this.
            parent.airborneStat.Modify(airborneStatMod, !status);
            parent.TogglePreventFallCollider(status);

            parent.spriteRenderer.sortingLayerName = status ? "Actor" : "UI";
            parent.hurtBoxObj.SetActive(status);

            parent.floorContact.SetActive(status);

            // Toggle affected enemy components
            if (targetGrabbed && targetEntity != null)
            {
                // The grabbed target gets the same toggles, each one guarded by a null check.
                targetEntity.airborneStat.Modify(airborneStatMod, !status);
                targetEntity.TogglePreventFallCollider(status);

                // Fix depth sorting by putting enemies in the UI layer while in the air
                if (targetEntity.spriteRenderer != null)
                    targetEntity.spriteRenderer.sortingLayerName = status ? "Actor" : "UI";

                if (targetEntity.shadowSprite != null)
                    targetEntity.shadowSprite.gameObject.SetActive(status);

                if (targetEntity.hurtBoxTransform != null)
                    targetEntity.hurtBoxTransform.gameObject.SetActive(status);

                if (targetEntity.floorContact != null)
                    targetEntity.floorContact.SetActive(status);
            }
        }

        /// <summary>
        /// A final tornado hits once with specialLastHit, and its ultimate flag is set only when
        /// empowered. A jump tornado allows 5 hits and adds a wind pillar animator at speed 1.5.
        /// </summary>
        private void CreateTornado(GameObject ignoreObj = null, bool isFinal = false)
        {
            currentTO = ChaosInst<Tornado>(Tornado.Prefab, parent.attackOriginTrans.position);
            currentTO.attackBox.knockbackOverwriteVector = inputVector;
            currentTO.attackBox.SetAttackInfo(parent.skillCategory, skillID, newSkillLevel: 1,
                                              newIsUltimate: isFinal && IsEmpowered);
            currentTO.specialLastHit = isFinal;
            currentTO.hitDelay = 0.125f;
            currentTO.maxHitCount = isFinal ? 1 : 5;

            // The ignore list stores the object's instance ID, so the tornado skips that exact
            // object.
            if (ignoreObj != null) currentTO.attackBox.ignoreTargetsList.Add(ignoreObj.GetInstanceID());

            if (!isFinal)
                ChaosInst<Animator>(TornadoKick.WindPillarPrefab, parent.attackOriginTrans.position).speed = 1.5f;
        }

        private void CleanUpObjects()
        {
            // Detaches SetHitTarget and destroys the hitbox object if it still exists.
            currentAtk.entityCollisionEventHandlers -= SetHitTarget;

            // Destroy the attack hitbox object
            if (currentAtkObj != null) Destroy(currentAtkObj);
        }

        /// <summary>
        /// Moves the grabbed enemy to a specified position.
        /// </summary>
        private void MoveTargetEntity(Vector2 givenPosition)
        {
            // Nothing moves unless an enemy was grabbed, still exists and does not ignore
            // knockback; the move goes through Rigidbody2D.MovePosition.
            if (!targetGrabbed || targetEntity == null || targetEntity.health.IgnoreKnockback)
                return;

            targetEntity.rigidbody2D.MovePosition(givenPosition);
        }
    }

    #endregion

    #endregion
}
