/*
 * Beam skill that sweeps FireBeam hitboxes around the player, with one coroutine driving each arc.
 * OnEnter picks the level, thickness, range, arc time and sweep width from three tiers: ultimate,
 * empowered and normal. A normal cast fires two arcs toward opposite sides at once and starts a
 * hold stopwatch. The ultimate fires one arc on entry and another on each interval of a repeating
 * stopwatch; when no intervals remain it fires a thicker level-four pair, then starts the hold.
 * Each arc ends its beam when its time runs out or when beamStopped is set.
 */
using UnityEngine;
using UnityEngine.Rendering;
using System.Collections;
using Chaos;

public partial class Player {
   public class UseFireBeam : Player.SkillState {
      public UseFireBeam(FSM parentFSM, Player parentEntity) : 
         base(staticID, parentFSM, parentEntity) {
         hasSignatureVariant = true;

         SetAnimTimes(0.1f, 0.2f, 0.25f, 0.55f, odPauseValue, 1f);
      }

      public static string staticID = "UseFireBeam";

      public override string OnEnterAnimStr => isUltimate ? parent.ForehandAnimStr : parent.PBAoEAnimStr;

      FireBeam currentFB;
      Vector2 perpendVec, calcVec;

      bool beamFired, beamStopped;
      /// <summary>
      /// Every branch of OnEnter overwrites all three values, so these initial values only hold
      /// before the first entry.
      /// </summary>
      float beamThickness = 0.75f, beamRange = 7.5f, beamArcTime = 1f;
      int delayStopwatchID, ultStopwatchID;
      bool ultStarted;

      public override void OnEnter() {
         base.OnEnter();
         // The later branches scale this vector: 0.25 for normal and 0.5 for empowered, while the
         // ultimate leaves it unscaled. The scale sets how far sideways each arc sweeps.
         perpendVec = inputVector.GetPerpendicular();
         beamFired = beamStopped = false;

         if(isUltimate) {
            SetSkillLevel(skillLvThree);
            // The ultimate starts its animation at animExecTime. Other casts reset the start to
            // 0.1 because the field persists between entries.
            animStartTime = animExecTime;
            beamThickness = odPauseValue;
            beamRange = 16f;
            beamArcTime = 1.125f;
            ultStarted = false;
         } else {
            animStartTime = 0.1f;

            if(IsEmpowered) {
               SetSkillLevel(skillLvTwo);
               beamThickness = 1f;
               beamRange = 10f;
               perpendVec *= 0.5f;
               beamArcTime = odPauseValue;
            } else {
               SetSkillLevel(skillLvOne);
               beamThickness = odPauseValue;
               beamRange = 8f;
               perpendVec *= 0.25f;
               beamArcTime = 0.625f;
            }
         }

         CameraController.ShakeCamera();
      }

      public override void ExecuteSkill() {
         // After firing, the state waits on the hold stopwatch. Until it completes, the PBAoE
         // animation is replayed from 0.3 whenever it passes 0.45. When it completes,
         // base.ExecuteSkill runs and beamStopped cuts off any arcs still sweeping.
         if(beamFired) {
            if(ChaosStopwatch.Check(delayStopwatchID)) {
               base.ExecuteSkill();
               beamStopped = true;
            } else if(parent.anim.AnimPlayed(0.45f)) {
               parent.anim.PlayDirectional(parent.PBAoEAnimStr, normalizedTime: 0.3f);
            }
         } else {
            if(isUltimate) {
               if(!ultStarted) {
                  ultStarted = true;
                  // The return skips the CancelToDash call on the ultimate's first frame.
                  ultStopwatchID = ChaosStopwatch.Begin(0.15f, true, 0.15f, 6);
                  CreateBeamArc(parent.forehandAnimPlayed);
                  return;
               } else {
                  switch(ChaosStopwatch.CheckInterval(ultStopwatchID, true)) {
                     case StopwatchState.Running: break;
                     case StopwatchState.Ready:
                        // On the last interval both final arcs use cubic easing and sweep from
                        // inputVector toward opposite perpendicular sides: slow at first, then
                        // fast.
                        if(ChaosStopwatch.GetRemainingIntervals(ultStopwatchID) == 0) {
                           parent.anim.PlayDirectional(parent.PBAoEAnimStr, normalizedTime: 0.25f);
                           beamThickness = 1.5f;
                           beamArcTime = 1f;
                           SetSkillLevel(skillLvFour);
                           parent.StartCoroutine(FireBeamArc(inputVector, perpendVec, true));
                           parent.StartCoroutine(FireBeamArc(inputVector, -perpendVec, true));
                        } else {
                           parent.anim.PlayDirectional(parent.NextHandAnimStr, normalizedTime: 0.25f);
                           CreateBeamArc(parent.forehandAnimPlayed);
                        }

                        break;
                     case StopwatchState.Done:
                        beamFired = true;
                        // The hold lasts beamArcTime scaled by odPauseValue, but never less than
                        // beamArcTime, so ending the state cannot cut the sweeps off early.
                        delayStopwatchID = ChaosStopwatch.Begin(Mathf.Max(beamArcTime, beamArcTime * odPauseValue));
                        break;
                  }
               }
            } else {
               beamFired = true;
               delayStopwatchID = ChaosStopwatch.Begin(Mathf.Max(beamArcTime, beamArcTime * odPauseValue));
               CreateBeamArc(true);
               CreateBeamArc(false);
            }
         }

         CancelToDash(false);
      }

      public override void OnExit() {
         base.OnExit();
         // Setting beamStopped makes every running arc leave its loop and stop its beam on its
         // next frame.
         beamStopped = true;
      }

      FireBeam CreateFireBeam(Vector2 givenPosition, Vector2 givenVector) {
         // The beam spawns half a unit along its direction, faces that direction, and gets 12 hits
         // at 0.1 s intervals plus the current tier's thickness and range.
         currentFB = this.ChaosInst<FireBeam>(FireBeam.Prefab, givenPosition + givenVector * 0.5f, Globals.GetRotationQuaternion(givenVector));
         currentFB.attack.SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);
         currentFB.attack.knockbackOverwriteVector = givenVector;
         currentFB.hitCount = 12;
         currentFB.hitInterval = 0.1f;
         currentFB.beamThickness = beamThickness;
         currentFB.maxRange = beamRange;

         return currentFB;
      }

      void CreateBeamArc(bool givenStatus) {
         // Example: with inputVector (1,0) and perpendVec taken as (0,0.25), true gives a start of
         // (1,-0.125) normalized and an end of (0,0.25). The beam sweeps from just below forward
         // across to the other side.
         calcVec = givenStatus ? perpendVec : -perpendVec;
         parent.StartCoroutine(FireBeamArc((inputVector - calcVec * 0.5f).normalized, calcVec, false));
      }

      IEnumerator FireBeamArc(Vector2 givenStart, Vector2 givenEnd, bool usePower = false) {
         Vector2 tempPosition = parent.attackOriginTrans.position;
         FireBeam tempBeam = CreateFireBeam(tempPosition + givenStart, givenStart);
         int arcStopwatchID = ChaosStopwatch.Begin(beamArcTime);
         float lerpValue = 0f;

         // The origin is re-read each frame so the beam follows the player. lerpValue is the
         // stopwatch's elapsed fraction, cubed when usePower is set (half time gives 0.125). The
         // interpolated vector is not renormalized, so the beam's distance from the origin follows
         // its length.
         while(!beamStopped && tempBeam != null && lerpValue < 1f) {
            tempPosition = parent.attackOriginTrans.position;
            lerpValue = ChaosStopwatch.GetTimePercentage(arcStopwatchID);
            if(usePower) {lerpValue = Mathf.Pow(lerpValue, 3f);}

            Vector2 lerpVector = Vector2.Lerp(givenStart, givenEnd, lerpValue);
            tempBeam.transform.position = tempPosition + lerpVector;
            tempBeam.transform.localEulerAngles = Globals.GetRotationVector(lerpVector);
            yield return null;
         }

         // A beam destroyed mid-sweep is skipped here.
         if(tempBeam != null) {tempBeam.StopBeam();}
         yield break;
      }
   }
}
