using UnityEngine;

public partial class Player : Entity {
    /// <summary>
    /// Base of the ward arcana (Use*Ward): on execution a ward of the skill's element is set down
    /// at the player's feet, carrying the skill's attack info and empowered status; the Ward itself
    /// pulses, weakens what it hits and ends after its duration.
    /// </summary>
    public class WardSkillState : SkillState {
        protected Ward currentWard;

        public WardSkillState(string newName, FSM fsm, Player parentPlayer) : base(newName, fsm, parentPlayer) {
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.6f, 0.8f, 1);
        }

        public override string OnEnterAnimStr { get { return parent.GSlamAnimStr; } }

        /// <summary> The ward prefab this skill sets down. </summary>
        protected virtual GameObject WardPrefab { get { return null; } }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            currentWard = Globals.ChaosInst<Ward>(WardPrefab, null, parent.transform.position);
            currentWard.isEmpowered = IsEmpowered;
            // Set before the ward's Start, which takes its element from this attack info.
            currentWard.attack.SetAttackInfo(parent.skillCategory, skillID, currentLevel, isUltimate);
            InitWard(currentWard);
            CameraController.ShakeCamera(0.2f);
        }

        /// <summary> Hook for wards that need more set up before their Start. </summary>
        protected virtual void InitWard(Ward givenWard) { }
    }
}
