/*
 * Changes the IceDaggerBasic melee combo only when empowered. ExecuteAttack then spawns two
 * daggers beside each other, offset perpendicular to the aim, instead of one object. On the final
 * hit, each dagger present also fires a fast projectile from a slightly wider offset and shakes
 * the camera. On exit, the daggers are moved to the player's parent and keep their last rotation
 * and scale. Unempowered hits run the base melee behavior unchanged.
 */
using UnityEngine;
using UnityEngine.UI;
using Chaos.AnimatorExtensions;

public partial class Player
{
  #region Ice Decoy Skills

  #region IceDagger Basic Left Click
  public partial class IceDaggerBasic : MeleeAttackState
  {
    // ░▒▓ | Static ID | ▓▒░ \\
    public static string staticID = "IceDaggerBasic";

    // ░▒▓ | Overrides | ▓▒░ \\
    public override void HandleComboCount(int attackCount)
    {
      // The base call first fills calcComboCounter and scaleValue, which the final-hit check below
      // relies on.
      base.HandleComboCount(attackCount);

      // Projectile offsets use 0.375 along the perpendicular, while the daggers sit at 0.35.
      if (IsEmpowered && calcComboCounter == 0)
      {
        atkTransPos = parent.attackOriginTrans.position;
        perpendVec = Globals.GetPerpendicular(inputVector) * 0.375f;
        
        if (leftAtkObj != null)
        {
          // Daggers that launch a projectile do not play their break animation.
          leftAtkObj.playBreakAnim = false;
          CreateProjectile(perpendVec);
        }
        
        if (rightAtkObj != null)
        {
          rightAtkObj.playBreakAnim = false;
          CreateProjectile(-perpendVec);
        }

        CameraController.ShakeCamera(0.1f);
      }
    }

    public override void ExecuteAttack()
    {
      if (IsEmpowered)
      {
        atkTransPos = parent.attackOriginTrans.position; 
        perpendVec = Globals.GetPerpendicular(inputVector) * 0.35f;

        // Unlike the base path, x is mirrored whenever the player faces left, since both daggers
        // are always parented to attackOriginTrans.
        rotationVector = inputVector;

        if (!parent.isFacingRight)
        {
          rotationVector.x *= -1;
        }

        roteVec = Globals.GetRotationVector(rotationVector);

        leftAtkObj = CreateAttackObject(atkTransPos + perpendVec);
        rightAtkObj = CreateAttackObject(atkTransPos - perpendVec);

        // Runs after both daggers exist. currentAttackObject is then the right dagger, so per-hit
        // object animations play on that one.
        HandleComboCount(comboCounter);
        HandleSelfTransition(comboCounter);

        AnnounceSkillExecuteEvent();
      }
      else
      {
        base.ExecuteAttack();
      }
    }

    public override void OnExit()
    {
      base.OnExit();

      if (!IsEmpowered) { return; }

      // Detached daggers take their rotation from the unmirrored inputVector, and their x scale is
      // mirrored when facing left.
      roteVec = Globals.GetRotationVector(inputVector);
      
      if (!parent.isFacingRight)
      {
        calcScaleVector.x *= -1;
      }

      ReleaseAttackObject(leftAtkObj);
      ReleaseAttackObject(rightAtkObj);
    }

    // ░▒▓ | Projectile Mehtods | ▓▒░ \\
    private IceDagger CreateAttackObject(Vector2 givenPosition)
    {
      // Also updates currentAttackObject, so the object created last stays current. The as cast
      // yields null if the prefab's object is not an IceDagger.
      currentAttackObject = Globals.ChaosInst<MeleeAttackObject>(attackPrefab, parent.attackOriginTrans, givenPosition);
      currentAttackObject.attack.SetAttackInfo(parent.skillCategory, skillID, currentLevel);
      currentAttackObject.attack.knockbackOverwriteVector = inputVector;
      currentAttackObject.attackVec = inputVector;
      currentAttackObject.transform.localEulerAngles = roteVec;
      currentAttackObject.transform.localScale = calcScaleVector * scaleValue;

      return currentAttackObject as IceDagger;
    }

    private void ReleaseAttackObject(IceDagger givenDagger)
    {
      // Skips daggers that were never created or no longer exist.
      if (givenDagger == null) { return; }

      givenDagger.transform.SetParent(parent.transform.parent);
      givenDagger.transform.localEulerAngles = roteVec;
      givenDagger.transform.localScale = scaleValue * calcScaleVector;
    }

    private void CreateProjectile(Vector2 givenOffset)
    {
      currentProjectile = this.ChaosInst<Projectile>(IceDaggerProjectile.Prefab, atkTransPos + givenOffset, Globals.GetRotationQuaternion(inputVector));
      currentProjectile.parentObject = parent.gameObject;
      currentProjectile.parentEntity = parent;
      currentProjectile.moveVector = inputVector;
      currentProjectile.attackBox.SetAttackInfo(parent.skillCategory, projectileSkillID, currentLevel);
      currentProjectile.attackBox.knockbackOverwriteVector = inputVector;
      // The projectile flies at 48 for 0.25, continues through hits, is scaled up 1.5 times and
      // ignores reflection.
      currentProjectile.moveSpeed = 48;
      currentProjectile.flyTime = 0.25f;
      currentProjectile.disableOnHit = false;
      currentProjectile.transform.localScale *= 1.5f;
      currentProjectile.ignoreReflect = true;
    }
  }
  #endregion
  
  #endregion
}
