/*
 * Caches its prefab on first use and, when playHitEffect is set, restarts the Hit animation from
 * its first frame.
 */
using UnityEngine;

public class FlameWolfEffect : MonoBehaviour {
	static GameObject prefab;
	public Animator anim;
	public bool playHitEffect;

	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FlameWolfEffect.prefab"));
		}
	}

	void Start() {
		if (playHitEffect) {
			anim.Play("Hit", -1, 0f);		
		}
	}
}
