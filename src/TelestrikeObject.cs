/*
 * Keeps its object listed in GameController.allies from Awake until destruction.
 */
using UnityEngine;

public class TelestrikeObject : MonoBehaviour
{
	public void Awake()
	{
		GameController.allies.Add(base.gameObject);
	}

	public void OnDestroy()
	{
		GameController.allies.Remove(base.gameObject);
	}
}
