/*
 * Builds a frost archer enemy whose state machine combines generic movement, hurt, fall and death
 * states with a retreating dash and three attacks. The basic attack spawns a row of ice shards on
 * the bow one at a time during the windup and holds them in place while aiming. It then fires them
 * one by one along the aim vector. The ice-trap skill throws a spread of traps ahead of the
 * archer, and the arrow-shower skill drops a timed series of arrows near the closest target. The
 * basic attack and the arrow shower drive their phases from stopwatch ids started on entry and
 * polled in Update.
 */
using System.Collections.Generic;
using UnityEngine;
using Chaos.AnimatorExtensions;
using Chaos.VectorExtensions;

public class FrostArcher : Archer
{
    #region Initialisers and Destructors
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
        fsm.AddState(new DashState("Dash", fsm, this, 1, 10, 0, 5, 3, true) { dashAway = true, dashOverPits = true, randomOffSet = 1f, castingAnimName = "Dash" });

        // attackSkillID is set before the attack state is built. The arrow shower reaches two
        // units past attackRadius with a 7 s cooldown, and the ice trap reaches attackRadius with
        // an 8 s cooldown.
        attackSkillID = "FrostArcherAttack";
        fsm.AddState(new FrostArcherAttackState("Attack", fsm, this));
        fsm.AddState(new FrostArcherArrowShowerState("FrostArcherArrowShower", fsm, this, 1, 5, 0, attackRadius + 2, 7));
        fsm.AddState(new FrostArcherIceTrapState("FrostArcherIceTrap", fsm, this, 2, 7, 0, attackRadius, 8));

        fsm.ChangeState(fsm.defaultStateName);
    }
    #endregion

    #region Action-Specific
    public class FrostArcherAttackState : ArcherAttackSkillState
    {
        private IceShard currentIS;
        /// <summary>
        /// A typed FrostArcher reference, giving access to arrowSpawn, targetLine and the other
        /// archer members used below.
        /// </summary>
        public FrostArcher parent;
        /// <summary>
        /// Maps each shard's local offset to its transform so HoldProjectile can put every shard
        /// back at its slot.
        /// </summary>
        private Dictionary<Vector3, Transform> projectilePositionDict = new Dictionary<Vector3, Transform>();
        /// <summary>
        /// Shards waiting to be fired, in creation order; releases take from the end.
        /// </summary>
        private List<IceShard> projectileList = new List<IceShard>();

        private int projectileCounter;
        private int projectileSpawnStopwatchID;
        private int projectileReleaseStopwatchID;

        public int projectileCount = 5;
        public float projectileReleaseDelay = 0.2f;

        public FrostArcherAttackState(string newName, FSM newFSM, FrostArcher newEnt) : base(newName, newFSM, newEnt, 0, 0, 0, 0, 0, false)
        {
            parent = newEnt;
        }

        public override void SetVars()
        {
            projectilePrefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/IceArrow.prefab");
        }

        public IceShard CreateIceShard()
        {
            currentIS = base.CreateProjectile() as IceShard;
            currentIS.projectileLight.SetActive(false);
            currentIS.transform.SetParent(parent.arrowSpawn);
            // Offsets run along arrowSpawn's local x. With projectileCount 5, counters 0 to 4 give
            // 0.5, 0.25, 0, -0.25 and -0.5, so no key repeats within one attack.
            currentIS.transform.localPosition = Vector3.right * (projectileCount - projectileCounter - 3) * .25f;
            projectilePositionDict[currentIS.transform.localPosition] = currentIS.transform;

            currentIS.attackWhileSpinning = false;
            currentIS.flashDuration = 0f;
            currentIS.Show();
            currentIS.playFormSound = false;

            return currentIS;
        }

        public override void HoldProjectile()
        {
            // The aiming line follows the first shard still waiting; if that entry is null the
            // line is left where it was.
            if (projectileList.Count > 0 && projectileList[0] != null)
            {
                parent.targetLine.transform.position = projectileList[0].transform.position;
            }

            // Each surviving shard is reset to its stored offset on every call, keeping the row
            // fixed relative to arrowSpawn.
            foreach (KeyValuePair<Vector3, Transform> item in projectilePositionDict)
            {
                if (item.Value != null)
                {
                    item.Value.localPosition = item.Key;
                }
            }

            foreach (IceShard item in projectileList)
            {
                if (item != null)
                {
                    item.RefreshFlightTime();
                }
            }
        }

        public override void ReleaseProjectile()
        {
            // Taking the last entry fires shards in reverse creation order, so with five shards
            // the one at -0.5 leaves first.
            currentIS = projectileList[projectileList.Count - 1];
            if (currentIS == null)
            {
                // A null entry is dropped without firing, so that release tick produces no shot.
                projectileList.RemoveAt(projectileList.Count - 1);
                return;
            }

            projectileList.Remove(currentIS);

            // The shard is detached from the bow and its scale reset before it is pointed and
            // launched along aimVector. The same vector also becomes its knockback direction.
            currentIS.transform.SetParent(null);
            currentIS.transform.localScale = Vector3.one;
            currentIS.PointIceShard(aimVector, true);
            currentIS.ReleaseIceShard(aimVector);
            currentIS.attackBox.knockbackOverwriteVector = aimVector;

            currentIS.moveSpeed = 40f;
            currentIS.flyTime = 0.4f;
            currentIS.InitTimers();

            SoundManager.PlayAudioWithDistance("FrostArcherIceArrow", parent.transform.position);
        }

        public override void OnEnter()
        {
            base.OnEnter();

            projectileCounter = 0;
            // Worked example: if StdWindupTime is 1, chargeTime is 0.875 s and five shards spawn
            // 0.175 s apart.
            chargeTime = 0.125f + (StdWindupTime * 0.75f);
            projectileSpawnStopwatchID = ChaosStopwatch.Begin(0f, true, chargeTime / projectileCount, projectileCount, 0);
        }

        public override void Update()
        {
            if (!projectileCreated)
            {
                parent.UpdateTargetInfo(parent.attackRadius * attackRangeModifier, false);
                if (parent.closestTargetInfo == null)
                {
                    //Cancel the attack as there's no targets
                    ExitTransition();
                    return;
                }
                else { AimTowardsTarget(); }

                // The windup clip is scrubbed by spawn progress. The float cast avoids integer
                // division and gives 0, 0.2, 0.4 and so on with five shards.
                parent.anim.Play("AttackWindup", -1, projectileCounter / (float)projectileCount);

                // When another skill takes over, this frame's spawn check is skipped.
                if (parent.HandleExtraSkills())
                {
                    return;
                }

                switch (ChaosStopwatch.CheckInterval(projectileSpawnStopwatchID, true))
                {
                    case StopwatchState.Running:
                        break;
                    case StopwatchState.Ready:
                        // Each Ready tick creates one shard and advances the counter that fixes
                        // the next shard's offset.
                        projectileList.Add(CreateIceShard());
                        projectileCounter++;
                        break;
                    case StopwatchState.Done:
                        projectileCreated = true;
                        chargeDelayStopwatchID = ChaosStopwatch.Begin(chargeDelay);
                        // The release stopwatch starts at chargeDelay plus one release delay, so
                        // the first shot follows the charge delay. It then ticks once per shard.
                        projectileReleaseStopwatchID = ChaosStopwatch.Begin(chargeDelay + projectileReleaseDelay, true, projectileReleaseDelay, projectileCount, 0);
                        break;
                    default:
                        break;
                }

                if (!drawSoundPlayed && ChaosStopwatch.GetTimePercentage(chargeStopwatchID) > 0.25f)
                {
                    drawSoundPlayed = true;
                    SoundManager.PlayAudioWithDistance("ArcherAttackWindup", parent.transform.position);
                }
            }
            else if (!projectileReleased)
            {
                // Until the charge delay finishes, the archer keeps aiming and nothing is
                // released.
                if (!ChaosStopwatch.Check(chargeDelayStopwatchID))
                {
                    AimTowardsTarget();
                    return;
                }

                switch (ChaosStopwatch.CheckInterval(projectileReleaseStopwatchID, true))
                {
                    case StopwatchState.Running:
                        break;
                    case StopwatchState.Ready:
                        // Each release tick hides the target line and replays the release clip
                        // from 0.4 before firing one shard.
                        parent.targetLine.IsVisible(false);
                        //Release projectile
                        parent.anim.Play("AttackRelease", -1, 0.4f);
                        ReleaseProjectile();
                        break;
                    case StopwatchState.Done:
                        projectileReleased = true;
                        // The attack delay starts only after every release tick has passed; later
                        // Updates go to HandleAttackExit.
                        attackDelayStopwatchID = ChaosStopwatch.Begin(attackDelay);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                HandleAttackExit();
            }
        }

        public override void OnExit()
        {
            currentProjectile = null;
            base.OnExit();
            // If the state is left before the last release tick, the shards still held are
            // unparented and destroyed, with an icicle-break effect at the bow. Shards already
            // fired are no longer in the list.
            if (!projectileReleased)
            {
                PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(5, parent.arrowSpawn.position);
                for (int i = 0; i < projectileList.Count; i++)
                {
                    currentIS = projectileList[i];
                    if (currentIS != null)
                    {
                        currentIS.transform.SetParent(null);
                        GameObject.Destroy(currentIS.gameObject);
                    }
                }
            }
            // Both collections are cleared on every exit, so the next attack starts with an empty
            // row.
            projectileList.Clear();
            projectilePositionDict.Clear();
        }
    }

    public class FrostArcherIceTrapState : Enemy.SkillState
    {
        private float trapThrowHeight;
        private float trapThrowTime;

        private IceTrap currentIT;

        private Vector2 currentPosition;
        private Vector2 throwPosition;

        public int trapCount = 3;
        public float castRange = 3;
        public float duration = 3;
        public float armTime = 1;
        public float trapThrowSpeed = 5;

        public FrostArcherIceTrapState(string newName, FSM newFSM, Enemy newEnt, int newReq,
            int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt,
            newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            requireLineOfSight = false;
            useTargetHurtBox = false;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();
            parent.anim.Play("Throw", -1, 0f);
            // During the windup the throw clip is held at its first frame; ExecuteSkill then jumps
            // it to the midpoint.
            windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);
        }

        public override void WindupUpdate()
        {
            parent.anim.Play("Throw", -1, 0f);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();
            DeactivatePowerUpEffect();
            parent.anim.Play("Throw", -1, .5f);

            currentPosition = parent.transform.position;

            trapThrowTime = StdWindupTime * 1.5f;
            // Throw height grows with difficulty, for example 2.125 at a value of 0.5. Throw time
            // is 1.5 times the standard windup.
            trapThrowHeight = Mathf.Lerp(1.75f, 2.5f, currentDiffValue);

            for (int i = 0; i < trapCount; i++)
            {
                currentIT = this.ChaosInst<IceTrap>(IceTrap.Prefab);
                currentIT.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
                currentIT.armTime = armTime;
                currentIT.duration = duration;
                currentIT.attackAllies = true;

                currentIT.throwScript.throwHeight = trapThrowHeight;
                currentIT.throwScript.moveSpeed = trapThrowSpeed;
                currentIT.throwScript.baseFlightTime = trapThrowTime;
                currentIT.throwScript.layerMask = ChaosCollisions.layerAll;

                // Trap 0 goes along targetVector scaled by castRange, without normalizing. Traps 1
                // and 2 add the perpendicular from Globals.GetPerpendicular in its two flag
                // settings and normalize, so they land castRange away at angles off the aim. Any
                // index past 2 takes the default path and lands on the straight line.
                switch (i)
                {
                    case 1:
                        throwPosition = currentPosition + (castRange * (targetVector + Globals.GetPerpendicular(targetVector)).normalized);
                        break;
                    case 2:
                        throwPosition = currentPosition + (castRange * (targetVector + Globals.GetPerpendicular(targetVector, false)).normalized);
                        break;
                    default:
                        throwPosition = currentPosition + (castRange * targetVector);
                        break;
                }
                currentIT.throwScript.ThrowToTargetVector(throwPosition);
            }
        }
    }

    public class FrostArcherArrowShowerState : Enemy.SkillState
    {
        private int arrowCount = 5;
        private int arrowStopwatchID;

        private float arrowInterval = 0.2f;
        private float arrowFallTime;
        private float randomOffset = 0.75f;

        private bool arrowsFired = false;

        private static GameObject iceArrowMedPrefab;
        private ArrowShower currentAS;

        public FrostArcher parent;

        public FrostArcherArrowShowerState(string newName, FSM newFSM, FrostArcher newEnt, int newReq,
            int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt,
            newReq, newPriority, newMin, newMax, newCD, newAuto)
        {
            parent = newEnt;

            requireLineOfSight = false;

            // The prefab goes into a static field, so every new instance reloads it and all
            // instances share the latest result.
            iceArrowMedPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/IceArrowMed.prefab");
        }

        public override void OnEnter()
        {
            base.OnEnter();

            parent.movement.EndMovement();
            parent.anim.Play("ArrowShowerWindup");

            Vector3 val = Globals.GetRotationVector(Vector2.up);
            // The arm's z angle is mirrored when facing left, then turned a further 90 degrees.
            if (!parent.isFacingRight) { val.z *= -1; }
            val.z += 90;
            parent.bowArm.localEulerAngles = val;

            arrowFallTime = StdWindupTime * 1.5f;

            // Started with arrowInterval and arrowCount, so by default the volley is five arrows
            // on 0.2 s ticks.
            arrowStopwatchID = ChaosStopwatch.Begin(arrowInterval, true, arrowInterval, arrowCount, 0);
            arrowsFired = false;
        }

        public override void Update()
        {
            if (!arrowsFired)
            {
                switch (ChaosStopwatch.CheckInterval(arrowStopwatchID, true))
                {
                    case StopwatchState.Running:
                        break;
                    case StopwatchState.Ready:
                        // Losing every target ends the volley at once; arrowsFired moves Update to
                        // its exit branch.
                        if (parent.UpdateTargetInfo() == null) 
                        { 
                            arrowsFired = true; 
                            return;
                        }
                        // Each arrow aims at the closest target's position at that tick, so later
                        // arrows follow a moving target.
                        FireArrow(parent.closestTargetInfo.position);
            
                        parent.anim.Play("ArrowShowerRelease", -1, 0f);
                        SoundManager.PlayAudioWithDistance("FrostArcherIceArrowShower", parent.transform.position);
                        GameObject.Instantiate(iceArrowMedPrefab, parent.arrowSpawn.position, Quaternion.identity);
                        break;
                    case StopwatchState.Done:
                        // After the last tick the archer returns to idle and the exit timer
                        // starts. ExitTransition runs once that timer is done.
                        arrowsFired = true;
                        exitStopwatchID = ChaosStopwatch.Begin(exitTime);
                        parent.anim.Play("Idle");
                        DeactivatePowerUpEffect();
                        break;
                    default:
                        break;
                }
            }
            else
            {
                if (ChaosStopwatch.Check(exitStopwatchID))
                {
                    ExitTransition();
                }
            }
        }

        public void FireArrow(Vector2 targetPosition)
        {
            // The landing spot is scattered around the target through Randomize with randomOffset.
            // Every arrow uses the fall time set on entry, 1.5 times the standard windup.
            currentAS = this.ChaosInst<ArrowShower>(ArrowShower.Prefab, targetPosition.Randomize(1f, randomOffset, 0f));
            currentAS.fallTime = arrowFallTime;
            currentAS.attackBox.SetAttackInfo(parent.skillCategory, skillID);
        }
    }
    #endregion
}
