/*
 * Sets down the lightning ward. WardSkillState does all the placing and set-up; this subclass only
 * names the prefab.
 */
using UnityEngine;

public partial class Player : Entity {
    public class UseLightningWard : WardSkillState {
        public static string staticID = "UseLightningWard";

        public UseLightningWard(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer) { }

        protected override GameObject WardPrefab { get { return LightningWard.Prefab; } }
    }
}
