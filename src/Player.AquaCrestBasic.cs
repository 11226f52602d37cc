using UnityEngine;

public partial class Player : Entity {
    /// <summary>
    /// Water basic: each hit of the combo fires an aqua crest along the aim, which drips water as
    /// it flies; empowered, the final hit fires two more crests fanned to either side.
    /// </summary>
    public class AquaCrestBasic : MeleeAttackState {
        public static string staticID = "AquaCrestBasic";
        AquaCrest currentAC;

        public AquaCrestBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            SetProjectileBasicCombo(this);

            alwaysStartForehand = true;
            flipObjectForBackhand = false;
        }

        public override void ExecuteAttack() {
            HandleComboCount(comboCounter);
            HandleSelfTransition(comboCounter);

            AnnounceSkillExecuteEvent();
            CreateAquaCrest(parent.attackOriginTrans.position, inputVector);
            if (IsEmpowered && calcComboCounter == 0) {
                CreateAquaCrest(parent.attackOriginTrans.position, Globals.GetRotatedCircleVector(12, 1, inputVector));
                CreateAquaCrest(parent.attackOriginTrans.position, Globals.GetRotatedCircleVector(12, -1, inputVector));
            }
        }

        void CreateAquaCrest(Vector2 givenPosition, Vector2 givenVector) {
            currentAC = FireComboProjectile<AquaCrest>(this, AquaCrest.Prefab, givenPosition, givenVector);
        }
    }
}
