/*
 * Melee skill that lunges along the aim and whips out a tendril that follows the attack origin.
 * OnEnter starts the move and spawns the tendril at once, so the tendril is out before execution.
 * ExecuteSkill stops the lunge and sprays water drops around the strike point.
 */
using UnityEngine;
public partial class Player : Entity
{
    public class UseCreepingTendril : SkillState
    {
        public static string staticID = "UseCreepingTendril";

        private CreepingTendril currentCT;
        private WaterDropEmitter currentWDEmitter;
        private Vector2 currentPosition;
        private Vector2 perpendVec;
        private Vector2 rotateVec;

        public UseCreepingTendril(FSM parentFSM, Player parentEnt) : base(staticID, parentFSM, parentEnt) {
            isMeleeSkill = true;
            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.6f, 0.8f, 1);
        }

        public override string OnEnterAnimStr {
            get { return parent.BackhandAnimStr; }
        }

        public override void OnEnter() {
            base.OnEnter();

            parent.movement.moveVector = inputVector;
            parent.movement.MoveToMoveVector(32);

            // Spawns 0.25 ahead of the attack origin, the same offset the tendril keeps while
            // following.
            CreateCreepingTendril(parent.attackOriginTrans.position + ((Vector3)inputVector) * 0.25f);
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            parent.movement.EndMovement();
            currentPosition = parent.attackOriginTrans.position;
            perpendVec = Globals.GetPerpendicular(inputVector);
            // One rotation, taken from the reversed aim, is shared by all three emissions.
            rotateVec = Globals.GetRotationVector(-inputVector);


            currentWDEmitter = PoolManager.GetPoolItem<WaterDropEmitter>();
            // One emission lands 1.25 ahead of the attack origin. Then one lands on each side at
            // odPauseValue ahead, shifted one perpendicular step.
            currentWDEmitter.Emit(3, currentPosition + inputVector * 1.25f, null, rotateVec);
            currentWDEmitter.Emit(2, currentPosition + inputVector * odPauseValue + perpendVec, null, rotateVec);
            currentWDEmitter.Emit(2, currentPosition + inputVector * odPauseValue - perpendVec, null, rotateVec);
        }

        private void CreateCreepingTendril(Vector2 givenPosition) {
            currentCT = this.ChaosInst<CreepingTendril>(CreepingTendril.Prefab, givenPosition);
            currentCT.attack.SetAttackInfo(parent.skillCategory, skillID, 1);
            currentCT.followTrans = parent.attackOriginTrans;
            currentCT.followOffset = inputVector * 0.25f;
            currentCT.expandDuration = 0.25f;
            currentCT.maxAtkRange = 2f;
            currentCT.useRotation = false;
            // The rotation direction is random per cast.
            currentCT.rotateClockwise = Globals.RandBool;
            currentCT.isEmpowered = IsEmpowered;
            currentCT.Initialize(inputVector, parent.facingDirection);
            currentCT.initialAttackMode = true;
        }
    }
}
