/*
 * Drives a metal orb whose attack is a spin dash at its closest target. Outside code can also call
 * QueueBurst to make it release a lightning burst, optionally as a self-destruct. A burst state
 * widens and thickens the glow particles while its delay runs, then creates the burst and returns
 * to default, or goes to Dead for a self-destruct. During a self-destruct, destructTimer drives a
 * flashing pulse on the body and top sprites. The attack collider is switched off and on every
 * 0.75 seconds in FixedUpdate. The FSM ends its setup in the Spawn state.
 */
using UnityEngine;

public class OrbMetalFamiliar : OrbFamiliar
{
	#region Object References
	public ParticleSystem lightPartSys;
	/// <summary>
	/// Cached from lightPartSys in InitComponents. Setting these module properties changes that
	/// particle system.
	/// </summary>
	public ParticleSystem.ShapeModule shapeMod;
	public ParticleSystem.EmissionModule emitMod;
	public SpriteRenderer bodySprite;
	public SpriteRenderer topSprite;
	public SpriteRenderer bladeSprite;
	public Collider2D atkCollider;
	#endregion

	#region Prefab References
	private static GameObject prefab = null;
	public static GameObject Prefab { get { return OrbMetalFamiliar.prefab ?? (OrbMetalFamiliar.prefab = ChaosBundle.Get("Assets/Prefabs/Enemies/OrbMetalFamiliar.prefab")); } }
	#endregion

	#region State Variables
	/// <summary>
	/// Sets the period at which FixedUpdate switches the attack collider off and back on.
	/// </summary>
	private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.75f);
	/// <summary>
	/// Runs only during a self-destruct with a positive delay. While it runs, Update flashes the
	/// sprites.
	/// </summary>
	private ChaosQuickStopwatch destructTimer = new ChaosQuickStopwatch(0.25f);
	private ChaosQuickStopwatch flashTimer = new ChaosQuickStopwatch(0.25f);
	/// <summary>
	/// Once a self-destruct is queued, later QueueBurst calls are ignored.
	/// </summary>
	private bool selfDestructQueued = false;
	private float burstDelay = 1.0f;
	/// <summary>
	/// QueueBurst overwrites these before entering a burst state, whose OnEnter reads them.
	/// </summary>
	private float burstRadius = 3.0f;
	#endregion

	#region Enemy State Classes
	public class MetalSpawnState : State<OrbMetalFamiliar>
	{
		private OrbMetalFamiliar parent;

		public MetalSpawnState(string newName, FSM newFSM, OrbMetalFamiliar newEnt) : base (newName, newFSM, newEnt) {
			this.parent = newEnt;
		}
	}

	/// <summary>
	/// Replaces the base Dead state. It adds a metal break effect: glow particles stop, and debris
	/// and sparks burst at one and two units above the orb.
	/// </summary>
	public class MetalDeadState : Enemy.EnemyDeadState
	{
		private OrbMetalFamiliar parent;

		public MetalDeadState(string newName, FSM newFSM, OrbMetalFamiliar newEnt) : base (newName, newFSM, newEnt) {
			this.parent = newEnt;
		}

		public override void OnEnter()
		{
			base.OnEnter();

			this.parent.lightPartSys.Stop();
			Vector2 emitPos = (Vector2)this.parent.transform.position + Vector2.up;
			Vector2 emitPosHigh = emitPos + Vector2.up;
			ParticleEffect poolPart;

			// Gibs
			poolPart = PoolManager.GetPoolItem<ParticleEffect>("MetalDebrisEmitter");
			poolPart.Emit(5, emitPos, ParticleEffectOverrides.StartSpeed1);	
			poolPart.Emit(5, emitPosHigh, ParticleEffectOverrides.StartSpeed1);
			poolPart.Emit(6, emitPos, ParticleEffectOverrides.RadiusOne);
			poolPart.Emit(8, emitPosHigh, ParticleEffectOverrides.RadiusOne);
			
			// Sparks
			poolPart = PoolManager.GetPoolItem<ParticleEffect>("MetalSparkEmitter");
			poolPart.Emit(6, emitPos);
			poolPart.Emit(8, emitPosHigh);

			SoundManager.PlayWithDistAndSPR("MetalBreak", emitPos, 1.0f);

			Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, this.parent.spriteRenderer.transform.position).spawnBurnMark = false;
		}
	}

	public class BurstAttackState : State<OrbMetalFamiliar>
	{
		private ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.4f);
		public bool isSelfDestruct = false;
		private int delayStopwatchID;

		public BurstAttackState(string newName, FSM newFSM, OrbMetalFamiliar newEnt) : base (newName, newFSM, newEnt) {}

		public override void OnEnter()
		{
			// The delay comes from burstDelay, which QueueBurst sets just before the state change.
			this.delayStopwatchID = ChaosStopwatch.Begin(this.parent.burstDelay);
			// The glow spreads to half a unit inside the burst, 2.5 for the default radius of 3.
			// OnExit puts back the 0.5 radius and a rate of 3.
			this.parent.shapeMod.radius = this.parent.burstRadius - 0.5f;
			this.parent.emitMod.rateOverTime = 20.0f;
			this.PlayAudio();

			// Health drops below zero as soon as a self-destruct begins. The burst and the change
			// to Dead still wait for the delay.
			if (this.isSelfDestruct)
				this.parent.health.healthStat.CurrentValue = -1.0f;
		}

		public override void Update()
		{
			this.PlayAudio();

			if (ChaosStopwatch.Check(this.delayStopwatchID)) {
				// The burst is centred on the attack box rather than the orb's root.
				LightningBurst.CreateBurst(this.parent.attack.transform.position, this.parent.skillCategory, this.parent.attackSkillID, 2, this.parent.burstRadius, false);
				this.fsm.ChangeState(this.isSelfDestruct ? "Dead" : this.fsm.defaultStateName, false);
			}
		}

		public override void OnExit()
		{
			this.parent.shapeMod.radius = 0.5f;
			this.parent.emitMod.rateOverTime = 3.0f;
		}

		/// <summary>
		/// Limits the loop sound to one play per 0.4 seconds. OnEnter and every Update call this.
		/// </summary>
		private void PlayAudio()
		{
			if (this.audioStopwatch.IsRunning)
				return;

			this.audioStopwatch.IsRunning = true;
			SoundManager.PlayAudioWithDistance("LightningPinball", this.parent.transform.position, null, 24.0f);
		}
	}

	/// <summary>
	/// delayStopwatch serves twice: as the 0.5 second windup before the dash and as the recovery
	/// after it. The state leaves when the second run ends.
	/// </summary>
	public class SpinAttackState : State<OrbMetalFamiliar>
	{
		private ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(0.5f);
		private ChaosQuickStopwatch delayStopwatch = new ChaosQuickStopwatch(0.5f);
		private bool atkStarted = false;
		private bool atkCompleted = false;
		private Vector3 targetVector;

		public SpinAttackState(string newName, FSM newFSM, OrbMetalFamiliar newEnt) : base (newName, newFSM, newEnt) {}

		public override void OnEnter()
		{
			this.parent.movement.EndMovement();

			// Play the animation, determine our charge target position
			this.parent.anim.Play("Speedup", -1, 0.0f);
			this.parent.spriteRenderer.material.SetColor("_OutlineColor", Color.cyan);
			this.PlayAudio();
			// Relies on closestTargetInfo, which Roam refreshes just before handing off to this
			// state.
			this.targetVector = (this.parent.closestTargetInfo.position - this.parent.transform.position).normalized;
			this.parent.movement.moveVector = this.targetVector;
			this.parent.movement.dashVector = this.targetVector;
			this.delayStopwatch.IsRunning = true;
			this.atkStarted = false;
			this.atkCompleted = false;
		}
		
		public override void Update()
		{
			if (this.delayStopwatch.IsRunning)
				return;

			// Set once, when the windup delay first ends. From the next fixed step, FixedUpdate
			// begins the dash.
			if (!this.atkStarted)
				this.atkStarted = true;

			if (this.atkCompleted)
				this.fsm.ChangeState(this.fsm.defaultStateName, false);
		}
		
		public override void FixedUpdate()
		{
			// Charge towards the target
			if (this.atkStarted && !this.atkCompleted) {
				this.PlayAudio();

				if (this.parent.movement.DashToTarget(null)) {
					this.atkCompleted = true;
					this.delayStopwatch.IsRunning = true;
					// After the dash, the orb drifts on along the same direction at speed 6 while
					// the recovery delay runs.
					this.parent.movement.MoveToMoveVector(6.0f);
					this.parent.anim.Play("Idle", -1, 0.0f);
					this.parent.spriteRenderer.material.SetColor("_OutlineColor", Color.clear);
				}
			}
		}

		public override void OnExit()
		{
			this.parent.anim.Play("Idle", -1, 0.0f);
			this.parent.spriteRenderer.material.SetColor("_OutlineColor", Color.clear);
		}

		private void PlayAudio()
		{
			if (this.audioStopwatch.IsRunning)
				return;

			this.audioStopwatch.IsRunning = true;
			SoundManager.PlayAudioWithDistance("StandardSpin", this.parent.transform.position, null, 24.0f);
		}
	}
	#endregion

	#region Unity Methods
	public override void InitComponents()
	{
		base.InitComponents();

		this.attack = this.transform.Find("EnemyAttackBox").GetComponent<Attack>();
		// lightPartSys must already be assigned when this runs, because its modules are read here.
		this.shapeMod = this.lightPartSys.shape;
		this.emitMod = this.lightPartSys.emission;
	}

	public override void InitFSM()
	{
		// Matches the name SpinAttackState is added under, so Roam hands off to the spin dash.
		this.attackStateName = "Attack";

		base.InitFSM();

		this.fsm.AddState(new BurstAttackState("Burst", this.fsm, this));
		this.fsm.AddState(new BurstAttackState("SelfDestruct", this.fsm, this) { isSelfDestruct = true });
		this.fsm.AddState(new SpinAttackState("Attack", this.fsm, this));
		this.fsm.AddState(new MetalSpawnState("Spawn", this.fsm, this));
		this.fsm.ReplaceState(new MetalDeadState("Dead", this.fsm, this));

		// Base InitFSM already entered Idle; this moves the orb on to Spawn.
		this.fsm.ChangeState("Spawn");
	}

	public override void Start()
	{
		base.Start();

		this.anim.Play("Spawn", -1, 0.0f);
		// Sets the colour the self-destruct flash in Update blends toward.
		this.bodySprite.material.SetColor("_FlashColor", Color.yellow);
		this.topSprite.material.SetColor("_FlashColor", Color.yellow);
		this.bladeSprite.material.SetColor("_FlashColor", Color.yellow);
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();

		// Each time the 0.75 second stopwatch ends, the collider is disabled and re-enabled in the
		// same step.
		if (!this.atkStopwatch.IsRunning) {
			this.atkStopwatch.IsRunning = true;
			this.atkCollider.enabled = false;
			this.atkCollider.enabled = true;
		}
	}

	public override void Update()
	{
		base.Update();

		if (this.destructTimer.IsRunning) {
			if (!this.flashTimer.IsRunning) {
				// The flash period is half the destruct progress, held between 0.15 and 0.4
				// seconds. For example, at 50% progress the period is 0.25, at the start it is
				// 0.15, and from 80% on it is 0.4.
				this.flashTimer.SetDelay(Mathf.Clamp(0.5f * this.destructTimer.TimePercentage, 0.15f, 0.4f));
				this.flashTimer.IsRunning = true;
			}

			// Adding 0.15 to t makes each pulse start at 0.06 and reach its peak of 0.4 at 85% of
			// the flash period.
			this.bodySprite.material.SetFloat("_FlashAmount", Mathf.Lerp(0.0f, 0.4f, this.flashTimer.TimePercentage+0.15f));
			this.topSprite.material.SetFloat("_FlashAmount", Mathf.Lerp(0.0f, 0.4f, this.flashTimer.TimePercentage+0.15f));
		}
	}

	/// <summary>
	/// Overridden with an empty body, so the base version does nothing for this orb.
	/// </summary>
	public override void SetXScale()
	{
	}
	#endregion

	#region Actions
	/// <summary>
	/// Stores the radius and delay before the state change, because the burst state's OnEnter reads
	/// them. The glow and a lightning strike start only if the glow is not already playing. The
	/// destruct flash timer runs only for a self-destruct with a positive delay.
	/// </summary>
	public void QueueBurst(float givenRadius = 3.0f, float givenDelay = 1.0f, bool selfDestruct = false, bool emitHitEffect = false)
	{
		if (this.selfDestructQueued)
			return;

		this.selfDestructQueued = selfDestruct;

		if (!this.lightPartSys.isPlaying) {
			this.lightPartSys.Play();
			Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, this.spriteRenderer.transform.position).spawnBurnMark = false;
		}

		if (emitHitEffect)
			PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffectLarge").Emit(1, this.transform.position + Vector3.up);

		if (selfDestruct && givenDelay > 0.0f) {
			this.destructTimer.SetDelay(givenDelay);
			this.destructTimer.IsRunning = true;
		}
			
		this.burstRadius = givenRadius;
		this.burstDelay = givenDelay;
		this.fsm.ChangeState(selfDestruct ? "SelfDestruct" : "Burst", false);
	}
	#endregion
}
