/*
 * Sets up the ice grate prefab on dimensions (5, 5, 4, 4) at a 0.1 chance with minDupeDistance 24.
 * As a FloorDoodadAllDeco it keeps that class's three floor doodad marking auto-tilers.
 */
using UnityEngine;

public class IceGrateDeco : FloorDoodadAllDeco {
	public IceGrateDeco() {
		dimensions = new GridDimensions(5, 5, 4, 4);
		prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Ice/IceGrate.prefab");
		spawnChance = 0.1f;
		spawnPrefab = true;
		prefabWorldOffsetX = 0f;
		prefabWorldOffsetY = 0f;
		minDupeDistance = 24f;

		placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Floor));
		// These three checks cover the FloorDoodad, FloorDoodad2 and FloorDoodad3 names that the
		// inherited auto-tilers mark.
		placementTests.Add(new HasDoodadTest(false, null, "FloorDoodad3"));
		placementTests.Add(new HasDoodadTest(false, null, "FloorDoodad2"));
		placementTests.Add(new HasDoodadTest(false, null, "FloorDoodad"));
		placementTests.Add(TerrainTypeTest.NotPit);
		placementTests.Add(AdjTileTest.NoPitSurround2);
		placementTests.Add(AdjTileTest.FloorSurround2);
		placementTests.Add(ObstacleTest.IsNotObstacleTest);
		placementTests.Add(HasEnemyTest.NoEnemyTest);
		placementTests.Add(ConnectionTypeTest.None);
	}
}
