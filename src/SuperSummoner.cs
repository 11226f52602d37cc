/*
 * Builds a mini-boss whose attacks revolve around summoned orb familiars. The summon state spawns
 * charge familiars into orbChList and registers every summon in summonedEnemies through
 * parentSummonsList; at higher difficulty it also tops up revolving and shooting familiars. The
 * blast state lines the charge familiars up facing the target, fires them in waves, then recalls
 * them to a ring around the boss. The spread-shot state also queues a charge familiar attack. Both
 * attack states end with a short window in which the boss can be hurt, emptying parentSummonsList
 * forces the Hurt state, and the boss's death kills every summon still listed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Chaos.AnimatorExtensions;

public class SuperSummoner : MiniBoss
{
    /// <summary>
    /// Kept as a field so the summon state can test IsReady on it and switch straight to
    /// regeneration.
    /// </summary>
    protected Enemy.SkillState regenState;

    /// <summary>
    /// Charge familiars shared by three states: the summon state fills it as its minions list, the
    /// blast state teleports and fires them, and the spread-shot state queues their attacks.
    /// </summary>
    protected List<Entity> orbChList = new List<Entity>();

    //==============================
    // Main Methods
    //==============================

    public override void Awake()
    {
        bossDisplayName = TextManager.GetUIText("enemyName-minibossSummoner");

        base.Awake();
    }

    public override void InitFSM()
    {
        //creates the fsm
        fsm = new FSM();
        // The FSM enters this state once all states are added, via the ChangeState call at the end
        // of this method.
        fsm.defaultStateName = "Idle";

        //adds the states        
        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new MiniBossReadyState("Ready", fsm, this)
        {
            animName = "Cast",
        });

        // The attack check hands off to the state named in attackStateName, so that string must
        // match the name given to SuperSummonerAttackState below.
        fsm.AddState(new Mage.BaseAttackCheckState("Attack", fsm, this)
        {
            attackStateName = "NeutralMageAttack",
            attackCD = 4f,
        });

        fsm.AddState(new SuperSummonerAttackState("NeutralMageAttack", fsm, this));

        // Arguments are requirement 0, priority 5, range 0 to 12 and cooldown 12. Pointing
        // parentSummonsList at summonedEnemies lets the dead state and the hurt trigger see every
        // summon.
        fsm.AddState(new SuperSummonerSummonState("SuperSummonerOrbMinion", fsm, this, 0, 5, 0, 12, 12)
        {
             parentSummonsList = summonedEnemies,
        });

        // The blast can fire from 2 up to attackRadius, with a cooldown of 10.
        fsm.AddState(new SuperSummonerBlastState("SuperSummonerOrbBlast", fsm, this, 1, 3, 2, attackRadius, 10));

        // The state is also stored in regenState within the same expression, which is what the
        // summon state checks.
        fsm.AddState(regenState = new MiniBossRegenState("Regen", fsm, this, 2, 9, 0f, 30f, 20f, false)
        {
            castingAnimName = "Charging",
        });

        // The laser summon state is only added in the final room.
        if (isFinalRoom)
        {
            fsm.AddState(new MiniBossLaserSummonState(fsm, this, "Charging"));
        }

        fsm.AddState(new SuperSummonerHurtState("Hurt", fsm, this));
        fsm.AddState(new SuperSummonerDeadState("Dead", fsm, this));

        fsm.ChangeState(fsm.defaultStateName);
    }

    public override void Start()
    {
        base.Start();

        // Line-of-sight checks for this boss only test against the wall layer.
        lineOfSightLayerMask = ChaosCollisions.layerAllWall;
    }

    public override void InitAudio()
    {
        base.InitAudio();

        minPitch = 0.85f;
        maxPitch = 0.95f;
    }

    //==============================
    // Inner Classes
    //==============================

    public class SuperSummonerBlastState : Enemy.SkillState
    {
        /// <summary>
        /// Scratch values recomputed on each wave by FireMinions and RecallMinions.
        /// </summary>
        private int currentMinionCount;
        private int halfCount;

        /// <summary>
        /// Splits ExitTransition into two phases: the first call opens the vulnerable window, and
        /// later calls wait for it to expire.
        /// </summary>
        private bool vulQueued;
        private int vulStopwatchID;
        private float vulDuration = 1.5f;

        private OrbChargeFamiliar currentOC;
        private Vector2 middlePosition;
        private Vector2 linePosition;
        private Vector2 perpendVec;

        /// <summary>
        /// Interval stopwatch that drives the Ready and Done cases in ExecuteSkill, firing at most
        /// waveCount waves waveDelay apart.
        /// </summary>
        private int waveStopwatchID;
        /// <summary>
        /// IsReady refuses the blast while fewer than this many entries are in orbChList.
        /// </summary>
        private int minimumMinionCount = 3;
        private int waveCount = 3;
        private float waveDelay = 1f;

        private bool firstWaveSpawned;

        /// <summary>
        /// Restarted on every wave, so the Cast animation plays 0.7 s after each volley rather than
        /// with it.
        /// </summary>
        private ChaosQuickStopwatch castAnimTimer;
        private bool castAnimPlayed;
        private float castAnimDelayTime = 0.7f;

        public SuperSummoner parent;

        public SuperSummonerBlastState(string newName, FSM newFSM, SuperSummoner newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
        {
            parent = newEnt;

            usePowerUpEffect = false;

            exitTime = waveDelay;

            castAnimTimer = new ChaosQuickStopwatch(castAnimDelayTime);
        }

        /// <summary>
        /// The blast also needs at least minimumMinionCount entries in orbChList. Entries that are
        /// not OrbChargeFamiliar still count toward that minimum.
        /// </summary>
        public override bool IsReady()
        {
            return (
                    base.IsReady()
                    && parent.orbChList.Count >= minimumMinionCount
                    );
        }

        public override void OnEnter()
        {
            base.OnEnter();

            castAnimPlayed = false;
            firstWaveSpawned = false;

            // Every flag is reset here, so each entry starts with no wave fired and no Cast
            // animation played.
            waveStopwatchID = ChaosStopwatch.Begin(0f, true, waveDelay, waveCount);

            vulQueued = false;
            SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);

            parent.anim.Play("Charging", -1, 0f);
        }

        public override void ExecuteSkill()
        {
            // Once a wave has fired and its cast timer has stopped, this plays Cast exactly once,
            // shakes the camera and sends a dust burst at the angle of the reversed target vector.
            if(firstWaveSpawned && !castAnimPlayed && !castAnimTimer.IsRunning)
            {
                parent.anim.Play("Cast", -1, 0f);
                castAnimPlayed = true;

                CameraController.ShakeCamera();

                DustEmitter theDE = PoolManager.GetPoolItem<DustEmitter>();

                int num = 20;
                Vector3 angleVec = Globals.GetRotationVector(-targetVector);
                float angle = angleVec.z;

                theDE.EmitDirBurst(num, angle, emitPosition: parent.transform.position);
            }

            else if (
                    firstWaveSpawned
                    && castAnimPlayed
                    && parent.anim.AnimPlayed(0.4f)
                    )
            {
                parent.anim.Play("Charging", -1, 0f);
            }

            switch (ChaosStopwatch.CheckInterval(waveStopwatchID))
            {
                case StopwatchState.Running:
                    //do nothing
                    break;

                // If nothing could be fired (the list is empty or there is no target), control
                // passes to base.ExecuteSkill at once instead of waiting out the remaining waves.
                case StopwatchState.Ready:
                    if (!FireMinions())
                    {
                        base.ExecuteSkill();
                    }

                    else
                    {
                        if (!firstWaveSpawned)
                        {
                            firstWaveSpawned = true;
                        }

                        // Re-arms the cast timer and the Cast animation, so each wave gets its own
                        // delayed Cast.
                        castAnimTimer.IsRunning = true;
                        castAnimPlayed = false;
                    }

                    break;

                // Once the waves are done, the skill waits for the last Cast animation to finish
                // before handing over to the base.
                case StopwatchState.Done:
                    if (castAnimPlayed && parent.anim.AnimPlayed())
                    {
                        base.ExecuteSkill();
                    }

                    break;
            }
        }

        /// <summary>
        /// Returns false without moving anything when orbChList is empty or UpdateTargetInfo
        /// returns null. Otherwise it places familiar i at linePosition + i * perpendVec, clipped
        /// by a linecast from middlePosition against walls. With 5 familiars halfCount is 2, so the
        /// offsets run -2, -1, 0, 1, 2 spacings and the line is centered. With 4 they run -2 to 1,
        /// shifted half a spacing. A skipped entry that is not a charge familiar still uses up its
        /// index, which leaves a gap in the line.
        /// </summary>
        private bool FireMinions()
        {
            currentMinionCount = parent.orbChList.Count;

            if (
                currentMinionCount == 0
                || parent.UpdateTargetInfo() == null
                )
            {
                return false;
            }

            halfCount = (int)(currentMinionCount * 0.5f);

            UpdateTargetVector(false);
            // The line sits one targetVector ahead of the boss, and familiars are spaced 1.25
            // perpendicular units apart.
            middlePosition = parent.transform.position + (Vector3)targetVector;
            perpendVec = Globals.GetPerpendicular(targetVector) * 1.25f;
            linePosition = middlePosition - halfCount * perpendVec;

            for (int i = 0; i < currentMinionCount; i++)
            {
                currentOC = parent.orbChList[i] as OrbChargeFamiliar;
                if (currentOC == null)
                {
                    continue;
                }

                // Called both before and after the move, so a burst appears at the old position
                // and at the new one.
                CreatePortalEffect(currentOC);

                // Resetting to the default state before queuing the attack discards whatever the
                // familiar was doing.
                currentOC.fsm.ChangeState(currentOC.fsm.defaultStateName, allowSelfTransition: true);
                currentOC.QueueAttackState(targetVector, true);

                currentOC.transform.position = Globals.GetLinecastVector(middlePosition, linePosition + ((perpendVec) * i), ChaosCollisions.layerAllWall);
                currentOC.movement.EndMovement();

                CreatePortalEffect(currentOC);
            }

            SoundManager.PlayWithDistAndSPR("ChaosFormLong", parent.transform.position, 1);

            return true;
        }

        /// <summary>
        /// Places familiar i on a ring of radius 6 around the boss, using count and index as in
        /// FireMinions, with each position clipped at walls.
        /// </summary>
        private void RecallMinions()
        {
            currentMinionCount = parent.orbChList.Count;
            middlePosition = parent.transform.position;

            for (int i = 0; i < currentMinionCount; i++)
            {
                currentOC = parent.orbChList[i] as OrbChargeFamiliar;
                if (currentOC == null)
                {
                    continue;
                }

                CreatePortalEffect(currentOC);

                currentOC.fsm.ChangeState(currentOC.fsm.defaultStateName, allowSelfTransition: true);

                currentOC.transform.position = Globals.GetLinecastVector(middlePosition, middlePosition + Globals.GetCirclePositionVector(currentMinionCount, i) * 6f, ChaosCollisions.layerAllWall);
                currentOC.movement.EndMovement();

                CreatePortalEffect(currentOC);
            }

            SoundManager.PlayWithDistAndSPR("ChaosFormLong", parent.transform.position, 1);
        }

        /// <summary>
        /// Relies on being called repeatedly. The first call makes the boss hurtable for 1.5 s and
        /// recalls the familiars. Later calls do nothing until the stopwatch expires, then turn
        /// hurtability back off and let the base exit.
        /// </summary>
        public override void ExitTransition()
        {
            if (!vulQueued)
            {
                vulQueued = true;
                parent.AllowHurtState(true);
                vulStopwatchID = ChaosStopwatch.Begin(vulDuration);

                //will return all the children, if there are some
                RecallMinions();

                return;
            }

            if (ChaosStopwatch.Check(vulStopwatchID))
            {
                parent.AllowHurtState(false);

                base.ExitTransition();
            }
        }

        public void CreatePortalEffect(Enemy givenEnemy)
        {
            ChaosBurst.Spawn(givenEnemy.spriteRenderer.transform.position, 10);
        }
    }

    public class SuperSummonerDeadState : MiniBossDeadState
    {
        public SuperSummoner parent;

        public SuperSummonerDeadState(string newName, FSM newFSM, SuperSummoner newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        /// <summary>
        /// Every summon still listed gets health -1 and a queued Dead state; null entries are
        /// skipped.
        /// </summary>
        public override void OnEnter()
        {
            base.OnEnter();

            foreach (Entity e in parent.summonedEnemies)
            {
                if(e == null)
                {
                    continue;
                }

                e.health.healthStat.CurrentValue = -1;
                e.fsm.QueueChangeState("Dead", false);
            }
        }
    }

    public class SuperSummonerHurtState : MiniBossHurtState
    {
        public SuperSummonerHurtState(string newName, FSM newFSM, MiniBoss newEnt) : base(newName, newFSM, newEnt)
        {
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Entering the hurt state strips the boss's shield.
            parent.health.shieldStat.CurrentValue = 0f;
        }

        /// <summary>
        /// The first hit gives three times the base duration. Each later hit that is not a status
        /// effect raises hitCounter, and the new duration is durationIncreaseMultiplier *
        /// baseHurtDuration / hitCounter plus the time left, capped at maxHurtDuration. For
        /// example, with a base of 1 s, a multiplier of 1, 0.5 s left and hitCounter becoming 2,
        /// the result is 0.5 + 0.5 = 1 s.
        /// </summary>
        public override void HandleDurationIncrease(bool first = false)
        {
            if (first)
            {
                hitCounter = 1;
                hurtStopwatchID = ChaosStopwatch.Begin(baseHurtDuration * 3f); //longer initial hurtDuration
            }
            else
            {
                if (lastAttackInfo != null && !lastAttackInfo.isStatusEffect)
                {
                    hitCounter++;
                }

                hurtStopwatchID = ChaosStopwatch.Begin(Mathf.Min(maxHurtDuration, durationIncreaseMultiplier * baseHurtDuration / hitCounter + ChaosStopwatch.GetRemainingTime(hurtStopwatchID)));
            }
        }
    }

    public class SuperSummonerSummonState : Enemy.SummonState
    {
        private int currentSpawnCount;
        private int currentSpawnIndex;
        private OrbFamiliar currentOC;

        public SuperSummoner parent;

        /// <summary>
        /// Revolving and shooting familiars are kept apart from orbChList, and each kind is topped
        /// up to three per cast.
        /// </summary>
        private List<Entity> rvList = new List<Entity>();
        private int maxRVCount = 3;

        private List<Entity> shList = new List<Entity>();
        private int maxSHCount = 3;

        /// <summary>
        /// Caps how many charge familiars a single cast can add, even when maxMinionCount leaves
        /// more room.
        /// </summary>
        private int maxMinionPerCast = 7;

        public SuperSummonerSummonState(string newName, FSM newFSM, SuperSummoner newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
        {
            parent = newEnt;

            usePowerUpEffect = false;

            maxMinionCount = 12;
            healthValue = 25;

            castingAnimName = "Charging";

            spawnRange = 6f;

            useCDResetTime = false;

            // The base state's minions list is the boss's own orbChList, so charge familiars
            // summoned here are the ones the blast and attack states use.
            minions = parent.orbChList;

            // Summon health bonus is 25 + 25 per difficulty level, capped at 100: difficulty 0
            // gives 25, 1 gives 50, and 3 or more gives 100.
            healthMod.modValue = Mathf.Min(100, 25 + 25 * parent.CurrentDifficulty);
        }

        /// <summary>
        /// Regeneration pre-empts summoning: whenever regenState is ready, the FSM switches to it
        /// instead of running this state.
        /// </summary>
        public override void Update()
        {
            if (parent.regenState.IsReady())
            {
                fsm.ChangeState(parent.regenState.name, false);
            }

            else
            {
                base.Update();
            }
        }

        public override void SummonEnemies()
        {
            currentPosition = parent.transform.position;

            // Charge familiars to spawn this cast: the room left under maxMinionCount, at most
            // maxMinionPerCast.
            currentSpawnCount = Mathf.Min(maxMinionCount - curMinionCount, maxMinionPerCast);

            currentSpawnIndex = 0;
            // When the count is 1 or even, the circle is split into one extra slot and slot 0 is
            // skipped. For example, 4 to spawn becomes i = 1 to 4 on a 5-slot circle, while 7 uses
            // slots 0 to 6 of 7. A count of 0 becomes 1 with a start index of 1, so nothing
            // spawns.
            if(currentSpawnCount == 1 || currentSpawnCount % 2 == 0)
            {
                currentSpawnIndex = 1;
                currentSpawnCount++;
            }

            for (int i = currentSpawnIndex; i < currentSpawnCount; i++)
            {
                this.spawnPosition = Globals.GetLinecastVector(currentPosition, currentPosition + (Globals.GetCirclePositionVector(currentSpawnCount, i) * spawnRange), ChaosCollisions.layerAllWallAndObst);

                SummonOrbFamiliar(Enemy.EName.OrbChargeFamiliar, spawnPosition, minions);
            }

            // From difficulty 1, revolving familiars are replaced up to maxRVCount on a radius-3
            // circle rotated to start from straight down.
            if (parent.CurrentDifficulty > 0)
            {
                currentSpawnCount = (maxRVCount - rvList.Count);
                for (int i = 0; i < currentSpawnCount; i++)
                {
                    this.spawnPosition = Globals.GetLinecastVector(currentPosition, currentPosition + (Globals.GetRotatedCircleVector(currentSpawnCount, i, Vector2.down) * 3), ChaosCollisions.layerAllWallAndObst);

                    SummonOrbFamiliar(Enemy.EName.OrbRevolveFamiliar, spawnPosition, rvList);
                }
            }

            // From difficulty 2, shooting familiars are likewise topped up to maxSHCount on a
            // radius-3.75 circle.
            if (parent.CurrentDifficulty > 1)
            {
                currentSpawnCount = (maxSHCount - shList.Count);
                for (int i = 0; i < currentSpawnCount; i++)
                {
                    this.spawnPosition = Globals.GetLinecastVector(currentPosition, currentPosition + (Globals.GetCirclePositionVector(currentSpawnCount, i) * 3.75f), ChaosCollisions.layerAllWallAndObst);

                    SummonOrbFamiliar(Enemy.EName.OrbShootFamiliar, spawnPosition, shList);
                }
            }

            SoundManager.PlayAudioWithDistance("EnemyCast", currentPosition);
        }

        private void SummonOrbFamiliar(Enemy.EName givenEName, Vector2 givenPos, List<Entity> givenList)
        {
            // Each familiar is spawned under the boss's parent transform.
            currentOC = (OrbFamiliar)Enemy.Spawn(givenEName, givenPos, parent.transform.parent);

            // Removing the handler before adding it keeps RemoveMinion subscribed once per
            // familiar.
            currentOC.health.deathEventHandlers -= RemoveMinion;
            currentOC.health.deathEventHandlers += RemoveMinion;

            currentOC.health.healthStat.AddMod(healthMod);

            currentOC.parentSummoner = parent.gameObject;

            currentOC.summoned = true;

            if (currentOC.attack != null)
            {
                currentOC.attack.SetAttackInfo(parent.skillCategory, skillID);
            }

            // Each summon is added to the boss's nearby enemies, to the given kind list and, if
            // set, to parentSummonsList.
            parent.nearbyEnemyList.Add(currentOC);

            givenList.Add(currentOC);

            if (parentSummonsList != null)
            {
                parentSummonsList.Add(currentOC);
            }
        }

        /// <summary>
        /// Removing from rvList and shList is harmless when the entity is in neither. Once
        /// parentSummonsList is empty while the boss still has health, the last attack is cleared,
        /// the boss is made hurtable and Hurt is queued.
        /// </summary>
        public override void RemoveMinion(Entity entityScript)
        {
            base.RemoveMinion(entityScript);
            rvList.Remove(entityScript);
            shList.Remove(entityScript);

            if(parentSummonsList != null && parentSummonsList.Count == 0 && parent != null && parent.health.CurrentHealthValue > 0)
            {
                parent.health.lastAttack = null;
                parent.AllowHurtState(true);
                fsm.QueueChangeState("Hurt", true);
            }
        }
    }

    public class SuperSummonerAttackState : Summoner.SummonerSpreadShotState
    {
        private bool vulQueued;
        private int vulStopwatchID;
        private float vulDuration = 1f;

        public SuperSummoner parent;

        private bool fireEffectPlayed;

        public SuperSummonerAttackState(string newName, FSM newFSM, SuperSummoner newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;

            usePowerUpEffect = false;

            // Configures the inherited spread shot with 12 positions, 3 projectiles and a single
            // wave.
            totalPositionCount = 12;
            projectileCount = 3;
            waveCount = 1;
        }

        /// <summary>
        /// Flags are reset and hurtability turned off before base.OnEnter runs; exitTime 0 is set
        /// before base.OnEnter too. Every charge familiar is then told to attack with no given
        /// vector.
        /// </summary>
        public override void OnEnter()
        {
            fireEffectPlayed = false;

            vulQueued = false;
            parent.AllowHurtState(false);

            exitTime = 0;
            base.OnEnter();
            foreach (Entity e in parent.orbChList)
            {
                if(e != null && e is OrbChargeFamiliar)
                {
                    (e as OrbChargeFamiliar).QueueAttackState(null, false);
                }
            }

            SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);
        }

        public override void ExecuteSkill()
        {
            base.ExecuteSkill();

            // The dust burst and camera shake happen once per entry, on the first update after the
            // base reports projectilesFired.
            if (!fireEffectPlayed && projectilesFired)
            {
                DustEmitter theDE = PoolManager.GetPoolItem<DustEmitter>();

                int num = 30;
                Vector3 angleVec = Globals.GetRotationVector(-targetVector);
                float angle = angleVec.z;

                theDE.EmitDirBurst(num, angle, emitPosition: parent.transform.position);

                CameraController.ShakeCamera();

                fireEffectPlayed = true;
            }
        }

        /// <summary>
        /// Same two-phase exit as the blast state, but the vulnerable window lasts 1 s and the
        /// familiars are not recalled.
        /// </summary>
        public override void ExitTransition()
        {
            if (!vulQueued)
            {
                vulQueued = true;
                parent.AllowHurtState(true);
                vulStopwatchID = ChaosStopwatch.Begin(vulDuration);

                return;
            }

            if (ChaosStopwatch.Check(vulStopwatchID))
            {
                parent.AllowHurtState(false);

                base.ExitTransition();
            }
        }
    }
}
