/*
 * A ranged blob enemy that marks its target's spot with a casting circle, then lobs a burst of
 * mini blobs at random points around it. InitFSM builds its own state set without calling the base
 * and starts in Idle. BlobSpitState stops movement on entry, starts the windup and fixes the aim
 * point. On its first ExecuteSkill call it starts a repeating stopwatch and removes the circle. It
 * then throws one blob on each Ready tick and hands back to the base skill logic on Done.
 */
using UnityEngine;

public class BlobSpitter : Enemy {
	public override void InitFSM(){
		fsm = new FSM();
		fsm.defaultStateName = "Idle";
		fsm.AddState(new IdleState("Idle",fsm,this));
		fsm.AddState(new ChaseState("Chase",fsm,this));
		fsm.AddState(new EnemyDeadState("Dead",fsm,this));
		fsm.AddState(new EnemyHurtState("Hurt",fsm,this));
		fsm.AddState(new EnemyFallState("Fall",fsm,this));
		fsm.AddState(new EnemyFrozenState("Frozen",fsm,this));
		fsm.AddState(new BlobSpitState("NeutralBlobSpit",fsm,this));
		fsm.ChangeState(fsm.defaultStateName,false);
	}

	public override void InitAudio(){
		attackAnimAudioPlayTime = 0.35f;
		attackAudioID = "BlobAttack";
		hurtAudioIDs = new string[1]{"BlobHurt"};
		deadAudioIDs = new string[1]{"BlobDead"};
		minPitch = 1.25f;
		maxPitch = 1.5f;
	}

	public class BlobSpitState : Enemy.SkillState {
		private float heighOffset = 1.66f;
		private ThrownMiniBlob currentMB;
		private Vector2 targetPosition;
		private Vector3 shootOffset = new Vector3((10f/32f),(54f/32f),0);
		private Vector3 shootPos;
		private int shotStopwatchID;
		private bool shotStarted;

		private float attackRadius = 0.75f;
		private CastingCircle castingCircle;

		public BlobSpitState(string newName, FSM newFSM, Enemy newEnt) : base(newName,newFSM,newEnt,0,0,0f,8f,0f,true) {
			usePowerUpEffect = false;
			useTargetHurtBox = false;
		}
		public override void OnEnter(){
			base.OnEnter();
			parent.anim.Play("Charging",-1,0f);
			parent.movement.EndMovement();
			windupTime = StdWindupTime;
			windupStopwatchID = ChaosStopwatch.Begin(windupTime);
			exitTime = StdExitTime * 1.5f;
			shotStarted = false;
			// Without target info it aims at its own position. The aim stays fixed for the whole
			// burst.
			targetPosition = parent.closestTargetInfo == null ? (Vector2)parent.transform.position : parent.closestTargetInfo.position;
			// The circle is 1.5 times the scatter radius, so 1.125.
			castingCircle = CastingCirclePool.Spawn("Spin",targetPosition,true,parent.gameObject,enemyColor:CastingCircle.enemyColor,scaleX:attackRadius*1.5f);
		}

		public override void ExecuteSkill(){
			if(!shotStarted) {
				shotStarted = true;
				// The third and fourth arguments scale with difficulty: 0.15 to 0.10 and 5 to 7.
				// The int cast truncates, so difficulty 0.4 gives 5.8, which becomes 5 and not 6.
				shotStopwatchID = ChaosStopwatch.Begin(0f,true,Mathf.Lerp(0.15f,0.10f,currentDiffValue),(int)Mathf.Lerp(5f,7f,currentDiffValue));
				parent.anim.Play("Attack",-1,0f);
				if(castingCircle != null) {
					castingCircle.Reset();
					castingCircle = null;
				}
			}
			switch(ChaosStopwatch.CheckInterval(shotStopwatchID,true)) {
				case StopwatchState.Running:
				break;
				case StopwatchState.Ready:
				CreateThrownBlob();
				break;
				case StopwatchState.Done:
				parent.anim.Play("Charging",-1,0f);
				base.ExecuteSkill();
				break;
			}
		}

		public override void ExitTransition(){
			fsm.ChangeState(fsm.defaultStateName,false);
		}
		/// <summary>
		/// Also clears the circle when the state is left before the burst starts.
		/// </summary>
		public override void OnExit(){
			base.OnExit();
			if(castingCircle != null) {
				castingCircle.Reset();
				castingCircle = null;
			}
		}

		private void CreateThrownBlob(){
			// The side offset follows the facing: facing right puts x at 18/32, facing left at
			// 2/32.
			shootPos = parent.transform.position + shootOffset + (parent.facingDirection == FacingDirection.Right ? Vector3.right * (8f/32f) : Vector3.left * (8f/32f));
			currentMB = this.ChaosInst<ThrownMiniBlob>(ThrownMiniBlob.Prefab,shootPos);
			currentMB.attack.SetAttackInfo(parent.skillCategory,skillID);
			currentMB.initiateOnStart = false;
			// Each blob lands somewhere within 0.75 of the fixed aim point.
			currentMB.ThrowToTargetVector(targetPosition + UnityEngine.Random.insideUnitCircle * attackRadius);
			// Throws start 1.66 up, roughly at mouth height.
			currentMB.ForceNewHeights(givenStart:heighOffset);
			PoolManager.GetPoolItem<ParticleEffect>("BlobEffect").Emit(2,shootPos);
			SoundManager.PlayAudioWithDistance("BlobAttack",parent.transform.position);
		}
	}
}
