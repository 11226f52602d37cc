/*
 * Plays a falling icicle. Emit places it, randomizes its sprite and fall speed, and starts the
 * fall animation partway through according to distance. With the flash option, the animation is
 * held at speed zero while Update drives a shader flash for 0.1 seconds, then restores the cached
 * speed.
 */
using UnityEngine;
using Chaos;

public class BlizzardIcicle : MonoBehaviour {

	static GameObject _prefab = null;
	public static GameObject Prefab {
		get { return _prefab != null ? _prefab : _prefab = ChaosBundle.Get("Assets/Prefabs/Effects/Ice/BlizzardIcicle.prefab"); }
	}

	public Animator anim;

	float flashDuration = 0.1f;
	ChaosQuickStopwatch flashStopwatch = new ChaosQuickStopwatch(1f);
	bool playingFlashEffect;
	float cachedAnimSpeed;

	SpriteRandomizer spriteRandomizer;
	Material spriteMaterial;

	void Awake() {
		anim = this.GetComponent<Animator>();
		Transform spriteTF = transform.Find("Sprite");
		spriteRandomizer = spriteTF.GetComponent<SpriteRandomizer>();
		spriteMaterial = spriteTF.GetComponent<SpriteRenderer>().material;
	}

	void Update() {
		if (playingFlashEffect) {
			spriteMaterial.SetFloat("_FlashAmount", 1f - flashStopwatch.TimePercentage + 0.1f);
			if (!flashStopwatch.IsRunning) {
				playingFlashEffect = false;
				anim.speed = cachedAnimSpeed;
				cachedAnimSpeed = 0f;
			}
		}
	}

	public void Emit(Vector3 position, float distance, bool playFlashEffect = true) {
		gameObject.SetActive(true);
		transform.position = position;
		spriteRandomizer.Randomize();
		anim.speed = UnityEngine.Random.Range(2f, 5f);
		if (playFlashEffect) {
			// The random speed is kept here because it is set to zero during the flash and
			// restored in Update once the stopwatch stops.
			cachedAnimSpeed = anim.speed;
			anim.speed = 0f;
			playingFlashEffect = true;
			flashStopwatch.SetDelay(flashDuration);
		}
		// The start time is 1 minus distance times 0.09, clamped. A distance of 5 starts at 0.55,
		// and distances of about 11.1 or more start at 0.
		anim.Play("Fall", -1, 1f - Mathf.Clamp01(distance * 0.09f));
	}

	public void PlayBreakEffect() {
		// Takes a pooled break effect and emits 15 particles at the icicle's current spot.
		ParticleEffect floorBreakEffect = PoolManager.GetPoolItem<ParticleEffect>("IcicleFloorBreakEffect");
		floorBreakEffect.Emit(particleCount: 15, position: this.transform.position);
	}

	public void DisableGameObject() {
		gameObject.SetActive(false);
	}
}
