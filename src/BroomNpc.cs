/*
 * Wandering broom NPC driven by a three-state FSM of Idle, Roam and Speaking, built in Awake and
 * started in Idle. Update runs the FSM's any-state check and otherwise the current state's Update,
 * while FixedUpdate runs the current state's physics step. Idle waits a random 1 to 3 seconds
 * while no player is set, then switches to Roam; Roam picks a clear direction, sweeps with random
 * animation and move speeds, and returns to Idle when its timer expires or its path is blocked.
 * Speaking defines no overrides of its own.
 */
using System;
using System.Collections.Generic;
using Chaos.ListExtensions;
using UnityEngine;

public class BroomNpc : Npc
{
	public FSM fsm;
	/// <summary>
	/// A non-zero value replaces the random direction search in Roam with this fixed sweep
	/// direction.
	/// </summary>
	public Vector2 sweepDirOverride;

	/// <summary>
	/// Built in Start and read by Roam's obstruction tests.
	/// </summary>
	[HideInInspector]
	private int collisionLayerMask;

	[HideInInspector]
	public Movement movement;

	/// <summary>
	/// Copied from the FSM's current state every Update.
	/// </summary>
	public string currentStateName;

	public BroomNpc()
	{
	}

	/// <summary>
	/// A value of exactly 1 sends the dust left and any other value sends it right; a burst of 5
	/// starts half a unit from the broom on that side.
	/// </summary>
	public void EmitDust(float left)
	{
		Vector3 vector3 = Vector3.left;
		if (left != 1f)
		{
			vector3 = Vector3.right;
		}
		DustEmitter poolItem = PoolManager.GetPoolItem<DustEmitter>();
		int num = 5;
		Vector3 rotationVector = Globals.GetRotationVector(vector3);
		poolItem.EmitDirBurst(num, rotationVector.z, 1.5f, -1f, -1f, new Vector3?(this.transform.position + vector3 * 0.5f));
	}

	public override void Awake()
	{
		base.Awake();
		this.InitComponents();
		this.InitFSM();
	}

	public override void Start()
	{
		base.Start();
		// Roam is only entered from Idle's Update, after Start has run, so its obstruction tests
		// always see this mask.
		this.collisionLayerMask = ChaosCollisions.layerAll | ChaosCollisions.layerDestructible | ChaosCollisions.layerAllyFloor;
	}

	public override void Update()
	{
		base.Update();
		if (this.fsm != null)
		{
			// When AnyStateUpdate returns true, the current state's Update is skipped for this
			// frame.
			if (!this.fsm.AnyStateUpdate())
			{
				this.fsm.currentState.Update();
			}
			this.currentStateName = this.fsm.currentState.name;
		}
	}

	public void FixedUpdate()
	{
		if (this.fsm != null)
		{
			this.fsm.currentState.FixedUpdate();
		}
	}

	public virtual void InitComponents()
	{
		this.movement = base.GetComponent<Movement>();
	}

	public virtual void InitFSM()
	{
		this.fsm = new FSM();
		this.fsm.defaultStateName = "Idle";
		this.fsm.AddState(new BroomNpc.BroomIdleState("Idle", this.fsm, this));
		this.fsm.AddState(new BroomNpc.BroomRoamState("Roam", this.fsm, this));
		this.fsm.AddState(new BroomNpc.BroomSpeakingState("Speaking", this.fsm, this));
		// Entering the default state here ensures currentState is set before Update and
		// FixedUpdate dereference it.
		this.fsm.ChangeState(this.fsm.defaultStateName, false);
	}

	/// <summary>
	/// Empty override that does not call the base handler, so trigger contact has no effect on the
	/// broom.
	/// </summary>
	public override void OnTriggerStay2D(Collider2D col)
	{
	}

	public class BroomIdleState : State<BroomNpc>
	{
		private BroomNpc parent;

		private int broomIdleStopwatchID = -1;

		public BroomIdleState(string stateName, FSM parentFSM, BroomNpc parentObj) : base(stateName, parentFSM, parentObj)
		{
			this.parent = parentObj;
		}

		public override void OnEnter()
		{
			// The idle pause lasts a random 1 to 3 seconds.
			this.broomIdleStopwatchID = ChaosStopwatch.Begin(UnityEngine.Random.Range(1f, 3f), false, 0f, 0, 0);
			this.parent.anim.Play("Idle", -1, 0f);
		}

		public override void Update()
		{
			// While a player is set the broom stays idle indefinitely, whatever the stopwatch
			// says.
			if (this.parent.player != null)
			{
				return;
			}
			if (!ChaosStopwatch.Check(this.broomIdleStopwatchID))
			{
				return;
			}
			this.fsm.ChangeState("Roam", false);
		}
	}

	public class BroomRoamState : State<BroomNpc>
	{
		private ParticleEffect musicNoteEmitter;

		private Vector2 moveVector = Vector2.zero;

		private List<Vector3> validVectors;

		private int broomRoamStopwatchID = -1;

		private float animSpeed = 1f;

		public BroomRoamState(string stateName, FSM parentFSM, BroomNpc parentEntity) : base(stateName, parentFSM, parentEntity)
		{
		}

		public override void OnEnter()
		{
			this.parent.CurrentOverheadPrompt = null;
			this.moveVector = Vector2.zero;
			if (this.parent.sweepDirOverride == Vector2.zero)
			{
				if (this.validVectors == null)
				{
					this.validVectors = new List<Vector3>();
				}
				this.validVectors.Clear();
				// Distances run from 4 down to 0.25 in steps of 0.25, and the search stops at the
				// first distance with any clear direction, so the longest clear run wins. For
				// example, if nothing is clear at 4 but three directions are clear at 3.75, one of
				// those three is chosen at random.
				for (float i = 4f; i > 0f; i -= 0.25f)
				{
					for (int j = 0; j < 16; j++)
					{
						Vector3 circlePositionVector = (Vector3)Globals.GetCirclePositionVector(16, j);
						if (!Entity.IsPathObstructed(this.parent.transform.position, circlePositionVector, i, this.parent.collisionLayerMask))
						{
							this.validVectors.Add(circlePositionVector);
						}
					}
					if (this.validVectors.Count > 0)
					{
						break;
					}
				}
				// If no direction is clear even at 0.25, moveVector stays zero and the state falls
				// back to Idle below.
				if (this.validVectors.Count > 0)
				{
					this.moveVector = this.validVectors.GetRandomValue<Vector3>();
				}
			}
			else
			{
				this.moveVector = this.parent.sweepDirOverride;
			}
			if (this.moveVector != Vector2.zero)
			{
				// Each roam uses a random animation speed of 1 to 3, a move speed of 2 to 5, and a
				// duration of 2.5 to 4 seconds.
				this.animSpeed = UnityEngine.Random.Range(1f, 3f);
				this.parent.anim.speed = this.animSpeed;
				this.parent.anim.Play("Sweep", -1, 0f);
				this.parent.movement.moveSpeedStat.CurrentValue = UnityEngine.Random.Range(2f, 5f);
				this.parent.movement.moveVector = this.moveVector;
				this.broomRoamStopwatchID = ChaosStopwatch.Begin(UnityEngine.Random.Range(2.5f, 4f), false, 0f, 0, 0);
			}
			else
			{
				this.fsm.ChangeState("Idle", false);
				// Returning here skips acquiring the music note emitter when no roam happens.
				return;
			}
			this.musicNoteEmitter = PoolManager.GetPoolItem<ParticleEffect>("MusicNoteEmitter");
			// The notes are offset 1.5 units above the broom and follow its transform.
			this.musicNoteEmitter.followOffset = new Vector3(0f, 1.5f, 0f);
			this.musicNoteEmitter.Play(new float?(4f), new Vector3?(this.parent.transform.position), null, null, this.parent.transform, null, 0f, true);
		}

		public override void Update()
		{
			if (ChaosStopwatch.Check(this.broomRoamStopwatchID))
			{
				this.fsm.ChangeState("Idle", false);
				return;
			}
		}

		public override void FixedUpdate()
		{
			// The path one unit ahead is tested on every physics step, and any obstruction ends
			// the roam early.
			if (!Entity.IsPathObstructed(this.parent.transform.position, this.moveVector, 1f, this.parent.collisionLayerMask))
			{
				this.parent.movement.MoveToMoveVector(0f, false);
			}
			else
			{
				this.fsm.ChangeState("Idle", false);
				return;
			}
		}

		public override void OnExit()
		{
			this.parent.movement.EndMovement();
			// Animation speed is reset to 1 because Roam changed it; the pooled emitter is stopped
			// and the reference cleared.
			this.parent.anim.speed = 1f;
			if (this.musicNoteEmitter != null)
			{
				this.musicNoteEmitter.Stop();
				this.musicNoteEmitter = null;
			}
		}
	}

	public class BroomSpeakingState : State<BroomNpc>
	{
		public BroomSpeakingState(string stateName, FSM parentFSM, BroomNpc parentEntity) : base(stateName, parentFSM, parentEntity)
		{
		}
	}
}
