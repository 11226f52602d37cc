/*
 * Drives an orb enemy that winds up, shows an aim line and then dashes in a straight line, either
 * along a direction handed in through attackVector or toward its closest target. There are two
 * attack states: the normal one, and a queued variant with a shorter windup, a longer dash
 * override and a longer aim line. QueueAttackState first drops the orb to its default state. It
 * then either enters the attack at once, or sets a flag that Update turns into the queued attack
 * after 0.5 seconds. Leaving either attack state restarts the inherited attackStopwatch, which
 * Roam checks before it attacks again.
 */
using System;
using UnityEngine;

public class OrbChargeFamiliar : OrbFamiliar
{
	#region Object References
	protected TargetLine targetLine;
	#endregion

	#region Prefab References
	private static GameObject prefab = null;
	/// <summary>
	/// Loads the prefab from the bundle on first access and caches it in the static field, so later
	/// reads skip the lookup.
	/// </summary>
	public static GameObject Prefab { get { return OrbChargeFamiliar.prefab ?? (OrbChargeFamiliar.prefab = ChaosBundle.Get("Assets/Prefabs/Enemies/OrbChargeFamiliar.prefab")); } }
	#endregion

	#region State Variables
	/// <summary>
	/// Sets how long a delayed queue waits before Update tries to enter the queued attack.
	/// </summary>
	private ChaosQuickStopwatch queueAtkStopwatch = new ChaosQuickStopwatch(0.5f);
	/// <summary>
	/// Vector2.zero means no direction was given, so the attack aims at the closest target instead.
	/// </summary>
	public Vector2 attackVector = Vector2.zero;
	/// <summary>
	/// Set only by a delayed QueueAttackState call, and cleared by Update when the queue stopwatch
	/// ends.
	/// </summary>
	private bool attackQueued = false;
	#endregion

	#region Enemy State Classes
	/// <summary>
	/// Reuses the whole charge sequence, changing only its timings and reach. The constructor swaps
	/// in a 0.25 second windup and a 0.4 second recovery.
	/// </summary>
	public class OrbQueueAttackState : OrbChargeAttackState
	{
		public OrbQueueAttackState(string newName, FSM newFSM, OrbChargeFamiliar newEnt) : base (newName, newFSM, newEnt) {
			this.chargeStopwatch = new ChaosQuickStopwatch(0.25f);
			this.delayStopwatch = new ChaosQuickStopwatch(0.4f);
		}

		public override void OnEnter()
		{
			// Must come before base.OnEnter, because the base adds this mod to the dash duration
			// stat there.
			this.dashDurationMod.modValue = 0.35f;
			this.parent.targetLine.maxRange = 16.0f;
			base.OnEnter();
		}

		public override void OnExit()
		{
			this.dashDurationMod.modValue = 0.25f;
			// The target line belongs to the parent and is shared with the normal attack state, so
			// its range is set back to 12 here.
			this.parent.targetLine.maxRange = 12.0f;
			base.OnExit();
		}
	}
	
	/// <summary>
	/// Runs in three phases. During the windup, while chargeStopwatch runs, the sprite turns toward
	/// the aim and the line fades in, then flashes. During the dash, FixedUpdate calls DashToTarget
	/// until it reports completion. During the recovery, while delayStopwatch runs, the sprite
	/// turns back, and then the state returns to default.
	/// </summary>
	public class OrbChargeAttackState : State<OrbChargeFamiliar>
	{
		protected ChaosQuickStopwatch chargeStopwatch = new ChaosQuickStopwatch(0.75f);
		protected ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.5f);
		/// <summary>
		/// Sets the interval at which the line switches between red and white in the 80–90% band of
		/// the windup.
		/// </summary>
		private ChaosQuickStopwatch flashStopwatch = new ChaosQuickStopwatch(0.02f);
		private bool attackStarted = false;
		private bool attackComplete = false;
		private Vector3 targetVector;
		private Color lineColor;
		private Color lineColorRed = new Color(0.8f, 0.0f, 0.0f, 1.0f);
		private Color lineColorFlash = new Color(1.0f, 1.0f, 1.0f, 0.75f);
		private bool flashSwitch = false;
		private float chargePercentage;
		private float targetAngle;
		private Vector3 targetAngleVec;
		/// <summary>
		/// This override mod on the parent's dash duration stat is added on entry and removed on
		/// exit, so it only affects dashes made in this state.
		/// </summary>
		protected NumVarStatMod dashDurationMod = new NumVarStatMod("dashOverride", 0.25f, CalcUtils.CalcPriorities.overrideAbsolute, VarStatModType.OverrideWithMods, false);

		public OrbChargeAttackState(string newName, FSM newFSM, OrbChargeFamiliar newEnt) : base (newName, newFSM, newEnt) {}

		public override void OnEnter()
		{
			this.parent.movement.EndMovement();

			if (this.parent.auraEmitter != null)
				this.parent.auraEmitter.Stop();

			this.chargeStopwatch.IsRunning = true;
			this.attackStarted = false;
			this.attackComplete = false;

			// Check if an attack vector was given, else target the player
			if (this.parent.attackVector != Vector2.zero)
			{
				// The given vector is used once and then cleared, so the next attack without a
				// vector falls back to the target. That fallback reads closestTargetInfo, which
				// Start, Roam and the queue paths refresh before entering.
				this.targetVector = this.parent.attackVector;
				this.parent.attackVector = Vector2.zero;
			}
			else this.targetVector = (this.parent.closestTargetInfo.position - this.parent.transform.position).normalized;

			this.parent.movement.dashVector = this.targetVector;
			this.parent.movement.dashDurationStat.AddMod(this.dashDurationMod);
			// The z component of this rotation is the angle the sprite turns toward during the
			// windup.
			this.targetAngleVec = Globals.GetRotationVector(this.targetVector);
			this.targetAngle = this.targetAngleVec.z;

			this.parent.anim.Play("ChargeWindup", -1, 0.0f);
			this.parent.spriteRenderer.material.SetColor("_OutlineColor", Color.cyan);
			this.parent.targetLine.aimVector = this.targetVector;
			this.parent.targetLine.IsVisible(true);
			this.lineColor = this.lineColorRed;

			SoundManager.PlayAudioWithDistance("LaserOrbWindup", this.parent.transform.position, null, 24.0f, 0.1f, SoundManager.StandardPitchRange, false);
		}
		
		public override void Update()
		{
			if (this.chargeStopwatch.IsRunning) {
				this.HandleTargetLine();
			} else {
				// On the first frame after the windup ends, this turns the hitbox on and hides the
				// line. Setting attackStarted lets FixedUpdate begin the dash.
				if (!this.attackStarted) {
					this.attackStarted = true;
					this.parent.spriteRenderer.material.SetColor("_OutlineColor", Color.clear);
					this.parent.attack.gameObject.SetActive(true);
					this.parent.targetLine.IsVisible(false);
					PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, this.parent.spriteRenderer.transform.position, null, this.targetAngleVec);
					SoundManager.PlayAudioWithDistance("ChaosFormShort", this.parent.transform.position, null, 24.0f, -1.0f, SoundManager.StandardPitchRange, false);
				} else {
					// Waits here until FixedUpdate reports that the dash finished.
					if (!this.attackComplete) {return;}
					if (!this.delayStopwatch.IsRunning) {
						this.fsm.ChangeState(this.fsm.defaultStateName, false);
					} else {
						// Adding 0.5 to t makes the turn start halfway back and finish when half
						// the delay has passed, since Lerp clamps t to 1. For example, with a 0.5
						// second delay, at 0.1 seconds the percentage is 0.2, so t is 0.7 and the
						// sprite sits at 30% of targetAngle.
						this.parent.spriteRenderer.transform.localEulerAngles = new Vector3(0.0f, 0.0f, Mathf.Lerp(this.targetAngle, 0.0f, this.delayStopwatch.TimePercentage + 0.5f));	
					}
				}
			}
		}

		public override void FixedUpdate()
		{
			if (!this.attackStarted || this.attackComplete) {return;}
				
			// Charge towards the target
			this.attackComplete = this.parent.movement.DashToTarget();

			// On arrival, this starts the recovery delay, turns the hitbox off and drifts along
			// the same direction at speed 12.
			if (this.attackComplete) {
				this.delayStopwatch.IsRunning = true;
				this.parent.attack.gameObject.SetActive(false);
				this.parent.anim.Play("ChargeWinddown", -1, 0.0f);
				this.parent.movement.moveVector = this.targetVector;
				this.parent.movement.MoveToMoveVector(12.0f);
				PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(10, Globals.GetRotationVector(this.targetVector).z, -1.0f, -1.0f, -1.0f, this.parent.spriteRenderer.transform.position);
				SoundManager.PlayAudioWithDistance("TornadoEnd", this.parent.transform.position, null, 24.0f, 0.15f, UnityEngine.Random.Range(1.1f, 1.2f), false);
			}
		}

		/// <summary>
		/// Runs on every exit, including when a hurt state cuts the dash short, so the outline,
		/// hitbox, line, rotation and dash mod are all reset here.
		/// </summary>
		public override void OnExit()
		{
			this.parent.spriteRenderer.material.SetColor("_OutlineColor", Color.clear);
			this.parent.attack.gameObject.SetActive(false);
			this.parent.targetLine.IsVisible(false);
			// Restarts the cooldown, which blocks Roam from starting another attack until it ends.
			this.parent.attackStopwatch.IsRunning = true;
			this.parent.spriteRenderer.transform.localEulerAngles = Vector3.zero;
			this.parent.movement.dashDurationStat.RemoveMod(this.dashDurationMod);

			if (this.parent.auraEmitter != null)
				this.parent.auraEmitter.Play();
		}

		private void HandleTargetLine()
		{
			this.chargePercentage = this.chargeStopwatch.TimePercentage;

			// The same +0.5 offset applies here: with the default 0.75 second windup, the sprite
			// reaches its full angle after 0.375 seconds.
			this.parent.spriteRenderer.transform.localEulerAngles = new Vector3(0.0f, 0.0f, Mathf.Lerp(0.0f, this.targetAngle, this.chargePercentage + 0.5f));

			// Below 80% charge, the red line's alpha follows the charge, so at 40% the alpha is
			// 0.4. From 80% to 90% the line switches colour each time the flash stopwatch ends.
			// From 90% on it stays solid red.
			if (this.chargePercentage >= 0.9f)
				this.lineColor = this.lineColorRed;
			else if (this.chargePercentage >= 0.8f) {
				if (!this.flashStopwatch.IsRunning) {
					this.flashSwitch = !this.flashSwitch;
					this.lineColor = this.flashSwitch ? this.lineColorFlash : this.lineColorRed;
					this.flashStopwatch.IsRunning = true;
				}
			} else
				this.lineColor.a = this.chargePercentage;

			this.parent.targetLine.line.SetColors(this.lineColor, this.lineColor);
			
		}
	}
	#endregion

	#region Unity Methods
	public override void InitFSM()
	{
		// Set before base.InitFSM, which passes this name to Roam as its exit state.
		this.attackStateName = "Attack";

		base.InitFSM();

		this.fsm.AddState(new OrbChargeAttackState(this.attackStateName, this.fsm, this));
		this.fsm.AddState(new OrbQueueAttackState("QueuedAttack", this.fsm, this));
	}

	public override void InitComponents()
	{
		base.InitComponents();

		this.targetLine = this.transform.Find("TargetLine").GetComponent<TargetLine>();
		this.attack = this.transform.Find("EnemyAttackBox").GetComponent<Attack>();
		this.attack.SetAttackInfo(Enemy.globalEnemySkillCategory, "OrbChargeFamiliarAttack", 1, false);
		// The hitbox stays off until the dash begins.
		this.attack.gameObject.SetActive(false);
	}

	public override void Start()
	{
		base.Start();

		// Check if we have a target, and transition into the attack state
		if (this.UpdateTargetInfo(this.attackRadius) != null)
			this.fsm.ChangeState(this.attackStateName, false);
	}

	public override void Update()
	{
		base.Update();

		// The queued attack is dropped if the orb is hurt, dead or already attacking. It is also
		// dropped when no vector was given and no target can be found at that moment.
		if (this.attackQueued && !this.queueAtkStopwatch.IsRunning) {
			this.attackQueued = false;
			if (this.fsm.currentStateName == "Hurt" || this.fsm.currentStateName == "Dead" || this.fsm.currentStateName == this.attackStateName || (this.attackVector == Vector2.zero && this.UpdateTargetInfo(-1.0f, false) == null))
				return;

			this.fsm.ChangeState("QueuedAttack", false);
		}
	}
	#endregion

	#region Enemy AI Methods
	/// <summary>
	/// Returns without effect if the orb is hurt or dead, or if no vector was given and no target
	/// is found.
	/// </summary>
	public void QueueAttackState(Vector2? givenVector = null, bool useDelay = false)
	{
		if (this.fsm.currentStateName == "Hurt" || this.fsm.currentStateName == "Dead" || !givenVector.HasValue && this.UpdateTargetInfo(-1.0f, false) == null)
			return;

		// Leaving the current state first lets a call made during an attack restart it, with
		// OnExit's cleanup running before OnEnter.
		this.fsm.ChangeState(this.fsm.defaultStateName, true);
		this.attackVector = !givenVector.HasValue ? Vector2.zero : givenVector.Value;

		if (useDelay) {
			this.attackQueued = true;
			this.queueAtkStopwatch.IsRunning = true;
		} else
			this.fsm.ChangeState(this.attackStateName, false);
	}
	#endregion
}
