/*
 * Fires a single claymore one input vector past the attack origin, with knockback direction left
 * alone. While that claymore is tracked, the skill reports not ready. A coroutine waits a quarter
 * period, shows a prompt for the skill slot, and detonates the claymore on the next press of the
 * same skill button. The reference is cleared and the prompt hidden once the claymore detonates or
 * is destroyed. Empowering sets the level to 3, otherwise 1.
 */
using System.Collections;
using UnityEngine;

// <summary> Chaos Wizard's skill 3 projectile, remotely detonated bolt claymore. </summary>
public partial class Player {
    public class ShootBoltClaymore : ProjectileAttackState {
        public static string staticID = "ShootBoltClaymore";
        BoltClaymore currentBC;
        string holdStr;

        public ShootBoltClaymore(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            SetAnimTimes(0.2f, 0.2f, 0.3f, 0.55f, odPauseValue, 1f);
        }

        public override void SetEmpowered(bool givenStatus, BoolVarStatMod givenMod) {
            base.SetEmpowered(givenStatus, givenMod);
            // The level follows the empowered state each time it changes.
            currentLevel = IsEmpowered ? 3 : 1;
        }

        public override bool IsReady() {
            return currentBC == null ? base.IsReady() : false;
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            currentBC = (BoltClaymore)CreateProjectile(BoltClaymore.Prefab, parent.attackOriginTrans.position + (Vector3)inputVector);
            currentBC.isEmpowered = IsEmpowered;
            // Passing false keeps the claymore's own knockback vector instead of the move vector.
            FireProjectile(currentBC, inputVector, false);
            parent.StartCoroutine(HandleDetonation());
            CameraController.ShakeCamera(0.25f, false);
            PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(4, currentBC.transform.position);
        }

        IEnumerator HandleDetonation() {
            yield return Globals.waitForQuarter;
            parent.overheadPrompt.DisplayPrompt("Slot" + skillSlot, true, false);
            holdStr = "Skill" + skillSlot;
            // The loop ends on a button press, when the object is destroyed (Unity null), or when
            // it detonates by other means.
            while (currentBC != null && !currentBC.detonated) {
                if (parent.inputDevice.GetButtonDown(holdStr)) {
                    currentBC.Detonate(true);
                    currentBC = null;
                }
                yield return null;
            }
            // Clearing the reference lets IsReady fall back to the base check.
            currentBC = null;
            parent.overheadPrompt.HidePrompt();
        }
    }
}
