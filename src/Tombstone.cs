/*
 * Places a marker at a random spot near an entity. It destroys the marker once the entity is gone
 * or its state machine's current state name no longer contains "Dead".
 */
using UnityEngine;

public class Tombstone : MonoBehaviour {

	[HideInInspector]
	public Entity entity;

	void Update(){
		if(entity == null || !entity.fsm.currentStateName.Contains("Dead")){
			Destroy(gameObject);
		}
	}

	public void Instantiate(Entity newEntity, Transform parentTrans){
		entity = newEntity;
		// Each axis offset is 0.6 to 1 unit on a randomly chosen side, so the marker never sits
		// within 0.6 of the parent on either axis.
		float offSetX = Random.Range(0,2) == 1 ? Random.Range(-1f, -0.6f) : Random.Range(0.6f, 1f);
		float offSetY = Random.Range(0,2) == 1 ? Random.Range(-1f, -0.6f) : Random.Range(0.6f, 1f);
		transform.position = new Vector3(parentTrans.position.x+offSetX, parentTrans.position.y+offSetY, parentTrans.position.z);
	}
}
