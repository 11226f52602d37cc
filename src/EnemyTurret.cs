/*
 * Runs a stationary turret enemy through four states: Idle, Attack, Hurt and Dead. Idle keeps the
 * iris sprite pointed at the closest visible target and hands control to the base idle logic only
 * after the attack cooldown has finished. Attack shows a warning, aims, and fires a barrage of
 * fireball projectiles, falling back to the last target it saw if that target drops out of view.
 * Attack and Hurt both restart the shared attackCDStopwatchID when they finish, and Idle reads
 * that same stopwatch to decide when the turret may attack again.
 */
using Chaos;
using Chaos.AnimatorExtensions;
using UnityEngine;

public class EnemyTurret : Enemy
{
	public class TurretIdleState : IdleState
	{
		public EnemyTurret parent;

		public TurretIdleState(string newName, FSM newFSM, EnemyTurret newEnt)
			: base(newName, newFSM, newEnt)
		{
			parent = newEnt;
		}

		public override void Update()
		{
			// The search requires line of sight, tested against the wall and obstacle mask that
			// InitComponents sets. The result is stored on the turret itself, so other code reads
			// the same target.
			parent.closestTargetInfo = Entity.GetClosestTarget(parent.targetGroup, parent.transform.position, parent.attackRadius, playerTagOnly: false, null, null, requireLOS: true, parent.lineOfSightLayerMask);
			if (parent.closestTargetInfo != null)
			{
				// The iris is offset from the inner eye along the unit direction to the target,
				// scaled by eyeOffsetMultipler. For example, a target straight to the right gives
				// a local position of (0.0825, 0).
				parent.turretIris.localPosition = (parent.closestTargetInfo.hurtBoxPosition - parent.turretEyeInner.position).normalized * parent.eyeOffsetMultipler;
			}
			// The base idle Update runs only after the cooldown stopwatch has finished, so the
			// turret keeps tracking its target without attacking.
			if (ChaosStopwatch.Check(parent.attackCDStopwatchID))
			{
				base.Update();
			}
		}
	}

	public class TurretAttackState : State<EnemyTurret>
	{
		public float attackWarningTime;

		public float shotDelay;

		public int barrageCount;

		private int attackWarningStopwatchID;

		private int shotDelayStopwatchID;

		private Vector2 shootVector;

		/// <summary>
		/// Keeps the last target that had a hurt box, so the state can keep aiming at it for frames
		/// when no target is found.
		/// </summary>
		private TargetInfo lastValidTargetInfo;

		private bool useLastValidTargetInfo;

		private bool barrageTimerStarted;

		private GameObject projectilePrefab;

		/// <summary>
		/// False while the attack cooldown is still running. Update then skips all aiming and
		/// firing until AttackPrep has run.
		/// </summary>
		private bool atkCDReady;

		public TurretAttackState(string newName, FSM newFSM, EnemyTurret newEnt)
			: base(newName, newFSM, newEnt)
		{
			projectilePrefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/EnemyFireball.prefab");
			attackWarningTime = 0.75f;
			shotDelay = 0.25f;
			barrageCount = 1;
		}

		/// <summary>
		/// Starts the warning stopwatch, plays the Alert animation and clears the fallback target
		/// and the barrage flag, so every attack begins from a clean state.
		/// </summary>
		private void AttackPrep()
		{
			attackWarningStopwatchID = ChaosStopwatch.Begin(attackWarningTime);
			parent.anim.Play("Alert");
			lastValidTargetInfo = null;
			useLastValidTargetInfo = false;
			barrageTimerStarted = false;
		}

		public override void OnEnter()
		{
			// The state can be entered before the cooldown has ended. In that case setup waits for
			// the first branch of Update.
			atkCDReady = ChaosStopwatch.Check(parent.attackCDStopwatchID);
			if (atkCDReady)
			{
				AttackPrep();
			}
		}

		public override void Update()
		{
			if (!atkCDReady)
			{
				// While the state waits for the cooldown, it returns to Idle if no target is left
				// in range with line of sight.
				if (parent.UpdateTargetInfo(parent.attackRadius, reqLOS: true) == null)
				{
					fsm.ChangeState(fsm.defaultStateName);
				}
				atkCDReady = ChaosStopwatch.Check(parent.attackCDStopwatchID);
				if (atkCDReady)
				{
					AttackPrep();
				}
				return;
			}
			parent.UpdateTargetInfo(parent.attackRadius, reqLOS: true);
			// When the current target or its hurt box is missing, the state aims at the last valid
			// target instead. If there is none, it returns to the default state.
			if (parent.closestTargetInfo == null || parent.closestTargetInfo.hurtBoxTransform == null)
			{
				if (lastValidTargetInfo == null || lastValidTargetInfo.hurtBoxTransform == null)
				{
					parent.fsm.ChangeState(fsm.defaultStateName);
					return;
				}
				useLastValidTargetInfo = true;
			}
			else
			{
				useLastValidTargetInfo = false;
				lastValidTargetInfo = parent.closestTargetInfo;
			}
			// The aim direction is the normalised vector from the inner eye to the chosen hurt
			// box. It is used both for the iris and as the projectile's moveVector.
			shootVector = (((!useLastValidTargetInfo) ? parent.closestTargetInfo.hurtBoxPosition : lastValidTargetInfo.hurtBoxPosition) - parent.turretEyeInner.position).normalized;
			parent.turretIris.localPosition = shootVector * parent.eyeOffsetMultipler;
			// Until the warning stopwatch finishes, the turret only tracks its target.
			if (!ChaosStopwatch.Check(attackWarningStopwatchID))
			{
				return;
			}
			if (!barrageTimerStarted)
			{
				barrageTimerStarted = true;
				// The interval stopwatch is created only once per attack, with no initial delay,
				// shotDelay between shots and barrageCount intervals. With the defaults, that is a
				// single shot after 0.25 s.
				shotDelayStopwatchID = ChaosStopwatch.Begin(0f, useInterval: true, shotDelay, barrageCount);
			}
			// Ready fires one projectile, and Done falls through to the state change below. Any
			// other result waits for the next frame.
			switch (ChaosStopwatch.CheckInterval(shotDelayStopwatchID))
			{
			case StopwatchState.Done:
				break;
			case StopwatchState.Ready:
			{
				Projectile projectile = CreateProjectile();
				projectile.moveVector = shootVector;
				projectile.attackBox.collider.enabled = true;
				parent.anim.Play("Attack");
				SoundManager.PlayAudioWithDistance(parent.attackAudioID, parent.transform.position, null, 24f);
				SoundManager.PlayAudioWithDistance("MageFireballForm", parent.transform.position, null, 24f);
				return;
			}
			default:
				return;
			}
			parent.fsm.ChangeState(fsm.defaultStateName);
		}

		public override void OnExit()
		{
			base.OnExit();
			// The cooldown restarts every time the state exits, including exits where nothing was
			// fired.
			parent.attackCDStopwatchID = ChaosStopwatch.Begin(parent.attackCDTime);
		}

		private Projectile CreateProjectile()
		{
			// The projectile spawns at the iris, which sits on the aim line.
			Projectile component = UnityEngine.Object.Instantiate(projectilePrefab, parent.turretIris.position, Quaternion.identity).GetComponent<Projectile>();
			component.parentObject = parent.gameObject;
			component.attackBox.SetAttackInfo(parent.skillCategory, "NeutralTurretFireball", 1);
			component.projectileSpriteRenderer.enabled = true;
			component.projectileSpriteRenderer.material.SetFloat("_PaletteIndex", 3f);
			component.anim.Play("Spawn");
			return component;
		}
	}

	/// <summary>
	/// Plays a hit reaction, then restarts the attack cooldown and returns to Idle once the
	/// animation has finished.
	/// </summary>
	public class TurretHurtState : State<EnemyTurret>
	{
		private bool firstFrame;

		public TurretHurtState(string newName, FSM newFSM, EnemyTurret newEnt)
			: base(newName, newFSM, newEnt)
		{
		}

		public override void OnEnter()
		{
			parent.anim.Play("Attack");
			SoundManager.PlayAudioWithDistance("BubblePopAlt", parent.transform.position, null, 24f, -1f, Random.Range(0.8f, 0.9f));
			firstFrame = true;
		}

		public override void Update()
		{
			// The completion check runs only from the second Update after the state is entered.
			if (firstFrame)
			{
				firstFrame = false;
			}
			else if (parent.anim.AnimPlayed())
			{
				parent.attackCDStopwatchID = ChaosStopwatch.Begin(parent.attackCDTime);
				fsm.ChangeState(fsm.defaultStateName);
			}
		}
	}

	[HideInInspector]
	public Transform turretEyeInner;

	[HideInInspector]
	public Transform turretIris;

	/// <summary>
	/// Set to -1 until the first Attack or Hurt exit starts a real cooldown.
	/// </summary>
	private int attackCDStopwatchID = -1;

	private float attackCDTime = 1.5f;

	private float eyeOffsetMultipler = 0.0825f;

	public override void InitComponents()
	{
		base.InitComponents();
		lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
		turretEyeInner = base.transform.Find("TurretEye/TurretEyeInner");
		turretIris = base.transform.Find("TurretEye/TurretIrisSprite");
	}

	public override void InitFSM()
	{
		fsm = new FSM
		{
			defaultStateName = "Idle"
		};
		fsm.AddState(new TurretIdleState("Idle", fsm, this));
		fsm.AddState(new TurretAttackState("Attack", fsm, this));
		fsm.AddState(new TurretHurtState("Hurt", fsm, this));
		fsm.AddState(new EnemyDeadState("Dead", fsm, this));
		// The machine starts in Idle, which is also the state that Attack and Hurt return to.
		fsm.ChangeState(fsm.defaultStateName);
	}

	public override void InitAudio()
	{
		attackAnimAudioPlayTime = 0.4f;
		attackAudioID = "TurretAttack";
		deadAudioIDs = new string[1] { "TurretDead" };
	}

	public override void Start()
	{
		base.Start();
		SoundManager.PlayAudioWithDistance("TurretSpawn", base.transform.position, null, 24f);
	}

	/// <summary>
	/// Left empty, so the base flipping logic never runs for the turret.
	/// </summary>
	public override void Flip()
	{
	}
}
