/*
 * Spawns the AirFlag prefab on a single floor tile with floor to its east and west and a wall
 * directly north on row 0. The tile must also be free of floor doodads, obstacles, connections,
 * nearby pits and enemies.
 */
using UnityEngine;

public class AirFlagDeco : Decoration {
	public AirFlagDeco() : base(0,0,MapOrdinalDirections.SouthEast) {
		prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/AirFlag.prefab");
		spawnChance = 0.15f;
		spawnPrefab = true;
		prefabWorldOffsetX = 0f;
		prefabWorldOffsetY = 0f;
		minDupeDistance = 3f;
		globalSpawnGroup = "AirFlagDeco";
		
		dimensions = new GridDimensions(1, 1, 1, 1);
		
		placementTests.Add(TerrainTypeTest.Floor);
		placementTests.Add(AdjTileTest.FloorEast);
		placementTests.Add(AdjTileTest.FloorWest);
		placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
		placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
		placementTests.Add(ObstacleTest.IsNotObstacleTest);
		placementTests.Add(ConnectionTypeTest.None);
		placementTests.Add(AdjTileTest.WallNorthRow0);
		placementTests.Add(AdjTileTest.NoPitSurround2);
		placementTests.Add(HasEnemyTest.NoEnemyTest);

		// Looks two tiles north, past the adjacent wall, and rejects the spot if that tile has any
		// of the three wall doodad layers set.
		placementTests.Add(new AdjTileTest(t => {return (!t.layers["WallDoodad"].hasDoodad && !t.layers["WallDoodad2"].hasDoodad && !t.layers["WallDoodad3"].hasDoodad);},
			MapOrdinalDirections.North,new OrdinalMagnitude(2)) );
	}
}
