/*
 * Ice blast effect: Awake finds its animator, the AttackBox child's Attack and box collider, and
 * every child particle system. Blast restarts the Blast animation, and ToggleAttack only switches
 * the box off. EndAllAttacks deactivates the attack object, stops the particles and destroys the
 * blast after destroyDelay.
 */
using UnityEngine;

public class FrostBlast : MonoBehaviour {
	static GameObject prefab;
	[HideInInspector]public Animator anim;
	[HideInInspector]public Attack attack;
	[HideInInspector]public BoxCollider2D attackBox;
	ParticleSystem[] partSys;
	float destroyDelay = 1.5f;

	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FrostBlast.prefab"));
		}
	}

	void Awake() {
		anim = GetComponent<Animator>();
		attack = transform.Find("AttackBox").GetComponent<Attack>();
		attackBox = attack.gameObject.GetComponent<BoxCollider2D>();
		partSys = GetComponentsInChildren<ParticleSystem>();
	}

	void Start() {
		SoundManager.PlayAudioWithDistance(originTrans: null, audioID: "FrostBlast", soundOrigin: transform.position, maxDistFromListener: 24f, overridePitch: 1f);
	}

	public void Blast() {
		anim.Play ("Blast", -1, 0f);
	}

	public void ToggleAttack() {
		attackBox.enabled = false;
	}

	public void EndAllAttacks() {
		attack.gameObject.SetActive (false);
		for (int i = 0; i < partSys.Length; i++) {
			// Entries destroyed since Awake are skipped rather than stopped.
			if (partSys [i] != null) {
				partSys [i].Stop ();
			}
		}
		Destroy(gameObject, destroyDelay);
	}
}
