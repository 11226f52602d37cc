/*
 * A rapid arrow volley built on the chain attack state: each chain interval fires one arrow along
 * the current input vector, with a sound and an air burst. The skill needs at least three charges
 * to start. In ultimate mode, the maximum charge count is overridden to 20 and filled, shots come
 * every 0.05 s at skill level 2, and arrows home. On exit, the charges are emptied and the
 * override is removed.
 */
using UnityEngine;

// <summary> Chaos Wizard's skill 1 projectile, rapid arrow volley. </summary>
public partial class Player {
    public class ShootArrowState : ProjectileChainAttackState {
        public static string staticID = "ShootArrow";
        Arrow currentAS = null;
        const int UltCount = 20;
        NumVarStatMod ultMod = new NumVarStatMod("ult", UltCount, 10, VarStatModType.Override);

        public ShootArrowState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            hasSignatureVariant = true;
            SetAnimTimes(0.25f, 0.2f, 0.35f, 0.6f, 0.8f, 1f);
            shotDelay = 0.08f;
        }

        public override bool IsReady() {
            // More than 2 means at least 3 charges must be stored.
            return cooldownRef.chargeCount > 2 && base.IsReady();
        }

        public override string OnHoldAnimStr {
            get { return parent.NextHandAnimStr; }
        }

        public override void OnEnter() {
            base.OnEnter();
            CameraController.ShakeCamera(0.25f, false);
            if (isUltimate) {
                // This runs before StartAttack reads chargeCount as the interval total, so an
                // ultimate volley is 20 shots long.
                SetChargeCount(true);
                SetSkillLevel(2);
                shotDelay = 0.05f;
            } else {
                SetSkillLevel(1);
                // The delay is reset every entry so that an earlier ultimate's 0.05 s does not
                // carry over.
                shotDelay = 0.08f;
            }
        }

        public override void FireChainProjectile() {
            currentAS = (Arrow)CreateProjectile(Arrow.Prefab, null, Globals.GetRotationQuaternion(inputVector));
            if (IsEmpowered) { currentAS.disableOnHit = false; }
            if (isUltimate) {
                currentAS.useHoming = true;
                currentAS.TargetsHitList.AddRange(parent.playerSummonsList);
            }
            FireProjectile(currentAS, inputVector);
            "WindArrowStart".PlayAudioWithDistance((Vector2)parent.transform.position, overridePitch: 1.1f);
            PoolManager.GetPoolItem<DashAirBurst>().Burst(parent.attackOriginTrans.position, inputVector);
        }

        public override void OnExit() {
            base.OnExit();
            if (isUltimate) {
                SetChargeCount(false);
            }
        }

        /// <summary>
        /// Passing true applies ultMod to the maximum and fills 20 charges; passing false removes
        /// it and empties them. Either way the cooldown timer restarts without a pause.
        /// </summary>
        void SetChargeCount (bool givenStatus) {
            cooldownRef.maxChargeStat.Modify(ultMod, givenStatus);
            cooldownRef.chargeCount = givenStatus ? UltCount : 0;
            StartCooldownTimer(-1f, false);
        }
    }
}
