/*
 * Pickup that resets a touching player's cooldowns, adds 100 overdrive progress, plays a sound,
 * attaches a mana effect to that player and then disables itself. The effect prefab is loaded once
 * and shared by all instances.
 */
using UnityEngine;

public class ManaPowerup : PickupItem
{
	public static GameObject effectPrefab;

	public float overdriveRecoverAmount = 100;

	public override void Awake()
	{
		base.Awake();
		Reset();

		if (effectPrefab == null)
		{
			effectPrefab = ChaosBundle.Get("Assets/Prefabs/Effects/ManaEffect.prefab");
		}
	}

	void OnTriggerStay2D(Collider2D other)
	{
		// The collider tagged "Player" sits on a child object, so the Player component is looked
		// up on its parent.
		if ((other.gameObject.tag == "Player") && (other.transform.parent != null))
		{
			var player = other.transform.parent.GetComponent<Player>();

			if (player != null)
			{
				player.ResetPlayerCooldowns(true);
				player.OverdriveProgress += overdriveRecoverAmount;
				SoundManager.PlayAudio("Powerup", 1, false);
				UnityEngine.Object.Instantiate(effectPrefab, player.transform.position, Quaternion.identity).transform.SetParent(player.transform);

				Disable();
			}
		}
	}
}
