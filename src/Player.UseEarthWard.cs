/*
 * Sets down the earth ward. WardSkillState does all the placing and set-up; this subclass only
 * names the prefab.
 */
using UnityEngine;

public partial class Player : Entity {
    public class UseEarthWard : WardSkillState {
        public static string staticID = "UseEarthWard";

        public UseEarthWard(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer) { }

        protected override GameObject WardPrefab { get { return EarthWard.Prefab; } }
    }
}
