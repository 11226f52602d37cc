using UnityEngine;
using Chaos;
using Chaos.AnimatorExtensions;

/// <summary>
/// Pooled one-shot animation that turns its own object off once its clip has played.
/// </summary>
public class AnimEffect : MonoBehaviour {

	public Animator anim;

	public string defaultAnimName = string.Empty;

	Vector3 initialLocalEulerAngles;
	string queuedAnimName = null;
	float queuedAnimTime = 0f;
	float queuedAnimSpeed = 1f;

	public bool playing;
	public bool skipAnimCheck;
	public bool ignoreAnimCheck;

	public virtual void Awake() {
		anim = GetComponentInChildren<Animator>();
		initialLocalEulerAngles = transform.localEulerAngles;
	}

	void Start() {
		// An effect not started by Play before its first frame goes back to the pool inactive.
		if (!playing) gameObject.SetActive(false);
	}

	public virtual void Play(Vector3 position = default(Vector3), string animName = "", float normalizedTime = 0f, Vector2 randomStartingRange = default(Vector2), float animSpeed = 1, float givenScale = 1, Vector3? localEulerAngles = null) {
		gameObject.SetActive(true);
		playing = true;
		transform.position = position;
		transform.localScale = Vector3.one * givenScale;
		// Any non-zero range replaces normalizedTime with a random start within it.
		if (randomStartingRange != Vector2.zero) {
			normalizedTime = UnityEngine.Random.Range(randomStartingRange.x, randomStartingRange.y);
		}

		// Rotation is reset first so a rotation from an earlier use does not carry into this one.
		transform.localEulerAngles = initialLocalEulerAngles;
		if (localEulerAngles != null) {
			transform.localEulerAngles = localEulerAngles.Value;
		}

		if (animName == string.Empty) {
			animName = defaultAnimName;
		}

		queuedAnimName = animName;
		queuedAnimTime = normalizedTime;
		queuedAnimSpeed = animSpeed;
		// ready for pooling shortly so preventing anim from finishing and triggering the playing false
		// next frame when it still might be active in prepooling
		skipAnimCheck = true;
	}

	public void PlayAnim(string animName, float normalizedTime = 0f) {
		gameObject.SetActive(true);
		playing = true;
		anim.Play(animName, -1, normalizedTime);
		queuedAnimName = animName;
		queuedAnimTime = normalizedTime;
		queuedAnimSpeed = 1f;
		// ready for pooling shortly so preventing anim from finishing and triggering the playing false
		// next frame when it still might be active in prepooling
		skipAnimCheck = true;
	}

	void LateUpdate() {
		if (playing && gameObject.activeSelf && queuedAnimName != null) {
			anim.speed = queuedAnimSpeed;
			// The queued clip starts in LateUpdate, once the object is active, and that frame
			// skips the finished check.
			anim.Play(queuedAnimName, -1, queuedAnimTime);
			queuedAnimName = null;
			queuedAnimTime = 0f;
			queuedAnimSpeed = 1f;
			return;
		}

		// With ignoreAnimCheck set, the effect stays active until turned off from outside.
		if (ignoreAnimCheck) return;

		if (skipAnimCheck) {
			skipAnimCheck = false;
			return;
		}

		if (playing && anim.AnimPlayed()) {
			gameObject.SetActive(false);
			playing = false;
		}
	}

	public float GetAnimTime() {
		return anim.GetAnimTime();
	}
}
