/*
 * Defines an enemy mage that builds a state machine from movement, hurt, death, spread-shot and
 * three summon states, then starts it in Idle. Every summon state is handed the summoner's own
 * summonedEnemies list. The minion and seeker variants add their spawns to that list, removal
 * checks whether the list has emptied, and the death state kills whatever is still in it. After a
 * summon fires, each summon skill that is ready gets a short random cooldown, which spaces the
 * summons apart. Losing the last minion while the summoner is alive forces the summoner into a
 * long hurt stun.
 */
using System.Collections.Generic;
using UnityEngine;
using Chaos.ListExtensions;

public class Summoner : Mage
{
    /// <summary>
    /// Holds the summon states so that ResetSummonCD can reach their cooldowns. InitFSM fills it.
    /// </summary>
    protected List<Enemy.SkillState> summonSkillList = new List<Enemy.SkillState>();
    /// <summary>
    /// Shared by reference with every SummonerSummonState through parentSummonsList.
    /// SummonerDeadState reads it to kill leftover minions.
    /// </summary>
    protected List<Entity> summonedEnemies = new List<Entity>();

    public override void InitFSM()
    {
        // Each call builds a fresh FSM, so any state objects from an earlier call are no longer
        // used.
        fsm = new FSM();
        fsm.defaultStateName = "Idle";

        fsm.AddState(new IdleState("Idle", fsm, this));
        fsm.AddState(new GoBackState("GoBack", fsm, this));
        fsm.AddState(new ChaseState("Chase", fsm, this));
        fsm.AddState(new SummonerHurtState("Hurt", fsm, this));
        fsm.AddState(new EnemyFallState("Fall", fsm, this));
        fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
        fsm.AddState(new SummonerDeadState("Dead", fsm, this));
        fsm.AddState(new RepositionState("Reposition", fsm, this));
        fsm.AddState(new FleeState("Flee", fsm, this)
        {
            roamDistance = 5f
        });

        // The attack check hands off to the state named by attackStateName, so that string must
        // match the name given to the spread-shot state below.
        BaseAttackCheckState attackState = new BaseAttackCheckState("Attack", fsm, this)
        {
            attackStateName = "NeutralMageAttack",
            attackCD = 3f
        };
        fsm.AddState(attackState);

        SummonerSpreadShotState spreadAttackState = new SummonerSpreadShotState("NeutralMageAttack", fsm, this);
        fsm.AddState(spreadAttackState);

        //Summon States
        summonSkillList.Add(new SummonerSummonState("SummonChargeOrbs", fsm, this, 0, 1, 0f, 12f, 12f)
        {
            enemyPrefabKey = "OrbChargeFamiliar",
            maxMinionCount = 3,
            healthValue = 25
        });

        // The arguments follow the constructor order: name, fsm, owner, requirement, priority,
        // min, max and cooldown.
        summonSkillList.Add(new SummonerSummonState("SummonRevolveOrbs", fsm, this, 1, 1, 0f, 8f, 10f)
        {
            enemyPrefabKey = "OrbRevolveFamiliar",
            maxMinionCount = 1,
            healthValue = 25
        });

        summonSkillList.Add(new SummonerSummonState("SummonShootOrbs", fsm, this, 2, 1, 0f, 10f, 12f)
        {
            enemyPrefabKey = "OrbShootFamiliar",
            maxMinionCount = 2,
            healthValue = 25
        });

        // Each summon state is registered in the FSM and also kept in summonSkillList, so the FSM
        // can run it and ResetSummonCD can reach its cooldown.
        for (int i = 0; i < summonSkillList.Count; i++)
        {
            fsm.AddState(summonSkillList[i]);
        }

        // Runs only after every state is added, because the default name "Idle" must already exist
        // in the FSM.
        fsm.ChangeState(fsm.defaultStateName);
    }

    /// <summary>
    /// Skills that are not ready, or that are null, keep their current cooldown. Each ready skill
    /// gets its own random delay, for example 3.1 seconds for one and 2.7 for another, taken from
    /// 2.5 to 4 seconds.
    /// </summary>
    public virtual void ResetSummonCD()
    {
        for (int i = 0; i < summonSkillList.Count; i++)
        {
            if (summonSkillList[i] != null && summonSkillList[i].IsReady())
            {
                summonSkillList[i].StartCooldown(UnityEngine.Random.Range(2.5f, 4f));
            }
        }
    }

    public class SummonerSummonState : SummonState
    {
        public Summoner parent;
        public SummonerSummonState(string newName, FSM newFSM, Summoner newEnt, int newReq, int newPriority,
                         float newMin, float newMax, float newCD) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
        {
            parent = newEnt;
            castingAnimName = "Charging";
            // Points at the summoner's own list rather than a copy, so minions added here are
            // visible to SummonerDeadState.
            parentSummonsList = parent.summonedEnemies;
        }

        public override void SummonEnemies()
        {
            base.SummonEnemies();
            // Runs after the base summon, so the other summon skills are staggered from the moment
            // this one fires.
            parent.ResetSummonCD();
        }

        public override void RemoveMinion(Entity entityScript)
        {
            base.RemoveMinion(entityScript);

            // Triggers only when this removal leaves the shared list empty and the summoner still
            // has health. With two minions alive, the first removal does nothing and the second
            // starts the stun.
            if (parentSummonsList != null && parentSummonsList.Count == 0 && parent != null && parent.health.CurrentHealthValue > 0)
            {
                // The last attack is cleared and the stun modifier is set to 5 before the Hurt
                // state is queued, so that state runs with these values.
                parent.health.lastAttack = null;
                parent.hitStunDurationModifier = 5f;
                fsm.QueueChangeState("Hurt");
            }
        }
    }

    public class SummonerMinionState : SummonerSummonState
    {
        public GameObject minionPrefab;
        BasicMinion currentMinion;

        public SummonerMinionState(string newName, FSM newFSM, Summoner newEnt, int newReq, int newPriority,
                         float newMin, float newMax, float newCD) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD)
        {
            // Sets the flag on the base SummonState so that summoning happens on execute. Minions
            // of this kind start at 35 health.
            summonOnExecute = true;
            healthValue = 35;
        }

        public override void OnEnter()
        {
            // Destroyed minions are stripped out before base.OnEnter runs, so they are not counted
            // as live summons.
            minions.RemoveNullValues();
            base.OnEnter();
        }

        public override void SummonEnemy(Vector2 givenPosition)
        {
            currentMinion = this.ChaosInst<BasicMinion>(minionPrefab, givenPosition);
            currentMinion.name = minionPrefab.name + parent.skillCategory;
            currentMinion.parentTrans = parent.transform;
            currentMinion.transform.localScale *= 1.25f;
            currentMinion.isEnemy = true;
            currentMinion.SetSkillInfo(parent.skillCategory, skillID, 1, false);
            currentMinion.useSummonDuration = false;
            // Burst behaviour is turned on only when currentDiffValue is above zero.
            currentMinion.useBurst = currentDiffValue > 0;
            currentMinion.startingHealth = healthValue;
            // Each minion is tracked both in this state's own list and in the shared list of the
            // summoner.
            minions.Add(currentMinion);

            if (parentSummonsList != null)
                parentSummonsList.Add(currentMinion);
        }
    }

    public class SummonerSeekerState : SummonerSummonState
    {
        public GameObject seekerPrefab;
        Seeker currentSeeker;

        public SummonerSeekerState(string newName, FSM newFSM, Summoner newEnt, int newReq, int newPriority,
                         float newMin, float newMax, float newCD) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD)
        {
            // Seekers are fragile, with 5 health.
            summonOnExecute = true;
            healthValue = 5;
        }

        public override void OnEnter()
        {
            minions.RemoveNullValues();
            base.OnEnter();
        }

        public override void SummonEnemy(Vector2 givenPosition)
        {
            SoundManager.PlayAudioWithDistance("StandardThrow", givenPosition, maxDistFromListener: 24f);

            // The seeker spawns at the summoner's position and is thrown toward givenPosition.
            // SetDuration(2.5f) below limits how long it lasts.
            currentSeeker = this.ChaosInst<Seeker>(seekerPrefab, (Vector2)parent.transform.position);
            currentSeeker.name = seekerPrefab.name + parent.skillCategory;
            currentSeeker.SetTransforms(parent.transform, parent.transform);
            currentSeeker.SetThrowPosition(givenPosition);
            currentSeeker.transform.localScale *= 1.25f;
            currentSeeker.isEnemy = true;
            currentSeeker.attack.SetAttackInfo(parent.skillCategory, skillID);
            currentSeeker.startingHealth = healthValue;
            currentSeeker.SetDuration(2.5f);
            minions.Add(currentSeeker);

            if (parentSummonsList != null)
                parentSummonsList.Add(currentSeeker);
        }
    }

    public class SummonerDeadState : EnemyDeadState
    {
        public Summoner parent;
        public SummonerDeadState(string newName, FSM newFSM, Summoner newEnt) : base(newName, newFSM, newEnt)
        {
            parent = newEnt;
        }

        public override void OnEnter()
        {
            base.OnEnter();

            // Null entries are skipped. Each remaining minion has its health set to -1 and a Dead
            // state queued.
            foreach (var item in parent.summonedEnemies)
            {
                if (item == null)
                    continue;

                item.health.healthStat.CurrentValue = -1;
                item.fsm.QueueChangeState("Dead", false);
            }

            // Ten debris particles are emitted on death, against one per hurt.
            PoolManager.GetPoolItem<ParticleEffect>("PaperDebrisEmitter").Emit(10, parent.hurtBoxTransform.position);
        }
    }

    public class SummonerHurtState : EnemyHurtState
    {
        public SummonerHurtState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
        }

        public override void OnEnter()
        {
            base.OnEnter();
            PoolManager.GetPoolItem<ParticleEffect>("PaperDebrisEmitter").Emit(1, parent.hurtBoxTransform.position);
        }
    }

    public class SummonerSpreadShotState : MageSpreadShotState
    {
        public bool castAnimPlayed;
        /// <summary>
        /// Zero requirement, priority, range and cooldown are passed. The cooldown is instead
        /// handled by the "Attack" check state's attackCD.
        /// </summary>
        public SummonerSpreadShotState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt, 0, 0, 0f, 0f, 0f, false)
        {
            castingAnimName = "Charging";
            totalPositionCount = 1;
            spawnRange = 1f;
        }

        public override void OnEnter()
        {
            // holdTime is set before base.OnEnter, so the base state works with the standard
            // windup.
            holdTime = StdWindupTime;

            base.OnEnter();
            // The flag is cleared on every entry, so the Cast animation can play once per attack.
            castAnimPlayed = false;
        }


        public override void Update()
        {
            base.Update();

            // Once projectilesFired is true, Cast plays a single time on any layer (-1),
            // restarting from time 0.
            if (!castAnimPlayed && projectilesFired)
            {
                castAnimPlayed = true;
                parent.anim.Play("Cast", -1, 0f);
            }
        }
    }
}
