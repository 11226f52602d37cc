/*
 * Player skill states, nested in Player, that the player's state machine enters and steps through:
 * water dragon volleys, a charge-based prison projectile, a scales buff, a steerable beam, a
 * family of minion summoners and a dash-grab fire combo. Each state reads shared values from its
 * base classes (inputVector, isUltimate, IsEmpowered, skillData, parent). It then spawns prefabs
 * at the parent's attack origin or position. Work happens either on entry, in ExecuteSkill, or
 * across Update and FixedUpdate for the multi-phase states. Per-use state lives in fields that
 * OnEnter resets and OnExit or cleanup helpers tear down.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Chaos;

public partial class Player : Entity
{
    public partial class UseAquaDragon : SkillState
    {
        /// <summary>
        /// State key for this skill; the other states pass their own staticID to the base
        /// constructor as the state name.
        /// </summary>
        public static string staticID = "UseAquaDragon";

        /// <summary>
        /// In ultimate mode the volley is created on entry. Five directions fan out around
        /// inputVector, iter -2 through 2, through GetRotatedCircleVector(15, iter, ...). The
        /// centre direction gets two dragons, one per arc flag. Each side direction gets one, with
        /// arc true for positive iter: iter -2 and -1 use false, 1 and 2 use true. That gives six
        /// dragons in total.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();
            
            if (isUltimate)
            {
                base.ExecuteSkill();

                CameraController.ShakeCamera(0.35f, false);
                // Captured once before the loop so every dragon spawns from the same origin;
                // CreateAquaDragon offsets from this field.
                currentPosition = parent.attackOriginTrans.position;
                for (int iter = -2; iter <= 2; iter++)
                {
                    ultVector = Globals.GetRotatedCircleVector(15, iter, inputVector);

                    if (iter == 0)
                    {
                        CreateAquaDragon(ultVector, false);
                        CreateAquaDragon(ultVector, true);
                    }
                    else
                    {
                        CreateAquaDragon(ultVector, iter > 0);
                    }
                }
            }
        }

        /// <summary>
        /// Non-ultimate path: two dragons along the input direction, one for each arc flag, from
        /// the current attack origin.
        /// </summary>
        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            currentPosition = parent.attackOriginTrans.position;
            CreateAquaDragon(inputVector);
            CreateAquaDragon(inputVector, true);
            CameraController.ShakeCamera(0.25f, false);
        }

        /// <summary>
        /// Spawns one dragon at currentPosition + givenVector, so callers must set currentPosition
        /// first. It tags the dragon's attack with this skill's info and hands it the enemy list,
        /// the direction, the arc flag and the empowered flag. A single splash is emitted halfway
        /// along givenVector.
        /// </summary>
        private void CreateAquaDragon(Vector2 givenVector, bool givenArc = false)
        {
            currentAD = this.ChaosInst<AquaDragon>(AquaDragon.Prefab, currentPosition + givenVector);
            currentAD.attack.SetAttackInfo(parent.skillCategory, skillID, 1, isUltimate);
            currentAD.Initialize(parent.attackOriginTrans, GameController.enemies, givenVector, givenArc, IsEmpowered);

            PoolManager.GetPoolItem<ParticleEffect>("WaterHitSmallEffect").Emit(1,
                currentPosition + givenVector * 0.5f, null, Globals.GetRotationVector(givenVector));
        }
    }

    public class UseAquaPrison : ProjectileAttackState
    {
        public static string staticID = "UseAquaPrison";
        /// <summary>
        /// Projectile speed multiplier while empowered; for example a moveSpeed of 10 becomes 12.5.
        /// </summary>
        private static float empMulti = 1.25f;

        private NumVarStatMod empMod;
        private Projectile currentAP;

        public UseAquaPrison(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity)
        {
            allowSelfTransition = true;
            allowRepeating = true;

            SetAnimTimes(0, 0.2f, 0.25f, 0.55f,odPauseValue, 1);
            InitChargeSkillSettings(2, 0.125f, skillData, this);
            // Additive +1 modifier for the max charge stat, applied only while empowered (see
            // SetEmpowered).
            empMod = new NumVarStatMod(staticID, 1, 10, VarStatModType.Additive, false);
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            // The modifier is turned on or off to match the empowered flag, so the max charge
            // count rises or falls by one.
            cooldownRef.maxChargeStat.Modify(empMod, IsEmpowered);
            // Clamps stored charges to the new maximum: with 3 charges and the max falling back to
            // 2, chargeCount becomes 2.
            cooldownRef.chargeCount = Mathf.Min(cooldownRef.MaxChargeCount, cooldownRef.chargeCount);
            StartCooldownTimer(-1);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // The projectile is created facing inputVector from the attack origin and launched
            // along the same vector.
            currentAP = CreateProjectile(AquaPrisonProjectile.Prefab, parent.attackOriginTrans.position,
                Globals.GetRotationQuaternion(inputVector), null);
            // The speed boost is applied before FireProjectile so the launch uses the boosted
            // speed.
            if (IsEmpowered)
                currentAP.moveSpeed *= empMulti;
            FireProjectile(currentAP, inputVector, true);
            CameraController.ShakeCamera(0.125f, false);
        }
    }

    public class UseBabylonScales : SkillState
    {
        public static string staticID = "UseBabylonScales";

        private BabylonScales currentBS;
        /// <summary>
        /// Cooldown reduction value copied onto each spawned scales object; SetEmpowered switches
        /// it between 2.75 and 4.
        /// </summary>
        private float cdrValue = 2.75f;

        public UseBabylonScales(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity)
        {
            isBuffSkill = true;
            applyStopElementStatus = true;

            SetAnimTimes(0.2f, 0.2f, 0.3f, odPauseValue, odPauseValue, 1);
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            cdrValue = IsEmpowered ? 4 : 2.75f;
        }

        public override string OnEnterAnimStr
        {
            get { return parent.GSlamAnimStr; }
        }

        /// <summary>
        /// The scales spawn on entry, at the player's position, not in ExecuteSkill; the slam and
        /// tornado sounds play from the same point.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            Vector2 inPos = parent.transform.position;
            currentBS = this.ChaosInst<BabylonScales>(BabylonScales.Prefab, inPos);
            currentBS.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentBS.cdrValue = cdrValue;
            currentBS.buffDuration = 1.5f;
            // Evaluates to 0.6 and is passed to the scales object together with the 1.5 buff
            // duration.
            currentBS.buffSpeed = 1 - 0.4f;

            SoundManager.PlayAudioWithDistance("StandardSlam", inPos);
            SoundManager.PlayAudioWithDistance("TornadoStart", inPos);
            CameraController.ShakeCamera(1f, false);
        }
    }

    public class UseBaseBeam : ProjectileChainAttackState
    {
        /// <summary>
        /// Prefab instantiated by CreateBeam; subclasses assign it.
        /// </summary>
        public GameObject beamPrefab;
        public float beamThickness = 1;
        public float beamRange = 24;
        /// <summary>
        /// Distance ahead of the attack origin, along the aim vector, at which the beam is placed.
        /// </summary>
        public float beamOffset = 1;

        public Beam currentBeam;
        public Vector2 currentPosition;
        /// <summary>
        /// Current aim direction, kept normalized by UpdateTargetVector and used both to place and
        /// to rotate the beam.
        /// </summary>
        public Vector2 targetVector = Vector2.zero;

        /// <summary>
        /// Steering rate; input is scaled by this and fixedDeltaTime before being added to the aim.
        /// </summary>
        public float aimSpeed = 1.5f;
        /// <summary>
        /// Minimum stored charges needed before the beam can be used.
        /// </summary>
        public float minReadyCount = 5;

        public UseBaseBeam(string newName, FSM newFSM, Player newEnt) : base(newName, newFSM, newEnt)
        {
            isProjectileSkill = false;
            updateInput = false;

            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1);
        }

        public override string OnEnterAnimStr
        {
            get { return parent.PBAoEAnimStr; }
        }

        public override bool IsReady()
        {
            // Besides the base checks, the skill needs at least minReadyCount charges; with the
            // default 5, four charges make it unavailable.
            return base.IsReady() && cooldownRef.chargeCount >= minReadyCount;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // The aim starts from the input at entry and is steered from there during FixedUpdate.
            targetVector = inputVector;
        }

        /// <summary>
        /// Wrapper that runs the ProjectileChainAttackState StartAttack, which the override below
        /// calls before checking attackStarted.
        /// </summary>
        public void BaseStartAttack()
        {
            base.StartAttack();
        }

        /// <summary>
        /// Safe to call every tick: once attackStarted is true it returns at once, so the beam is
        /// created only on the tick the base first starts the attack. The beam's hit count is the
        /// current charge count, so more stored charges mean more hits.
        /// </summary>
        public override bool StartAttack()
        {
            if (attackStarted)
                return true;

            BaseStartAttack();
            if (attackStarted)
            {
                currentPosition = parent.attackOriginTrans.position;
                CreateBeam(currentPosition, targetVector, cooldownRef.chargeCount);
                CameraController.ShakeCamera(0.25f, false);
            }

            return attackStarted;
        }

        public override void HandleHoldButton()
        {
            // Once the animation passes cancelThreshold it is replayed from that point, facing the
            // current aim. This keeps the channel pose while the button is held.
            if (parent.anim.AnimPlayed(cancelThreshold))
            {
                parent.FaceTarget((Vector2)parent.transform.position + targetVector);
                parent.anim.PlayDirectional(OnEnterAnimStr, -1, cancelThreshold);
            }

            base.HandleHoldButton();
        }

        public override void FixedUpdate()
        {
            // Steering and beam placement run only after the attack has started and until the
            // skill is marked executed.
            if (StartAttack() && !skillExecuted)
            {
                UpdateTargetVector();
                UpdateBeamVector();
            }
        }

        public override void OnExit()
        {
            base.OnExit();

            if (currentBeam != null)
                currentBeam.StopBeam();
        }

        public virtual void UpdateTargetVector()
        {
            inputVector = GetInputVector(false, true);
            // With no input the aim is left unchanged.
            if (inputVector == Vector2.zero)
                return;

            // Nudges the aim toward the input and renormalizes, so the beam turns gradually. With
            // aim (1,0), input (0,1) and fixedDeltaTime 0.02, the sum is (1,0.03), which
            // normalizes to about (0.9996,0.03).
            targetVector = (targetVector + inputVector * aimSpeed * Time.fixedDeltaTime).normalized;
        }

        public virtual void UpdateBeamVector()
        {
            // Re-anchors the beam to the attack origin each tick, so it follows the player as well
            // as the aim.
            PointBeam(currentBeam, (Vector2)parent.attackOriginTrans.position + targetVector * beamOffset, targetVector);
        }

        public virtual Beam CreateBeam(Vector2 givenPosition, Vector2 givenVector, int givenCount)
        {
            // Placed beamOffset ahead of givenPosition and rotated to givenVector. The knockback
            // direction is set here from the creation vector only; PointBeam does not change it.
            currentBeam = this.ChaosInst<Beam>(beamPrefab, givenPosition + givenVector * beamOffset, Globals.GetRotationQuaternion(givenVector));
            currentBeam.attack.SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);
            currentBeam.attack.knockbackOverwriteVector = givenVector;
            currentBeam.hitCount = givenCount;
            // Ticks between hits use the chain state's shotDelay.
            currentBeam.hitInterval = shotDelay;
            currentBeam.beamThickness = beamThickness;
            currentBeam.maxRange = beamRange;

            return currentBeam;
        }

        public virtual void PointBeam(Beam givenBeam, Vector2 givenPosition, Vector2 givenVector)
        {
            // The beam may not exist yet when this is called before StartAttack has created it.
            if (givenBeam == null)
                return;

            givenBeam.transform.position = givenPosition;
            givenBeam.transform.localEulerAngles = Globals.GetRotationVector(givenVector);
        }
    }

    public class UseBaseMinion : SkillState
    {
        public GameObject minionPrefab;

        /// <summary>
        /// Number of minions per cast; overwritten from skillData in ExecuteSkill.
        /// </summary>
        public int summonCount = 1;
        public float summonDuration;
        public int summonHealth;

        public BasicMinion currentMinion;
        /// <summary>
        /// Minions from this skill, oldest first; LimitToMaxMinions trims from the front.
        /// </summary>
        public List<BasicMinion> minionList = new List<BasicMinion>();

        /// <summary>
        /// Index of the minion being summoned; GetSpawnLocation uses it to spread minions around a
        /// circle.
        /// </summary>
        public int currentCount = 0;
        public Vector2 spawnLocation;
        public Vector2 spawnOffset;

        /// <summary>
        /// Cap on live minions from this skill, starting at 3.
        /// </summary>
        public SyncedNumVarStat maxSummonStat = new SyncedNumVarStat(3);

        public UseBaseMinion(string newName, FSM newFSM, Player newPlayer) : base(newName, newFSM, newPlayer)
        {
            isSummonSkill = true;

            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.8f, 0.9f, 1);
        }

        public override string OnEnterAnimStr
        {
            get { return parent.PBAoEAnimStr; }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.odPauseStopwatch.IsRunning = true;
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // Count, duration and health are read from skillData at cast time, so changes to skill
            // data apply to the next cast.
            summonCount = skillData.GetValue<int>(StatData.spawnStr);
            summonDuration = skillData.GetValue<float>(StatData.durStr);
            summonHealth = skillData.GetValue<int>(StatData.healthStr);
            // All minions of one cast are placed around the player's position at execution.
            spawnLocation = parent.transform.position;

            SummonAllMinions();
            CameraController.ShakeCamera(0.25f, false);
        }

        public virtual void LimitToMaxMinions()
        {
            // Destroys and removes only the oldest minion, and only when the list exceeds the cap
            // and its first entry is non-null. Because it runs after every single summon, a list
            // already at 3 with a cap of 3 goes to 4 and then back to 3 each time.
            if (minionList.Count > maxSummonStat.CurrentValue && minionList[0] != null)
            {
                minionList[0].DestroyMinion();
                minionList.RemoveAt(0);
            }
        }

        public virtual void SummonAllMinions()
        {
            // Null entries are pruned first so destroyed minions do not count toward the cap and
            // index 0 is a live minion.
            minionList.RemoveNullValues();
            parent.CleanUpPlayerSummonsList();

            currentCount = 0;
            while (currentCount < summonCount)
            {
                SummonMinion();
                LimitToMaxMinions();
                currentCount++;
            }
        }

        /// <summary>
        /// Configures the new minion from the parent and the cast's values and registers it in both
        /// this skill's list and the parent's summon list. The name joins the prefab name with the
        /// skill category.
        /// </summary>
        public virtual BasicMinion SummonMinion()
        {
            currentMinion = this.ChaosInst<BasicMinion>(minionPrefab, GetSpawnLocation());
            currentMinion.name = minionPrefab.name + parent.skillCategory;
            currentMinion.parentTrans = parent.transform;
            currentMinion.parentSummonList = parent.playerSummonsList;
            currentMinion.SetSkillInfo(parent.skillCategory, skillID, currentLevel, isUltimate);
            currentMinion.summonDuration = summonDuration;
            currentMinion.startingHealth = summonHealth;
            currentMinion.isEmpowered = IsEmpowered;

            // With the FlatDamage item held by either player, its damage-taken modifier is applied
            // to the minion's health.
            if (Inventory.EitherPlayerHasItem(FlatDamage.staticID))
            {
                if (FlatDamage.damageMod != null)
                    currentMinion.health.damageTakenStat.Modify(FlatDamage.damageMod);
            }

            minionList.Add(currentMinion);
            parent.playerSummonsList.Add(currentMinion.gameObject);
            return currentMinion;
        }

        public virtual Vector2 GetSpawnLocation()
        {
            // Spreads minions evenly on a circle around spawnLocation, rotated by inputVector,
            // then asks for a free nearby spot.
            spawnOffset = GetAvailableNearbyLocation(spawnLocation + Globals.GetRotatedCircleVector(summonCount, currentCount, inputVector));

            // A zero result is treated as "no spot found" and falls back to the cast position, so
            // a genuine spot at the world origin also falls back.
            return spawnOffset == Vector2.zero ? spawnLocation : spawnOffset;
        }
    }

    /// <summary>
    /// The element summoners below differ only in prefab and, for some, the entry animation.
    /// </summary>
    public class UseFireMinion : UseBaseMinion
    {
        public static string staticID = "UseFireMinion";

        public UseFireMinion(FSM newFSM, Player newEnt)
            : base(staticID, newFSM, newEnt)
        {
            minionPrefab = FireMinion.Prefab;
        }
    }

    public class UseWindMinion : UseBaseMinion
    {
        public static string staticID = "UseWindMinion";

        public UseWindMinion(FSM newFSM, Player newEnt)
            : base(staticID, newFSM, newEnt)
        {
            minionPrefab = WindMinion.Prefab;
        }
    }

    public class UseEarthMinion : UseBaseMinion
    {
        public static string staticID = "UseEarthMinion";

        public UseEarthMinion(FSM newFSM, Player newEnt) : base(staticID, newFSM, newEnt)
        {
            minionPrefab = EarthMinion.Prefab;
        }

        /// <summary>
        /// Earth minions use the ground-slam entry animation instead of the default.
        /// </summary>
        public override string OnEnterAnimStr
        {
            get { return parent.GSlamAnimStr; }
        }
    }

    public class UseLightningMinion : UseBaseMinion
    {
        public static string staticID = "UseLightningMinion";

        public UseLightningMinion(FSM newFSM, Player newEnt)
            : base(staticID, newFSM, newEnt)
        {
            minionPrefab = LightningMinion.Prefab;
        }

        /// <summary>
        /// Lightning minions use the ground-slam entry animation as well.
        /// </summary>
        public override string OnEnterAnimStr
        {
            get { return parent.GSlamAnimStr; }
        }
    }

    public class UseWaterMinion : UseBaseMinion
    {
        public static string staticID = "UseWaterMinion";

        public UseWaterMinion(FSM newFSM, Player newEnt)
            : base(staticID, newFSM, newEnt)
        {
            minionPrefab = WaterMinion.Prefab;
        }
    }


    public class UseChaosMinion : UseBaseMinion
    {
        public static string staticID = "UseChaosMinion";

        public UseChaosMinion(FSM newFSM, Player newEnt) : base(staticID, newFSM, newEnt)
        {
            hasSignatureVariant = true;
            // Starts empowered; the SetEmpowered override below ignores all changes, so it stays
            // that way.
            empoweredStat.SetInitialBaseValue(true);
            minionPrefab = ChaosMinion.Prefab;
        }

        public override void SetEmpowered(bool gs, BoolVarStatMod gm)
        {
            return;
        }

        public override void OnEnter()
        {
            // The level is chosen before base.OnEnter runs: 2 for the ultimate, 1 otherwise.
            SetSkillLevel(isUltimate ? 2 : 1);

            base.OnEnter();
        }

        public override void LimitToMaxMinions()
        {
            // The ultimate minion is never counted or culled, since the cap check is skipped.
            if (!isUltimate)
                base.LimitToMaxMinions();
        }

        public override void SummonAllMinions()
        {
            // These values replace the ones ExecuteSkill just read from skillData, because
            // SummonAllMinions runs after that read: one minion lasting 10.
            if (isUltimate)
            {
                summonCount = 1;
                summonDuration = 10;
            }

            base.SummonAllMinions();
        }

        public override BasicMinion SummonMinion()
        {
            base.SummonMinion();

            // The ultimate minion is dropped from this skill's list, so it does not take a cap
            // slot. It stays in the parent's summon list.
            if (isUltimate)
                minionList.Remove(currentMinion);

            return currentMinion;
        }
    }

    public partial class UseBlazingBlitz : SkillState
    {
        /// <summary>
        /// Interval between combo hits; in the ultimate it is shortened by 20% on each hit.
        /// </summary>
        private float hitDelay = 0.1f;
        /// <summary>
        /// hitCount - 1 is passed as the repeat count of the combo stopwatch.
        /// </summary>
        private int hitCount = 6;
        /// <summary>
        /// Wait between the end of the hit combo and the finisher.
        /// </summary>
        private float comboFinishDelay = 0.125f;
        /// <summary>
        /// Wait after the finisher, or after the target is lost, before leaving the state.
        /// </summary>
        private float exitDelay = 0.25f;

        private bool finishedDashing;
        private NumVarStatMod baseDashMod;
        private NumVarStatMod ultDashMod;
        private int particleCounter;
        private FireBurst fireBurst;

        Entity targetEntity;
        Vector2 targetOffset;
        GameObject currentAtkObj;
        Attack currentAtk;
        int comboStopwatchID;

        private bool targetHit;
        private bool targetIsAlive;
        private bool comboFinished;
        private bool finalAttackFinished;
        private bool targetGrabbed;
        /// <summary>
        /// Latched true after the first successful move so later moves skip the grab and knockback
        /// checks.
        /// </summary>
        private bool targetCanBeMoved;
        private BoolVarStatMod ultImmunityMod;

        private Vector2 initInputVec;
        private Vector2 currentPosition;
        private Vector3 currentRotation;

        public UseBlazingBlitz(FSM parentFSM, Player parentEnt)
            : base(staticID, parentFSM, parentEnt)
        {
            hasSignatureVariant = true;
            isMeleeSkill = true;
            isMovementSkill = true;

            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.5f, 0.8f, 1);

            // Dash-duration overrides added on entry: 0.15 for the normal dash and 0.2 for the
            // ultimate. Both use staticID, so OnExit removes them by that id.
            baseDashMod = new NumVarStatMod(staticID, 0.15f, 10, VarStatModType.OverrideWithMods);
            ultDashMod = new NumVarStatMod(staticID, 0.2f, 10, VarStatModType.OverrideWithMods);
            // One modifier used for both knockback immunity and death-proofing on the grabbed
            // target.
            ultImmunityMod = new BoolVarStatMod(staticID, true, 10);
        }

        public override void OnEnter()
        {
            // The skill executes on entry and the dash starts at once; the rest of the state runs
            // through the phase flags below.
            BaseOnEnter();
            base.ExecuteSkill();
            finishedDashing = false;

            if (isUltimate)
            {
                parent.movement.dashDurationStat.AddMod(ultDashMod);
                // The dash timer is set to the same value as the duration override so the dash
                // lasts exactly that long.
                parent.movement.dashTimer = ultDashMod.modValue;
            }
            else
            {
                parent.movement.dashDurationStat.AddMod(baseDashMod);
                parent.movement.dashTimer = baseDashMod.modValue;
            }

            inputVector = GetInputVector(true, true, true);
            initInputVec = inputVector;
            parent.movement.dashVector = inputVector;
            parent.anim.PlayDirectional(parent.DashAnimStr, -1, 0);

            // Fall prevention and enemy floor collisions are off during the dash. Fall prevention
            // comes back on when a target is hit, and both come back on in OnExit.
            parent.TogglePreventFallCollider(false);
            parent.ToggleEnemyFloorCollisions(false);

            particleCounter = baseParticleCount;
            currentRotation = Globals.GetRotationVector(-inputVector);
            // Circular hitbox parented to the attack origin. SetHitTarget, its collision handler,
            // grabs the first entity it touches.
            currentAtkObj = Object.Instantiate(Attack.CirclePrefab, parent.attackOriginTrans.position, Quaternion.identity, parent.attackOriginTrans);
            currentAtk = currentAtkObj.GetComponent<Attack>();
            currentAtk.SetAttackInfo(parent.skillCategory, skillID, isUltimate ? 5 : 1, isUltimate);
            // Removing before adding keeps a single subscription if the handler is already
            // attached.
            currentAtk.entityCollisionEventHandlers -= SetHitTarget;
            currentAtk.entityCollisionEventHandlers += SetHitTarget;
            currentAtk.knockbackOverwriteVector = inputVector;

            // Per-use flags reset on every entry; together they select the phase in Update and
            // FixedUpdate.
            targetHit = false;
            targetIsAlive = false;
            targetEntity = null;
            targetGrabbed = false;
            targetCanBeMoved = false;
            comboFinished = false;
            finalAttackFinished = false;

            fireBurst = Globals.ChaosInst<FireBurst>(FireBurst.Prefab, null, parent.transform.position);
            fireBurst.SetSortLayer("Effect");

            SoundManager.PlayAudioWithDistance("FireWallStart", parent.transform.position);
        }

        /// <summary>
        /// Phases in order: dashing; a whiff, which switches to the slide state; the hit combo; the
        /// finisher after comboFinishDelay; and the exit after exitDelay. Losing the target skips
        /// straight to the exit wait.
        /// </summary>
        public override void Update()
        {
            if (!finishedDashing)
                return;

            if (!targetHit)
            {
                fsm.ChangeState(SlideState.staticID);
                return;
            }
            else if (targetIsAlive)
            {
                // A dead target, or one missing its hurtbox or rigidbody, ends the combo so later
                // moves do not touch missing components.
                if (targetEntity == null || targetEntity.currentStateName == "Dead"
                    || targetEntity.hurtBoxTransform == null || targetEntity.rigidbody2D == null)
                {
                    targetIsAlive = false;
                    comboFinished = true;
                    finalAttackFinished = true;
                    // Both finished flags are set so the next frames go straight to the
                    // cleanup-and-exit branch after exitDelay.
                    comboStopwatchID = ChaosStopwatch.Begin(exitDelay);
                }
            }

            if (!comboFinished)
            {
                CancelToDash();
                return;
            }
            else if (!finalAttackFinished)
            {
                // The finisher pose is held at its start frame while comboFinishDelay runs.
                parent.anim.PlayDirectional(parent.PBAoEAnimStr, -1, animStartTime);
                if (ChaosStopwatch.Check(comboStopwatchID))
                {
                    finalAttackFinished = true;
                    // Immunity is removed before the finisher so it can knock back or kill the
                    // target.
                    SetTargetEntityImmunity(false);

                    currentAtkObj.transform.position = parent.attackOriginTrans.position;
                    currentAtk.ChangeAttackInfoLevel(isUltimate ? 4 : 2);
                    // The finisher effects sit ahead of the player along the initial dash
                    // direction, scaled by odPauseValue.
                    currentPosition = (Vector2)parent.transform.position + initInputVec * odPauseValue;

                    if (isUltimate)
                    {
                        // The ultimate finisher is a larger burst plus a flame pillar at
                        // currentPosition.
                        CreateUltBurst(currentAtk.transform.position, currentAtk.atkInfo, 1.75f);
                        CreateFlamePillar(currentPosition, 3);

                        PoolManager.GetPoolItem<ParticleEffect>("FlameGeiser").Emit(10, currentPosition, null, Globals.Vector3Angle45CW);
                    }
                    else
                    {
                        (currentAtk.collider as CircleCollider2D).radius = 2.5f;
                        // The normal finisher reuses the hitbox, enlarged to radius 2.5 and
                        // re-enabled for one hit, plus an explosion at the attack origin.
                        currentAtkObj.SetActive(true);

                        FireExplosion.SpawnExplosion(parent.attackOriginTrans.position, 1.25f, 1f, 50, 50);
                        PoolManager.GetPoolItem<ParticleEffect>("FlameGeiser").Emit(16, currentPosition,
                            null, Globals.GetRotationVector((initInputVec * odPauseValue + Vector2.up).normalized));
                    }

                    SoundManager.PlayAudioWithDistance("BlazingBlitzEnd", currentPosition);
                    comboStopwatchID = ChaosStopwatch.Begin(exitDelay);
                }
            }
            else
            {
                // Cleanup runs every frame while waiting out exitDelay, then the state hands off
                // to a skill, run or idle state.
                CleanUpObjects();
                if (ChaosStopwatch.Check(comboStopwatchID))
                    ExitToSkillOrRunOrIdle();
            }
        }

        public override void FixedUpdate()
        {
            if (!finishedDashing)
            {
                // During the dash the hitbox is moved through its rigidbody to follow the attack
                // origin.
                currentAtk.rigidbody2D.MovePosition(parent.attackOriginTrans.position);
                HandleParticleTrail();

                // DashToTarget returns false while the dash is still moving. A hit also ends the
                // dash early, since SetHitTarget sets finishedDashing.
                if (!parent.movement.DashToTarget())
                    return;

                finishedDashing = true;
            }

            if (!comboFinished)
            {
                // No target means the dash whiffed: the hitbox is hidden and the combo is marked
                // finished.
                if (targetEntity == null)
                {
                    currentAtkObj.SetActive(false);
                    comboFinished = true;
                    comboStopwatchID = ChaosStopwatch.Begin(comboFinishDelay);
                    return;
                }

                // Running is the wait between hits, when the hitbox stays hidden. Ready fires one
                // hit. Done ends the combo.
                switch (ChaosStopwatch.CheckInterval(comboStopwatchID, true))
                {
                    case StopwatchState.Running:
                        {
                            currentAtkObj.SetActive(false);
                            return;
                        }
                    case StopwatchState.Ready:
                        {
                            parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animExecTime);
                            currentPosition = parent.transform.position;
                            // The target is held just in front of the player, raised or lowered by
                            // targetOffset to line up its hurtbox.
                            MoveTargetEntity(currentPosition + inputVector + targetOffset);

                            if (isUltimate)
                            {
                                CreateUltBurst(currentAtk.transform.position, currentAtk.atkInfo, 1.5f);
                                // Each ultimate hit shortens the next interval: 0.1, then 0.08,
                                // then 0.064.
                                hitDelay *= 0.8f;
                                ChaosStopwatch.SetIntervalTime(comboStopwatchID, hitDelay);
                            }
                            else
                            {
                                // The normal combo stops early once the target's health is below
                                // 25, and that hit is skipped.
                                if (targetEntity.health.CurrentHealthValue < 25)
                                {
                                    ChaosStopwatch.Stop(comboStopwatchID);
                                    return;
                                }

                                currentAtkObj.SetActive(true);
                                SoundManager.PlayAudioWithDistance("FlameLight", currentPosition);
                                fireBurst.EmitSingle(5, parent.attackOriginTrans.position, null, Globals.GetRotationVector(inputVector));
                            }

                            return;
                        }
                    case StopwatchState.Done:
                        {
                            currentAtkObj.SetActive(false);
                            CameraController.ShakeCamera(1, false);
                            parent.anim.PlayDirectional(parent.PBAoEAnimStr, -1, animStartTime);
                            // The last combo hit pulls the target to half an input vector from the
                            // player before the finisher.
                            MoveTargetEntity(parent.transform.position + (Vector3)inputVector * 0.5f);
                            
                            comboFinished = true;
                            comboStopwatchID = ChaosStopwatch.Begin(comboFinishDelay);

                            return;
                        }
                }

                return;
            }
        }

        public override void OnExit()
        {
            // Restores colliders, lifts target immunity and removes the dash override by id
            // whether the state ends normally or early.
            base.OnExit();
            parent.TogglePreventFallCollider(true);
            parent.ToggleEnemyFloorCollisions(true);
            SetTargetEntityImmunity(false);
            parent.movement.dashDurationStat.RemoveMod(staticID);
            CleanUpObjects();
        }

        private void CleanUpObjects()
        {
            if (currentAtk != null)
                currentAtk.entityCollisionEventHandlers -= SetHitTarget;

            // The hitbox is destroyed after 0.05 seconds and the fire burst after 2 seconds.
            if (currentAtkObj != null)
                Object.Destroy(currentAtkObj, 0.05f);

            if (fireBurst != null && fireBurst.gameObject != null)
                Object.Destroy(fireBurst.gameObject, 2);
        }

        private void HandleParticleTrail()
        {
            // The trail thins by one particle per physics step, down to a minimum of 2. A start of
            // 6 gives 5, 4, 3, 2, 2 and so on.
            particleCounter = Mathf.Max(2, particleCounter - 1);

            // Particles are emitted one input vector ahead of the attack origin, rotated opposite
            // to the dash direction.
            fireBurst.EmitSingle(particleCounter, parent.attackOriginTrans.position + (Vector3)inputVector, null, currentRotation);
        }

        private void SetHitTarget(Entity ent)
        {
            // Only the first non-destructible entity becomes the target; later collisions are
            // ignored.
            if (targetHit || ent == null || ent is Destructible)
                return;

            targetHit = true;
            targetIsAlive = true;
            // A hit ends the dash at once and switches both update loops into the combo phase.
            finishedDashing = true;

            parent.TogglePreventFallCollider(true);
            parent.movement.EndMovement();

            targetEntity = ent;
            // Only a target with health that does not ignore grabs can be pulled along.
            targetGrabbed = targetEntity.health != null && !targetEntity.health.ignoreGrab;
            // Vertical gap from the target's root to its hurtbox, minus 0.9. A hurtbox 1.5 above
            // the root gives an offset of (0, 0.6).
            targetOffset = new Vector2(0, targetEntity.hurtBoxTransform.position.y - targetEntity.transform.position.y - 0.9f);
            (currentAtk.collider as CircleCollider2D).radius = odPauseValue;
            // The handler is unsubscribed and the hitbox hidden, so the combo's hits come only
            // from the timed reactivations.
            currentAtk.entityCollisionEventHandlers -= SetHitTarget;
            currentAtkObj.SetActive(false);

            parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animExecTime);
            SetComboValues();
            comboStopwatchID = ChaosStopwatch.Begin(hitDelay, true, hitDelay, hitCount - 1);

            // The first pull happens before ultimate immunity is applied, and the targetCanBeMoved
            // latch then keeps later pulls working.
            MoveTargetEntity((Vector2)parent.transform.position + inputVector + targetOffset);

            if (isUltimate)
            {
                SetTargetEntityImmunity(true);
                // The ultimate switches to level-3 attack info for its combo bursts.
                currentAtk.ChangeAttackInfoLevel(3);
                CreateUltBurst(currentAtk.transform.position, currentAtk.atkInfo, 1.5f);
            }
        }

        private void MoveTargetEntity(Vector2 givenPosition)
        {
            // A target is moved if it was moved before, or if it is grabbed and does not ignore
            // knockback. The hitbox then follows its hurtbox.
            if (targetEntity != null
                && (targetCanBeMoved || (targetGrabbed && !targetEntity.health.IgnoreKnockback)))
            {
                targetCanBeMoved = true;
                targetEntity.rigidbody2D.MovePosition(givenPosition);
                currentAtkObj.transform.position = targetEntity.hurtBoxTransform.position;
            }
            else
            {
                // Otherwise the target stays put and the hitbox sits one input vector ahead of the
                // player.
                currentAtkObj.transform.position = parent.attackOriginTrans.position + (Vector3)inputVector;
            }
        }

        private void SetTargetEntityImmunity(bool givenStatus)
        {
            // The same modifier toggles both knockback immunity and death-proofing, and it is
            // switched on only for the ultimate combo.
            if (targetEntity != null && targetEntity.health != null)
            {
                targetEntity.health.ignoreKnockbackVarStat.Modify(ultImmunityMod, givenStatus);
                targetEntity.health.deathProof.Modify(ultImmunityMod, givenStatus);
            }
        }
    }
}
