/*
 * A wind slash projectile that can speed up during its flight, can hit repeatedly, and plays a
 * break animation before it is reset. Multi-hit works by turning the attack collider off for one
 * fixed step in each interval and back on in the next.
 */
using UnityEngine;
using Chaos.AnimatorExtensions;

public class WindSlashProjectile : Projectile {
	private static GameObject _prefab;
	public static GameObject Prefab {
		get {
			if(_prefab == null)
				_prefab = ChaosBundle.Get("Assets/Prefabs/Projectiles/WindSlash.prefab");

			return _prefab;
		}
	}

    public float multiHitInterval = 0.125f;
	public bool multiHitAttack;
	private ChaosQuickStopwatch multiHitStopwatch;

	public float speedUpThreshold = 0.05f;
	public float speedUpPerTick = 300;

	private bool movementStopped;

	public bool fasterOvertime;

	public bool playBlastAudio = true;

	public void Start() {
		base.Start();

		if(multiHitAttack) {
			multiHitStopwatch = new ChaosQuickStopwatch(multiHitInterval);
			multiHitStopwatch.IsRunning = true;
		}

		if(playBlastAudio)
			SoundManager.PlayAudioWithDistance("WindBlastDeep", (Vector2) transform.position, null, 24f, 0.15f, SoundManager.StandardPitchRange);
	}

	public override void Update() {
		base.Update();

		// After 5 percent of the flight time, speed grows by speedUpPerTick per second; at 300 and
		// 60 frames per second, that is 5 per frame.
		if(fasterOvertime && ChaosStopwatch.GetTimePercentage(flyStopwatchID) >= speedUpThreshold)
			moveSpeed += Time.deltaTime * speedUpPerTick;
	}

	public void FixedUpdate() {
		base.FixedUpdate();

		if(CheckMaxLifeTime() || ChaosStopwatch.Check(flyStopwatchID))
			return;

		// Re-enabling here undoes the multi-hit switch-off one fixed step later.
		if(!attackBox.collider.enabled)
			attackBox.collider.enabled = true;

		if(multiHitAttack) {
			if(!multiHitStopwatch.IsRunning) {
				multiHitStopwatch.IsRunning = true;
				attackBox.collider.enabled = false;
			}
		}
	}

	public override void ResetProjectile() {
		// The first reset only stops the slash and plays Break. Later calls return until
		// anim.AnimPlayed() is true, and only then do the base reset.
		if(!movementStopped) {
			moveVector = Vector3.zero;
			rigidbody2D.velocity = Vector3.zero;

			anim.Play("Break");
			movementStopped = true;
		}
		else if(movementStopped && !anim.AnimPlayed())
			return;
		else
			base.ResetProjectile();
	}
}
