/*
 * Runs a practice target that snaps back to its origin with restored health some time after being
 * hit. Entering the hurt state starts a reset countdown and turns off floor contact until a short
 * hurt stopwatch stops. Back in Idle, the expired countdown triggers Reset, which shows portals
 * and an overhead number of damage taken. hasReset limits this to one reset per hit: Reset sets it
 * and leaving Idle clears it. Falling returns the dummy to Idle, and leaving the fall state also
 * resets.
 */
using UnityEngine;

public class TrainingDummy : Enemy
{
	public bool addToAllies;

	public float resetToOriginTime = 2.5f;

	public bool shakeCameraOnReset = true;

	private int startingHealthValue;

	private int resetStopwatchID;

	private bool hasReset;

	public override void Awake()
	{
		base.Awake();
		// Building the state machine in Awake means the states exist before Start calls Reset.
		this.InitFSM();
	}

	public override void Start()
	{
		base.Start();
		if (this.addToAllies)
		{
			GameController.allies.Add(base.gameObject);
		}
		// Fixed at 99999 after base.Start. Reset then writes it into current health, so the dummy
		// effectively cannot be worn down.
		this.startingHealthValue = 99999;
		// Resetting without visuals sets hasReset. Idle therefore cannot trigger a reset until a
		// hit has moved the dummy out of Idle.
		this.Reset(false);
	}

	public virtual void InitFSM()
	{
		this.fsm = new FSM();
		this.fsm.defaultStateName = "Idle";
		this.fsm.AddState(new TrainingDummy.IdleState("Idle", this.fsm, this));
		this.fsm.AddState(new Enemy.EnemyFrozenState("Frozen", this.fsm, this));
		this.fsm.AddState(new TrainingDummy.TrainingDummyHurtState("Hurt", this.fsm, this));
		this.fsm.AddState(new TrainingDummy.TrainingDummyFallState("Fall", this.fsm, this));
		this.fsm.ChangeState(this.fsm.defaultStateName, false);
	}

	public virtual void Reset(bool showVisuals = true)
	{
		this.hasReset = true;
		if (showVisuals)
		{
			Player.SpawnAllyPortal(base.transform.position, 0.75f, this.shakeCameraOnReset);
			Player.SpawnAllyPortal(this.myOrigin, 0.75f, this.shakeCameraOnReset);
			// Shows ModifiedValue minus CurrentValue. For example, if ModifiedValue is 99999 and
			// health has dropped to 99850, it shows "149". The drift direction is chosen at
			// random.
			OverheadNumberPool.DisplayOverheadNumber((this.health.healthStat.ModifiedValue - this.health.healthStat.CurrentValue).ToString(), Globals.RandBool ? Vector2.left : Vector2.right, Color.white, OverheadNumber.defaultBorderColor, this.myOrigin, base.transform, 2f, true, OverheadNumberIcon.None, CritType.Default);
		}
		// Position and health are restored only after the visuals, so the first portal marks where
		// the dummy was before moving.
		base.transform.position = this.myOrigin;
		this.health.healthStat.CurrentValue = this.startingHealthValue;
	}

	public class IdleState : State<TrainingDummy>
	{
		public IdleState(string newName, FSM newFSM, TrainingDummy newEnt) : base(newName, newFSM, newEnt)
		{
		}

		public override void Update()
		{
			// Fires once the countdown started by the latest hurt state expires. hasReset stops it
			// from firing again every frame after that.
			if (!this.parent.hasReset && ChaosStopwatch.Check(this.parent.resetStopwatchID))
			{
				this.parent.Reset(true);
			}
		}

		public override void OnExit()
		{
			this.parent.hasReset = false;
		}
	}

	public class TrainingDummyFallState : Entity.FallState
	{
		public TrainingDummy parent;

		public TrainingDummyFallState(string newName, FSM newFSM, TrainingDummy newEnt) : base(newName, newFSM, newEnt)
		{
			this.parent = newEnt;
		}

		public override void Update()
		{
			base.Update();
			if (base.finishedFalling)
			{
				// Landing hands control back to Idle. OnExit then resets the dummy whichever state
				// follows.
				this.parent.fsm.ChangeState("Idle", false);
			}
		}

		public override void OnExit()
		{
			base.OnExit();
			this.parent.Reset(true);
		}
	}

	public class TrainingDummyHurtState : Entity.HurtState
	{
		public TrainingDummy parent;

		private ChaosQuickStopwatch hurtStopwatch = new ChaosQuickStopwatch(0.5f);

		public TrainingDummyHurtState(string newName, FSM newFSM, TrainingDummy newEnt) : base(newName, newFSM, newEnt)
		{
			this.parent = newEnt;
			// Hurt animation is disabled for the dummy.
			this.playHurtAnim = false;
		}

		public override void OnEnter()
		{
			base.OnEnter();
			this.hurtStopwatch.IsRunning = true;
			// Each hit starts a new countdown of resetToOriginTime (2.5 s by default) and
			// overwrites the stored ID. Idle checks only the latest one, so repeated hits push the
			// reset back.
			this.parent.resetStopwatchID = ChaosStopwatch.Begin(this.parent.resetToOriginTime, false, 0f, 0, 0);
			// Floor contact is off while hurt and restored in OnExit.
			this.parent.ToggleFloorContact(false);
		}

		public override void Update()
		{
			// Leaves the hurt state once the 0.5 s stopwatch started in OnEnter reports it is no
			// longer running.
			if (!this.hurtStopwatch.IsRunning)
			{
				this.ExitTransition();
			}
		}

		public override void OnExit()
		{
			base.OnExit();
			this.parent.ToggleFloorContact(true);
		}
	}
}
