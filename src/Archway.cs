/*
 * On start, may place a barricaded door over this archway; the door prefab is loaded once and then
 * shared.
 */
using UnityEngine;

public class Archway : MonoBehaviour {
	public float barricadeChance = 0;
	public static GameObject _barricadePrefab = null;
	public static GameObject BarricadePrefab {
		get {
			if (_barricadePrefab == null) {
				_barricadePrefab = ChaosBundle.Get("Assets/Prefabs/Environment/CastleBase/BarricadedDoor.prefab");
			}
			return _barricadePrefab;
		}
		set { }
	}
	private void Start() {
		// Random.value lies in [0,1], so a chance of 1 always spawns a door.
		if (barricadeChance != 0 && Random.value <= barricadeChance) {
			GameObject barricade = Instantiate(BarricadePrefab, transform.position + new Vector3(0, 0.375f, 0), Quaternion.identity);
		}
	}
}
