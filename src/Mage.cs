/*
 * Builds the state machine for a ranged enemy that casts fans of fireballs, and defines the
 * casting states it uses. BaseAttackCheckState waits while a target is in range until a cooldown
 * stopwatch expires, then switches to the spread-shot state chosen at setup. That state creates
 * projectiles one per stopwatch interval, holds them frozen, then releases them all together and
 * leaves through ExitTransition, which goes to Reposition. MageDelayShotState adds a second,
 * smaller, farther-out wave before the release. The cooldown restarts when the machine comes back
 * to the check state, not when the shot begins.
 */
using System.Collections.Generic;
using UnityEngine;
using Chaos;
public class Mage : Enemy
{
    public Mage() { }

    // Methods
    public override void InitFSM()
    {
        // States are referenced by the name strings given here, so every transition elsewhere
        // (Chase, Reposition, Attack and both attack names) must match them exactly.
        fsm = new FSM()
        {
            defaultStateName = "Idle"
        };

        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new RepositionState("Reposition", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));

        // The difficulty check runs once, while the machine is built: at CurrentDifficulty 2 or
        // more the check state launches the two-wave delayed shot, below 2 the single spread shot.
        fsm.AddState(new BaseAttackCheckState("Attack", fsm, this)
        {
            attackStateName = CurrentDifficulty >= 2 ? "NeutralMageDelayAttack" : "NeutralMageAttack",
        });
        // Both shot states use the same fan, 5 projectiles placed on a circle of 15 slots around
        // the caster.
        fsm.AddState(new MageSpreadShotState("NeutralMageAttack", fsm, this, 0, 0, 0f, 0f, 0f, false)
        {
            castingAnimName = "Backhand",
            totalPositionCount = 15,
            projectileCount = 5,
        });
        fsm.AddState(new RandomTeleportState("RandomTeleport", fsm, this, 1, 5, 0f, attackRadius, 7.5f, true)
        {
            castingAnimName = "CrossArms",
            exitTime = 1f,
        });
        fsm.AddState(new MageDelayShotState("NeutralMageDelayAttack", fsm, this, 0, 0, 0f, 0f, 0f, false)
        {
            castingAnimName = "Backhand",
            totalPositionCount = 15,
            projectileCount = 5,
        });

        fsm.ChangeState(fsm.defaultStateName);
    }

    public override void InitAudio()
    {
        base.InitAudio();
        // Set after base.InitAudio, so this pitch range replaces any the base set.
        minPitch = 1.1f;
        maxPitch = 1.2f;
    }

    public override void Start()
    {
        base.Start();
        // Assigned after base.Start, so this wall-and-obstacle mask is the value left in place
        // once startup finishes.
        lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
    }

    /// <summary>
    /// Two-wave spread shot: the first wave is the normal fan, then, while the caster can use
    /// skills, one more wave of half as many projectiles is created farther out, and all of them
    /// are released together.
    /// </summary>
    public class MageDelayShotState : MageSpreadShotState
    {
        /// <summary>
        /// Counts extra waves already started; with extraWaveCount 1, exactly one extra wave
        /// follows the first.
        /// </summary>
        private int currentWaveCount = 0;
        private int extraWaveCount = 1;

        /// <summary>
        /// Size of the wave being created; it starts at projectileCount and is halved for each
        /// extra wave.
        /// </summary>
        private int delayProjCount = 0;
        private int delayProjIncrease = 1;
        /// <summary>
        /// Direction the current wave's slots are measured from; flip records whether it is
        /// reversed.
        /// </summary>
        private Vector2 delayVector;
        private bool flip;

        public MageDelayShotState(string newName, FSM newFSM, Enemy newEnt, int newReq = 0, int newPriority = 0, float newMin = 0, float newMax = 0, float newCD = 0, bool newAuto = false) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) { }

        public override void OnEnter()
        {
            base.OnEnter();
            currentWaveCount = 0;
            // Overwritten on every entry after base.OnEnter, so each wave's projectiles are spread
            // over 70% of the standard windup.
            castTime = StdWindupTime * 0.7f;
        }

        public override void InitalizeAttack()
        {
            base.InitalizeAttack();
            // Reset for every attack because the extra wave halves delayProjCount, redirects
            // delayVector and widens spawnRange; without this the next cast would start from those
            // changed values.
            delayProjCount = projectileCount;
            delayVector = targetVector;
            spawnRange = 1.5f;
        }

        public override bool CreateAllProjectiles()
        {
            // Deactivate delay max check during other states
            if (!parent.CanUseSkills)
            {
                // The base version reports done at the end of the first wave, so no extra wave is
                // made here.
                return base.CreateAllProjectiles();
            }

            switch (ChaosStopwatch.CheckInterval(castStopwatchID))
            {
                case StopwatchState.Running:
                    return false;

                case StopwatchState.Ready:
                    // Slots wrap with %, and are measured from delayVector rather than
                    // targetVector so the extra wave can face the other way.
                    projectileList.Add(CreateProjectile(Globals.GetRotatedCircleVector(totalPositionCount, positionCount % totalPositionCount, delayVector)));
                    positionCount++;
                    return false;

                case StopwatchState.Done:
                    if (currentWaveCount < extraWaveCount)
                    {
                        currentWaveCount++;
                        // With projectileCount 5 and 15 slots, the extra wave has max(1, (int)2.5)
                        // = 2 projectiles. 2 is even, so flip is true and delayVector becomes
                        // -targetVector. positionCount = 15 - 1 + ceil(7.5) = 22, giving slots 7
                        // and 8, and spawnRange grows from 1.5 to 2.25.
                        delayProjCount = Mathf.Max(1, (int)(delayProjCount * 0.5f));
                        flip = delayProjCount % 2 == 0;
                        delayVector = (flip ? -1 : 1) * targetVector;
                        // Restarting the stopwatch sends the next calls back into the Running and
                        // Ready cases for the new wave; returning false keeps ExecuteSkill in its
                        // creation stage.
                        castStopwatchID = ChaosStopwatch.Begin(0, true, castTime / delayProjCount, delayProjCount, 0);
                        positionCount = totalPositionCount - (int)(delayProjCount * 0.5f) + (flip ? Mathf.CeilToInt(totalPositionCount * 0.5f) : 0);
                        spawnRange += 0.75f;
                        return false;
                    }
                    else
                    {
                        // All waves made; true lets ExecuteSkill start the hold stopwatch.
                        return true;
                    }
            }

            return true;
        }
    }

    /// <summary>
    /// Spread shot with the mage's fireball look and sounds; everything else comes from
    /// BaseSpreadShotState.
    /// </summary>
    public class MageSpreadShotState : BaseSpreadShotState
    {
        public MageSpreadShotState(string newName, FSM newFSM, Enemy newEnt, int newReq = 0, int newPriority = 0, float newMin = 0, float newMax = 0, float newCD = 0, bool newAuto = false) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) { }
        public override void ExtraCreateSettings(Projectile givenProj)
        {
            // Runs once per created projectile while it is still frozen; Renderer.material gives
            // this projectile its own material instance, so the palette change stays on this
            // projectile.
            givenProj.projectileSpriteRenderer.material.SetFloat("_PaletteIndex", 3f);
            givenProj.anim.Play("Spawn");
            SoundManager.PlayAudioWithDistance("MageFireballForm", parent.transform.position);
        }
        public override void ExtraFireSettings(Projectile givenProj)
        {
            // Called from FireProjectile after the collider and speed are restored, once per
            // released projectile.
            SoundManager.PlayAudioWithDistance("MageFireballRelease", parent.transform.position);
        }
    }

    /// <summary>
    /// Waiting state between attacks: holds still while a target is within attackRadius and
    /// switches to attackStateName once the cooldown stopwatch has elapsed.
    /// </summary>
    public class BaseAttackCheckState : State<Enemy>
    {
        public float attackCD;
        public int attackCDStopwatchID = 0;
        /// <summary>
        /// Set when an attack starts and consumed on the next OnEnter, so the cooldown is timed
        /// from the return to this state rather than from the start of the attack.
        /// </summary>
        public bool queueAttackCD = false;

        public float attackRadiusOffset = 0f;
        /// <summary>
        /// Name of the state to enter when the cooldown allows; it must match a registered state,
        /// and Mage replaces this default.
        /// </summary>
        public string attackStateName = "AttackExecute";

        public BaseAttackCheckState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
            attackCD = 4;
            queueAttackCD = false;
        }

        public override void OnEnter()
        {
            parent.anim.Play("Idle");
            parent.movement.EndMovement();

            if (queueAttackCD)
            {
                queueAttackCD = false;
                StartCooldownTimer();
            }
        }

        public override void Update()
        {
            // Order of checks: a lost target wins over everything, then extra skills, then range,
            // and only then the cooldown.
            if (parent.UpdateTargetInfo() == null)
            {
                fsm.ChangeState(fsm.defaultStateName);
                return;
            }

            // True means an extra skill took over this frame, so no range or cooldown check runs.
            if (parent.HandleExtraSkills(true, true, true))
            {
                return;
            }

            if (parent.closestTargetInfo.distance > parent.attackRadius)
            {
                fsm.ChangeState("Chase");
                return;
            }

            if (ChaosStopwatch.Check(attackCDStopwatchID))
            {
                queueAttackCD = true;
                fsm.ChangeState(attackStateName);
                return;
            }
        }

        public virtual void StartCooldownTimer()
        {
            // Mathf.Lerp clamps DifficultyValue to 0..1, so the default 4 s shrinks to 3 s at full
            // difficulty; at 0.5 it is 4 × 0.875 = 3.5 s.
            attackCDStopwatchID = ChaosStopwatch.Begin(attackCD * Mathf.Lerp(1f, 0.75f, parent.DifficultyValue), false);
        }
    }

    /// <summary>
    /// Generic fan-of-projectiles skill. ExecuteSkill runs it as stages guarded by
    /// attackInitalized, projectilesCreated and projectilesFired, repeated waveCount times.
    /// </summary>
    public class BaseSpreadShotState : SkillState
    {
        /// <summary>
        /// Projectiles created but not yet released; emptied when they are fired or when a new wave
        /// initializes.
        /// </summary>
        public List<Projectile> projectileList = new List<Projectile>();

        public GameObject projectilePrefab;
        public int projectileCount;
        public int waveCount;
        public int waveCountdown;
        public float waveTime;
        public int waveStopwatchID;

        /// <summary>
        /// -1 marks castTime and holdTime as unset; OnEnter replaces only negative values with
        /// windup-based defaults, so values set at construction are kept.
        /// </summary>
        public float castTime = -1;
        public int castStopwatchID;
        public float holdTime = -1;
        public int holdStopwatchID;

        /// <summary>
        /// Next slot index to fill, taken modulo totalPositionCount so it can start past the end
        /// and wrap.
        /// </summary>
        public int positionCount;
        public int totalPositionCount = 12;
        public float spawnRange;

        public bool attackInitalized;
        public bool projectilesCreated;
        public bool projectilesFired;
        public bool trackTarget = true;

        public bool loopingCastingAnim;

        /// <summary>
        /// Copied from each created projectile before it is zeroed; FireProjectile restores this
        /// single value on every projectile.
        /// </summary>
        public float originalMoveSpeed = -1;

        public BaseSpreadShotState(string newName, FSM newFSM, Enemy newEnt, int newReq = 0, int newPriority = 0, float newMin = 0, float newMax = 0, float newCD = 0, bool newAuto = false) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            projectilePrefab = EnemyFireball.Prefab;

            spawnRange = 1.5f;
            projectileCount = 1;
            waveCount = 1;
            waveTime = 0.2f;
        }

        public virtual bool TargetFound()
        {
            if (parent.UpdateTargetInfo() == null)
            {
                ExitTransition();
                return false;
            }

            // On success this also faces and animates the caster and refreshes targetVector, the
            // direction the spawn slots are measured from.
            parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections, false);
            parent.anim.Play(castingAnimName);

            targetVector = UpdateTargetVector(false, false);
            return true;
        }

        public override void OnEnter()
        {
            // Without a target, ExitTransition has already run inside TargetFound, so base.OnEnter
            // and the rest of the setup are skipped.
            if (!TargetFound())
            {
                return;
            }

            base.OnEnter();
            parent.movement.EndMovement();
            parent.anim.Play(castingAnimName, -1, 0);

            if (castTime < 0)
            {
                castTime = StdWindupTime;
            }

            if (holdTime < 0)
            {
                holdTime = StdWindupTime * 0.5f;
            }

            // Counts waves still to follow the first; the default waveCount of 1 gives 0.
            waveCountdown = waveCount - 1;
            // Cleared so the first ExecuteSkill call runs InitalizeAttack.
            attackInitalized = false;
        }

        public virtual void InitalizeAttack()
        {
            projectileList.Clear();

            projectilesCreated = false;
            projectilesFired = false;

            // Interval stopwatch: castTime is split into projectileCount steps, and each Ready
            // step creates one projectile in CreateAllProjectiles.
            castStopwatchID = ChaosStopwatch.Begin(0, true, castTime / projectileCount, projectileCount, 0);

            // Starts half the fan before slot 0 so the fan is centred on it: with 15 slots and 5
            // projectiles, positionCount is 13, giving slots 13, 14, 0, 1, 2.
            positionCount = totalPositionCount - (int)(projectileCount * 0.5f);
        }

        public override void ExecuteSkill()
        {
            if (!attackInitalized)
            {
                // With trackTarget, the aim is refreshed at the start of every wave, and losing
                // the target ends the skill.
                if (trackTarget && !TargetFound())
                {
                    base.ExecuteSkill();
                    return;
                }

                attackInitalized = true;
                InitalizeAttack();
            }

            if (!projectilesCreated)
            {
                // Holds the casting animation at its first frame on every creation frame.
                parent.anim.Play(castingAnimName, -1, 0f);
                if (CreateAllProjectiles())
                {
                    projectilesCreated = true;
                    holdStopwatchID = ChaosStopwatch.Begin(holdTime);
                }
                return;
            }

            if (!projectilesFired)
            {
                // During the hold, OnProjectileHold runs each frame; once the hold elapses, all
                // projectiles are released in one call.
                if (ChaosStopwatch.Check(holdStopwatchID))
                {
                    projectilesFired = true;
                    FireAllProjectiles();
                    if (!loopingCastingAnim)
                    {
                        // Normalized time 1 jumps a non-looping cast animation to its last frame
                        // on release.
                        parent.anim.Play(castingAnimName, -1, 1f);
                    }
                    waveStopwatchID = ChaosStopwatch.Begin(waveTime);
                }
                else
                {
                    OnProjectileHold();
                    return;
                }
            }

            // Run next waves
            if (waveCountdown > 0)
            {
                // Clearing attackInitalized sends the next call back to InitalizeAttack, which
                // clears the list and restarts the cast stopwatch for a new wave.
                if (ChaosStopwatch.Check(waveStopwatchID))
                {
                    waveCountdown--;
                    attackInitalized = false;
                }
                return;
            }

            // Reached only after every wave has fired.
            base.ExecuteSkill();
        }

        public override void ExitTransition()
        {
            // Mage registers Reposition, so its shot states leave through it; machines without
            // that state use the base transition.
            if (fsm.HasState("Reposition"))
            {
                fsm.ChangeState("Reposition");
            }
            else
            {
                base.ExitTransition();
            }

        }

        public override void OnExit()
        {
            base.OnExit();
            // Only unreleased projectiles are reset; after a release, FireAllProjectiles has
            // already emptied the list.
            if (!projectilesFired)
            {
                foreach (Projectile p in projectileList)
                {
                    if (p != null)
                    {
                        p.ResetProjectile();
                    }
                }
            }
        }

        public virtual void OnProjectileHold()
        {
            // Runs every hold frame, so RefreshFlightTime(false) is applied to each held
            // projectile repeatedly until release.
            RefreshAllProjectiles();

            if (!loopingCastingAnim)
            {
                parent.anim.Play(castingAnimName, -1, 0f);
            }
        }

        public virtual void RefreshAllProjectiles()
        {
            foreach (Projectile p in projectileList)
            {
                if (p != null)
                {
                    p.RefreshFlightTime(false);
                }
            }
        }

        public virtual bool CreateAllProjectiles()
        {
            switch (ChaosStopwatch.CheckInterval(castStopwatchID))
            {
                case StopwatchState.Running:
                    return false;

                case StopwatchState.Ready:
                    projectileList.Add(CreateProjectile(Globals.GetRotatedCircleVector(totalPositionCount, positionCount % totalPositionCount, targetVector)));
                    positionCount++;
                    return false;

                case StopwatchState.Done:
                    return true;
            }

            return true;
        }

        public virtual Projectile CreateProjectile(Vector2 givenVector)
        {
            // Placed at the hurt box position offset by givenVector × spawnRange, and rotated to
            // face givenVector.
            Projectile proj = ChaosInst<Projectile>(projectilePrefab, (Vector2)parent.hurtBoxTransform.position + givenVector * spawnRange, Globals.GetRotationQuaternion(givenVector));

            proj.parentObject = parent.gameObject;
            proj.parentEntity = parent;

            proj.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            proj.attackBox.knockbackOverwriteVector = givenVector;

            // With the collider off and speed zero, the projectile stays harmless and still until
            // FireProjectile turns both back on.
            proj.attackBox.collider.enabled = false;

            proj.moveVector = givenVector;
            originalMoveSpeed = proj.moveSpeed;
            proj.moveSpeed = 0;

            ExtraCreateSettings(proj);
            proj.Show();
            return proj;
        }

        public virtual void FireAllProjectiles()
        {
            foreach (Projectile p in projectileList)
            {
                if (p != null)
                {
                    FireProjectile(p);
                }
            }

            // Cleared so OnExit won't reset projectiles that were already fired.
            projectileList.Clear();
        }

        public virtual void FireProjectile(Projectile givenProj)
        {
            if (givenProj == null)
            {
                return;
            }

            givenProj.attackBox.collider.enabled = true;
            givenProj.moveSpeed = originalMoveSpeed;
            ExtraFireSettings(givenProj);
        }

        /// <summary>
        /// Empty hooks for subclasses; MageSpreadShotState uses them for palette, animation and
        /// sounds.
        /// </summary>
        public virtual void ExtraCreateSettings(Projectile givenProj)
        {

        }

        public virtual void ExtraFireSettings(Projectile givenProj)
        {

        }
    }
}
