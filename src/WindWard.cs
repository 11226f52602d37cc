/*
 * An air Ward that adds wind visuals and sounds at the ward's spawn position: an opening burst on
 * Start, a spinner burst and sound on each pulse after the first, and a closing burst and
 * lower-pitched sound in DestroyWard. Empowered wards widen the line emitter to the attack
 * collider's radius and use the larger start-size override.
 */
using UnityEngine;

public class WindWard : Ward {
	private static GameObject prefab;
	public WindWard() {
	}
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WindWard.prefab"));
		}
	}
	public override void Awake() {
		base.Awake();
		// This is set after base.Awake, so it replaces whatever the base assigns there.
		element = ElementType.Air;
		windPartSys = transform.Find("LinePartSys").GetComponent<ParticleSystem>();
	}
	public override void Start() {
		base.Start();
		if (isEmpowered) {
			ParticleSystem.ShapeModule shapeModule = windPartSys.shape;
			shapeModule.radius = attackCollider.radius;
			sizeOverride = ParticleEffectOverrides.StartSize10;
		} else {
			sizeOverride = ParticleEffectOverrides.StartSize8;
		}
		// The burst is sized to the collider radius with empty skill ids, and clearing
		// emitParticles before the burst's Start skips its own particles.
		WindBurst.CreateBurst(spawnPosition, string.Empty, string.Empty, 1, attackCollider.radius).emitParticles = false;
		PoolManager.GetPoolItem<ParticleEffect>("WindTwirlEffect").Emit(1, spawnPosition);
		PoolManager.GetPoolItem<ParticleEffect>("AirSpinnerBurst").Emit(1, spawnPosition, sizeOverride);
		PoolManager.GetPoolItem<ParticleEffect>("AirVortex").Emit(1, spawnPosition, null, new Vector3?(new Vector3(0f, 0f, UnityEngine.Random.Range(0f, 360f))));
		float maxAngle = 2f;
		PoolManager.GetPoolItem<DustEmitter>().EmitCircle(150, maxAngle, -8f, -1f, spawnPosition);
		SoundManager.PlayWithDistAndSPR("WindCircle", spawnPosition, 1f);
		SoundManager.PlayWithDistAndSPR("StandardHeavySwing", spawnPosition, 1f);
	}
	public override void OnPulseActivate() {
		// The first pulse is swallowed entirely, including the base pulse behavior.
		if (isFirstAtk) {
			isFirstAtk = false;
			return;
		}
		base.OnPulseActivate();
		PoolManager.GetPoolItem<ParticleEffect>("AirSpinnerBurst").Emit(1, spawnPosition, sizeOverride);
		SoundManager.PlayWithDistAndSPR("WindCircle", spawnPosition, 1f);
	}
	public override void DestroyWard() {
		if (particleEffect != null) {
			particleEffect.Stop();
		}
		base.DestroyWard();
		// The closing effect and a sound pitched at 0.8–0.9 play after the base teardown, at the
		// stored spawn position.
		PoolManager.GetPoolItem<ParticleEffect>("SpinningAirBurst").Emit(1, spawnPosition, ParticleEffectOverrides.FlipX);
		string clipName = "TornadoEnd";
		Vector2? position = spawnPosition;
		float randPitchScaleOverride = UnityEngine.Random.Range(0.8f, 0.9f);
		SoundManager.PlayAudioWithDistance(clipName, position, null, 24f, -1f, randPitchScaleOverride, false);
	}
	public ParticleSystem particleEffect;
	private ParticleSystem windPartSys;
	private ParticleSystemOverride sizeOverride;
	private bool isFirstAtk = true;
}
