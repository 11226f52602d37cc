/*
 * A four-hit basic melee combo whose attack object is not parented to the player and is not
 * destroyed when the state exits. On each hit, movement is stopped and the object is placed one
 * input vector past the attack origin. A lightning trail is emitted from the origin back half an
 * input vector, and the burst, empowered and direction settings are passed to the
 * ShockTouchObject.
 */
using UnityEngine;

// <summary> Chaos Wizard's basic shock touch </summary>
public partial class Player {
    public class ShockTouchBasic : MeleeAttackState {
        public static string staticID = "ShockTouchBasic";
        ShockTouchObject shockTouchObj;
        Vector2 attackPos;


        public ShockTouchBasic(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            isBasic = true;
            isMeleeSkill = true;
            attackPrefab = ShockTouchObject.Prefab;
            destroyAttackObjectOnExit = false;

            setParent = false;

            maxComboCount = 4;
            animStartTime = 0.25f;
            animExecTime = 0.30f;
            baseCancelThreshold = 0.40f;
            finalCancelThreshold = 0.60f;
            baseRunThreshold = 0.80f;
            finalRunThreshold = 0.90f;
            baseExitThreshold = 1f;
            finalExitThreshold = 1.15f;
            flipObjectForBackhand = false;

            attackMoveSpeedMod = new NumVarStatMod(atkMoveModStr, 12f, 10, VarStatModType.OverrideWithMods);
            // The final hit reuses the same move speed modifier object, so both hits move alike.
            finalAttackMoveSpeedMod = attackMoveSpeedMod;

            autoHoldStat.BaseValue = true;
        }

        public override void ExecuteAttack() {
            base.ExecuteAttack();
            parent.movement.EndMovement();
            attackPos = parent.attackOriginTrans.position;
            // For example, with the origin at (2,3) and input (0,1), the object lands at (2,4).
            currentAttackObject.transform.position = (Vector3)(attackPos + inputVector);
            PoolManager.GetPoolItem<SectionedTrailEmitter>("LightningCompactTrail").Emit(attackPos, attackPos - (inputVector * 0.5f)); 

            // The cast requires the shock touch prefab to yield a ShockTouchObject; any other
            // attack object would throw here.
            shockTouchObj = (ShockTouchObject)currentAttackObject;
            // Burst is used only when calcComboCounter is 0.
            shockTouchObj.useBurst = calcComboCounter == 0;
            shockTouchObj.isEmpowered = IsEmpowered;
            shockTouchObj.attackVec = inputVector;
        }
    }
}
