/*
 * A dash that, when the cooldown is ready, applies the stop element and spawns one attack aimed
 * along the input. If empowered, it spawns a level 2 wind slam 1.5 units ahead. Otherwise it
 * spawns a level 1 air channel half a unit behind. Both push targets along the input direction.
 */
using UnityEngine;

public partial class Player : Entity {
  public class DashState : BaseDashState {
    public static string staticID = "Dash";
    
    #region State Functions
    public DashState(FSM fsm, Player player) 
      : base(staticID, fsm, player) {
      isMeleeSkill = true;
      
      InitChargeSkillSettings(maxCharges: 1, 
        delayBetweenCharges: 0f, 
        statData: skillData, 
        skillState: this);
    }
    
    public override void OnEnter() {
      base.OnEnter();
      
      if (cooldownReady) {
        ApplyStopElement();
        if (IsEmpowered) {
          WindSlam slam = this.ChaosInst<WindSlam>(WindSlam.Prefab, 
            (Vector2)parent.attackOriginTrans.position + inputVector * 1.5f, inputVector.GetRotationQuaternion());
          slam.attack.SetAttackInfo(parent.skillCategory, skillID, 2);
          slam.attack.knockbackOverwriteVector = inputVector;
          // The slam is mirrored horizontally when dashing left, meaning negative x.
          if (inputVector.x < 0f) {
            slam.transform.localScale = new Vector3(-1f, 1f, 1f);
          }
        }
        else {
          AirChannel ac = this.ChaosInst<AirChannel>(AirChannel.Prefab, 
            (Vector2)parent.attackOriginTrans.position - inputVector * 0.5f, inputVector.GetRotationQuaternion());
          ac.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
          ac.attack.knockbackOverwriteVector = inputVector;
          ac.targetVector = inputVector;
          ac.useShockwaveEffect = true;
        }
      }
    }
    #endregion
  }
}
