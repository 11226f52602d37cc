/*
 * Builds the state machine for a fire rogue and defines its three skill states. InitFSM also
 * limits line-of-sight checks to walls and obstacles. The shuriken state throws a FireShuriken
 * that is given the closest target's hurt box. The flame rush is a DashState that takes over the
 * windup itself: it crouches while emitting fire bursts, then lays a fire wall that follows the
 * rogue during the dash and ends with a short-lived circular blast. The fire blast emits bursts
 * during a long windup and then fires a directed blast.
 */
using Chaos;
using UnityEngine;

public class FlameRogue : Rogue
{
	public override void InitFSM()
	{
		fsm = new FSM();
		
		fsm.defaultStateName = "Idle";
		attackSkillID = "FlameRogueAttack";
		
		fsm.AddState (new IdleState ("Idle", fsm, this));
		fsm.AddState (new GoBackState ("GoBack", fsm, this));
		fsm.AddState (new ChaseState ("Chase", fsm, this));
		fsm.AddState (new SurroundState ("Surround", fsm, this));
		fsm.AddState (new AttackStateRotational ("Attack", fsm, this));
		fsm.AddState (new EnemyHurtState("Hurt", fsm, this));
		fsm.AddState (new EnemyDeadState ("Dead", fsm, this));
		fsm.AddState (new EnemyFallState("Fall", fsm, this));
		fsm.AddState (new EnemyFrozenState("Frozen", fsm, this));
		fsm.AddState (new DashState ("Dash", fsm, this, 0, 10, 0f, 16f, 0.35f, true){allowReset = true, dashOverPits = true, onlyDashOverPits = true, castingAnimName = "Dash"});
		lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
		//skill states
		fsm.AddState (new FlameRogueFireShurikenState("FlameRogueFireShuriken", fsm, this, 0, 6, 3f, 8f, 7f, true));
		// Arguments are newReq, newPriority, newMin, newMax, newCD and newAuto. The shuriken above
		// needs a range of 3 to 8, while the rush and the blast work from range 0 to 6 and 0 to 5.
		fsm.AddState (new FlameRogueFlameRushState("FlameRogueFlameRush", fsm, this, 1, 5, 0f, 6f, 8f, true));
		fsm.AddState (new FlameRogueFireBlastState("FlameRogueFireBlast", fsm, this, 2, 7, 0f, 5f, 8f, true));

		//start our fsm's entry state
		fsm.ChangeState (fsm.defaultStateName, false);
	}
	
	public class FlameRogueFireShurikenState : SkillState
	{
		public FlameRogueFireShurikenState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true)
			: base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{
		}
		
		public override void OnEnter()
		{
			base.OnEnter();
			parent.movement.EndMovement();
			parent.anim.Play("Charging");
			windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime, false);
		}
		
		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			DeactivatePowerUpEffect();
			parent.anim.Play("Attack", -1, 1f);
			SoundManager.PlayAudioWithDistance("RogueAttack", parent.transform.position);
			FireShuriken currentFS = FireShuriken.Prefab.ChaosInst<FireShuriken>(parent.hurtBoxTransform.position);
			currentFS.parentObject = parent.gameObject;
			currentFS.parentEntity = parent;
			currentFS.attackBox.SetAttackInfo ( parent.skillCategory, skillID, 1 );
			currentFS.moveVector = targetVector;
			// The shuriken is given both a starting direction and the closest target's hurt-box
			// transform.
			currentFS.targetTrans = parent.closestTargetInfo.hurtBoxTransform;
		}
	}
	
	public class FlameRogueFlameRushState : DashState
	{
		Attack burstAttack;
		FireWall currentFW;
		Vector3 fireEmitRotation;
		/// <summary>
		/// Guards the end-of-dash burst so it fires only once per use.
		/// </summary>
		bool dashComplete;
		
		public FlameRogueFlameRushState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true)
			: base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{
			castingAnimName = "Crouch";
			playDashEffects = false;
			// playDashEffects is off here, and PlayDashEffects is instead called from Update when
			// the windup ends.
			usePowerUpEffect = true;
			trackTarget = false;
		}
		
		public override void OnEnter()
		{
			base.OnEnter();
			parent.movement.EndMovement();
			// Fire bursts are emitted opposite to the dash direction.
			fireEmitRotation = Globals.GetRotationVector(-dashVector);
			windupTime = StdWindupTime * 1.25f;
			windupStopwatchID = ChaosStopwatch.Begin(windupTime, false);
			// The exit timer starts at entry, so it spans the windup plus the standard exit time.
			exitStopwatchID = ChaosStopwatch.Begin(windupTime + StdExitTime, false);
			dashComplete = false;
			SoundManager.PlayAudioWithDistance("VacuumExplosionForm", parent.transform.position);
		}
		
		public override void Update()
		{
			// This state handles its own windup. It returns early every frame until the stopwatch
			// fires, so base.Update never runs during the crouch.
			if (!WindupCheck)
			{
				if (ChaosStopwatch.Check(windupStopwatchID))
				{
					windupComplete = true;
					PlayDashEffects();
					parent.anim.Play("Dash");
				}
				else
				{
					parent.anim.Play(castingAnimName);
					PoolManager.GetPoolItem<FireBurst>().EmitDouble(1, parent.transform.position, null, fireEmitRotation);
				}

				return;
			}
			
			base.Update();
			
			// On the first update after the base reports the dash is over, the rogue drops the
			// power-up effect and detonates the burst.
			if (!dashComplete && !isDashing)
			{
				dashComplete = true;
				DeactivatePowerUpEffect();
				CreateBurst(parent.transform.position);
			}
		}
		
		public override void FixedUpdate()
		{
			// Dash movement in base.FixedUpdate is held back until the windup is complete.
			if (WindupCheck)
			{
				base.FixedUpdate();
			}
		}
		
		public override void OnExit()
		{
			base.OnExit();
			if (currentFW != null)
			{
				// Stops the fire wall, even when the dash is interrupted partway.
				currentFW.StopWave(true);
			}
			// Unity's overloaded null check is false once the timed Destroy in CreateBurst has
			// run, so this only removes a burst that is still alive.
			if (burstAttack != null)
			{
				UnityEngine.Object.Destroy(burstAttack.gameObject);
			}
		}
		
		public override void PlayDashEffects()
		{
			currentFW = FireWall.Prefab.ChaosInst<FireWall>(parent.transform.position);
			currentFW.wavePoolSize = 8;
			currentFW.maxWaveCount = 8;
			// A zero moveVector combined with spawnTransform set to the rogue makes the wall's
			// waves spawn along the rogue's path rather than travel on their own.
			currentFW.moveVector = Vector2.zero;
			currentFW.spawnRate = 0.025f;
			currentFW.destroyDelay = 0.5f;
			currentFW.SetSkillData(parent.skillCategory, skillID, 2);
			currentFW.spawnWaveThroughStopLayermask = true;
			currentFW.stopLayerMask = ChaosCollisions.layerAllWallAndObst;
			currentFW.spawnTransform = parent.transform;
		}
		
		private void CreateBurst(Vector2 givenPosition)
		{
			burstAttack = Attack.CirclePrefab.ChaosInst<Attack>(givenPosition);
			// A circle attack scaled to 5 that lives for 0.125 s, long enough to hit anything
			// inside it at the moment of the explosion.
			burstAttack.transform.localScale = Vector3.one * 5f;
			burstAttack.SetAttackInfo(parent.skillCategory, skillID, 1);
			
			FireExplosion.SpawnExplosion((Vector3)givenPosition, 2f, 1f, 40, 50);
			PoolManager.GetPoolItem<ParticleEffect>("BurnMarkLargeEmitter").Emit(1, (Vector3)givenPosition, ParticleEffectOverrides.StartLifeTimeTwo);
			SoundManager.PlayAudioWithDistance("BlazingBlitzEnd", givenPosition, null, 24f, -1f, SoundManager.StandardPitchRange);
			UnityEngine.Object.Destroy(burstAttack.gameObject, 0.125f);
		}
	}
	
	public class FlameRogueFireBlastState : SkillState
	{
		Vector3 fireEmitRotation;
		
		public FlameRogueFireBlastState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true)
			: base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{
		}
		
		public override void OnEnter()
		{
			base.OnEnter();
			parent.movement.EndMovement();
			parent.anim.Play("Backhand", -1, 0f);
			// Windup is 1.5 times the standard length.
			windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.5f, false);
			fireEmitRotation = Globals.GetRotationVector(targetVector);
		}
		
		public override void WindupUpdate()
		{
			parent.anim.Play("Backhand", -1, 0f);
			// Holds the first frame of the backhand and emits a fire burst toward the target on
			// every windup frame.
			PoolManager.GetPoolItem<FireBurst>().EmitDouble(1, parent.hurtBoxTransform.position, null, fireEmitRotation);
		}
		
		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			DeactivatePowerUpEffect();
			parent.anim.Play("Backhand", -1,0.5f);
			FireBlast currentFB = FireBlast.Prefab.ChaosInst<FireBlast>(parent.hurtBoxTransform.position, Globals.GetRotationQuaternion(targetVector));
			currentFB.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
			// Knockback is overridden to push targets along targetVector.
			currentFB.attack.knockbackOverwriteVector = targetVector;
			currentFB.Blast();
		}
	}
}
