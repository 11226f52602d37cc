/*
 * Adds overdrive to a player standing inside the zone at odIncAmount per second; for example, 7
 * per second over 0.5 s gives 3.5. On entry, a per-player stopwatch limits the powerup sound and
 * effect to once a second. Players whose overdrive is already ready are ignored.
 */
using UnityEngine;

public class OverdriveRegenZone : MonoBehaviour
{
	Player currentPlayer;
	/// <summary>
	/// One stopwatch ID per player, indexed by playerID, so IDs are expected to be 0 or 1.
	/// </summary>
	int[] cswArr = new int[2];
	public float odIncAmount = 7f;
	void OnTriggerStay2D (Collider2D givenCol)
	{
		if(PlayerCheck(givenCol))
			currentPlayer.OverdriveProgress += Time.deltaTime * odIncAmount;
	}
	void OnTriggerEnter2D (Collider2D givenCol)
	{
		if(PlayerCheck(givenCol))
		{
			if(!ChaosStopwatch.Check(cswArr[currentPlayer.playerID])) return;
			cswArr[currentPlayer.playerID] = ChaosStopwatch.Begin(1f);
			SoundManager.PlayAudio("Powerup");
			Object.Instantiate(ManaPowerup.effectPrefab, currentPlayer.transform.position, Quaternion.identity).transform.SetParent(currentPlayer.transform);
		}
	}
	bool PlayerCheck (Collider2D givenCol)
	{
		// The collider must be on a player layer and have a parent that carries the Player
		// component.
		if((1 << givenCol.gameObject.layer & ChaosCollisions.layerPlayer) == 0 || givenCol.transform.parent == null) return false;
		currentPlayer = givenCol.transform.parent.GetComponent<Player>();
		return currentPlayer != null && !currentPlayer.overdriveReady;
	}
}
