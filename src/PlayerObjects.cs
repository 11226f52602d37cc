/*
 * Keeps one instance across scene loads; any later copy destroys its own game object in Awake.
 */
using UnityEngine;

public class PlayerObjects : MonoBehaviour
{
	public PlayerObjects Instance { get { return instance; } }
	static PlayerObjects instance;

	private void Awake()
	{
		if (instance != null && instance != this)
		{
			Destroy(this.gameObject);
			return;
		}
		else
		{
			instance = this;
		}

		DontDestroyOnLoad(this.gameObject);
	}
}
