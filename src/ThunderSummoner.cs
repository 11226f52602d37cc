/*
 * Builds the state machine for a summoning enemy: movement, hurt, death, flee and reposition
 * states; an attack check that hands off to a fan attack with a 3 s cooldown; and three summon
 * skills that each allow one minion. The summon skills are gathered in summonSkillList and then
 * also added to the machine. The fan attack throws three projectiles spread around the target
 * direction after a windup.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class ThunderSummoner : Summoner
{
	/// <summary>
	/// Called at the start of this object's life cycle, before Awake.
	/// </summary>
    public ThunderSummoner() : base()
	{
	}
	
	/// <summary>
	/// Initializes the FSM.
	/// </summary>
    public override void InitFSM()
    {
        //States
		fsm = new FSM();
		fsm.defaultStateName = "Idle";
		
		//Idles / Move / Hurt
		fsm.AddState(new Enemy.IdleState("Idle", fsm, this));
		fsm.AddState(new Enemy.GoBackState("GoBack", fsm, this));
		fsm.AddState(new Enemy.ChaseState("Chase", fsm, this));
		fsm.AddState(new Summoner.SummonerHurtState("Hurt", fsm, this));
		fsm.AddState(new Enemy.EnemyFallState("Fall", fsm, this));
		fsm.AddState(new Enemy.EnemyFrozenState("Frozen", fsm, this));
		fsm.AddState(new Summoner.SummonerDeadState("Dead", fsm, this));
		fsm.AddState(new Enemy.RepositionState("Reposition", fsm, this));
		fsm.AddState(new Enemy.FleeState("Flee", fsm, this){
			roamDistance = 5f
		});
		// Hands off by name, so attackStateName must match the state added on the next line.
		fsm.AddState(new Mage.BaseAttackCheckState("Attack", fsm, this){
			attackStateName = "ThunderSummonerAttack",
			attackCD = 3f
		});
		fsm.AddState(new ThunderSummoner.ThunderSummonerAttackState("ThunderSummonerAttack", fsm, this));
		
		//Summons
		summonSkillList.Add(new Summoner.SummonerMinionState("ThunderSummonerMinion", fsm, this, 0, 1,
			0f, 12f, 10f){
				minionPrefab = LightningMinion.Prefab, maxMinionCount = 1
		});
		summonSkillList.Add(new Summoner.SummonerSeekerState("ThunderSummonerSeeker", fsm, this, 1, 1,
			0f, 12f, 8f){
				seekerPrefab = ThunderSeeker.Prefab, maxMinionCount = 1
		});
		summonSkillList.Add(new Summoner.SummonerSummonState("ThunderSummonerZoner", fsm, this, 2, 1,
			0f, 12f, 12f){
				enemyPrefabKey = "ThunderZoneEnemy", maxMinionCount = 1, healthValue = 50
		});
		
		// Each summon state ends up both in summonSkillList and in the machine.
		for(int i = 0; i < summonSkillList.Count; i++) {
			fsm.AddState(summonSkillList[i]);
		}
		
		//Start
        fsm.ChangeState(fsm.defaultStateName, false);
    }
	
	/// <summary>
	/// State which is active while the summoner performs the 
	/// summoner skill action.
	/// </summary>
	public class ThunderSummonerAttackState : Enemy.SkillState
	{
		//Private Variables
		private ThunderFanProjectile currentFP;
		
		//Vectors
		private Vector2 spawnPosition;
		
		/// <summary>
		/// Initializes a new instance of the ThunderSummonerAttackState class.
		/// </summary>
		public ThunderSummonerAttackState(string newName, FSM newFSM, Enemy newEnt) : 
			base(newName, newFSM, newEnt, 0, 0, 0f, 0f, 0f, false)
		{
		}
		
		/// <summary>
		/// Called when this state is entered.
		/// </summary>
		public override void OnEnter()
		{
			base.OnEnter();
			
			parent.anim.Play("Charging");
			
			// Uses the standard windup while the Charging animation plays.
			windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);
		}
		
		/// <summary>
		/// Executes this state's skill.
		/// </summary>
		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			
			// Normalized time 0 restarts Cast from its beginning even if it is already playing.
			parent.anim.Play("Cast", -1, 0f);
			
			spawnPosition = parent.hurtBoxTransform.position;
			
			// One projectile for each step i of -1, 0 and 1 around targetVector, giving three in
			// total.
			for(int i = -1; i <= 1; i ++) {
				CreateThunderFan(spawnPosition, Globals.GetRotatedCircleVector(24, i, targetVector));
			}
			
			PoolManager.GetPoolItem<ParticleEffect>("LightningStart").Emit(1, (Vector3)(spawnPosition + targetVector), 
				null, Globals.GetRotationVector(targetVector));
			SoundManager.PlayAudioWithDistance("BallLightningEnd", spawnPosition, null, 24f, -1f, 1.25f);
		}
		
		private void CreateThunderFan(Vector2 givenPosition, Vector2 givenVector)
		{
			// Each projectile spawns half a unit out along its own direction.
			givenPosition += givenVector * 0.5f;
			currentFP = (ThunderFanProjectile)Projectile.CreateProjectile(parent, ThunderFanProjectile.Prefab, 
				givenPosition, Globals.GetRotationQuaternion(givenVector));
			
			currentFP.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
			currentFP.moveVector = givenVector;
			currentFP.transform.localScale *= 1.25f;
			currentFP.projectileCollisionModifier = 3f;
		}
	}
}
