/*
 * Spawns a CircleBurner at the player's position with a ground-slam animation, hitting at attack
 * level 2 when empowered and 1 otherwise.
 */
using UnityEngine;
public partial class Player : Entity
{
    public class UseCircleBurner : SkillState
    {
        public static string staticID = "UseCircleBurner";

        private CircleBurner currentCB;

        public UseCircleBurner(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            applyStopElementStatus = true;
            // The cooldown waits for execution instead of entry; ExecuteSkill starts it right
            // after the burner spawns.
            startCooldownOnEnter = false;
            useSmartCD = true;
            SetAnimTimes(0.1f, 0.2f, 0.3f, 0.35f, 0.7f, 1f);
        }

        public override string OnEnterAnimStr {
            get { return parent.GSlamAnimStr; }
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            currentCB = this.ChaosInst<CircleBurner>(CircleBurner.Prefab, parent.transform.position);
            currentCB.attack.SetAttackInfo(parent.skillCategory, skillID, IsEmpowered ? 2 : 1);
            currentCB.isEmpowered = IsEmpowered;
            CameraController.ShakeCamera(0.5f);
            StartCooldownTimer();
        }
    }
}
