/*
 * A shuriken that does not end on its first reset. Instead it brakes to a stop, turns toward its
 * target and flies off once more, faster. ResetProjectile starts the turn, and HandleSpeedUp then
 * runs two phases, each timed by the 0.35 second stopwatch: slowing from baseMoveSpeed to zero,
 * then speeding up to 1.5 times the old speed. Hitting something, running out of lifetime or
 * finishing the turn makes the next reset final.
 */
using UnityEngine;

public class WindShuriken : Shuriken {
	private static GameObject prefab;
	public static GameObject Prefab {
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/WindShuriken.prefab")); }
	}

	private ChaosQuickStopwatch speedStopwatch = new ChaosQuickStopwatch(0.35f);
	private ChaosQuickStopwatch timeStopwatch = new ChaosQuickStopwatch(1f);

	private bool reTargetEffectPlayed;

	private bool reTarget;
	private bool reTargetCompleted;

	private bool targetHit;
	private bool spinSpeedModified;

	public override void Start() {
		base.Start();

		attackBox.knockbackOverwriteVector = moveVector;
		attackBox.attackCollisionEventHandlers += OnTargetHit;

		// While this stopwatch reports running, a reset ends the shuriken without a turn; its
		// delay is 95 percent of flyTime.
		timeStopwatch.SetDelay(flyTime * 0.95f);
		PoolManager.GetPoolItem<DashAirBurst>().Burst(transform.position, moveVector, true);
	}

	public override bool CheckMaxLifeTime() {
		if(base.CheckMaxLifeTime()) {
			// Marking a hit here makes the following reset final instead of starting a turn.
			targetHit = true;
			ResetProjectile();
			return true;
		}

		return false;
	}

	public override void ResetProjectile() {
		if(targetHit || reTargetCompleted || timeStopwatch.IsRunning)
			base.ResetProjectile();
		else if(!reTarget) {
			reTarget = true;
			speedStopwatch.IsRunning = true;
		}
	}

	public override void HandleSpeedUp() {
		if(reTarget) {
			if(reTargetCompleted) {
				moveSpeed = Mathf.Lerp(0f, baseMoveSpeed, speedStopwatch.TimePercentage);

				if(!reTargetEffectPlayed && moveSpeed > 8f) {
					PoolManager.GetPoolItem<ParticleEffect>("WindBallSmallEffect").Emit(5, 
						transform.position + (Vector3) moveVector, ParticleEffectOverrides.RadiusZero);
					PoolManager.GetPoolItem<DashAirBurst>().Burst(transform.position + (Vector3) moveVector * 0.5f, moveVector, true);
					rotationVector = new Vector3(0f, 0f, rotationsPerSecond * 360);
					reTargetEffectPlayed = true;
				}
			}
			else {
				moveSpeed = Mathf.Lerp(baseMoveSpeed, 0f, speedStopwatch.TimePercentage);

				if(moveSpeed <= 0f) {
					reTargetCompleted = true;
					speedStopwatch.IsRunning = true;

					// The shuriken turns only toward a target within 10 units (squared 100);
					// otherwise it keeps its old heading.
					if(targetTrans != null && Vector2.SqrMagnitude((targetTrans.position - transform.position)) < 100f)
						moveVector = (targetTrans.position - transform.position).normalized;

					attackBox.knockbackOverwriteVector = moveVector;
					flyTime = 2f;
					RefreshFlightTime(false);

					// For example, a base speed of 10 becomes 15, which is where the speed-up
					// phase ends.
					baseMoveSpeed *= 1.5f;

					SoundManager.PlayAudioWithDistance("StandardSpin", null, transform);
				}

				// Spin doubles once speed drops below 4, and it returns to normal when the
				// speed-up passes 8.
				if(!spinSpeedModified && moveSpeed < 4f) {
					rotationVector = new Vector3(0, 0, rotationsPerSecond * 360 * 2);
					spinSpeedModified = true;
				}
			}
		}
	}

	void OnTargetHit(Collider2D givenCol) {
		targetHit = true;
	}
}
