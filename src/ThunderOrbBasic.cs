/*
 * Basic three-step combo that launches a thunder orb on each swing; empowered orbs ricochet and
 * are not disabled on hit.
 */
using UnityEngine;
using Rewired;

using Chaos;

public partial class Player: Entity {

  public class ThunderOrbBasic : MeleeAttackState {
    public static string staticID = "ThunderOrbBasic";
    bool useEmpowered;

    ThunderOrbProjectile currentTO;


    public ThunderOrbBasic(FSM parentFSM, Player parentEntity): base(staticID, parentFSM, parentEntity) {
      isBasic = true;
      isProjectileSkill = true;

      setParent = false;
      destroyAttackObjectOnExit = false;

      maxComboCount = 3;
      animStartTime = 0.2f;
      animExecTime = 0.3f;
      
      baseCancelThreshold = 0.45f;
      finalCancelThreshold = 0.55f;
      baseRunThreshold = 0.65f;
      finalRunThreshold = 0.7f;
      baseExitThreshold = 1;
      finalExitThreshold = 1;

      alwaysStartForehand = true;
      flipObjectForBackhand = false;

      // Attack movement uses an OverrideWithMods modifier of 0.1, and the final hit reuses the
      // same object.
      attackMoveSpeedMod = new NumVarStatMod(
        atkMoveModStr, 0.1f, 10, VarStatModType.OverrideWithMods);

      finalAttackMoveSpeedMod = attackMoveSpeedMod;
    }

    public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
      base.SetEmpowered(givenStatus, givenMod);
      // Cached so CreateThunderOrb can read empowerment for each orb.
      useEmpowered = IsEmpowered;
    }

    public override void ExecuteAttack() {
      HandleComboCount(comboCounter);
      HandleSelfTransition(comboCounter);

      AnnounceSkillExecuteEvent();
      CreateThunderOrb(parent.attackOriginTrans.position, inputVector);
    }

    void CreateThunderOrb(Vector2 givenPosition, Vector2 givenVector) {
      // The orb spawns a quarter of givenVector ahead. Its move and knockback directions come from
      // inputVector, which the only caller also passes as givenVector.
      currentTO = (ThunderOrbProjectile)Projectile.CreateProjectile(parent, 
                    ThunderOrbProjectile.Prefab, givenPosition + givenVector * .25f);

      currentTO.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1);
      currentTO.attackBox.knockbackOverwriteVector = inputVector;

      currentTO.moveVector = inputVector;
      currentTO.UpdateCalculatedDamage();
      // burstLevel follows the combo step, wrapping at 6; for example, comboCounter 2 gives 3.
      currentTO.burstLevel = (comboCounter + 1) % 6;

      if (useEmpowered) {
        currentTO.ricochet = true;
        currentTO.disableOnHit = false;
      }
    }
  }
}
