/*
 * A brief slam hitbox: on Start it plays a sound pitched down to 0.7–0.75 and starts a 0.125
 * stopwatch, and once that stops Update disables the collider and destroys the object half a
 * second later.
 */
using UnityEngine;

public class WindSlam : MonoBehaviour {
	private static GameObject prefab;
	public WindSlam() {
	}
	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/WindSlam.prefab"));
		}
	}
	private void Start() {
		atkStopwatch.IsRunning = true;
		string clipName = audioStr;
		Vector2? position = base.transform.position;
		float randPitchScaleOverride = UnityEngine.Random.Range(0.7f, 0.75f);
		SoundManager.PlayAudioWithDistance(clipName, position, null, 24f, -1f, randPitchScaleOverride, false);
	}
	private void Update() {
		if (destroyQueued || atkStopwatch.IsRunning) {
			return;
		}
		// The flag makes sure the collider shutdown and Destroy are queued just once.
		destroyQueued = true;
		attackCol.enabled = false;
		Destroy(gameObject, 0.5f);
	}
	private static string audioStr = "WindArrowEnd";
	public Attack attack;
	public CircleCollider2D attackCol;
	private bool destroyQueued;
	private ChaosQuickStopwatch atkStopwatch = new ChaosQuickStopwatch(0.125f);
}
