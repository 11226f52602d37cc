/*
 * Sets up the hits of a melee combo. On the first hit, the spawned attack object is configured as
 * a rail that adds an empowered-aware lightning burst. On the last hit, the camera shakes. Every
 * hit emits a spark one input-vector length from the attack origin.
 */
using UnityEngine;

public partial class Player : Entity {
  public partial class BoltRailBasic : MeleeAttackState {
    public static string staticID = "BoltRailBasic";
    static string burstSkillID = "LightningBurstBasic";

    public override void HandleComboCount(int attackCount) {
      base.HandleComboCount(attackCount);
      
      if (calcComboCounter == 0 && currentAttackObject != null) {
        currentRail = currentAttackObject as BoltRail;
        currentRail.addLightningBurst = true;
        currentRail.category = parent.skillCategory;
        currentRail.burstSkillID = burstSkillID;
        currentRail.isEmpowered = IsEmpowered;
      }
      else if (calcComboCounter == maxComboCount-1) {
        // With a maxComboCount of 3, this matches counter value 2, which is the final hit.
        CameraController.ShakeCamera(1f/5);
      }
      
      PoolManager.GetPoolItem<ParticleEffect>("LightningStart")
        .Emit(1, (Vector2)parent.attackOriginTrans.position + inputVector, null, ((Vector3)inputVector).GetRotationVector());
    }
  }
}
