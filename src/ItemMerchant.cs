/*
 * Fills a merchant's shop when it starts. Five item-store entries go in a row below the merchant,
 * and one heal-store entry goes at an offset chosen by isFinalScene. Each entry is tied to the Npc
 * on the child named Merchant. Both prefabs load from ChaosBundle into one dictionary shared by
 * all instances.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemMerchant : MonoBehaviour
{
	public static string itemPrefabPath = "Assets/Prefabs/Items/";
	public static string itemPrefabName = "ItemStoreItem.prefab";
	public static string healPrefabName = "HealStoreItem.prefab";

	public static Dictionary<string, GameObject> PrefabDict
	{
		// Built on the first read and reused afterwards; keys are the prefab file names, which
		// SpawnStoreItem passes as givenKey.
		get => prefabDict ?? (prefabDict = new Dictionary<string, GameObject>()
		{
			{ itemPrefabName, ChaosBundle.Get(itemPrefabPath + itemPrefabName) },
			{ healPrefabName, ChaosBundle.Get(itemPrefabPath + healPrefabName) }
		});
	}
	static Dictionary<string, GameObject> prefabDict;
	/// <summary>
	/// Offsets from the merchant: x runs from -3.25 to 3.25 in steps of 1.625, all at y = -1.
	/// </summary>
	private static Vector2[] spawnPosArr = new Vector2[] { new Vector2(-3.25f, -1f), new Vector2(-1.625f, -1f), new Vector2(0f, -1f), new Vector2(1.625f, -1f), new Vector2(3.25f, -1f) };
	private static Vector2 healPotionLoc = new Vector2(-5, 2);
	private static Vector2 healPotionFinal = new Vector2(2, 2);

	private Npc currentNPC;
	private Vector2 currentPosition;

	public bool isFinalScene;

	void Start()
	{
		currentNPC = transform.Find("Merchant").GetComponent<Npc>();
		currentPosition = transform.position;
		for (int i = 0, max = spawnPosArr.Length; i < max; i++)
		{
			SpawnStoreItem(currentPosition + spawnPosArr[i], itemPrefabName);
		}
		SpawnStoreItem(currentPosition + (isFinalScene ? healPotionFinal : healPotionLoc), healPrefabName);
	}

	private void SpawnStoreItem(Vector2 givenPosition, string givenKey)
	{
		// Each entry is parented to this merchant, and its parentNpc is set to the cached Npc.
		var current = Globals.ChaosInst<StoreItem>(PrefabDict[givenKey], transform, (Vector3)givenPosition);
		current.parentNpc = currentNPC;
	}
}
