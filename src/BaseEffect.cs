/*
 * Each late frame, keeps an effect on an entity's hurt box, or else on a transform plus offset,
 * and destroys the effect once neither target remains.
 */
using UnityEngine;

public class BaseEffect : MonoBehaviour {

	public Entity entity;
	public Transform followTrans;
	public Vector3 followOffset;

	public virtual void LateUpdate() {
		if (entity != null) {
			transform.position = entity.hurtBoxTransform.position;
		} else if (followTrans != null) {
			transform.position = followTrans.position + followOffset;
		} else {
			Disable();
		}
	}

	public virtual void Disable() {
		if (gameObject != null) Destroy(gameObject);
	}
}
