/*
 * A 4-by-4 grate whose spawn chance of 0.18 replaces the base 0.02, because this constructor runs
 * after the base one. Its grid writes the 1024 floor ID into the inner 2-by-2 cells and 0 into the
 * surrounding ring.
 */
using UnityEngine;

public class AirFloorGrateDeco : AirFloorGrateBaseDeco {

	private static GameObject _prefab;

	public AirFloorGrateDeco() : base() {
		dimensions = new GridDimensions(4,4,4,4);
		spawnChance = 0.18f;
		prefab = Prefab;

		gridDecoGroups.Add("AirFloorHallwayGrate0",new TileSetIDGridDecorator(new int[4,4]
		{
			{0,0,0,0},
			{0,1024,1024,0},
			{0,1024,1024,0},
			{0,0,0,0}
		},
		new string[4,4]
		{
			{"Floor","Floor","Floor","Floor"},
			{"Floor","Floor","Floor","Floor"},
			{"Floor","Floor","Floor","Floor"},
			{"Floor","Floor","Floor","Floor"}
		}));
	}

	public static GameObject Prefab {
		// Loads the prefab once and caches it in a static field shared by all instances; a null
		// result, or a destroyed Unity object comparing equal to null, makes the next access load
		// it again.
		get {
			if(_prefab == null) {
				_prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/AirFloorGrate.prefab");
			}
			return _prefab;
		}
	}
}
