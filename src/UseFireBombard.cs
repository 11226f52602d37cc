/*
 * Ground-slam skill that hurls a volley of ThrownFireballs forward. The first ExecuteSkill call
 * starts an interval stopwatch with 0.1 s intervals and atkCountdown (5) passed as its count, and
 * fixes the side spread and throw rotation. On each Ready interval it bursts flame one unit ahead
 * of the player and throws a fireball that lands one unit further than the last. The first throw
 * also announces execution and marks the floor. Done marks the floor again and sets skillExecuted.
 */
using UnityEngine;
using System;
using Chaos;

public partial class Player {
   public class UseFireBombard : Player.SkillState {
      public UseFireBombard(FSM parentFSM, Player parentEntity) : 
         base(staticID, parentFSM, parentEntity) {
         SetAnimTimes(0.15f, 0.2f, 0.3f, odPauseValue, 0.85f, 1f);
      }

      public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
         base.SetEmpowered(givenStatus, givenMod);
         // Empowered throws use skillLvThree, others skillLvTwo; the field initializer covers any
         // throw before this runs.
         atkLv = IsEmpowered ? skillLvThree : skillLvTwo;
      }

      public static string staticID = "UseFireBombard";

      public override string OnEnterAnimStr => parent.GSlamAnimStr;

      ThrownFireball currentFB;
      int atkLv = skillLvTwo;
      int atkCountdown = 5;

      string animStr;
      bool playAnim;


      int atkStopwatchID;
      bool atkStarted, firstAtk, posArc;

      float spawnRange = 3f;
      Vector2 spawnPosition, perpendVec, landOffset;
      Vector3 roteVector;

      static Vector2 spawnOffset = Vector2.up * 0.25f;

      public override void OnEnter() {
         base.OnEnter();
         firstAtk = true;
         atkStarted = false;

         animStr = parent.GSlamAnimStr;
         playAnim = false;
         spawnRange = 3f;
         atkCountdown = 5;
      }

      public override void ExecuteSkill() {
         if(!atkStarted) {
            atkStarted = true;
            atkStopwatchID = ChaosStopwatch.Begin(0f, true, 0.1f, atkCountdown);
            // odPauseValue scales the sideways spread of the landing points.
            perpendVec = inputVector.GetPerpendicular() * odPauseValue;

            roteVector = inputVector;
            // Mirroring a downward aim and adding Vector3.up keeps the throw rotation tilted
            // upward. For example, aim (0,-1) becomes (0,1), then (0,2), which normalizes to
            // (0,1).
            if(roteVector.y < 0f) {roteVector.y = -roteVector.y;}
            roteVector = Globals.GetRotationVector((roteVector + Vector3.up).normalized);
         }

         switch(ChaosStopwatch.CheckInterval(atkStopwatchID, true)) {
            case StopwatchState.Running: break;
            case StopwatchState.Ready:
               atkCountdown--;
               spawnPosition = parent.transform.position + (Vector3)inputVector;

               if(firstAtk) {
                  firstAtk = false;
                  AnnounceSkillExecuteEvent();
                  CameraController.ShakeCamera(1f);
                  PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, spawnPosition, ParticleEffectOverrides.StartLifeTimeTwo);
                  PoolManager.GetPoolItem<ParticleEffect>("BurnMarkMedEmitter").Emit(1, spawnPosition, ParticleEffectOverrides.StartLifeTimeTwo);
                  landOffset = Vector2.zero;
               } else if(atkCountdown > 0) {
                  landOffset = perpendVec * (posArc ? -UnityEngine.Random.value : UnityEngine.Random.value);
               } else {
                  landOffset = Vector2.zero;
               }

               CreateThrownFireball(spawnPosition, spawnPosition + inputVector * spawnRange + landOffset);
               posArc = !posArc;
               spawnRange += 1f;
               break;
            case StopwatchState.Done:
               skillExecuted = true;
               PoolManager.GetPoolItem<FloorCrackEmitter>().Emit(1, spawnPosition, ParticleEffectOverrides.StartLifeTimeTwo);
               PoolManager.GetPoolItem<ParticleEffect>("BurnMarkMedEmitter").Emit(1, spawnPosition, ParticleEffectOverrides.StartLifeTimeTwo);
               break;
         }

         // Once the slam animation passes 0.6 it is replayed from 0.6 on each call, holding the
         // pose through the volley.
         if(playAnim) {parent.anim.PlayDirectional(animStr, normalizedTime: 0.6f);}
         else {playAnim = parent.anim.AnimPlayed(0.6f);}

         // The dash-cancel check runs only between the first throw and completion.
         if(!firstAtk && !skillExecuted) {CancelToDash(true);}
      }

      private void CreateThrownFireball(Vector2 givenPosition, Vector2 givenLocation) {
         // Each throw also emits a level-one flame burst and a small explosion near the spawn
         // point.
         FlameBurst.CreateBurst(givenPosition, parent.skillCategory, skillID, skillLvOne).attack.knockbackOverwriteVector = inputVector;
         FireExplosion.SpawnExplosion(givenPosition + UnityEngine.Random.insideUnitCircle * 0.35f, odPauseValue);
         currentFB = this.ChaosInst<ThrownFireball>(ThrownFireball.Prefab, givenPosition + spawnOffset);
         currentFB.spriteStartPosition = Vector2.up;
         // Height and flight time scale with range. Range 3 gives height 1.5 and time 0.1875;
         // range 7 gives 3.5 and 0.4375.
         currentFB.throwHeight = spawnRange * 0.5f;
         currentFB.baseFlightTime = spawnRange * 0.0625f;
         currentFB.useCastCircle = false;
         currentFB.targetPosition = givenLocation;
         currentFB.Initialize(parent.skillCategory, skillID, atkLv, roteVector);
         currentFB.atkRadius = 1.75f;
         currentFB.atkDuration = 0.25f;
         currentFB.atkVector = inputVector;
      }
   }
}
