/*
 * Sets up a three-hit fire-bounce basic attack that fires projectiles instead of keeping a melee
 * object attached. The attack is not parented and is not destroyed on exit, and the final hit is
 * scaled by 1.25. Its ExecuteAttack replaces the base one and does not call it. It stops movement,
 * runs combo and self-transition handling for the current counter and announces the execute event.
 * Only after that does it create the fire bounce.
 */
using UnityEngine;

public partial class Player : Entity {
  public partial class FireBounceBasic : MeleeAttackState {
    FireBounce 
      currentFB;
    
    #region State Functions
    public FireBounceBasic(FSM parentFSM, Player parentEntity)
      : base(staticID, parentFSM, parentEntity) {
      isBasic = true;
      isProjectileSkill = true;
      setParent = false;
      destroyAttackObjectOnExit = false;
      
      maxComboCount = 3;
      animStartTime = 0.1f;
      animExecTime = 0.25f;
      
      baseCancelThreshold  = 0.4f;
      finalCancelThreshold = 0.6f;
      
      baseRunThreshold  = 0.7f;
      finalRunThreshold = 0.8f;
      
      baseExitThreshold  = 1f;
      finalExitThreshold = 1f;
      
      finalAttackScale = 1.25f;
      flipObjectForBackhand = false;
      
      attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 0.125f, 10, VarStatModType.OverrideWithMods);
      finalAttackMoveSpeedMod = attackMoveSpeedMod;
    }
    
    public override void ExecuteAttack() {
      parent.movement.EndMovement();
      
      HandleComboCount(comboCounter);
      HandleSelfTransition(comboCounter);
      AnnounceSkillExecuteEvent();
      
      CreateFireBounce();
    }
    #endregion
  }
}
