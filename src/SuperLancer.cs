/*
 * Builds the lancer miniboss by setting its display name, copying the shared miniboss palette
 * index onto its lance and attack sprites, binding its target line, attack box, ThrownItem and
 * lance sorter, and registering its FSM states. The nested states share lanceList. The rain and
 * hundred-lance skills clear it on entry and add every LanceWave or LanceStab they spawn, and the
 * dead state destroys whatever is still listed. Rain lance jumps through ThrownItem and spawns
 * three lance waves, while hundred lance spawns a rapid series of stabs followed by a final swing.
 */
using Chaos.AnimatorExtensions;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SuperLancer : MiniBoss {
	List<GameObject> lanceList = new List<GameObject>();
	SortSpriteLayer lanceSorter;
	protected ThrownItem throwScript;
	LineRenderer targetLine;

	public SpriteRenderer lanceSprite;
	public SpriteRenderer attackSprite;

	public override void Awake() {
		bossDisplayName = TextManager.GetUIText("enemyName-minibossLancer");	
		
		base.Awake();
	}

	public override void Start() {
		base.Start();		
		// The palette index comes from the static MiniBoss.miniBossPaletteIndex. It is pushed into
		// both sprite materials here and later copied into every spawned wave and stab.
		paletteIndex = MiniBoss.miniBossPaletteIndex;
		
		lanceSprite.material.SetFloat("_PaletteIndex", paletteIndex);
		attackSprite.material.SetFloat("_PaletteIndex", paletteIndex);
	}

	public override void InitComponents() {
		base.InitComponents();

		targetLine = transform.Find("TargetLine").GetComponent<LineRenderer>();

		targetLine.sortingLayerName = "TargetLineGround";
		targetLine.SetPosition(0, Vector3.zero);
		targetLine.enabled = false;

		attack = transform.Find("EnemyAttackBox").GetComponent<Attack>();
		throwScript = GetComponent<ThrownItem>();
		// The path requires LanceSprite to be a child of EnemyAttackBox; the attack state shifts
		// this sorter's y offset.
		lanceSorter = transform.Find("EnemyAttackBox/LanceSprite").GetComponent<SortSpriteLayer>();
	}

	public override void InitFSM() {
		fsm = new FSM();
		fsm.defaultStateName = "Idle";

		attackSkillID = "SuperLancerAttack";

		fsm.AddState(new IdleState("Idle", fsm, this) { multiAnimIdle = true });
		fsm.AddState(new GoBackState("GoBack", fsm, this));
		fsm.AddState(new ChaseState("Chase", fsm, this));
		fsm.AddState(new SuperLancerAttackState("Attack", fsm, this));

		fsm.AddState(new SuperLancerHundredLanceState("SuperLancerHundredLance", fsm, this, 0, 7, 0, attackRadius + 1, 6, true));
		fsm.AddState(new SuperLancerRainLanceState("SuperLancerRainLance", fsm, this, 1, 5, 0, 12, 8, true));
		fsm.AddState(new MiniBossSummonState("Summon", fsm, this, 2, 9, 0, 50, 20, true) {
			castingAnimName = "PointUp", enemyPrefabKey = "Lancer", maxMinionCount = 2,
			spawnCountPerWave = 2, healthAdded = -100, parentSummonsList = summonedEnemies
		});

		if(isFinalRoom)
			fsm.AddState(new MiniBossLaserSummonState(fsm, this, "Charging"));

		fsm.AddState(new DashState("Dash", fsm, this, 1, 3, attackRadius * 0.5f, 12, 2.5f, true) {
			usePowerUpEffect = false,
			castingAnimName = "Dash",
			dashSpeed = 28,
			dashRange = 8
		});
		fsm.AddState(new MiniBossReadyState("Ready", fsm, this) { animName = "Charging" });
		fsm.AddState(new MiniBossHurtState("Hurt", fsm, this));
		fsm.AddState(new SuperLancerDeadState("Dead", fsm, this));

		fsm.ChangeState(fsm.defaultStateName, false);
	}

	public override void InitAudio() {
		base.InitAudio();

		attackAnimAudioPlayTime = 0.55f;

		attackAudioID = "StandardHeavySwing";
		minPitch = 0.85f;
		maxPitch = 0.95f;
	}

	#region State Classes

	public class SuperLancerAttackState : AttackStateRotational {
		bool hurtStateAllowed;
		bool firstFrame;
		public SuperLancer parent;

		public SuperLancerAttackState(string newName, FSM newFSM, SuperLancer newEnt) : base(newName, newFSM, newEnt) {
			parent = newEnt;

			atkAnimStartTime = 0.1f;
			multiAnimAttack = true;
		}

		public override void OnEnter() {
			base.OnEnter();

			hurtStateAllowed = false;
			firstFrame = true;

			// When facing down, the lance sorts with a -1.5 y offset. OnExit resets it to 0, so
			// the offset lasts only for this swing.
			if(parent.facingDirection == FacingDirection.Down)
				parent.lanceSorter.yValueOffset = -1.5f;
			else
				parent.lanceSorter.yValueOffset = 0;
		}

		public override void Update() {
			base.Update();

			if(firstFrame) {
				firstFrame = false;

				return;
			}

			// Hurt permission is granted once, the first time AnimPlayed(0.6f) reports true after
			// the skipped entry frame.
			if(!hurtStateAllowed && parent.anim.AnimPlayed(0.6f)) {
				hurtStateAllowed = true;
				parent.AllowHurtState();
			}
		}

		public override void OnExit() {
			base.OnExit();

			parent.lanceSorter.yValueOffset = 0;
		}

		public override void ExitTransition() {
			// The state is held until AnimPlayed(1.25f) reports true; only then is hurt permission
			// withdrawn and the base transition run.
			if(parent.anim.AnimPlayed(1.25f)) {
				parent.AllowHurtState(false);
				base.ExitTransition();
			}
		}
	}		

	public class SuperLancerRainLanceState : SkillState {
		protected Vector2 startLocation;
		protected Vector2 jumpLocation;
		protected bool hasJumped;
		protected bool hasLanded;
		Vector2 perpendVector;
		Vector2 targetLinePosition;
		BoolVarStatMod airborneStatMod;
		public SuperLancer parent;

		public SuperLancerRainLanceState(string newName, FSM newFSM, SuperLancer newEnt, int newReq, int newPriority, float newMin,
		float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) {
			parent = newEnt;

			disablePowerUpEffect = true;
			useTargetHurtBox = false;
			airborneStatMod = new BoolVarStatMod(skillID, true, StatModPriority.Ultimate);
		}

		public override void OnEnter() {
			base.OnEnter();

			parent.lanceList.Clear();
			parent.movement.EndMovement();
			parent.anim.Play("JumpWindup");

			SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);

			startLocation = parent.transform.position;
			// The landing target is fixed at entry, 12.5 targetVectors ahead of the start.
			jumpLocation = (Vector2)parent.transform.position + (targetVector * 12.5f);
			// The handler is added on every entry and removed in OnExit; without that pairing,
			// OnLanding would fire once for each earlier entry.
			parent.throwScript.onLandingEventHandlers += OnLanding;
			windupTime = StdWindupTime * 1.25f;
			windupStopwatchID = ChaosStopwatch.Begin(windupTime);

			exitTime = 0.75f;

			// Waves are created at entry around the starting point, before the jump;
			// CreateLanceWave bases their initSpawnRate on the windupTime set just above.
			CreateAttack(startLocation);

			hasJumped = false;
			hasLanded = false;
		}

		public override void Update() {
			// Base Update is not called; the state runs on its own windup and exit stopwatches,
			// and before the jump it only waits for the windup to finish.
			if(!hasJumped) {
				if(ChaosStopwatch.Check(windupStopwatchID)) {
					hasJumped = true;
					CameraController.ShakeCamera(0.4f, false);
					parent.anim.Play("JumpAttack", -1, 0);
					// While airborne, the sprite draws on the UI sorting layer, and
					// ToggleObjects(false) switches off the hurt box, floor contact and
					// fall-prevention collider.
					parent.spriteRenderer.sortingLayerName = "UI";
					parent.throwScript.ThrowToTargetVector(jumpLocation);
					SoundManager.PlayAudioWithDistance("StandardJump", parent.transform.position);
					PoolManager.GetPoolItem<DustEmitter>().EmitCircle(50, 0.25f, -1, -1, parent.transform.position);
					ToggleObjects(false);
				}

				return;
			}

			// OnLanding has started exitStopwatchID with the 0.75s exit time, and the state leaves
			// once it elapses.
			if(hasLanded && ChaosStopwatch.Check(exitStopwatchID))
				ExitTransition();
		}

		public override void OnExit() {
			// If the state is left mid-jump, OnLanding runs here so the sorting layer, hurt
			// permission and toggled objects are restored as if the lancer had landed.
			if(hasJumped && !hasLanded)
				OnLanding();

			base.OnExit();

			ToggleObjects(true);
			parent.throwScript.onLandingEventHandlers -= OnLanding;
		}

		public override void ExitTransition() {
			base.ExitTransition();
			parent.AllowHurtState(false);
		}

		public virtual void OnLanding() {
			hasLanded = true;
			ToggleObjects(true);
			exitStopwatchID = ChaosStopwatch.Begin(exitTime);
			parent.anim.Play("CrouchLand", -1, 0);
			parent.spriteRenderer.sortingLayerName = "Actor";
			// jumpLocation is overwritten with the actual landing position so the crater, dust and
			// sound appear where the lancer ended up.
			jumpLocation = parent.transform.position;
			PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1, jumpLocation);
			PoolManager.GetPoolItem<DustEmitter>().EmitCircle(100, 0.25f, -1, -1, jumpLocation);
			SoundManager.PlayAudioWithDistance("GroundSlam", jumpLocation, overridePitch: SoundManager.StandardPitchRange);
			parent.AllowHurtState();

			CameraController.ShakeCamera(0.5f, false);
		}

		public virtual void ToggleObjects(bool status) {
			// This passes !status to airborneStat.Modify, so hiding the objects (status false)
			// sets the airborne modifier while the hurt box, floor contact and fall-prevention
			// collider are switched off.
			parent.airborneStat.Modify(airborneStatMod, !status);
			parent.hurtBoxTransform.gameObject.SetActive(status);
			parent.floorContact.SetActive(status);
			parent.TogglePreventFallCollider(status);
		}

		public void CreateAttack(Vector2 givenPosition) {
			// All three waves move along targetVector. One starts a targetVector ahead with a
			// delayed start, and the other two start one perpendicular vector off each side.
			perpendVector = targetVector.GetPerpendicular();

			CreateLanceWave(givenPosition + targetVector, true);
			CreateLanceWave(givenPosition + perpendVector);
			CreateLanceWave(givenPosition - perpendVector);
		}

		public void CreateLanceWave(Vector2 givenPosition, bool useDelay = false) {
			LanceWave newLanceWaveScript = this.ChaosInst<LanceWave>(LanceWave.Prefab, givenPosition);

			newLanceWaveScript.SetSkillData(parent.skillCategory, skillID);
			newLanceWaveScript.moveVector = targetVector;
			newLanceWaveScript.paletteIndex = parent.paletteIndex;
			// Delayed waves add half their own spawnRate; for example, with windupTime 0.5 and
			// spawnRate 0.2 the forward wave gets 0.6 and the side waves get 0.5.
			newLanceWaveScript.initSpawnRate = windupTime + ((useDelay == true) ? newLanceWaveScript.spawnRate * 0.5f : 0);
			parent.lanceList.Add(newLanceWaveScript.gameObject);
		}
	}

	public class SuperLancerHundredLanceState : SkillState {
		bool hurtStateAllowed;
		float spreadValue = 1.25f;
		Vector2 perpendVector;
		Vector2 spawnPosition;
		int stabCount = 15;
		float stabInterval = 0.05f;
		int stabStopwatchID;
		bool stabComplete;
		LanceStab currentLS;
		Vector2 targetLinePosition;
		int attackStopwatchID;
		bool attackCompleted;
		ChaosQuickStopwatch initialAttackTimer;
		bool initialAttackStarted;
		bool initialThrustPlayed;
		public SuperLancer parent;

		public SuperLancerHundredLanceState(string newName, FSM newFSM, SuperLancer newEnt, int newReq, int newPriority, float newMin,
		float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) {
			parent = newEnt;
			usePowerUpEffect = false;
			castingAnimName = "Attack";
			initialAttackTimer = new ChaosQuickStopwatch(1);
		}

		public override void OnEnter() {
			base.OnEnter();

			parent.lanceList.Clear();
			parent.FaceTarget(parent.closestTargetInfo.hurtBoxTransform.position);
			// This points the attack box at the target's hurt box and negates the rotation when
			// facing left, which requires closestTargetInfo to be set on entry.
			parent.attack.transform.localEulerAngles = ((parent.closestTargetInfo.hurtBoxTransform.position - parent.hurtBoxTransform.position).normalized.GetRotationVector()) * (parent.isFacingRight ? 1 : -1);
			parent.anim.PlayDirectional(castingAnimName + parent.facingDirection);
			SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);
			windupTime = StdWindupTime * 1.25f;
			// The state runs on its own stopwatches, and the stab stopwatch ticks every
			// stabInterval (0.05s) for stabCount (15) stabs.
			ChaosStopwatch.Stop(windupStopwatchID);
			stabStopwatchID = ChaosStopwatch.Begin(0, true, stabInterval, stabCount);
			perpendVector = targetVector.GetPerpendicular();
			stabComplete = false;
			attackCompleted = false;
			initialAttackStarted = false;
			initialThrustPlayed = false;
			hurtStateAllowed = false;
			// The lancer takes a short step back of 0.15 targetVector before the stabs.
			parent.movement.MoveToTarget((Vector2)parent.transform.position - (targetVector * 0.15f));
			PoolManager.GetPoolItem<DustEmitter>().EmitCircle(180, 0.3f, 14, -1, parent.transform.position);
		}

		public override void ExecuteSkill() {
			if(!stabComplete) {
				// The visible thrust follows the first stab by windupTime. Once initialAttackTimer
				// has run out, it plays once, shakes the camera and moves the lancer four
				// targetVectors forward.
				if(initialAttackStarted && !initialThrustPlayed && !initialAttackTimer.IsRunning) {
					initialThrustPlayed = true;
					parent.anim.PlayDirectional("Attack" + parent.facingDirection, -1, 1f);
					CameraController.ShakeCamera(0.3f, false);
					parent.movement.MoveToTarget((Vector2)parent.transform.position + (targetVector * 4));
				}

				switch(ChaosStopwatch.CheckInterval(stabStopwatchID, true)) {
					case StopwatchState.Running: break;
					case StopwatchState.Ready:
						// Each stab spawns at the hurt box, shifted randomly up to 1.25 either way
						// along the perpendicular, with attackDelay set to windupTime.
						spawnPosition = (Vector2)parent.hurtBoxTransform.position + (perpendVector * UnityEngine.Random.Range(-spreadValue, spreadValue));
						CreateLanceStab(spawnPosition, targetVector, windupTime);

						if(initialAttackStarted == false && initialAttackTimer.IsRunning == false) {
							initialAttackTimer.SetDelay(windupTime);
							initialAttackTimer.IsRunning = true;
							initialAttackStarted = true;
						}
						
						break;
					case StopwatchState.Done:
						stabComplete = true;
						// The final swing waits windupTime plus one stab interval after the
						// stopwatch reports Done.
						attackStopwatchID = ChaosStopwatch.Begin(windupTime + stabInterval);
						break;
				}

				return;
			}

			if(!attackCompleted) {
				if(ChaosStopwatch.Check(attackStopwatchID)) {
					attackCompleted = true;
					parent.attack.SetAttackInfo(parent.skillCategory, parent.attackSkillID);
					parent.anim.PlayDirectional("Attack" + parent.facingDirection, -1, 0.5f);
					CameraController.ShakeCamera(0.4f, false);
					// The swing sound plays at the last stab's spawn position.
					SoundManager.PlayAudioWithDistance(parent.attackAudioID, spawnPosition);
				}

				return;
			}

			// base.ExecuteSkill runs only once, together with hurt permission, after the final
			// swing animation reports AnimPlayed(0.6f).
			if(!hurtStateAllowed && parent.anim.AnimPlayed(0.6f)) {
				hurtStateAllowed = true;
				parent.AllowHurtState();

				base.ExecuteSkill();
			}
		}

		public override void ExitTransition() {
			base.ExitTransition();
			parent.AllowHurtState(false);
		}

		void CreateLanceStab(Vector2 givenPosition, Vector2 givenVector, float givenDelay) {
			currentLS = this.ChaosInst<LanceStab>(LanceStab.Prefab, givenPosition, givenVector.GetRotationQuaternion());
			currentLS.attack.SetAttackInfo(parent.skillCategory, skillID);
			// Knockback from every stab is forced along targetVector, and each stab is tracked in
			// lanceList so the dead state can remove it.
			currentLS.attack.knockbackOverwriteVector = targetVector;
			currentLS.paletteIndex = parent.paletteIndex;
			currentLS.attackDelay = givenDelay;

			parent.lanceList.Add(currentLS.gameObject);
		}
	}

	public class SuperLancerDeadState : MiniBossDeadState {
		public SuperLancer parent;

		public SuperLancerDeadState(string newName, FSM newFSM, SuperLancer newEnt) : base(newName, newFSM, newEnt) {
			parent = newEnt;
		}

		public override void OnEnter() {
			base.OnEnter();

			// Unity's overloaded null check skips lances that were already destroyed before the
			// list is emptied.
			foreach(GameObject activeLance in parent.lanceList) {
				if(activeLance != null)
					UnityEngine.Object.Destroy(activeLance);
			}

			parent.lanceList.Clear();
		}
	}

	#endregion
}
