using UnityEngine;

public partial class Player : Entity {
    /// <summary>
    /// Air basic: the first hits of the combo each send an air spinner orbiting the player, starting
    /// along the aim; the final hit bursts a spinner around the attack origin that hits everything
    /// in its circle once.
    /// </summary>
    public class AirSpinBasic : MeleeAttackState {
        public static string staticID = "AirSpinBasic";
        AirSpinner currentAS;

        public AirSpinBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            SetProjectileBasicCombo(this);
        }

        public override void ExecuteAttack() {
            HandleComboCount(comboCounter);
            HandleSelfTransition(comboCounter);

            AnnounceSkillExecuteEvent();
            CreateAirSpinner(calcComboCounter == 0);
        }

        void CreateAirSpinner(bool isFinal) {
            currentAS = (AirSpinner)Projectile.CreateProjectile(parent, AirSpinner.Prefab,
                (Vector2)parent.attackOriginTrans.position + (isFinal ? Vector2.zero : inputVector * 0.5f));

            currentAS.attackBox.SetAttackInfo(parent.skillCategory, skillID, isFinal ? 2 : 1);
            currentAS.attackBox.knockbackOverwriteVector = inputVector;
            currentAS.isFinal = isFinal;
            currentAS.initVector = inputVector;
            currentAS.parentTrans = parent.transform;
            currentAS.moveVector = inputVector;
            currentAS.UpdateCalculatedDamage();
            // Empowered spinners orbit wider.
            if (IsEmpowered) { currentAS.orbitRange *= 1.5f; }
        }
    }
}
