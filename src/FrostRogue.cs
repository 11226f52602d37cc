/*
 * Sets up a frost rogue enemy. It looks up its aiming-line child, registers shared movement, melee
 * and damage states, a pit-crossing dash and three frost skills, then enters Idle. The dagger
 * skill holds a dagger at the left hand with its attack box off and shows a red aiming line that
 * fades over the windup. On execution it moves the dagger to the hurt box, enables the attack box
 * and sends it along targetVector. The decoy and bomb skills build on DashState but run their own
 * windup stopwatch, and they call the base update methods only once WindupCheck is true.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class FrostRogue : Rogue
{
	private TargetLine targetLine;
	
	#region Setup
	public override void InitComponents()
	{
		base.InitComponents();
		
		// The dagger state uses targetLine without a null check, so this lookup has to succeed
		// before that state is entered.
		targetLine = transform.Find("TargetLine").GetComponent<TargetLine>();
	}
	
	public override void InitFSM()
	{
		fsm = new FSM();
		fsm.defaultStateName = "Idle";
		
		// This is set before any state is built, so a state that reads attackSkillID during
		// construction sees this value.
		attackSkillID = "FrostRogueAttack";
		
		fsm.AddState(new IdleState("Idle", fsm, this));
		fsm.AddState(new GoBackState("GoBack", fsm, this));
		fsm.AddState(new ChaseState("Chase", fsm, this));
		fsm.AddState(new SurroundState("Surround", fsm, this));
		fsm.AddState(new AttackStateRotational("Attack", fsm, this));
		fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
		fsm.AddState(new EnemyDeadState("Dead", fsm, this));
		fsm.AddState(new EnemyFallState("Fall", fsm, this));
		
		//Add new states here
		fsm.AddState(new DashState("Dash", fsm, this, 0, 10, 0, 16, .35f){allowReset = true, dashOverPits = true, onlyDashOverPits = true, castingAnimName = "Dash"});
		
		// Line-of-sight checks for this rogue use the combined wall and obstacle layer mask.
		lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
		
		// The arguments are newReq, newPriority, newMin, newMax and newCD. The dagger is the only
		// skill of the three with a non-zero lower value (2).
		fsm.AddState(new FrostRogueThrowDaggerState("FrostRogueThrowDagger", fsm, this, 0, 5, 2f, 8.5f, 7));
		fsm.AddState(new FrostRogueIceDecoyState("FrostRogueIceDecoy", fsm, this, 1, 7, 0, 4f, 7));
		fsm.AddState(new FrostRogueIceBombState("FrostRogueIceBomb", fsm, this, 2, 6, 0, 3.25f, 8));
		
		fsm.ChangeState(fsm.defaultStateName);
	}
	#endregion
	
	#region States
	public class FrostRogueThrowDaggerState : SkillState
	{
		/// <summary>
		/// Typed as FrostRogue so the state can reach the outer class's private targetLine.
		/// </summary>
		private FrostRogue parent;
		private IceDaggerProjectile currentID;
		/// <summary>
		/// The colour starts as fully transparent red. OnEnter raises its alpha to 0.75, and
		/// WindupUpdate fades it back toward 0.
		/// </summary>
		private Color lineColor = new Color(.8f, 0, 0, 0);
		
		public FrostRogueThrowDaggerState(string newName, FSM newFSM, FrostRogue newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true): base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{
			parent = newEnt;
		}

		public override void OnEnter()
		{
			base.OnEnter();
			
			parent.movement.EndMovement();
			parent.anim.Play("Charging", -1, 0);
			
			// The windup is one and a half times the standard length, and the dagger is created
			// after the stopwatch starts.
			windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 1.5f);
			
			CreateDagger();
			
			parent.targetLine.aimVector = targetVector;
			parent.targetLine.maxRange = 15;
			lineColor.a = .75f;
			parent.targetLine.line.SetColors(lineColor, lineColor);
			parent.targetLine.IsVisible(true);
		}
		
		public override void OnExit()
		{
			base.OnExit();
			
			parent.targetLine.IsVisible(false);
			
			// The dagger is reset only while WindupCheck is false, so leaving after the windup
			// does not pull back a dagger that ExecuteSkill already sent out.
			if(!WindupCheck && currentID != null)
			{
				currentID.ResetProjectile();
			}
		}

		public override void WindupUpdate()
		{
			if(currentID != null)
			{
				// Refreshing the flight time and snapping to the left hand on every windup tick
				// hold the dagger in the hand until release.
				currentID.RefreshFlightTime();
				currentID.transform.position = parent.leftHandTrans.position;
			}
			
			// Alpha falls linearly with the windup percentage. At 40% elapsed it is 0.75 * 0.6 =
			// 0.45, and it reaches 0 when the windup ends.
			lineColor.a = .75f * (1 - ChaosStopwatch.GetTimePercentage(windupStopwatchID));
			parent.targetLine.line.SetColors(lineColor, lineColor);
		}

		public override void ExecuteSkill()
		{
			base.ExecuteSkill();
			
			//Deactivate powerup effect
			DeactivatePowerUpEffect();
			
			parent.anim.PlayDirectional("Attack", -1, 0.9f);
			
			parent.targetLine.IsVisible(false);
			
			if(currentID != null)
			{
				// The release order matters: the dagger moves from the hand to the hurt box first,
				// then the attack box that CreateDagger disabled is enabled, then the dagger gets
				// targetVector as its direction.
				currentID.transform.position = parent.hurtBoxTransform.position;
				currentID.attackBox.enabled = true;
				currentID.moveVector = targetVector;
				currentID.isPointedAtMoveVector = false;
			}
			
			SoundManager.PlayAudioWithDistance("StandardThrow", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
			SoundManager.PlayAudioWithDistance("IceDaggerBasic", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
		}
		
		private void CreateDagger()
		{
			currentID = ChaosInst<IceDaggerProjectile>(IceDaggerProjectile.Prefab, parent.leftHandTrans.position);
			currentID.attackBox.SetAttackInfo(parent.skillCategory, skillID);
			
			// The attack box stays off while the dagger is held, so it cannot hit anything until
			// ExecuteSkill enables it.
			currentID.attackBox.enabled = false;
			currentID.transform.localEulerAngles = Globals.GetRotationVector(parent.isFacingRight ? Vector3.left : Vector3.right);
			
			currentID.Show();
		}
	}
	
	/// <summary>
	/// A backward dash that crouches for half the standard windup, then leaves an ice decoy in
	/// place and dashes away at speed 40.
	/// </summary>
	public class FrostRogueIceDecoyState : DashState
	{
		public FrostRogueIceDecoyState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true): base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{
			castingAnimName = "Crouch";
			usePowerUpEffect = true;
			playDashEffects = false;
			dashAway = true;
			trackTarget = false;
			dashSpeed = 40;
		}
		
		public override void OnEnter()
		{
			base.OnEnter();
			
			// This starts after base.OnEnter, so it is the stopwatch that Update checks.
			windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 0.5f);
		}
		
		public override void Update()
		{
			// Until the stopwatch ends, base.Update is skipped and the rogue stays crouched. On
			// the tick it ends, windupComplete is set and the decoy, effects, animation and sounds
			// fire once. After that, base.Update handles the dash.
			if(!WindupCheck)
			{
				if(ChaosStopwatch.Check(windupStopwatchID))
				{
					windupComplete = true;
					
					CreateIceDecoy();
					PlayDashEffects();
					parent.anim.Play("BackDash");
					
					SoundManager.PlayAudioWithDistance("IceDash", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
					SoundManager.PlayAudioWithDistance("IceSolidify", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
				}
			}
			else
				base.Update();
		}
		
		public override void FixedUpdate()
		{
			// This matches Update: the base dash's fixed-step logic runs only once WindupCheck is
			// true.
			if(WindupCheck)
			{
				base.FixedUpdate();
			}
		}
		
		private void CreateIceDecoy()
		{
			IceDecoy newIce = ChaosInst<IceDecoy>(IceDecoy.Prefab);
			newIce.parentGroup = GameController.enemies;
			newIce.attack.SetAttackInfo(parent.skillCategory, skillID);
			newIce.duration = 1.5f;
			// Facing is copied so the decoy matches the rogue at the moment it leaves.
			newIce.facingDirection = parent.facingDirection;
			newIce.isFacingRight = parent.isFacingRight;
			PoolManager.GetPoolItem<ParticleEffect>("IcicleBreakEffect").Emit(100, parent.transform.position);
		}
	}
	
	/// <summary>
	/// Crouches, then drops an ice bomb and dashes. Unlike the decoy, it keeps the DashState values
	/// for dashAway and dashSpeed.
	/// </summary>
	public class FrostRogueIceBombState : DashState
	{
		public FrostRogueIceBombState(string newName, FSM newFSM, Enemy newEnt, int newReq, int newPriority, float newMin, float newMax, float newCD, bool newAuto = true):base(newName, newFSM, newEnt, newReq, newPriority, newMin, newMax, newCD, newAuto)
		{
			castingAnimName = "Crouch";
			playDashEffects = false;
			usePowerUpEffect = true;
			trackTarget = false;
		}

		public override void WindupUpdate()
		{
			parent.anim.Play(castingAnimName);
		}
		
		public override void OnEnter()
		{
			base.OnEnter();
			
			// Movement is stopped on entry, so the crouch happens in place.
			parent.movement.EndMovement();
			
			windupStopwatchID = ChaosStopwatch.Begin(StdWindupTime * 0.5f);
		}
		
		public override void Update()
		{
			if(!WindupCheck)
			{
				if(ChaosStopwatch.Check(windupStopwatchID))
				{
					windupComplete = true;
					
					DropIceBomb();
					PlayDashEffects();
					
					SoundManager.PlayAudioWithDistance("IceDash", parent.transform.position, null, 24f, -1f, SoundManager.StandardPitchRange);
					
					parent.anim.Play("Dash");
				}
			}
			else
				base.Update();
		}
		
		public override void FixedUpdate()
		{
			if(WindupCheck)
			{
				base.FixedUpdate();
			}
		}
		
		private void DropIceBomb()
		{
			IceBomb newBomb = ChaosInst<IceBomb>(IceBomb.Prefab);
			newBomb.attackBox.SetAttackInfo(parent.skillCategory, skillID);
			// The fuse shortens with difficulty: currentDiffValue 0 gives 1 s, 0.5 gives 0.875 s
			// and 1 gives 0.75 s. Mathf.Lerp clamps values outside 0 to 1.
			newBomb.fuseDuration = Mathf.Lerp(1f, 0.75f, currentDiffValue);
			newBomb.attackAllies = true;
		}
	}
	#endregion
}
