/*
 * Builds the state machine for a frost-casting mage and defines its three attack states. InitFSM
 * registers shared movement, damage and fall states, a generic attack check aimed at the ice-shard
 * state, and two skill states, then enters Idle. The ice-shard state creates a three-shard spread,
 * waits a short stopwatch before pointing the shards, and then fires each one at a fixed speed.
 * The frost blast and blizzard states hold the first frame of their clip during windup and jump to
 * the clip's end when the skill executes.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class FrostMage : Mage
{
	#region FSM
	public override void InitFSM()
	{
		fsm = new FSM();
		// The default name must match a registered state, because the final ChangeState enters it.
		fsm.defaultStateName = "Idle";
		
		fsm.AddState(new IdleState("Idle", fsm, this));
		fsm.AddState(new GoBackState("GoBack", fsm, this));
		fsm.AddState(new ChaseState("Chase", fsm, this));
		fsm.AddState(new RepositionState("Reposition", fsm, this));
		fsm.AddState(new EnemyDeadState("Dead", fsm, this));
		fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
		fsm.AddState(new EnemyFallState("Fall", fsm, this));
		
		// attackStateName must equal the name the spread-shot state is registered under below.
		fsm.AddState(new BaseAttackCheckState("Attack", fsm, this){attackCD = 3.25f, attackStateName = "FrostMageIceShard"});
		
		//Add States here
		fsm.AddState(new FrostMageSpreadShotState("FrostMageIceShard", fsm, this));
		// The numbers are passed as newReq, newPriority, newMin, newMax and newCD, so both skills
		// reach out to attackRadius and use cooldowns of 6 and 9.
		fsm.AddState(new FrostMageFrostBlast("FrostMageFrostBlast", fsm, this, 1, 5, 0, attackRadius, 6));
		fsm.AddState(new FrostMageBlizzard("FrostMageSummonBlizzard", fsm, this, 2, 6, 0, attackRadius, 9));
		
		// This runs last so that every state it could lead to is already registered.
		fsm.ChangeState(fsm.defaultStateName);
	}
	#endregion
	
	#region States
	public class FrostMageSpreadShotState : BaseSpreadShotState
	{
		private int pointedStopwatchID;
		private bool queuePointed;
		private float projectileSpeed = 20.0f;
		/// <summary>
		/// Delay between the base creation finishing and the shards being pointed.
		/// </summary>
		private float pointedTime = 0.25f;
		
		public FrostMageSpreadShotState (string newName, FSM newFSM, Enemy newEnt): base(newName, newFSM, newEnt)
		{
			projectilePrefab = IceShard.Prefab;
			castingAnimName = "Backhand";
			projectileCount = 3;
		}

		public override void OnEnter()
		{
			// This is set before base.OnEnter, so anything the base entry reads from holdTime
			// already sees half the standard windup.
			holdTime = StdWindupTime * 0.5f;
			base.OnEnter();
		}
		
		public override void InitalizeAttack()
		{
			base.InitalizeAttack();
			// Clearing the flag for each attack makes the next CreateAllProjectiles call start a
			// fresh pointing delay.
			queuePointed = false;
		}
		
		/// <summary>
		/// This returns true only once the base creation is done and the pointing stopwatch has
		/// expired. For example, the first call after the base succeeds starts a 0.25 s stopwatch
		/// and returns false. Later calls return false until Check passes; then every live shard is
		/// pointed and the method returns true.
		/// </summary>
		public override bool CreateAllProjectiles()
		{
			if(!base.CreateAllProjectiles())
				return false;

			if(!queuePointed)
			{
				queuePointed = true;
				pointedStopwatchID = ChaosStopwatch.Begin(pointedTime);
				return false;
			}
			else
			{
				if(!ChaosStopwatch.Check(pointedStopwatchID))
					return false;
				
				foreach(Projectile p in projectileList)
				{
					// Null entries are skipped rather than cast, so the other shards are still
					// pointed.
					if(p == null)
						continue;
					
					((IceShard)p).PointIceShard(p.moveVector, true);
				}
				
				return true;
			}
		}
		
		public override void FireProjectile(Projectile givenProj)
		{
			if(givenProj == null)
				return;
			
			// The speed is set before ReleaseIceShard, so the shard is released at 20.
			givenProj.moveSpeed = projectileSpeed;
			
			(givenProj as IceShard).ReleaseIceShard(givenProj.moveVector);
			
			CameraController.ShakeCamera(0.25f);
		}
	}
	
	/// <summary>
	/// A point-blank skill that spawns its blast at entry, holds the pose through the windup, and
	/// triggers the blast at execution.
	/// </summary>
	public class FrostMageFrostBlast : SkillState
	{
		private FrostBlast currentFB;
		
		public FrostMageFrostBlast(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true): base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{
		}

		public override void OnEnter()
		{
			base.OnEnter();
			
			parent.movement.EndMovement();
			
			parent.anim.Play("PBAoE", -1, 0);
			
			CreateFrostBlast();
			
			// The windup is twice the standard length. exitTime is half the standard exit time
			// plus 0.5 s, so a standard exit of 1 s would give 1.0 s.
			windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 2.0f);
			
			exitTime = (StdExitTime * 0.5f) + 0.5f;
		}
		
		public override void OnExit()
		{
			base.OnExit();
			
			// The blast's attacks are ended on every exit, including one that cuts the windup
			// short.
			if(currentFB != null)
				currentFB.EndAllAttacks();
		}

		public override void WindupUpdate()
		{
			// Replaying at normalized time 0 on every windup tick pins the pose at the start of
			// PBAoE until ExecuteSkill jumps to time 1.
			parent.anim.Play("PBAoE", -1, 0);
		}

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			
			//Deactivate powerup effect
			DeactivatePowerUpEffect();
			
			// currentFB comes from OnEnter, so this relies on OnEnter having run first.
			currentFB.Blast();
			
			parent.anim.Play("PBAoE", -1, 1);
			
			SoundManager.PlayAudioWithDistance("BlizzardShort", currentFB.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
			
			CameraController.ShakeCamera(1.0f);
		}
		
		public override void ExitTransition()
		{
			// After the blast, the mage moves straight to Reposition.
			fsm.ChangeState("Reposition", false);
		}
		
		private void CreateFrostBlast()
		{
			// The blast is placed one targetVector away from the hurt box and rotated along it;
			// the Vector3 cast gives it a z of 0.
			currentFB = ChaosInst<FrostBlast>(FrostBlast.Prefab, parent.hurtBoxTransform.position + (Vector3)targetVector, Globals.GetRotationQuaternion(targetVector));
			currentFB.attack.SetAttackInfo(parent.skillCategory, skillID);
		}
	}
	
	public class FrostMageBlizzard : BlizzardState
	{
		/// <summary>
		/// This holds the constructor's Mage argument; the animation calls below go through it.
		/// </summary>
		private Mage parent;

		public FrostMageBlizzard(string newName, FSM newFSM, Mage newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true): base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{
			parent = newEnt;
			// castingAnimName drives all three Play calls, so changing it changes the windup pose
			// and the cast pose together.
			castingAnimName = "Summon";
			maxHits = 10;
		}
		
		public override void OnEnter()
		{
			base.OnEnter();

			parent.anim.Play(castingAnimName, -1, 0);
		}

		public override void WindupUpdate()
		{
			parent.anim.Play(castingAnimName, -1, 0);
		}

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			
			// Normalized time 1 jumps to the end of the clip once the blizzard executes.
			parent.anim.Play(castingAnimName, -1, 1);
		}
	}
	#endregion
}
