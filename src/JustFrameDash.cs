/*
 * Item that, while active, attaches a JustFrameDashListener to its player: Activate instantiates
 * the lazily loaded listener prefab under the player's transform and passes it the player, and
 * Deactivate destroys it.
 */
using Chaos;
using UnityEngine;

public class JustFrameDash : Item
{
	public JustFrameDash()
	{
		ID = staticID;
		category = Item.Category.Defense;
	}

	public static GameObject Prefab
	{
		get
		{
			if (_prefab == null)
			{
				_prefab = ChaosBundle.Get("Assets/Prefabs/Items/JustFrameDashListener.prefab");
			}
			return _prefab;
		}
	}

	public override void Activate()
	{
		if (!SetParentAsPlayer())
		{
			return;
		}
		dashListener = Globals.ChaosInst<JustFrameDashListener>(JustFrameDash.Prefab, parentPlayer.playerObjTrans, null, null);
		dashListener.player = parentPlayer;
	}

	public override void Deactivate()
	{
		if (dashListener != null)
		{
			UnityEngine.Object.Destroy(dashListener.gameObject);
		}
	}

	public static string staticID = "JustFrameDash";
	private static GameObject _prefab;
	private JustFrameDashListener dashListener;
}
