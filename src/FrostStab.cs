/*
 * Waits attackDelay seconds after Start, then plays the Stab animation and swing sound once.
 * Reset, guarded to run only once, jumps the Stab animation to 70% of its length.
 */
using UnityEngine;

public class FrostStab : MonoBehaviour {
	static GameObject prefab;
	public Animator anim;
	public Attack attack;
	int attackStopwatchID;
	bool attackCompleted, resetQueued;
	public float attackDelay = 1f;

	public static GameObject Prefab {
		get {
			return prefab ?? (prefab = ChaosBundle.Get("Assets/Prefabs/AreaEffects/FrostStab.prefab"));
		}
	}

	void Start() {
		attackStopwatchID = ChaosStopwatch.Begin(attackDelay);
	}

	void FixedUpdate() {
		// attackCompleted stops further stopwatch checks once the stab has played.
		if (attackCompleted) { return; }
		if (ChaosStopwatch.Check(attackStopwatchID)) {
			attackCompleted = true;
			anim.Play("Stab", -1, 0f);
			SoundManager.PlayAudioWithDistance(originTrans: null, audioID: "IceSwordSwing", soundOrigin: transform.position, maxDistFromListener: 24f, overridePitch: SoundManager.StandardPitchRange);
		}
	}

	public void Reset() {
		if (resetQueued) { return; }
		resetQueued = true;
		anim.Play("Stab", -1, 0.7f);
	}
}
