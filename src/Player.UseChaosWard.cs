using UnityEngine;

public partial class Player : Entity {
    public class UseChaosWard : WardSkillState {
        public static string staticID = "UseChaosWard";

        public UseChaosWard(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer) { }

        protected override GameObject WardPrefab { get { return ChaosWard.Prefab; } }

        // The chaos ward targets and summons on its own, so it learns its owner and skill first.
        protected override void InitWard(Ward givenWard) {
            ((ChaosWard)givenWard).Init(parent.gameObject, parent.playerSummonsList, parent.skillCategory, skillID);
        }
    }
}
