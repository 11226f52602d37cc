/*
 * Sets up an archway decoration entirely in its constructor. It spawns the AirArchway prefab
 * offset by 3 and 5 world units and registers one 5-by-6 doodad grid. It also appends five
 * placement tests whose row and column lists line up with that grid: wall cells sit in the outer
 * columns 0 and 5 of rows 2 to 4, and floor cells in inner columns 1 to 4.
 */
using UnityEngine;

public class AirArchwayDeco : Decoration {
	public AirArchwayDeco() : base(0,0,MapOrdinalDirections.SouthEast) {
		// The 5 and 6 here match the 5-row, 6-column arrays in the grid group below.
		dimensions = new GridDimensions(5, 5, 6, 6);
		priority = 10;
		spawnChance = 0.5f;
		spawnPrefab = true;
		minDupeDistance = 1f;
		globalSpawnGroup = "AirPillars";
		prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Air/AirArchway.prefab");
		prefabWorldOffsetX = 3f;
		prefabWorldOffsetY = 5f;
		
		gridDecoGroups.Add("EarthArchwayDoodads", new HasDoodadGridDecorator(new bool [5,6]
			{
				{false, false ,false ,false ,false ,false},
				{false, false ,false ,false ,false ,false},
				{false, false ,false ,false ,false ,false},
				{false, false ,false ,false ,false ,false},
				{false, false ,false ,false ,false ,false}
			},
			string.Empty,
			new string [5,6]
			{
				{"OverlayDoodad", "Ignore","Ignore","Ignore","Ignore","OverlayDoodad"},
				{"OverlayDoodad", "Ignore","Ignore","Ignore","Ignore","OverlayDoodad"},
				{"WallDoodad", "Ignore","Ignore","Ignore","Ignore","WallDoodad"},
				{"WallDoodad", "Ignore","Ignore","Ignore","Ignore","WallDoodad"},
				{"WallDoodad", "Ignore","Ignore","Ignore","Ignore","WallDoodad"}
			}));

		// Rows {2,3,4} and columns {0,5} pick exactly the cells marked WallDoodad in the string
		// grid above; the HasDoodadTest further down checks the same cells.
		placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Wall) {
			conditionalRows = new int[3] {2,3,4},
			conditionalCols = new int[2] {0,5}
		});
		placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Floor) {
			conditionalCols = new int[4] {1,2,3,4}
		});
		placementTests.Add(new AdjTileTest(AdjTileTest.FloorSouth) {
			conditionalRow = -1
		});
		placementTests.Add(new HasDoodadTest(HasDoodadTest.NoWallDoodadSetTest) {
			conditionalRows = new int[3] {2,3,4},
			conditionalCols = new int[2] {0,5}
		});
		placementTests.Add(ObstacleTest.IsNotObstacleTest);
	}
}
