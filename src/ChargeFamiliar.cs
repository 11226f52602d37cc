/*
 * Runs a familiar that trails and orbits a parent transform and dashes at nearby enemies. Follow
 * steers it with parent positions sampled by a coroutine. It switches to Attack when the parent is
 * active, the cooldown has passed and a visible enemy lies near the parent. Attack closes in,
 * charges with a target line, lerps along a fixed line and starts the cooldown. Dead disables the
 * hitbox. HandleElement tunes orbit radius, outline colours and attack name per element. Update
 * forces Dead once the parent transform is gone.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChargeFamiliar : Entity
{
	public static GameObject Prefab
	{
		get
		{
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/ChargeFamiliar.prefab"));
		}
	}
	private static GameObject prefab;

	[HideInInspector]
	public Entity parentEntity;
	[HideInInspector]
	public Transform parentTransform;

	[HideInInspector]
	public List<GameObject> doNotTargetList;

	public SpriteRenderer spriteOutlineRenderer;

	// Follow state variables
	public float attackFollowRadius = 7.0f;

	// Tracking variables
	private bool trackingParent = false;

	// Attack state variables
	private TargetLine targetLine;
	public float targettingRadius = 7.0f;
	public float attackRadius = 7.0f;
	public float chargeUpTime = 0.5f;
	public float attackCooldown = 2.0f;
	private int attackCDStopwatchID = -1;
	[HideInInspector]
	public TargetInfo closestTarget = null;

	// Atlas variables
	private ElementBoostManager elemBoostManager;

	public override void Awake()
	{
		// Assigned before base.Awake so the value is already set while the base setup runs.
		disablePreventFallCollider = true;

		base.Awake();

		targetLine = transform.Find("TargetLine").GetComponent<TargetLine>();
		// The aim line length equals the dash length; later changes to attackRadius don't update
		// it.
		targetLine.maxRange = attackRadius;

		// No matter the element, these will never be destroyed
		DontDestroyOnLoad(gameObject);
	}

	public override void Start()
    {
		base.Start();
		// The boost manager is parented to and placed on the familiar; AttackState uses it for the
		// empower effect.
		elemBoostManager = Instantiate(ElementBoostManager.Prefab).GetComponent<ElementBoostManager>();
		elemBoostManager.transform.SetParent(transform);
		elemBoostManager.transform.position = transform.position;

		InitFSM();

		// A Unity layer mask of 0 includes no layers.
		targetLine.collisionLayerMask = 0;
    }

	public override void Update()
	{
		if (parentTransform == null) { fsm.ChangeState("Dead"); return; }

		base.Update();
	}

	/// <summary>
	/// Orbit changes are relative, so repeated calls stack: two Water calls raise orbitRadius by
	/// 1.0. An unlisted element leaves atkName empty and only updates element. Attack info is set
	/// only when the parent is a Player.
	/// </summary>
	public void HandleElement(ElementType newElement)
	{
		string atkName = string.Empty;

		switch (newElement)
		{
			case ElementType.Fire:
				atkName = "FireChargeFamiliar";
				movement.orbitRadius -= 0.5f;
				spriteOutlineRenderer.color = new Color(1.0f, 0.2f, 0.0f, 0.5f);
				spriteOutlineRenderer.material.SetColor("_OutlineColor", new Color(1.0f, 0.2f, 0.0f, 0.25f));
				break;
			case ElementType.Air:
				atkName = "AirChargeFamiliar";
				spriteOutlineRenderer.color = new Color(0.8f, 0.8f, 0.8f, 0.4f);
				spriteOutlineRenderer.material.SetColor("_OutlineColor", new Color(0.8f, 0.8f, 0.8f, 0.15f));
				break;
			case ElementType.Earth:
				atkName = "EarthChargeFamiliar";
				movement.orbitRadius += 0.25f;
				spriteOutlineRenderer.color = new Color(0.0f, 1.0f, 0.2f, 0.5f);
				spriteOutlineRenderer.material.SetColor("_OutlineColor", new Color(0.0f, 1.0f, 0.2f, 0.25f));
				break;
			case ElementType.Lightning:
				atkName = "LightningChargeFamiliar";
				movement.orbitRadius -= 0.25f;
				spriteOutlineRenderer.color = new Color(1.0f, 0.8f, 0.0f, 0.4f);
				spriteOutlineRenderer.material.SetColor("_OutlineColor", new Color(1.0f, 0.8f, 0.0f, 0.15f));
				break;
			case ElementType.Water:
				atkName = "WaterChargeFamiliar";
				movement.orbitRadius += 0.5f;
				spriteOutlineRenderer.color = new Color(0.0f, 0.8f, 1.0f, 0.4f);
				spriteOutlineRenderer.material.SetColor("_OutlineColor", new Color(0.0f, 0.8f, 1.0f, 0.15f));
				break;
		}

		element = newElement;

		if (parentEntity != null && parentEntity is Player) { attack.SetAttackInfo(parentEntity.skillCategory, atkName, 1); }
	}

	public void InitFSM()
	{
		fsm = new FSM();
		fsm.defaultStateName = "Follow";

		fsm.AddState(new FollowState("Follow", fsm, this));
		fsm.AddState(new AttackState("Attack", fsm, this));
		fsm.AddState(new ChargeFamiliarDeadState("Dead", fsm, this));

		fsm.ChangeState(fsm.defaultStateName, false);
	}

	public class FollowState : State<ChargeFamiliar>
	{
		// Validation variables
		private const float trackingDelay = 0.2f;
		private const float trackingInterval = 0.05f;
		/// <summary>
		/// Four samples taken 0.05 s apart keep about 0.2 s of parent positions in a ring buffer.
		/// </summary>
		private const int trackCount = 4;

		private int trackingIndex = 0;
		private int checkIndex = 0;
		/// <summary>
		/// StartCoroutine runs TrackParent up to its first yield at once, so the buffer exists
		/// before Update reads it.
		/// </summary>
		private Vector3[] delayedParentPosition = null;

		private float distToParent;
		private float atkDist;

		private WaitForSeconds waitForTracking = new WaitForSeconds(trackingInterval);

		// Follow variables
		private float followRadius;
		private Vector3 followOffset;

		// Orbit delay variables
		private bool initOrbit = false;
		private int orbitDelayStopwatchID;
		private float orbitDelay = 0.5f;

		public FollowState(string stateName, FSM parentFSM, ChargeFamiliar parentEntity) : base(stateName, parentFSM, parentEntity) { }

		public override void OnEnter()
		{
			parent.anim.Play("Idle");

			if (parent.parentTransform == null) { fsm.ChangeState("Dead"); return; }

			// Begin tracking the parent object
			parent.StartCoroutine(TrackParent());

			parent.closestTarget = null;

			// followRadius ends up squared to compare with SqrMagnitude, e.g. orbitRadius 2 gives
			// 4. The offset lies on the diagonal: r 2 and random -0.5 give (-1,-1,-1).
			followRadius = parent.movement.orbitRadius;
			followOffset = Vector3.one * Random.Range(-1.0f, 1.0f) * followRadius;
			followRadius *= followRadius;

			atkDist = Mathf.Pow(parent.attackFollowRadius, 2);

			orbitDelayStopwatchID = ChaosStopwatch.Begin(orbitDelay);
		}

		public override void Update()
		{
			// The Vector3 difference converts to Vector2, so depth is ignored.
			distToParent = Vector2.SqrMagnitude(parent.transform.position - parent.parentTransform.position);

			// Catch up with parent when it's too far away
			if (distToParent > followRadius)
			{
				// checkIndex points at the oldest sample, so the familiar chases where the parent
				// was about 0.15 to 0.2 s ago. The factor deltaTime*3 is roughly 0.05 per frame at
				// 60 fps.
				parent.transform.position = Vector3.Lerp(parent.transform.position, delayedParentPosition[checkIndex] + followOffset, Time.deltaTime * 3);

				initOrbit = false;
				// Refreshing while far means orbiting starts only after the familiar stays inside
				// the radius for 0.5 s.
				ChaosStopwatch.Refresh(orbitDelayStopwatchID, orbitDelay);
			}
			else if (ChaosStopwatch.Check(orbitDelayStopwatchID))
			{
				// Now that the familiar has finally caught up, initiate the orbit function
				if (!initOrbit)
				{
					initOrbit = true;
					// Seeds the orbit angle from the familiar's current bearing so the orbit
					// starts where it already is.
					parent.movement.InitOrbitAngle((parent.transform.position - parent.parentTransform.position).normalized);

					// Randomize follow offset to create a cool orbit
					followOffset = Vector3.one * Random.Range(-1.0f, 1.0f) * parent.movement.orbitRadius;
				}
				else
				{
					parent.movement.OrbitTarget(parent.parentTransform.position);
				}
			}

			// Are there enemies nearby?
			if (!parent.parentEntity.fsm.currentStateName.Contains("Dead") && !parent.parentEntity.fsm.currentStateName.Contains("Paused") && distToParent < atkDist &&
				ChaosStopwatch.Check(parent.attackCDStopwatchID))
			{
				// Attacks are sought only when the parent's state name contains neither "Dead" nor
				// "Paused", the familiar is within attackFollowRadius and the cooldown has passed.
				// The search centres on the parent, but line of sight is checked from the
				// familiar.
				parent.closestTarget = Entity.GetClosestTarget(GameController.enemies, parent.parentTransform.position, parent.targettingRadius, false, parent.doNotTargetList);

				if (parent.closestTarget != null && Entity.HasLineOfSight(parent.transform.position, parent.closestTarget.hurtBoxPosition, parent.targettingRadius, ChaosCollisions.layerUpperWall))
				{
					fsm.ChangeState("Attack");
				}
			}
		}

		private IEnumerator TrackParent()
		{
			// The flag lets only one tracking loop start; the loop ends when the flag clears or
			// the parent transform is gone.
			if (parent.trackingParent) { yield break; }

			parent.trackingParent = true;
			delayedParentPosition = new Vector3[trackCount];
			trackingIndex = 0;

			while (parent.trackingParent && parent.parentTransform != null)
			{
				delayedParentPosition[trackingIndex] = parent.parentTransform.position;

				trackingIndex++;
				// Wraps the write index: after slot 3 it returns to 0.
				if (trackingIndex >= trackCount) { trackingIndex -= trackCount; }

				// The next slot to overwrite holds the oldest sample, which Update uses as the
				// delayed position.
				checkIndex = trackingIndex;

				yield return waitForTracking;
			}

			yield break;
		}
	}

	public class AttackState : State<ChargeFamiliar>
	{
		private bool inRange;
		private Vector2 startVector;
		private Vector3 endVector;

		private Vector3 attackVector;

		private int chargeUpStopwatchID;
		private int attackStopwatchID;

		private bool attackReady;

		private float atkDist;

		public AttackState(string stateName, FSM parentFSM, ChargeFamiliar parentEntity) : base(stateName, parentFSM, parentEntity) { }

		public override void OnEnter()
		{
			inRange = false;

			attackReady = false;

			atkDist = Mathf.Pow(parent.attackFollowRadius, 2);
		}

		/// <summary>
		/// inRange splits the state into an approach phase and a charge-and-dash phase. Leaving
		/// during approach sets no cooldown.
		/// </summary>
		public override void Update()
		{
			if (!inRange)
			{
				if (parent.closestTarget != null && parent.closestTarget.hurtBoxTransform != null)
				{
					// Validate distance to parent - go back if the familiar traveled too far
					if (Vector2.SqrMagnitude(parent.transform.position - parent.parentTransform.position) > atkDist)
					{ 
						fsm.ChangeState(fsm.defaultStateName); 
						return; 
					}

					// The 1.0 margin keeps the target inside the dash: stopping near 6 units with
					// attackRadius 7 still reaches past the hurtbox.
					if (parent.movement.MoveToTarget(parent.closestTarget.hurtBoxTransform, parent.attackRadius - 1.0f))
					{
						inRange = true;

						parent.anim.Play("ChargeUp");

						// Aim and dash end are locked here, e.g. position (0,0), direction (1,0)
						// and radius 7 give an end point of (7,0).
						attackVector = (parent.closestTarget.hurtBoxTransform.position - parent.transform.position).normalized;
						endVector = attackVector * parent.attackRadius + parent.transform.position;

						parent.attack.knockbackOverwriteVector = attackVector;

						startVector = parent.transform.position;
						chargeUpStopwatchID = ChaosStopwatch.Begin(parent.chargeUpTime);

						// The dash window is the 0.15 s after the charge ends.
						attackStopwatchID = ChaosStopwatch.Begin(parent.chargeUpTime + 0.15f);

						SoundManager.PlayAudioWithDistance("AirWindup", parent.transform.position);
					}
				}
				else { fsm.ChangeState(fsm.defaultStateName); return; }
			}
			else
			{
				if (!attackReady)
				{
					attackReady = true;

					// attackReady only makes the empower effect fire once, on the first charging
					// frame.
					parent.elemBoostManager.StartEmpowerEffect("", parent.element);
				}

				if (!ChaosStopwatch.Check(chargeUpStopwatchID))
				{
					// Display an overlay during charging leading up to the attack
					parent.targetLine.aimVector = attackVector;
					parent.targetLine.IsVisible(true);
				}
				else
				{
					parent.targetLine.IsVisible(false);
					// Move towards the target
					if (!ChaosStopwatch.Check(attackStopwatchID))
					{
						parent.attack.collider.enabled = true;
						// The ratio falls from 1 to 0, moving the familiar from start to end; at
						// 0.075 s remaining it sits at the midpoint.
						parent.transform.position = Vector3.Lerp(endVector, startVector, ChaosStopwatch.GetRemainingTime(attackStopwatchID) / 0.15f);
					}
					// Attack has finished
					else
					{
						parent.attack.collider.enabled = false;
						// Cooldown is 2 s plus Random.value, so 2 to 3 s with the default.
						parent.attackCDStopwatchID = ChaosStopwatch.Begin(parent.attackCooldown + Random.value);

						fsm.ChangeState(fsm.defaultStateName); return;
					}
				}
			}
		}
	}

	public class ChargeFamiliarDeadState : State<ChargeFamiliar>
	{
		public ChargeFamiliarDeadState(string stateName, FSM parentFSM, ChargeFamiliar parentEntity) : base(stateName, parentFSM, parentEntity) { }

		public override void OnEnter()
		{
			// Remove does nothing if the familiar isn't listed; the hitbox and aim line are
			// cleared in case death interrupts an attack.
			parent.doNotTargetList.Remove(parent.gameObject);
			parent.attack.collider.enabled = false;
			parent.targetLine.IsVisible(false);
			parent.anim.Play("Dead");
		}
	}
}
