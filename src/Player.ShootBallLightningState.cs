/*
 * A held ball lightning. Entering creates a BallLightning at the hold position, and its charge
 * climbs by one for each charge interval from minCharge to maxCharge. Release marks it released,
 * shakes the camera and emits hit particles. The ultimate starts at full charge and skips to the
 * execute point of the animation. The looping charge sound is restarted on its own stopwatch
 * instead of through PlayChargeEffects, which is left empty.
 */
using UnityEngine;

// <summary> Chaos Wizard's skill 2 hold projectile, charged ball lightning. </summary>
public partial class Player {
    public class ShootBallLightningState : ProjectileChargeAttackState {
        public static string staticID = "ShootBallLightning";
        BallLightning currentBL;
        int audioStopwatchID = -1;

        public ShootBallLightningState(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) {
            hasSignatureVariant = true;
            SetAnimTimes(0f, 0.2f, 0.25f, 0.6f, 0.8f, 1f);
            projectilePrefab = BallLightning.Prefab;
            chargeAudioID = "BallLightningLoop";
            fireAudioID = "BallLightningEnd";
            holdRange = odPauseValue;
            minCharge = 5;
            maxCharge = 10;
            chargeTime = 0.2f;
        }

        public override void OnEnter() {
            // In ultimate mode, the animation starts at the execute time instead of at 0.
            animStartTime = isUltimate ? animExecTime : 0f;
            base.OnEnter();
        }

        public override void HandleHoldButton() {
            base.HandleHoldButton();
            // The audio loop only runs once a ball exists.
            if (currentBL == null) { return; }
            if (ChaosStopwatch.Check(audioStopwatchID)) {
                // The loop restarts faster as charge grows, from every 0.2 s to every 0.1 s; the old
                // source is stopped first.
                audioStopwatchID = ChaosStopwatch.Begin(Mathf.Lerp(0.2f, 0.1f, currentBL.chargeProgress));
                StopChargeAudio();
                chargeAudioSource = chargeAudioID.PlayAudioWithDistance(parent.attackOriginTrans.position,
                    overridePitch: 1f, loop: true);
            }
        }

        public override void ExecuteSkill() {
            base.ExecuteSkill();
            if (currentBL != null) {
                currentBL.released = true;
                CameraController.ShakeCamera(0.25f, false);
                PoolManager.GetPoolItem<ParticleEffect>("LightningHitEffect").Emit(4, currentBL.transform.position);
            }
        }

        public override Projectile CreateHoldProjectile() {
            // In ultimate mode, minCharge equals maxCharge (10). The base then starts the charge
            // stopwatch with 0 intervals and sees fullyCharged true, so no cast bar appears.
            // Otherwise there are 5 intervals, for example 5 × 0.2 s = 1 s of cast bar.
            minCharge = isUltimate ? maxCharge : 5;
            currentBL = (BallLightning)base.CreateHoldProjectile();
            currentBL.isUltimate = isUltimate;
            currentBL.currentCharge = minCharge;
            currentBL.maxCharge = maxCharge;
            return currentBL;
        }

        public override void PlayChargeEffects() {
            // do nothing
        }

        public override void AddProjectileCharge() {
            // This is called on each Ready interval, so from 5 the charge reaches 10 after five
            // intervals.
            if (currentBL != null) { currentBL.currentCharge++; }
        }
    }
}
