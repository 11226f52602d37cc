/*
 * Places the AirBows prefab on a 3-by-2 block of wall tiles and marks every cell of that block on
 * the WallDoodad layer through the grid decorator. Its tests require wall terrain and none of the
 * three wall doodad layers already set. They also require walls to the east and west on all three
 * rows, no pits or obstacles nearby, and floor south of the last row.
 */
using UnityEngine;

public class AirBowsDeco : Decoration {
	
	public AirBowsDeco() : base(0,0,MapOrdinalDirections.SouthEast) {
		prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/AirBows.prefab");
		spawnChance = 0.3f;
		spawnPrefab = true;
		prefabWorldOffsetX = 0f;
		prefabWorldOffsetY = 0f;
		minDupeDistance = 4f;
		
		gridDecoGroups.Add("AirBows",new HasDoodadGridDecorator(new bool [3,2]
			{
				{true,true},
				{true,true},
				{true,true}
			},
			string.Empty,
			new string [3,2]
			{
				{"WallDoodad","WallDoodad"},
				{"WallDoodad","WallDoodad"},
				{"WallDoodad","WallDoodad"}
			}, false, false));
		
		placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Wall));
		placementTests.Add(new HasDoodadTest(false, null, "WallDoodad3"));
		placementTests.Add(new HasDoodadTest(false, null, "WallDoodad2"));
		placementTests.Add(new HasDoodadTest(false, null, "WallDoodad"));
		placementTests.Add(new AdjTileTest(AdjTileTest.WallEast) {
			conditionalRows = new int [3] {0,1,2}
		});
		placementTests.Add(new AdjTileTest(AdjTileTest.WallWest) {
			conditionalRows = new int [3] {0,1,2}
		});
		placementTests.Add(TerrainTypeTest.NotPit);
		placementTests.Add(AdjTileTest.NoPitSurround2);
		placementTests.Add(AdjTileTest.NoObstacleSouth3);
		// Row 2 is the bottom row of the 3-row grid, so only that row needs floor to its south.
		placementTests.Add(new AdjTileTest(AdjTileTest.FloorSouth) {
			conditionalRow = 2
		});
	}
}
