/*
 * Spawns a fire pillar in two stages. During the delay only a warning emitter and an optional
 * casting circle show. When the delay runs out the fire emitters start, burn marks, bursts, dust,
 * sound and camera shake play, and the attack collider goes live for the duration. Reset, reached
 * when the duration ends or called from outside, stops everything once and destroys the object a
 * second later. Emitter sizes and rates come from attackRadius.
 */
using UnityEngine;

public class FirePillar : MonoBehaviour {
	public static GameObject Prefab { get { return prefab ??= ChaosBundle.Get("Assets/Prefabs/AreaEffects/FirePillar.prefab"); } }
	private static GameObject prefab;
	public Attack attack;
	public float attackRadius = 1.5f;

	[HideInInspector]
	public float delay = 1;
	[HideInInspector]
	public float duration = 1;
	int delayStopwatchID;
	int durationStopwatchID;
	bool delayComplete;
	bool durationComplete;
	bool destroyQueued;

	public ParticleSystem warningEmitter;
	public ParticleSystem fireEmitter;
	public ParticleSystem fireBaseEmitter;
	ParticleSystemOverride flameCirclePSysOverride;

	Vector3 upwardRotation = Vector3.zero;

	Vector2 currentPosition;

	[HideInInspector]
	public bool useCastingCircle = true;
	[HideInInspector]
	public Color castingCircleColor = CastingCircle.enemyColor;
	CastingCircle castingCircle;

	[HideInInspector]
	public float atkInterval = 0.25f;
	ChaosQuickStopwatch atkStopwatch;

	AudioSource audioSource;

	// Use this for initialization
	void Start() {
		// Built in Start so a value of atkInterval set after spawning is used.
		atkStopwatch = new ChaosQuickStopwatch(atkInterval);
		flameCirclePSysOverride = new ParticleSystemOverride() { radius = 1.25f };
		warningEmitter.Play();
		fireEmitter.Stop();
		fireBaseEmitter.Stop();
		attack.GetComponent<CircleCollider2D>().radius = attackRadius;

		var fireEmitterShape = fireEmitter.shape;
		// Particles are kept 0.25 inside the hit radius, e.g. radius 1.5 gives 1.25, with 450 and
		// 150 per second for the two emitters.
		fireEmitterShape.radius = attackRadius - 0.25f;
		var fireEmitterEmission = fireEmitter.emission;
		fireEmitterEmission.rate = (int)(attackRadius * 300);

		attack.GetComponent<CircleCollider2D>().radius = attackRadius;

		var fireBaseEmitterShape = fireBaseEmitter.shape;
		fireBaseEmitterShape.radius = attackRadius - 0.25f;
		var fireBaseEmitterEmission = fireBaseEmitter.emission;
		fireBaseEmitterEmission.rate = (int)(attackRadius * 100);

		delayStopwatchID = ChaosStopwatch.Begin(delay);
		if(useCastingCircle) {
			// The circle draws over the delay, so it finishes when the fire starts.
			castingCircle = CastingCirclePool.Spawn("Draw", transform.position, true, gameObject, true, false, 0, attackRadius, attackRadius, castingCircleColor, delay);
		}
	}

	// Update is called once per frame
	void Update() {
		if(destroyQueued)
			return;

		if(!delayComplete) {
			if(ChaosStopwatch.Check(delayStopwatchID)) {
				delayComplete = true;
				attack.collider.enabled = true;
				durationStopwatchID = ChaosStopwatch.Begin(duration);
				fireEmitter.Play();
				fireBaseEmitter.Play();
				warningEmitter.Stop();
				// The burn mark outlives the pillar by 2 seconds.
				PoolManager.GetPoolItem<ParticleEffect>("BurnMarkLargeEmitter").Emit(1, transform.position, new(){ startLifetime = duration + 2 });
				currentPosition = transform.position;

				PoolManager.GetPoolItem<ParticleEffect>("FlameCircleBurstEmitter").Emit(30, currentPosition, flameCirclePSysOverride);
				PoolManager.GetPoolItem<DustEmitter>().EmitCircle(30, 1.5f, -1f, -1f, currentPosition);
				SoundManager.PlayAudioWithDistance("FireBlast", currentPosition);
				CameraController.ShakeCamera(1, false);
			}
			// Returning here leaves the collider off for the whole delay.
			return;
		}
		if(!durationComplete) {
			// The collider is re-enabled every frame; on a frame where the attack stopwatch is not
			// running, it is restarted and the collider stays off, so hits come in pulses set by
			// atkInterval.
			attack.collider.enabled = true;

			if(!atkStopwatch.IsRunning) {
				atkStopwatch.IsRunning = true;
				attack.collider.enabled = false;
			}

			PlayAudio();
			if(ChaosStopwatch.Check(durationStopwatchID)) {
				durationComplete = true;
				Reset();
			}
		}
		else {
			// Reset returns early once queued, so reaching it every frame is harmless.
			Reset();
		}
	}

	void PlayAudio() {
		if(audioSource == null || !audioSource.isPlaying)
			audioSource = SoundManager.PlayAudioWithDistance("FireWallLoop", transform.position, maxDistFromListener: 24);
	}

	public void Reset() {
		// Guards against a second stop and Destroy call.
		if(destroyQueued) {
			return;
		}

		destroyQueued = true;
		attack.collider.enabled = false;
		warningEmitter.Stop();
		fireEmitter.Stop();
		fireBaseEmitter.Stop();

		if(castingCircle != null) {
			castingCircle.Reset(false);
			castingCircle = null;
		}

		if(audioSource != null)
			audioSource.Stop();

		// The one-second delay lets stopped particles fade before removal.
		Destroy(gameObject, 1);
	}
}
