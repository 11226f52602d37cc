using UnityEngine;

/// <summary>
/// Ranged enemy that picks between idling, running to a random nearby point and attacking;
/// stationary ones skip the run and get extra health.
/// </summary>
public class ZoneEnemy : Enemy {
	// In-editor variables
	[HideInInspector] public Transform atkTrans;
	public bool isStationary;						// Whether enemy is purely stationary (in which case only attacks can trigger movement) or able to be knocked back (in which case the attacks will be limited)
	/// <summary>
	/// Shared by every instance; applied in Start only when isStationary is set.
	/// </summary>
	private static NumVarStatMod stationaryHealthMod = new NumVarStatMod("ZoneEnemyMod",25,10,VarStatModType.Additive,true);

	// Utility variables
	// N/A
	
	
	/* ---------
	 * Functions
	 * --------- */
	public override void Awake(){
		base.Awake();
		
		// Store reference to attack origin
		atkTrans = transform.Find("AttackOrigin");
	}
	
	/// <summary>
	/// Every state but Attack is registered here; each subclass adds its own Attack state.
	/// </summary>
	public override void InitFSM(){
		fsm = new FSM();
		fsm.defaultStateName = "Idle";
		fsm.AddState(new ZoneIdleState("Idle",fsm,this));
		fsm.AddState(new ZoneRepositionState("Reposition",fsm,this));
		fsm.AddState(new ZoneHurtState("Hurt",fsm,this));
		fsm.AddState(new ZoneDeadState("Dead",fsm,this));
		
		fsm.AddState(new EnemyFrozenState("Frozen",fsm,this));
		fsm.ChangeState(fsm.defaultStateName);
	}
	
	public override void InitAudio(){
		// None
	}
	
	public override void Start() {
		base.Start();
		
		// Runs in Start rather than Awake so the health component set up by the base class exists
		// first.
		if (isStationary) { health.healthStat.AddMod(stationaryHealthMod); }
	}
	
	
	/* ---------
	 * ZoneIdleState
	 * --------- */
	public class ZoneIdleState : State<ZoneEnemy> {
		public ChaosQuickStopwatch checkQSW;
		public bool firstUpdate = true;
		
		/// <summary>
		/// The check interval falls between 0.75 and 1 second per instance.
		/// </summary>
		public ZoneIdleState(string newName, FSM newFSM, ZoneEnemy newEnt) : base(newName,newFSM,newEnt){
			// Create new timer and randomize starting time so not all instances are synchronized
			checkQSW = new ChaosQuickStopwatch(Random.Range(0.75f,1f));
		}
		
		public virtual bool TargetFound {
			get { return parent.UpdateTargetInfo() != null; }
		}
		
		public override void OnEnter(){
			parent.anim.Play("Idle");
		}
		
		/// <summary>
		/// The target is checked only when the stopwatch has stopped, then it is restarted, so one
		/// check happens per interval.
		/// </summary>
		public override void Update() {
			// Check for valid target at interval
			if (checkQSW.IsRunning) { return; }
			//
			checkQSW.IsRunning = true;
			//
			if (TargetFound) {
				// The first sighting attacks at once; later sightings run to a new spot first
				// unless the enemy is stationary.
				if (firstUpdate || parent.isStationary) {
					fsm.ChangeState("Attack");
				} else {
					fsm.ChangeState("Reposition");
				}
			}
			//
			firstUpdate = false;
		}
	}


	public class ZoneRepositionState : State<ZoneEnemy> {
		// Utility variables
		public Vector2 targetLocation;
		/// <summary>
		/// Radius in world units around myOrigin, so the enemy never wanders more than 6 units from
		/// where it began.
		/// </summary>
		public float maxRange = 6;
		
		
		public ZoneRepositionState(string newName, FSM newFSM, ZoneEnemy newEnt) : base(newName,newFSM,newEnt){}
		
		/// <summary>
		/// The linecast cuts the random point short at any line-of-sight blocker, keeping the path
		/// free of walls.
		/// </summary>
		public override void OnEnter() {
			// Start anim
			parent.anim.Play("Run");
			
			// Choose new location
			targetLocation = Globals.GetLinecastVector(parent.transform.position,(Vector2)parent.myOrigin+(Random.insideUnitCircle*maxRange),parent.lineOfSightLayerMask);
			// Turn towards it
			parent.FaceTarget(targetLocation,parent.animFacingDirections,false);
		}
		
		public override void FixedUpdate(){
			// Move towards target
			if (parent.movement.MoveToTarget(targetLocation)) {
				fsm.ChangeState("Attack");
			}
		}
	}
	

	public class ZoneAttackState : State<ZoneEnemy> {
		// Utility variables
		public int enterStopwatchID;
		public int exitStopwatchID;
		public bool atkCompleted;
		public bool freezeAnimOnWindup = true;
		
		public ZoneAttackState(string newName, FSM newFSM, ZoneEnemy newEnt) : base(newName,newFSM,newEnt){}
		
		/// <summary>
		/// Stationary enemies wind up faster (0.125 to 0.5 s) than mobile ones (0.5 to 0.75 s).
		/// </summary>
		public virtual float EnterTime {
			get { return parent.isStationary ? Random.Range(0.125f,0.5f) : Random.Range(0.5f,0.75f); }
		}
		public virtual float ExitTime {
			get { return parent.isStationary ? Random.Range(0.5f,0.75f) : Random.Range(1f,1.25f); }
		}
		
		/// <summary>
		/// The exit stopwatch starts only inside ExecuteAttack, so subclasses that override it must
		/// call the base or the state never returns to Idle.
		/// </summary>
		public override void OnEnter() {
			parent.anim.Play("Attack");
			enterStopwatchID = ChaosStopwatch.Begin(EnterTime);
			atkCompleted = false;
		}
		
		public override void Update() {
			// On enter
			if (!ChaosStopwatch.Check(enterStopwatchID)) {
				// Freeze anim
				if (freezeAnimOnWindup) { parent.anim.Play("Attack"); }
				//
				return;
			}
			
			// Execute attack
			if (!atkCompleted) { ExecuteAttack(); return; }
			
			// On exit
			if (ChaosStopwatch.Check(exitStopwatchID)) {
				parent.fsm.ChangeState("Idle");
			}
		}
		
		public virtual void ExecuteAttack() {
			atkCompleted = true;
			exitStopwatchID = ChaosStopwatch.Begin(ExitTime);
		}
	}


	public class ZoneHurtState : EnemyHurtState {
		public ZoneEnemy parent;
		
		public ZoneHurtState(string newName, FSM newFSM, ZoneEnemy newEnt) : base(newName,newFSM,newEnt){ parent = newEnt; }
		
		/// <summary>
		/// Once hit, the enemy stays mobile for good, so later idle checks reposition instead of
		/// attacking in place.
		/// </summary>
		public override void OnEnter() {
			base.OnEnter();
			parent.isStationary = false;
		}
	}
	
	public class ZoneDeadState : EnemyDeadState {
		public ZoneDeadState(string newName, FSM newFSM, ZoneEnemy newEnt) : base(newName,newFSM,newEnt){}
		
		public override void PlayDeadAudio() {
			SoundManager.PlayAudioWithDistance("EnemyDead",parent.transform.position,null,24f,-1,Random.Range(1.25f,1.5f));
		}
	}
}
