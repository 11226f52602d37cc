/*
 * Sets down the fire ward. WardSkillState does all the placing and set-up; this subclass only
 * names the prefab.
 */
using UnityEngine;

public partial class Player : Entity {
    public class UseFireWard : WardSkillState {
        public static string staticID = "UseFireWard";

        public UseFireWard(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer) { }

        protected override GameObject WardPrefab { get { return FireWard.Prefab; } }
    }
}
