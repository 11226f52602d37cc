/*
 * An enemy that winds up, then rolls at its closest target, turning a little toward it each
 * physics step and recoiling off the first entity it hits. BlobRoller keeps Blob's setup but
 * replaces its "Attack" state with BlobRollState, and at Start a positive difficulty speeds up
 * both animation and movement. In the state, Update runs the timers, retargeting and exits.
 * FixedUpdate steers and moves only once the windup stopwatch has fired. OnTargetHit, subscribed
 * to the attack object's collision event, ends the roll.
 */
using UnityEngine;

public class BlobRoller : Blob {
	protected CircleCollider2D attackCol;
	NumVarStatMod speedupMod;
	public override void InitComponents(){
		base.InitComponents();
		attackCol = attack.GetComponent<CircleCollider2D>();
	}
	public override void InitFSM(){
		base.InitFSM();
		fsm.ReplaceState(new BlobRollState("Attack", fsm, this));
	}
	public override void Start() {
		base.Start();
		// At zero or below no modifier is built, so speedupMod stays null.
		if(DifficultyValue <= 0f) return;
		// The amount is 0.25 per difficulty unit (difficulty 2 gives 0.5), and the same modifier
		// object is applied to both animation speed and move speed.
		speedupMod = new NumVarStatMod("DiffSpeedUp",DifficultyValue * 0.25f, 5, VarStatModType.Multiplicative,false);
		animSpeedHandler.Modify(speedupMod,true);
		movement.moveSpeedStat.Modify(speedupMod,true);
	}
	/// <summary>
	/// Left empty so this enemy's extra skill cooldowns are not randomized.
	/// </summary>
	public override void RandomizeExtraSkillCDs(float min = 0f, float max = 1.5f) {}
	public class BlobRollState : Enemy.SkillState {
		public BlobRoller parent;
		private Transform targetTrans;
		private Vector2 rollVector;
		private Vector2 calcVector;
		/// <summary>
		/// Steering weight, recomputed from difficulty on every entry.
		/// </summary>
		private float targetAcc = 4f;
		private bool targetHit;
		private bool rollStarted;

		/// <summary>
		/// Retarget period; the hit stopwatch below is the recoil time before the state returns to
		/// default.
		/// </summary>
		private ChaosQuickStopwatch targetStopwatch = new ChaosQuickStopwatch(0.9f);
		private ChaosQuickStopwatch hitStopwatch = new ChaosQuickStopwatch(1f);

		float dustInterval = 0.08f;
		private ChaosQuickStopwatch dustTimer;

		private AudioSource spinAudio;

		public BlobRollState(string newName, FSM newFSM, BlobRoller newEnt) : base(newName,newFSM,newEnt,0,0,0f,newEnt.alertRadius,0f,false) {
			parent = newEnt;
			usePowerUpEffect = false;
			useTargetHurtBox = false;
			dustTimer = new ChaosQuickStopwatch(dustInterval);
		}
		public override void OnEnter(){
			// Mathf.Lerp clamps difficulty to 0..1, so 0.5 gives 12.
			targetAcc = Mathf.Lerp(4f,20f,currentDiffValue);
			targetHit = false;
			// Removing and then re-adding keeps a single subscription across repeated entries,
			// since removing an absent handler does nothing.
			parent.attack.entityCollisionEventHandlers -= OnTargetHit;
			parent.attack.entityCollisionEventHandlers += OnTargetHit;
			base.OnEnter();
			parent.attack.gameObject.SetActive(true);
			parent.attack.SetAttackInfo(parent.skillCategory,"NeutralBlobRoll");
			// The roll starts along the base state's targetVector and is bent toward the target
			// from there.
			rollVector = targetVector;
			parent.anim.Play("Windup",-1,0f);
			windupTime = StdWindupTime;
			windupStopwatchID = ChaosStopwatch.Begin(windupTime);
			rollStarted = false;
			dustTimer.IsRunning = true;
			SoundManager.PlayAudioWithDistance("BlobCharge",parent.transform.position);
		}
		public override void Update(){
			if(targetTrans != null) parent.FaceTarget(targetTrans.position);
			if(!targetHit && !dustTimer.IsRunning) {
				// Dust bursts opposite the roll direction, once per dustInterval until a hit.
				PoolManager.GetPoolItem<DustEmitter>().EmitDirBurst(1,Globals.GetRotationVector(-rollVector).z,5f,2.5f,-1f,parent.transform.position);
				dustTimer.IsRunning = true;
			}
			if(!rollStarted && ChaosStopwatch.Check(windupStopwatchID)) {
				rollStarted = true;
				parent.anim.Play("Roll",-1,0f);
			}
			if(targetHit) {
				// After a hit, the state waits out the recoil stopwatch and then returns to
				// default.
				if(!hitStopwatch.IsRunning) fsm.ChangeState(fsm.defaultStateName,false);
			} else {
				if(!targetStopwatch.IsRunning) {
					targetStopwatch.IsRunning = true;
					// Losing the target ends the state. Otherwise the collider is switched off,
					// and FixedUpdate turns it back on the next step while rolling.
					if(parent.UpdateTargetInfo(-1f,false) == null) fsm.ChangeState(fsm.defaultStateName,false);
					else {
						targetTrans = parent.closestTargetInfo.transform;
						parent.attackCol.enabled = false;
					}
				}
			}
		}
		public override void FixedUpdate(){
			if(rollStarted && !targetHit && targetTrans != null) {
				if(!parent.attackCol.enabled) parent.attackCol.enabled = true;
				calcVector = (targetTrans.position - parent.transform.position).normalized;
				// With targetAcc 4 and a fixed step of 0.02, the pull weighs 0.08: a roll along
				// (1,0) with the target straight up becomes about (0.997,0.080).
				rollVector = (rollVector + calcVector * (targetAcc * Time.fixedDeltaTime)).normalized;
				parent.movement.moveVector = rollVector;
				parent.movement.MoveToMoveVector(0f,false);
				// Keeping the returned source lets the spin loop be stopped on hit or exit.
				spinAudio = SoundManager.PlayIfNotPlaying("BlobSpin",spinAudio,parent.transform);
			}
		}
		public override void OnExit(){
			base.OnExit();
			parent.attackCol.enabled = false;
			StopSpinAudio();
		}
		public void OnTargetHit(Entity givenEnt){
			// Repeat hits, null entities and Destructibles are ignored.
			if(targetHit || givenEnt == null || givenEnt is Destructible) return;
			targetHit = true;
			hitStopwatch.IsRunning = true;
			parent.attackCol.enabled = false;
			// Pushes the blob back opposite the roll, using a vector of twice the length.
			parent.movement.moveVector = -rollVector*2f;
			parent.movement.MoveToMoveVector(0f,false);
			parent.anim.Play("Recoil",-1,0f);
			StopSpinAudio();
			SoundManager.PlayAudioWithDistance("BlobAttack",parent.transform.position);
		}
		private void StopSpinAudio(){
			if(spinAudio != null){
				spinAudio.Stop();
				spinAudio = null;
			}
		}
	}
}
