/*
 * Water Ball is a charge skill. Holding creates a WaterBallProjectile that starts at a minimum
 * charge and gains one per AddProjectileCharge call, and ExecuteSkill releases it. The ultimate
 * starts the animation at its execute time, uses skill level 2 and starts fully charged. While
 * charging, a sound repeats with a rising parameter taken from audioStopwatch, and it switches to
 * a looping sound once fully charged.
 */
using Chaos;
using UnityEngine;

public partial class Player
{
    public class UseWaterBall : ProjectileChargeAttackState
    {
		public static string staticID = "UseWaterBall";

		private WaterBallProjectile currentWB;
		private string fullChargeAudioID = "WaterLoop";
		private ChaosQuickStopwatch audioStopwatch = new ChaosQuickStopwatch(1f);

		public UseWaterBall(FSM parentFSM, Player parentEntity) : base(staticID, parentFSM, parentEntity) 
		{
			hasSignatureVariant = true;
			SetAnimTimes(0f,
					   0.2f,
					   0.25f,
					   0.8f,
					   0.9f,
					   1f);
			projectilePrefab = WaterBallProjectile.Prefab;
			chargeAudioID = "AquaVortex";
			fireAudioID = "AquaBeamStart";
			holdRange = 1f;
			maxCharge = 10;
			chargeTime = 0.2f;
		}

		public override void OnEnter() {
			if (isUltimate) {
				// Starting at the execute time skips the wind-up portion of the animation for the
				// ultimate.
				animStartTime = animExecTime;
				SetSkillLevel(2);
			} else {
				animStartTime = 0f;
				SetSkillLevel(1);
			}
			base.OnEnter();
		}

		public override void ExecuteSkill() {
			base.ExecuteSkill();
			if (currentWB != null) {
				// The release only happens if a hold projectile was created.
				currentWB.released = true;
				CameraController.ShakeCamera(0.25f);
			}
		}

		public override Projectile CreateHoldProjectile() {
			audioStopwatch.IsRunning = true;
			// A normal cast starts at 5 of the maximum 10, while the ultimate starts at 10.
			minCharge = isUltimate ? maxCharge : 5;
			currentWB = base.CreateHoldProjectile() as WaterBallProjectile;
			currentWB.isUltimate = isUltimate;
			currentWB.currentCharge = minCharge;
			currentWB.maxCharge = maxCharge;
			return currentWB;
		}

		public override void PlayChargeEffects() {
			if (currentWB != null) {
				if (fullyCharged) {
					// Inside this branch the ternary always resolves to fullChargeAudioID, because
					// the branch already requires fullyCharged.
					chargeAudioSource = SoundManager.PlayIfNotPlaying(fullyCharged ? fullChargeAudioID : chargeAudioID, chargeAudioSource, currentWB.transform, false);
				} else {
					// The fifth argument grows with the stopwatch: 0.0375 at 0% and 0.1875 at
					// 100%.
					SoundManager.PlayAudioWithDistance(chargeAudioID, currentWB.transform.position, null, 24f, (audioStopwatch.TimePercentage + 0.25f) * 0.15f, 1.25f);
				}
			}
		}

		public override void AddProjectileCharge() {
			if (currentWB != null) {
				currentWB.currentCharge += 1;
			}
		}
	}
}
