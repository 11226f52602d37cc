/*
 * A dash that, when its cooldown is ready, throws a poison bomb that lands on the starting
 * position. When empowered, it throws a second bomb that lands six input vectors ahead. It also
 * plays a throw sound and emits seven green leaves at the attack origin. Every bomb is spawned one
 * input vector ahead of the start and flies to its target in 0.4 s.
 */
using UnityEngine;

// <summary> Dash that leaves poison bombs behind </summary>
public partial class Player {
    public class PoisonDash : BaseDashState {
        public static string staticID = "PoisonDash";
        PoisonBomb currentPB;
        Vector2 currentPosition;

        public PoisonDash(FSM fsm, Player parentPlayer) : base(staticID, fsm, parentPlayer) {
            InitChargeSkillSettings(1, 0f, skillData, this);
        }

        public override void OnEnter() {
            base.OnEnter();
            if (cooldownReady) {
                currentPosition = parent.transform.position;
                CreatePoisonBomb(currentPosition);
                // For example, starting at (0,0) with input (1,0), both bombs spawn at (1,0) and
                // land at (0,0) and (6,0).
                if (IsEmpowered) { CreatePoisonBomb(currentPosition + (inputVector * 6f)); }
                "StandardThrow".PlayWithDistAndSPR(currentPosition);
                PoolManager.GetPoolItem<LeafEmitter>("FallingLeafBurstEmitter").EmitSingle(7, parent.attackOriginTrans.position, leafColor: LeafEmitter.LeafColor.Green);
			}
        }

        void CreatePoisonBomb(Vector2 givenPosition) {
            // The spawn point always uses currentPosition, not givenPosition; only targetPosition
            // differs between bombs, and currentPB keeps only the latest bomb.
            currentPB = this.ChaosInst<PoisonBomb>(PoisonBomb.Prefab, currentPosition + inputVector);
            // Bombs always use level 1 and non-ultimate attack info, whether or not the dash is
            // empowered.
            currentPB.attackBox.SetAttackInfo(parent.skillCategory, skillID, 1, false);
            currentPB.targetPosition = givenPosition;
            currentPB.useLineCastPosition = true;
            currentPB.baseFlightTime = 0.4f;
            currentPB.throwHeight = 2.75f;
            currentPB.randomOffset = 0f;
            currentPB.explosionDelay = 0f;
            currentPB.poisonDuration = 1f;
            currentPB.attackRadius = 2.5f;
            currentPB.useCastingCircle = false;
            currentPB.poisonType = PoisonType.Green;
        }
    }
}
