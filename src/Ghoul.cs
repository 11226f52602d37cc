/*
 * Sets up a ghoul enemy with a multi-animation idle, chase, surround, attack, damage and freeze
 * states, and a rush skill whose speed bonus is 0.5 plus DifficultyValue. It also keeps a child
 * aura emitter angled by facing. The emitter is re-aimed in Start and then only on frames where
 * the facing flag changes.
 */
using UnityEngine;

public class Ghoul : Enemy
{
	private Transform auraTrans;
	private bool wasFacingRight;
	
	#region Setup
	public override void InitComponents()
	{
		base.InitComponents();
		
		// SetAuraDirection uses auraTrans without a check, so this lookup must succeed before
		// Start runs.
		auraTrans = transform.Find("EnemySprite/AuraEmitter");
	}
	
	public override void InitFSM()
	{
		fsm = new FSM();
		fsm.defaultStateName = "Idle";
		
		attackSkillID = "NeutralGhoulAttack";
		
		IdleState newIdle = new IdleState("Idle", fsm, this);
		newIdle.multiAnimIdle = true;
		
		fsm.AddState(newIdle);
		fsm.AddState(new GoBackState("GoBack", fsm, this));
		fsm.AddState(new ChaseState("Chase", fsm, this));
		fsm.AddState(new SurroundState("Surround", fsm, this));
		fsm.AddState(new AttackState("Attack", fsm, this));
		fsm.AddState(new EnemyDeadState("Dead", fsm, this));
		fsm.AddState(new EnemyHurtState("Hurt", fsm, this));
		fsm.AddState(new EnemyFallState("Fall", fsm, this));
		fsm.AddState(new EnemyFrozenState("Frozen", fsm, this));
		//Add new states here
		fsm.AddState(new RushState("Rush", fsm, this, 1, 1, 3.0f, alertRadius, 5){rushSpeedIncrease = 0.5f + DifficultyValue, maxRushTime = 1.25f, requireLineOfSight = false});
		
		fsm.ChangeState(fsm.defaultStateName);
	}
	
	public override void InitAudio()
	{
		base.InitAudio();
		
		attackAnimAudioPlayTime = 0.25f;
		
		attackAudioID = "GhoulAttack";
		minPitch = 1.2f;
		maxPitch = 1.3f;
	}
	
	#region Init
	public override void Start()
	{
		base.Start();
		
		// Seeding the cache before the first aim makes the aura match the starting facing, so
		// Update only reacts to later changes.
		wasFacingRight = isFacingRight;
		
		SetAuraDirection();
	}
	#endregion
	#endregion
	
	#region Update
	public override void Update()
	{
		base.Update();
		
		// Comparing against the cached flag limits rotation writes to frames where the facing
		// flips.
		if(wasFacingRight != isFacingRight)
		{
			wasFacingRight = isFacingRight;
			SetAuraDirection();
		}
	}
	#endregion
	
	private void SetAuraDirection()
	{
		// The x component is -0.5 when facing right and 0.5 otherwise, with y fixed at 1.
		auraTrans.localEulerAngles = Globals.GetRotationVector(new Vector3(wasFacingRight ? -0.5f : 0.5f, 1, 0));
	}
}
