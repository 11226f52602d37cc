/*
 * Builds the state machine for a fire mage and defines its three spell states. The basic "Attack"
 * check state routes to the fire-arc spread shot, with a 3.25 s attack cooldown. The spread shot
 * creates fire arcs while holding, alternates their curve side, and releases them at a fixed
 * speed. The ignition-orb state adds sound and camera shake on top of the base spread-shot flow.
 * The fire-pillar state places a delayed pillar near the closest target as soon as it is entered,
 * and afterwards always hands control to "Reposition".
 */
using Chaos;
using Chaos.VectorExtensions;
using UnityEngine;

public class FlameMage : Mage
{
	public override void InitFSM()
	{
		fsm = new FSM();
		
		fsm.defaultStateName = "Idle";
		
		fsm.AddState (new IdleState ("Idle", fsm, this));
		fsm.AddState (new GoBackState ("GoBack", fsm, this));
		fsm.AddState (new ChaseState ("Chase", fsm, this));
		fsm.AddState (new RepositionState ("Reposition", fsm, this));
		fsm.AddState (new EnemyDeadState ("Dead", fsm, this));
		fsm.AddState (new EnemyHurtState ("Hurt", fsm, this));
		fsm.AddState (new EnemyFallState("Fall", fsm, this));
		fsm.AddState (new EnemyFrozenState("Frozen", fsm, this));
		// The named fire-arc state is registered with all-zero requirement, priority, range and
		// cooldown, so this check state's attackCD is what paces it.
		fsm.AddState (new BaseAttackCheckState ("Attack", fsm, this){attackCD = 3.25f, attackStateName = "FlameMageFireArc"});
		//skill states
		fsm.AddState (new FlameMageSpreadShotState ("FlameMageFireArc", fsm, this));
		// Arguments are newReq, newPriority, newMin, newMax and newCD. The pillar can be cast from
		// range 0, while the orb needs at least 2 units of distance.
		fsm.AddState (new FlameMageFirePillarState("FlameMageFirePillar", fsm, this, 1, 5, 0f, attackRadius, 6f));
		fsm.AddState (new FlameMageIgnitionOrbState("FlameMageIgnitionOrb", fsm, this, 2, 6, 2f, attackRadius, 7f));
		
		
		//start our fsm's entry state
		fsm.ChangeState (fsm.defaultStateName, false);
	}
	
	public class FlameMageSpreadShotState : BaseSpreadShotState
	{
		FireArc currentFA;
		/// <summary>
		/// Flipped after each created arc, so successive arcs curve to alternating sides.
		/// </summary>
		bool positiveArc = false;
		Vector3 fireEmitRotation;
		/// <summary>
		/// Pooled burst effect that is fetched lazily and reused for every emission within one use
		/// of the state.
		/// </summary>
		FireBurst currentFB;
		float projectileSpeed = 16f;
		
		public FlameMageSpreadShotState(string newName, FSM newFSM, Enemy newEnt)
			: base(newName, newFSM, newEnt, 0, 0, 0f, 0f, 0f)
		{
			projectilePrefab = FireArc.Prefab;
			projectileCount = 1;
			waveCount = 5;
			waveTime = 0.025f;
			castingAnimName = "CastAlt";
			loopingCastingAnim = true;
			
			trackTarget = false;
		}
		
		public override void OnEnter()
		{
			// Restores the hold time that ExtraFireSettings zeroed during the previous use, and is
			// assigned before base.OnEnter runs.
			holdTime = StdWindupTime;
			base.OnEnter();
			fireEmitRotation = Globals.GetRotationVector(targetVector);
			SoundManager.PlayAudioWithDistance("FireChargeup", parent.transform.position);
		}
		
		public override void OnProjectileHold()
		{
			base.OnProjectileHold();
			EmitFireBurst();
		}
		public override void ExtraCreateSettings(Projectile givenProj)
		{
			EmitFireBurst();
			currentFA = givenProj as FireArc;
			currentFA.positiveApproach = positiveArc;
			positiveArc = !positiveArc;
			currentFA.targetVector = targetVector;
			currentFA.flyTime = 0.75f;
			currentFA.arcRange = UnityEngine.Random.Range(2.5f, 5f);
			currentFA.FlipSprite(targetVector);
			// Arcs are created disabled and only start moving when ExtraFireSettings enables them.
			currentFA.enabled = false;
		}
		
		public override void ExtraFireSettings(Projectile givenProj)
		{
			givenProj.moveSpeed = projectileSpeed;
			givenProj.enabled = true;
			SoundManager.PlayAudioWithDistance("MageFireballRelease", parent.transform.position);
			CameraController.ShakeCamera(0.25f);
			EmitFireBurst();
			// Zeroed once an arc fires. OnEnter sets it back to StdWindupTime for the next use.
			holdTime = 0f;
		}

		public override void OnExit()
		{
			base.OnExit();
			// Clearing this reference makes the next use fetch a fresh pooled burst.
			currentFB = null;
		}

		private void EmitFireBurst()
		{
			if (currentFB == null)
			{
				currentFB = PoolManager.GetPoolItem<FireBurst>();
			}

			currentFB.EmitDouble(1, parent.hurtBoxTransform.position, null, fireEmitRotation);
		}
	}
	
	public class FlameMageIgnitionOrbState : BaseSpreadShotState
	{
		public FlameMageIgnitionOrbState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD)
			: base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD)
		{
			projectilePrefab = IgnitionOrb.Prefab;
			castingAnimName = "PBAoE";
			projectileCount = 5;
			castTime = 0f;
			holdTime = StdWindupTime;
			totalPositionCount = 24;
		}
        
		/// <summary>
		/// The formation sound plays only when the base reports that the projectiles were created.
		/// </summary>
		public override bool CreateAllProjectiles()
		{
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
			CameraController.ShakeCamera(0.25f);
			SoundManager.PlayAudioWithDistance("MageFireballRelease", parent.transform.position);
		}
	}
	
	/// <summary>
	/// The pillar is spawned on entry with a delay equal to this state's windup, so it erupts when
	/// the raise animation completes.
	/// </summary>
	public class FlameMageFirePillarState : Enemy.SkillState
	{
		FirePillar currentFP;
		
		public FlameMageFirePillarState(string newName, FSM newFSM, Mage newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD)
			: base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD)
		{
			castingAnimName = "Raise";
		}
		
		public override void OnEnter()
		{
			base.OnEnter();
			parent.movement.EndMovement();
			
			parent.anim.Play(castingAnimName, -1, 0f);
			// Windup and exit both last twice their standard lengths.
			windupTime = StdWindupTime * 2f;
			windupStopwatchID = ChaosStopwatch.Begin(windupTime, false);
			exitTime = StdExitTime * 2f;
			
			CreateFirePillar();
		}
		
		public override void WindupUpdate()
		{
			// Pins the Raise animation to its first frame for the whole windup.
			parent.anim.Play(castingAnimName, -1, 0f);
		}
		
		public override void ExitTransition()
		{
			// Always moves on to Reposition instead of the default transition.
			fsm.ChangeState("Reposition", false);
		}
		
		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			DeactivatePowerUpEffect();
			parent.anim.Play(castingAnimName, -1, 1);
		}
		
		public override void OnExit()
		{
			base.OnExit();
			if (currentFP != null)
			{
				// The pillar is cancelled only when the mage is hurt or killed. Any other exit
				// leaves it to run its 2.5 s duration.
				if (fsm.nextStateName == "Hurt" || fsm.nextStateName == "Dead")
				{
					currentFP.Reset();
				}
			}
		}
		
		private void CreateFirePillar()
		{
			// Placed at the closest target's position plus a random offset.
			currentFP = FirePillar.Prefab.ChaosInst<FirePillar>((Vector2)(parent.closestTargetInfo.position + VectorExtension.Randomize(Vector3.zero, 1f, 0.5f, 1f)));
			currentFP.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
			currentFP.delay = windupTime;
			currentFP.duration = 2.5f;
		}
	}
}
