/*
 * Sets up the thunder mage's state machine and defines its three spell states as nested classes.
 * The regular attack check runs the ion spread state after a 3.25 cooldown, while the thunder wave
 * and thunder blast states are registered with their own requirement, priority, range and cooldown
 * values. Each state stops the mage's movement on entry, waits out a windup stopwatch, and then
 * spawns its projectile or area objects in ExecuteSkill. The ion spread is different: its spikes
 * are spawned at entry and only released or aborted later.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;
using Rewired;
using Chaos;

public class ThunderMage : Mage
{
	public ThunderMage()
	{
	}

	public override void InitFSM()
	{
		fsm = new FSM();
		fsm.defaultStateName = "Idle";

		fsm.AddState(new IdleState("Idle", fsm, this));
		fsm.AddState(new GoBackState("GoBack", fsm, this));
		fsm.AddState(new ChaseState("Chase", fsm, this));
		fsm.AddState(new RepositionState("Reposition", fsm, this));
		fsm.AddState(new EnemyDeadState("Dead", fsm, this));
		fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
		fsm.AddState(new EnemyFallState("Fall", fsm, this));
		fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));

		fsm.AddState(new BaseAttackCheckState("Attack", fsm, this) { attackCD = 3.25f, attackStateName = "ThunderMageIonSpread" });
		fsm.AddState(new ThunderMageIonSpreadState("ThunderMageIonSpread", fsm, this));
		fsm.AddState(new ThunderMageThunderWaveState("ThunderMageThunderWave", fsm, this, 1, 5, 0f, attackRadius, 7.5f));
		fsm.AddState(new ThunderMageThunderBlastState("ThunderMageThunderBlast", fsm, this, 2, 9, 0f, attackRadius, 8f));

		fsm.ChangeState(fsm.defaultStateName, false);
	}

	public class ThunderMageIonSpreadState : SkillState
	{
		private Vector2 spawnPosition;
		private Vector2 targetOffset;
		private IonSpike currentIS;
		private bool ionReleased;
		/// <summary>
		/// The array is reused across casts. OnEnter overwrites all three slots before they are
		/// read again.
		/// </summary>
		private IonSpike[] ionArray = new IonSpike[3];

		public ThunderMageIonSpreadState(string newName, FSM newFSM, Enemy newEnt) 
			: base(newName, newFSM, newEnt, 0, 0, 0f, 0f, 0f, false)
        {
        }

		// has the mage pop out three ion spikes in front of him, they seek out the player
		public override void OnEnter()
		{
			base.OnEnter();
			parent.movement.EndMovement();
			parent.anim.Play("CastAlt");

			windupTime = StdWindupTime * 1.75f;
			// The spikes get their own delay stopwatch of the same length, so they hold until the
			// windup ends together with the state.
			windupStopwatchID = ChaosStopwatch.Begin(windupTime);

			spawnPosition = parent.hurtBoxTransform.position.ToVector2();
			// This is half a unit sideways. Spikes spawn at the center line and at ±0.5 to either
			// side, each 0.75 ahead of the hurt box along targetVector.
			targetOffset = (Globals.GetPerpendicular(targetVector, true) * 0.5f);
			ionArray[0] = CreateIonSpike(spawnPosition, targetVector);
			ionArray[1] = CreateIonSpike(spawnPosition + targetOffset, targetVector);
			ionArray[2] = CreateIonSpike(spawnPosition - targetOffset, targetVector);
			ionReleased = false;
		}

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			DeactivatePowerUpEffect(false);
			parent.anim.Play("Cast");
			ionReleased = true;
		}

        public override void OnExit()
        {
            base.OnExit();
            // If the state is left before ExecuteSkill runs, for example on being hurt, the
            // waiting spikes are aborted instead of firing.
            if (!ionReleased)
            {
				for (int i = ionArray.Length - 1; i >= 0; i--) 
				{
					if (ionArray[i] != null) { ionArray[i].AbortSpike(); }
				}
            }
        }

        private IonSpike CreateIonSpike(Vector2 givenPosition, Vector2 givenVector)
		{
			currentIS = this.ChaosInst<IonSpike>(IonSpike.Prefab, givenPosition + (givenVector * 0.75f));
			currentIS.SetSkillInfo(parent.skillCategory, skillID, false);
			currentIS.attackVector = givenVector;
			currentIS.delayStopwatchID = ChaosStopwatch.Begin(windupTime);
			// Spikes can seek one unit farther than the mage's attack radius.
			currentIS.maxRange = parent.attackRadius + 1f;
			currentIS.intervalCount = 5;
			return currentIS;
        }
	}

	// thunder wave, short projectiles that emit lightning when they hit the ground.
	public class ThunderMageThunderWaveState : SkillState
	{
		private ThunderWave currentTW;
		public ThunderMageThunderWaveState(
			string newName,
			FSM newFSM,
			Enemy newEnt,
			int newReq,
			int newPriority,
			float newMin,
			float newMax,
			float newCD
			) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true) 
		{
			castingAnimName = "Drop";
			useTargetHurtBox = false;
        }

		public override void OnEnter()
		{
			base.OnEnter();
			parent.movement.EndMovement();
			parent.anim.PlayDirectional(castingAnimName);
			// The windup here is 25% longer than standard.
			windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.25f);
		}

        public override void WindupUpdate()
        {
            parent.anim.PlayDirectional(castingAnimName);
        }

        public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			parent.anim.PlayDirectional(castingAnimName, -1, 0.5f);
			CreateThunderWave(parent.transform.position.ToVector2(), targetVector);
		}

		private void CreateThunderWave(Vector2 givenPosition, Vector2 givenVector)
		{
			// The wave starts 0.75 units ahead of the mage along the aim direction.
			currentTW = this.ChaosInst<ThunderWave>(ThunderWave.Prefab, givenPosition + (givenVector * 0.75f));
			currentTW.moveVector = givenVector;
			currentTW.SetSkillData(parent.skillCategory, skillID, -1, false, false);

			currentTW.maxWaveCount = 7;
			// The pool size matches the max wave count of 7.
			currentTW.wavePoolSize = 7;
			currentTW.burstScale = 1.25f;
			currentTW.spacing = 1.5f;
			currentTW.spawnRate = 0.125f;
		}
	}

	public class ThunderMageThunderBlastState : SkillState
	{
		private ThunderBlast currentTB;
		private Vector2 targetPosition;
		private int atkStopwatchID;
		private float burstRadius = 2f;
		private int atkCount = 3;

		public ThunderMageThunderBlastState(
			string newName,
			FSM newFSM,
			Enemy newEnt,
			int newReq,
			int newPriority,
			float newMin,
			float newMax,
			float newCD
			) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
		{
			castingAnimName = "Drop";
			useTargetHurtBox = false;
		}

		// skill that drops three targeted thunder blasts near the position of the closest target, one after another.
		public override void OnEnter()
		{
			base.OnEnter();
			parent.movement.EndMovement();
			parent.anim.PlayDirectional(castingAnimName);
			windupTime = StdWindupTime * 1.25f;
			windupStopwatchID = ChaosStopwatch.Begin(windupTime);
			// This stopwatch starts after the windup and repeats atkCount times with a windupTime
			// spacing. Each Ready drops one blast, and Done ends the skill.
			atkStopwatchID = ChaosStopwatch.Begin(windupTime, true, windupTime, atkCount);
		}

        public override void ExecuteSkill()
        {
			switch (ChaosStopwatch.CheckInterval(atkStopwatchID))
			{
				case StopwatchState.Ready:
					parent.anim.PlayDirectional(castingAnimName, -1, 0.5f);
					// The target is refreshed before every blast so later drops follow a moving
					// target. If UpdateTargetInfo returns null, the blast falls on the mage's own
					// position.
					targetPosition = parent.UpdateTargetInfo() == null ? parent.transform.position.ToVector2() : parent.closestTargetInfo.position.ToVector2();
					// Each blast lands at a random point within one unit of the target.
					CreateThunderBlast(targetPosition + Random.insideUnitCircle, 0.5f);
					break;
				case StopwatchState.Done:
					base.ExecuteSkill();
					DeactivatePowerUpEffect(false);
					break;
			}
		}

		private void CreateThunderBlast(Vector2 givenPosition, float givenDelay)
		{
			// create a target circle on the floor, then drop a thunder blast that functions as the hitbox
			CastingCirclePool.Spawn("Draw", givenPosition, true, parent.gameObject, false, true, givenDelay, burstRadius, 0f, CastingCircle.enemyColorDim, 0f);
			currentTB = Globals.ChaosInst<ThunderBlast>(ThunderBlast.Prefab, null, givenPosition);
			currentTB.SetSkillData(parent.skillCategory, skillID, 1, false);
			currentTB.atkRadius = burstRadius;
			currentTB.delayTime = givenDelay;
		}
	}
}
