/*
 * Drives a scripted wizard NPC through its own state machine of idle, run, run-to-target, dash,
 * slide and fire-arc shooting states. The practice coroutines steer it only through shared fields
 * (inputVector, targetVector and the movement vectors) and forced state changes. They wait by
 * polling the current state name. MoveToPosition uses movingToPosition as a busy flag, so only one
 * move runs at a time. Start builds the FSM that FixedUpdate then forwards to.
 */
using System.Collections;
using UnityEngine;
using Chaos.AnimatorExtensions;
using Rewired;
using System.Collections.Generic;

public class NpcWizard : Entity
{
	/// <summary>
	/// This static is shared by all instances and spaces the six shots in ArcanaPracticeLoop 0.15 s
	/// apart.
	/// </summary>
	static WaitForSeconds waitForShotDelay = new WaitForSeconds(0.15f);

	/// <summary>
	/// Fixed world positions for the arcana loop: the start, a point one unit right of the start,
	/// and the firing spot.
	/// </summary>
	static Vector3 startPosition = new Vector3(48, -37, 0);
	static Vector3 startPositionOffset = new Vector3(49, -37, 0);
	static Vector3 shootPosition = new Vector3(52, -37, 0);
	static Vector3 shootVector = Vector3.right;
	/// <summary>
	/// This field acts as the wizard's controller input. Idle switches to Run whenever it is
	/// non-neutral, and the shoot states aim and spawn along it.
	/// </summary>
	public Vector3 inputVector;
	public Vector3 targetVector;
	public bool movingToPosition;

	public bool forehandAnim = true;

	public Transform attackOriginTrans;


	public override void Start()
	{
		base.Start();

		attackOriginTrans = transform.Find("PlayerAttackOrigin");

		InitFSM();
		skillCategory = "Player";
	}

	public void InitFSM()
	{
		fsm = new FSM();
		fsm.defaultStateName = "Idle";
		fsm.AddState(new IdleState("Idle", fsm, this));
		fsm.AddState(new RunState("Run", fsm, this));
		fsm.AddState(new RunToTargetState("RunToTarget", fsm, this));
		fsm.AddState(new NpcDashState("Dash", fsm, this));
		fsm.AddState(new NpcSlideState("Slide", fsm, this));
		fsm.AddState(new ShootFireArcState("ShootFireArcState", fsm, this));
		fsm.ChangeState(fsm.defaultStateName);
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();

		// Physics ticks are forwarded to the current state, and RunToTarget, Dash and Slide move
		// the wizard only there.
		fsm.currentState.FixedUpdate();
	}

	public IEnumerator ArcanaPracticeLoop()
	{
		while (true)
		{
			StartCoroutine(MoveToPosition(shootPosition));

			while (movingToPosition)
				yield return null;

			inputVector = shootVector;
			for (int i = 0; i < 6; i++)
			{
				// Each entry into the shoot state spawns one fire arc in OnEnter, so six entries
				// fire six arcs.
				fsm.ChangeState("ShootFireArcState", true);
				yield return waitForShotDelay;
			}

			// Shoot states return to Idle once their animation finishes, and this waits for the
			// last one.
			while (fsm.currentStateName.Contains("Shoot"))
				yield return null;

			// inputVector is cleared before idling, because any non-neutral value would send Idle
			// straight into Run.
			inputVector = Vector3.zero;

			yield return Globals.waitForOne;
			StartCoroutine(MoveToPosition(startPosition));

			while (movingToPosition)
				yield return null;


			StartCoroutine(MoveToPosition(startPositionOffset));

			while (movingToPosition)
				yield return null;

			yield return Globals.waitForOne;
		}
	}

	public IEnumerator MoveToPosition(Vector3 targetVec)
	{
		// A call made while a move is running ends at once and leaves targetVector unchanged. The
		// caller then waits on movingToPosition, which tracks the move already in progress.
		if (movingToPosition)
			yield break;

		movingToPosition = true;

		targetVector = targetVec;
		fsm.ChangeState("RunToTarget");
		yield return null;

		// Both "Run" and "RunToTarget" contain "Run", so this waits until the wizard drops to a
		// state without it, such as Idle.
		while (fsm.currentStateName.Contains("Run"))
			yield return null;


		movingToPosition = false;
		yield break;
	}

	public IEnumerator DashPracticeLoop()
	{
		int dashCounter = 4;
		bool flipDirection = false;
		WaitForSeconds dashDelay = new WaitForSeconds(.375f);
		WaitForSeconds cycleDelay = new WaitForSeconds(1.25f);

		while (true)
		{
			flipDirection = !flipDirection;
			// The dash alternates right and left with a slight upward tilt. Normalising (±1, 0.25)
			// gives about (±0.970, 0.243).
			Vector3 calcDashVector = ((flipDirection ? Vector3.right : Vector3.left) + (Vector3.up * .25f)).normalized;

			// Running half a unit along the dash direction first leaves facingDirection pointing
			// that way, and the dash animation name is built from facingDirection.
			yield return StartCoroutine(MoveToPosition(transform.position + (calcDashVector * .5f)));

			movement.moveVector = calcDashVector;
			movement.dashVector = calcDashVector;
			fsm.ChangeState("Dash", true);

			yield return dashDelay;

			dashCounter--;
			// After four side dashes come one downward dash, a 1.25 s pause and a return to
			// myOrigin, and then the count restarts at four.
			if (dashCounter <= 0)
			{
				calcDashVector = Vector2.down;

				yield return StartCoroutine(MoveToPosition(transform.position + (calcDashVector * .5f)));

				movement.moveVector = calcDashVector;
				movement.dashVector = calcDashVector;
				fsm.ChangeState("Dash", true);

				yield return dashDelay;

				yield return cycleDelay;
				yield return StartCoroutine(MoveToPosition(myOrigin));

				dashCounter = 4;
			}

			yield return null;
		}
	}

	public class IdleState : State<NpcWizard>
	{
		public IdleState(string stateName, FSM parentFSM, NpcWizard parentEntity) : base(stateName, parentFSM, parentEntity)
		{
		}

		public override void OnEnter()
		{
			parent.isFacingRight = parent.facingDirection != FacingDirection.Left;

			parent.anim.PlayDirectional(name + parent.facingDirection);
		}

		public override void Update()
		{
			if (Globals.GetPrimaryDirection(parent.inputVector) != FacingDirection.Neutral)
			{
				fsm.ChangeState("Run");
				return;
			}
		}
	}

	public class RunState : State<NpcWizard>
	{
		private FacingDirection inputDir;
		public RunState(string stateName, FSM parentFSM, NpcWizard parentEntity) : base(stateName, parentFSM, parentEntity)
		{
		}

		public override void OnEnter()
		{
			parent.FaceTarget(parent.transform.position + parent.inputVector, 4);
			parent.anim.PlayDirectional(name + parent.facingDirection);
			parent.movement.moveVector = parent.inputVector;
		}

		public override void Update()
		{
			inputDir = Globals.GetPrimaryDirection(parent.inputVector);
			// Neutral input ends the run. Otherwise, facing and animation follow the primary
			// direction of inputVector each frame.
			if (inputDir == FacingDirection.Neutral)
			{
				fsm.ChangeState(fsm.defaultStateName);
				return;
			}

			if (parent.facingDirection != inputDir)
			{
				parent.facingDirection = inputDir;
				parent.anim.PlayDirectional(name + parent.facingDirection);
			}

			parent.movement.moveVector = parent.inputVector;
			parent.movement.MoveToMoveVector();
		}

		public override void OnExit()
		{
			parent.movement.moveVector = Vector3.zero;
		}
	}

	public class RunToTargetState : State<NpcWizard>
	{
		private FacingDirection facingDir;
		private bool moveComplete;
		public RunToTargetState(string stateName, FSM parentFSM, NpcWizard parentEntity) : base(stateName, parentFSM, parentEntity)
		{
		}

		public override void OnEnter()
		{
			parent.FaceTarget(parent.targetVector, 4);
			parent.anim.PlayDirectional("Run" + parent.facingDirection);

			moveComplete = false;
		}

		public override void Update()
		{
			if (moveComplete)
			{
				fsm.ChangeState(fsm.defaultStateName);
				return;
			}

			// Facing follows the primary direction of movement.moveVector, and the run animation
			// is replayed only when that direction changes.
			facingDir = Globals.GetPrimaryDirection(parent.movement.moveVector);
			if (parent.facingDirection != facingDir)
			{
				parent.facingDirection = facingDir;
				parent.anim.PlayDirectional("Run" + facingDir);
			}
		}

		public override void FixedUpdate()
		{
			if (!moveComplete)
			{
				// MoveToTarget returns true on arrival. The switch to Idle happens in the next
				// Update, not in this physics step.
				moveComplete = parent.movement.MoveToTarget(parent.targetVector);
			}
		}
		public override void OnExit()
		{
			parent.movement.moveVector = Vector3.zero;
			// Clearing targetVector on exit means every new move needs a fresh target.
			parent.targetVector = Vector3.zero;
		}
	}

	public class NpcDashState : State<NpcWizard>
	{
		private NumVarStatMod dashDurationMod;
		private bool finishedDashing;
		private float dashDuration = .125f;

		public NpcDashState(string newName, FSM newFSM, NpcWizard newEnt) : base(newName, newFSM, newEnt)
		{
			// On each entry this mod, carrying dashDuration, is added to the dash-duration stat,
			// and OnExit removes it by ID. dashTimer is set to the same 0.125 s.
			dashDurationMod = new NumVarStatMod("dashOverride", dashDuration, 10, VarStatModType.OverrideWithMods);
		}

		public override void OnEnter()
		{
			finishedDashing = false;

			dashDurationMod.modValue = dashDuration;
			parent.movement.dashDurationStat.AddMod(dashDurationMod);

			parent.movement.dashTimer = dashDuration;

			parent.anim.PlayDirectional("Dash" + parent.facingDirection);

			PoolManager.GetPoolItem<DashAirBurst>().Burst(parent.attackOriginTrans.position, parent.movement.dashVector, true);

			SoundManager.PlayAudioWithDistance("StandardDash", parent.transform.position, null, 24, -1, SoundManager.StandardPitchRange);
		}

		public override void Update()
		{
			if (finishedDashing)
			{
				ExitTransition();
			}
		}

		public override void FixedUpdate()
		{
			if (!finishedDashing)
			{
				// Once DashToTarget reports completion, movement is ended and Update moves on to
				// Slide.
				if (!parent.movement.DashToTarget())
					return;

				finishedDashing = true;
				parent.movement.EndMovement();
			}
		}

		public override void OnExit()
		{
			base.OnExit();

			parent.movement.dashDurationStat.RemoveMod(dashDurationMod.ID);
			// A dash cut short still has its movement ended here. A finished dash has already
			// ended it in FixedUpdate.
			if (!finishedDashing)
				parent.movement.EndMovement();
		}

		public virtual void ExitTransition()
		{
			fsm.ChangeState("Slide");
		}
	}

	public class NpcSlideState : State<NpcWizard>
	{
		private NumVarStatMod slideMoveSpeedMod;
		private ChaosQuickStopwatch slideStopwatch = new ChaosQuickStopwatch(.25f);
		private float dustAngle;
		private bool finishedSliding;
		public float slideSpeed = 5;

		public NpcSlideState(string newName, FSM newFSM, NpcWizard newEnt) : base(newName, newFSM, newEnt)
		{
			slideMoveSpeedMod = new NumVarStatMod(newName, 0, 10, VarStatModType.OverrideWithMods);
		}

		public override void OnEnter()
		{
			parent.anim.PlayDirectional("Slide" + parent.facingDirection);

			parent.movement.moveVector = parent.movement.dashVector;

			dustAngle = Globals.GetRotationVector(parent.movement.dashVector).z;

			slideStopwatch.IsRunning = true;
			finishedSliding = false;
		}

		public override void Update()
		{
			if (finishedSliding)
			{
				fsm.ChangeState(fsm.defaultStateName);
			}
		}

		public override void FixedUpdate()
		{
			if (finishedSliding)
				return;

			// finishedSliding is read before this step's move, so one more move runs after the
			// 0.25 s stopwatch stops.
			finishedSliding = !slideStopwatch.IsRunning;

			// Speed ramps from half to full slideSpeed over the stopwatch. With a slideSpeed of 5
			// it is 2.5 at the start, 3.75 halfway and 5 at the end.
			slideMoveSpeedMod.modValue = Mathf.Lerp(slideSpeed * .5f, slideSpeed, slideStopwatch.TimePercentage);
			parent.movement.moveSpeedStat.AddMod(slideMoveSpeedMod);

			parent.movement.MoveToMoveVector();
		}

		public override void OnExit()
		{
			parent.movement.moveSpeedStat.RemoveMod(slideMoveSpeedMod);
			parent.movement.EndMovement();
		}
	}


	public class ShootProjectileState : State<NpcWizard>
	{
		protected string skillID;
		protected GameObject projPrefab;

		protected Projectile curProj;

		private float animStartTime = 0;
		private float animExecTime = .5f;
		private float animExitThreshold = 1;

		public ShootProjectileState(string stateName, FSM parentFSM, NpcWizard parentEntity) : base(stateName, parentFSM, parentEntity)
		{
		}

		public override void OnEnter()
		{
			parent.FaceTarget(parent.transform.position + parent.inputVector, 4);
			parent.anim.PlayDirectional((parent.forehandAnim ? "Forehand" : "Backhand") + parent.facingDirection, -1, animStartTime);
			// The flag flips on every shot, so successive shots alternate between forehand and
			// backhand swings.
			parent.forehandAnim = !parent.forehandAnim;

			//spawn state projectile
			curProj = Globals.ChaosInst<Projectile>(projPrefab, null, (Vector2)(parent.attackOriginTrans.position + parent.inputVector), Globals.GetRotationQuaternion(parent.inputVector));
			// Ownership is set to the wizard's object and entity, and the damage comes from its
			// skillCategory and this state's skillID.
			curProj.parentObject = parent.gameObject;
			curProj.parentEntity = parent;

			curProj.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
			curProj.UpdateCalculatedDamage(true);
			curProj.attackBox.atkInfo.shakeCamera = false;
		}

		public override void Update()
		{
			// The state returns to Idle once AnimPlayed reports the threshold of 1.
			if (parent.anim.AnimPlayed(animExitThreshold))
			{
				fsm.ChangeState(fsm.defaultStateName);
				return;
			}
		}
	}

	public class ShootFireArcState : ShootProjectileState
	{

		/// <summary>
		/// This flag flips on every shot, so successive arcs take alternate approach sides.
		/// </summary>
		bool positiveArc = true;
		public ShootFireArcState(string stateName, FSM parentFSM, NpcWizard parentEntity) : base(stateName, parentFSM, parentEntity)
		{
			projPrefab = FireArc.Prefab;
			skillID = Player.ShootFireArc.staticID;
		}

		public override void OnEnter()
		{
			base.OnEnter();

			FireArc fireArc = (FireArc)curProj;

			fireArc.targetVector = parent.inputVector;
			fireArc.positiveApproach = positiveArc;
			positiveArc = !positiveArc;

			// Float Random.Range includes both ends, so each arc's range lies between 3 and 8.
			fireArc.arcRange = UnityEngine.Random.Range(3f, 8f);
			fireArc.flyTime = .75f;

			// Knockback is overwritten to point along the shot's inputVector.
			fireArc.attackBox.knockbackOverwriteVector = parent.inputVector;

			PoolManager.GetPoolItem<FireBurst>().EmitSingle(3, parent.attackOriginTrans.position, localEulerAngles: Globals.GetRotationVector(parent.inputVector));
		}
	}
}
