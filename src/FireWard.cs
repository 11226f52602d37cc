/*
 * Makes Ward fire-elemental: on start it bursts fire particles, a flame ring sized to the attack
 * collider, fire bursts and a sound. Later pulses repeat the particle burst and a sound. Empowered
 * wards emit faster particles.
 */
using UnityEngine;

public class FireWard : Ward {
	public static GameObject Prefab { get { return prefab ??= ChaosBundle.Get("Assets/Prefabs/AreaEffects/FireWard.prefab"); } }
	private static GameObject prefab;

	ParticleSystem firePartSys;
	bool isFirstAtk = true;

	public override void Awake() {
		base.Awake();
		element = ElementType.Fire;
		firePartSys = transform.Find("AttackPartSys").GetComponent<ParticleSystem>();
	}

	public override void Start() {
		// Set before base.Start so the speed is already in place when the opening burst emits.
		if(isEmpowered) {
			var main = firePartSys.main;
			main.startSpeed = 16;
		}
		
		base.Start();

		firePartSys.Emit(100);
		FlameBurst.CreateBurst(spawnPosition, string.Empty, string.Empty, 1, attackCollider.radius, true);
		PoolManager.GetPoolItem<FireBurst>().EmitDouble(25, spawnPosition);
		SoundManager.PlayAudioWithDistance("BlazingBlitzEnd", spawnPosition);
	}

	public override void OnPulseActivate() {
		// The first pulse is swallowed: base handling, particles and sound run only from the
		// second pulse on.
		if(isFirstAtk) {
			isFirstAtk = false;
			return;
		}

		base.OnPulseActivate();
		firePartSys.Emit(100);
		SoundManager.PlayAudioWithDistance("HomingMissile", spawnPosition, overridePitch: 1.15f);
	}

	public override void DestroyWard() {
		base.DestroyWard();
		// Plays after the base teardown, at the ward's spawn position.
		SoundManager.PlayAudioWithDistance("Fizzle", spawnPosition);
	}
}
