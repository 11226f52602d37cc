/*
 * Breathes one dragon blast along the aim, or two side by side when empowered, and holds the pose
 * until the blast finishes. ExecuteSkill runs repeatedly: its first call spawns the blasts and
 * starts blastStopwatch. Later calls keep the execute animation playing until that stopwatch
 * stops, then finish through base.ExecuteSkill. OnEnter arms cancelStopwatch, and once it has
 * stopped a dash can cut the skill short. OnExit resets blasts not yet queued if the skill ends
 * before executing.
 */
using UnityEngine;

public partial class Player : Entity {
    public class UseDragonBreath : SkillState {
        public static string staticID = "UseDragonBreath";

        /// <summary>
        /// blastStopwatch sets how long the blast pose holds (0.5 s); cancelStopwatch sets the
        /// window after entry in which dash-cancel is not checked (0.2 s).
        /// </summary>
        ChaosQuickStopwatch blastStopwatch = new ChaosQuickStopwatch(0.5f);
        ChaosQuickStopwatch cancelStopwatch = new ChaosQuickStopwatch(0.2f);

        DragonBreath dbLeft;
        DragonBreath dbRight;
        Vector2 atkPosition;
        Vector2 perpendVec;
        DragonBreath currentDB;
        bool blastCreated;

        public UseDragonBreath(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            SetAnimTimes(0, 0.2f, 0.1f, 0.5f, 0.65f, 1.0f);
        }

        public override string OnEnterAnimStr {
            get { return parent.PBAoEAnimStr; }
        }

        public override void OnEnter() {
            base.OnEnter();
            blastCreated = false;
            cancelStopwatch.IsRunning = true;
        }

        public override void ExecuteSkill() {
            if(blastCreated == false) {
                blastCreated = true;
                blastStopwatch.IsRunning = true;
                atkPosition = (Vector2)parent.attackOriginTrans.position + inputVector * 1.375f;
                if(IsEmpowered) {
                    // Empowered blasts sit 1.25 to each side of the point 1.375 ahead of the
                    // attack origin.
                    perpendVec = Globals.GetPerpendicular(inputVector) * 1.25f;
                    dbLeft = CreateDragonBreath(atkPosition + perpendVec);
                    dbRight = CreateDragonBreath(atkPosition - perpendVec);
                }
                else {
                    dbLeft = CreateDragonBreath(atkPosition);
                }
                CameraController.ShakeCamera(0.2f);
            }

            if(cancelStopwatch.IsRunning == false) {
                // Returning skips both the animation and base.ExecuteSkill for this call.
                if(CancelToDash()) { return; }
            }

            if(blastStopwatch.IsRunning) {
                parent.anim.PlayDirectional(OnEnterAnimStr, -1, animExecTime);
            }
            else {
                base.ExecuteSkill();
                CameraController.ShakeCamera(0.25f);
            }
        }

        public override void OnExit() {
            base.OnExit();
            if(skillExecuted == false) {
                if(dbLeft != null && dbLeft.blastQueued == false) {
                    dbLeft.Reset();
                    dbLeft = null;
                }
                if(dbRight != null && dbRight.blastQueued == false) {
                    dbRight.Reset();
                    dbRight = null;
                }
            }
        }

        private DragonBreath CreateDragonBreath(Vector2 givenPosition) {
            currentDB = this.ChaosInst<DragonBreath>(DragonBreath.Prefab, givenPosition, Globals.GetRotationQuaternion(inputVector));
            currentDB.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentDB.attack.knockbackOverwriteVector = inputVector;
            currentDB.attackVector = inputVector;
            currentDB.facingDirection = parent.facingDirection;
            return currentDB;
        }
    }
}
