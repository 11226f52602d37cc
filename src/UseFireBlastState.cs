/*
 * Fire blast skill whose cooldown is not started on enter. A normal cast fires one directional
 * Blast and starts the cooldown at once. The ultimate fires a CircleBlast, starts a 1.05 s
 * stopwatch shown on the cast bar, and starts a looping sound. Until that stopwatch finishes, each
 * ConcludeSkill call keeps the blast at the attack origin, holds the animation and re-aims it to
 * the current input. OnExit ends the cast bar, the blast's attacks and the loop.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Chaos;

public partial class Player {
   public class UseFireBlastState : Player.SkillState {
      public UseFireBlastState(FSM parentFSM, Player parentEntity) : 
         base(staticID, parentFSM, parentEntity) {
         hasSignatureVariant = true;
         isMeleeSkill = true;
         startCooldownOnEnter = false;
         useSmartCD = true;

         SetAnimTimes(0.1f, 0.6f, 0.2f, 0.8f, 0.9f);
      }

      public static string staticID = "UseFireBlast";

      public override string OnEnterAnimStr => parent.PBAoEAnimStr;

      FireBlast currentFB;
      int ultStopwatchID;
      AudioSource odLoopAudio;

      public override void ExecuteSkill() {
         base.ExecuteSkill();

         currentFB = this.ChaosInst<FireBlast>(FireBlast.Prefab, givenQuaternion: Globals.GetRotationQuaternion(inputVector));
         // The attack level is 3 for the ultimate, 2 when empowered, otherwise 1.
         currentFB.attack.SetAttackInfo(parent.skillCategory, skillID, isUltimate ? 3 : IsEmpowered ? 2 : 1, isUltimate);
         currentFB.attack.knockbackOverwriteVector = inputVector;

         if(isUltimate) {
            currentFB.CircleBlast();
            ultStopwatchID = ChaosStopwatch.Begin(1.05f);
            parent.hud.castBar.StartCast(ultStopwatchID, false);
            ApplyStopElement();
            PlayAudio();
         } else {
            currentFB.Blast();
            StartCooldownTimer(-1f, true);
         }

         CameraController.ShakeCamera();
      }

      public override void ConcludeSkill() {
         if(isUltimate && !ChaosStopwatch.Check(ultStopwatchID)) {
            // On this early return the cooldown is not started; stopping the loop is left to
            // OnExit.
            if (CancelToDash(false) || currentFB == null) {return;}

            PlayAudio();
            currentFB.transform.position = parent.attackOriginTrans.position;
            inputVector = GetInputVector(true, true, false);
            parent.anim.PlayDirectional(parent.PBAoEAnimStr, normalizedTime: animHoldTime);
            // Zero input keeps the previous aim instead of rotating toward a zero vector.
            if(inputVector == Vector2.zero) {return;}
            currentFB.attack.knockbackOverwriteVector = inputVector;
            currentFB.transform.localEulerAngles = Globals.GetRotationVector(inputVector);
            return;
         }

         // Reached by every normal cast and by the ultimate once its stopwatch is done.
         StartCooldownTimer(-1f, true);
         StopAudio();
         ExitToSkillOrRunOrIdle();
      }

      public override void OnExit() {
         base.OnExit();
         parent.hud.castBar.EndCast();

         if(currentFB != null) {currentFB.EndAllAttacks();}
         StopAudio();
      }

      private void PlayAudio() {
         odLoopAudio = SoundManager.PlayIfNotPlaying("FireBlastODLoop", odLoopAudio, parent.transform, true);
      }

      private void StopAudio() {
         // The end sound plays only while a loop is held. Clearing the field keeps OnExit after
         // ConcludeSkill from playing it twice.
         if(odLoopAudio != null) {
            odLoopAudio.Stop();
            odLoopAudio = null;
            SoundManager.PlayAudioWithDistance("FireBlastODEnd", parent.transform.position);
         }
      }
   }
}
