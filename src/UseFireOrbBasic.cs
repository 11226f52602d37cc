/*
 * Three-hit basic attack that launches FlameReturner projectiles instead of a melee hitbox. Each
 * ExecuteAttack first advances the combo and handles self-transition. On a normal hit it spawns
 * one returner whose arc side follows forehandAnimPlayed. On the final hit it spawns two
 * returners, offset to either side, with opposite arcs and ignoreArc set. Every cast also emits a
 * fire burst toward inputVector.
 */
using UnityEngine;
using Chaos;

public partial class Player {
   public class UseFireOrbBasic : Player.MeleeAttackState {
      public UseFireOrbBasic(FSM parentFSM, Player parentEntity) : 
         base(staticID, parentFSM, parentEntity) {
         isBasic = true;
         isProjectileSkill = true;
         setParent = false;
         destroyAttackObjectOnExit = false;
         maxComboCount = 3;
         animStartTime = 0.15f;
         animExecTime = 0.25f;
         baseCancelThreshold = 0.45f;
         finalCancelThreshold = 0.6f;
         baseRunThreshold = odPauseValue;
         finalRunThreshold = 0.85f;
         baseExitThreshold = finalExitThreshold = 1f;
         alwaysStartForehand = true;
         attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 0.1f, 10, VarStatModType.OverrideWithMods, false);
         finalAttackMoveSpeedMod = attackMoveSpeedMod;

         autoHoldStat.BaseValue = true;
      }

      public static string staticID = "UseFireOrbBasic";

      FlameReturner currentFR;
      Vector2 spawnPos;
      Vector2 perpendVec;
      bool posArc;

      public override void PlayAnimation(int attackCount) {
         // With no hits remaining the PBAoE animation replaces the combo animation. Otherwise the
         // base is given comboCounter, not the passed attackCount.
         if(HitsRemaining == 0) {
            parent.anim.PlayDirectional(parent.PBAoEAnimStr);
         } else {
            base.PlayAnimation(comboCounter);
         }
      }

      public override void ExecuteAttack() {
         HandleComboCount(comboCounter);
         HandleSelfTransition(comboCounter);
         AnnounceSkillExecuteEvent();

         spawnPos = parent.attackOriginTrans.position;
         posArc = parent.forehandAnimPlayed;

         // With maxComboCount 3, the final pair fires at counter 3, or also at counter 2 when
         // repeatFinalHit is set.
         if(comboCounter == maxComboCount || (repeatFinalHit && comboCounter == (maxComboCount - 1))) {
            perpendVec = inputVector.GetPerpendicular() * 0.25f;

            // The two returners sit a quarter of the perpendicular apart on each side and are
            // given opposite arc flags.
            CreateFlameReturner(spawnPos + perpendVec, posArc, true);
            CreateFlameReturner(spawnPos - perpendVec, !posArc, true);
            CameraController.ShakeCamera(0.2f);
         } else {
            CreateFlameReturner(spawnPos, posArc);
            CameraController.ShakeCamera(0.1f);
         }

         PoolManager.GetPoolItem<FireBurst>().EmitSingle(5, (Vector3)spawnPos, localEulerAngles: Globals.GetRotationVector(inputVector));
      }

      void CreateFlameReturner(Vector2 givenPosition, bool givenArc, bool givenFinal = false) {
         // A returner moves at 24 along inputVector for 0.25 s and lives 2 s. Empowered raises the
         // speed to 32.4 and moveBias from 1.35 to 1.75.
         currentFR = (FlameReturner)Projectile.CreateProjectile(parent, FlameReturner.Prefab, givenPosition);
         currentFR.parentTrans = parent.attackOriginTrans;
         currentFR.attackBox.SetAttackInfo(parent.skillCategory, skillID, skillLvOne);
         currentFR.attackBox.knockbackOverwriteVector = inputVector;
         currentFR.moveVector = inputVector;
         currentFR.moveSpeed = 24f;
         currentFR.flyTime = 0.25f;
         currentFR.lifeTime = 2f;
         currentFR.moveBias = 1.35f;
         currentFR.positiveArc = givenArc;
         currentFR.ignoreArc = givenFinal;
         currentFR.quickArc = true;

         if(IsEmpowered) {
            currentFR.isEmpowered = true;
            currentFR.moveSpeed *= 1.35f;
            currentFR.moveBias = 1.75f;
         }
      }
   }
}
