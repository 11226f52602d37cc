/*
 * Charge-throw state for an ExplodingBoulder. The base charge state builds the held boulder
 * through CreateHoldProjectile, which seeds it with the charge range. Each AddProjectileCharge
 * adds one charge, and ExecuteSkill releases the boulder and shakes the camera.
 */
using UnityEngine;
using Chaos;

public partial class Player {
   public class UseExplodingBoulder : Player.ProjectileChargeAttackState {
      public UseExplodingBoulder(FSM parentFSM, Player parentEntity) : 
         base(staticID, parentFSM, parentEntity) {
         SetAnimTimes(0f, 0.2f, 0.25f, 0.8f, 0.9f);
         projectilePrefab = ExplodingBoulder.Prefab;
         fireAudioID = "StandardThrow";
         holdRange = 1f;
         minCharge = 5;
         maxCharge = 10;
         chargeTime = 0.2f;
      }

      public static string staticID = "UseExplodingBoulder";

      ExplodingBoulder currentEB;

      public override void ExecuteSkill() {
         base.ExecuteSkill();

         if(currentEB != null) {
            currentEB.released = true;
            CameraController.ShakeCamera();
         }
      }

      public override Projectile CreateHoldProjectile() {
         // The cast relies on the base creating the projectile from ExplodingBoulder.Prefab. The
         // boulder starts at 5 charge and is capped at 10.
         currentEB = (ExplodingBoulder)base.CreateHoldProjectile();
         currentEB.currentCharge = minCharge;
         currentEB.maxCharge = maxCharge;

         return currentEB;
      }

      public override void AddProjectileCharge() {
         // Charges added before a boulder exists are dropped.
         if(currentEB != null) {currentEB.currentCharge++;}
      }
   }
}
