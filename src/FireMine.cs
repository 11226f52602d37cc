/*
 * Drives a fire mine projectile that starts moving along its spawn direction and over 0.75 s turns
 * toward a reflected target direction while speeding up from 4 to 32. After the turn completes it
 * starts a smoke trail that follows it. Early wall hits cancel the starting direction instead of
 * ending the projectile. On reset it leaves its fire particles behind, spawns an explosion and
 * plays a sound.
 */
using UnityEngine;
using System;

public class FireMine : Projectile {
	public static GameObject Prefab { get { return prefab ??= ChaosBundle.Get("Assets/Prefabs/AreaEffects/FireMine.prefab"); } }
	private static GameObject prefab;
	public Vector2 originalVector;
	public Vector2 targetVector;
	private float changeLerpValue;
	private bool changeCompleted;
	private ChaosQuickStopwatch changeStopwatch = new(0.75f);

	public ParticleSystem firePartSys;
	public ParticleEffect smokeEmitter;
	public bool smokePlaying;

	public override void Start() {
		base.Start();
		anim.Play("Spawn", -1, 0);

		changeStopwatch.IsRunning = true;
		originalVector = moveVector;
		// Example: original (1,0) and target (0,1) give (-1,2), normalized to about (-0.447,
		// 0.894).
		targetVector = (2 * targetVector - originalVector).normalized; // Find position 2x as far from the center as the target
		smokeEmitter = PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter");
		smokeEmitter.followTransform = transform;
		smokeEmitter.transform.position = transform.position;
	}

	public override void FixedUpdate() {
		base.FixedUpdate();
		if(!changeCompleted) {
			// Turn progress runs 0 to 1 over the stopwatch time; at 0.5 the speed is 18.
			changeLerpValue = changeStopwatch.TimePercentage;
			changeCompleted = changeLerpValue >= 1;
			// Facing locks to the move vector only once the turn has finished.
			isPointedAtMoveVector = changeCompleted;

			moveVector = Vector2.Lerp(originalVector, targetVector, changeLerpValue);
			moveSpeed = Mathf.Lerp(4, 32, changeLerpValue);

			// Knockback pushes along the current heading, even mid-turn.
			attackBox.knockbackOverwriteVector = moveVector;
		}
		else if(!smokePlaying) {
			smokePlaying = true;
			smokeEmitter.Play(90);
		}
	}

	public override void HandleWallCollision(Collider2D other) {
		// After halfway, or once turned, wall hits go to Projectile as usual.
		if(changeCompleted || changeLerpValue > 0.5f) {
			base.HandleWallCollision(other);
			return;
		}
		rigidbody2D.velocity = Vector2.zero; // Prevent throwing off projectile spin
		// Zeroing the start vector makes the remaining lerp run from zero toward the target
		// direction.
		originalVector = Vector2.zero; // Rroject no new direction
	}

	public override void ResetProjectile() {
		if(firePartSys != null) {
			// Detached so the flames can fade for a second after the projectile is reset.
			firePartSys.transform.SetParent(transform.parent);
			firePartSys.Stop();
			Destroy(firePartSys.gameObject, 1);
		}
		if(smokeEmitter != null) {
			smokeEmitter.Stop();
		}
		FireExplosion.SpawnExplosion(transform.position, 0.5f, 0.5f);
		SoundManager.PlayAudioWithDistance("FireArcEnd", transform.position, maxDistFromListener: 24, overridePitch: UnityEngine.Random.Range(1, 1.1f));

		base.ResetProjectile();
	}
}
