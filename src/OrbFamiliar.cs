/*
 * Forms the shared brain of the orb enemies: an FSM that starts in Idle, waits a second, roams
 * near a target, then hands off to an attack state or returns to Idle. Subclasses set
 * attackStateName before calling this InitFSM, then add or replace states; Awake builds the FSM.
 * attackStopwatch, created in Start from attackCooldown, is the cooldown that Roam checks before
 * attacking.
 */
using System;
using UnityEngine;

public class OrbFamiliar : Enemy
{
	#region State Variables
	protected ChaosQuickStopwatch attackStopwatch;
	public float attackCooldown = 3.0f;
	protected ParticleSystem auraEmitter;
	/// <summary>
	/// If this stays empty, Roam never hands off to an attack and always returns to the default
	/// state.
	/// </summary>
	protected string attackStateName = string.Empty;
	#endregion

	#region Enemy State Classes
	public class OrbIdleState : State<OrbFamiliar>
	{
		private ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(1.0f);

		public OrbIdleState(string newName, FSM newFSM, OrbFamiliar newEnt) : base (newName, newFSM, newEnt) {}

		public override void OnEnter()
		{
			this.parent.anim.Play("Idle");
			this.delayStopwatch.IsRunning = true;
		}

		public override void Update()
		{
			if (this.delayStopwatch.IsRunning)
				return;

			this.fsm.ChangeState("Roam", false);
		}
	}

	public class OrbRoamState : State<OrbFamiliar>
	{
		public string exitStateName = string.Empty;

		private bool roaming = false;
		private bool targetReached = false;
		private int roamStopwatchID;
		private float roamDuration = 2.0f;
		private Vector2 targetLocation;

		public OrbRoamState(string newName, FSM newFSM, OrbFamiliar newEnt) : base (newName, newFSM, newEnt) {}

		public override void OnEnter()
		{
			this.parent.anim.Play("Idle");
			// The centre is the closest target within the alert radius, or the orb itself if there
			// is none. The offset is one of 8 evenly spaced directions, index 0 to 7, scaled by a
			// random distance up to attackRadius.
			this.targetLocation = (Vector2)(this.parent.UpdateTargetInfo(this.parent.CurrentAlertRadius) == null ? this.parent.transform.position : this.parent.closestTargetInfo.position);
			this.targetLocation += Globals.GetCirclePositionVector(8, UnityEngine.Random.Range(0, 8)) * UnityEngine.Random.Range(0.0f, this.parent.attackRadius);
			// With roamDuration at 2, the roam lasts between 1 and 2 seconds.
			this.roamStopwatchID = ChaosStopwatch.Begin(UnityEngine.Random.Range(this.roamDuration * 0.5f, this.roamDuration));
			this.roaming = true;
			this.targetReached = false;
		}

		public override void Update()
		{
			// Leaves when the timer ends or as soon as the target point is reached, whichever
			// comes first.
			if (this.roaming && !ChaosStopwatch.Check(this.roamStopwatchID))
				return;
			
			this.ExitTransition();
		}

		public override void FixedUpdate()
		{
			if (this.roaming) {
				this.targetReached = this.parent.movement.MoveToTarget(this.targetLocation);

				if (this.targetReached)
					this.roaming = false;
			}
		}

		private void ExitTransition()
		{
			// Attacks only when an attack state is set, the cooldown has ended and a target is
			// within attackRadius.
			if (this.exitStateName == string.Empty || this.parent.attackStopwatch.IsRunning || this.parent.UpdateTargetInfo(this.parent.attackRadius) == null) {
				this.fsm.ChangeState(this.fsm.defaultStateName, false);
			} else
				this.fsm.ChangeState(this.exitStateName, false);
		}
	}

	public class OrbHurtState : Enemy.EnemyHurtState
	{
		public OrbHurtState(string newName, FSM newFSM, Enemy newEnt) : base (newName, newFSM, newEnt) {}

		public override void ExitTransition()
		{
			this.fsm.ChangeState(this.fsm.defaultStateName, false);
		}
	}
	#endregion

	#region Unity Methods
	public override void Awake()
	{
		this.disablePreventFallCollider = true;

		base.Awake();

		this.lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;

		Transform auraTransform = this.transform.Find("EnemySprite/BaseAura");
		if (auraTransform != null)
			this.auraEmitter = auraTransform.GetComponent<ParticleSystem>();

		// Subclass overrides of InitFSM run from here, during Awake.
		this.InitFSM();
	}

	public override void Start()
	{
		base.Start();

		// This stopwatch exists only after Start. Roam reads it no earlier than a second after
		// Idle begins.
		this.attackStopwatch = new ChaosQuickStopwatch(this.attackCooldown);
	}

	public override void InitAudio()
	{}

	public override void InitFSM()
	{
		this.fsm = new FSM();
		this.fsm.defaultStateName = "Idle";

		this.fsm.AddState(new OrbIdleState("Idle", this.fsm, this));
		this.fsm.AddState(new OrbRoamState("Roam", this.fsm, this) { exitStateName = this.attackStateName });
		this.fsm.AddState(new OrbHurtState("Hurt", this.fsm, this));
		this.fsm.AddState(new EnemyDeadState("Dead", this.fsm, this));

		this.fsm.ChangeState(this.fsm.defaultStateName);
	}
	#endregion
}
