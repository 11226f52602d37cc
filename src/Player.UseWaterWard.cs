/*
 * Sets down the water ward. WardSkillState does all the placing and set-up; this subclass only
 * names the prefab.
 */
using UnityEngine;

public partial class Player : Entity {
    public class UseWaterWard : WardSkillState {
        public static string staticID = "UseWaterWard";

        public UseWaterWard(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer) { }

        protected override GameObject WardPrefab { get { return WaterWard.Prefab; } }
    }
}
