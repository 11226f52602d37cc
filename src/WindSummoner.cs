/*
 * Sets up a wind summoner that chases, repositions and flees, fires one twister projectile on a
 * 3-second check, and summons three kinds of minion. Summon states go into summonSkillList first
 * and are then registered with the FSM in the same loop, so both hold the same objects. InitFSM
 * ends by switching to Idle.
 */
using UnityEngine;


public class WindSummoner : Summoner
{
    public override void InitFSM()
    {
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

        string windSummonerMinionStateName = "WindSummonerMinion";
        string windSummonerSeekerStateName = "WindSummonerSeeker";
        string windSummonerZonerStateName = "WindSummonerZoner";
        // Attack is a check state that hands off to the state named in attackStateName, with a
        // 3-second cooldown between attacks.
        fsm.AddState(new Mage.BaseAttackCheckState("Attack", fsm, this)
        {
            attackStateName = "WindSummonerAttack",
            attackCD = 3f
        });

        fsm.AddState(new WindSummonerAttackState("WindSummonerAttack", fsm, this));

        // The three summons have requirements 0, 1 and 2 and cooldowns of 10, 8 and 12 seconds.
        // Each allows one minion at a time.
        summonSkillList.Add(new SummonerMinionState(windSummonerMinionStateName, fsm, this, 0, 1, 0f, 12f, 10f)
        {
            minionPrefab = WindMinion.Prefab,
            maxMinionCount = 1
        });
        summonSkillList.Add(new SummonerSeekerState(windSummonerSeekerStateName, fsm, this, 1, 1, 0f, 12f, 8f)
        {
            seekerPrefab = WindSeeker.Prefab,
            maxMinionCount = 1
        });
        // This summon creates its enemy from a key and not a prefab, giving it 50 health.
        summonSkillList.Add(new SummonerSummonState(windSummonerZonerStateName, fsm, this, 2, 1, 0f, 12f, 12f)
        {
            enemyPrefabKey = "WindZoneEnemy",
            maxMinionCount = 1,
            healthValue = 50
        });

        for (int i = 0; i < summonSkillList.Count; i++)
        {
            fsm.AddState(summonSkillList[i]);
        }

        fsm.ChangeState(fsm.defaultStateName);
    }

    /// <summary>
    /// A single-projectile spread shot: one twister within 1.25 units, no cast time, held 0.5 s
    /// while the looping Charging animation plays.
    /// </summary>
    public class WindSummonerAttackState : Mage.MageSpreadShotState
    {
        public WindSummonerAttackState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt)
        {
            projectilePrefab = Twister.Prefab;
            castingAnimName = "Charging";
            loopingCastingAnim = true;

            projectileCount = 1;
            castTime = 0f;
            holdTime = 0.5f;

            totalPositionCount = 1;
            spawnRange = 1.25f;
        }
        public override void ExtraCreateSettings(Projectile givenProj)
        {
            // Shrinks each twister to three quarters of its prefab scale when it is created.
            givenProj.transform.localScale *= 0.75f;
        }
        public override void ExtraFireSettings(Projectile givenProj)
        {
            givenProj.moveSpeed = 5f;
            givenProj.flyTime = 1.5f;
            // Speed and flyTime are changed after creation, so the flight time is refreshed to
            // take the new values.
            givenProj.RefreshFlightTime(false);

            PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(5,givenProj.transform.position);
        }
        public override void FireAllProjectiles()
        {
            base.FireAllProjectiles();

            parent.anim.Play("Cast");

            CameraController.ShakeCamera(0.25f);
        }
    }
}
