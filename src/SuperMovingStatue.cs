/*
 * A moving statue variant that adds a ground slam skill and a health bar. GroundSlamState starts
 * three stopwatches together on entry: the charge ends at 1.25 s, the slam hitbox turns off at 1.5
 * s, and the state exits at 3.25 s. During the charge a casting circle grows over the first 60% of
 * that time. The hitbox is the GroundSlamAttackBox child found in InitComponents.
 */
using UnityEngine;

[AddComponentMenu("Chaos/Enemies/SuperMovingStatue")]
public class SuperMovingStatue : MovingStatue
{
	public class GroundSlamState : Enemy.SkillState
	{
		/// <summary>
		/// Example timeline: slam at 1.25 s, hitbox off at 1.5 s, exit at 3.25 s.
		/// </summary>
		private float chargeTime = 1.25f;
		private float attackDisableTime = 0.25f;
		private float exitTime = 1.75f;
		private float endScale = 1f;
		private float castTimeToChargeTimeRatio = 0.6f;

		public bool slammed = false;
		private int chargeStopwatchID;
		private int attackDisableStopwatchID;
		private int exitStopwatchID;
		private CastingCircle castingCircle;
		private float startScale;

		public SuperMovingStatue parent;
		public GroundSlamState(string newName, FSM newFSM, SuperMovingStatue newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true) : base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{
			parent = newEnt;
		}

		public override void OnEnter()
		{
			base.OnEnter();

			parent.anim.Play("GroundSlam", -1, 0f);

			// All three stopwatches start at once with cumulative durations, so each later phase
			// has its own end time.
			chargeStopwatchID = ChaosStopwatch.Begin(chargeTime);
			attackDisableStopwatchID = ChaosStopwatch.Begin(chargeTime + attackDisableTime);
			exitStopwatchID = ChaosStopwatch.Begin(chargeTime + attackDisableTime + exitTime);

			slammed = false;

			// The circle's draw time is chargeTime * 0.6, i.e. 0.75 s.
			castingCircle = CastingCirclePool.Spawn("Draw", parent.transform.position, true, parent.gameObject, true, false, 0f, startScale, startScale, CastingCircle.enemyColor, chargeTime * castTimeToChargeTimeRatio);

			SoundManager.PlayAudioWithDistance("MovingStatueRoar", parent.transform.position);
			SoundManager.PlayAudioWithDistance("EarthChargeUp", parent.transform.position);
		}

		public override void Update()
		{
			// Charging phase
			if (!slammed)
			{
				// Slam at the end of phase
				if (ChaosStopwatch.Check(chargeStopwatchID))
				{
					slammed = true;

					// 360 burst of dust
					parent.dustEmitter.EmitCircle(200, 1f);

					CameraController.ShakeCamera(1f);

					// The hitbox is armed and moved to the statue's current position only at the
					// moment of the slam.
					parent.groundSlamAttackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
					parent.groundSlamAttackBox.collider.enabled = true;
					parent.groundSlamAttackBox.transform.position = parent.transform.position;

					// Jumps the clip to its halfway point to show the impact.
					parent.anim.Play("GroundSlam", -1, 0.5f);

					// Reset Circle
					if (castingCircle != null)
					{
						castingCircle.Reset();
					}

					Globals.ChaosInst<Explosion>(Explosion.Prefab, parent.transform.parent, parent.transform.position).Explode(2f);

					SoundManager.PlayAudioWithDistance("MeteorExplosion", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
				}
				// Still charging
				else
				{
					// Holds the first frame while charging.
					parent.anim.Play("GroundSlam", -1, 0f);

					// Example: at 30% of the charge, 0.3 / 0.6 = 0.5 scale; from 60% on it clamps
					// to 1.
					castingCircle.SetScale(Mathf.Clamp01(ChaosStopwatch.GetTimePercentage(chargeStopwatchID) / castTimeToChargeTimeRatio));
				}
			}
			// Wait until attack box disables
			else
			{
				// The hitbox stays active from the slam until the second stopwatch ends, then the
				// third one ends the state.
				if (ChaosStopwatch.Check(attackDisableStopwatchID))
				{
					parent.groundSlamAttackBox.collider.enabled = false;
				}

				if (ChaosStopwatch.Check(exitStopwatchID))
				{
					ExitTransition();
				}
			}
		}

		public override void OnExit()
		{
			base.OnExit();
			// Leaving by any path disables the hitbox and resets the circle, so neither outlasts
			// the state.
			parent.groundSlamAttackBox.collider.enabled = false;

			// Reset Circle
			if (castingCircle != null)
			{
				castingCircle.Reset();
			}
		}
	}

	private Attack groundSlamAttackBox;
	private HealthBar healthBar;

	public override void InitComponents()
	{
		base.InitComponents();

		// Requires a child named GroundSlamAttackBox with an Attack component.
		groundSlamAttackBox = transform.Find("GroundSlamAttackBox").GetComponent<Attack>();
	}

	public override void InitFSM()
	{
		fsm = new FSM();
		fsm.defaultStateName = "Idle";
		attackSkillID = "SuperGolemAttack";

		fsm.AddState(new Enemy.IdleState("Idle", fsm, this){ multiAnimIdle = true });
		fsm.AddState(new Enemy.GoBackState("GoBack", fsm, this));
		fsm.AddState(new Enemy.ChaseState("Chase", fsm, this));
		fsm.AddState(new Enemy.EnemyDeadState("Dead", fsm, this));
		fsm.AddState(new Enemy.EnemyFrozenState("Frozen", fsm, this));
		fsm.AddState(new Enemy.EnemyFallState("Fall", fsm, this));

		fsm.AddState(new MovingStatueAttackState("Attack", fsm, this));
		// The slam is registered with requirement 0, priority 5, range 0 to 3 and cooldown 8.
		fsm.AddState(new GroundSlamState("SuperGolemSlam", fsm, this, 0, 5, 0f, 3f, 8f));

		fsm.ChangeState(fsm.defaultStateName, false);
	}

	public override void Start()
	{
		base.Start();
		chestLootTableID = "TreasureChestMiniBoss";

		// The bar follows this transform and health.
		healthBar = Instantiate(ChaosBundle.Get("Assets/Prefabs/UI/HealthBar.prefab")).GetComponent<HealthBar>();
		healthBar.parentTrans = transform;
		healthBar.parentHealth = health;
		healthBar.SetBarDimensions(0.4f, 0.46f, 0.2f, 0.02f);
	}
}
