/*
 * Sets down the wind ward. WardSkillState does all the placing and set-up; this subclass only
 * names the prefab.
 */
using UnityEngine;

public partial class Player : Entity {
    public class UseWindWard : WardSkillState {
        public static string staticID = "UseWindWard";

        public UseWindWard(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer) { }

        protected override GameObject WardPrefab { get { return WindWard.Prefab; } }
    }
}
