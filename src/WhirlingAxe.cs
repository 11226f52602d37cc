/*
 * A summoned axe that trails a followed transform, settles into an orbit slot around it, can be
 * thrown along a vector and flies back, and breaks apart when its lifetime ends or the followed
 * transform is gone. Awake builds an Idle/Attack/Dead state machine, and Update and FixedUpdate
 * forward to whichever state is current. ThrowAxe moves Idle into Attack, which walks through
 * windup, throw, delay and return phases before going back to Idle, and Idle is where the switch
 * to Dead happens. Start reads isFollowup, so InitFollowup has to run before it.
 */
using UnityEngine;

public class WhirlingAxe : MonoBehaviour {
	private static GameObject prefab;
	public WhirlingAxe() {
	}
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WhirlingAxe.prefab"));
		}
	}

	private void Awake() {
		fsm = new FSM();
		fsm.defaultStateName = "Idle";
		fsm.AddState(new IdleState("Idle", fsm, this));
		fsm.AddState(new AttackState("Attack", fsm, this));
		fsm.AddState(new DeadState("Dead", fsm, this));
		fsm.ChangeState(fsm.defaultStateName, false);
	}
	/// <summary>
	/// The index and count pick this axe's slot on the orbit circle when Idle first reaches the
	/// followed transform; followups also skip the readiness check in ThrowAxe.
	/// </summary>
	public void InitFollowup(int givenIndex, int givenMax) {
		isFollowup = true;
		atkIndex = givenIndex;
		maxIndex = givenMax;
	}
	private void Start() {
		// With the base lifetime of 6 s an ultimate axe lives 4.8 s, a followup 9 s, and an
		// ultimate followup 4.8 × 1.5 = 7.2 s; followups also throw at 32 × 1.2 = 38.4 units per
		// second.
		if (isUltimate) {
			lifeTime *= 0.8f;
		}
		if (isFollowup) {
			atkSpeed *= 1.2f;
			spriteRenderer.sprite = spriteVariation;
			lifeStopwatchID = ChaosStopwatch.Begin(lifeTime * 1.5f);
		} else {
			lifeStopwatchID = ChaosStopwatch.Begin(lifeTime);
		}
		idleInfo = attack.atkInfo;
		returnInfo = attack.GetAtkInfoAtLevel(2);
		throwInfo = attack.GetAtkInfoAtLevel(3);
		empInfo = attack.GetAtkInfoAtLevel(4);
		PoolManager.GetPoolItem<ParticleEffect>("RockFormEffect").Emit(4, spriteTrans.position, RockFormEffect.SmallSettings);
	}
	private void Update() {
		if (fsm != null) {
			fsm.currentState.Update();
		}
	}
	private void FixedUpdate() {
		if (fsm != null) {
			fsm.currentState.FixedUpdate();
		}
	}
	public void ThrowAxe(Vector2 givenVector) {
		// A non-followup axe starts out ready, loses readiness when a throw starts and regains it
		// only after Idle brings it back within one unit of the followed transform, so calls in
		// between are dropped.
		if (!isReady && !isFollowup) {
			return;
		}
		// The vector is not normalized here: throw velocity is atkVector × atkSpeed and the windup
		// offset is −atkVector, so its length scales both speed and windup distance.
		atkVector = givenVector;
		attack.knockbackOverwriteVector = givenVector;
		FaceAttackVector();
		fsm.ChangeState("Attack", true);
	}
	public void FaceAttackVector() {
		spriteScale = spriteTrans.localScale;
		spriteScale.x = ((atkVector.x < 0f) ? -1f : 1f);
		spriteTrans.localScale = spriteScale;
	}
	public void Reset() {
		ChaosStopwatch.Stop(lifeStopwatchID);
	}
	public Sprite spriteVariation;
	public SpriteRenderer spriteRenderer;
	public Transform spriteTrans;
	private FSM fsm;
	public Rigidbody2D rigidbody2D;
	public Animator anim;
	public Movement movement;
	public Attack attack;
	public Collider2D attackCollider;
	[HideInInspector]
	public bool isEmpowered;
	[HideInInspector]
	public bool isUltimate;
	[HideInInspector]
	public Transform followTrans;
	[HideInInspector]
	public bool isReady = true;
	private bool isFollowup;
	private int atkIndex;
	private int maxIndex;
	public delegate void OnDeadEventHandler(WhirlingAxe givenAxe);
	public WhirlingAxe.OnDeadEventHandler onDeadEventHandlers;
	private float lifeTime = 6f;
	private float atkSpeed = 32f;
	private Vector2 atkVector;
	private AttackInfo idleInfo;
	private AttackInfo returnInfo;
	private AttackInfo throwInfo;
	private AttackInfo empInfo;
	private Vector3 spriteScale;
	private int lifeStopwatchID;
	public class IdleState : State<WhirlingAxe> {
		public IdleState(string newName, FSM newFSM, WhirlingAxe newEnt) : base(newName, newFSM, newEnt) {
		}
		public override void OnEnter() {
			sqOrbitRadius = Mathf.Pow(parent.movement.orbitRadius, 2f);
			parent.anim.Play(parent.isFollowup ? "IdleAlt" : "Idle", -1, 0f);
			parent.attack.atkInfo = parent.idleInfo;
			isOrbiting = false;
		}
		public override void FixedUpdate() {
			// A missing or destroyed follow target ends the axe just like an expired lifetime, and
			// because this check comes first it applies while orbiting too.
			if (parent.followTrans == null || ChaosStopwatch.Check(parent.lifeStopwatchID)) {
				fsm.ChangeState("Dead", false);
				return;
			}
			if (isOrbiting) {
				parent.movement.OrbitTarget(parent.followTrans.position, false);
				return;
			}
			followVector = parent.followTrans.position - parent.transform.position;
			sqDistToParent = followVector.sqrMagnitude;
			// Within one unit (squared distance below 1), the axe becomes ready and starts
			// orbiting from an angle built from its slot and its current direction; for example an
			// offset of (0.6, 0.6) gives 0.72 and starts the orbit.
			if (sqDistToParent < 1f) {
				parent.isReady = true;
				isOrbiting = true;
				parent.movement.InitOrbitAngle(Globals.GetRotatedCircleVector(parent.maxIndex, parent.atkIndex, followVector.normalized), true);
			} else {
				parent.movement.moveVector = followVector.normalized;
				parent.movement.MoveToMoveVector(0f, false);
			}
		}
		private Vector2 followVector;
		private float sqOrbitRadius;
		private float sqDistToParent;
		private bool isOrbiting;
	}
	public class AttackState : State<WhirlingAxe> {
		public AttackState(string newName, FSM newFSM, WhirlingAxe newEnt) : base(newName, newFSM, newEnt) {
			// This runs while Awake builds the states, so the return speed is taken from the
			// movement stat at that moment, replacing the 20 initializer, and isFollowup is read
			// then rather than when a throw starts.
			retSpeed = parent.movement.moveSpeedStat.CurrentValue;
			if(parent.isFollowup)
				reposStopwatch.SetDelay(0.05f, false, false);
		}
		public override void OnEnter() {
			reposStopwatch.IsRunning = true;
			reposOffset = -parent.atkVector;
			reposCompleted = false;
			atkCompleted = false;
			delayCompleted = false;
			retCompleted = false;
			// Rotation targets are rebuilt on every entry and mirrored by throw side: a rightward
			// throw winds up to +45° and spins to −(120 + 720) = −840°, and a leftward one winds
			// to −45° and spins to +840°.
			if (parent.atkVector.x > 0f) {
				isThrownRight = true;
				readyRotation.z = readyRoteVal;
				throwRotation.z = -(throwRoteVal + extraRoteVal);
			} else {
				isThrownRight = false;
				readyRotation.z = -readyRoteVal;
				throwRotation.z = throwRoteVal + extraRoteVal;
			}
			parent.isReady = false;
			parent.anim.Play(parent.isFollowup ? "AttackAlt" : "Attack", -1, 0f);
		}
		public override void FixedUpdate() {
			// Windup: each step lerps from the current position toward the offset point by the
			// stopwatch fraction, so a fraction of 1 puts the axe exactly there, while the sprite
			// rises from its base to its ready pose.
			if (!reposCompleted) {
				swLerpValue = reposStopwatch.TimePercentage;
				if (parent.followTrans != null) {
					parent.transform.position = Vector2.Lerp(parent.transform.position, parent.followTrans.position + reposOffset, swLerpValue);
				}
				HandleSpriteVisuals(swLerpValue, 0);
				if (swLerpValue >= 1f) {
					reposCompleted = true;
					atkStopwatch.IsRunning = true;
					parent.attack.atkInfo = ((!parent.isEmpowered) ? parent.throwInfo : parent.empInfo);
					SoundManager.PlayWithDistAndSPR("AxeWhirl", parent.transform.position, 1f);
				}
				return;
			}
			// Throw: velocity is reapplied each step for the 0.25 s stopwatch, so a unit vector at
			// 32 units per second carries the axe about 8 units; the sprite's local offset follows
			// t², starting slowly.
			if (!atkCompleted) {
				swLerpValue = atkStopwatch.TimePercentage;
				parent.rigidbody2D.velocity = parent.atkVector * parent.atkSpeed;
				HandleSpriteVisuals(swLerpValue, 1);
				if (swLerpValue >= 1f) {
					atkCompleted = true;
					delayStopwatch.IsRunning = true;
					// Adding 120° back toward zero leaves the landed angle at −720° or +720°, so
					// the return leg unwinds exactly two full turns to 0°.
					throwRotation.z += (isThrownRight ? throwRoteVal : (-throwRoteVal));
					OnLanding();
				}
				return;
			}
			if (!delayCompleted) {
				delayCompleted = !delayStopwatch.IsRunning;
				if (delayCompleted) {
					retStopwatch.IsRunning = true;
					parent.attack.atkInfo = parent.returnInfo;
					parent.attackCollider.enabled = true;
					SoundManager.PlayAudioWithDistance("AxeWhirl", parent.transform.position, null, 24f, 0.125f, 1f, false);
				}
				return;
			}
			if (!retCompleted) {
				swLerpValue = retStopwatch.TimePercentage;
				// If the followed transform is gone, retVector keeps its last value and the axe
				// keeps flying that way until the return stopwatch runs out.
				if (parent.followTrans != null) {
					retVector = parent.followTrans.position - parent.transform.position;
				}
				// Within about 1.41 units (squared distance below 2) the return counts as finished
				// at once; otherwise it ends when the 0.5 s stopwatch completes, even if the axe
				// has not arrived.
				if (retVector.sqrMagnitude < 2f) {
					swLerpValue = 1f;
				} else {
					retVector.Normalize();
					parent.rigidbody2D.velocity = retVector * retSpeed;
					parent.attack.knockbackOverwriteVector = retVector;
				}
				HandleSpriteVisuals(swLerpValue, 2);
				if (swLerpValue >= 1f) {
					retCompleted = true;
				}
				return;
			}
			fsm.ChangeState(fsm.defaultStateName, false);
		}
		public override void OnExit() {
			parent.attack.atkInfo = parent.returnInfo;
			parent.attackCollider.enabled = true;
		}
		private void HandleSpriteVisuals(float givenValue, int givenState) {
			if (givenState != 0) {
				if (givenState != 1) {
					parent.spriteTrans.localPosition = Vector3.Lerp(parent.spriteTrans.localPosition, basePosition, givenValue);
					parent.spriteTrans.localEulerAngles = Vector3.Lerp(throwRotation, baseRotation, givenValue);
					return;
				}
				parent.spriteTrans.localPosition = Vector3.Lerp(readyPosition, throwPosition, givenValue * givenValue);
				parent.spriteTrans.localEulerAngles = Vector3.Lerp(readyRotation, throwRotation, givenValue);
				return;
			} else {
				parent.spriteTrans.localPosition = Vector3.Lerp(basePosition, readyPosition, givenValue);
				parent.spriteTrans.localEulerAngles = Vector3.Lerp(baseRotation, readyRotation, givenValue);
			}
		}
		private void OnLanding() {
			parent.attackCollider.enabled = false;
			parent.movement.EndMovement();
			PoolManager.GetPoolItem<ParticleEffect>("FloorCraterSmall").Emit(1, parent.transform.position);
		}
		private Vector3 reposOffset;
		private ChaosQuickStopwatch reposStopwatch = new ChaosQuickStopwatch(0.08f);
		private float swLerpValue;
		private bool reposCompleted;
		private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.25f);
		private bool atkCompleted;
		private ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.25f);
		private bool delayCompleted;
		private ChaosQuickStopwatch retStopwatch = new ChaosQuickStopwatch(0.5f);
		private bool retCompleted;
		private bool isThrownRight;
		private float retSpeed = 20f;
		private Vector2 retVector;
		private float readyRoteVal = 45f;
		private float throwRoteVal = 120f;
		private float extraRoteVal = 720f;
		private Vector3 baseRotation = Vector3.zero;
		private Vector3 readyRotation = new Vector3(0f, 0f, 45f);
		private Vector3 throwRotation = new Vector3(0f, 0f, 120f);
		private Vector2 basePosition = Vector2.up;
		private Vector2 readyPosition = new Vector2(0f, 1.25f);
		private Vector2 throwPosition = new Vector2(0f, 0.625f);
	}
	public class DeadState : State<WhirlingAxe> {
		public DeadState(string newName, FSM newFSM, WhirlingAxe newEnt) : base(newName, newFSM, newEnt) {
		}
		public override void OnEnter() {
			parent.movement.EndMovement();
			PoolManager.GetPoolItem<RockDebrisEmitter>().EmitSingle(5, parent.spriteTrans.position, RockDebrisEmitter.SmallCircleSlowExplosionOverride);
			SoundManager.PlayWithDistAndSPR("EarthPebble", parent.transform.position, 1f);
			parent.spriteTrans.gameObject.SetActive(false);
			parent.isReady = false;
			parent.attackCollider.enabled = false;
			// Listeners are called after the axe is hidden, unready and without an active
			// collider, and the GameObject itself lingers another 0.25 s.
			if (parent.onDeadEventHandlers != null) {
				parent.onDeadEventHandlers(parent);
			}
			UnityEngine.Object.Destroy(parent.gameObject, 0.25f);
		}
	}
}
