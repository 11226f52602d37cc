/*
 * Builds the state machine for a fire-themed lancer enemy and defines its three skill states as
 * nested classes. InitFSM creates a fresh FSM, registers shared movement, attack, damage and death
 * states alongside the skills, and then enters "Idle". Each skill overrides base hooks such as
 * OnEnter, WindupUpdate, ExecuteSkill and OnExit, which the base skill state calls in sequence.
 * The leap skill leaves a fire zone where it lands, the fireball skill lobs a fireball just short
 * of the closest target, and the slash skill charges the lance and launches a flying slash. The
 * fireball and slash states spawn effects at the lanceFireEmitter position, and the slash state
 * starts and stops that emitter.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public class FlameLancer : Lancer
{
	//this is so we can save a reference to the lance's ps
	public ParticleSystem lanceFireEmitter;
	
	public override void InitFSM()
	{
		// States are registered by name, so every AddState call must run before the closing
		// ChangeState looks up defaultStateName.
		fsm = new FSM();
		
		fsm.defaultStateName = "Idle";
		attackSkillID = "FlameLancerAttack";
		
		fsm.AddState (new IdleState ("Idle", fsm, this));
		fsm.AddState (new GoBackState ("GoBack", fsm, this));
		fsm.AddState (new ChaseState ("Chase", fsm, this));
		// multiAnimAttack is switched on only for the basic attack state.
		fsm.AddState (new LancerAttackStateRotational ("Attack", fsm, this){multiAnimAttack = true});
		fsm.AddState (new EnemyDeadState ("Dead", fsm, this));
		fsm.AddState (new EnemyHurtState ("Hurt", fsm, this));
		fsm.AddState (new EnemyFallState("Fall", fsm, this));
		fsm.AddState (new EnemyFrozenState("Frozen", fsm, this));
		fsm.AddState (new DashState ("Dash", fsm, this, 0, 10, 00f, 16f, 0.35f, true){allowReset = true, dashOverPits = true, onlyDashOverPits = true, castingAnimName = "Dash"});
		//skill states
		fsm.AddState (new FlameLancerThrownFireballState("FlameLancerThrownFireball", fsm, this, 0, 7, attackRadius * 0.6f, alertRadius, 7f));
		// Arguments follow the constructor order newReq, newPriority, newMin, newMax, newCD. The
		// fireball above uses a range from 60% of attackRadius up to alertRadius with a 7 s
		// cooldown, the spin uses 0 to 6, and the slash uses 0 to alertRadius with an 8 s
		// cooldown.
		fsm.AddState (new FlameLancerFireSpinState("FlameLancerFireSpin", fsm, this, 1, 9, 0f, 6f, 7f));
		fsm.AddState (new FlameLancerFlameSlashState ("FlameLancerFlameSlash", fsm, this, 2, 5, 0f, alertRadius, 8f));
		
		//start our fsm's entry state
		fsm.ChangeState (fsm.defaultStateName, false);
	}
	
	/// <summary>
	/// Leap attack that spawns a fire zone at the lancer's feet on landing. A zone that is still
	/// burning when the state ends is reset.
	/// </summary>
	public class FlameLancerFireSpinState : LancerLeapAttackState
	{
		private FireZone currentFZ;

		public FlameLancerFireSpinState(string newName, FSM newFSM, Lancer newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD)
			: base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD)
		{
			jumpOffset = -1f;
			// The landing phase lasts 0.75 s longer than the standard exit time, which gives the
			// crouch-land animation time to play out.
			landingStopwatch.SetDelay(0.75f + StdExitTime);
			useCastingCircle = false;
		}
		
		/// <summary>
		/// Replaces the base strike without calling it, so in this state this hook only plays the
		/// Charging animation.
		/// </summary>
		public override void CreateLanceStrike()
		{
			parent.anim.Play("Charging");
		}
		
		public override void OnEnter()
		{
			base.OnEnter();
			// Runs after base.OnEnter, so this quarter-length windup replaces any stopwatch ID
			// that the base stored.
			windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 0.25f, false);
		}
		
		public override void OnLanding()
		{
			base.OnLanding();
			currentFZ = FireZone.Prefab.ChaosInst<FireZone>(null, parent.transform.position);
			// Tags the zone's hits with this skill's category and ID.
			currentFZ.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
			CameraController.ShakeCamera(0.3f);
			// Layer -1 with normalized time 0 restarts CrouchLand from its first frame, even if it
			// was already playing.
			parent.anim.Play("CrouchLand", -1, 0f);
		}
		
		public override void OnExit()
		{
			base.OnExit();
			// currentFZ is null if the state exits before any landing. An expired zone is left
			// alone.
			if (currentFZ != null && !currentFZ.durationCompleted)
			{
				currentFZ.Reset();
			}
		}
	}
	
	public class FlameLancerThrownFireballState : Enemy.SkillState
	{
		/// <summary>
		/// Typed as FlameLancer rather than the base entity so lanceFireEmitter can be reached.
		/// </summary>
		private FlameLancer parent;
		private ThrownFireball currentFB;
		private Vector2 throwPosition;
		private Vector3 pointVector;
		
		public FlameLancerThrownFireballState(string newName, FSM newFSM, FlameLancer newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD)
			: base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD)
		{
			parent = newEnt;
			useTargetHurtBox = false;
		}
		
		public override void OnEnter()
		{
			base.OnEnter();
			parent.movement.EndMovement();
			parent.anim.Play("PointUp", -1, 0f);
			// Windup is half the standard length, and the exit phase is 1.25 times the standard
			// exit time.
			windupTime = StdWindupTime * 0.5f;
			windupStopwatchID = ChaosStopwatch.Begin(windupTime, false);
			exitTime = StdExitTime * 1.25f;
			pointVector = targetVector;
			// The vertical part is mirrored to be non-negative and then tilted further up before
			// the rotation is taken. For example, a targetVector of (1,-1) becomes (1,1), then
			// (1,2), which normalizes to about (0.45,0.89), so the throw always leans upward.
			if (pointVector.y < 0f)
			{
				pointVector.y *= -1f;
			}
			pointVector = Globals.GetRotationVector((pointVector + Vector3.up).normalized);
			parent.attack.transform.localEulerAngles = Vector3.zero;
			
			// Aims at the closest target, or at the lancer's own position when there is no target.
			// It then steps back by one targetVector, so a target at (10,0) with targetVector
			// (1,0) gives a landing point of (9,0).
			throwPosition = (parent.closestTargetInfo == null) ? parent.transform.position : parent.closestTargetInfo.position;
			throwPosition -= targetVector;
		}
		
		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			DeactivatePowerUpEffect();
			// Normalized time 1 snaps PointUp to its final pose at the moment of release.
			parent.anim.Play("PointUp", -1, 1f);
			CreateThrownFireball();
			PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(3, parent.lanceFireEmitter.transform.position);
			PoolManager.GetPoolItem<FireBurst>().EmitSingle(10, parent.lanceFireEmitter.transform.position, null, Globals.GetRotationVector(Vector3.up));
		}
		
		public override void OnExit()
		{
			base.OnExit();
		}
		
		private void CreateThrownFireball()
		{
			currentFB = ThrownFireball.Prefab.ChaosInst<ThrownFireball>(parent.lanceFireEmitter.transform.position, null);
			currentFB.spriteStartPosition = Vector2.up;
			currentFB.targetPosition = throwPosition;
			// pointVector, computed on entry, is passed as the fireball's initial orientation.
			currentFB.Initialize(parent.skillCategory, skillID, 1, pointVector);
		}
	}
	
	public class FlameLancerFlameSlashState : Enemy.SkillState
	{
		/// <summary>
		/// The slash state charges the lance fire emitter during windup and fires a slash that
		/// travels along targetVector.
		/// </summary>
		FlameSlash currentFS;
		Vector3 pointVector;
		private FlameLancer parent;
		
		public FlameLancerFlameSlashState(string newName, FSM newFSM, FlameLancer newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD)
			: base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD)
		{
			parent = newEnt;
		}
		
		public override void OnEnter()
		{
			base.OnEnter();
			parent.movement.EndMovement();
			// Windup is 1.25 times the standard length.
			windupTime = StdWindupTime * 1.25f;
			windupStopwatchID = ChaosStopwatch.Begin(windupTime, false);
			
			//face our target when starting our attack
			parent.FaceTarget(parent.transform.position + (Vector3)targetVector, parent.animFacingDirections, false);
			parent.anim.PlayDirectional("Attack" + parent.facingDirection);
			pointVector = Globals.GetRotationVector(targetVector);
			// The attack transform's rotation is negated when the lancer faces left, which mirrors
			// its angle with the sprite.
			parent.attack.transform.localEulerAngles = parent.isFacingRight ? pointVector : -pointVector;
			parent.lanceFireEmitter.Play();
			PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(3, parent.lanceFireEmitter.transform.position);
		}
		
		public override void WindupUpdate()
		{
			// Holds the attack animation at a quarter of the way through for every frame of the
			// windup.
			parent.anim.PlayDirectional("Attack" + parent.facingDirection, -1, 0.25f);
		}
		
		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			DeactivatePowerUpEffect();
			parent.anim.PlayDirectional("Attack" + parent.facingDirection, -1, 1f);
			CreateFlameSlash();
			SoundManager.PlayAudioWithDistance("StandardHeavySwing", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
			PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(6, parent.lanceFireEmitter.transform.position);
			// Stops the charge effect once the slash is released.
			parent.lanceFireEmitter.Stop();
			CameraController.ShakeCamera(0.2f);
		}
		
		public override void OnExit()
		{
			base.OnExit();
			// This stop also covers exits before ExecuteSkill, such as being hurt mid-windup,
			// which would otherwise leave the emitter playing.
			if (parent.lanceFireEmitter != null)
			{
				parent.lanceFireEmitter.Stop();
			}
		}
		
		private void CreateFlameSlash()
		{
			// Spawns the slash at the hurt box, rotated to face targetVector.
			currentFS = FlameSlash.Prefab.ChaosInst<FlameSlash>(parent.hurtBoxTransform.position, Globals.GetRotationQuaternion(targetVector));
			currentFS.parentObject = parent.gameObject;
			currentFS.parentEntity = parent;
			currentFS.attackBox.SetAttackInfo ( parent.skillCategory, skillID, 1 );
			// Knockback and movement both use targetVector, so the slash pushes targets along its
			// own flight direction.
			currentFS.attackBox.knockbackOverwriteVector = targetVector;
			currentFS.moveVector = targetVector;
			currentFS.moveSpeed = 20f;
			currentFS.flyTime = 0.6f;
		}
	}
}
