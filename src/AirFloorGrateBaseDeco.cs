/*
 * Common setup for the floor grate decorations. It sets a rare spawn chance and 12-unit spacing in
 * the AirFloorDoodadLarge group, which it shares with rugs and special floor tiles. Its tests
 * require open floor two tiles around with no floor doodads, obstacles, paths or connections;
 * subclasses set size and prefab and add or remove tests.
 */
using UnityEngine;

public class AirFloorGrateBaseDeco : Decoration {
	public AirFloorGrateBaseDeco() : base(0,0,MapOrdinalDirections.SouthEast) {
		spawnChance = 0.02f;
		minDupeDistance = 12f;
		globalSpawnGroup = "AirFloorDoodadLarge";

		spawnPrefab = true;
		prefabRowOffset = 0;
		prefabWorldOffsetX = 0f;
		prefabWorldOffsetY = 0f;
		
		placementTests.Add(TerrainTypeTest.Floor);
		placementTests.Add(AdjTileTest.FloorSurround2);
		placementTests.Add(HasDoodadTest.NoFloorSetTest);
		placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
		placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
		placementTests.Add(ObstacleTest.IsNotObstacleTest);
		placementTests.Add(PathTypeTest.None);
		placementTests.Add(ConnectionTypeTest.None);
		placementTests.Add(AdjTileTest.NoObstacleSurround2);
		
		// The two AutoTilers differ only in their layer name, and FloorDoodad2 is added to the
		// list before FloorDoodad.
		var at2 = new AutoTiler(null, null, null, true, false, null, "FloorDoodad2");
		
		var at = new AutoTiler(null, null, null, true, false, null, "FloorDoodad");
				
		autoTilers.Add(at2);
		autoTilers.Add(at);
	}
}
