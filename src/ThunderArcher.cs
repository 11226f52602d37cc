/*
 * Builds a ranged enemy with three attacks: a spear that is held and then released, a rapid spread
 * of shock darts after a lightning warning line, and two thunder anchors thrown to either side of
 * the aim and linked to each other. It can also dash away from its target. A pooled
 * lightning-field effect, tracked in currentLF, follows the hurt box during the anchor windup and
 * is stopped when the anchors are thrown or the state exits.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ThunderArcher : Archer
{
    /// <summary>
    /// At most one lightning field is active; null means none is playing.
    /// </summary>
    private ParticleEffect currentLF;
    /// <summary>
    /// Override reused for every field this archer starts, with its radius rewritten before each
    /// start.
    /// </summary>
    private ParticleSystemOverride lfOverride = new ParticleSystemOverride();

    //==============================
    // Main Methods
    //==============================

    public override void InitFSM()
    {
        //creates the fsm
        fsm = new FSM();
        fsm.defaultStateName = "Idle";

        //adds the states        
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));

        // The dash moves away from the target, can cross pits and has a random offset of 1.
        fsm.AddState(new DashState("Dash", fsm, this, 1, 10, 0, 5, 3, true)
        {
            dashAway = true,
            dashOverPits = true,
            randomOffSet = 1,
            castingAnimName = "Dash",
        });

        // The basic-attack skill ID is set on the archer before the Attack state is created.
        attackSkillID = "ThunderArcherShockArrow";
        fsm.AddState(new ThunderArcherShockArrowState("Attack", fsm, this));

        fsm.AddState(new ThunderArcherThunderSpreadState("ThunderArcherThunderSpread", fsm, this, 1, 5, 0, attackRadius, 7.5f));

        fsm.AddState(new ThunderArcherThunderAnchorState("ThunderArcherThunderAnchor", fsm, this, 2, 5, 0, attackRadius, 8f));

        fsm.ChangeState(fsm.defaultStateName);
    }

    /// <summary>
    /// A true status with a null transform does nothing. While a field is already active, further
    /// start calls are ignored, so the first call's radius and count stay in effect. A false status
    /// stops the field and clears the reference, which allows a new field to start later.
    /// </summary>
    private void SetLFStatus(bool givenStatus, Transform givenTrans = null, float givenRadius = 1, float givenCount = 1)
    {
        if (givenStatus)
        {
            if(givenTrans == null)
            {
                return;
            }

            if(currentLF == null)
            {
                lfOverride.radius = givenRadius;
                lfOverride.simulationSpace = ParticleSystemSimulationSpace.Local;

                currentLF = PoolManager.GetPoolItem<ParticleEffect>("LightningField");
                currentLF.Play(givenCount, givenTrans.position, lfOverride, followTransform: givenTrans);
            }
        }

        else
        {
            if(currentLF != null)
            {
                currentLF.Stop();
                currentLF = null;
            }
        }
    }

    //==============================
    // Inner Classes
    //==============================

    public class ThunderArcherShockArrowState : ArcherAttackSkillState
    {
        //Vectors
        private static Vector3 altScale = new Vector3(.8f, .8f, 1);

        public ThunderArcher parent;

        public ThunderArcherShockArrowState(string newName, FSM newFSM, ThunderArcher newEnt) : base(newName, newFSM, newEnt, 0, 0, 0, 0, 0, false)
        {
            parent = newEnt;
        }

        public override void SetVars()
        {
            projectilePrefab = ShockSpear.Prefab;
            attackRangeModifier = 2.5f;
            targetLineRange = 16f;
        }

        /// <summary>
        /// The base creates currentProjectile. This override then sets a short, fast flight and
        /// makes the spear disable itself on hit.
        /// </summary>
        public override Projectile CreateProjectile()
        {
            base.CreateProjectile();

            currentProjectile.transform.localScale = altScale;

            currentProjectile.flyTime = 0.25f;
            currentProjectile.moveSpeed = 64f;
            currentProjectile.disableOnHit = true;

            return currentProjectile;
        }

        /// <summary>
        /// Called while the spear is held. It refreshes the flight time and keeps the spear a
        /// quarter unit behind the arrow spawn along the aim, rotated to face it.
        /// </summary>
        public override void HoldProjectile()
        {
            if (currentProjectile == null)
            {
                return;
            }

            currentProjectile.RefreshFlightTime(false);

            currentProjectile.transform.position = parent.arrowSpawn.position - aimVector * .25f;
            currentProjectile.transform.localEulerAngles = Globals.GetRotationVector(aimVector);
        }

        /// <summary>
        /// On release the spear cannot ricochet, switches to its Flying mode, and a sound plus a
        /// small lightning burst play at the release point.
        /// </summary>
        public override void SetReleaseVars()
        {
            if (currentProjectile == null)
            {
                return;
            }

            currentProjectile.ricochet = false;

            (currentProjectile as ShockSpear).SetMode("Flying");
            SoundManager.PlayWithDistAndSPR("BallLightningEnd", currentProjectile.transform.position, 1.2f);

            ParticleEffect heRef = PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect");
            heRef.Emit(particleCount: 5, position: currentProjectile.transform.position, overrides: LightningAuraEffect.SmallMedAuraOverride, followTransform: null);
        }
    }

    public class ThunderArcherThunderAnchorState : SkillState
    {
        private Vector2 currentPosition;

        private Vector2 perpendVec;

        private ThunderAnchor currentTA;
        private ThunderAnchor leftTA;
        private ThunderAnchor rightTA;

        private ThunderArcher parent;

        public ThunderArcherThunderAnchorState(string newName, FSM newFSM, ThunderArcher newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();
            parent.anim.Play("Throw", -1, 0f);

            // The windup starts alongside a small lightning field (radius 0.25, count 20) attached
            // to the hurt box.
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);

            parent.SetLFStatus(true, parent.hurtBoxTransform, 0.25f, 20);
        }

        /// <summary>
        /// Restarting Throw from time 0 on every windup update holds the first frame until the
        /// skill fires.
        /// </summary>
        public override void WindupUpdate()
        {
            parent.anim.Play("Throw", -1, 0f);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            // Jumping to the midpoint of Throw makes the release visible immediately.
            parent.anim.Play("Throw", -1, 0.5f);

            parent.SetLFStatus(false);

            currentPosition = parent.transform.position;

            // The anchors fly along normalize(targetVector ± 0.8 * perpendicular). If both vectors
            // are unit length, each anchor sits about 38.7 degrees off the aim line.
            perpendVec = Globals.GetPerpendicular(targetVector) * 0.8f;

            leftTA = CreateThunderAnchor(currentPosition, (targetVector + perpendVec).normalized);
            rightTA = CreateThunderAnchor(currentPosition, (targetVector - perpendVec).normalized);

            // Each anchor is linked to the other's stream transform and to the archer's health,
            // with different burst settings on each side.
            leftTA.SetParentInfo(rightTA.streamTrans, parent.health);
            leftTA.SetBurstInfo(3, 0.5f, false);

            rightTA.SetParentInfo(leftTA.streamTrans, parent.health);
            rightTA.SetBurstInfo(2, 0.5f, true);

            SoundManager.PlayWithDistAndSPR("StandardThrow", currentPosition);
        }

        /// <summary>
        /// Also stops the lightning field when the state is left before ExecuteSkill runs.
        /// </summary>
        public override void OnExit()
        {
            base.OnExit();

            parent.SetLFStatus(false);
        }

        private ThunderAnchor CreateThunderAnchor(Vector2 givenPosition, Vector2 givenVector)
        {
            // Spawns the anchor a quarter unit out along its direction, with a 4 s lifetime, and
            // throws it over 0.4 s to a point 4 * 0.9375 = 3.75 units from the start.
            currentTA = this.ChaosInst<ThunderAnchor>(ThunderAnchor.Prefab, givenPosition + (givenVector * .25f));
            currentTA.lifeTime = 4;
            currentTA.SetSkillInfo(parent.skillCategory, skillID);
            currentTA.positionOffset = -givenVector * 0.75f;
            currentTA.baseFlightTime = 0.4f;
            currentTA.ThrowToTargetVector(givenPosition + (givenVector * 4 * 0.9375f));

            return currentTA;
        }
    }

    public class ThunderArcherThunderSpreadState : SkillState
    {
        private ShockDart currentSD;

        private int atkStopwatchID;
        private int atkCounter;
        /// <summary>
        /// atkCounter indexes atkList, which holds atkCount entries, so the stopwatch count passed
        /// in OnEnter must not exceed that length.
        /// </summary>
        private int atkCount = 5;

        private Vector2 currentVec;
        private Vector2 leftVec;
        private Vector2 rightVec;
        private List<Vector2> atkList = new List<Vector2>();

        private ThunderArcher parent;

        public ThunderArcherThunderSpreadState(string newName, FSM newFSM, ThunderArcher newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.anim.Play("Slide", -1, 1f);
            parent.movement.EndMovement();

            // Windup is 25 percent longer than standard. The warning line lasts three quarters of
            // it.
            windupTime = StdWindupTime * 1.25f;
            windupStopwatchID = ChaosStopwatch.Begin(windupTime);

            // currentVec first holds 0.2 of the perpendicular to build the two edges of the
            // spread, then is reused as the hurt box position for the warning line.
            currentVec = Globals.GetPerpendicular(targetVector) * 0.2f;
            leftVec = targetVector + currentVec;
            rightVec = targetVector - currentVec;

            currentVec = parent.hurtBoxTransform.position;

            CreateLightWarning(currentVec, currentVec + (targetVector * 10));

            // The first dart flies straight at the target. Each of the other four gets a random
            // direction between the left and right edges, normalized.
            atkList.Clear();
            atkList.Add(targetVector);
            for (int i = 1; i < atkCount; i++)
            {
                atkList.Add(Vector2.Lerp(leftVec, rightVec, UnityEngine.Random.value).normalized);
            }

            // After the windup, the stopwatch becomes Ready every 0.125 s for atkCount shots and
            // then reports Done.
            atkStopwatchID = ChaosStopwatch.Begin(windupTime, true, 0.125f, atkCount);
            atkCounter = 0;
        }

        public override void ExecuteSkill()
        {
            switch (ChaosStopwatch.CheckInterval(atkStopwatchID))
            {
                case StopwatchState.Ready:
                    CreateShockArrow(atkList[atkCounter]);
                    CameraController.ShakeCamera(0.15f);
                    atkCounter++;

                    break;

                case StopwatchState.Done:
                    base.ExecuteSkill();

                    break;
            }
        }

        private void CreateLightWarning(Vector2 givenStart, Vector2 givenEnd)
        {
            this.ChaosInst<LightningWarning>(LightningWarning.Prefab, givenStart).Init(givenStart, givenEnd, windupTime * 0.75f);
            SoundManager.PlayWithDistAndSPR("StaticCrackle", givenStart);
        }

        /// <summary>
        /// The dart starts at the hurt box, rotated toward the given vector, and knockback is
        /// forced along the same vector.
        /// </summary>
        private void CreateShockArrow(Vector3 givenVector)
        {
            currentSD = Projectile.CreateProjectile(
                parent,
                ShockDart.Prefab,
                parent.hurtBoxTransform.position,
                Globals.GetRotationQuaternion(givenVector)
                ) as ShockDart;

            currentSD.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentSD.attackBox.knockbackOverwriteVector = givenVector;

            currentSD.moveVector = givenVector;

            parent.anim.Play("AttackRelease", -1, 0);

            // The z angle is negated when the archer faces left and then offset by 90 before being
            // applied to the bow arm.
            givenVector = Globals.GetRotationVector(givenVector);

            if (!parent.isFacingRight)
            {
                givenVector.z *= -1;
            }

            givenVector.z += 90;
            parent.bowArm.localEulerAngles = givenVector;
        }
    }
}
