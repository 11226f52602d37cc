/*
 * An area object whose code here handles just its lifetime: Start begins a 3-second stopwatch and
 * Update destroys the object once it stops, with the prefab loaded lazily on first access.
 */
using UnityEngine;

public class WindWall : MonoBehaviour {
	public WindWall() {
	}
	public static GameObject Prefab {
		get {
			if (_prefab == null) {
				_prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WindWall.prefab");
			}
			return _prefab;
		}
	}
	private void Start() {
		lifeTimeStopwatch = new ChaosQuickStopwatch(lifeTime);
		lifeTimeStopwatch.IsRunning = true;
	}
	private void Update() {
		if (!lifeTimeStopwatch.IsRunning) {
			Destroy(gameObject);
		}
	}
	public NegateProjectiles negateProjectiles;
	public Attack attack;
	private ChaosQuickStopwatch lifeTimeStopwatch;
	private static GameObject _prefab;
	private float lifeTime = 3f;
}
