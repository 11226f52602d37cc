/*
 * Builds the earth summoner's state machine and its ranged attack, a fast volley of earth shots.
 * InitFSM registers movement, reaction and attack states, plus three summon skills that are kept
 * in summonSkillList and also added as states, then enters the default state.
 * EarthSummonerAttackState starts a windup stopwatch on entry, then on execution runs an interval
 * stopwatch and spawns one EarthShot each time it reports Ready.
 */
using UnityEngine;
using static ChaosStopwatch;

public class EarthSummoner : Summoner
{
	public override void InitFSM()
	{
		fsm = new FSM { defaultStateName = "Idle" };
		fsm.AddState(new IdleState("Idle", fsm, this));
		fsm.AddState(new GoBackState("GoBack", fsm, this));
		fsm.AddState(new ChaseState("Chase", fsm, this));
		fsm.AddState(new SummonerHurtState("Hurt", fsm, this));
		fsm.AddState(new EnemyFallState("Fall", fsm, this));
		fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
		fsm.AddState(new SummonerDeadState("Dead", fsm, this));
		fsm.AddState(new RepositionState("Reposition", fsm, this));
		fsm.AddState(new FleeState("Flee", fsm, this) { roamDistance = 5f });
		// attackStateName must equal the name given to the state registered on the next line.
		fsm.AddState(new Mage.BaseAttackCheckState("Attack", fsm, this) { attackStateName = "EarthSummonerAttack", attackCD = 3f });
		fsm.AddState(new EarthSummonerAttackState("EarthSummonerAttack", fsm, this));
		summonSkillList.Add(new SummonerMinionState("EarthSummonerMinion", fsm, this, 0, 1, 0f, 12f, 10f) { minionPrefab = EarthMinion.Prefab, maxMinionCount = 1 });
		summonSkillList.Add(new SummonerSeekerState("EarthSummonerSeeker", fsm, this, 1, 1, 0f, 12f, 8f) { seekerPrefab = EarthSeeker.Prefab, maxMinionCount = 1 });
		summonSkillList.Add(new SummonerSummonState("EarthSummonerZoner", fsm, this, 2, 1, 0f, 12f, 12f) { enemyPrefabKey = "EarthZoneEnemy", maxMinionCount = 1, healthValue = 50 });

		for (int i = 0; i < summonSkillList.Count; i++)
		{
			fsm.AddState(summonSkillList[i]);
		}

		// Runs only after every state, summon skills included, has been added, so the default Idle
		// state already exists.
		fsm.ChangeState(fsm.defaultStateName);
	}

	public class EarthSummonerAttackState : SkillState
	{
		EarthShot currentES;
		Vector2 spawnPosition;
		int atkStopwatchID, atkCount = 5;
		float atkInterval = 0.1f;
		bool atkStarted;

		public EarthSummonerAttackState(string newName, FSM newFSM, Enemy newEnt) : base(newName, newFSM, newEnt) { }

		public override void OnEnter()
		{
			base.OnEnter();

			parent.anim.Play("Charging");

			windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime);
			// Cleared on each entry so the next ExecuteSkill call starts a new interval stopwatch
			// instead of reading the finished one.
			atkStarted = false;
		}

		public override void ExecuteSkill()
		{
			//Check or Start stopwatch
			if (!atkStarted)
			{
				atkStarted = true;
				// Interval stopwatch built from atkInterval (0.1) and atkCount (5); every later
				// call reads it through CheckInterval.
				atkStopwatchID = ChaosStopwatch.Begin(0, true, atkInterval, atkCount);
				parent.anim.Play("Cast", -1, 0f); //Want to synch Cast anim with atk
			}

			switch (ChaosStopwatch.CheckInterval(atkStopwatchID))
			{
				case StopwatchState.Ready:

					CreateEarthShot(parent.transform.position, targetVector);
					CameraController.ShakeCamera(0.15f);

					break;
				case StopwatchState.Done:

					// The base skill logic runs only once the stopwatch reports Done; calls that
					// get neither Ready nor Done do nothing.
					base.ExecuteSkill();

					break;
			}
		}

		void CreateEarthShot(Vector2 givenPosition, Vector2 givenVector)
		{
			// Picks a point 0.75 units from the summoner in a random direction, then passes the
			// path to it through GetLinecastVector against all collision layers.
			spawnPosition = givenPosition + Random.insideUnitCircle.normalized * 0.75f;
			spawnPosition = Globals.GetLinecastVector(givenPosition, spawnPosition, ChaosCollisions.layerAll);

			currentES = (EarthShot)Projectile.CreateProjectile(parent, EarthShot.Prefab, spawnPosition);
			currentES.attackBox.SetAttackInfo(parent.skillCategory, skillID);
			currentES.targetVector = givenVector;
			currentES.moveSpeed = 24f;
			currentES.spawnOffset = Vector2.up;
			currentES.riseTime = 0.25f;
			currentES.delayTime = 0.4f;

			SoundManager.PlayWithDistAndSPR("EarthPebble", spawnPosition);

			//Particles
			PoolManager.GetPoolItem<RockBurstDirectionalEffect>().Emit(2, spawnPosition - Vector2.up);
			PoolManager.GetPoolItem<FloorCrackEffect>().Crack(spawnPosition, 0f, 0.5f, 0.5f, FloorCrackEffectType.Small);
		}
	}
}
