/*
 * Implements player skill states as nested classes that the player's FSM drives through overrides
 * such as OnEnter, Update, FixedUpdate, ExecuteSkill or ExecuteAttack, OnLanding and OnExit, most
 * of which call their base state first. Each state spawns its attack objects (projectiles, an
 * attack circle, a rock barrage, seekers, a shatter stone), copies the skill category, skill ID
 * and level into them, and adds particles, audio and camera shake. The isUltimate and IsEmpowered
 * flags choose animation start points, skill levels and counts. Some states run across several
 * frames: Rising Dragon queues its landing slam over two Updates, and Shatter Stone steps through
 * summon, kick-delay and shatter phases gated by quick stopwatches. Seeker skills stay unready,
 * with their cooldown unstarted, while any spawned seeker remains in their list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Chaos.AnimatorExtensions;
using Chaos;
using Chaos.ListExtensions;

public partial class Player : Entity
{
    public partial class UsePoisonBolas : ProjectileHoldAttackState
    {
        public UsePoisonBolas(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity)
        {
            hasSignatureVariant = true;
            SetAnimTimes(0, 0.2f, 0.25f, 0.6f, 0.8f, 1);
            projectilePrefab = PoisonBolasProjectile.Prefab;
            holdRange = odPauseValue;
            fireAudioID = "StandardThrow";
        }

        public static string staticID = "UsePoisonBolas";

        /// <summary>
        /// Ultimate casts start the animation at animExecTime, skipping the wind-up, and use skill
        /// level 2; other casts start at 0 with level 1. Both values are set before base.OnEnter
        /// runs.
        /// </summary>
        public override void OnEnter()
        {
            if (isUltimate)
            {
                animStartTime = animExecTime;
                SetSkillLevel(2);
            }
            else
            {
                animStartTime = 0;
                SetSkillLevel(1);
            }

            base.OnEnter();

            // This direct cast after base.OnEnter needs currentProjectile to be a
            // PoisonBolasProjectile by then; any other type throws InvalidCastException.
            if (isUltimate)
            {
                ((PoisonBolasProjectile)currentProjectile).isUltimate = true;
            }
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            // Releases the held projectile with this cast's empowered and ultimate flags; in the
            // ultimate, the fan follows in the same call.
            ThrowBolas(currentProjectile as PoisonBolasProjectile);

            if (isUltimate)
            {
                CreateBolasFan();
            }
        }

        private void CreateBolasFan()
        {
            // a runs from -3 to 3 with 0 skipped, giving six extra projectiles, three with
            // negative and three with positive indexes, each rotated from inputVector. With the
            // main throw, the ultimate releases seven bolas.
            for (int a = -3; a <= 3; a++)
            {
                if (a == 0 ) { continue; }

                currentPB = (PoisonBolasProjectile)CreateProjectile(projectilePrefab, parent.attackOriginTrans.position);
                // Fan projectiles are fired at once, marked to release on start, rather than held.
                currentPB.releaseOnStart = true;

                FireProjectile(currentPB, Globals.GetRotatedCircleVector(15, a, inputVector), true);
                ThrowBolas(currentPB);
            }
        }

        /// <summary>
        /// Copies the state's flags onto the projectile before ReleaseBolas, so the release reads
        /// this cast's values.
        /// </summary>
        private void ThrowBolas(PoisonBolasProjectile givenPB)
        {
            givenPB.isEmpowered = IsEmpowered;
            givenPB.isUltimate = isUltimate;
            givenPB.ReleaseBolas();
        }
    }
}

public partial class Player : Entity
{
    /// <summary>
    /// Jumping spin attack: while airborne, an attack circle spawned at the take-off point pulses
    /// on a stopwatch, ringed by fire vortex effects. On landing, the pulses and effects stop, and
    /// one Update later a single-frame burst hit fires at burstAtkLevel.
    /// </summary>
    public class UseRisingDragon : BaseJumpState
    {
        private ParticleEffect flameRing;
        private ParticleEffect flameRingFloor;

        /// <summary>
        /// The constructor sizes vortEffects from this initial 10, so SetVortexVars counts above 5
        /// (10 effects) would not fit the array.
        /// </summary>
        private int vortexCount = 10;
        private int vortexHalfCount = 5;
        private float vortexAngleMult = 72f;
        private float vortexInterval;
        private VortexParticleEffect[] vortEffects;
        private VortexParticleEffect fireVortexEffect;

        private bool fallAnimPlayed;

        private Attack attackCircle;
        private CircleCollider2D attackCol;
        /// <summary>
        /// Stays -1 until OnEnter begins the attack stopwatch.
        /// </summary>
        private int atkStopwatchID = -1;
        private int atkCount;
        private float atkInterval;
        private float atkRadius = 3.25f;

        private bool slamQueued;
        private bool slamFirstFrame;

        private Vector2 currentPosition;
        private int burstAtkLevel = 1;

        private int spawnCount;
        private AudioSource spinAudio;
        /// <summary>
        /// FixedUpdate plays spin audio and fire explosions only when this stopwatch is not
        /// running.
        /// </summary>
        private ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.4f);

        public UseRisingDragon(FSM fsm, Player parentPlayer)
            : base(staticID, fsm, parentPlayer)
        {
            hasSignatureVariant = true;
            isMeleeSkill = true;
            applyStopElementStatus = true;
            SetAnimTimes(0, 0.2f, 0.3f, 0.6f, 0.8f, 1);
            jumpRange = 0;
            landingDelay = 0.15f;
            // Allocated once and reused across casts; StopVortexEffects nulls entries as it stops
            // them.
            vortEffects = new VortexParticleEffect[vortexCount];
        }

        public static string staticID = "UseRisingDragon";

        public override string OnEnterAnimStr => isUltimate ? "JumpSpin" : parent.JumpAnimStr;

        /// <summary>
        /// Tiers set the jump and burst values before base.SetThrowValues. Ultimate: 15 pulses with
        /// jumpTime 1.5 and balance 0.9 give OnEnter an atkInterval of 1.5 × 0.9 / 15 = 0.09, with
        /// five vortex pairs. Empowered and normal casts take jumpTime from odPauseValue, with 9 or
        /// 8 pulses and four or three pairs.
        /// </summary>
        public override void SetThrowValues()
        {
            if (isUltimate)
            {
                jumpHeight = 4.5f;
                jumpTime = 1.5f;
                jumpBalance = 0.9f;
                burstAtkLevel = 4;
                atkCount = 15;
                SetVortexVars(5);
            }
            else if (IsEmpowered)
            {
                jumpHeight = 3.75f;
                jumpTime = odPauseValue;
                jumpBalance = 0.85f;
                burstAtkLevel = 3;
                atkCount = 9;
                SetVortexVars(4);
            }
            else
            {
                jumpHeight = 3.5f;
                jumpTime = odPauseValue;
                jumpBalance = 0.85f;
                burstAtkLevel = 2;
                atkCount = 8;
                SetVortexVars(3);
            }

            base.SetThrowValues();
        }

        /// <summary>
        /// Vortices come in two interleaved halves: givenCount 4 gives 8 effects, spaced 360 / 4 =
        /// 90 apart within each half.
        /// </summary>
        private void SetVortexVars(int givenCount)
        {
            vortexHalfCount = givenCount;
            vortexCount = givenCount * 2;
            vortexAngleMult = 360f / givenCount;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // currentPosition stays at the take-off point for the pulses, floor burst and
            // explosions until OnLanding and the slam move it to the player.
            currentPosition = parent.transform.position;
            parent.anim.PlayDirectional(OnEnterAnimStr, normalizedTime:animStartTime);
            // Enemy floor collisions stay off for the whole state; OnExit turns them back on.
            parent.ToggleEnemyFloorCollisions(false);

            fallAnimPlayed = false;

            // Spreads atkCount pulses over the jumpBalance share of jumpTime, with a floor of
            // 0.05, for example 1.5 × 0.9 / 15 = 0.09; the stopwatch is started with this interval
            // and atkCount.
            atkInterval = Mathf.Max(0.05f, jumpTime * jumpBalance / atkCount);
            atkStopwatchID = ChaosStopwatch.Begin(0, true, atkInterval, atkCount);
            // The circle is spawned once and then switched on and off by FixedUpdate, not
            // recreated for each pulse.
            attackCircle = ChaosInst<Attack>(Attack.CirclePrefab, currentPosition);
            SetAttackInfo(attackCircle);
            attackCol = attackCircle.GetComponent<CircleCollider2D>();
            attackCol.radius = atkRadius;
            slamQueued = false;
            slamFirstFrame = false;

            flameRing = PoolManager.GetPoolItem<ParticleEffect>("FlameRing");
            flameRing.followTransform = parent.throwScript.spriteTrans;
            flameRing.reqFollowTrans = true;
            flameRing.Play(300, parent.throwScript.spriteTrans.position);
            flameRingFloor = PoolManager.GetPoolItem<ParticleEffect>("FlameRingFloor");
            flameRingFloor.Play(120, currentPosition);

            // Each vortex rotation lasts 7.5 pulse intervals, 0.675 for the ultimate's 0.09.
            vortexInterval = atkInterval * 7.5f;
            for (int a = 0; a < vortexCount; a++)
            {
                vortEffects[a] = PoolManager.GetPoolItem<VortexParticleEffect>("FireVortexEffect");
                fireVortexEffect = vortEffects[a];
                // Both range ends equal a × vortexAngleMult. With 5 per half, the first half
                // starts at 0, 72, 144, 216 and 288, and the second at 360 to 648, the same angles
                // one turn on. The second half is delayed by half a rotation, so the halves are
                // offset in time.
                fireVortexEffect.startAngleRange = Vector2.one * a * vortexAngleMult;
                // Vortices sit 0.125 inside the attack radius, at 3.125 for the 3.25 circle.
                fireVortexEffect.startRadius = atkRadius - 0.125f;
                fireVortexEffect.rotationTime = vortexInterval;
                fireVortexEffect.Play(parent.transform, a < vortexHalfCount ? 0 : (vortexInterval * 0.5f));
            }

            spawnCount = 0;
            SoundManager.PlayWithDistAndSPR("StandardJump", currentPosition, 1);
            SoundManager.PlayWithDistAndSPR("VacuumExplosion", currentPosition, UnityEngine.Random.Range(1.1f, 1.2f));
            FlameBurst.CreateBurst(currentPosition, givenScale:atkRadius * odPauseValue);
        }

        public override void FixedUpdate()
        {
            // The collider is on while the stopwatch reports Running and off on each Ready tick;
            // Done leaves it as the last tick set it.
            switch (ChaosStopwatch.CheckInterval(atkStopwatchID, true))
            {
                case StopwatchState.Running:
                    attackCol.enabled = true;
                    break;
                case StopwatchState.Ready:
                    attackCol.enabled = false;
                    // Counts Ready ticks. The ninth ultimate tick (spawnCount 8) or the fifth
                    // regular tick (4) replays SpinReverse from animStartTime, only once per cast,
                    // because spawnCount is reset only in OnEnter.
                    if ((isUltimate && spawnCount == 8) || (!isUltimate && spawnCount == 4))
                    {
                        parent.anim.Play("SpinReverse", -1, animStartTime);
                    }
                    spawnCount++;

                    if (!audioStopwatch.IsRunning)
                    {
                        audioStopwatch.IsRunning = true;
                        PlaySpinAudio();
                        FireExplosion.SpawnExplosion(currentPosition);
                    }
                    break;
                case StopwatchState.Done:
                    break;
                default:
                    break;
            }
        }

        public override void Update()
        {
            // Before landing, switches once to the ground-slam animation (ultimate) or the fall
            // animation, on the first frame the throw reports falling.
            if (!hasLanded)
            {
                if (!fallAnimPlayed && parentThrow.isFalling)
                {
                    fallAnimPlayed = true;
                    if (isUltimate)
                    {
                        parent.anim.PlayDirectional(parent.GSlamAnimStr, normalizedTime: 0);
                    }
                    else
                    {
                        parent.anim.PlayDirectional(parent.FallAnimStr, normalizedTime: animStartTime);
                    }
                }
            }
            else
            {
                // OnLanding queues the slam. The first landed frame only starts the ground-slam
                // animation at animExecTime, the next frame applies the burst, and base.Update
                // runs only once the queue is clear.
                if (slamQueued)
                {
                    if (slamFirstFrame)
                    {
                        slamFirstFrame = false;
                        parent.anim.PlayDirectional(parent.GSlamAnimStr, normalizedTime: animExecTime);
                    }
                    else
                    {
                        slamQueued = false;
                        // Raises the circle to burstAtkLevel (2, 3 or 4 by tier) and enables it
                        // for one frame as the burst hit; currentPosition now follows the player
                        // for the effects and sound.
                        attackCircle.ChangeAttackInfoLevel(burstAtkLevel);
                        attackCircle.EnableForOneFrame(true, false);
                        currentPosition = parent.transform.position;

                        CameraController.ShakeCamera();
                        PoolManager.GetPoolItem<ParticleEffect>("FlameCircleBurstEmitter").Emit(40, currentPosition,
                            isUltimate ? ParticleEffectOverrides.Radius2p5 : ParticleEffectOverrides.RadiusTwo);
                        PoolManager.GetPoolItem<ParticleEffect>("BurnMarkLargeEmitter").Emit(1, currentPosition, ParticleEffectOverrides.StartLifeTimeTwo);

                        SoundManager.PlayAudioWithDistance("GroundSlam", currentPosition, null, 24f, -1f, SoundManager.StandardPitchRange);
                    }
                }
                else
                {
                    base.Update();
                }
            }
        }

        /// <summary>
        /// Destroys the attack circle and restores enemy floor collisions, whether or not the jump
        /// landed.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            if (attackCircle != null) { Destroy(attackCircle.gameObject); }
            parent.ToggleEnemyFloorCollisions(true);
        }

        /// <summary>
        /// Ends the airborne phase: removes the airborne stat mod, disables the pulse collider, and
        /// shuts down spin audio, flame rings and vortices; the slam itself waits for Update.
        /// </summary>
        public override void OnLanding()
        {
            base.OnLanding();
            slamQueued = true;
            slamFirstFrame = true;
            parent.airborneStat.RemoveMod(airborneStatMod);
            attackCol.enabled = false;
            ParticleEffect smokeEffect = PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter");
            currentPosition = parent.transform.position;
            // Eight smoke puffs of 3 particles each, on a circle of radius 1.5 around the landing
            // point.
            for (int a = 0; a < 8; a++)
            {
                smokeEffect.Emit(3, currentPosition + (Globals.GetCirclePositionVector(8, a) * 1.5f), SmokeEmitter.SmokeSmallOverride);
            }

            PlaySpinAudio(false);
            SoundManager.PlayAudioWithDistance("CombustionWaveEnd", currentPosition);
            if (flameRing != null)
            {
                flameRing.Stop();
            }
            if (flameRingFloor != null)
            {
                flameRingFloor.Stop();
            }

            StopVortexEffects();
        }

        /// <summary>
        /// Also plays a final flame burst at the player. Nulling each entry keeps a later call from
        /// stopping the same effect again.
        /// </summary>
        private void StopVortexEffects()
        {
            FlameBurst.CreateBurst(parent.transform.position, givenScale: atkRadius * odPauseValue);
            for (int a = 0; a < vortexCount; a++)
            {
                if (vortEffects[a] == null) { continue; }

                vortEffects[a].Stop();
                vortEffects[a] = null;
            }
        }

        /// <summary>
        /// true starts a FlameSpinUp clip and keeps its source; false stops the kept source and
        /// forgets it.
        /// </summary>
        private void PlaySpinAudio(bool givenStatus = true)
        {
            if (givenStatus)
            {
                spinAudio = SoundManager.PlayWithDistAndSPR("FlameSpinUp", parent.transform.position, 1);
            }
            else
            {
                if (spinAudio != null)
                {
                    spinAudio.Stop();
                    spinAudio = null;
                }
            }
        }
    }
}

public partial class Player : Entity
{
    /// <summary>
    /// Ground slam that places a RockBarrage at the first clear spot at or behind the player,
    /// against inputVector, and adds a boulder when empowered.
    /// </summary>
    public class UseRockBarrage : SkillState
    {
        private RockBarrage curRock;
        private BoulderDrop currentBoulder;
        private Vector2 spawnPos;
        private bool posCheckPassed;
        private int maxHitCount = 8;
        private float hitInterval = 0.15f;

        private const int MaxCubeCount = 16;


        public UseRockBarrage(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            SetAnimTimes(0.1f, 0.2f, 0.4f, 0.5f, 0.6f, 1);
        }

        public static string staticID = "UseRockBarrage";
        public override string OnEnterAnimStr => parent.GSlamAnimStr;

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            spawnPos = parent.transform.position;
            posCheckPassed = false;
            // Checks up to six spots at cumulative offsets against inputVector of 0, 0.25, 0.75,
            // 1.5, 2.5 and 3.75 from the player. It takes the first whose 0.25 circle is clear on
            // all layers, so a clear player position wins; if none is clear, it falls back to the
            // player's position.
            for (int a = 0; a < 6; a++)
            {
                spawnPos -= (inputVector * a * 0.25f);
                if (Globals.IsCircleClear(spawnPos, 0.25f, ChaosCollisions.layerAll))
                {
                    posCheckPassed = true;
                    break;
                }
            }
            if (!posCheckPassed)
            {
                spawnPos = parent.transform.position;
            }

            curRock = ChaosInst<RockBarrage>(RockBarrage.Prefab, spawnPos);
            SetAttackInfo(curRock.attack);
            // Hit count and spacing come from this state; 8 × 0.15 = 1.2 also sets the boulder's
            // wait.
            curRock.maxCubeCount = MaxCubeCount;
            curRock.maxHitCount = maxHitCount;
            curRock.hitInterval = hitInterval;
            curRock.atkRadius = 3f;

            if (IsEmpowered)
            {
                CreateBoulderDrop(spawnPos);
            }

            SoundManager.PlayAudioWithDistance("GroundSlam", spawnPos);
            // Debris bursts at the player, while the slam audio and dust use spawnPos.
            PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(10, parent.transform.position, RockDebrisEmitter.MedCircleExplosionOverride);
            PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40, 0.25f, emitPosition: spawnPos + (Vector2.down * 0.25f));
            CameraController.ShakeCamera();
        }

        /// <summary>
        /// The boulder waits maxHitCount × hitInterval × odPauseValue, which is 1.2 scaled by
        /// odPauseValue, skips its first attack, and always attacks at level 2.
        /// </summary>
        private void CreateBoulderDrop(Vector3 givenPos)
        {
            currentBoulder = Globals.ChaosInst<BoulderDrop>(BoulderDrop.Prefab, null, givenPos);
            currentBoulder.attack.SetAttackInfo(parent.skillCategory, skillID, 2);
            currentBoulder.waitTime = maxHitCount * hitInterval * odPauseValue;
            currentBoulder.skipFirstAttack = true;
            currentBoulder.useAltSprite = true;
            currentBoulder.transform.localScale = new Vector3(1.5f, 1.5f, 1);
            currentBoulder.riseHeight = 2.5f;
        }
    }
}

public partial class Player : Entity
{
    /// <summary>
    /// Three-hit basic combo in which every hit throws a rock projectile; empowered non-final hits
    /// throw two weaker rocks in one swing.
    /// </summary>
    public class UseRockThrowBasic : MeleeAttackState
    {
        public static string staticID = "UseRockThrowBasic";

        private RockThrowProjectile currentRT;
        private bool secondaryFired;
        private bool isDoubleShot;

        public UseRockThrowBasic(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity)
        {
            isBasic = true;
            isProjectileSkill = true;

            attackPrefab = RockThrowProjectile.Prefab;
            setParent = false;
            // Thrown rocks are not parented and are left in place when the state exits.
            destroyAttackObjectOnExit = false;
            maxComboCount = 3;

            animStartTime = 0.1f;
            animExecTime = 0.25f;

            baseCancelThreshold = 0.45f;
            finalCancelThreshold = 0.4f;

            baseRunThreshold = 0.6f;
            finalRunThreshold = odPauseValue;

            baseExitThreshold = 0.9f;
            finalExitThreshold = 0.9f;

            finalAttackScale = 1.5f;
            flipObjectForBackhand = false;
            attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 6, 10, VarStatModType.OverrideWithMods, false);
            finalAttackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 8, 10, VarStatModType.OverrideWithMods, false);

            // Needs maxComboCount set above, with one sound name per combo step.
            sfxNames = new string[maxComboCount];
            for (int a = 0; a < maxComboCount; a++)
            {
                sfxNames[a] = "RockThrowBasic";
            }

            autoHoldStat.BaseValue = true;
        }

        /// <summary>
        /// &amp;&amp; binds before ||, so with maxComboCount 3 the double shot is off on hit 3, and
        /// also on hit 2 when repeatFinalHit is set; otherwise it follows IsEmpowered.
        /// </summary>
        private bool DoubleShot => IsEmpowered && !(comboCounter == maxComboCount || repeatFinalHit && comboCounter == maxComboCount - 1);

        /// <summary>
        /// Chooses by comboCounter, not by attackCount: 1 backhand, 2 forehand, 3 kick and anything
        /// else forehand, each from animStartTime.
        /// </summary>
        public override void PlayAnimation(int attackCount)
        {
            switch (comboCounter)
            {
                case 1:
                    parent.anim.PlayDirectional(parent.BackhandAnimStr, normalizedTime: animStartTime);
                    break;
                case 2:
                    parent.anim.PlayDirectional(parent.ForehandAnimStr, normalizedTime: animStartTime);
                    break;
                case 3:
                    parent.anim.PlayDirectional(parent.KickAnimStr, normalizedTime: animStartTime);
                    break;
                default:
                    parent.anim.PlayDirectional(parent.ForehandAnimStr, normalizedTime: animStartTime);
                    break;
            }
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Decided once per entry and cached, so the flag holds through both throws.
            // animExecTime is reset here, which undoes the 0.35 left by an earlier double shot.
            isDoubleShot = DoubleShot;
            if (isDoubleShot)
            {
                secondaryFired = false;
                animExecTime = 0.2f;
            }
            else
            {
                animExecTime = 0.25f;
            }
        }

        /// <summary>
        /// Ends movement and advances the combo before throwing. On the first throw of a double
        /// shot, clearing attackExecuted and moving animExecTime to 0.35 re-arms execution for a
        /// second throw later in the same animation; secondaryFired prevents a third.
        /// </summary>
        public override void ExecuteAttack()
        {
            parent.movement.EndMovement();
            HandleComboCount(comboCounter);
            HandleSelfTransition(comboCounter);
            AnnounceSkillExecuteEvent();
            CreateRockThrow();
            if (isDoubleShot && !secondaryFired)
            {
                secondaryFired = true;
                attackExecuted = false;
                animExecTime = 0.35f;
            }
        }

        private void CreateRockThrow()
        {
            // The rock starts 0.25 ahead of the attack origin along inputVector, then flies and
            // knocks back along it.
            currentRT = (RockThrowProjectile)Projectile.CreateProjectile(parent, attackPrefab, (Vector2)parent.attackOriginTrans.position + (inputVector * 0.25f));
            currentRT.moveVector = inputVector;
            currentRT.attackBox.SetAttackInfo(parent.skillCategory, skillID, currentLevel);
            currentRT.attackBox.knockbackOverwriteVector = inputVector;
            currentRT.SetSprite(calcComboCounter == 0 ? 1 : 0);
            currentRT.attackBox.transform.localScale = calcScaleVector * scaleValue;
            PoolManager.GetPoolItem<DashAirBurst>().Burst(currentRT.transform.position + (Vector3)inputVector, inputVector);
            PoolManager.GetPoolItem<RockBurstDirectionalEffect>("RockBurstDirectionalEffect").EmitSingle(RockDebrisType.Default, 3,
                currentRT.transform.position, localEulerAngles: Globals.GetRotationVector(inputVector));

            if (isDoubleShot)
            {
                // Each of the two rocks deals 60% rounded up: a base of 10 gives 6 per rock, and 7
                // gives ceil(4.2) = 5.
                currentRT.attackBox.atkInfo.damage = Mathf.CeilToInt(currentRT.attackBox.atkInfo.damage * 0.6f);
            }
        }
    }
}

public partial class Player : Entity
{
    /// <summary>
    /// Base for the element seeker summons: spawns a chain of seekers around the player, and keeps
    /// the skill unready and its cooldown unstarted while any remain in seekerList.
    /// </summary>
    public class UseSeekers : SkillState
    {
        public GameObject seekerPrefab;
        public Transform parentTrans;
        public Vector2 spawnPosition;
        public Seeker currentSeeker;
        public Seeker prevSeeker;
        public List<Seeker> seekerList = new List<Seeker>();
        public string clusterID;

        public float throwRange = 1.75f;
        public int spawnCount = 3;
        public int spawnHealth = 10;
        public float duration = 1f;

        /// <summary>
        /// Limits how often IsReady prunes seekerList while it is non-empty.
        /// </summary>
        private ChaosQuickStopwatch checkStopwatch = new ChaosQuickStopwatch(0.25f);

        public UseSeekers(string newName, FSM newFSM, Player newEnt) : base(newName, newFSM, newEnt)
        {
            isSummonSkill = true;
            // The cooldown is not started on use; OnSeekerDead starts it once the list empties.
            disableStartCooldown = true;
            SetAnimTimes(0, 0.2f, 0.2f, 0.55f, odPauseValue, 1);
            // Shared by every seeker this state spawns, built from the player's skill category and
            // the state name.
            clusterID = parent.skillCategory + newName;
        }

        public bool SeekersActive => seekerList.Count > 0;

        public override bool IsReady()
        {
            // While the list is non-empty the skill is never ready. Whenever checkStopwatch is not
            // running, it is restarted and null entries are pruned, so a list holding only null
            // entries clears on a later check.
            if (SeekersActive)
            {
                if (!checkStopwatch.IsRunning)
                {
                    checkStopwatch.IsRunning = true;
                    seekerList.RemoveNullValues();
                }
                return false;
            }

            return base.IsReady();
        }

        public override string OnEnterAnimStr => parent.PBAoEAnimStr;

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            CreateAllSeekers();
            SoundManager.PlayAudioWithDistance("StandardThrow", spawnPosition);
            CameraController.ShakeCamera(0.125f);
        }

        public virtual void CreateAllSeekers()
        {
            // Duration, count and health are read from skillData on every cast, overwriting the
            // field defaults.
            duration = skillData.GetValue<float>("duration");
            prevSeeker = null;
            parentTrans = parent.transform;
            spawnPosition = parentTrans.position;
            spawnCount = skillData.GetValue<int>("spawnCount");
            spawnHealth = skillData.GetValue<int>("baseHealth");

            for (int a = 0; a < spawnCount; a++)
            {
                // Offsets lie at throwRange around the spawn point: normally spawnCount circle
                // points, but two seekers use points 1 and 3 of a four-point circle.
                CreateSeeker(spawnPosition, throwRange * (spawnCount == 2 ? Globals.GetCirclePositionVector(spawnCount * 2, a * 2 + 1) : Globals.GetCirclePositionVector(spawnCount, a)));

                // The first seeker links to the player and the summons list; each later one links
                // to the previous seeker, forming a chain.
                if (a == 0)
                {
                    currentSeeker.SetTransforms(parentTrans, parentTrans, parent.playerSummonsList);
                }
                else if (prevSeeker != null)
                {
                    currentSeeker.SetTransforms(parentTrans, prevSeeker.transform);
                }

                prevSeeker = currentSeeker;
            }
        }

        /// <summary>
        /// Removing the death handler before adding it keeps it attached once. Each seeker is
        /// tracked here for readiness and cooldown, and in the player's summons list.
        /// </summary>
        public virtual void CreateSeeker(Vector2 givenPosition, Vector2 givenOffset)
        {
            currentSeeker = ChaosInst<Seeker>(seekerPrefab, givenPosition);
            currentSeeker.gameObject.name = seekerPrefab.name + parent.skillCategory;
            currentSeeker.attack.SetAttackInfo(parent.skillCategory, skillID, currentLevel);
            currentSeeker.isEmpowered = IsEmpowered;
            currentSeeker.ClusterID = clusterID;
            currentSeeker.SetThrowPosition(givenPosition + givenOffset);
            currentSeeker.SetDuration(duration);
            currentSeeker.startingHealth = spawnHealth;
            currentSeeker.onDeadEventHandlers -= OnSeekerDead;
            currentSeeker.onDeadEventHandlers += OnSeekerDead;
            seekerList.Add(currentSeeker);
            parent.playerSummonsList.Add(currentSeeker.gameObject);
        }

        /// <summary>
        /// Removes the dead seeker and any null entries; when none remain, the held-back cooldown
        /// starts.
        /// </summary>
        public virtual void OnSeekerDead(Seeker givenSeeker)
        {
            if (givenSeeker == null) { return; }

            givenSeeker.onDeadEventHandlers -= OnSeekerDead;
            seekerList.Remove(givenSeeker);
            seekerList.RemoveNullValues();
            if (!SeekersActive) { StartCooldownTimer(); }
        }
    }
}

public partial class Player : Entity
{
    /// <summary>
    /// Flame variant that differs from UseSeekers only in its prefab.
    /// </summary>
    public class UseFlameSeekers : UseSeekers
    {
        public static string staticID = "UseFlameSeekers";

        public UseFlameSeekers(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            seekerPrefab = FlameSeeker.Prefab;
        }
    }
}

public partial class Player : Entity
{
    /// <summary>
    /// Wind variant that differs from UseSeekers only in its prefab.
    /// </summary>
    public class UseWindSeekers : UseSeekers
    {
        public static string staticID = "UseWindSeekers";

        public UseWindSeekers(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            seekerPrefab = WindSeeker.Prefab;
        }
    }
}

public partial class Player : Entity
{
    /// <summary>
    /// Earth variant that differs from UseSeekers only in its prefab.
    /// </summary>
    public class UseEarthSeekers : UseSeekers
    {
        public static string staticID = "UseEarthSeekers";

        public UseEarthSeekers(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            seekerPrefab = EarthSeeker.Prefab;
        }
    }
}

public partial class Player : Entity
{
    /// <summary>
    /// Thunder variant that differs from UseSeekers only in its prefab.
    /// </summary>
    public class UseThunderSeekers : UseSeekers
    {
        public static string staticID = "UseThunderSeekers";

        public UseThunderSeekers(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            seekerPrefab = ThunderSeeker.Prefab;
        }
    }
}

public partial class Player : Entity
{
    /// <summary>
    /// Ice variant that also plays a swing sound and five icicle particles just above the spawn
    /// point.
    /// </summary>
    public class SummonIceSeekersState : UseSeekers
    {
        public static string staticID = "SummonIceSeekers";

        public SummonIceSeekersState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity)
        {
            seekerPrefab = IceSeeker.Prefab;
        }

        public override void ExecuteSkill()
        {
            // The base call must come first, because CreateAllSeekers sets the spawnPosition used
            // below.
            base.ExecuteSkill();
            SoundManager.PlayAudioWithDistance("IceSwordSwing", spawnPosition);
            PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(5, spawnPosition + Vector2.up);
        }
    }
}

public partial class Player : Entity
{
    public partial class UseShatterStone : SkillState
    {
        private ShatterStone currentSS;
        private Vector2 spawnPosition;
        /// <summary>
        /// Length of the summon phase in Update.
        /// </summary>
        private ChaosQuickStopwatch summonStopwatch = new ChaosQuickStopwatch(0.125f);
        /// <summary>
        /// Kick delay, which in the ultimate also becomes the rise delay of each further stone.
        /// </summary>
        private ChaosQuickStopwatch kickStopwatch = new ChaosQuickStopwatch(0.0625f);

        private bool summonComplete;
        private bool kickDelayComplete;
        private bool shatterComplete;

        private string animString;

        /// <summary>
        /// Counts this cast's shatters, starting at 1 for the first stone.
        /// </summary>
        private int ultCounter;

        public UseShatterStone(FSM parentFSM, Player parentEntity)
            : base(staticID, parentFSM, parentEntity) 
        {
            hasSignatureVariant = true;
            isMeleeSkill = true;
            SetAnimTimes(0, 0.2f, 0.3f, 0.8f, 0.9f, 1);
        }

        /// <summary>
        /// Executes the skill at entry rather than at an animation point, then prepares the first
        /// stone with StartSkillPrep and starts the summon phase.
        /// </summary>
        public override void OnEnter()
        {
            BaseOnEnter();
            base.ExecuteSkill();
            inputVector = GetInputVector();
            ultCounter = 1;
            StartSkillPrep();
            summonStopwatch.IsRunning = true;
            shatterComplete = false;
            parent.ToggleEnemyFloorCollisions(false);
        }

        /// <summary>
        /// Phases run in order. Summon holds the start pose until summonStopwatch ends. The kick
        /// delay, which can be cancelled into a dash, holds it until kickStopwatch ends. Then the
        /// kick pose plays and the player moves along inputVector at 16, and once the animation
        /// passes animExecTime the stone shatters. With no stone, or after the last shatter, the
        /// state exits.
        /// </summary>
        public override void Update()
        {
            if (currentSS != null && !shatterComplete)
            {
                if (!summonComplete)
                {
                    parent.anim.PlayDirectional(animString, normalizedTime:animStartTime);

                    if (!summonStopwatch.IsRunning)
                    {
                        summonComplete = true;
                        kickStopwatch.IsRunning = true;
                    }
                }
                else
                {
                    if (CancelToDash(false))
                    {
                        return;
                    }

                    if (!kickDelayComplete)
                    {
                        if (!kickStopwatch.IsRunning)
                        {
                            kickDelayComplete = true;
                            parent.anim.PlayDirectional(animString, normalizedTime: animHoldTime);
                            parent.movement.moveVector = inputVector;
                            parent.movement.MoveToMoveVector(16f);
                        }
                        else
                        {
                            parent.anim.PlayDirectional(animString, normalizedTime: animStartTime);
                        }
                    }
                    else
                    {
                        if (parent.anim.AnimPlayed(animExecTime))
                        {
                            currentSS.Shatter();
                            if (isUltimate)
                            {
                                // The ultimate repeats from StartSkillPrep until ultShatterCount
                                // shatters: with 3, the counter goes 1, 2, 3 and the third shatter
                                // completes. riseDelay is set after StartSkillPrep, on whichever
                                // stone currentSS then holds.
                                if (ultCounter < ultShatterCount)
                                {
                                    ultCounter++;
                                    StartSkillPrep();
                                    currentSS.riseDelay = kickStopwatch.Delay;
                                    parent.movement.EndMovement();
                                }
                                else
                                {
                                    shatterComplete = true;
                                }
                            }
                            else
                            {
                                shatterComplete = true;
                                parent.movement.EndMovement();
                            }
                        }
                    }
                }
            }
            else
            {
                ExitToSkillOrRunOrIdle();
            }
        }

        /// <summary>
        /// Leaving before the final shatter breaks the pending stone; the floor collisions disabled
        /// at entry are restored either way.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();
            parent.ToggleEnemyFloorCollisions(true);
            if (!shatterComplete && currentSS != null)
            {
                currentSS.BreakStone();
            }
        }
    }
}
