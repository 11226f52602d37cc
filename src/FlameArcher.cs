/*
 * Builds the state machine for a fire-based archer enemy and defines its three attack states.
 * InitFSM registers the shared movement, reaction and dash states, then the fire-arrow attack and
 * two ranged skills, and enters "Idle" last. The fire-arrow state creates three arrows at once and
 * re-places them around the arrow spawn point on every hold update while aiming. It then launches
 * all three along one aim vector, and destroys them on exit if projectileReleased is still false.
 * The boomerang and thrown-flame states follow the same sequence: stop movement, play a windup
 * animation timed by a stopwatch, then spawn and configure one projectile on execute.
 */
using UnityEngine;

public class FlameArcher : Archer
{
    public override void InitFSM()
    {
        fsm = new FSM();
        fsm.defaultStateName = "Idle";
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new EnemyDeadState("Dead", fsm, this));
        fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        fsm.AddState(new DashState("Dash", fsm, this, 0, 10, 0f, 5f, 3f, true) { dashAway = true, dashOverPits = true, randomOffSet = 1f, castingAnimName = "Dash" });
        // This is assigned before the "Attack" state below is constructed, so anything that reads
        // it during that construction sees this ID.
        attackSkillID = "FlameArcherFireArrow";
        fsm.AddState(new FlameArcherFireArrowState("Attack", fsm, this));
        // attackRadius + 2f is evaluated once here, so a later change to attackRadius does not
        // move this skill's range bound.
        fsm.AddState(new FlameArcherThrowFlameState("FlameArcherThrowFlame", fsm, this, 1, 5, 0f, attackRadius + 2f, 7f));
        fsm.AddState(new FlameArcherFireBoomerangState("FlameArcherFireBoomerang", fsm, this, 2, 7, 0f, attackRadius, 8f));
        // This runs only after every state is added, because the default name must match a
        // registered state.
        fsm.ChangeState(fsm.defaultStateName, false);
    }

    #region States
    public class FlameArcherFireArrowState : ArcherAttackSkillState
    {
        #region Variables
        private FireArrow currentFA;
        private Vector2 currentPosition;
        private Vector3 currentRotation;
        /// <summary>
        /// Each loop indexes fireArrowArray from 0 to projectileCount - 1. A value above the array
        /// length of 3 would throw, and the switch statements only place indexes 0 to 2.
        /// </summary>
        private int projectileCount = 3;
        private float offsetRange = 0.25f;
        private FireArrow[] fireArrowArray = new FireArrow[3];
        /// <summary>
        /// This is typed as FlameArcher rather than the base entity so that arrowSpawn can be
        /// reached.
        /// </summary>
        public FlameArcher parent;
        #endregion

        public FlameArcherFireArrowState(string newName, FSM newFSM, FlameArcher newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void SetVars()
        {
            projectilePrefab = FireArrow.Prefab;
            attackRangeModifier = 2.5f;
            targetLineRange = 16f;
        }

        public override void OnExit()
        {
            currentProjectile = null;

            base.OnExit();

            // If the arrows were never released, every held arrow is destroyed so none stays
            // hovering at the spawn point. Empty slots are skipped.
            if (!projectileReleased)
            {
                for (int i = 0; i < projectileCount; i++)
                {
                    if (fireArrowArray[i] != null)
                    {
                        Destroy(fireArrowArray[i].gameObject);
                    }
                }
            }
        }

        public override void HoldProjectile()
        {
            // The position and rotation are re-read on each call, so the held arrows follow the
            // archer's spawn point and current aim. With offsetRange 0.25, arrow 0 sits 0.25 ahead
            // along the aim and arrows 1 and 2 sit 0.25 to either side of it.
            currentPosition = parent.arrowSpawn.position;
            currentRotation = Globals.GetRotationVector(aimVector);

            for (int i = 0; i < projectileCount; i++)
            {
                currentFA = fireArrowArray[i];

                if (currentFA == null)
                {
                    continue;
                }

                currentFA.RefreshFlightTime();

                currentFA.transform.localEulerAngles = currentRotation;

                switch (i)
                {
                    case 0:
                        currentFA.transform.position = currentPosition + (Vector2)aimVector * offsetRange;
                        break;
                    case 1:
                        currentFA.transform.position = currentPosition + Globals.GetPerpendicular(aimVector, true) * offsetRange;
                        break;
                    case 2:
                        currentFA.transform.position = currentPosition + Globals.GetPerpendicular(aimVector, false) * offsetRange;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// All three slots are filled through the base creation path, so each arrow comes from the
        /// FireArrow prefab set in SetVars. Only the first arrow is returned and stored as
        /// currentProjectile, so the base state tracks one arrow while this class tracks all three.
        /// </summary>
        public override Projectile CreateProjectile()
        {
            SoundManager.PlayAudioWithDistance("FireArrowStart", parent.arrowSpawn.position, null, 24f, -1f, SoundManager.StandardPitchRange);

            for (int i = 0; i < projectileCount; i++)
            {
                fireArrowArray[i] = (FireArrow)base.CreateProjectile();
            }

            currentProjectile = fireArrowArray[0];

            return currentProjectile;
        }

        public override void ReleaseProjectile()
        {
            // This is set first so that OnExit, which may follow, no longer destroys the arrows
            // being launched.
            projectileReleased = true;

            SoundManager.PlayAudioWithDistance("ArcherAttackRelease", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
            SoundManager.PlayAudioWithDistance("IgnitionOrbForm", parent.arrowSpawn.position, null, 24f, -1f, SoundManager.StandardPitchRange);
            if (shootAudioID != string.Empty)
            {
                SoundManager.PlayAudioWithDistance(shootAudioID, parent.transform.position);
            }

            for (int i = 0; i < projectileCount; i++)
            {
                currentFA = fireArrowArray[i];

                if (currentFA == null)
                {
                    continue;
                }

                // Every arrow receives the same aimVector for both movement and knockback, so the
                // three fly parallel rather than fanning out.
                currentFA.moveVector = aimVector;
                currentFA.attackBox.knockbackOverwriteVector = aimVector;
                currentFA.attackBox.gameObject.SetActive(true);
                currentFA.wallCollider.gameObject.SetActive(true);
                currentPosition = parent.arrowSpawn.position;

                // Arrow 0 keeps its held spot 0.25 ahead. Arrows 1 and 2 jump to twice the side
                // offset. For a spawn point at (0,0) they land 0.5 to each side, which puts 1.0
                // between the outer arrows.
                switch (i)
                {
                    case 1:
                        currentFA.transform.position = currentPosition + Globals.GetPerpendicular(aimVector, true) * offsetRange * 2;
                        break;
                    case 2:
                        currentFA.transform.position = currentPosition + Globals.GetPerpendicular(aimVector, false) * offsetRange * 2;
                        break;
                    default:
                        break;
                }
            }
        }
    }

    public class FlameArcherFireBoomerangState : SkillState
    {
        public FlameArcher parent;
        private Vector2 targetLocation;

        public FlameArcherFireBoomerangState(string newName, FSM newFSM, FlameArcher newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();
            parent.anim.Play("Backhand");

            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("Backhand");
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            DeactivatePowerUpEffect();
            // Layer -1 with normalized time 0.5 restarts the backhand clip halfway through, at the
            // moment of the throw.
            parent.anim.Play("Backhand", -1, 0.5f);
            SoundManager.PlayAudioWithDistance("StandardThrow", parent.transform.position);

            FireBoomerang boomerang = this.ChaosInst<FireBoomerang>(FireBoomerang.Prefab, parent.hurtBoxTransform.position);
            boomerang.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            boomerang.parentObject = parent.gameObject;
            boomerang.parentTrans = parent.hurtBoxTransform;
            // The boomerang starts moving perpendicular to targetVector, sideways from the target
            // direction, not straight at it.
            boomerang.moveVector = Globals.GetPerpendicular(targetVector, false);

            // targetLocation is set only when a closest target with a hurtbox exists. Otherwise it
            // keeps whatever value the spawned boomerang already had.
            if (parent.closestTargetInfo != null && parent.closestTargetInfo.hurtBoxTransform != null)
            {
                boomerang.targetLocation = parent.closestTargetInfo.hurtBoxTransform.position;
            }
        }
    }

    public class FlameArcherThrowFlameState : SkillState
    {
        public FlameArcher parent;
        private ThrownFireTrail currentFT;
        private Vector2 targetPosition;

        public FlameArcherThrowFlameState(string newName, FSM newFSM, FlameArcher newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();
            parent.anim.Play("Throw");

            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);

            // The aim point is fixed on entry, so target movement during the windup is ignored. It
            // is one targetVector short of the closest target: a target at (10,0) with
            // targetVector (1,0) gives (9,0). With no target, it is measured from the archer's own
            // position.
            targetPosition = (parent.closestTargetInfo == null ? parent.transform.position : parent.closestTargetInfo.position) - (Vector3)targetVector;
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("Throw");
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            DeactivatePowerUpEffect();
            parent.anim.Play("Throw", -1, 0.5f);
            SoundManager.PlayAudioWithDistance("StandardThrow", parent.transform.position);

            currentFT = this.ChaosInst<ThrownFireTrail>(ThrownFireTrail.Prefab, parent.transform.position);
            currentFT.targetPosition = targetPosition;
            currentFT.moveSpeed = 16f;
            // The flight time scales with the standard windup, at 2.5 windups.
            currentFT.baseFlightTime = StdWindupTime * 2.5f;
            currentFT.throwHeight = 3f;
            // Initialize is called after all the fields above are set, so it sees the configured
            // target, speed, flight time and height.
            currentFT.Initialize(parent.skillCategory, skillID, targetVector, parent.facingDirection);
        }
    }
    #endregion
}
