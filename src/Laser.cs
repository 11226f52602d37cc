/*
 * Drives a three-line beam attack through a state machine: Inactive hides the lines and hitbox,
 * Charge shows charge-colored lines for chargeTime with optional flashing, and Shoot grows the
 * beam, steers it toward the target and pulses the AttackBox collider. Activate stores the target
 * and enters Charge; Deactivate, also run from OnDestroy, returns to Inactive. targetLine0 is the
 * master line: the other two copy its aim and follow its transform and thickness through
 * transPosOverride and initialThicknessOverride. Update and FixedUpdate forward to the current
 * state unless the FSM's AnyStateUpdate returns true.
 */
using System;
using UnityEngine;

public class Laser : MonoBehaviour
{
	public class InactiveState : State<Laser>
	{
		public Laser parent;

		public InactiveState(string newStateName, FSM parentFSM, Laser parentEntity)
			: base(newStateName, parentFSM, parentEntity)
		{
			parent = parentEntity;
		}

		public override void OnEnter()
		{
			base.OnEnter();
			// SetTargetLineVars switches on fsm.currentStateName, so this hides the lines only if
			// the FSM already reports Inactive when OnEnter runs.
			parent.SetTargetLineVars();
			parent.attackCollider.gameObject.SetActive(value: false);
		}
	}

	public class ChargeState : State<Laser>
	{
		public Laser parent;

		private int chargeStopwatchID = -1;

		public ChargeState(string newStateName, FSM parentFSM, Laser parentEntity)
			: base(newStateName, parentFSM, parentEntity)
		{
			parent = parentEntity;
		}

		public override void OnEnter()
		{
			// Charge lines are then cast against upper walls only; OnExit restores
			// initialCollisionMask.
			if (parent.targetLineIgnoresEntities)
			{
				parent.targetLine0.collisionLayerMask = ChaosCollisions.layerUpperWall;
				parent.targetLine1.collisionLayerMask = ChaosCollisions.layerUpperWall;
				parent.targetLine2.collisionLayerMask = ChaosCollisions.layerUpperWall;
			}
			base.OnEnter();
			parent.flashRed = false;
			parent.flashStarted = false;
			// A zero or negative chargeTime skips charging and goes straight to Shoot before any
			// charge visuals are set.
			if (parent.chargeTime <= 0f)
			{
				base.fsm.ChangeState("Shoot");
				return;
			}
			parent.SetTargetLineVars();
			chargeStopwatchID = ChaosStopwatch.Begin(parent.chargeTime);
		}

		public override void Update()
		{
			base.Update();
			if (ChaosStopwatch.Check(chargeStopwatchID))
			{
				base.fsm.ChangeState("Shoot");
				return;
			}
			if (!parent.flashDuringCharge)
			{
				return;
			}
			// Flashing waits until the charge is flashThreshold done (0.8 by default, the last
			// fifth); a threshold of 0 starts it at once.
			if (!parent.flashStarted)
			{
				if (parent.flashThreshold == 0f || ChaosStopwatch.GetTimePercentage(chargeStopwatchID) >= parent.flashThreshold)
				{
					parent.flashStarted = true;
				}
				else
				{
					return;
				}
			}
			if (parent.flashStarted)
			{
				// flashTimer is created once with 0.025 s and reused across charges. Each time
				// IsRunning reads false, the color alternates between opaque flashColorOG and
				// translucent flashColorWhite, with flashRed set while white shows, and the timer
				// restarts.
				if (parent.flashTimer == null)
				{
					parent.flashTimer = new ChaosQuickStopwatch(0.025f);
					parent.flashTimer.IsRunning = true;
					parent.curFlashColor.a = 1f;
				}
				else if (!parent.flashTimer.IsRunning)
				{
					if (parent.flashRed)
					{
						parent.curFlashColor = parent.flashColorOG;
						parent.curFlashColor.a = 1f;
						parent.flashRed = false;
					}
					else
					{
						parent.flashRed = true;
						parent.curFlashColor = parent.flashColorWhite;
					}
					parent.flashTimer.IsRunning = true;
				}
				// These colors are applied every frame, so the flash overrides the charge colors
				// set by SetTargetLineVars.
				parent.targetLine0.line.SetColors(parent.curFlashColor, parent.curFlashColor);
				parent.targetLine1.line.SetColors(parent.curFlashColor, parent.curFlashColor);
				parent.targetLine2.line.SetColors(parent.curFlashColor, parent.curFlashColor);
			}
		}

		public override void OnExit()
		{
			base.OnEnter();
			if (parent.targetLineIgnoresEntities)
			{
				parent.targetLine0.collisionLayerMask = parent.initialCollisionMask;
				parent.targetLine1.collisionLayerMask = parent.initialCollisionMask;
				parent.targetLine2.collisionLayerMask = parent.initialCollisionMask;
			}
		}
	}

	public class ShootState : State<Laser>
	{
		public Laser parent;

		private AudioSource beamAudio;

		private int atkStopwatchID;

		private bool atkEnabled;

		private bool targetCompleted;

		public ShootState(string newStateName, FSM parentFSM, Laser parentEntity)
			: base(newStateName, parentFSM, parentEntity)
		{
			parent = parentEntity;
		}

		public override void OnEnter()
		{
			// Under the Shoot name this clears collision flags, sets shoot thicknesses and colors,
			// and with nonzero timeTilMaxRange sets range to 0 so the beam grows from nothing.
			parent.SetTargetLineVars();
			// The shockwave is rotated to the direction pointing from the target back to the
			// laser.
			PoolManager.GetPoolItem<ParticleEffect>("AirWaveShockwave").Emit(1, parent.transform.position, ParticleEffectOverrides.StartColorAlpha0p25, Globals.GetRotationVector((parent.transform.position - parent.targetVector).normalized));
			PoolManager.GetPoolItem<ParticleEffect>("ChaosLightningBurst").Emit(4, parent.transform.position);
			SoundManager.PlayAudioWithDistance("ChaosBeamStart", parent.transform.position);
			CameraController.ShakeCamera(1f, true);
			parent.attack.SetAttackInfo(parent.skillCategory, parent.skillID, parent.skillLevel, parent.skillIsUltimate);
			InitShootEffects();
			// With timeTilMaxRange 0, no growth timer starts and the lines keep the full maxRange.
			if (parent.timeTilMaxRange != 0f)
			{
				parent.rangeStopwatchID = ChaosStopwatch.Begin(parent.timeTilMaxRange);
			}
			targetCompleted = false;
		}

		public override void FixedUpdate()
		{
			// The hitbox stays off until Update has run once and sized and aimed it. After that it
			// is switched on, and each time atkStopwatchID expires it restarts for hitCooldownTime
			// (0.125 s by default) and the box goes off for that tick; the next tick switches it
			// back on.
			if (targetCompleted)
			{
				if (!atkEnabled)
				{
					atkEnabled = true;
					parent.attackCollider.gameObject.SetActive(value: true);
				}
				if (ChaosStopwatch.Check(atkStopwatchID))
				{
					atkStopwatchID = ChaosStopwatch.Begin(parent.hitCooldownTime);
					parent.attackCollider.gameObject.SetActive(value: false);
					atkEnabled = false;
				}
			}
		}

		public override void Update()
		{
			UpdateTargetLines();
			// The box centers halfway along the current range plus attackOriginOffset, and its
			// length is the range minus that offset at both ends, floored at minAttackLen. E.g.
			// range 10 and offset 1 give center 6 and length 8. Its width is the outer line's
			// thickness times atkVisualRatio.
			parent.attackCollider.offset = new Vector2(parent.targetLine0.range * 0.5f + parent.attackOriginOffset, 0f);
			parent.attackCollider.size = new Vector2(Mathf.Clamp(parent.targetLine0.range - parent.attackOriginOffset * 2f, parent.minAttackLen, 999f), parent.targetLine2.thickness * parent.atkVisualRatio);
			parent.attackTrans.localEulerAngles = new Vector3(0f, 0f, parent.targetLine0.transform.localEulerAngles.z + 90f);
			// Thickness is randomized after the box width is read, so the width uses the outer
			// thickness from the frame before.
			RandomizeShootThickness();
			UpdateShootEffects();
			// Restarts the loop sound whenever it has finished or was never started; OnExit stops
			// it.
			if (beamAudio == null || !beamAudio.isPlaying)
			{
				beamAudio = SoundManager.PlayAudioWithDistance("ChaosBeamLoop", parent.transform.position);
			}
			targetCompleted = true;
		}

		public override void OnExit()
		{
			// Stops and drops the effects so the next Shoot's InitShootEffects gets new pool
			// items.
			if (beamAudio != null)
			{
				beamAudio.Stop();
				beamAudio = null;
			}
			if (parent.impactEffect != null)
			{
				parent.impactEffect.Stop();
			}
			if (parent.shootEffect != null)
			{
				parent.shootEffect.Stop();
			}
			parent.impactEffect = null;
			parent.shootEffect = null;
		}

		public virtual void UpdateShootEffects()
		{
			if (parent.impactEffect != null)
			{
				// The impact effect sits at the beam's end (line origin plus aim times range),
				// turned 180 degrees to face back along it.
				parent.impactEffect.transform.position = parent.targetLine0.transform.position + (Vector3)parent.targetLine0.aimVector * parent.targetLine0.range;
				parent.impactEffect.transform.localEulerAngles = new Vector3(0f, 0f, 180f + parent.targetLine0.transform.localEulerAngles.z);
			}
			if (parent.shootEffect != null)
			{
				parent.shootEffect.transform.position = parent.targetLine0.transform.position;
				parent.shootEffect.transform.localEulerAngles = new Vector3(0f, 0f, parent.targetLine0.transform.localEulerAngles.z);
			}
		}

		public virtual void InitShootEffects()
		{
			parent.impactEffect = PoolManager.GetPoolItem<ParticleEffect>("ChaosLaserImpactEffect");
			parent.impactEffect.Play();
			parent.shootEffect = PoolManager.GetPoolItem<ParticleEffect>("ChaosLaserShootEffect");
			parent.shootEffect.Play();
		}

		/// <summary>
		/// Adds a random offset between each range's x and y to that line's base shoot thickness,
		/// so the widths jitter from frame to frame.
		/// </summary>
		public void RandomizeShootThickness()
		{
			parent.targetLine0.thickness = parent.shootThickness0 + UnityEngine.Random.Range(parent.randomSizeRange0.x, parent.randomSizeRange0.y);
			parent.targetLine1.thickness = parent.shootThickness1 + UnityEngine.Random.Range(parent.randomSizeRange1.x, parent.randomSizeRange1.y);
			parent.targetLine2.thickness = parent.shootThickness2 + UnityEngine.Random.Range(parent.randomSizeRange2.x, parent.randomSizeRange2.y);
		}

		public virtual void UpdateTargetLines()
		{
			// Range grows linearly from 0 to maxRange over timeTilMaxRange; e.g. halfway with
			// maxRange 30 gives 15.
			float rangePercent = ChaosStopwatch.GetTimePercentage(parent.rangeStopwatchID);
			if (rangePercent < 1f)
			{
				// A hit on any line during growth jumps the range to maxRange and stops the timer.
				if (parent.targetLine0.collisionOccurred || parent.targetLine1.collisionOccurred || parent.targetLine2.collisionOccurred)
				{
					rangePercent = 1f;
					ChaosStopwatch.Stop(parent.rangeStopwatchID);
				}
				float currentRange = Mathf.Lerp(0f, parent.maxRange, rangePercent);
				parent.targetLine0.maxRange = currentRange;
				parent.targetLine1.maxRange = currentRange;
				parent.targetLine2.maxRange = currentRange;
			}
			// A tracked transform refreshes targetVector every frame; otherwise the point given to
			// Activate stays fixed.
			if (parent.targetTransform != null)
			{
				parent.targetVector = parent.targetTransform.position;
			}
			Vector2 lineOrigin = parent.targetLine0.transform.position;
			if (parent.lockOn)
			{
				// lockOn snaps the aim straight at the target every frame.
				parent.targetLine0.aimVector = ((Vector2)parent.targetVector - lineOrigin).normalized;
			}
			else
			{
				// Without lockOn, the aim turns by turnSpeed times deltaTime per frame and stops
				// when within ±2 of the target. A negative cross-product z, which means the target
				// lies clockwise of the aim, flips the turn direction.
				float turnAmount = parent.turnSpeed * Time.deltaTime;
				float angle = Globals.Vector3AngleWithPivot(lineOrigin + parent.targetLine0.aimVector, lineOrigin, parent.targetVector);
				Vector3 cross = Vector3.Cross(parent.targetLine0.aimVector, parent.targetVector - (Vector3)lineOrigin);
				if (angle <= 2f && angle >= -2f)
				{
					turnAmount = 0f;
				}
				else if (cross.z < 0f)
				{
					turnAmount = 0f - turnAmount;
				}
				parent.targetLine0.aimVector = Globals.PointFromRotation(Vector2.zero, parent.targetLine0.aimVector, turnAmount);
			}
			// The other two lines always copy targetLine0's aim.
			parent.targetLine1.aimVector = parent.targetLine0.aimVector;
			parent.targetLine2.aimVector = parent.targetLine0.aimVector;
		}
	}

	public FSM fsm;

	private static GameObject _prefab;

	/// <summary>
	/// Cleared on every Charge entry so each charge waits for the threshold again.
	/// </summary>
	protected bool flashStarted;

	public bool flashDuringCharge;

	private ChaosQuickStopwatch flashTimer;

	private const float flashTime = 0.025f;

	private Color flashColorOG;

	private Color curFlashColor;

	private bool flashRed;

	public float turnSpeed;

	public float chargeTime;

	private Vector3 initialChargeVector;

	public bool attackCollisionOccurred;

	public bool targetLineIgnoresEntities;

	public float shootTime;

	public bool lockOn;

	/// <summary>
	/// Applied once in Start through SetPassThroughTargets.
	/// </summary>
	public bool passThroughTargets;

	public string sortingLayerName;

	public float attackOriginOffset;

	public float lineOriginOffset;

	public float linecastOffet;

	public ParticleEffect impactEffect;

	public ParticleEffect shootEffect;

	public ParticleEffect chargeEffect;

	[Header("Attack Info")]
	public string skillCategory;

	public string skillID;

	public bool skillIsUltimate;

	[Header("Innermost Line")]
	public float chargeThickness0;

	public float shootThickness0;

	public Color chargeColor0;

	public Color shootColor0;

	public TargetLine targetLine0;

	public Vector2 randomSizeRange0;

	[Header("Middle Line")]
	public float chargeThickness1;

	public float shootThickness1;

	public Color chargeColor1;

	public Color shootColor1;

	public TargetLine targetLine1;

	public Vector2 randomSizeRange1;

	[Header("Outer Line")]
	public float chargeThickness2;

	public float shootThickness2;

	public Color chargeColor2;

	public Color shootColor2;

	public TargetLine targetLine2;

	public Vector2 randomSizeRange2;

	public BoxCollider2D attackCollider;

	public float minAttackLen;

	private Transform attackTrans;

	public Attack attack;

	private Transform targetTransform;

	public Vector3 targetVector;

	/// <summary>
	/// Fraction of chargeTime after which flashing begins.
	/// </summary>
	public float flashThreshold = 0.8f;

	private Color flashColorWhite = new Color(1f, 1f, 1f, 0.75f);

	/// <summary>
	/// Started by ShootState and read in UpdateTargetLines; stays -1 until a Shoot runs with
	/// nonzero timeTilMaxRange.
	/// </summary>
	public int rangeStopwatchID = -1;

	/// <summary>
	/// Zero turns off range growth.
	/// </summary>
	public float timeTilMaxRange = 1f;

	public float maxRange = 30f;

	public int skillLevel = 1;

	private float atkVisualRatio = 1f;

	/// <summary>
	/// Snapshot of targetLine0's mask, taken by SetPassThroughTargets, that ChargeState uses to
	/// undo its upper-wall-only mask.
	/// </summary>
	protected int initialCollisionMask = -1;

	public int maxHitCount = 8;

	public float hitCooldownTime = 0.125f;

	public static GameObject Prefab
	{
		get
		{
			if (_prefab == null)
			{
				_prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/Laser.prefab");
			}
			return _prefab;
		}
	}

	/// <summary>
	/// True once the hitbox or any line has hit something since the last Shoot entry cleared the
	/// flags.
	/// </summary>
	public bool CollisionOccurred => attackCollisionOccurred || targetLine0.collisionOccurred || targetLine1.collisionOccurred || targetLine2.collisionOccurred;

	/// <summary>
	/// The state machine is built last because entering Inactive calls SetTargetLineVars, which
	/// needs the lines and attackCollider found above.
	/// </summary>
	public virtual void Awake()
	{
		attackTrans = base.transform.Find("AttackBox");
		attack = attackTrans.GetComponent<Attack>();
		attackCollider = attackTrans.GetComponent<BoxCollider2D>();
		attack.attackCollisionEventHandlers += HandleAttackCollision;
		InitTargetLines();
		fsm = new FSM();
		fsm.defaultStateName = "Inactive";
		fsm.AddState(new InactiveState("Inactive", fsm, this));
		fsm.AddState(new ChargeState("Charge", fsm, this));
		fsm.AddState(new ShootState("Shoot", fsm, this));
		fsm.ChangeState(fsm.defaultStateName);
	}

	private void Start()
	{
		SetPassThroughTargets(passThroughTargets);
		// Captured after the Inactive entry in Awake; because Inactive does not recolor the lines,
		// this is targetLine0's starting color.
		flashColorOG = targetLine0.line.startColor;
	}

	/// <summary>
	/// Lines always collide with upper walls. Unless pass-through is on, they also hit the opposing
	/// side (Enemy when skillCategory contains Player, otherwise Player) and Destructible, so
	/// skillCategory must be non-null in that case. E.g. PlayerSkill with enable false gives
	/// UpperWall, Enemy and Destructible.
	/// </summary>
	public void SetPassThroughTargets(bool enable = false)
	{
		targetLine0.collisionLayerMask = ChaosCollisions.layerUpperWall;
		targetLine1.collisionLayerMask = ChaosCollisions.layerUpperWall;
		targetLine2.collisionLayerMask = ChaosCollisions.layerUpperWall;
		if (!enable)
		{
			if (skillCategory.Contains("Player"))
			{
				targetLine0.collisionLayerMask |= 1 << LayerMask.NameToLayer("Enemy");
				targetLine1.collisionLayerMask |= 1 << LayerMask.NameToLayer("Enemy");
				targetLine2.collisionLayerMask |= 1 << LayerMask.NameToLayer("Enemy");
			}
			else
			{
				targetLine0.collisionLayerMask |= 1 << LayerMask.NameToLayer("Player");
				targetLine1.collisionLayerMask |= 1 << LayerMask.NameToLayer("Player");
				targetLine2.collisionLayerMask |= 1 << LayerMask.NameToLayer("Player");
			}
			targetLine0.collisionLayerMask |= 1 << LayerMask.NameToLayer("Destructible");
			targetLine1.collisionLayerMask |= 1 << LayerMask.NameToLayer("Destructible");
			targetLine2.collisionLayerMask |= 1 << LayerMask.NameToLayer("Destructible");
		}
		initialCollisionMask = targetLine0.collisionLayerMask;
	}

	public virtual void Update()
	{
		if (!fsm.AnyStateUpdate())
		{
			fsm.currentState.Update();
		}
	}

	public virtual void FixedUpdate()
	{
		if (!fsm.AnyStateUpdate())
		{
			fsm.currentState.FixedUpdate();
		}
	}

	/// <summary>
	/// Any hitbox contact also marks every line as collided, which ends range growth in
	/// UpdateTargetLines.
	/// </summary>
	public void HandleAttackCollision(Collider2D other)
	{
		attackCollisionOccurred = true;
		targetLine0.collisionOccurred = true;
		targetLine1.collisionOccurred = true;
		targetLine2.collisionOccurred = true;
	}

	public virtual void OnDestroy()
	{
		Deactivate();
	}

	/// <summary>
	/// A null transform only clears tracking and starts no charge.
	/// </summary>
	public virtual void Activate(Transform targetTrans)
	{
		targetTransform = targetTrans;
		if (targetTransform != null)
		{
			Activate(targetTransform.position);
		}
	}

	public virtual void Activate(Vector3 targetVec)
	{
		// Aiming straight at the target before Charge means the turn-limited steering in Shoot
		// starts already on target.
		targetVector = targetVec;
		InitAimVectors();
		fsm.ChangeState("Charge");
	}

	public virtual void Deactivate()
	{
		// With targetVector zero, InitAimVectors points the lines toward the world origin.
		targetTransform = null;
		targetVector = Vector3.zero;
		InitAimVectors();
		fsm.ChangeState("Inactive");
	}

	public void InitAimVectors()
	{
		// If the target equals targetLine0's position, normalized yields a zero aim.
		targetLine0.aimVector = (targetVector - targetLine0.transform.position).normalized;
		targetLine1.aimVector = targetLine0.aimVector;
		targetLine2.aimVector = targetLine0.aimVector;
	}

	/// <summary>
	/// Runs on each state entry: shared settings, then the branch for the current state name, then
	/// visibility. A line with zero thickness stays hidden even in a visible state. The
	/// initialThicknessOverride values take targetLine0's thickness before this call changes it.
	/// </summary>
	public virtual void SetTargetLineVars()
	{
		bool isVisible = true;
		targetLine0.maxRange = maxRange;
		targetLine1.maxRange = maxRange;
		targetLine2.maxRange = maxRange;
		targetLine1.transPosOverride = targetLine0.transform;
		targetLine2.transPosOverride = targetLine0.transform;
		targetLine1.initialThicknessOverride = targetLine0.thickness;
		targetLine2.initialThicknessOverride = targetLine0.thickness;
		switch (fsm.currentStateName)
		{
		case "Inactive":
			isVisible = false;
			break;
		case "Charge":
			targetLine0.thickness = chargeThickness0;
			targetLine1.thickness = chargeThickness1;
			targetLine2.thickness = chargeThickness2;
			targetLine0.line.SetColors(chargeColor0, chargeColor0);
			targetLine1.line.SetColors(chargeColor1, chargeColor1);
			targetLine2.line.SetColors(chargeColor2, chargeColor2);
			break;
		case "Shoot":
			if (timeTilMaxRange != 0f)
			{
				targetLine0.maxRange = 0f;
				targetLine1.maxRange = 0f;
				targetLine2.maxRange = 0f;
			}
			// Clearing the flags for each shot lets growth and CollisionOccurred start over.
			attackCollisionOccurred = false;
			targetLine0.collisionOccurred = false;
			targetLine1.collisionOccurred = false;
			targetLine2.collisionOccurred = false;
			targetLine0.thickness = shootThickness0;
			targetLine1.thickness = shootThickness1;
			targetLine2.thickness = shootThickness2;
			targetLine0.line.SetColors(shootColor0, shootColor0);
			targetLine1.line.SetColors(shootColor1, shootColor1);
			targetLine2.line.SetColors(shootColor2, shootColor2);
			break;
		}
		targetLine0.line.sortingLayerName = sortingLayerName;
		targetLine1.line.sortingLayerName = sortingLayerName;
		targetLine2.line.sortingLayerName = sortingLayerName;
		targetLine0.IsVisible((targetLine0.thickness == 0f) ? false : isVisible);
		targetLine1.IsVisible((targetLine1.thickness == 0f) ? false : isVisible);
		targetLine2.IsVisible((targetLine2.thickness == 0f) ? false : isVisible);
	}

	public virtual void InitTargetLines()
	{
		// Lines are looked up by child name only when all three are unassigned, so a partly
		// assigned set must be complete.
		if (targetLine0 == null && targetLine1 == null && targetLine2 == null)
		{
			targetLine0 = base.transform.Find("TargetLine0").GetComponent<TargetLine>();
			targetLine1 = base.transform.Find("TargetLine1").GetComponent<TargetLine>();
			targetLine2 = base.transform.Find("TargetLine2").GetComponent<TargetLine>();
		}
		targetLine0.maxRange = maxRange;
		targetLine1.maxRange = maxRange;
		targetLine2.maxRange = maxRange;
		if (timeTilMaxRange != 0f)
		{
			targetLine0.maxRange = 0f;
			targetLine1.maxRange = 0f;
			targetLine2.maxRange = 0f;
		}
		targetLine0.rangeSafety = 0.25f;
		targetLine1.rangeSafety = 0.25f;
		targetLine2.rangeSafety = 0.25f;
		// The Effect layer set here is replaced by sortingLayerName whenever SetTargetLineVars
		// runs, starting with the Inactive entry at the end of Awake.
		targetLine0.line.sortingLayerName = "Effect";
		targetLine1.line.sortingLayerName = "Effect";
		targetLine2.line.sortingLayerName = "Effect";
		// A higher order draws on top, so targetLine0 draws over targetLine1, which draws over
		// targetLine2.
		targetLine0.line.sortingOrder = 2;
		targetLine1.line.sortingOrder = 1;
		targetLine2.line.sortingOrder = 0;
		targetLine0.showDotSprite = false;
		targetLine1.showDotSprite = false;
		targetLine2.showDotSprite = false;
		targetLine0.startPositionOffset = new Vector2(0f, lineOriginOffset);
		targetLine1.startPositionOffset = new Vector2(0f, lineOriginOffset);
		targetLine2.startPositionOffset = new Vector2(0f, lineOriginOffset);
		targetLine0.linecastOffset = linecastOffet;
		targetLine1.linecastOffset = linecastOffet;
		targetLine2.linecastOffset = linecastOffet;
	}
}
