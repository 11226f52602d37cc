/*
 * Spawns the AirTarget prefab, offset by 0.5 and 1.5 world units, on a floor tile with a wall
 * directly north on row 0. The tile must have no floor doodad or obstacle and must be away from
 * connections, pits, enemies and hallways.
 */
using UnityEngine;

public class AirTargetDeco : Decoration {
	
	public AirTargetDeco() : base(0,0,MapOrdinalDirections.SouthEast) {
		prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/AirTarget.prefab");
		spawnChance = 0.03f;
		spawnPrefab = true;
		prefabWorldOffsetX = 0.5f;
		prefabWorldOffsetY = 1.5f;
		minDupeDistance = 2f;

		// The 2-by-1 grid spans one column over two rows on the FloorDoodad layer, with false in
		// both cells.
		gridDecoGroups.Add("ArmorDisplayDeco",new HasDoodadGridDecorator(new bool [2,1] {{false},{false}}, string.Empty, 
		                                                                       new string[2,1] {{"FloorDoodad"},{"FloorDoodad"}}));

		placementTests.Add(TerrainTypeTest.Floor);
		placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
		placementTests.Add(ObstacleTest.IsNotObstacleTest);
		placementTests.Add(ConnectionTypeTest.None);
		placementTests.Add(AdjTileTest.WallNorthRow0);
		placementTests.Add(AdjTileTest.NoPitSurround2);
		placementTests.Add(HasEnemyTest.NoEnemyTest);
		placementTests.Add(RoomStubTest.NotHallway);
	}
}
