/*
 * Plain record of one candidate target: its distance, world and hurt-box positions, entity,
 * transforms and game object, all set once in the constructor and left public.
 */
using UnityEngine;

public class TargetInfo
{
	public float distance;
	public Vector3 position;
	public Vector3 hurtBoxPosition;
	public Entity entity;
	public Transform transform;
	public Transform hurtBoxTransform;
	public GameObject gameObject;

	public TargetInfo(float dist, Vector3 pos, Vector3 hurtBoxPos, Entity entityScript, Transform trans, Transform hurtBoxTrans, GameObject gameObj)
	{
		distance = dist;
		position = pos;
		hurtBoxPosition = hurtBoxPos;
		entity = entityScript;
		transform = trans;
		hurtBoxTransform = hurtBoxTrans;
		gameObject = gameObj;
	}
}
