/*
 * Forwards private calls on this object to shared game systems: deactivating or destroying the
 * object, shaking the camera, playing audio, and adding or removing the object in static ally and
 * enemy lists.
 */
using UnityEngine;

public class MecanimEvents : MonoBehaviour
{
	void TurnOff()
	{
		this.gameObject.SetActive(false);
	}
		
	void DestroySelf()
	{
		GameObject.Destroy(this.gameObject);
	}
		
	void ShakeCamera(float shakeIntensity)
	{
		CameraController.ShakeCamera(shakeIntensity); 
	}

	void PlayAudio(string audioID)
	{
		SoundManager.PlayAudio (audioID);
	}
		
	void PlayAudioWithDistance(string audioID)
	{
		SoundManager.PlayAudioWithDistance(audioID, null, this.transform, 24f, -1f, SoundManager.StandardPitchRange, false); 
	}
		
	void AddToAlliesList()
	{
		// Checking Contains first keeps repeated calls from adding the same object to the allies
		// list twice.
		if (!GameController.allies.Contains(this.gameObject))
		{
			GameController.allies.Add(this.gameObject);
		}
	}
		
	void AddToEnemiesList()
	{
		Enemy.AddEnemy(this.gameObject);
	}
		
	void RemoveFromAlliesList()
	{
		GameController.allies.Remove(this.gameObject);
	}
		
	void RemoveFromEnemiesList()
	{
		GameController.enemies.Remove(this.gameObject);
	}
}
