/*
 * Defines skill states nested in Player that spawn attack objects (fire arcs, breath blasts, shock
 * and aqua dragons, stomps, earth drills, axes, boomerangs, cascades) aimed along the player's
 * input or attack vector and tagged with a skill category and ID before their fields are tuned.
 * Several states drive timed sequences by polling a ChaosStopwatch interval from ExecuteSkill or
 * FixedUpdate, and call base.ExecuteSkill only once the sequence reports Done. Per-cast flags are
 * reset in OnEnter so a re-entered state starts its sequence fresh. SetEmpowered overrides turn
 * empowerment into numbers such as wave counts, skill level, extra charges or attack interval.
 */
using Chaos;
using Rewired;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

#region Player

public partial class Player : Entity
{
    #region UseDragonGrade
    public partial class UseDragonGrade : SkillState
    {
        public static string staticID = "UseDragonGrade";

        /// <summary>
        /// Spawns three fire arcs staggered back along atkVec and out along givenOffset, at atkPos
        /// + atkVec + offset, atkPos + 1.5 * offset and atkPos - atkVec + 2.5 * offset. With atkVec
        /// (1,0) and offset (0,1) they land at +(1,1), +(0,1.5) and +(-1,2.5) from atkPos. The
        /// middle arc gets the negated positiveApproach, so the curve direction alternates across
        /// the three.
        /// </summary>
        void CreateArc(Vector2 givenOffset, bool givenArc)
        {
            FireArc currentArc = (FireArc)Projectile.CreateProjectile(parent, FireArc.Prefab, atkPos + atkVec + givenOffset, atkQuat, parent.transform.parent);
            // Tagged with ShootFireArc's ID, so the arcs take their attack data from that skill.
            // SetAttackInfo runs before UpdateCalculatedDamage so the damage is computed from the
            // info just set.
            currentArc.attackBox.SetAttackInfo(parent.skillCategory, ShootFireArc.staticID, 1);
            currentArc.UpdateCalculatedDamage();
            currentArc.targetVector = atkVec;
            currentArc.attackBox.knockbackOverwriteVector = atkVec;
            currentArc.positiveApproach = givenArc;
            currentArc.arcRange = 5f;
            currentArc.flyTime = odPauseValue;

            currentArc = (FireArc)Projectile.CreateProjectile(parent, FireArc.Prefab, atkPos + givenOffset * 1.5f, atkQuat, parent.transform.parent);
            currentArc.attackBox.SetAttackInfo(parent.skillCategory, ShootFireArc.staticID, 1);
            currentArc.UpdateCalculatedDamage();
            currentArc.targetVector = atkVec;
            currentArc.attackBox.knockbackOverwriteVector = atkVec;
            currentArc.positiveApproach = !givenArc;
            currentArc.arcRange = 5f;
            currentArc.flyTime = odPauseValue;

            currentArc = (FireArc)Projectile.CreateProjectile(parent, FireArc.Prefab, atkPos - atkVec + givenOffset * 2.5f, atkQuat, parent.transform.parent);
            currentArc.attackBox.SetAttackInfo(parent.skillCategory, ShootFireArc.staticID, 1);
            currentArc.UpdateCalculatedDamage();
            currentArc.targetVector = atkVec;
            currentArc.attackBox.knockbackOverwriteVector = atkVec;
            currentArc.positiveApproach = givenArc;
            currentArc.arcRange = 5f;
            currentArc.flyTime = odPauseValue;
        }

        void CreateBlast()
        {
            // A single breath 1.375 atkVec lengths ahead, tagged with UseDragonBreath's ID and set
            // to 3 hits with a 0.25 blastDelay.
            DragonBreath currentBlast = this.ChaosInst<DragonBreath>(DragonBreath.Prefab, atkPos + atkVec * 1.375f, atkQuat);
            currentBlast.attack.SetAttackInfo(parent.skillCategory, UseDragonBreath.staticID, 1);
            currentBlast.attack.knockbackOverwriteVector = atkVec;
            currentBlast.attackVector = atkVec;
            currentBlast.facingDirection = parent.facingDirection;
            currentBlast.hitCount = 3;
            currentBlast.blastDelay = 0.25f;
        }

        /// <summary>
        /// Two empowered shock dragons mirrored at atkPos plus and minus givenOffset. The only
        /// difference between them is the fourth Init argument, false for the first and true for
        /// the second.
        /// </summary>
        void CreateCircuit(Vector2 givenOffset)
        {
            ShockDragon currentDragon = (ShockDragon)Projectile.CreateProjectile(parent, ShockDragon.Prefab, atkPos + givenOffset, Quaternion.identity, parent.transform.parent);
            currentDragon.attackBox.SetAttackInfo(parent.skillCategory, UseShockDragon.staticID, 1);
            currentDragon.UpdateCalculatedDamage();
            currentDragon.Init(atkVec, 1, 0, false, false, false, parent.playerSummonsList);
            currentDragon.isEmpowered = true;

            currentDragon = (ShockDragon)Projectile.CreateProjectile(parent, ShockDragon.Prefab, atkPos - givenOffset, Quaternion.identity, parent.transform.parent);
            currentDragon.attackBox.SetAttackInfo(parent.skillCategory, UseShockDragon.staticID, 1);
            currentDragon.UpdateCalculatedDamage();
            currentDragon.Init(atkVec, 1, 0, true, false, false, parent.playerSummonsList);
            currentDragon.isEmpowered = true;
        }

        void CreateDive(Vector2 givenOffset)
        {
            // Unlike the other spawners this one centres on currPos, not atkPos, placing two
            // stomps at currPos plus and minus givenOffset, each with 8 waves and forceSlow set.
            DragonStomp currentStomp = this.ChaosInst<DragonStomp>(DragonStomp.Prefab, currPos + givenOffset);
            currentStomp.SetSkillData(parent.skillCategory, UseDragonStomp.staticID, -1, false, false);
            currentStomp.moveVector = atkVec;
            currentStomp.wavePoolSize = 8;
            currentStomp.maxWaveCount = 8;
            currentStomp.forceSlow = true;

            currentStomp = this.ChaosInst<DragonStomp>(DragonStomp.Prefab, currPos - givenOffset);
            currentStomp.SetSkillData(parent.skillCategory, UseDragonStomp.staticID, -1, false, false);
            currentStomp.moveVector = atkVec;
            currentStomp.wavePoolSize = 8;
            currentStomp.maxWaveCount = 8;
            currentStomp.forceSlow = true;
        }

        void CreateSurge()
        {
            // Both aqua dragons spawn at the same point, one atkVec ahead, and differ only in the
            // fourth Initialize argument. Each lives 4.5.
            AquaDragon currentDragon = this.ChaosInst<AquaDragon>(AquaDragon.Prefab, atkPos + atkVec);
            currentDragon.attack.SetAttackInfo(parent.skillCategory, UseAquaDragon.staticID, 1);
            currentDragon.Initialize(parent.attackOriginTrans, GameController.enemies, atkVec, true, true);
            currentDragon.lifeTime = 4.5f;

            currentDragon = this.ChaosInst<AquaDragon>(AquaDragon.Prefab, atkPos + atkVec);
            currentDragon.attack.SetAttackInfo(parent.skillCategory, UseAquaDragon.staticID, 1);
            currentDragon.Initialize(parent.attackOriginTrans, GameController.enemies, atkVec, false, true);
            currentDragon.lifeTime = 4.5f;
        }
    }
    #endregion
    #region UseDragonStomp
    public class UseDragonStomp : SkillState
    {
        public static string staticID = "UseDragonStomp";
        /// <summary>
        /// Used as both the wave pool size and the max wave count of every stomp this state spawns:
        /// 10 normally, 12 when empowered (set in SetEmpowered).
        /// </summary>
        int waveCount = 10;
        Vector2 currentPosition;
        Vector2 perpendVector;
        DragonStomp currentDS;

        public UseDragonStomp(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        public override string OnEnterAnimStr => parent.GSlamAnimStr;

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            waveCount = IsEmpowered ? 12 : 10;
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            currentPosition = parent.transform.position;
            // Empowered casts add a stomp half an input length ahead and widen the side spread to
            // 1.25 perpendicular lengths. Normal casts use 0.625, half that width, so they produce
            // two stomps instead of three.
            perpendVector = Globals.GetPerpendicular(inputVector, true);

            if (IsEmpowered)
            {
                CreateDragonStomp(currentPosition + inputVector * 0.5f);
                // Scaled after the forward stomp is placed. That stomp does not use perpendVector,
                // so the order of these two lines does not change its position.
                perpendVector *= 1.25f;
            }
            else
            {
                perpendVector *= 0.625f;
            }

            CreateDragonStomp(currentPosition + perpendVector);
            CreateDragonStomp(currentPosition - perpendVector);
        }

        public void CreateDragonStomp(Vector2 givenPosition)
        {
            // currentDS only keeps the most recent stomp. Earlier ones from the same cast are
            // configured fully inside this call and not referenced again.
            currentDS = this.ChaosInst<DragonStomp>(DragonStomp.Prefab, givenPosition);
            currentDS.SetSkillData(parent.skillCategory, skillID, -1, false, false);
            currentDS.moveVector = inputVector;
            currentDS.wavePoolSize = waveCount;
            currentDS.maxWaveCount = waveCount;
        }
    }
    #endregion
    #region UseDrillFan
    public class UseDrillFan : ProjectileAttackState
    {
        public static string staticID = "UseDrillFan";
        /// <summary>
        /// Angular step handed to GetRotatedCircleVector together with the interval counter, so the
        /// n-th pair is rotated n steps to either side of the input. It is also passed to
        /// FireProjectile.
        /// </summary>
        static int atkSpread = 28;

        bool atkStarted;
        bool atkEnded;
        /// <summary>
        /// Holds -1 until ExecuteSkill starts the stopwatch that FixedUpdate polls.
        /// </summary>
        int atkStopwatchID = -1;
        int atkCounter;
        bool useEmp;

        EarthDrillProjectile currentDP;

        public UseDrillFan(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0f, 0.2f, 0.2f, 0.6f, 0.7f, 1f);
        }

        public override string OnEnterAnimStr => parent.PBAoEAnimStr;

        public override void OnEnter()
        {
            base.OnEnter();
            // Empowerment is captured once at entry so every drill in one fan shares the same
            // status, even if empowerment changes mid-cast.
            useEmp = IsEmpowered;
            atkStarted = false;
            atkEnded = false;
            atkCounter = 0;
        }

        public override void ExecuteSkill()
        {
            // The first call fires the centre drill and starts the interval stopwatch. Later calls
            // only wait until FixedUpdate has seen Done, and only then let base.ExecuteSkill
            // finish the state.
            if (!atkStarted)
            {
                atkStarted = true;
                atkStopwatchID = ChaosStopwatch.Begin(0.03f, true, 0.03f, 3);
                CreateDrillProjectile(parent.attackOriginTrans.position, inputVector);
                CameraController.ShakeCamera(0.1f);
            }

            if (atkEnded)
            {
                base.ExecuteSkill();
            }
        }

        public override void FixedUpdate()
        {
            // There is nothing to poll before ExecuteSkill has begun the stopwatch, or after Done
            // has already been handled.
            if (!atkStarted || atkEnded)
            {
                return;
            }

            switch (ChaosStopwatch.CheckInterval(atkStopwatchID, true))
            {
                // Each Ready adds a mirrored pair. After the counter reaches 2 the fan holds the
                // centre drill plus drills rotated ±1 and ±2 steps of atkSpread.
                case StopwatchState.Ready: atkCounter++;
                    CreateDrillProjectile(parent.attackOriginTrans.position, Globals.GetRotatedCircleVector(atkSpread, atkCounter, inputVector));
                    CreateDrillProjectile(parent.attackOriginTrans.position, Globals.GetRotatedCircleVector(atkSpread, -atkCounter, inputVector));
                    CameraController.ShakeCamera(0.1f);
                    break;
                case StopwatchState.Done: atkEnded = true; break;
            }
        }

        void CreateDrillProjectile(Vector2 givenPos, Vector2 givenVec)
        {
            // Rotation is derived from the fire direction so the sprite faces its travel. Each
            // drill spawns at the attack origin with atkCount 10 and speedTime 0.2.
            currentDP = (EarthDrillProjectile)CreateProjectile(EarthDrillProjectile.Prefab, givenPos, Globals.GetRotationQuaternion(givenVec));
            currentDP.isEmpowered = useEmp;
            currentDP.speedTime = 0.2f;
            currentDP.atkCount = 10;
            FireProjectile(currentDP, givenVec, true, atkSpread, odPauseValue);

            // Debris bursts from the spawn point with its rotation taken from the reversed fire
            // direction.
            PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect").EmitSingle(RockDebrisType.Default, 2, givenPos, null, Globals.GetRotationVector(-givenVec));
        }
    }
    #endregion
    #region UseEarthAxe
    public class UseEarthAxe : SkillState
    {
        public static string staticID = "UseEarthAxe";
        /// <summary>
        /// Read only on the ultimate path, where OnEnter resets it to 2 and each repeated axe adds
        /// odPauseValue to it.
        /// </summary>
        float ultRange = 3f;

        int ultStopwatchID;
        bool ultStarted;
        bool firstFrame;
        Vector2 ultOffset;
        RockBurstDirectionalEffect currentRB;
        Vector2 currentPos;
        EarthAxe currentEA;

        public UseEarthAxe(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            allowSelfTransition = true;
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.5f, 0.7f, 1f);
            InitChargeSkillSettings(2, 0.1f, skillData, this);
        }

        public override void StartCooldownTimer(float ov = -1, bool ec = true)
        {
            // Ultimate casts always start a 99 cooldown and ignore the caller's override. Normal
            // casts pass the override through.
            base.StartCooldownTimer(isUltimate ? 99f : ov, ec);
        }

        public override void OnEnter()
        {
            // Ultimate casts cannot re-enter this same state, while normal casts can, which allows
            // recasting while charges remain.
            allowSelfTransition = !isUltimate;
            base.OnEnter();

            if (isUltimate)
            {
                firstFrame = true;
                ultStarted = false;
                ultRange = 2f;
            }

            // One pooled debris effect is fetched per entry and reused for every axe thrown during
            // the cast.
            currentRB = PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect");
        }

        public override void ExecuteSkill()
        {
            if (isUltimate)
            {
                // The ultimate begins its stopwatch on the first call and fixes the side offset at
                // one perpendicular times odPauseValue. The offset's sign flips on each later
                // interval.
                if (!ultStarted)
                {
                    ultStarted = true;
                    ultStopwatchID = ChaosStopwatch.Begin(0f, true, 0.15f, 5);
                    ultOffset = Globals.GetPerpendicular(inputVector, true) * odPauseValue;
                }

                switch (ChaosStopwatch.CheckInterval(ultStopwatchID, true))
                {
                    case StopwatchState.Ready:
                        // The first Ready throws the level-5, range-6 final axe. Every later Ready
                        // throws a level-4 axe whose range grows by odPauseValue and whose offset
                        // alternates sides, so the axes fan outward left and right.
                        if (firstFrame)
                        {
                            firstFrame = false;
                            CreateEarthAxe(5, 6f, true, Vector2.zero, true);
                        }
                        else
                        {
                            parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animExecTime);
                            ultRange += odPauseValue;
                            ultOffset = -ultOffset;
                            CreateEarthAxe(4, ultRange, false, ultOffset);
                        }
                        break;
                    // The state finishes only after the stopwatch reports Done. CancelToDash is
                    // checked on every call, so a dash can cut the sequence short.
                    case StopwatchState.Done: base.ExecuteSkill(); break;
                }

                CancelToDash();
            }
            else
            {
                base.ExecuteSkill();

                // Normal casts throw a single axe: level 3 with range 4.5 and emp set when
                // empowered, otherwise level 2 with range 4.
                if (IsEmpowered)
                {
                    CreateEarthAxe(3, 4.5f, true, Vector2.zero);
                }
                else
                {
                    CreateEarthAxe(2, 4f, false, Vector2.zero);
                }
            }
        }

        void CreateEarthAxe(int givenLv, float givenRange, bool givenEmp, Vector2 givenOffset, bool isFinal = false)
        {
            currentPos = parent.transform.position;
            // The axe spawns a quarter input length ahead and is thrown at a point 2.5 lengths
            // ahead. Ultimate axes other than the final one use reduced effects.
            currentEA = this.ChaosInst<EarthAxe>(EarthAxe.Prefab, currentPos + inputVector * 0.25f);
            currentEA.useRedusedEffects = isUltimate && !isFinal;
            currentEA.SetVars(parent.skillCategory, skillID, givenLv, isUltimate, givenEmp, givenRange, inputVector, givenOffset);
            currentEA.ThrowToTargetVector(currentPos + inputVector * 2.5f);

            currentRB.EmitSingle(RockDebrisType.Default, 2, currentPos, null, Vector2.up);

            SoundManager.PlayWithDistAndSPR("StandardThrow", currentPos, 1f);
            
            if (isFinal)
            {
                // SetFinal is applied after SetVars and the throw, so the axe is already fully set
                // up when it is marked final.
                currentEA.SetFinal();
            }
        }
    }
    #endregion
    #region UseEarthAxeBasic
    public class UseEarthAxeBasic : NegMeleeState
    {
        public static string staticID = "UseEarthAxeBasic";

        EarthAxeBasic currentEA;
        bool swingFore;

        public UseEarthAxeBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            // The object is spawned manually in OnEnter (skipAtkObjSpawn). It is neither parented
            // nor destroyed on exit, so a swung or thrown axe outlives the state. Combos run up to
            // 2 hits, and a charged attack needs 0.4 of hold.
            isBasic = true;
            isMeleeSkill = true;
            skipAtkObjSpawn = true;
            attackPrefab = EarthAxeBasic.Prefab;
            setParent = false;
            destroyAttackObjectOnExit = false;
            maxComboCount = 2;
            animStartTime = 0f;
            animExecTime = 0.25f;
            baseCancelThreshold = 0.65f;
            finalCancelThreshold = odPauseValue;
            baseRunThreshold = 1f;
            finalRunThreshold = 1f;
            baseExitThreshold = 1f;
            finalExitThreshold = 1f;
            baseAttackScale = 1f;
            penultimateAttackScale = 1f;
            finalAttackScale = 1f;
            attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 20f, 10, VarStatModType.OverrideWithMods);
            finalAttackMoveSpeedMod = attackMoveSpeedMod;
            chargeAtkMoveSpeed = 8f;
            autoHoldStat.BaseValue = true;
            chargeTimeStat.SetInitialBaseValue(0.4f);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // A fresh axe is spawned on every entry, rotated to the input, and registered as
            // currentAttackObject for the base melee state.
            currentEA = this.ChaosInst<EarthAxeBasic>(attackPrefab);
            currentEA.parentTrans = parent.attackOriginTrans;
            currentEA.transform.localEulerAngles = Globals.GetRotationVector(inputVector);
            currentEA.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentEA.attack.knockbackOverwriteVector = inputVector;
            currentEA.isEmpowered = IsEmpowered;
            currentAttackObject = currentEA;
        }

        public override void ExecuteAttack()
        {
            base.ExecuteAttack();

            // With useBaseMAS or an uncharged attack the axe swings in place. Only an uncharged
            // attack without useBaseMAS leaves movement running. A charged attack without
            // useBaseMAS ends movement, then restarts it at chargeAtkMoveSpeed (8) and throws the
            // axe.
            if (useBaseMAS || isCharged)
            {
                parent.movement.EndMovement();
            }

            // Forehand or backhand is chosen from facing: facing right with the forehand played,
            // or facing left without it, gives SwingFore, and any mismatch gives SwingBack.
            swingFore = parent.isFacingRight == parent.forehandAnimPlayed;

            if (currentEA != null)
            {
                if (useBaseMAS || !isCharged)
                {
                    currentEA.StartTimer(0.3f);
                    currentEA.anim.Play(swingFore ? "SwingFore" : "SwingBack", -1, 0);
                    CameraController.ShakeCamera(0.15f);
                }
                else
                {
                    parent.movement.MoveToMoveVector(chargeAtkMoveSpeed);
                    currentEA.InitThrow(inputVector, swingFore);
                    CameraController.ShakeCamera(0.25f);
                }

                // Clearing the reference hands the axe off, so OnExit only ends an axe whose
                // attack never executed.
                currentEA = null;
            }
        }

        public override void OnExit()
        {
            base.OnExit();
            parent.movement.EndMovement();
            if (currentEA != null)
            {
                // Ends the axe spawned in OnEnter when the state is left before ExecuteAttack ran.
                currentEA.EndAttack();
            }
        }
    }
    #endregion
    #region UseEarthBoomerang
    public class UseEarthBoomerang : ProjectileAttackState
    {
        public static string staticID = "UseEarthBoomerang";
        NumVarStatMod empMod;
        EarthBoomerang currentEB;

        public UseEarthBoomerang(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            allowSelfTransition = true;
            SetAnimTimes(0.1f, 0.2f, 0.25f, 0.5f, 0.7f, 1f);
            InitChargeSkillSettings(2, 0f, skillData, this);
            // Additive +1 to the max charge stat, applied only while empowered.
            empMod = new NumVarStatMod(staticID, 1f, 10, VarStatModType.Additive);
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            cooldownRef.maxChargeStat.Modify(empMod, IsEmpowered);
            // Held charges are clamped to the new maximum. For example, holding 3 when empowerment
            // ends and the max drops back to 2 leaves 2, and the cooldown timer is then restarted.
            cooldownRef.chargeCount = Mathf.Min(cooldownRef.MaxChargeCount, cooldownRef.chargeCount);
            StartCooldownTimer(-1f, false);
        }

        public override void OnEnter()
        {
            allowSelfTransition = !isUltimate;
            base.OnEnter();

            if (isUltimate)
            {
                // The ultimate locks the skill with a 99 cooldown at entry rather than through a
                // StartCooldownTimer override.
                StartCooldownTimer(99);
            }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            // Spawns one input length ahead of the attack origin and keeps a reference to that
            // origin transform. Ultimate boomerangs also get a projectileCollisionModifier of 20.
            currentEB = (EarthBoomerang)CreateProjectile(EarthBoomerang.Prefab, (Vector2)parent.attackOriginTrans.position + inputVector);
            currentEB.parentTrans = parent.attackOriginTrans;

            if (isUltimate)
            {
                currentEB.isUltimate = true;
                currentEB.projectileCollisionModifier = 20f;
            }

            FireProjectile(currentEB, inputVector, audioString: "StandardThrow");
            CameraController.ShakeCamera(0.125f);
        }
    }
    #endregion
    #region UseEarthCascade
    public class UseEarthCascade : ProjectileAttackState
    {
        public static string staticID = "UseEarthCascade";
        int projectileCount = 5;
        Vector2 spawnPosition;
        Vector2 targetVector;
        Vector2 perpendVec;
        EarthCascade currentEC;

        int ultStopwatchID;
        bool ultStarted;
        bool firstAnim;

        public UseEarthCascade(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.5f, 0.6f, 1f);
        }

        public override string OnEnterAnimStr => parent.BackhandAnimStr;

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            SetSkillLevel(IsEmpowered ? 2 : 1);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            if (isUltimate)
            {
                ultStarted = false;
                firstAnim = true;
                targetVector = inputVector;
                // Initial spread width for the ultimate stream. SetUltInput replaces it with
                // odPauseValue-scaled widths once steering input arrives.
                perpendVec = Globals.GetPerpendicular(targetVector, true) * 0.42f;
            }
        }

        public override void ExecuteSkill()
        {
            if (isUltimate)
            {

                // Each Ready interval steers the aim, replays a hand animation (skipped on the
                // first shot), and fires one cascade. Done finishes the state.
                if (!ultStarted)
                {
                    ultStarted = true;
                    ultStopwatchID = ChaosStopwatch.Begin(0f, true, 0.0625f, 15);
                }

                switch (ChaosStopwatch.CheckInterval(ultStopwatchID, true))
                {
                    case StopwatchState.Ready:
                        SetUltInput();

                        if (firstAnim)
                        {
                            firstAnim = false;
                        }
                        else
                        {
                            parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animExecTime);
                        }

                        // Random.value is in [0,1], so the Lerp picks a random point between
                        // -perpendVec and +perpendVec, half a unit along the aim. A value of 0.5
                        // lands in the centre.
                        spawnPosition = (Vector2)parent.attackOriginTrans.position + targetVector * 0.5f + Vector2.Lerp(-perpendVec, perpendVec, UnityEngine.Random.value);
                        CreateEarthCascade(spawnPosition, targetVector);
                        SoundManager.PlayAudioWithDistance("StandardThrow", spawnPosition);
                        break;
                    case StopwatchState.Done: base.ExecuteSkill(); break;
                }

                if (CancelToDash())
                {
                    return;
                }
            }
            else
            {
                base.ExecuteSkill();

                // The side the row extends toward depends on facing, with 0.25-length steps. In
                // perpendVec steps the five projectiles sit at -2.5, -1.5, -0.5, 0.5 and 1.5,
                // pushed forward by (5 - i) * 0.125 inputs (0.625 down to 0.125) and delayed by i
                // * 0.05 (0 to 0.2), forming a staggered diagonal.
                perpendVec = Globals.GetPerpendicular(inputVector, !parent.isFacingRight) * 0.25f;
                spawnPosition = (Vector2)parent.attackOriginTrans.position + inputVector - perpendVec * projectileCount * 0.5f;

                for (int i = 0; i < projectileCount; i++)
                {
                    CreateEarthCascade(spawnPosition + i * perpendVec + (projectileCount - i) * inputVector * 0.125f, inputVector, i * 0.05f);
                }

                SoundManager.PlayAudioWithDistance("StandardThrow", spawnPosition);
            }
        }   

        void SetUltInput()
        {
            // With zero input the previous aim is kept. Otherwise an eighth of the new input is
            // blended in and renormalised, so the stream turns gradually: aim (1,0) with input
            // (0,1) becomes about (0.992, 0.124).
            inputVector = GetInputVector(false, true, false);

            if (inputVector != Vector2.zero)
            {
                targetVector = (targetVector + inputVector * 0.125f).normalized;
                parent.FaceTarget(targetVector + (Vector2)parent.transform.position);
                perpendVec = Globals.GetPerpendicular(targetVector, true) * odPauseValue;
            }
        }

        void CreateEarthCascade(Vector2 givenPosition, Vector2 givenVector, float givenDelay = 0f)
        {
            currentEC = (EarthCascade)CreateProjectile(EarthCascade.Prefab, givenPosition);
            FireProjectile(currentEC, givenVector);
            // Release vars are set after FireProjectile. Ultimate cascades keep going after a hit.
            currentEC.SetReleaseVars(givenVector, givenDelay);

            if (isUltimate)
            {
                currentEC.disableOnHit = false;
            }
        }
    }
    #endregion
    #region UseEarthDrill
    public partial class UseEarthDrill : SkillState
    {
        /// <summary>
        /// Dash speed is drillVector * veloMultiplier * dashDuration * 8, with 60 for normal casts
        /// and 70 for the ultimate. For example, a dash duration of 0.25 gives 120 times the length
        /// of drillVector.
        /// </summary>
        float veloMultiplier = 60f;
        float atkInterval = 0.1f;
        /// <summary>
        /// Passed to each ultimate projectile drill and lowered by 0.1 per interval with a floor of
        /// 0.1, giving 0.5, 0.4, 0.3, 0.2 and so on.
        /// </summary>
        float ultDelay = 0.5f;

        Vector2 drillVector;
        float dashPercentage;

        EarthDrill currentED;
        EarthDrillProjectile currentEDP;

        /// <summary>
        /// An empowered normal cast dashes twice: after the first dash this is cleared and
        /// OnEnterVars re-aims for a second dash. The ultimate clears it so it dashes once.
        /// </summary>
        bool wasEmpowered;
        bool dashInitialized;
        bool dashCompleted;
        bool targetHit;

        /// <summary>
        /// dashStopwatch's progress ends an unhit dash and drives the knockback lerp. exitStopwatch
        /// adds a short pause after each dash.
        /// </summary>
        ChaosQuickStopwatch dashStopwatch = new ChaosQuickStopwatch(0.25f);
        ChaosQuickStopwatch exitStopwatch = new ChaosQuickStopwatch(0.1f);

        int ultStopwatchID;

        bool ultStarted;
        bool ultDelayed;
        bool ultCompleted;

        public UseEarthDrill(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            isMovementSkill = true;
            isMeleeSkill = true;
            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1f);
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod)
        {
            base.SetEmpowered(givenStatus, givenMod);
            atkInterval = givenStatus ? 0.0625f : 0.1f;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // The ultimate defers OnEnterVars, and therefore the drill and dash, until its
            // projectile phase and wait have completed. Normal casts set up the first dash
            // immediately.
            if (isUltimate)
            {
                wasEmpowered = false;
                ultStarted = false;
                ultDelayed = false;
                ultCompleted = false;
                ultDelay = 0.5f;
                veloMultiplier = 70f;
                drillVector = inputVector;
                parent.anim.PlayDirectional(parent.BackhandAnimStr, -1, animExecTime);
            }
            else
            {
                veloMultiplier = 60f;
                wasEmpowered = IsEmpowered;
                OnEnterVars(wasEmpowered, true);
            }
            
            CameraController.ShakeCamera(0.25f);
        }

        void OnEnterVars(bool givenEmp = false, bool givenFirst = false)
        {
            // The first dash aims along the entry input. Later dashes re-read input and keep the
            // old direction when it is zero, then all dash flags are reset and a new drill is
            // created.
            if (givenFirst)
            {
                animStartTime = 0.1f;
                drillVector = inputVector;
            }
            else
            {
                animStartTime = 0.2f;
                inputVector = parent.GetInputVector(true, true, false);

                if (inputVector != Vector2.zero)
                {
                    drillVector = inputVector;
                }
            }

            parent.anim.PlayDirectional(givenEmp ? parent.BackhandAnimStr : parent.ForehandAnimStr, -1, animStartTime);
            ultStarted = false;
            dashInitialized = false;
            dashCompleted = false;
            targetHit = false;

            CreateEarthDrill(givenEmp);
        }

        public override void ExecuteSkill()
        {
            // The ultimate first fires timed projectile drills, then waits one more 0.125
            // stopwatch before running a single normal dash via OnEnterVars. Returning here keeps
            // the dash logic from running early.
            if (isUltimate && !ultCompleted)
            {
                if (!ultStarted)
                {
                    ultStarted = true;
                    ultStopwatchID = ChaosStopwatch.Begin(0f, true, 0.125f, 4);
                }

                if (!ultDelayed)
                {
                    switch (ChaosStopwatch.CheckInterval(ultStopwatchID, true))
                    {
                        case StopwatchState.Ready: parent.anim.PlayDirectional(parent.NextHandAnimStr, -1, animExecTime);
                            CreateEarthProjDrill(ultDelay);
                            ultDelay = Mathf.Max(0.1f, ultDelay - 0.1f);
                            break;
                        case StopwatchState.Done: ultDelayed = true;
                            // The same ID is reused for a one-shot delay between the last
                            // projectile and the dash.
                            ultStopwatchID = ChaosStopwatch.Begin(0.125f);
                            break;
                    }
                }
                else
                {
                    if (ChaosStopwatch.Check(ultStopwatchID))
                    {
                        ultCompleted = true;

                        OnEnterVars(false, true);
                    }
                }

                return;
            }

            if (!dashInitialized)
            {
                // Velocity is set once at dash start, with enemy floor collisions off so the
                // player passes through. The dash timer only starts when a drill exists.
                dashInitialized = true;
                parent.ToggleEnemyFloorCollisions(false);
                parent.rigidbody2D.velocity = drillVector * veloMultiplier * parent.movement.dashDurationStat.CurrentValue * 8f;

                if (currentED != null)
                {
                    currentED.Activate();

                    dashStopwatch.IsRunning = true;
                }

                return;
            }

            if (!dashCompleted)
            {
                dashPercentage = dashStopwatch.TimePercentage;

                if (parent.anim.AnimPlayed(0.45f))
                {
                    parent.anim.PlayDirectional(parent.LastHandAnimStr, -1, animExecTime);
                }

                if (currentED != null)
                {
                    // Knockback scales with current speed and lerps from 1 toward odPauseValue
                    // over the dash.
                    currentED.attack.atkInfo.knockbackMultiplier = Mathf.Lerp(1f, odPauseValue, dashPercentage) * parent.rigidbody2D.velocity.magnitude;
                }

                // Cancelling into a dash is only allowed after the first half of the drill dash.
                if (dashPercentage > 0.5f && CancelToDash(true))
                {
                    return;
                }

                // Without a hit the dash ends when the stopwatch is full. After a hit it ends as
                // soon as the drill's hit interval stops, whatever the progress.
                if (!targetHit && dashPercentage >= 1f || (targetHit && currentED != null && !currentED.hitIntervalRunning))
                {
                    dashCompleted = true;
                    exitStopwatch.IsRunning = true;
                }
            }
            else
            {
                if (!exitStopwatch.IsRunning)
                {
                    // After the exit pause either the second empowered dash starts or the state
                    // completes.
                    ResetCurrentDrill();

                    if (wasEmpowered)
                    {
                        wasEmpowered = false;
                        OnEnterVars(false);
                    }
                    else
                    {
                        base.ExecuteSkill();
                    }
                }
            }
        }

        public override void OnExit()
        {
            // Runs on any exit, including a cancel, so the drill is reset, movement stops and the
            // enemy floor collisions turned off at dash start are always restored.
            ResetCurrentDrill();
            parent.movement.EndMovement();
            parent.ToggleEnemyFloorCollisions(true);
            base.OnExit();
        }
    }
    #endregion
}

#endregion
