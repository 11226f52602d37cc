/*
 * Loads the effect object once from the asset bundle and caches it statically, then shows either
 * the speed or the slow particle child depending on isBuff.
 */
using UnityEngine;

public class BabylonScalesEffect : BaseEffect {
	static GameObject prefab = null;
	public static GameObject Prefab {
		get { return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/Effects/BabylonScalesEffect.prefab")); }
	}

	private ParticleSystem speedPartSys;
	private ParticleSystem slowPartSys;

	public bool isBuff;

	void Awake() {
		speedPartSys = transform.Find("SpeedEffect").GetComponent<ParticleSystem>();
		slowPartSys = transform.Find("SlowEffect").GetComponent<ParticleSystem>();
	}

	/// <summary>
	/// Start runs after Awake, so a caller can set isBuff after spawning and before it runs.
	/// </summary>
	void Start() {
		speedPartSys.gameObject.SetActive(isBuff);
		slowPartSys.gameObject.SetActive(!isBuff);
	}
}
