/*
 * An enemy that does not walk; its attack is a jump onto its target. The attack state polls the
 * isJumping flag that ToggleIsJumping sets. When the flag turns on, the state raises the sprite to
 * an overlay layer, locks a landing point once, and moves toward it. When the flag turns off, the
 * state restores the Actor layer, stops movement and removes the casting circle. Land adds camera
 * shake, dust and a crater unless a pit lies under the landing spot.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class Coffin : Enemy {
	private Transform targetCircle;
	private bool isJumping;
	BoolVarStatMod isJumpingMod = new BoolVarStatMod("CoffinJump",true,10);
	private SortSpriteLayer spriteSorter;
	public override void InitComponents() {
		base.InitComponents();
		targetCircle = transform.Find("TargetCircle");
		spriteSorter = GetComponent<SortSpriteLayer>();
	}
	public override void InitFSM() {
		fsm = new FSM();
		fsm.defaultStateName = "Idle";
		attackSkillID = "NeutralCoffinAttack";
		fsm.AddState(new IdleState("Idle",fsm,this){multiAnimIdle = true});
		fsm.AddState(new CoffinAttackState("Attack",fsm,this));
		fsm.AddState(new EnemyDeadState("Dead",fsm,this));
		fsm.AddState(new EnemyFallState("Fall",fsm,this));
		fsm.ChangeState(fsm.defaultStateName,false);
	}
	public override void InitAudio() {
		base.InitAudio();
		minPitch = 0.8f;
		maxPitch = 0.9f;
	}
	public override void Start() {
		base.Start();
		// Line of sight is blocked by walls and obstacles.
		lineOfSightLayerMask = ChaosCollisions.layerAllWallAndObst;
		TogglePreventFallCollider(false);
	}
	public void ToggleIsJumping(int status = 1) {
		// Only 1 means jumping; any other value clears the flag and the airborne modifier.
		isJumping = status == 1;
		airborneStat.Modify(isJumpingMod,isJumping);
	}
	public void Land(){
		// Returns early, with no shake or crater, if a pit layer collider is found within 0.25
		// of the landing spot.
		if(!Globals.IsCircleClear(transform.position,0.25f, ChaosCollisions.layerPit)) return;
		CameraController.ShakeCamera();
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(40,0.5f,emitPosition:transform.position);
		PoolManager.GetPoolItem<ParticleEffect>("FloorCrater").Emit(1,transform.position);
	}
	public class CoffinAttackState : State <Coffin> {
		private bool isJumping;
		private bool targetLocked;
		private Vector2 currentPosition;
		private Vector2 targetPosition;
		private float jumpRange = 7f;
		private bool moveCompleted;
		private CastingCircle castingCircle;

		public CoffinAttackState(string newName, FSM newFSM, Coffin newEnt) : base(newName,newFSM,newEnt) {}
		public override void OnEnter(){
			// With movement disabled the attack is abandoned at once.
			if(!parent.MovementEnabled) {
				fsm.ChangeState(fsm.defaultStateName,false);
				return;
			}
			targetPosition = (Vector2)parent.closestTargetInfo.position;
			parent.FaceTarget(targetPosition,parent.animFacingDirections);
			parent.anim.PlayDirectional("AttackDown");
			parent.movement.EndMovement();
			isJumping = false;
			targetLocked = false;
			moveCompleted = false;
			parent.attack.SetAttackInfo(parent.skillCategory, parent.attackSkillID);
			castingCircle = CastingCirclePool.Spawn("Spin",parent.transform.position,true,parent.gameObject,true,enemyColor:CastingCircle.enemyColor,scaleX:1.25f,scaleY:1.25f);
		}
		public override void Update(){
			// Once the animation check at 1.25 passes, exits are left to the entity and nothing
			// else runs this frame.
			if(parent.anim.AnimPlayed(1.25f)) {
				parent.HandleExitTransitions();
				return;
			}
			if(isJumping != parent.isJumping){
				isJumping = parent.isJumping;
				if(isJumping){
					parent.spriteSorter.sortingLayer = "OverlayDoodad";
					parent.spriteRenderer.sortingLayerName = "OverlayDoodad";
					if(!targetLocked){
						targetLocked = true;
						// The target is locked once per attack. Without a target or line of sight,
						// the aim from OnEnter is kept.
						if(parent.UpdateTargetInfo() != null && parent.HasTargetInfoLOS()) {
							currentPosition = parent.transform.position;
							targetPosition = parent.closestTargetInfo.position;
							// The jump is capped at 7: a target 10 units east becomes a point 7
							// units east.
							if(Vector2.Distance(currentPosition,targetPosition) > jumpRange)
								targetPosition = currentPosition + jumpRange * (targetPosition - currentPosition).normalized;
							// The landing point is cut short at the first wall or obstacle on the
							// line.
							targetPosition = Globals.GetLinecastVector(currentPosition, targetPosition, ChaosCollisions.layerAllWallAndObst);
							parent.FaceTarget(targetPosition,parent.animFacingDirections);
						}
					}
				} else {
					parent.spriteSorter.sortingLayer = "Actor";
					parent.spriteRenderer.sortingLayerName = "Actor";
					// Movement and the circle are cleared only if a jump actually locked a target.
					if(targetLocked) {
						parent.movement.EndMovement();
						ResetCastingCircle();
					}
				}
			}
			if(!moveCompleted && isJumping){
				// Movement is driven each frame until MoveToTarget reports arrival.
				moveCompleted = parent.movement.MoveToTarget(targetPosition,0.25f,0f,false,true);
			}
		}
		public override void OnExit(){
			ResetCastingCircle();
		}
		private void ResetCastingCircle(){
			if(castingCircle != null) {
				castingCircle.Reset();
				castingCircle = null;
			}
		}
	}
}
