/*
 * A Beam subtype whose only addition is lazily loading and caching its prefab.
 */
using UnityEngine;

public class WindBeam : Beam {
	private static GameObject prefab;
	public WindBeam() {
	}
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WindBeam.prefab"));
		}
	}
}
