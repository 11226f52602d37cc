/*
 * Builds the knight miniboss by setting its localized display name, hiding its ground target line,
 * binding its attack box, registering its FSM states and setting its swing audio. The nested
 * attack state grants hurt permission only after the swing animation has advanced. The lunge state
 * dashes along targetVector and marks the path with dust first. A lunge can chain into one repeat,
 * tracked by repeatLunge across OnEnter, OnLungeComplete and OnAttackHit, so the order of those
 * calls matters.
 */
using Chaos.AnimatorExtensions;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SuperKnight : MiniBoss {
	LineRenderer targetLine;

	public override void Awake() {
		bossDisplayName = TextManager.GetUIText("enemyName-minibossKnight");

		base.Awake();
	}

	public override void InitComponents() {
		base.InitComponents();

		// The child object must be named TargetLine and carry a LineRenderer; its first point is
		// pinned to the local origin and it starts hidden.
		targetLine = transform.Find("TargetLine").GetComponent<LineRenderer>();

		targetLine.sortingLayerName = "TargetLineGround";
		targetLine.SetPosition(0, Vector3.zero);
		targetLine.enabled = false;

		attack = transform.Find("EnemyAttackBox").GetComponent<Attack>();
	}

	public override void InitFSM() {
		fsm = new FSM();
		fsm.defaultStateName = "Idle";

		attackSkillID = "SuperKnightAttack";

		fsm.AddState(new IdleState("Idle", fsm, this) { multiAnimIdle = true });
		fsm.AddState(new GoBackState("GoBack", fsm, this));
		fsm.AddState(new ChaseState("Chase", fsm, this));
		fsm.AddState(new SuperKnightAttackState("Attack", fsm, this));

		fsm.AddState(new SuperKnightLungeState("Lunge", fsm, this, 0, 5, 0, 8, 5, true));
		fsm.AddState(new MiniBossSummonState("Summon", fsm, this, 2, 9, 0, 50, 20, true) {
			castingAnimName = "ChargeAlt", enemyPrefabKey = "Knight", maxMinionCount = 2,
			spawnCountPerWave = 2, healthAdded = -100, parentSummonsList = summonedEnemies
		});

		// The laser summon state is registered only when isFinalRoom is set, so other rooms never
		// offer it.
		if(isFinalRoom)
			fsm.AddState(new MiniBossLaserSummonState(fsm, this, "ChargeAlt"));

		fsm.AddState(new DashState("Dash", fsm, this, 1, 3, attackRadius, 10, 2.5f, true) {
			usePowerUpEffect = false,
			castingAnimName = "Dash",
			dashSpeed = 28,
			dashRange = 8
		});
		fsm.AddState(new MiniBossReadyState("Ready", fsm, this) { animName = "ChargeAlt" });
		fsm.AddState(new MiniBossHurtState("Hurt", fsm, this));
		fsm.AddState(new MiniBossDeadState("Dead", fsm, this));

		fsm.ChangeState(fsm.defaultStateName, false);
	}

	public override void InitAudio() {
		base.InitAudio();

		attackAnimAudioPlayTime = 0.4f;

		attackAudioID = "StandardHeavySwing";
		minPitch = 0.85f;
		maxPitch = 0.95f;
	}

	#region State Classes

	public class SuperKnightAttackState : AttackState {
		bool hurtStateAllowed;
		bool firstFrame;
		public SuperKnight parent;

		public SuperKnightAttackState(string newName, FSM newFSM, SuperKnight newEnt) : base(newName, newFSM, newEnt) {
			parent = newEnt;
		}

		public override void OnEnter() {
			base.OnEnter();

			hurtStateAllowed = false;
			firstFrame = true;
		}

		public override void Update() {
			base.Update();

			// The first Update after entry returns early, so the AnimPlayed check below only runs
			// from the second frame on.
			if(firstFrame) {
				firstFrame = false;

				return;
			}

			if(!hurtStateAllowed && parent.anim.AnimPlayed(0.75f)) {
				hurtStateAllowed = true;
				parent.AllowHurtState();
			}
		}

		public override void ExitTransition() {
			// Until AnimPlayed(1.5f) reports true this override does nothing, which holds the
			// state; once it passes, hurt permission is withdrawn before the base transition runs.
			if(parent.anim.AnimPlayed(1.5f)) {
				parent.AllowHurtState(false);
				base.ExitTransition();
			}
		}
	}

	public class SuperKnightLungeState : LungeState {
		float dustWeight = 0.5f;

		Vector2 targetLocation;
		Attack lungeAttackBox;
		Vector2 warningPosition;
		float warningValue;
		DustEmitter dustEmitter;
		Vector2 dustVector;
		Vector2 calcVector;
		bool repeatLunge;
		bool repeatQueued;
		public SuperKnight parent;

		public SuperKnightLungeState(string newName, FSM newFSM, SuperKnight newEnt, int newReq, int newPriority, float newMin,
		float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto) {
			parent = newEnt;

			usePowerUpEffect = false;
			appendFacingDirectionToAtkAnim = false;
			castingAnimName = "LungeWindup";
			attackAnimName = "Lunge";
			attackSkillID = "SuperKnightLunge";
			attackAnimActiveTime = 0.35f;
			// Lerp clamps DifficultyValue to 0..1, so speed runs from 45 at the lowest difficulty
			// to 55 at the highest.
			dashSpeed = Mathf.Lerp(45, 55, parent.DifficultyValue);
			dashDuration = 0.2f;

			lungeAttackBox = parent.transform.Find("LungeAttackBox").GetComponent<Attack>();
			lungeAttackBox.SetAttackInfo(parent.skillCategory, attackSkillID, 1);
			lungeAttackBox.entityCollisionEventHandlers += OnAttackHit;
			lungeAttackBox.gameObject.SetActive(false);
			useTargetHurtBox = false;
		}

		/// <summary>
		/// These timings read repeatLunge before it is updated below. A first lunge uses a 0.2s
		/// dash, 1.5x windup and 1.25x exit, while a queued repeat uses 0.25s, 2x and 1.75x.
		/// </summary>
		public override void OnEnter() {
			if(repeatLunge) {
				dashDuration = 0.25f;
				windupTime = StdWindupTime * 2;
				exitTime = StdExitTime * 1.75f;
			} else {
				dashDuration = 0.2f;
				windupTime = StdWindupTime * 1.5f;
				exitTime = StdExitTime * 1.25f;
			}

			base.OnEnter();

			SoundManager.PlayAudioWithDistance("EnemyCast", parent.transform.position);

			// The pooled emitter is kept in dustEmitter because EmitDustBurst, called here and
			// from ExecuteSkill and OnLungeComplete, emits through it.
			dustEmitter = PoolManager.GetPoolItem<DustEmitter>();
			warningPosition = parent.transform.position;
			// This sets the number of warning steps. At speed 45 a 0.2s dash gives 0.2*45-1 = 8,
			// so the loop marks eight points one targetVector apart and emits dust only where the
			// circle is clear of walls and obstacles.
			warningValue = (dashDuration * dashSpeed) - 1;

			for(int i = 0; i < warningValue; i++) {
				warningPosition += targetVector;

				if(Globals.IsCircleClear(warningPosition, 0.125f, ChaosCollisions.layerAllWallAndObst))
					EmitDustBurst(warningPosition, targetVector, 10, 20);
			}

			PoolManager.GetPoolItem<DustEmitter>().EmitCircle(180, 0.05f, -1, -1, parent.transform.position);

			// A first lunge with currentDiffValue above zero queues exactly one repeat. On the
			// repeat entry repeatLunge is already true, so both flags reset to false and no third
			// lunge follows.
			repeatQueued = repeatLunge == false && currentDiffValue > 0;
			repeatLunge = repeatQueued;
			parent.AllowHurtState(false);
		}

		public override void OnExit() {
			base.OnExit();

			lungeAttackBox.gameObject.SetActive(false);
		}

		public override void ExitTransition() {
			base.ExitTransition();

			parent.AllowHurtState(false);
		}

		public override void ExecuteSkill() {
			if(lungeStarted == false) {
				lungeAttackBox.gameObject.SetActive(true);
				// This rotates the box around z by the negated unsigned angle from up to
				// targetVector; a rightward targetVector gives 90, so the box turns -90 degrees.
				lungeAttackBox.transform.localEulerAngles = -new Vector3(0, 0, Vector3.Angle(Vector3.up, targetVector));

				EmitDustBurst(parent.transform.position, -targetVector, 20, 30);
			}

			base.ExecuteSkill();
		}

		public override void OnLungeComplete() {
			base.OnLungeComplete();

			lungeAttackBox.gameObject.SetActive(false);
			parent.movement.EndMovement();
			CameraController.ShakeCamera(1, false);
			EmitDustBurst(parent.transform.position, targetVector, 50, 50);
			SoundManager.PlayAudioWithDistance("GroundSlam", parent.transform.position, overridePitch: SoundManager.StandardPitchRange);

			// The repeat happens only if it is still queued, a target exists and that target is
			// within 1.25 times maxActivationRadius. ChangeState to this state's own name re-runs
			// OnEnter with the repeat timings.
			if(repeatLunge && parent.UpdateTargetInfo() != null && Vector2.Distance(parent.transform.position, parent.closestTargetInfo.position) < maxActivationRadius * 1.25f) {
				fsm.ChangeState(name, true);
				return;
			}

			repeatLunge = false;

			parent.movement.moveVector = targetVector;
			parent.movement.MoveToMoveVector(10, false);
			parent.AllowHurtState();
		}

		/// <summary>
		/// Emits three bursts: one along givenVector, started a full givenVector behind the point,
		/// and two skewed by half its perpendicular and normalized, each started one such vector
		/// behind the half-shifted point.
		/// </summary>
		void EmitDustBurst(Vector2 givenPosition, Vector2 givenVector, int givenCount, float givenSpeed) {
			givenPosition -= (givenVector * 0.5f);
			dustVector = givenVector.GetPerpendicular() * dustWeight;
			dustEmitter.EmitDirBurst(givenCount, givenVector.GetRotationVector().z, givenSpeed, 2.5f, -1, givenPosition - (givenVector * 0.5f));

			calcVector = (givenVector + dustVector).normalized;
			dustEmitter.EmitDirBurst(givenCount, calcVector.GetRotationVector().z, givenSpeed, 2.5f, -1, givenPosition - calcVector);

			calcVector = (givenVector - dustVector).normalized;
			dustEmitter.EmitDirBurst(givenCount, calcVector.GetRotationVector().z, givenSpeed, 2.5f, -1, givenPosition - calcVector);
		}

		/// <summary>
		/// Hitting any non-null entity that is not a Destructible cancels a queued repeat lunge; a
		/// null entity or a Destructible leaves it queued.
		/// </summary>
		void OnAttackHit(Entity givenEntity) {
			if(givenEntity == null || givenEntity is Destructible)
				return;

			repeatLunge = false;
		}
	}

	#endregion
}
