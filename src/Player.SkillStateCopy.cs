using UnityEngine;

// <summary> Playes skill execution events with INPUT stats. </summary>
public partial class Player {
    /// <summary>
    /// Player-level base for all skill states; adds nothing to Entity.SkillState.
    /// </summary>
    public class SkillState : Entity.SkillState {
        public SkillState(string newName, FSM newFSM, Player newPlayer) : base(newName, newFSM, newPlayer) {}
    }
}
