/*
 * Runs a summoned minion that fights with laser beams and has a normal and an "ultimate" variant,
 * chosen by isUltimate. InitFSM registers shared minion states plus custom Idle, Attack and Dead
 * states. In the ultimate variant the Idle state turns chasing into volleys of beams at random
 * targets in range. The Attack state charges a beam, blasts it, dashes backward and returns to
 * Idle. Start sets per-variant stats and visuals, and the Dead state undoes those visuals; the
 * states share CreateLaserBeam and GetTargetsInRange.
 */
using UnityEngine;
using System.Collections.Generic;

using Chaos.ListExtensions;

public class ChaosMinion : BasicMinion
{
	private static GameObject prefab;
	/// <summary>
	/// Loads the prefab from the bundle on first access and caches it in the static field, so later
	/// reads skip the lookup.
	/// </summary>
	public static GameObject Prefab { get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Allies/ChaosMinion.prefab")); } }

	public Transform coreTrans;

	// Sprite variants
	public Sprite baseSprite;
	public Sprite ultSprite;
	public GameObject ultVisualObj;

	// Visual effects
	public GameObject auraObj; // Common visual effects
	public GameObject auraLargeObj; // Only for Ultimate variant

	public override void InitFSM()
	{
		fsm = new FSM();
		fsm.defaultStateName = "Idle";

		fsm.AddState(new FollowParentState("FollowParent", fsm, this));
		fsm.AddState(new MoveToEnemyState("MoveToEnemy", fsm, this));
		fsm.AddState(new FrozenState("Frozen", fsm, this));
		fsm.AddState(new MinionHurtState("Hurt", fsm, this));

		// Custom-defined states
		fsm.AddState(new ChaosMinionIdleState("Idle", fsm, this){animName = "Idle"});
		fsm.AddState(new ChaosMinionAttackState("Attack", fsm, this));
		fsm.AddState(new ChaosMinionDeadState("Dead", fsm, this));

		fsm.ChangeState(fsm.defaultStateName, false); // Force switch state directly to defaultState
	}

	public class ChaosMinionIdleState : MinionIdleState
	{
		// Ultimate variant
		private List<GameObject> ultList;
		/// <summary>
		/// While IsRunning is true, OnFollow and OnChase both return early; OnChase sets it at the
		/// start of each volley, so following and firing pause together.
		/// </summary>
		private ChaosQuickStopwatch ultStopwatch = new ChaosQuickStopwatch(0.25f);
		private Vector2 attackPosition;
		private Vector2 targetPosition;

		public ChaosMinion parent;

		public ChaosMinionIdleState(string newName, FSM newFSM, ChaosMinion newEnt) : base(newName, newFSM, newEnt) 
		{ 
			parent = newEnt;
		}

		public override void OnFollow()
		{
			if (parent.isUltimate && ultStopwatch.IsRunning) { return; }

			base.OnFollow();
		}

		public override void OnChase()
		{
			if (parent.isUltimate)
			{
				if (ultStopwatch.IsRunning) { return; }
				ultStopwatch.IsRunning = true;

				// The stopwatch is already started, so when less than 0.75 s of the minion's
				// duration is left, no volley fires but following still pauses.
				if (ChaosStopwatch.GetRemainingTime(parent.durationStopwatchID) < 0.75f) { return; }

				attackPosition = parent.coreTrans.position;

				ultList = parent.GetTargetsInRange();
				// After shuffling, each checked entry ends the loop on a coin flip, so the volley
				// covers one random target half the time, two a quarter of the time, and so on;
				// null entries skip the flip.
				ultList.Shuffle();

				for (int i = ultList.Count - 1; i >= 0; i--)
				{
					if (ultList[i] == null) { continue; }

					// Check line of sight to the target
					targetPosition = Entity.GetTargetInfoFromObject(ultList[i], 0.0f).hurtBoxPosition;

					// Line of sight is measured from the core, with a range of maxDistToParent +
					// attackRadius, the same radius used to gather targets around the parent.
					if (Entity.HasLineOfSight(attackPosition, targetPosition, parent.maxDistToParent + parent.attackRadius, ChaosCollisions.layerUpperWallAndObst, false))
					{
						parent.CreateLaserBeam(attackPosition, (targetPosition - attackPosition).normalized).AutoBlast(0.35f);

						// Each beam restarts the attack animation from frame 0.
						parent.anim.Play("Attack", -1, 0);
					}

					if (Globals.RandBool) { break; }
				}
			}
			else { base.OnChase(); }
		}
	}

	public class ChaosMinionAttackState : State<ChaosMinion>
	{
		// Controls the attack behaviors of a minion
		private Vector2 spawnPos;
		private Vector2 targetVector;
		private float atkDelay = 0.35f;
		private int delayStopwatchID = -1;
		private bool blastCompleted = false;

		private LaserBeam currentLB;

		public ChaosMinionAttackState(string newName, FSM newFSM, ChaosMinion newEnt) : base(newName, newFSM, newEnt) { }

		/// <summary>
		/// Needs closestTargetInfo to be set on entry, because aim is locked once from the core to
		/// that target's hurtbox; the half-scale beam shows the shot during the atkDelay charge.
		/// </summary>
		public override void OnEnter()
		{
			parent.movement.EndMovement();

			spawnPos = parent.coreTrans.position;
			targetVector = ((Vector2)parent.closestTargetInfo.hurtBoxTransform.position - spawnPos).normalized;
			currentLB = parent.CreateLaserBeam(spawnPos, targetVector);
			currentLB.transform.localScale *= 0.5f;

			PoolManager.GetPoolItem<ParticleEffect>("ChaosBlobChargeEffect").Emit(12, spawnPos);

			delayStopwatchID = ChaosStopwatch.Begin(atkDelay);
			blastCompleted = false;
		}

		public override void Update()
		{
			// There are two phases on one stopwatch: the first expiry blasts and starts a 0.6 to
			// 0.9 s recovery, and the second expiry returns to Idle.
			if (!ChaosStopwatch.Check(delayStopwatchID)) { return; }

			if (!blastCompleted)
			{
				blastCompleted = true;
				delayStopwatchID = ChaosStopwatch.Begin(Random.Range(0.6f, 0.9f));
				parent.anim.Play("Attack", -1, 0);
				// The dash uses the negated aim vector, so the minion recoils away from its target
				// as the beam fires.
				parent.movement.moveVector = -targetVector;
				parent.movement.MoveToMoveVector(parent.movement.dashSpeedStat.CurrentValue, false);
				if (currentLB != null) { currentLB.Blast(); }

				return;
			}
			fsm.ChangeState(fsm.defaultStateName, false);
		}

		public override void OnExit()
		{
			// Resets the beam on any exit, including one that interrupts the charge before Blast
			// runs.
			if (currentLB != null) { currentLB.Reset(); }
		}
	}

	public class ChaosMinionDeadState : MinionDeadState
	{
		public ChaosMinion parent;

		public ChaosMinionDeadState(string newName, FSM newFSM, ChaosMinion newEnt) : base(newName, newFSM, newEnt) 
		{ 
			parent = newEnt;
		}

		/// <summary>
		/// Turns off both auras whichever variant was active and restores baseSprite, which
		/// reverses the visual changes made in Start.
		/// </summary>
		public override void OnEnter()
		{
			base.OnEnter();

			parent.auraObj.SetActive(false);
			parent.auraLargeObj.SetActive(false);

			if (parent.ultVisualObj.activeSelf) { parent.ultVisualObj.SetActive(false); }

			if (parent.spriteRenderer != null) { parent.spriteRenderer.sprite = parent.baseSprite; }
		}
	}

	public override void Start()
	{
		base.Start();

		if (isUltimate)
		{
			anim.speed = 0.5f;

			idleDistToParent = 10.0f;
			// maxDistToParent also sets the ultimate targeting radius: 6 + attackRadius around the
			// parent.
			maxDistToParent = 6.0f;

			movement.moveSpeedStat.Modify(new NumVarStatMod("Ult", -0.25f, 5, VarStatModType.Multiplicative, false), true);

			spriteRenderer = transform.Find("AllySprite").GetComponent<SpriteRenderer>();
			spriteRenderer.sprite = ultSprite;
			ultVisualObj.SetActive(true);
			auraLargeObj.SetActive(true);
		}
		else
		{
			auraObj.SetActive(true);
		}
	}

	public override void PlaySpawnEffect(Vector2 givenPosition)
	{
		if (isUltimate)
		{
			SoundManager.PlayAudioWithDistance("ChaosClose", transform.position, null);
		}
		else
		{
			ChaosBurst.Spawn(coreTrans.position, 5);
			SoundManager.PlayWithDistAndSPR("ChaosSummon", transform.position, 1.0f);
		}
	}

	/// <summary>
	/// Instantiates the beam rotated to face givenVector and copies this minion's skill info onto
	/// its attack; the caller decides when it fires.
	/// </summary>
	public virtual LaserBeam CreateLaserBeam(Vector2 givenPosition, Vector2 givenVector)
	{
		LaserBeam newLB = Globals.ChaosInst<LaserBeam>(LaserBeam.Prefab, null, givenPosition, Globals.GetRotationQuaternion(givenVector));

		newLB.attack.SetAttackInfo(skillCategory, skillID, skillLevel, isUltimate);
		newLB.warningColor = Color.cyan;

		return newLB;
	}

	/// <summary>
	/// The search is centred on the parent's transform, not the minion's.
	/// </summary>
	public List<GameObject> GetTargetsInRange()
	{
		return Entity.GetAllTargetsInRange(targetList, parentTrans.position, maxDistToParent + attackRadius, false, parentSummonList);
	}
}
