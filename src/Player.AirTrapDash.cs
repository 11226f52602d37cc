using UnityEngine;

public partial class Player : Entity {
    /// <summary>
    /// Air dash that leaves an air slide trap where the dash starts, aimed along the dash; the trap
    /// primes and then blasts what walks into it. Only a charged dash sets a trap.
    /// </summary>
    public class AirTrapDash : BaseDashState {
        public static string staticID = "AirTrapDash";
        private AirSlideTrap currentTrap;

        public AirTrapDash(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer) {
            InitChargeSkillSettings(1, 0f, skillData, this);
        }

        public override void OnEnter() {
            base.OnEnter();

            if (cooldownReady) {
                currentTrap = this.ChaosInst<AirSlideTrap>(AirSlideTrap.Prefab, (Vector2)parent.transform.position);
                currentTrap.Initialize(parent.skillCategory, skillID, inputVector, IsEmpowered, parent);
            }
        }
    }
}
