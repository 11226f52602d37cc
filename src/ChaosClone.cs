/*
 * A player clone run by a four-state machine: Slide, Dash, Idle and Dead. Initialize links the
 * clone to a player and subscribes to the player's skill executions. Start builds the machine and
 * enters Slide. Update and FixedUpdate forward to the current state. The first slide keeps the
 * initial facing and chains into a dash toward a point ahead of the player's dash. Later slides
 * end in Idle, which after about a second dashes back to the player or, with no dash left, ends in
 * Dead. Each dash skill the player executes also triggers a dash, up to three dashes in all. One
 * dash-attack object is created lazily and then shown or hidden per dash. Dead plays departure
 * effects, destroys that object, unsubscribes and destroys the clone.
 */
using System;
using Chaos.AnimatorExtensions;
using UnityEngine;

public class ChaosClone : MonoBehaviour
{
	public class CloneIdleState : State<ChaosClone>
	{
		private int delayStopwatchID;

		private bool queueDash;

		public CloneIdleState(string newName, FSM newFSM, ChaosClone newClone)
			: base(newName, newFSM, newClone)
		{
		}

		public override void OnEnter()
		{
			parent.PlayAnim("Idle");
			parent.movement.EndMovement();
			// Whether a dash was possible is fixed when the clone enters Idle. The delay ranges
			// from 0.875 to 1.25 s.
			queueDash = parent.DashAvailable;
			delayStopwatchID = (queueDash ? ChaosStopwatch.Begin(1f + UnityEngine.Random.Range(-0.125f, 0.25f)) : (-1));
		}

		public override void Update()
		{
			if (ChaosStopwatch.Check(delayStopwatchID))
			{
				// If the player is gone or no dash was available, the clone dies; otherwise it
				// dashes straight back toward the player.
				if (parent.parentPlayer == null || !queueDash)
				{
					fsm.ChangeState("Dead");
				}
				else
				{
					parent.dashToParent = true;
					fsm.ChangeState("Dash");
				}
			}
		}
	}

	public class CloneMoveState : State<ChaosClone>
	{
		protected string enterAnimStr = string.Empty;

		private string exitStateName = string.Empty;

		private ChaosQuickStopwatch moveStopwatch = new ChaosQuickStopwatch(1f);

		private NumVarStatMod speedMod = new NumVarStatMod("ChaosClone", 1f, 10);

		public CloneMoveState(string newName, FSM newFSM, ChaosClone newClone, string givenEnter, string givenExit, float givenTime, float givenSpeed)
			: base(newName, newFSM, newClone)
		{
			enterAnimStr = givenEnter;
			exitStateName = givenExit;
			// The duration is set without starting the timer; OnEnter starts it each time the
			// state is entered.
			moveStopwatch.SetDelay(givenTime, stopCurrent: false, autoStart: false);
			speedMod.modValue = givenSpeed;
		}

		public override void OnEnter()
		{
			parent.PlayAnim(enterAnimStr);
			parent.movement.moveSpeedStat.AddMod(speedMod);
			moveStopwatch.IsRunning = true;
		}

		/// <summary>
		/// Movement continues each physics step while the timer runs, and the state exits on the
		/// first step after it ends.
		/// </summary>
		public override void FixedUpdate()
		{
			if (moveStopwatch.IsRunning)
			{
				parent.movement.MoveToMoveVector();
			}
			else
			{
				ExitTransition();
			}
		}

		public override void OnExit()
		{
			// The speed mod is removed on exit, so entering the state again does not stack it.
			parent.movement.moveSpeedStat.RemoveMod(speedMod);
			parent.movement.EndMovement();
		}

		public virtual void ExitTransition()
		{
			fsm.ChangeState(exitStateName);
		}
	}

	public class CloneSlideState : CloneMoveState
	{
		/// <summary>
		/// Used only after the first slide; later slides fall through to the base exit, Idle.
		/// </summary>
		public string exitStateName = "Dash";

		private bool firstSlide = true;

		public CloneSlideState(string newName, FSM newFSM, ChaosClone newClone)
			: base(newName, newFSM, newClone, "Slide", "Idle", 0.3f, 10f)
		{
		}

		public override void OnEnter()
		{
			base.OnEnter();
			if (firstSlide)
			{
				// base.OnEnter has already played the animation with a facing derived from
				// moveVector; the first slide replays it with the initial facing.
				parent.facingDir = parent.initialFacingDir;
				parent.PlayAnim(enterAnimStr, setFacingDir: false);
			}
			SoundManager.PlayWithDistAndSPR("ChaosFade", parent.transform.position);
		}

		public override void ExitTransition()
		{
			if (firstSlide)
			{
				firstSlide = false;
				fsm.ChangeState(exitStateName);
			}
			else
			{
				base.ExitTransition();
			}
		}
	}

	public class CloneDashState : CloneMoveState
	{
		public CloneDashState(string newName, FSM newFSM, ChaosClone newClone)
			: base(newName, newFSM, newClone, "Dash", "Slide", 0.15f, 50f)
		{
		}

		public override void OnEnter()
		{
			// The direction is computed before base.OnEnter plays the animation, so the animation
			// faces the new vector. The counter rises on entry, and the third dash makes
			// DashAvailable false.
			parent.CalculateMoveVector();
			parent.dashCounter++;
			parent.SetDashAttackStatus(givenStatus: true);
			ToggleEnemyFloorCollisions(givenStatus: false);
			base.OnEnter();
		}

		public override void OnExit()
		{
			base.OnExit();
			parent.SetDashAttackStatus(givenStatus: false);
			ToggleEnemyFloorCollisions(givenStatus: true);
		}

		private void ToggleEnemyFloorCollisions(bool givenStatus)
		{
			if (parent.floorContact != null)
			{
				// During the dash the floor contact moves to the ignore layer, and OnExit restores
				// it.
				parent.floorContact.layer = LayerMask.NameToLayer(givenStatus ? "AllyFloorContact" : "IgnoreEnemyAllyFloorContact");
			}
		}
	}

	public class CloneDeadState : State<ChaosClone>
	{
		public CloneDeadState(string newName, FSM newFSM, ChaosClone newClone)
			: base(newName, newFSM, newClone)
		{
		}

		public override void OnEnter()
		{
			// Effects are placed one unit above the clone's origin.
			Vector2 vector = parent.transform.position + Vector3.up;
			ChaosBurst.Spawn(vector, 3);
			PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(vector, "Depart", 0.3f);
			PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(1, vector);
			SoundManager.PlayWithDistAndSPR("ChaosLightningCrackle", vector);
			if (parent.dashAttack != null)
			{
				parent.dashAttack.Destroy();
			}
			parent.SetEventHandlers(givenStatus: false);
			UnityEngine.Object.Destroy(parent.gameObject);
		}
	}

	private static GameObject _prefab;

	/// <summary>
	/// Static and shared. The dash after the first slide counts toward this limit.
	/// </summary>
	private static int maxDashCount = 3;

	private static Color outlineColor = new Color(0.7f, 0.6f, 0.9f, 0.3f);

	private static Color flashColor = new Color(0.5f, 0.3f, 0.6f, 1f);

	public Animator anim;

	public SpriteRenderer sprite;

	public Movement movement;

	public GameObject floorContact;

	public Transform atkTrans;

	protected FSM fsm;

	private int dashCounter;

	private bool dashToParent;

	protected Player parentPlayer;

	protected string skillCat;

	protected string skillID;

	protected Vector2 moveVector;

	private FacingDirection initialFacingDir;

	private FacingDirection facingDir;

	private ChaosDashAttack dashAttack;

	public static GameObject Prefab
	{
		get
		{
			if (_prefab == null)
			{
				_prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/ChaosClone.prefab");
			}
			return _prefab;
		}
	}

	/// <summary>
	/// False before the machine exists, while already dashing, and once three dashes are used.
	/// </summary>
	protected bool DashAvailable => fsm != null && fsm.currentStateName != "Dash" && dashCounter < maxDashCount;

	private void Awake()
	{
		sprite.material.SetFloat("_PaletteIndex", 24f);
		sprite.material.SetColor("_OutlineColor", outlineColor);
		sprite.material.SetColor("_FlashColor", flashColor);
		sprite.material.SetFloat("_FlashAmount", 0.65f);
	}

	/// <summary>
	/// Only the event subscription happens here; dashing stays impossible until Start builds the
	/// machine.
	/// </summary>
	public void Initialize(Player givenPlayer, string givenID, Vector2 givenVector, FacingDirection givenInitialFacingDir)
	{
		parentPlayer = givenPlayer;
		skillCat = givenPlayer.skillCategory;
		skillID = givenID;
		moveVector = givenVector;
		initialFacingDir = givenInitialFacingDir;
		movement.moveVector = givenVector;
		SetEventHandlers(givenStatus: true);
	}

	protected virtual void InitFSM()
	{
		fsm = new FSM();
		fsm.defaultStateName = "Idle";
		fsm.AddState(new CloneIdleState("Idle", fsm, this));
		fsm.AddState(new CloneDashState("Dash", fsm, this));
		fsm.AddState(new CloneSlideState("Slide", fsm, this));
		fsm.AddState(new CloneDeadState("Dead", fsm, this));
		// Entering Slide at once skips the default Idle state.
		fsm.ChangeState("Slide", allowSelfTransition: false);
	}

	protected virtual void Start()
	{
		InitFSM();
		PoolManager.GetPoolItem<AnimEffect>("ChaosPortal").Play(atkTrans.position, "Depart");
	}

	private void Update()
	{
		if (fsm != null)
		{
			fsm.currentState.Update();
		}
	}

	private void FixedUpdate()
	{
		if (fsm != null)
		{
			fsm.currentState.FixedUpdate();
		}
	}

	protected virtual void SetEventHandlers(bool givenStatus)
	{
		// Always unsubscribes first, so true never subscribes twice and false only detaches.
		if (!(parentPlayer == null))
		{
			parentPlayer.skillExecEventHandlers -= OnParentDash;
			if (givenStatus)
			{
				parentPlayer.skillExecEventHandlers += OnParentDash;
			}
		}
	}

	protected void OnParentDash(Player.SkillState givenSkill)
	{
		// A dash started by the player clears dashToParent, so the clone aims ahead of the player
		// instead of at them.
		if (givenSkill != null && givenSkill.isDash && DashAvailable)
		{
			dashToParent = false;
			fsm.ChangeState("Dash");
		}
	}

	protected void PlayAnim(string givenName, bool setFacingDir = true, float givenAnimTime = 0f)
	{
		if (setFacingDir)
		{
			facingDir = Globals.GetPrimaryDirection(moveVector);
		}
		anim.PlayDirectional(givenName + facingDir, -1, givenAnimTime);
		base.transform.localScale = ((facingDir == FacingDirection.Left) ? Globals.ScaleVecFlipX : Vector3.one);
	}

	protected void CalculateMoveVector()
	{
		if (!(parentPlayer == null))
		{
			if (dashToParent)
			{
				moveVector = (parentPlayer.transform.position - base.transform.position).normalized;
			}
			else
			{
				// The target is 2.5 × dashVector ahead of the player. With the player at (0,0), a
				// dashVector of (1,0) and the clone at (0,-5), the target is (2.5,0), which gives
				// a direction of about (0.447, 0.894).
				moveVector = ((Vector2)parentPlayer.transform.position + parentPlayer.movement.dashVector * 2.5f - (Vector2)base.transform.position).normalized;
			}
			movement.moveVector = moveVector;
		}
	}

	protected void SetDashAttackStatus(bool givenStatus)
	{
		if (givenStatus)
		{
			// Created once, with no parent, following atkTrans at attack level 2; later dashes
			// only re-aim it.
			if (dashAttack == null)
			{
				dashAttack = Globals.ChaosInst<ChaosDashAttack>(ChaosDashAttack.Prefab, null, atkTrans.position, Globals.GetRotationQuaternion(moveVector));
				dashAttack.followTrans = atkTrans;
				dashAttack.attack.SetAttackInfo(skillCat, skillID, 2);
			}
			dashAttack.attack.knockbackOverwriteVector = moveVector;
			dashAttack.transform.localEulerAngles = Globals.GetRotationVector(moveVector);
			SoundManager.PlayWithDistAndSPR("ChaosDash", atkTrans.position);
		}
		if (dashAttack != null)
		{
			// Ending a dash hides the object rather than destroying it; only Dead destroys it.
			dashAttack.gameObject.SetActive(givenStatus);
		}
	}

	private void OnDestroy()
	{
		// Unsubscribes even when the clone is destroyed without reaching Dead.
		SetEventHandlers(givenStatus: false);
	}
}
