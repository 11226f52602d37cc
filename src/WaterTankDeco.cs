/*
 * Sets up the water tank prefab on dimensions (1, 1, 2, 2) at a 0.02 chance once ten placement
 * tests pass. It then runs the MarkFloorDoodadAsHasDoodad and MarkAsObstacle auto-tilers. Both
 * furnaces also build it as an aux deco.
 */
using UnityEngine;

public class WaterTankDeco : Decoration {
	private static GameObject _prefab;

	public WaterTankDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f) {
		dimensions = new GridDimensions(1, 1, 2, 2);
		spawnPrefab = true;
		spawnPrefabOnEveryTile = false;
		spawnChance = 0.02f;
		minDupeDistance = 8f;
		globalSpawnGroup = "WaterTank";
		prefab = Prefab;
		prefabWorldOffsetX = 1f;
		prefabWorldOffsetY = 1f;

		placementTests.Add(TerrainTypeTest.Floor);
		placementTests.Add(AdjTileTest.NoObstacleSouth2);
		placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
		placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
		placementTests.Add(AdjTileTest.NoPitSurround3);
		placementTests.Add(HasEnemyTest.NoEnemyTest);
		placementTests.Add(RoomStubTest.NotHallway);
		placementTests.Add(ConnectionTypeTest.None);
		placementTests.Add(ObstacleTest.IsNotObstacleTest);
		placementTests.Add(AdjTileTest.WallNorthRow0);

		autoTilers.Add(AutoTiler.MarkFloorDoodadAsHasDoodad);
		autoTilers.Add(AutoTiler.MarkAsObstacle);
	}

	public static GameObject Prefab {
		// Lazy static cache like the furnaces; a null or destroyed object triggers another load.
		get {
			if (_prefab == null) {
				_prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Fire/WaterTank.prefab");
			}
			return _prefab;
		}
	}
}
