/*
 * Releases ten birds from the assigned emitter once, the first time a player floor-contact
 * collider enters this trigger.
 */
using UnityEngine;

public class AirBossBirdTrigger : MonoBehaviour {	
	private bool triggered;
	public ParticleSystem birdEmitter;
	
	public void OnTriggerEnter2D(Collider2D col) {
		if (triggered) { return; }
		if (col.gameObject.tag != "Player") { return; }
		if (col.gameObject.name != "AllyFloorContact" && col.gameObject.name != "IgnoreFloorContact") { return; }
		triggered = true;
		// Release birds
		birdEmitter.Emit(10);
	}
}
