/*
 * Shows a frost nova area burst with an attack that, by default, is enabled for one frame.
 * CreateFrostNova instantiates the prefab, stores the skill info and calls Activate. Awake caches
 * the shape and emission modules so SetRadius can resize the collider, particles and area sprite
 * together. Activate moves the nova, resizes it when the radius differs from 6, and plays the
 * animation and main emitter. It fires the attack unless disableAttack is set, and destroys the
 * object after one second when autoDestroy is on.
 */
using UnityEngine;

public class FrostNova : MonoBehaviour {
	static GameObject _prefab;
	public Animator anim;
	public Attack attack;
	public CircleCollider2D attackCollider;
	public SpriteRenderer areaSprite;
	public ParticleSystem mainEmitter, snowEmitter0, snowEmitter1, cloudEmitter;
	/// <summary>
	/// Unity's module structs refer back to their particle system, so setting fields on these
	/// cached copies changes the live emitters.
	/// </summary>
	ParticleSystem.ShapeModule mainEmitterShape, snowEmitterShape0, snowEmitterShape1, cloudEmitterShape;
	ParticleSystem.EmissionModule mainEmitMod, snowEmitMod0, snowEmitMod1, cloudEmitMod;
	public bool disableAttack;
	public float radius = 6f;
	public bool autoDestroy = true;

	public static GameObject Prefab {
		get {
			if (_prefab == null) {				
				_prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FrostNova.prefab");
			}
			return _prefab;
		}
	}

	public void Awake() {
		mainEmitterShape = mainEmitter.shape;
		snowEmitterShape0 = snowEmitter0.shape;
		snowEmitterShape1 = snowEmitter1.shape;
		cloudEmitterShape = cloudEmitter.shape;
		mainEmitMod = mainEmitter.emission;
		snowEmitMod0 = snowEmitter0.emission;
		snowEmitMod1 = snowEmitter1.emission;
		cloudEmitMod = cloudEmitter.emission;
	}

	public void Start() {
		if (disableAttack) { attack.enabled = false; }
	}

	public void SetAttackInfo(string skillCat, string skillID, int level = 1) {
		attack.SetAttackInfo(skillCat, skillID, level);
	}

	public void Activate( Vector3 position, float radius = 6f) {
		transform.position = position;
		// At the default 6, SetRadius is skipped and the prefab's own sizes and burst counts are
		// used.
		if (radius != 6f) { SetRadius( radius ); }
		anim.Play("Enabled", -1, 0f);
		mainEmitter.Play();
		if (!disableAttack) {
			attack.EnableForOneFrame();
		}
		if (autoDestroy) {
			Disable();
		}
	}

	public void SetRadius( float radius) {
		attackCollider.radius = radius;
		mainEmitterShape.radius = radius;
		snowEmitterShape0.radius = radius;
		snowEmitterShape1.radius = radius;
		cloudEmitterShape.radius = radius;
		// Burst counts grow with radius and are rounded up. Radius 4 gives 20 main, 60 and 14
		// snow, 7 cloud particles, and a sprite scale of 1.
		mainEmitMod.SetBursts(new ParticleSystem.Burst[]{ new ParticleSystem.Burst(0f, (short)Mathf.CeilToInt(5f*radius)) });
		snowEmitMod0.SetBursts(new ParticleSystem.Burst[]{ new ParticleSystem.Burst(0f, (short)Mathf.CeilToInt(15f*radius)) });
		snowEmitMod1.SetBursts(new ParticleSystem.Burst[]{ new ParticleSystem.Burst(0f, (short)Mathf.CeilToInt(3.33f*radius)) });
		cloudEmitMod.SetBursts(new ParticleSystem.Burst[]{ new ParticleSystem.Burst(0f, (short)Mathf.CeilToInt(1.66f*radius)) });
		areaSprite.transform.localScale = new Vector3(0.25f * radius, 0.25f * radius, 1f);
	}

	public void Disable() {
		Destroy(gameObject, 1f);
	}

	public static FrostNova CreateFrostNova(Vector3 givenPosition, float givenRadius = 6f, string skillCategory = "", string skillID = "", int level = 1) {
		FrostNova clone = Globals.ChaosInst<FrostNova>(Prefab);
		clone.SetAttackInfo(skillCategory, skillID, level);
		clone.Activate(givenPosition, givenRadius);
		return clone;
	}
}
