/*
 * Controls a fire blast effect whose child attack trigger stays enabled only while the attack is
 * in progress. Blast, CircleBlast and Breath play animations and sounds or switch the attack's
 * knockback overwrite, while EndAllAttacks ends the attack, leaves smoke and destroys the object
 * after a short delay. FixedUpdate re-syncs the trigger with attackInProgress every physics step.
 */
using UnityEngine;

public class FireBlast : MonoBehaviour {
	public static GameObject Prefab { get { return prefab ??= ChaosBundle.Get("Assets/Prefabs/AreaEffects/FireBlast.prefab"); } }
	private static GameObject prefab;

	[HideInInspector]
	public Animator anim;

	[HideInInspector]
	public Attack attack;
	private BoxCollider2D attackTrigger;
	private bool attackInProgress;

	public bool skipParticleEmission;
	public int particleCountOverride;

	ParticleSystem[] pEmitters;

	// Use this for initialization
	void Awake() {
		anim = GetComponent<Animator>();
		// Requires a child named FireBlastAttack holding an Attack and a BoxCollider2D.
		attack = transform.Find("FireBlastAttack").GetComponent<Attack>();
		attackTrigger = attack.gameObject.GetComponent<BoxCollider2D>();
		attackInProgress = true;

		// Collected in Awake so Start can still switch them off after skipParticleEmission is set.
		pEmitters = transform.GetComponentsInChildren<ParticleSystem>();
	}
	void Start() {
		if(skipParticleEmission) {
			for(int i = 0; i < pEmitters.Length; i++) {
				pEmitters[i].gameObject.SetActive(false);
			}
		}
	}

	public void Blast() {
		anim.Play("Blast", -1, 0);
		SoundManager.PlayWithDistAndSPR("FireBlast", transform.position, 1);
	}

	public void CircleBlast() {
		// The circle variant keeps the attack's own knockback; Breath turns that back off.
		attack.disableKnockbackOverwrite = true;
		anim.Play("CircleBlast", -1, 0);
		SoundManager.PlayAudioWithDistance("FireBlastODStart", transform.position, maxDistFromListener: 24);
	}

	public void Breath() {
		attack.disableKnockbackOverwrite = false;
	}

	void Update() {
		if(!attackInProgress) {
			// Once attacks end, Idle is forced every frame until the object is destroyed.
			anim.Play("Idle");
		}
	}

	void FixedUpdate() {
		// Because this runs each physics step, ToggleAttack's disable lasts only until the next
		// step while attackInProgress is still true.
		attackTrigger.enabled = attackInProgress;
	}

	public void ToggleAttack() {
		attackTrigger.enabled = false;
	}

	public void EndAllAttacks() {
		attackInProgress = false;
		// Smoke plumes are placed in local space, 3 units up and 5 units up to either side, so
		// they follow the blast's rotation.
		Destroy(gameObject, 1.45f);
		PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(10, transform.TransformPoint(Vector3.up * 3), SmokeEmitter.SmokeMedOverride);
		PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(7, transform.TransformPoint(Vector3.up * 5 + Vector3.right), SmokeEmitter.SmokeMedOverride);
		PoolManager.GetPoolItem<ParticleEffect>("SmokeEmitter").Emit(7, transform.TransformPoint(Vector3.up * 5 + Vector3.left), SmokeEmitter.SmokeMedOverride);
	}
}
