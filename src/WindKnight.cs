/*
 * The WindKnight enemy builds its state machine from generic enemy states plus three skills: an
 * air shield, a wind slash projectile and a lunge that trails an air wave. The air shield and the
 * shield dash are linked through the parent. While the shield is up it overrides the health's
 * evade stat. When an evade fires, control passes to the shield dash if that dash is ready, and
 * otherwise the shield breaks. Leaving the dash also breaks the shield, so BreakShield is the
 * shared teardown. InitFSM must assign both state fields before either state reaches the other
 * through the parent.
 */
using System.Collections;
using Chaos.AnimatorExtensions;
using UnityEngine;

public class WindKnight : Knight {
	#region Air_Shield
	/// <summary>
	/// Assigned in InitFSM, so each of the two linked states can reach the other through its
	/// parent.
	/// </summary>
	protected WindKnightShieldDashState shieldDashState;
	protected WindKnightAirShieldState airShieldState;
	
	public class WindKnightAirShieldState : Enemy.SkillState {
		public WindKnightAirShieldState(string newName, FSM newFSM, WindKnight newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) {
			parent = newEnt;
			requireLineOfSight = false;
			// One modifier object is built here and reused, so the same instance is added in
			// EvadeOn and removed in BreakShield.
			evadeMod = new NumVarStatMod(skillID, 1f, 10, VarStatModType.Override);
		}
		
		/// <summary>
		/// The shield lasts at most 4 seconds, and the 0.25 s audio stopwatch limits the WindCircle
		/// loop sound to once per quarter second.
		/// </summary>
		ChaosQuickStopwatch durationStopwatch = new ChaosQuickStopwatch(4f);
		NumVarStatMod evadeMod;
		ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.25f);
		ParticleEffect currentEffect;
		/// <summary>
		/// True from EvadeOn until BreakShield; IsReady refuses the skill while it is set, so the
		/// shield cannot be recast while it is up.
		/// </summary>
		bool evadeActive;
		public WindKnight parent;
		
		public override bool IsReady() {
			if (!base.IsReady()) {return false;}
			if (evadeActive) {return false;}
			
			return true;
		}
		
		public override void OnEnter() {
			base.OnEnter();
			
			parent.movement.EndMovement();
			parent.anim.Play("ChargeAlt", -1, 0f);
			
			evadeActive = false;
		}
		
		public override void WindupUpdate() {
			base.WindupUpdate();
			parent.anim.Play("ChargeAlt", -1, 0f);
		}
		
		public override void OnExit() {
			base.OnExit();
			
			// When WindupCheck is false on exit, the shield is torn down here, which also starts
			// the cooldown.
			if (!WindupCheck) {
				BreakShield();
			}
		}
		
		public override void ExecuteSkill() {
			base.ExecuteSkill();
			parent.anim.Play("ChargeAlt", -1, 0.5f);
			DeactivatePowerUpEffect();
			
			PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(5, parent.hurtBoxTransform.position, ParticleEffectOverrides.StartSpeed1p5);
			PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 0.5f, emitPosition: parent.transform.position);
			CameraController.ShakeCamera(0.3f);
			SoundManager.PlayAudioWithDistance("WindArrowStart", parent.transform.position);
			SoundManager.PlayAudioWithDistance("TornadoEnd", parent.transform.position, overridePitch: Random.Range(0.75f, 0.85f));
			// The shield runs as a coroutine on the parent entity, so it keeps ticking after the
			// state machine leaves this state.
			parent.StartCoroutine(EvadeOn());
		}
		
		void OnEvade() {
			PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(6, parent.hurtBoxTransform.position);
			SoundManager.PlayAudioWithDistance("TornadoEnd", parent.transform.position, overridePitch: Random.Range(0.75f, 0.85f));
			
			if (parent.health != null) {
				// Unsubscribing first means one shield reacts to only a single evade.
				parent.health.evadeEventHandlers -= OnEvade;
			}
			
			// The shield hands off to the shield dash when that dash is ready, and otherwise
			// simply breaks.
			if (parent.shieldDashState.IsReady()) {
				fsm.ChangeState("WindKnightShieldDash");
			}
			else {
				BreakShield();
			}
		}
		
		public void BreakShield() {
			evadeActive = false;
			
			if (parent.health != null) {
				parent.health.evadeStat.Modify(evadeMod, false);
			}
			
			if (currentEffect != null && currentEffect.gameObject != null) {
				currentEffect.Stop();
				// The delayed destroy lets particles already emitted fade out after Stop.
				Object.Destroy(currentEffect.gameObject, 1.5f);
			}
			
			SoundManager.PlayAudioWithDistance("TornadoEnd", parent.transform.position, overridePitch: Random.Range(0.75f, 0.85f));
			StartCooldown();
		}
		
		IEnumerator EvadeOn() {
			if (parent.health == null) {yield break;}
			
			evadeActive = true;
			parent.health.evadeStat.Modify(evadeMod, true);
			// Removing the handler before adding it keeps it subscribed only once, even if EvadeOn
			// runs again.
			parent.health.evadeEventHandlers -= OnEvade;
			parent.health.evadeEventHandlers += OnEvade;
			currentEffect = Globals.ChaosInst<ParticleEffect>(Player.UseWindDefense.EffectPrefab, parent.hurtBoxTransform, parent.hurtBoxTransform.position);
			currentEffect.Emit(30, null, Player.UseWindDefense.evadeEffectOverride);
			currentEffect.followTransform = parent.hurtBoxTransform;
			currentEffect.Play(overrides: Player.UseWindDefense.evadeEffectOverride);
			
			durationStopwatch.IsRunning = true;
			// The loop ends when the 4 s stopwatch runs out, or when BreakShield has already
			// cleared evadeActive from OnEvade, OnExit or the dash exit. After the loop,
			// BreakShield runs again.
			while (durationStopwatch.IsRunning && evadeActive) {
				if (!audioStopwatch.IsRunning) {
					audioStopwatch.IsRunning = true;
					SoundManager.PlayAudioWithDistance("WindCircle", parent.transform.position, 
					overridePitch: Random.Range(0.9f, 1.1f));
				}
				yield return null;
			}
			
			BreakShield();
			yield break;
		}
	}
	
	/// <summary>
	/// InitFSM registers this dash with cooldown 0 and newAuto false. In this file the only
	/// transition into it is from OnEvade.
	/// </summary>
	public class WindKnightShieldDashState : Enemy.DashState {
		public WindKnightShieldDashState(string newName, FSM newFSM, WindKnight newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) {
			parent = newEnt;
			dashOverPits = true;
			castingAnimName = "Dash";
			dashSpeed = 20f;
			dashRange = 6f;
			trackTarget = false;
		}
		
		public WindKnight parent;
		
		public override void OnExit() {
			base.OnExit();
			// Ending the dash, by any path, tears down the air shield.
			parent.airShieldState.BreakShield();
		}
	}
	#endregion
	
	#region Wind_Slash
	public class WindKnightWindSlashState : Enemy.SkillState {
		public WindKnightWindSlashState(string newName, FSM newFSM, WindKnight newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) {
			parent = newEnt;
			// Paces the twirl particles during windup to at most one every 0.125 s, which is eight
			// per second.
			effectTimer = new ChaosQuickStopwatch(0.125f);
		}
		
		WindSlashProjectile currentWindSlash;
		ParticleEffect spinningAirBurstEffect;
		ChaosQuickStopwatch effectTimer;
		public WindKnight parent;
		
		public override void OnEnter() {
			base.OnEnter();
			
			parent.movement.EndMovement();
			parent.FaceTarget(parent.closestTargetInfo.position, parent.animFacingDirections, false);
			parent.anim.PlayDirectional("Windup" + parent.facingDirection);
			// The windup is stretched to 1.375 times the standard time; a standard 0.8 s would
			// become 1.1 s.
			windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.375f);
			exitTime = StdExitTime;
			
			spinningAirBurstEffect = PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst");
			spinningAirBurstEffect.reqFollowTrans = true;
			spinningAirBurstEffect.Play(10f, parent.rightHandTrans.position, 
			followTransform: parent.rightHandTrans);
		}
		
		/// <summary>
		/// Only emits the paced twirl effect and does not call base.WindupUpdate.
		/// </summary>
		public override void WindupUpdate() {
			if (!effectTimer.IsRunning) {
				effectTimer.IsRunning = true;
				PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(1, parent.rightHandTrans.position);
			}
		}
	
		public override void ExecuteSkill() {
			base.ExecuteSkill();
			DeactivatePowerUpEffect();
			
			if (spinningAirBurstEffect != null) {
				spinningAirBurstEffect.Stop();
				// Nulling the effect after Stop keeps OnExit from stopping it a second time.
				spinningAirBurstEffect = null;
			}
			
			// The slash is rotated to face targetVector and placed at the hurt box. If it travels
			// at moveSpeed for flyTime, 36 × 0.15 gives a reach of about 5.4 units.
			currentWindSlash = ChaosInst<WindSlashProjectile>(WindSlashProjectile.Prefab, 
			givenQuaternion: Globals.GetRotationQuaternion(targetVector));
			currentWindSlash.transform.position = parent.hurtBoxTransform.position;
			
			currentWindSlash.moveVector = targetVector;
			currentWindSlash.parentObject = parent.gameObject;
			currentWindSlash.parentEntity = parent;
			currentWindSlash.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
			currentWindSlash.flyTime = 0.15f;
			currentWindSlash.moveSpeed = 36f;
			// Knockback is pushed along the throw direction rather than being computed from the
			// hit.
			currentWindSlash.attackBox.knockbackOverwriteVector = targetVector;
			currentWindSlash.alwaysWinCollision = true;
			
			parent.anim.PlayDirectional("Attack" + parent.facingDirection, -1, 0.7f);
			SoundManager.PlayAudioWithDistance("StandardThrow", parent.transform.position);
			PoolManager.GetPoolItem<ParticleEffect>("WindBurstEffect").Emit(3, parent.transform.position);
		}
		
		public override void OnExit() {
			base.OnExit();
			
			if (spinningAirBurstEffect != null) {
				spinningAirBurstEffect.Stop();
			}
		}
	}
	#endregion
	
	#region Wind_Lunge
	public class WindKnightWindLungeState : Enemy.LungeState {
		public WindKnightWindLungeState(string newName, FSM newFSM, WindKnight newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) {
			parent = newEnt;
			
			castingAnimName = "Forehand";
			attackAnimName = "Dash";
			attackAnimActiveTime = 0f;
			
			dashSpeed = 32f;
			dashDuration = 0.25f;
			
			rotationalAttackAnim = true;
		}
		
		AirWave currentAW;
		/// <summary>
		/// Sets both the pool size and the maximum wave count, so the pool holds exactly one entry
		/// per wave.
		/// </summary>
		int waveCount = 10;
		public WindKnight parent;
		bool attackStarted;
		
		public override void OnEnter() {
			base.OnEnter();
			
			windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.3f);
			attackStarted = false;
		}
		
		public override void WindupUpdate() {
			parent.anim.PlayDirectional(castingAnimName);
		}
		
		public override void ExecuteSkill() {
			base.ExecuteSkill();
			
			// Spawns only one AirWave per entry even if ExecuteSkill runs more than once; OnEnter
			// clears the flag.
			if (!attackStarted) {
				attackStarted = true;
				
				currentAW = ChaosInst<AirWave>(AirWave.Prefab, parent.hurtBoxTransform.position);
				currentAW.SetSkillData(parent.skillCategory, skillID);
				currentAW.stopLayerMask = 0;
				currentAW.moveVector = targetVector;
				currentAW.wavePoolSize = waveCount;
				currentAW.maxWaveCount = waveCount;
				currentAW.spacing = 1f;
				// With 10 waves at 0.04 s apart and 1 unit spacing, the trail takes 0.4 s to spawn
				// and spans about 10 units.
				currentAW.spawnRate = 0.04f;
				currentAW.useChimes = false;
				currentAW.waveSoundID = "WindSnap";
			}
		}
		
		public override void OnExit() {
			base.OnExit();
			
			// An interrupted lunge stops its wave here. After OnLungeComplete has cleared the
			// reference, the wave is left to finish on its own.
			if (currentAW != null) {
				currentAW.StopWave();
				currentAW = null;
			}
		}
		
		public override void OnLungeComplete() {
			base.OnLungeComplete();
			
			parent.anim.Play("Forehand", -1, 1f);
			// Clearing the reference without calling StopWave lets a completed lunge keep its wave
			// running.
			currentAW = null;
		}
	}
	#endregion
	
	/// <summary>
	/// The trailing constructor numbers follow the parameters newReq, newPriority, newMin, newMax
	/// and newCD. For example, the wind slash has req 1, priority 5, range 2 to 5 and a 7 s
	/// cooldown.
	/// </summary>
	public override void InitFSM() {
		fsm = new FSM();
		fsm.defaultStateName = "Idle";
		
		attackSkillID = "WindKnightAttack";
		
		fsm.AddState(new Enemy.IdleState("Idle", fsm, this) { multiAnimIdle = true});
		fsm.AddState(new Enemy.GoBackState("GoBack", fsm, this));
		fsm.AddState(new Enemy.ChaseState("Chase", fsm, this));
		fsm.AddState(new Enemy.SurroundState("Surround", fsm, this));
		fsm.AddState(new Enemy.AttackState("Attack", fsm, this));
		fsm.AddState(new Enemy.EnemyHurtState("Hurt", fsm, this));
		fsm.AddState(new Enemy.EnemyDeadState("Dead", fsm, this));
		fsm.AddState(new Enemy.EnemyFallState("Fall", fsm, this));
		fsm.AddState(new Enemy.EnemyFrozenState("Frozen", fsm, this));
		
		// Dashes
		fsm.AddState(new Enemy.DashState("Dash", fsm, this, 0, 10, 0f, 16f, 0.35f) {
			allowReset = true, dashOverPits = true, onlyDashOverPits = true, 
			castingAnimName = "Dash" 
		});
		
		// Skills
		fsm.AddState(airShieldState = new WindKnightAirShieldState("WindKnightAirShield", fsm, this, 
		0, 6, 0f, 10f, 7f));
		// The shield dash has priority 0 and no cooldown; newAuto is false.
		fsm.AddState(shieldDashState = new WindKnightShieldDashState("WindKnightShieldDash", fsm, this, 
		0, 0, 0f, 16f, 0f, false));
		fsm.AddState(new WindKnightWindSlashState("WindKnightWindSlash", fsm, this, 
		1, 5, 2f, 5f, 7f));
		fsm.AddState(new WindKnightWindLungeState("WindKnightWindLunge", fsm, this, 
		2, 4, 3f, 6.5f, 8f));
		
		// The default Idle state is entered only after every state has been added.
		fsm.ChangeState(fsm.defaultStateName);
	}
}
