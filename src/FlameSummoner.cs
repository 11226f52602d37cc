/*
 * Builds the state machine for a flame-themed summoner enemy. It registers shared movement, hurt,
 * fall, frozen, death, reposition and flee states, plus an attack check that hands off to a
 * single-orb spread shot and three summon skills. The summon skills go into summonSkillList first
 * and are then added to the FSM. The machine switches into its default state only after every
 * state has been added.
 */
using Chaos;
using Chaos.AnimatorExtensions;

using UnityEngine;
using UnityEngine.UI;
using System;

public class FlameSummoner : Summoner
{
    public FlameSummoner() : base()
    {

    }

    #region Initialisers and Destructors
    public override void InitFSM()
    {
        fsm = new FSM();

        fsm.defaultStateName = "Idle";

        fsm.AddState(new Enemy.IdleState("Idle", fsm, this));
        fsm.AddState(new Enemy.GoBackState("GoBack", fsm, this));
        fsm.AddState(new Enemy.ChaseState("Chase", fsm, this));
        fsm.AddState(new SummonerHurtState("Hurt", fsm, this));
        fsm.AddState(new Enemy.EnemyFallState("Fall", fsm, this));
        fsm.AddState(new Enemy.EnemyFrozenState("Frozen", fsm, this));
        fsm.AddState(new SummonerDeadState("Dead", fsm, this));
        fsm.AddState(new Enemy.RepositionState("Reposition", fsm, this));
        fsm.AddState(new Enemy.FleeState("Flee", fsm, this) { roamDistance = 5f });
        // The attackStateName given to the check state matches the name of the state added on the
        // next line, so renaming one means renaming the other.
        fsm.AddState(new Mage.BaseAttackCheckState("Attack", fsm, this) { attackStateName = "FlameSummonerAttack", attackCD = 3f });

        fsm.AddState(new FlameSummonerAttackState("FlameSummonerAttack", fsm, this));
        summonSkillList.Add(new SummonerMinionState("FlameSummonerMinion", fsm, this, 0, 1, 0f, 12f, 10f) { minionPrefab = FireMinion.Prefab, maxMinionCount = 1 });
        summonSkillList.Add(new SummonerSeekerState("FlameSummonerSeeker", fsm, this, 1, 1, 0f, 12f, 8f) { seekerPrefab = FlameSeeker.Prefab, maxMinionCount = 1 });
        summonSkillList.Add(new SummonerSummonState("FlameSummonerZoner", fsm, this, 2, 1, 0f, 12f, 12f) { enemyPrefabKey = "FlameZoneEnemy", maxMinionCount = 1, healthValue = 50 });
        // Each summon skill ends up both in summonSkillList and in the FSM, so the same state
        // object is held in both places.
        for (int i = 0; i < summonSkillList.Count; i++)
        {
            fsm.AddState(summonSkillList[i]);
        }

        fsm.ChangeState(fsm.defaultStateName);
    }
    #endregion
    #region Action-Specific
    public class FlameSummonerAttackState : Mage.MageSpreadShotState
    {
        /// <summary>
        /// Every numeric argument passed to the base is zero. The real settings are assigned in the
        /// body: one orb, no cast delay and a half-second hold while the looping "Charging"
        /// animation runs.
        /// </summary>
        public FlameSummonerAttackState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt, 0, 0, 0, 0, 0, false)
        {
            projectilePrefab = IgnitionOrb.Prefab;
            castingAnimName = "Charging";
            loopingCastingAnim = true;

            projectileCount = 1;
            castTime = 0f;
            holdTime = 0.5f;

            totalPositionCount = 1;
            spawnRange = 1.25f;
        }

        /// <summary>
        /// Both per-projectile hooks are overridden empty, so no extra setup is applied when the
        /// orb is created or fired.
        /// </summary>
        public override void ExtraCreateSettings(Projectile givenProj) { }

        public override void ExtraFireSettings(Projectile givenProj) { }

        public override bool CreateAllProjectiles()
        {
            // The form sound plays only when the base reports the projectiles were created; a
            // false result is passed straight back.
            if (base.CreateAllProjectiles())
            {
                SoundManager.PlayAudioWithDistance("IgnitionOrbForm", parent.transform.position);
                return true;
            }

            return false;
        }

        public override void FireAllProjectiles()
        {
            base.FireAllProjectiles();
            parent.anim.Play("Cast", -1, 0);
            CameraController.ShakeCamera(0.25f, false);
            SoundManager.PlayAudioWithDistance("MageFireballRelease", parent.transform.position);
        }
    }
    #endregion
}
