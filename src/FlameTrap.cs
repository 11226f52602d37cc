/*
 * Runs a fire trap that flares when spawned, idles until its attack touches a target or its life
 * stopwatch ends, then burns out and is destroyed. Start begins the life stopwatch and subscribes
 * OnTargetHit to the attack's collision event. The first hit switches the trap to its active state
 * and starts a second stopwatch built from hitInterval and hitCount. FixedUpdate then toggles the
 * collider and spawns explosions by that stopwatch's state until it reports Done. Reset plays the
 * ending effects once and destroys the object after destroyTime. SetInfo has to run before the
 * hit, because OnTargetHit passes the stored skill strings to the flame burst.
 */
using UnityEngine;

public class FlameTrap : MonoBehaviour {
	static GameObject prefab;
	public Animator anim;
	public Attack attack;
	public CircleCollider2D attackCollider;
	public ParticleSystem smokeEmitter;
	public ParticleSystem idlePartSys;
	public ParticleSystem idlePartSysSecond;
	public ParticleSystem waitPartSys;
	public ParticleSystem activePartSys;
	public ParticleSystem activePartSysSecond;
	public float lifeTime = 8f;
	/// <summary>
	/// Reset passes this to Destroy, so the End animation and final particles have half a second to
	/// play.
	/// </summary>
	float destroyTime = 0.5f;
	public int hitCount = 6;
	public float hitInterval = 0.15f;
	int lifeStopwatchID, hitStopwatchID;
	bool targetHit, destroyQueued;
	string skillCategory, skillID;
	Vector2 currentPosition;
	AudioSource idleAudio;

	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FlameTrap.prefab"));
		}
	}

	void Start() {
		lifeStopwatchID = ChaosStopwatch.Begin(lifeTime);
		attack.attackCollisionEventHandlers += OnTargetHit;
		anim.Play("Idle");
		attackCollider.enabled = true;
		activePartSys.Emit(8);
		activePartSysSecond.Emit(4);
		waitPartSys.Play();
		// Captured once here. Every later explosion, sound and burn mark uses this spawn point,
		// even if the transform moves.
		currentPosition = transform.position;
		FireExplosion.SpawnExplosion(currentPosition);
		PoolManager.GetPoolItem<FireBurst>().EmitSingle(7, currentPosition, null, Vector3.up);
		SoundManager.PlayWithDistAndSPR("FireArcEnd", currentPosition);
		CameraController.ShakeCamera(0.1f);
	}

	void FixedUpdate() {
		// After Reset, the trap does nothing during the destroy delay, so no further explosion can
		// fire.
		if (destroyQueued)
			return;

		if (targetHit) {
			switch (ChaosStopwatch.CheckInterval(hitStopwatchID)) {
				case StopwatchState.Done:
					Reset();
					break;
				case StopwatchState.Ready:
					// Ready turns the collider off and bursts; the following Running state turns
					// it back on, so the collider is cycled for each interval.
					attackCollider.enabled = false;
					FireExplosion.SpawnExplosion(currentPosition);
					SoundManager.PlayWithDistAndSPR("FireArcEnd", currentPosition);
					break;
				case StopwatchState.Running:
					attackCollider.enabled = true;
					break;
			}
		}
		else if (ChaosStopwatch.Check(lifeStopwatchID)) { Reset(); }
	}

	void Update() {
		if (!destroyQueued) {
			// The returned source is stored and fed back in each frame, so Reset can stop the same
			// looping idle sound.
			idleAudio = SoundManager.PlayIfNotPlaying("FlameTrapIdle", idleAudio, transform);
		}
	}

	void Reset() {
		if (destroyQueued)
			return;
		// Set before anything else, so a second call from FixedUpdate returns at once.
		destroyQueued = true;
		Destroy(gameObject, destroyTime);
		if (idleAudio != null) {
			idleAudio.Stop();
			idleAudio = null;
		}
		anim.Play("End");
		idlePartSys.Stop();
		idlePartSysSecond.Stop();
		smokeEmitter.Stop();
		waitPartSys.Stop();
		// A last burst of 10 particles from each active system comes before they stop.
		activePartSys.Emit(10);
		activePartSysSecond.Emit(10);
		activePartSys.Stop();
		activePartSysSecond.Stop();
		SoundManager.PlayWithDistAndSPR("FlameLight", currentPosition);
		PoolManager.GetPoolItem<ParticleEffect>("BurnMarkMedEmitter").Emit(1, currentPosition + Vector2.down * 0.25f, ParticleEffectOverrides.StartLifeTimeTwo);
		PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(2, currentPosition + Vector2.up * 1.5f, null);
	}

	void OnTargetHit(Collider2D givenCol) {
		targetHit = true;
		hitStopwatchID = ChaosStopwatch.Begin(hitInterval, true, hitInterval, hitCount);
		// Unsubscribing makes only the first collision start the active state; later touches
		// cannot restart the hit stopwatch.
		attack.attackCollisionEventHandlers -= OnTargetHit;
		FlameBurst.CreateBurst(transform.position, skillCategory, skillID, 2, 2f, true);
		anim.Play("Active");
		smokeEmitter.Stop();
		idlePartSys.Stop();
		idlePartSysSecond.Stop();
		waitPartSys.Stop();
		activePartSys.Play();
		activePartSysSecond.Play();
	}

	public void SetInfo(string givenCategory, string givenID) {
		skillCategory = givenCategory;
		skillID = givenID;
		attack.SetAttackInfo(skillCategory, skillID);
	}
}
