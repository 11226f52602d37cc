/*
 * Fires one FlakFieldProjectile along inputVector from the attack origin. The cast also emits a
 * fire burst, puts smoke one unit ahead, plays a cast sound and shakes the camera.
 */
using UnityEngine;

public partial class Player {
   public class UseFlakField : Player.ProjectileAttackState {
      public UseFlakField(FSM parentFSM, Player parentEntity) : 
         base(staticID, parentFSM, parentEntity) {
         isProjectileSkill = true;
         SetAnimTimes(0.2f, 0.2f, 0.3f, 0.55f, odPauseValue);
      }

      public static string staticID = "UseFlakField";

      FlakFieldProjectile curFlak;

      public override void ExecuteSkill() {
         base.ExecuteSkill();
         Vector2 tempPos = parent.attackOriginTrans.position;
         CreateProj(tempPos, inputVector);

         PoolManager.GetPoolItem<FireBurst>().EmitSingle(3, tempPos, localEulerAngles: Globals.GetRotationVector(inputVector));
         PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(4, tempPos + inputVector);

         SoundManager.PlayWithDistAndSPR("FireballCast", tempPos);
         CameraController.ShakeCamera();
      }

      public void CreateProj(Vector2 givenPos, Vector2 givenVec) {
         // The projectile spawns half a unit along givenVec, faces it, and takes the empowered
         // flag before FireProjectile launches it.
         curFlak = (FlakFieldProjectile)CreateProjectile(FlakFieldProjectile.Prefab, givenPos + givenVec * 0.5f, Globals.GetRotationQuaternion(givenVec));
         curFlak.isEmpowered = IsEmpowered;
         FireProjectile(curFlak, givenVec);
      }
   }
}
