/*
 * Plays a lightning particle burst at a given position and rotation, then deactivates its object
 * after a delay. Play shows the object, places it, starts every child particle system and runs
 * DelayedDisable.
 */
using System.Collections;
using UnityEngine;

public class LightningBlastEffect : MonoBehaviour {
	private static GameObject _prefab;

	private ChaosQuickStopwatch disableStopwatch = new ChaosQuickStopwatch(1f);

	private ParticleSystem[] effectEmitters;

	public static GameObject Prefab {
		get {
			// Loaded once on first access, then cached in the static field for all instances.
			if (_prefab == null) {
				_prefab = ChaosBundle.Get("Assets/Prefabs/Effects/Lightning/LightningBlastEffect.prefab");
			}
			return _prefab;
		}
	}

	private void Awake() {
		effectEmitters = GetComponentsInChildren<ParticleSystem>();
	}

	private void Start() {
		// Starts hidden, so the effect only appears through Play.
		base.gameObject.SetActive(value: false);
	}

	private IEnumerator DelayedDisable(float givenValue) {
		// A repeat Play during a wait only calls SetDelay again, so no second wait loop starts.
		if (disableStopwatch.IsRunning) {
			disableStopwatch.SetDelay(givenValue, true, true);
			yield break;
		}
		disableStopwatch.SetDelay(givenValue, true, true);
		while (disableStopwatch.IsRunning) {
			yield return null;
		}
		base.gameObject.SetActive(value: false);
	}

	public void Play(Vector3 position, Vector3 localEulerAngles) {
		base.gameObject.SetActive(value: true);
		base.transform.position = position;
		base.transform.localEulerAngles = localEulerAngles;
		for (int i = 0; i < effectEmitters.Length; i++) {
			effectEmitters[i].Play();
		}
		StartCoroutine(DelayedDisable(0.5f));
	}
}
