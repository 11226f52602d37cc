/*
 * Larger grate variant that keeps the base spawn chance of 0.02 and registers no tile grid of its
 * own. Instead it adds an AutoTiler for the 1024 ID on the Floor layer, and its prefab is cached
 * lazily in the same way as AirFloorGrateDeco's.
 */
using UnityEngine;

public class AirFloorGrateLargeDeco : AirFloorGrateBaseDeco {

	private static GameObject _prefab;

	public AirFloorGrateLargeDeco() : base() {
		dimensions = new GridDimensions(4,4,5,5);
		prefab = Prefab;
		autoTilers.Add(new AutoTiler(new int[1] {1024}, null, null, false, false, null, "Floor"));
	}

	public static GameObject Prefab {
		get {
			if(_prefab == null) {
				_prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/AirFloorGrateLarge.prefab");
			}
			return _prefab;
		}
	}
}
