/*
 * Performs a point-blank area melee skill with two charges that can chain into itself. Entry
 * executes the skill, spawns an aqua vortex, shakes the camera and turns off enemy floor
 * collisions. Exit turns those collisions back on.
 */
using UnityEngine;

public partial class Player : Entity {
  public class CircleStrikeState : SkillState {
    public static string staticID = "CircleStrike";
    
    #region State Functions
    public CircleStrikeState(FSM parentFSM, Player parentEntity) 
      : base(staticID, parentFSM, parentEntity) {
      
      isMeleeSkill = true;
      applyStopElementStatus = true;
      allowSelfTransition = true;
      allowRepeating = true;
      
      SetAnimTimes(newStart: 0.15f, newHold: 0.2f, newExecute: 0.3f, newCancel: 0.6f);
      
      InitChargeSkillSettings(maxCharges: 2, 
        delayBetweenCharges: 0f, 
        statData: skillData, 
        skillState: this);
    }
    
    public override string OnEnterAnimStr {
      get {
        return parent.PBAoEAnimStr;
      }
    }

    public override void OnEnter() {
      base.OnEnter();
      
      ExecuteSkill();
      CreateAquaVortex();
      
      CameraController.ShakeCamera(0.25f);
      parent.ToggleEnemyFloorCollisions(false);
    }
    
    public override void OnExit() {
      base.OnExit();
      parent.ToggleEnemyFloorCollisions(true);
    }
    #endregion
    
    void CreateAquaVortex() {
      var av = this.ChaosInst<AquaVortex>(AquaVortex.Prefab);
      // The vortex attack uses level 1 whatever the skill level, and empowerment is passed to the
      // vortex separately.
      av.attack.SetAttackInfo(parent.skillCategory, skillID, 1, false);
      av.isEmpowered = IsEmpowered;
    }
  }
}
