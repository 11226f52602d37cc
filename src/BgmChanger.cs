/*
 * Switches the background music when the player's floor contact enters the trigger, and can
 * deactivate itself afterwards.
 */
using UnityEngine;

public class BgmChanger : MonoBehaviour {
	public string triggerBgmName = string.Empty;
	public bool autoDisable = false;
	private bool triggered;
	private string targetName = "AllyFloorContact";
	private string targetTag = "Player";
	
	public void OnTriggerEnter2D(Collider2D col) {
		if (triggered) { return; }
		// Check name and tag
		if (col.name != targetName) { return; }
		if (!col.gameObject.CompareTag(targetTag)) { return; }
		//
		triggered = true;
		SoundManager.PlayBGM(triggerBgmName);
		//
		if (autoDisable) { gameObject.SetActive(false); }
	}
	
	/// <summary>
	/// The flag clears only when that same player floor contact leaves, so entering again replays
	/// the track.
	/// </summary>
	public void OnTriggerExit2D(Collider2D col) {
		if (!triggered) { return; }
		if (col.name == targetName && col.gameObject.CompareTag(targetTag)) {
			triggered = false;
		}
	}
}
