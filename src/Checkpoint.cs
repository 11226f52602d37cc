/*
 * Sets lastCheckpoint on the Player parent of a floor-contact collider that enters here to this
 * position.
 */
using UnityEngine;

public class Checkpoint : MonoBehaviour {

	public void OnTriggerEnter2D(Collider2D col) {
		if (col.gameObject.name == "AllyFloorContact") {
			Player player = col.transform.parent.GetComponent<Player>();
			if (player == null) { return; }
			player.lastCheckpoint = transform.position;
		}
	}
}
