/*
 * Builds the state machine for a frost summoner. It registers shared movement, hurt, freeze, death
 * and flee states, plus a generic attack check pointing at its water-ball attack. Three summon
 * skills are first collected in summonSkillList and then registered in a loop. The water-ball
 * attack creates a partly charged projectile beside the summoner on entry and releases it along
 * targetVector when the skill executes; if the state exits before that, the projectile is reset.
 */
using UnityEngine;

public class FrostSummoner : Summoner
{
	#region Setup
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
		fsm.AddState(new FleeState("Flee", fsm, this){roamDistance = 5});
		
		// attackStateName must equal the name FrostSummonerAttackState is registered under below.
		fsm.AddState(new BaseAttackCheckState("Attack", fsm, this){attackStateName = "FrostSummonerAttack", attackCD = 3f});
		
		//Add states here
		fsm.AddState(new FrostSummonerAttackState("FrostSummonerAttack", fsm, this));
		
		// The three summon skills use first arguments 0, 1 and 2, an upper value of 12 and
		// cooldowns of 10, 8 and 12, and each sets maxMinionCount to 1.
		SummonerMinionState newState = new SummonerMinionState("FrostSummonerMinion", fsm, this, 0, 1, 0, 12, 10);
		newState.minionPrefab = WaterMinion.Prefab;
		newState.maxMinionCount = 1;
		summonSkillList.Add(newState);
		
		SummonerSeekerState newState2 = new SummonerSeekerState("FrostSummonerSeeker", fsm, this, 1, 1, 0, 12, 8);
		newState2.seekerPrefab = IceSeeker.Prefab;
		newState2.maxMinionCount = 1;
		summonSkillList.Add(newState2);
		
		SummonerSummonState newState3 = new SummonerSummonState("FrostSummonerZoner", fsm, this, 2, 1, 0, 12, 12);
		newState3.enemyPrefabKey = "FrostZoneEnemy";
		newState3.maxMinionCount = 1;
		newState3.healthValue = 50;
		summonSkillList.Add(newState3);
		
		//Add the summon states to the fsm
		for(int i = 0; i < summonSkillList.Count; i++)
		{
			// Because registration goes through summonSkillList, a summon state added to the list
			// above is also added to the FSM.
			fsm.AddState(summonSkillList[i]);
		}
		
		fsm.ChangeState(fsm.defaultStateName);
	}
	#endregion
	
	#region States
	public class FrostSummonerAttackState : SkillState
	{
		private WaterBallProjectile currentWB;
		
		public FrostSummonerAttackState(string newName, FSM newFSM, Enemy newEnt): base(newName, newFSM, newEnt) {}

		public override void OnEnter()
		{
			base.OnEnter();
			
			parent.anim.Play("Charging");
			windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.5f);
			
			// The ball spawns one targetVector away from the hurt box and starts at a charge of 3
			// out of 5.
			currentWB = (Projectile.CreateProjectile(parent, WaterBallProjectile.Prefab, (Vector2)parent.hurtBoxTransform.position + targetVector) as WaterBallProjectile);
			currentWB.attackBox.SetAttackInfo(parent.skillCategory, skillID);
			currentWB.currentCharge = 3;
			currentWB.maxCharge = 5;
			SoundManager.PlayWithDistAndSPR("AquaVortex", parent.transform.position);
		}
		
		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			parent.anim.Play("Cast", -1, 0);
			
			if(currentWB == null)
				return;
			
			currentWB.attackBox.knockbackOverwriteVector = targetVector;
			currentWB.moveVector = targetVector;
			// flyTime is set before RefreshFlightTime, so the refresh can use the 0.4 s value.
			currentWB.flyTime = 0.4f;
			currentWB.RefreshFlightTime();
			currentWB.released = true;
			// Clearing the reference after release stops OnExit from resetting a ball that has
			// already been thrown, and the null check above returns early on any later call.
			currentWB = null;
			SoundManager.PlayWithDistAndSPR("AquaBeamStart", parent.transform.position);
			
			CameraController.ShakeCamera(0.25f);
		}
		
		public override void OnExit()
		{
			base.OnExit();
			
			if(currentWB != null)
			{
				currentWB.ResetProjectile();
			}
		}
	}
	#endregion
}
