/*
 * Keeps a burn particle system a quarter unit above its entity each late frame, keeping its own
 * depth. It bursts ten particles on request and destroys itself once the entity is gone.
 */
using UnityEngine;

public class BurnEffect : MonoBehaviour {

	public Entity entity;

	private ParticleSystem burnEmitter;

	public void Burst() {
		burnEmitter.Emit(10);
	}

	public void Disable() {
		if (gameObject != null) Destroy(gameObject);
	}

	void Awake() {
		burnEmitter = GetComponent<ParticleSystem>();
	}

	void LateUpdate() {
		if (entity != null) {
			transform.position = new Vector3(entity.transform.position.x, entity.transform.position.y + 0.25f, transform.position.z);
		} else {
			Disable();
		}
	}
}
