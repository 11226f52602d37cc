/*
 * Implements several player skill states nested in Player, each built on a shared base state
 * (SkillState, ProjectileAttackState, MeleeAttackState or BaseJumpState). Constructors set
 * animation timings and flags. OnEnter, ExecuteSkill or ExecuteAttack spawn prefabs, tag them with
 * parent.skillCategory and a skill ID, and play sounds and effects. Some states keep data across
 * calls: the mind-control state remembers its last charmed enemy, Mobius Ignition keeps a static
 * marker list shared by every instance, Mortal Coil polls its coil array each Update to decide
 * when to exit, and Penta Vortex runs two stopwatch-driven spell phases with a jump between them.
 */
using UnityEngine;
using System.Collections.Generic;
using Chaos;
using Chaos.AnimatorExtensions;

public partial class Player : Entity
{
    public partial class UseLightningShuriken : ProjectileAttackState
    {
        /// <summary>
        /// Fires one lightning shuriken from the attack origin along inputVector. The origin is
        /// read once, so the projectile, the three hit-effect particles and the sound all start
        /// from the same point.
        /// </summary>
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            Vector2 atkOrigin = parent.attackOriginTrans.position;

            FireProjectile(CreateProjectile(Shuriken.LightningPrefab, atkOrigin), inputVector, true);
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(3, atkOrigin);

            SoundManager.PlayAudioWithDistance("TeleStrike", atkOrigin, null, 24f, -1f, 1.25f, false);
        }

        public static string staticID = "UseLightningShuriken";
    }

    public class UseLightningSword : SkillState
    {
        /// <summary>
        /// Holds the sword spawned by the latest ExecuteSkill; each cast overwrites it.
        /// </summary>
        private LightningSword currentLS;

        /// <summary>
        /// allowSelfTransition is set to true here, but OnEnter overwrites it on every cast
        /// depending on isUltimate.
        /// </summary>
        public UseLightningSword(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            isMeleeSkill = true;
            allowSelfTransition = true;
            SetAnimTimes(0.15f, 0.2f, 0.25f, 0.55f);
            InitChargeSkillSettings(2, 0, skillData, this);
        }

        public override void OnEnter()
        {
            // The flag is set before base.OnEnter so it matches the current cast. An ultimate cast
            // cannot re-enter this state, and it also starts a 99-second cooldown below.
            allowSelfTransition = !isUltimate;
            base.OnEnter();

            if (isUltimate)
            {
                StartCooldownTimer(99f);
            }

            // iv only decides whether to lunge; the lunge direction itself comes from inputVector.
            // With mouse aim, a squared cursor distance under 5 (under about 2.24 units) skips the
            // lunge.
            Vector2 iv = parent.GetInputVector(false, true, false);
            if (iv == Vector2.zero || (parent.inputDevice.IsMouseAim && parent.inputDevice.GetSqMouseDist < 5)) return;
            parent.movement.moveVector = inputVector;
            parent.movement.MoveToMoveVector(20);
        }

        public override void ExecuteSkill()
        {
            // Stops the lunge started in OnEnter so the player is not still sliding when the sword
            // spawns.
            base.ExecuteSkill();
            parent.movement.EndMovement();

            // Instantiate prefab
            currentLS = ChaosInst<LightningSword>(LightningSword.Prefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(inputVector));
            // Ultimate casts use attack level 3 and normal casts use level 1. Knockback is forced
            // along the cast direction rather than away from the sword.
            currentLS.attack.SetAttackInfo(parent.skillCategory, skillID, isUltimate ? 3 : 1, isUltimate);
            currentLS.attack.knockbackOverwriteVector = inputVector;
            // The middle argument is 5 when empowered and 4 otherwise; the ultimate flag is passed
            // through unchanged.
            currentLS.SetVars(inputVector, IsEmpowered ? 5 : 4, isUltimate);

            // Swing sound and camera shake
            if (isUltimate) SoundManager.PlayWithDistAndSPR("StandardHeavySwing", parent.attackOriginTrans.position);
            else SoundManager.PlayAudioWithDistance("WindSlashBasic", parent.attackOriginTrans.position, null, 24f, 0.15f, SoundManager.StandardPitchRange * 0.9f, false);
            // The same 0.25 camera shake plays for every variant, while the swing sound differs.
            CameraController.ShakeCamera(0.25f);
        }

        public static string staticID = "UseLightningSword";
    }

    public class UseLightningXStrike : ProjectileAttackState
    {
        /// <summary>
        /// The three strike fields and the vectors below are scratch state. ExecuteSkill fills
        /// currentPosition and targetVector, and CreateX and CreateStrike then read them, so they
        /// must be set before any CreateX call.
        /// </summary>
        private LightningXStrike currentLX;
        private LightningXStrike leftStrike;
        private LightningXStrike rightStrike;

        private Vector2 currentPosition;
        private Vector2 targetVector;
        private Vector2 perpendVec;
        private Vector2 leftVec;
        private Vector2 rightVec;
        private float calcTime;
        /// <summary>
        /// burstLevel and burstScale are reassigned on every ExecuteSkill before any X is created,
        /// so these initial values never reach a strike on their own.
        /// </summary>
        private int burstLevel = 2;
        private float burstScale = 1.25f;
        public override string OnEnterAnimStr { get { return parent.PBAoEAnimStr; } }

        public UseLightningXStrike(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.55f);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            currentPosition = parent.attackOriginTrans.position;
            targetVector = inputVector;

            // Each CreateX call makes one X from two converging strikes. Arguments are the
            // half-width distance, the speed and an offset along the cast direction. The ultimate
            // makes four X's stepping back from +0.25 to -0.5 along the cast line, and only the
            // first one bursts.
            if (isUltimate)
            {
                burstLevel = 3;
                burstScale = 2.5f;
                CreateX(1.750f, 30, inputVector * 0.25f, true);
                CreateX(2.500f, 27, Vector2.zero);
                CreateX(3.000f, 24, inputVector * -0.25f);
                CreateX(3.500f, 22.5f, inputVector * -0.50f);
            }
            else
            {
                burstLevel = 2;
                burstScale = 1.25f;
                // Empowered and plain casts use the same distances and speeds. Empowering only
                // lets the first X burst and pushes the second X further back (-0.75 instead of
                // -0.5).
                if (IsEmpowered)
                {
                    CreateX(1.750f, 16, inputVector * 0.25f, true);
                    CreateX(2.250f, 17, inputVector * -.75f);
                }
                else
                {
                    CreateX(1.750f, 16, inputVector * 0.25f);
                    CreateX(2.250f, 17, inputVector * -.50f);
                }
            }
        }

        private void CreateX(float givenDist, float givenSpeed, Vector2 givenOffset, bool useBurst = false)
        {
            // calcTime is the time to cover givenDist at givenSpeed; for example 1.75 / 16 ≈ 0.109
            // s, and 3.5 / 22.5 ≈ 0.156 s for the last ultimate X.
            calcTime = givenDist / givenSpeed;
            perpendVec = Globals.GetPerpendicular(targetVector);
            // Adding and subtracting the perpendicular gives two diagonal headings. If the
            // perpendicular has the same length as targetVector, they lie 45° either side of the
            // cast direction.
            leftVec = (targetVector + perpendVec).normalized;
            rightVec = (targetVector - perpendVec).normalized;
            // The perpendicular is scaled only after the headings are computed, so the headings do
            // not depend on givenDist.
            perpendVec *= givenDist;
            // The left strike spawns on the -perp side heading along target+perp, and the right
            // strike mirrors it, so each one moves across the cast line toward the other's side.
            leftStrike = CreateStrike(currentPosition + givenOffset - perpendVec, leftVec, givenSpeed);
            rightStrike = CreateStrike(currentPosition + givenOffset + perpendVec, rightVec, givenSpeed);
            // Each strike gets the other as its partner. Only the right strike receives useBurst
            // and the burst level and scale; the left always gets false, 2 and 1.
            leftStrike.InitStrike(rightStrike, leftVec, rightVec, calcTime, targetVector, false, 2, 1);
            rightStrike.InitStrike(leftStrike, rightVec, leftVec, calcTime, targetVector, useBurst, burstLevel, burstScale);
        }

        private LightningXStrike CreateStrike(Vector2 givenPosition, Vector2 givenVector, float givenSpeed)
        {
            currentLX = (LightningXStrike)CreateProjectile(LightningXStrike.Prefab, givenPosition, Globals.GetRotationQuaternion(givenVector));
            // Knockback uses the overall cast direction, not the strike's own diagonal heading.
            currentLX.attackBox.knockbackOverwriteVector = targetVector;
            currentLX.moveSpeed = givenSpeed;
            return currentLX;
        }

        public static string staticID = "UseLightningXStrike";
    }

    public class UseMagSphere : SkillState
    {
        private MagSphere currentMS;

        public override string OnEnterAnimStr { get { return parent.PBAoEAnimStr; } }

        public UseMagSphere(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity)
        {
            isBuffSkill = true;
            applyStopElementStatus = true;
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.8f, 0.9f);
        }

        public override void OnEnter()
        {
            // ExecuteSkill runs right after base.OnEnter, so the sphere spawns on entry with no
            // wind-up wait.
            base.OnEnter();
            base.ExecuteSkill();

            //Destroy old one if it exists
            if (currentMS != null && currentMS.gameObject != null)
                Destroy(currentMS.gameObject);

            //Spawn MagSphere
            currentMS = ChaosInst<MagSphere>(MagSphere.Prefab);
            // The sphere is told its owner, the transform to follow and the skill category. Its
            // duration comes from the skill's durStr stat.
            currentMS.parentPlayer = parent;
            currentMS.parentObject = parent.gameObject;
            currentMS.followTrans = parent.transform;
            currentMS.skillCategory = parent.skillCategory;
            currentMS.duration = skillData.GetValue<float>(StatData.durStr);
            currentMS.isEmpowered = IsEmpowered;

            LightningBurst.CreateBurst(parent.attackOriginTrans.position);
        }

        public static string staticID = "UseMagSphere";
    }

    /// <summary>
    /// Charms one regular enemy at a time with an arrow, moving the debuff from the previous target
    /// to the newly hit one.
    /// </summary>
    public class UseMindControlCloud : ProjectileAttackState
    {
        private CupidArrow currentCA;
        private Entity currentTarget;
        public override string OnEnterAnimStr { get { return parent.ForehandAnimStr; } }

        public UseMindControlCloud(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.55f);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            //Fire arrow out, apply debuff on hit
            currentCA = (CupidArrow)CreateProjectile(CupidArrow.Prefab, parent.attackOriginTrans.position, Globals.GetRotationQuaternion(inputVector));
            // Removing before adding keeps OnTargetHit from being subscribed twice to the same
            // attack box.
            currentCA.attackBox.entityCollisionEventHandlers -= OnTargetHit;
            currentCA.attackBox.entityCollisionEventHandlers += OnTargetHit;

            FireProjectile(currentCA, inputVector, true);
        }

        /// <summary>
        /// The old target loses the debuff before the new one gains it. If the arrow hits the enemy
        /// already charmed, the dot is removed and then added again. The handler then detaches from
        /// currentCA, so that arrow charms only the first entity it reports.
        /// </summary>
        private void OnTargetHit(Entity givenEnt)
        {
            if (givenEnt == null) return;
            // On the first hit currentTarget is null, and SetBuffStatus returns early through
            // TargetIsValid.
            SetBuffStatus(currentTarget, false);
            SetBuffStatus(givenEnt, true);
            currentTarget = givenEnt;

            if (currentCA != null) currentCA.attackBox.entityCollisionEventHandlers -= OnTargetHit;
        }

        private void SetBuffStatus(Entity givenEnt, bool givenStatus)
        {
            if (!TargetIsValid(givenEnt)) return;

            if (givenStatus)
            {
                SoundManager.PlayAudioWithDistance("Charm", givenEnt.transform.position, null, 24f, -1f, 1f, false);
                // Plays the charm sound and adds a MindControlCloudDotEffect; removal later looks
                // it up by its mindControlStr key.
                givenEnt.dotManager.AddDot(new MindControlCloudDotEffect(givenEnt, 300, IsEmpowered));
            }
            else
            {
                givenEnt.dotManager.RemoveDot(MindControlCloudDotEffect.mindControlStr);
            }
        }

        private bool TargetIsValid(Entity givenEnt)
        {
            // Only a non-null Enemy that is neither a MiniBoss nor a Boss, has a dotManager and
            // does not have health.ignoreGrab set passes. The null test comes first, so the member
            // accesses after it cannot throw on null.
            return !(givenEnt == null || !(givenEnt is Enemy) || givenEnt is MiniBoss || givenEnt is Boss || givenEnt.dotManager == null || givenEnt.health.ignoreGrab);
        }

        public static string staticID = "UseMindControlCloud";
    }

    public class UseMobiusIgnition : MeleeAttackState
    {
        private MobiusIgnitionMarker currentMarker;
        /// <summary>
        /// Static, so every UseMobiusIgnition instance shares one marker per target entity.
        /// </summary>
        private static System.Collections.Generic.List<MobiusIgnitionMarker> markerList = new System.Collections.Generic.List<MobiusIgnitionMarker>();

        public UseMobiusIgnition(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity)
        {
            isMeleeSkill = true;
            updateSkillLevel = false;
            attackPrefab = MobiusIgnition.Prefab;
            // The attack object is not destroyed when the state exits, so hits after exit still
            // reach OnHit.
            destroyAttackObjectOnExit = false;
            maxComboCount = 3;

            //Anim time
            animStartTime = 0.1f;
            animExecTime = 0.3f;
            baseCancelThreshold = 0.5f;
            finalCancelThreshold = 0.5f;
            baseRunThreshold = 0.8f;
            finalRunThreshold = 0.8f;
            baseExitThreshold = 1f;
            finalExitThreshold = 1f;

            //Facing dir
            flipObjectForBackhand = false;

            // Both the normal and final attack move-speed mods use the same values, 16 and 10.
            attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 16, 10, VarStatModType.OverrideWithMods);
            finalAttackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 16, 10, VarStatModType.OverrideWithMods);
            InitChargeSkillSettings(3, 0.125f, skillData, this);
        }

        public override void ExecuteAttack()
        {
            parent.movement.EndMovement();
            // spawnOffset is set before base.ExecuteAttack so the base uses this cast's direction.
            // The hit handler is attached afterwards to whatever currentAttackObject holds at that
            // point.
            spawnOffset = inputVector;

            base.ExecuteAttack();
            currentAttackObject.attack.entityCollisionEventHandlers += OnHit;
        }

        private void OnHit(Entity hitEntity)
        {
            currentMarker = null;

            // Iterates backwards so RemoveAt does not skip the next element. Destroyed markers
            // compare equal to null under Unity's overloaded equality and are pruned here.
            for (int i = markerList.Count - 1; i >= 0; i--)
            {
                if (markerList[i] == null)
                {
                    markerList.RemoveAt(i);
                    continue;
                }

                if (hitEntity == markerList[i].targetEntity)
                {
                    currentMarker = markerList[i];
                    break;
                }
            }

            // With no existing marker for this entity, a new one is created at its hurt box under
            // the player's parent transform, then registered. Repeated hits on the same enemy
            // therefore reuse one marker.
            if (currentMarker == null)
            {
                currentMarker = Instantiate(MobiusIgnitionMarker.Prefab, hitEntity.hurtBoxTransform.position, Quaternion.identity, parent.transform.parent).GetComponent<MobiusIgnitionMarker>();
                currentMarker.attack.SetAttackInfo(parent.skillCategory, skillID);
                currentMarker.targetEntity = hitEntity;
                markerList.Add(currentMarker);
            }

            // Every hit, new or repeated, updates the marker's direction and calls TargetHit.
            currentMarker.attackVector = inputVector;
            currentMarker.TargetHit();
        }

        public static string staticID = "UseMobiusIgnition";
    }

    public class UseMortalCoil : ProjectileAttackState
    {
        /// <summary>
        /// MCIndexMax sizes the coil array, and mcIndexCount is how many slots this cast fills: 3
        /// for ultimate, 1 otherwise.
        /// </summary>
        private const int MCIndexMax = 3;
        private int mcIndexCount;

        private MortalCoil currentMC;
        private ChaosCircle currentCC;

        private Vector2 currentPosition;
        private bool atkAnimPlayed;
        private bool retAnimPlayed;

        private MortalCoil[] mcArray = new MortalCoil[MCIndexMax];

        public UseMortalCoil(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            // empoweredStat starts as true. SetEmpowered below has an empty body, so calls to it
            // leave this value unchanged.
            empoweredStat.SetInitialBaseValue(true);
            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f);
        }

        public override void SetEmpowered(bool gs, BoolVarStatMod gm) { }

        public override void OnEnter()
        {
            // ExecuteSkill runs at once on entry, then inputVector is re-read before the coils use
            // it.
            BaseOnEnter();
            base.ExecuteSkill();
            inputVector = GetInputVector(true, true, true);

            // Toggle enemy collision override
            parent.ToggleEnemyFloorCollisions(false);

            //Create MC(s)
            InitMortalCoil();

            //Misc
            atkAnimPlayed = false;
            retAnimPlayed = false;
        }

        /// <summary>
        /// Drives the cast entirely from the first live coil. If no live coil remains, the state
        /// exits. Otherwise it stays while that coil has not completed its attack or its delay or
        /// return stopwatch is still running.
        /// </summary>
        public override void Update()
        {
            //First, get the activeMC
            currentMC = GetActiveMC();
            if (currentMC == null)
            {
                ExitToSkillOrRunOrIdle();
                return;
            }

            //Anim switch
            if (!currentMC.attackStarted) parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animStartTime);
            if (!atkAnimPlayed && currentMC.attackStarted)
            {
                atkAnimPlayed = true;
                parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animExecTime);
            }
            if (!retAnimPlayed && currentMC.attackComplete)
            {
                retAnimPlayed = true;
                parent.anim.PlayDirectional(parent.BackhandAnimStr, -1, animExecTime);
                if (isUltimate) CreateChaosStorm();
            }

            //Can dash to cancel either way
            if (CancelToDash(false))
            {
                return;
            }

            //Fire code in the hole; final delay for MCs
            if (!currentMC.attackComplete || currentMC.delayStopwatch.IsRunning || currentMC.returnStopwatch.IsRunning)
            {
                return;
            }
            ExitToSkillOrRunOrIdle();
        }

        /// <summary>
        /// Clears every slot up to MCIndexMax, not just mcIndexCount, so no coil from any cast
        /// outlives the state. Already destroyed coils compare null and are skipped.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            // Paired with the ToggleEnemyFloorCollisions(false) call in OnEnter.
            parent.ToggleEnemyFloorCollisions();

            //Destroy MC(s)
            for (int i = 0; i < MCIndexMax; i++) if (mcArray[i] != null) Destroy(mcArray[i].gameObject);
        }

        /// <summary>
        /// Returns the first non-null coil among the slots used this cast. A coil counts as gone
        /// once Unity destroys it, so the next one takes over.
        /// </summary>
        private MortalCoil GetActiveMC()
        {
            for (int i = 0; i < mcIndexCount; i++)
            {
                if (mcArray[i] != null)
                {
                    return mcArray[i];
                }
            }

            return null;
        }
        private void InitMortalCoil()
        {
            currentPosition = parent.attackOriginTrans.position;
            mcIndexCount = isUltimate ? 3 : 1;
            for (int i = 0; i < mcIndexCount; i++)
            {
                currentMC = Globals.ChaosInst<MortalCoil>(MortalCoil.Prefab, parent.attackOriginTrans, currentPosition);
                // For the ultimate, i - 1 gives indices -1, 0 and 1, spreading three coils
                // symmetrically around inputVector. Normal casts fire one coil straight along
                // inputVector; the last argument is 14 for ultimate and 8 otherwise.
                if (isUltimate) currentMC.Initialize(currentPosition, Globals.GetRotatedCircleVector(24, i - 1, inputVector), parent.skillCategory, skillID, true, parent.attackOriginTrans, 14);
                else currentMC.Initialize(currentPosition, inputVector, parent.skillCategory, skillID, false, parent.attackOriginTrans, 8);
                // Update waits on this 0.125 s delay stopwatch before letting the state exit.
                currentMC.delayStopwatchTime = 0.125f;
                mcArray[i] = currentMC;
            }
        }

        private void CreateChaosStorm()
        {
            currentCC = ChaosInst<ChaosCircle>(ChaosCircle.Prefab, parent.attackOriginTrans.position);
            // The storm starts at attack level 3 and ends at 4. It lasts 1.5 s, with 0.1 s between
            // hits and at most 11 hits.
            currentCC.attack.SetAttackInfo(parent.skillCategory, skillID, 3, isUltimate);
            currentCC.finalAttackLevel = 4;
            currentCC.attackDuration = 1.5f;
            currentCC.hitInterval = 0.1f;
            currentCC.maxHitCount = 11;
        }

        public static string staticID = "UseMortalCoil";
    }

    public partial class UsePentaVortex : BaseJumpState
    {
        public override string OnEnterAnimStr { get { return parent.GSlamAnimStr; } }

        /// <summary>
        /// Phase one fires spells on the ground before the jump; after landing, a second stopwatch
        /// fires the landing spells in order.
        /// </summary>
        private bool attackQueued;
        private bool attackFirstFrame;

        private bool phaseOne;
        private int phaseOneSpellCount;
        private int phaseOneSpellIndex;

        private int spellCount;
        private int spellIndex;
        private float spellInterval;
        private float airMoveSpeed;
        private float iceMoveSpeed;

        private int phaseOneTimerID;
        private int hitCDStopwatchID;

        /// <summary>
        /// Static and created lazily on the first jump, so every instance shares one override with
        /// a 1.25 radius.
        /// </summary>
        private static ParticleSystemOverride rockEmitterOverride;
        
        #region Jump

        private string jumpAnimName;
        private string fallAnimName;
        private bool fallAnimPlayed;

        private void SetJumpVars()
        {
            jumpRange = 3.66f;
            jumpTime = 0.3f;
            jumpHeight = 3.0f;
            jumpBalance = odPauseValue;
            landingDelay = 0.3f;
        }

        private void ExecuteJump()
        {
            // base.OnEnter is deferred to here, so the inherited jump only begins once phase one's
            // stopwatch reports Done.
            base.OnEnter();
            parent.anim.PlayDirectional(jumpAnimName + parent.facingDirection, -1, animStartTime);

            //Dust and stone bits going off
            if (rockEmitterOverride == null) rockEmitterOverride = new ParticleSystemOverride() { radius = 1.25f };
            SoundManager.PlayAudioWithDistance("SummonRock", (Vector2)parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
            CameraController.ShakeCamera();
            PoolManager.GetPoolItem<ParticleEffect>("EarthJumpPlatformEmitter").Emit(1, parent.transform.position + Vector3.up * 0.5f);
            PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(3, parent.transform.position + Vector3.up * 0.7f, null, null, odPauseValue);
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, parent.transform.position, null, null, odPauseValue);
            PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, parent.transform.position);
            PoolManager.GetPoolItem<RockMedDebrisEmitter>().EmitSingle(2, parent.transform.position, RockDebrisEmitter.FloorExplosionOverride);
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(2, parent.transform.position, rockEmitterOverride);

            SoundManager.PlayAudioWithDistance("StandardJump", (Vector2)parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange, false);
        }

        #endregion

        /// <summary>
        /// Maps each element to the attack level its spell uses. A missing element key makes the
        /// Dictionary indexer throw.
        /// </summary>
        private Dictionary<ElementType, int> attackIndex;

        private string skillIDActual;
        private List<Vector2> targetVecList;

        private int frostFanCount;
        private int totalPosCount;

        /// <summary>
        /// This OnEnter does not call base.OnEnter; it only resets the per-cast flags and starts
        /// the phase-one stopwatch. hitCDStopwatchID is set to -1 so Update can tell that landing
        /// has not happened yet.
        /// </summary>
        public override void OnEnter()
        {
            //Get targetV before anything
            inputVector = parent.GetInputVector(true, true, true);

            //Init rest of vars
            phaseOne = true;
            phaseOneSpellIndex = 0;
            spellIndex = 0;
            hitCDStopwatchID = -1;
            phaseOneTimerID = -1;
            attackQueued = false;
            attackFirstFrame = true;
            fallAnimPlayed = false;

            //Prep timer; Go
            phaseOneTimerID = ChaosStopwatch.Begin(spellInterval, true, spellInterval, phaseOneSpellCount);
            parent.anim.PlayDirectional(parent.ForehandAnimStr, -1, animStartTime);
        }

        /// <summary>
        /// Each Ready tick fires the spell for the current index: air 3 units ahead, then ice 0.5
        /// units behind. Later indices fire nothing but still advance. Done ends phase one and
        /// starts the jump.
        /// </summary>
        private void HandlePhaseOne()
        {
            switch (ChaosStopwatch.CheckInterval(phaseOneTimerID))
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    //Spell fire
                    switch (phaseOneSpellIndex)
                    {
                        case 0:
                            ExecuteAirAttack(parent.attackOriginTrans.position + (Vector3)inputVector * 3);
                            break;
                        case 1:
                            ExecuteIceAttack(parent.attackOriginTrans.position - (Vector3)inputVector * 0.5f);
                            break;
                    }

                    phaseOneSpellIndex++;
                    break;
                case StopwatchState.Done:
                    phaseOne = false;
                    ExecuteJump();
                    break;
            }
        }

        public override void Update()
        {
            if (phaseOne)
            {
                HandlePhaseOne();
                return;
            }

            //Jumping
            if (!hasLanded)
            {
                // The fall animation is played only once, the first frame the throw reports
                // falling.
                if (!fallAnimPlayed && parentThrow.isFalling)
                {
                    fallAnimPlayed = true;
                    parent.anim.PlayDirectional(fallAnimName + parent.facingDirection, -1, animStartTime);
                }
                return;
            }

            //Returning if attack hasn't been queued up after landing
            if (hitCDStopwatchID == -1)
            {
                return;
            }

            //First frame switch anim start executor
            if (attackFirstFrame)
            {
                // The landing frame only switches to the slam animation; spells start from the
                // next frame.
                attackFirstFrame = false;
                parent.anim.Play(parent.GSlamAnimStr, -1, animExecTime);
                return;
            }

            //Spell fire
            switch (ChaosStopwatch.CheckInterval(hitCDStopwatchID))
            {
                case StopwatchState.Running:
                    break;
                case StopwatchState.Ready:
                    // Landing spells fire in order: earth, lightning, then fire. A fourth Ready
                    // tick fires nothing but raises spellIndex to 4.
                    switch (spellIndex)
                    {
                        case 0:
                            CreateEarthExplosion(parent.transform.position);
                            break;
                        case 1:
                            CreateLightningBurst(parent.transform.position);
                            break;
                        case 2:
                            ExecuteFireAttack(parent.transform.position);
                            break;
                    }
                    spellIndex++;
                    break;
                case StopwatchState.Done:
                    // The base skill execution runs only when the landing stopwatch is Done, after
                    // the spell ticks.
                    base.ExecuteSkill();
                    break;
            }

            // The skill concludes once spellIndex has passed 3 and the animation has played past
            // odPauseValue. Until then the slam pose is replayed at odPauseValue every frame,
            // holding it.
            if (spellIndex > 3 && parent.anim.AnimPlayed(odPauseValue))
            {
                ConcludeSkill();
            }
            else
            {
                parent.anim.Play(OnEnterAnimStr, -1, odPauseValue);
            }

            base.Update();
        }

        public override void OnLanding()
        {
            // Landing creates the spell stopwatch, whose id lets Update move past its -1 guard.
            // The airborne mod is removed here rather than left to the base.
            base.OnLanding();
            attackQueued = true;
            parent.airborneStat.RemoveMod(airborneStatMod);
            parent.TogglePreventFallCollider(true);
            hitCDStopwatchID = ChaosStopwatch.Begin(spellInterval, true, spellInterval, spellCount, 1);
        }

        private void ExecuteFireAttack(Vector3 targetPos)
        {
            // Every landing spell is tagged with skillIDActual, and its attack level comes from
            // attackIndex for its element.
            CircleBurner cb = ChaosInst<CircleBurner>(CircleBurner.Prefab, targetPos);
            cb.atkHitCount = 1;
            cb.finalAttackLevel = attackIndex[ElementType.Fire];
            cb.attack.SetAttackInfo(parent.skillCategory, skillIDActual, attackIndex[ElementType.Fire]);
        }

        private void CreateEarthExplosion(Vector3 targetPos)
        {
            EarthExplosion ee = ChaosInst<EarthExplosion>(EarthExplosion.Prefab, targetPos);
            ee.attackBox.SetAttackInfo(parent.skillCategory, skillIDActual, attackIndex[ElementType.Earth]);
            // The attack collider is enabled immediately, and warm-up, waves and spikes are all
            // zeroed; spawn range, radius and emit settings are overridden.
            ee.attackBox.collider.enabled = true;

            ee.warmUpTime = 0;
            ee.waveCount = 0;
            ee.spikeCount = 0;
            ee.spawnRange = 1.75f;
            ee.attackRadius = 2.5f;
            ee.emitCountOverride = 4;
            ee.emitRadiusOverride = 1.75f;

            PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, targetPos);

            SoundManager.PlayAudioWithDistance("GroundSlam", targetPos, null, 24f, -1f, SoundManager.StandardPitchRange, false);
        }

        private void CreateLightningBurst(Vector3 targetPos)
        {
            //Lightning
            LightningBurst lb = LightningBurst.CreateBurst(targetPos, parent.skillCategory, skillIDActual, 1, 2.5f);
            // Adds a NegateProjectiles component to the burst with the player's skill category,
            // then sets the lightning attack level.
            lb.gameObject.AddComponent<NegateProjectiles>().skillCategory = parent.skillCategory;
            lb.attack.SetAttackInfo(parent.skillCategory, skillIDActual, attackIndex[ElementType.Lightning]);

            LightningStrike ls = Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, parent.playerObjTrans, parent.transform.position);
        }

        private void ExecuteIceAttack(Vector3 targetPos)
        {
            parent.anim.PlayDirectional(parent.BackhandAnimStr, -1, animExecTime);
            // While firing, the player is pushed backwards, opposite to the aim, at iceMoveSpeed.
            parent.movement.moveVector = -inputVector;
            parent.movement.MoveToMoveVector(iceMoveSpeed);

            //Construct list of offset positions centered around 0 facing the right position
            targetVecList.Clear();
            // Builds a fan of 2m+1 directions with m = floor(frostFanCount / 2), from index +m
            // down to -m around inputVector. For example, frostFanCount 5 gives m = 2 and indices
            // 2..-2, so five vectors; a count of 4 also gives five.
            int middleVecOffset = (int)(frostFanCount*0.5f);
            for (int i = middleVecOffset; i >= -middleVecOffset; i--)
            {
                targetVecList.Add(Globals.GetRotatedCircleVector(totalPosCount, i, inputVector));
            }

            //Create the FFP in a frost fan fashion
            FrostFanProjectile ffp = null;
            for (int i = 0; i < targetVecList.Count; i++)
            {
                // Each projectile keeps flying after a hit and is detached from any parent. Damage
                // is recalculated after the ice attack level is set, and RefreshFlightTime runs
                // last so the tripled flyTime and the speed of 30 are applied.
                ffp = ChaosInst<FrostFanProjectile>(FrostFanProjectile.Prefab, targetPos, Globals.GetRotationQuaternion(inputVector));
                ffp.disableOnHit = false;
                ffp.flyTime *= 3.0f;
                ffp.transform.SetParent(null);
                ffp.attackBox.SetAttackInfo(parent.skillCategory, skillIDActual, attackIndex[ElementType.Ice]);
                ffp.UpdateCalculatedDamage(true);
                ffp.moveVector = targetVecList[i];
                ffp.moveSpeed = 30;
                ffp.RefreshFlightTime();
            }
        }
    }
}
