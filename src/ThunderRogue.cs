/*
 * Builds the state machine for an enemy that repositions with lightning moves, and defines its
 * four skill states. TeleStab throws a projectile; if the projectile hits a player, the machine
 * switches to ThunderDrop. ThunderDrop and TeleStrike both inherit a shared lightning-move routine
 * in three steps. Update waits out a delay and then plans the move. FixedUpdate slides the enemy
 * along a line clipped by walls. A timer then ends the state. Subclasses hook in through
 * TargetPosition, OnMoveStart and OnMoveEnd. TeleStab reads targetLine, so InitComponents must run
 * before that state is entered.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class ThunderRogue : Rogue
{
	private TargetLine targetLine;

	/// <summary>
	/// Called at the start of this object's life cycle, before Awake.
	/// </summary>
    public ThunderRogue() : base()
	{
	}

	/// <summary>
	/// Initializes components.
	/// </summary>
    public override void InitComponents()
    {
		base.InitComponents();
		// Expects a child object named TargetLine that carries this component; the TeleStab state
		// reads it through this field.
		targetLine = transform.Find("TargetLine").GetComponent<TargetLine>();
    }
	
	/// <summary>
	/// Initializes the FSM.
	/// </summary>
    public override void InitFSM()
    {
		fsm = new FSM();
		// The ChangeState call at the end of this method enters this state, so the name must match
		// one of the states added below.
		fsm.defaultStateName = "Idle";
		
		//Idle / Move / Hurt
		fsm.AddState(new Enemy.IdleState("Idle", fsm, this));
		fsm.AddState(new Enemy.GoBackState("GoBack", fsm, this));
		fsm.AddState(new Enemy.ChaseState("Chase", fsm, this));
		fsm.AddState(new Enemy.SurroundState("Surround", fsm, this));
		// Assigned before the Attack state is constructed, so the value is already set when that
		// constructor runs.
		attackSkillID = "ThunderRogueAttack";
		fsm.AddState(new Enemy.AttackStateRotational("Attack", fsm, this));
		fsm.AddState(new Enemy.EnemyDeadState("Dead", fsm, this));
		fsm.AddState(new Enemy.EnemyHurtState("Hurt", fsm, this));
		fsm.AddState(new Enemy.EnemyFallState("Fall", fsm, this));
		fsm.AddState(new Enemy.EnemyFrozenState("Frozen", fsm, this));
		fsm.AddState(new Enemy.DashState("Dash", fsm, this, 0, 10, 0f, 16f, 0.35f, true){
			allowReset = true,
			dashOverPits = true,
			onlyDashOverPits = true,
			castingAnimName = "Dash"
		});

		//Skills
		lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
		// The numbers follow the skill constructors below: requirement, priority, minimum and
		// maximum activation range, cooldown. TeleStab, for example, activates between 2 and 8.5
		// units and has a 7.5 cooldown.
		fsm.AddState(new ThunderRogueTeleStabState("ThunderRogueTeleStab", fsm, this, 0, 5, 
			2f, 8.5f, 7.5f));
		// TeleStab forces this state on a player hit. Its 20-unit maximum range is also the radius
		// that its TargetPosition searches for a target.
		fsm.AddState(new ThunderRogueThunderDropState("ThunderRogueThunderDrop", fsm, this, 0, 10, 
			0f, 20f, 1f));
		// TeleStrike has requirement 1 and ShockBomb has requirement 2, while TeleStab and
		// ThunderDrop have 0.
		fsm.AddState(new ThunderRogueTeleStrikeState("ThunderRogueTeleStrike", fsm, this, 1, 10, 
			0f, 5.5f, 7.5f));
		fsm.AddState(new ThunderRogueShockBombState("ThunderRogueShockBomb", fsm, this, 2, 10,
			0f, 7f, 8f));

		//Start
        fsm.ChangeState(fsm.defaultStateName, false);
    }
	
	/// <summary>
	/// A state that represents the lightning rogue characters moving around.
	/// </summary>
	public class ThunderRogueLightningMoveState : Enemy.StealthState
	{
		//Private Variables
		public Vector2 startPos;
		/// <summary>
		/// Fixed when the delay ends as the target point clipped by walls and obstacles. TeleStrike
		/// overwrites it mid-move on a hit.
		/// </summary>
		public Vector2 endPos;
		
		/// <summary>
		/// The two flags divide the state into three phases: waiting (delayCompleted false),
		/// moving, and waiting to exit (moveCompleted true).
		/// </summary>
		public int delayStopwatchID;
		public bool delayCompleted;
		public int moveStopwatchID;
		public bool moveCompleted;
		/// <summary>
		/// Fraction of moveTime elapsed, used as the lerp factor; the move ends once it reaches 1.
		/// </summary>
		public float moveLerpVal;
		
		//Variables
		public float delayTime = 0.125f;
		/// <summary>
		/// Both phases default to 0.125 s. TeleStrike shortens the move to 0.05 s and sets the
		/// delay to the standard windup on entry.
		/// </summary>
		public float moveTime = 0.125f;
		
		/// <summary>
		/// Played with direction when the move ends; TeleStrike switches it to a Stab animation
		/// after a hit.
		/// </summary>
		public string endAnimName = "Crouch";
		
		/// <summary>
		/// Initializes a new instance of the LightningMoveState class.
		/// </summary>
		public ThunderRogueLightningMoveState(string newName, FSM newFSM, Enemy newEnt, int newReq, 
			int newPriority, float newMin, float newMax, float newCD, bool newAuto) : 
				base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{
			requireLineOfSight = false;
			
			castingAnimName = "Stealth";
			
			parentSprite = parent.spriteRenderer;
			parentShadowSprite = parent.shadowSprite;
			
			// These flags are left for the stealth base to act on. With all of them set, the move
			// runs without the hurt box, floor collider, shadow or sprite.
			disablePowerUpEffect = true;
			disableHurtBox = true;
			disableFloorCollider = true;
			disableShadowSprite = true;
			disableParentSprite = true;
		}
		
		/// <summary>
		/// Returns the target position for this move.
		/// </summary>
		public virtual Vector2 TargetPosition
		{
			get {
				// With no known target this returns the enemy's own position, which gives a
				// zero-length move.
				return parent.closestTargetInfo == null ? parent.transform.position : parent.closestTargetInfo.position;
			}
		}
		
		/// <summary>
		/// Called when this state is entered.
		/// </summary>
		public override void OnEnter()
		{
			// Cleared before base.OnEnter runs, so the base sees a zero stealth entry time.
			stealthEnterTime = 0f;
			
			base.OnEnter();
			
			// Halts existing movement, because FixedUpdate sets the position directly during the
			// move.
			parent.movement.EndMovement();
			
			// The flags are reset so that re-entering the state starts again from the delay phase.
			delayStopwatchID = ChaosStopwatch.Begin(delayTime);
			delayCompleted = false;
			moveCompleted = false;
			
			CameraController.ShakeCamera(0.16f);
		}
		
		/// <summary>
		/// Called every frame when this state is active.
		/// </summary>
		public override void Update()
		{
			// Delay phase: nothing happens until delayTime passes. The move is then planned once,
			// and the flag keeps that from repeating.
			if(!delayCompleted) {
				if(!ChaosStopwatch.Check(delayStopwatchID))
					return;
				
				delayCompleted = true;
				DeactivatePowerUpEffect();
				parent.StartCoroutine(StealthMode());
				
				startPos = parent.transform.position;
				// The end point uses the target's position at this moment rather than at entry, so
				// a target that moved during the delay is still followed. The linecast stops the
				// move short of walls and obstacles.
				endPos = Globals.GetLinecastVector(startPos, TargetPosition, ChaosCollisions.layerAllWallAndObst);
				moveStopwatchID = ChaosStopwatch.Begin(moveTime);
				OnMoveStart(startPos, endPos);
			}
			
			// exitStopwatchID is started in FixedUpdate when the move finishes, so this only
			// passes after the move has completed.
			if(moveCompleted && ChaosStopwatch.Check(exitStopwatchID))
				ExitTransition();
		}
		
		/// <summary>
		/// Called every physics update when this state is active.
		/// </summary>
		public override void FixedUpdate()
		{
			if(!delayCompleted || moveCompleted)
				return;
			
			moveLerpVal = ChaosStopwatch.GetTimePercentage(moveStopwatchID);
			// For example, with moveTime 0.125, the enemy sits halfway between startPos and endPos
			// at 0.0625 s.
			parent.transform.position = Vector2.Lerp(startPos, endPos, moveLerpVal);
			
			// The move ends only when the fraction reaches 1, where the lerp has placed the enemy
			// exactly on endPos.
			if(moveLerpVal < 1f)
				return;
			
			moveCompleted = true;
			
			// Stealth ends before the end animation and OnMoveEnd, and the StdExitTime exit timer
			// starts last.
			EndStealth();
			ToggleStealthEffects(false, false);
			
			parent.anim.PlayDirectional(endAnimName);
			OnMoveEnd(startPos, endPos);
			exitStopwatchID = ChaosStopwatch.Begin(StdExitTime);
		}
	
		public override void OnExit()
		{
			base.OnExit();
			
			// Called again here so that leaving the state before the move finishes still ends
			// stealth.
			EndStealth();
		}
		
		public override bool StealthCheck(bool checkCurrentState = true)
		{
			// Stealth stays valid unless the current state name contains Hurt or Dead; the
			// parameter is not used.
			return !(fsm.currentStateName.Contains("Hurt") || fsm.currentStateName.Contains("Dead"));
		}
		
		/// <summary>
		/// Hooks for subclasses, called once at the start and once at the end of the move with the
		/// same two points; empty by default.
		/// </summary>
		public virtual void OnMoveStart(Vector2 givenStart, Vector2 givenEnd) {}
		public virtual void OnMoveEnd(Vector2 givenStart, Vector2 givenEnd) {}
	}
	
	/// <summary>
	/// A state which represents the thunder rogue to perform
	/// its basic skill for around the target player.
	/// </summary>
	public class ThunderRogueTeleStabState : Enemy.SkillState
	{
		//Private Variables
		private ParticleSystemOverride lfOverride;
		/// <summary>
		/// Alpha starts at 0 and is raised to 0.75 on entry, before the target line's colors are
		/// set.
		/// </summary>
		private Color tlColor = new Color(0.8f, 0f, 0f, 0f);
		
		//Variables
		private float lsMoveSpeed = 28f;
		/// <summary>
		/// Used both as the projectile's fly time and as the wait before the skill completes. At a
		/// speed of 28 this covers 14 units, the same as the target line's maxRange.
		/// </summary>
		private float lsFlyTime = 0.5f; 
		
		//Components
		private ThunderRogue parent;
		private ParticleEffect currentLF;
		
		/// <summary>
		/// Shared by all instances; LSPrefab loads it from the bundle on first access and reuses it
		/// afterwards.
		/// </summary>
		private static GameObject lsPrefab;
		
		/// <summary>
		/// Initializes a new instance of the ThunderRogueTeleStabState class.
		/// </summary>
		public ThunderRogueTeleStabState(string newName, FSM newFSM, ThunderRogue newEnt, 
			int newReq, int newPriority, float newMin, float newMax, float newCD) : 
				base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
		{
			// Kept as a ThunderRogue so the state can reach targetLine.
			parent = newEnt;
			
			lfOverride = new ParticleSystemOverride();
			// Local simulation space keeps the field's particles moving with the hurt box it
			// follows.
			lfOverride.simulationSpace = ParticleSystemSimulationSpace.Local;
			lfOverride.radius = 0.25f;
		}
		
		/// <summary>
		/// Returns the derived projectile's prefab.
		/// </summary>
		private static GameObject LSPrefab
		{
			get {
				return lsPrefab ?? (lsPrefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/LightningShuriken.prefab"));
			}
		}
		
		/// <summary>
		/// Called when this state is entered.
		/// </summary>
		public override void OnEnter() 
		{
			base.OnEnter();
			
			parent.movement.EndMovement();
			parent.anim.Play("Charging");
			
			windupTime = StdWindupTime;
			windupStopwatchID = ChaosStopwatch.Begin(windupTime);
			exitTime = 0.25f;
			
			// The field plays for up to 20 s and follows the hurt box; DeactivatePowerUpEffect
			// stops it early when the shuriken is thrown.
			currentLF = PoolManager.GetPoolItem<ParticleEffect>("LightningField");
			currentLF.Play(playTime: 20f, position: parent.hurtBoxTransform.position, 
				overrides: lfOverride, followTransform: parent.hurtBoxTransform);
			
			// Shows the throw direction during windup; targetVector is read here when the state is
			// entered.
			parent.targetLine.aimVector = targetVector;
			parent.targetLine.maxRange = 14f;
			
			tlColor.a = 0.75f;
			parent.targetLine.line.SetColors(tlColor, tlColor);
			parent.targetLine.IsVisible(true);
			
			// Reset on each entry so that ExecuteSkill throws only once.
			lsThrown = false;
		}
		
		//Private Variables
		private bool lsThrown;
		private int delayStopwatchID;
		
		//Lightning Shuriken
		private Vector2 currentPosition;
		private Projectile currentLS;
		
		/// <summary>
		/// Executes this state's skill.
		/// </summary>
		public override void ExecuteSkill()
		{
			// The first call throws the shuriken and starts the flight timer; later calls only
			// check that timer.
			if(!lsThrown) {
				lsThrown = true;
				
				DeactivatePowerUpEffect();
				
				parent.anim.PlayDirectional("Attack");
				parent.targetLine.IsVisible(false);
			
				CameraController.ShakeCamera(0.2f);
			
				currentPosition = parent.hurtBoxTransform.position;
			
				SoundManager.PlayAudioWithDistance("RogueAttack", currentPosition, null, 24f);
				SoundManager.PlayAudioWithDistance("TeleStrike", currentPosition, null, 24f);
				PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(3, currentPosition);
			
				CreateLightningShuriken(currentPosition, targetVector);
				delayStopwatchID = ChaosStopwatch.Begin(lsFlyTime);
			}
			
			// After lsFlyTime the base completes the skill, unless a player hit has already
			// switched the machine to ThunderDrop.
			if(ChaosStopwatch.Check(delayStopwatchID)) {
				base.ExecuteSkill();
			}
		}
		
		/// <summary>
		/// Called when this state is exited.
		/// </summary>
		public override void OnExit()
		{
			base.OnExit();
			
			parent.targetLine.IsVisible(false);
			
			// Unhooks the handler so a shuriken still flying after exit cannot send the machine
			// into ThunderDrop.
			if(currentLS != null && currentLS.attackBox != null) {
				currentLS.attackBox.entityCollisionEventHandlers -= OnTargetHit;
				currentLS = null;
			}
		}
		
		private void CreateLightningShuriken(Vector2 givenPosition, Vector2 givenVector)
		{
			currentLS = Projectile.CreateProjectile(parent, LSPrefab, givenPosition);
			currentLS.moveVector = givenVector;
			currentLS.moveSpeed = lsMoveSpeed;
			currentLS.flyTime = lsFlyTime;
			currentLS.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);

			// Removing before adding keeps exactly one subscription of this handler.
			currentLS.attackBox.entityCollisionEventHandlers -= OnTargetHit;
			currentLS.attackBox.entityCollisionEventHandlers += OnTargetHit;
		}
		
		private void OnTargetHit(Entity givenEnt)
		{
			// Only players trigger the follow-up. The handler unhooks itself first, so one
			// shuriken causes at most one state change.
			if(givenEnt is Player) {
				if(currentLS != null && currentLS.attackBox != null) {
					currentLS.attackBox.entityCollisionEventHandlers -= OnTargetHit;
					currentLS = null;
				}
				
				parent.fsm.ChangeState("ThunderRogueThunderDrop");
			}
		}
		
		/// <summary>
		/// Deactivates the power up effect with a given break particle.
		/// </summary>
		public override void DeactivatePowerUpEffect(bool skipBreakEffect = false) 
		{
			base.DeactivatePowerUpEffect(skipBreakEffect);
			
			// Stops the charging field together with the power-up effect.
			if(currentLF != null) {
				currentLF.Stop();
				currentLF = null;
			}
		}
	}
	
	/// <summary>
	/// A state which represents the thunder rogue to perform the
	/// thunder drop lightning skill, teleporting to the target.
	/// </summary>
	public class ThunderRogueThunderDropState : ThunderRogue.ThunderRogueLightningMoveState
	{
		/// <summary>
		/// Initializes a new instance of the ThunderRogueThunderDropState class.
		/// </summary>
		public ThunderRogueThunderDropState(string newName, FSM newFSM, Enemy newEnt, 
			int newReq, int newPriority, float newMin, float newMax, float newCD) :
				base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, false)
		{
		}
		
		/// <summary>
		/// Returns the target position for this move.
		/// </summary>
		public override Vector2 TargetPosition
		{
			get {
				// Searches within maxActivationRadius, which is 20 for this state. If nothing is
				// found, the move targets the enemy's own position and has zero length.
				return parent.UpdateTargetInfo(maxActivationRadius) != null ? parent.closestTargetInfo.position : parent.transform.position;
			}
		}
		
		public override void OnMoveStart(Vector2 givenStart, Vector2 givenEnd)
		{
			Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, (Vector3)givenStart);
			PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, givenStart);
		}
		
		public override void OnMoveEnd(Vector2 givenStart, Vector2 givenEnd)
		{
			// Of the effects here and at the start point, only the burst at the landing point is
			// given the skill's category and ID.
			LightningBurst.CreateBurst(givenEnd, parent.skillCategory, skillID, 1, 2.5f);
			
			Globals.ChaosInst<LightningStrike>(LightningStrike.Prefab, null, (Vector3)givenEnd);
			PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, givenEnd);
			
			SoundManager.PlayWithDistAndSPR("ThunderClap", givenEnd);
			CameraController.ShakeCamera(0.2f);
		}
	}
	
	/// <summary>
	/// A state which represents the thunder rogue to perform the
	/// slash stab combo of attacks.
	/// </summary>
	public class ThunderRogueTeleStrikeState : ThunderRogue.ThunderRogueLightningMoveState
	{
		//Private Variables
		private Attack currentATK;
		
		/// <summary>
		/// Set by the hit handler; while it is true, Update runs the combo instead of the base
		/// flow.
		/// </summary>
		private bool targetHit;
		private Entity hitEntity;
		private Vector2 currentPosition;
		
		private int atkStopwatchID;
		private int atkCounter;
		/// <summary>
		/// Knockback directions for the three combo hits: one side, the opposite side, then back
		/// against the dash direction.
		/// </summary>
		private Vector2[] atkVecArr = new Vector2[3];
		
		//Variables
		private float atkInterval = 0.15f;
		/// <summary>
		/// Three hits 0.15 s apart, paced by an interval stopwatch.
		/// </summary>
		private int atkCount = 3;
		
		/// <summary>
		/// Initializes a new instance of the ThunderRogueTeleStrikeState class.
		/// </summary>
		public ThunderRogueTeleStrikeState(string newName, FSM newFSM, Enemy newEnt, 
			int newReq, int newPriority, float newMin, float newMax, float newCD) :
				base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
		{
			castingAnimName = "Crouch";
			moveTime = 0.05f;
		}
		
		/// <summary>
		/// Returns the target position for this move.
		/// </summary>
		public override Vector2 TargetPosition
		{
			get {
				// Aims one unit past the maximum radius along targetVector. With radius 5.5 the
				// point is 6.5 units out, before the wall linecast clips it.
				return (Vector2)parent.transform.position + (targetVector * (maxActivationRadius + 1f));
			}
		}
		
		/// <summary>
		/// Called when this state is entered.
		/// </summary>
		public override void OnEnter()
		{
			// Set before base.OnEnter so that the base's delay stopwatch uses the standard windup
			// instead of 0.125 s.
			delayTime = StdWindupTime;
			
			base.OnEnter();
			// Restored here because a previous hit changed it to a Stab animation.
			endAnimName = "Crouch";
			
			currentPosition = parent.hurtBoxTransform.position;
			// The warning lasts exactly delayTime and runs from the current spot to one unit above
			// the target position.
			this.ChaosInst<LightningWarning>(LightningWarning.Prefab).Init(currentPosition, 
				TargetPosition + Vector2.up, delayTime);
			
			PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(10, currentPosition);
			SoundManager.PlayWithDistAndSPR("BallLightningLoop", currentPosition);
			targetHit = false;
		}
		
		/// <summary>
		/// Called every frame when this state is active.
		/// </summary>
		public override void Update()
		{
			//Custom Exit State
			if(targetHit) {
				// Ready arrives once per interval and Done after the counted intervals. If the hit
				// entity is gone or dead, the stopwatch is stopped and no more hits land.
				StopwatchState currentStopwatchState = ChaosStopwatch.CheckInterval(atkStopwatchID, true);
				
				switch(currentStopwatchState) {
					case StopwatchState.Ready:
						if(hitEntity == null || hitEntity.currentStateName == "Dead") {
							ChaosStopwatch.Stop(atkStopwatchID);
						} else {
							// atkCounter indexes atkVecArr and takes the values 0, 1 and 2 across
							// the three hits.
							AttackTarget(hitEntity.transform.position, atkVecArr[atkCounter], atkCounter);
							atkCounter++;
						}
						break;
						
					case StopwatchState.Done:
						targetHit = false;
						// Starts the exit timer that base.Update checks once targetHit is cleared.
						// The attack object is removed 0.25 s later rather than at once.
						exitStopwatchID = ChaosStopwatch.Begin(StdExitTime);
						DestroyAttack(0.25f);
						break;
				}
				
				return;
			}
			
			//Base
			base.Update();
		}

		/// <summary>
		/// Called every physics update when this state is active.
		/// </summary>
		public override void FixedUpdate()
		{
			base.FixedUpdate();
			
			//Keep Attack in Position
			if(delayCompleted && !moveCompleted && currentATK != null)
				currentATK.transform.position = parent.transform.position;
		}
		
	
		public override void OnExit()
		{
			base.OnExit();
			
			DestroyAttack();
		}
		
		public override void OnMoveStart(Vector2 givenStart, Vector2 givenEnd)
		{
			// Created at the start of the move and reused for every combo hit.
			currentATK = this.ChaosInst<Attack>(Attack.CirclePrefab, (Vector2)parent.transform.position);
			currentATK.SetAttackInfo(parent.skillCategory, skillID, 1);
			currentATK.knockbackOverwriteVector = targetVector;
			currentATK.transform.localScale *= 1.25f;

			currentATK.entityCollisionEventHandlers -= OnTargetHit;
			currentATK.entityCollisionEventHandlers += OnTargetHit;
			
			SoundManager.PlayWithDistAndSPR("TeleStrike", givenStart);
		}

		public override void OnMoveEnd(Vector2 givenStart, Vector2 givenEnd)
		{
			PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(
				givenStart + Vector2.up, 
				givenEnd + Vector2.up);
			
			if(currentATK != null) {
				currentATK.entityCollisionEventHandlers -= OnTargetHit;
				// Turns the dash hitbox off; AttackTarget reactivates it for combo hits.
				currentATK.gameObject.SetActive(false);
			}
			
			// Without a hit, the enemy keeps moving along targetVector after the dash.
			if(!targetHit) {
				parent.movement.moveVector = targetVector;
				parent.movement.MoveToMoveVector(0f, false);
			}
			
			CameraController.ShakeCamera(0.15f);
		}
				
		private void OnTargetHit(Entity givenEnt)
		{
			// Only the first entity hit that is not a Destructible starts the combo.
			if(targetHit || givenEnt == null || givenEnt is Destructible)
				return;
			
			targetHit = true;
			moveStopwatchID = -1;
			hitEntity = givenEnt;
			// The dash end is moved mid-move to a point offset back from the hit entity by
			// targetVector.
			endPos = (Vector2)givenEnt.transform.position - targetVector;
			endAnimName = "Stab" + parent.facingDirection;
			
			atkStopwatchID = ChaosStopwatch.Begin(atkInterval, true, atkInterval, atkCount);
			atkCounter = 0;
			// A random perpendicular, then its opposite, then back along the dash.
			atkVecArr[0] = Globals.GetPerpendicular(targetVector, Globals.RandBool);
			atkVecArr[1] = -atkVecArr[0];
			atkVecArr[2] = -targetVector;
		}
		
		private void AttackTarget(Vector2 givenPosition, Vector2 givenVector, int givenIndex)
		{
			if(currentATK == null)
				return;
			
			// Skips the hit when the target is more than 5 units away, since 25 is 5 squared.
			if(Vector2.SqrMagnitude(givenPosition - (Vector2)parent.transform.position) > 25f)
				return;
			
			currentATK.transform.position = givenPosition;
			currentATK.SetAttackInfo(parent.skillCategory, skillID, givenIndex);
			currentATK.knockbackOverwriteVector = givenVector;

			// Switching the object off and on again lets the same attack strike again at its new
			// position.
			currentATK.gameObject.SetActive(false);
			currentATK.gameObject.SetActive(true);
			
			PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningLine").Emit(parent.hurtBoxTransform.position, 
				givenPosition - givenVector + Vector2.up);
			SoundManager.PlayWithDistAndSPR("TeleStrike", givenPosition);
			
			// Places the enemy on the side opposite the knockback direction, clipped by any
			// collider between.
			parent.transform.position = Globals.GetLinecastVector(givenPosition, 
				givenPosition - givenVector, ChaosCollisions.layerAll);
			parent.FaceTarget(givenPosition + givenVector, 4);
			parent.anim.PlayDirectional("Stab" + parent.facingDirection);
		}

		private void DestroyAttack(float givenDelay = -1f)
		{
			if(currentATK != null) {
				currentATK.entityCollisionEventHandlers -= OnTargetHit;
				
				if(currentATK.gameObject != null) {
					if(givenDelay > 0) {
						// A positive delay defers destruction; the default of -1 destroys at once.
						Destroy(currentATK.gameObject, givenDelay);
					} else {
						Destroy(currentATK.gameObject);
					}
				}
				
				currentATK = null;
			}
		}
	}
	
	/// <summary>
	/// A state which represents the thunder rogue to perform the
	/// shock bomb stun skill.
	/// </summary>
	public class ThunderRogueShockBombState : Enemy.SkillState
	{
		//Private Variables
		private ShockBomb currentSB;
		
		private Vector2 targetPosition;
		private Vector2 perpendVec;
		
		/// <summary>
		/// Initializes a new instance of the ThunderRogueShockBombState class.
		/// </summary>
		public ThunderRogueShockBombState(string newName, FSM newFSM, Enemy newEnt, int newReq, 
			int newPriority, float newMin, float newMax, float newCD) :
				base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, true)
		{
		}
		
		/// <summary>
		/// Called when this state is entered.
		/// </summary>
		public override void OnEnter()
		{
			base.OnEnter();
			
			parent.anim.Play("Crouch");
			parent.movement.EndMovement();
		}
		
		/// <summary>
		/// Executes this state's skill.
		/// </summary>
		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			
			CameraController.ShakeCamera(0.2f);
			this.ChaosInst<LightningStrike>(LightningStrike.Prefab, (Vector2)parent.transform.position + (targetVector * 0.5f));

			// The two bombs sit one perpendicular unit to each side of the target. For a target at
			// (4,0) and a perpendicular of (0,1), they land at (4,1) and (4,-1), and only the
			// first plays audio.
			targetPosition = parent.closestTargetInfo.position;
			perpendVec = Globals.GetPerpendicular(targetVector, true);
			
			CreateShockBomb(targetPosition + perpendVec, true);
			CreateShockBomb(targetPosition - perpendVec, false);
		}
		
		private void CreateShockBomb(Vector2 givenPosition, bool playAudio)
		{
			this.ChaosInst<LightningStrike>(LightningStrike.Prefab, givenPosition);
			
			currentSB = this.ChaosInst<ShockBomb>(ShockBomb.Prefab, givenPosition);
			currentSB.Init(parent.skillCategory, skillID, playAudio, 0.625f, 0f);
		}
	}
}
