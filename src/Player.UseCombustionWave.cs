/*
 * Sends a CombustionWave from the player's position along the aim direction, set to 5 waves at a
 * 0.0625 spawn rate, and passes the empowered flag through.
 */
using UnityEngine;
public partial class Player : Entity
{
    public class UseCombustionWave : SkillState
    {
        public static string staticID = "UseCombustionWave";

        private CombustionWave currentCW;

        public UseCombustionWave(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            SetAnimTimes(0.15f, 0.2f, 0.3f, 0.6f, 0.8f, 1);
        }

        public override string OnEnterAnimStr {
            get { return parent.GSlamAnimStr; }
        }

        public override void OnEnter() {
            base.OnEnter();
            // Enemy floor collisions stay off from entry until OnExit turns them back on.
            parent.ToggleEnemyFloorCollisions(false);
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            currentCW = this.ChaosInst<CombustionWave>(CombustionWave.Prefab, parent.transform.position);
            currentCW.SetSkillData(parent.skillCategory, skillID);
            currentCW.moveVector = inputVector;
            currentCW.maxWaveCount = 5;
            currentCW.spawnRate = 0.0625f;
            currentCW.isEmpowered = IsEmpowered;
        }

        public override void OnExit() {
            base.OnExit();
            parent.ToggleEnemyFloorCollisions(true);
        }
    }
}
