// <summary> Chaos Wizard's basic 5 hit melee combo </summary>
public partial class Player {
    /// <summary>
    /// A five-hit combo whose attack object is parented to the player and which always starts on
    /// the forehand. The first four hits move under a speed override of 2, and the final
    /// "PunchFinal" hit uses 50.
    /// </summary>
    public class PunchBasic : MeleeAttackState {
        public static string staticID = "PunchBasic";

        public PunchBasic (FSM parentFSM, Player parentEntity) : base (staticID, parentFSM, parentEntity) {
            isBasic = true;
            setParent = true;
            attackPrefab = ChaosBundle.Get ("Assets/Prefabs/PlayerSkills/PunchBasic.prefab");
            alwaysStartForehand = true;
            maxComboCount = 5;
            animStartTime = 0.25f;
            animExecTime = 0.30f;
            baseCancelThreshold = 0.45f;
            finalCancelThreshold = 0.55f;
            baseExitThreshold = odPauseValue;
            forceMovement = true;
            attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 2f, 10, VarStatModType.OverrideWithMods);
            finalAttackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 50f, 10, VarStatModType.OverrideWithMods);
            animNames = new string[] { "Punch", "Punch", "Punch", "Punch", "PunchFinal" };
        }

        public override void GetAttackAndMoveVectors (int attackCount) {
            base.GetAttackAndMoveVectors(attackCount);
            // On the hit whose count equals 5, any ongoing movement is ended once the base has set
            // the vectors.
            if (attackCount == maxComboCount) { parent.movement.EndMovement(); }
        }

        public override void ExecuteAttack() {
            base.ExecuteAttack();
            // The final hit sets move speed 0 and bursts air along the movement vector.
            if (comboCounter == maxComboCount) {
                parent.movement.MoveToMoveVector(0f);
                PoolManager.GetPoolItem<DashAirBurst>().Burst(parent.attackOriginTrans.position, movementVector);
            }
        }

        public override void OnExit() {
            base.OnExit();
            // Any movement the combo started ends whenever the state is left.
            parent.movement.EndMovement();
        }
    }
}
