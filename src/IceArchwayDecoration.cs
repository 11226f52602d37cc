/*
 * Sets up the ice archway prefab over a 5-row, 6-column footprint: the outer columns must be wall
 * in rows 2 to 4, and the inner four columns must be floor.
 */
using UnityEngine;

public class IceArchwayDecoration : Decoration {
	public IceArchwayDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f) {
		dimensions = new GridDimensions(5, 5, 6, 6);
		priority = 10;
		spawnChance = 0.4f;
		spawnPrefab = true;
		minDupeDistance = 1f;

		prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Ice/IceArchway.prefab");

		prefabWorldOffsetX = 3f;
		prefabWorldOffsetY = 5f;

		// Every flag is false and the single-name argument is empty, so only the 5 by 6 name grid
		// sets cells apart. It names OverlayDoodad or WallDoodad on the outer columns and Ignore
		// inside.
		gridDecoGroups.Add("IceArchwayDoodads", new HasDoodadGridDecorator(new bool[,] {
			{ false, false, false, false, false, false },
			{ false, false, false, false, false, false },
			{ false, false, false, false, false, false },
			{ false, false, false, false, false, false },
			{ false, false, false, false, false, false }
		}, string.Empty, new string[,] {
			{ "OverlayDoodad", "Ignore", "Ignore", "Ignore", "Ignore", "OverlayDoodad" },
			{ "OverlayDoodad", "Ignore", "Ignore", "Ignore", "Ignore", "OverlayDoodad" },
			{ "WallDoodad",    "Ignore", "Ignore", "Ignore", "Ignore", "WallDoodad" },
			{ "WallDoodad",    "Ignore", "Ignore", "Ignore", "Ignore", "WallDoodad" },
			{ "WallDoodad",    "Ignore", "Ignore", "Ignore", "Ignore", "WallDoodad" }
		}, true, false));

		// This test and the no-wall-doodad test below name the same cells, rows 2 to 4 of columns
		// 0 and 5, which the name grid lists as WallDoodad.
		placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Wall) { conditionalRows = new int[] { 2, 3, 4 }, conditionalCols = new int[] {0, 5} });
		placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Floor) { conditionalCols = new int[] { 1, 2, 3, 4 } });
		placementTests.Add(new AdjTileTest(AdjTileTest.FloorSouth) { conditionalRow = -1 });
		placementTests.Add(new HasDoodadTest(HasDoodadTest.NoWallDoodadSetTest) { conditionalRows = new int[] { 2, 3, 4 }, conditionalCols = new int[] { 0, 5 } });
		placementTests.Add(ObstacleTest.IsNotObstacleTest);
	}
}
