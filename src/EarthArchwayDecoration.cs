/*
 * Spawns an archway prefab over a 5-row by 6-column block whose edge columns are wall and whose
 * inner four columns are floor. It places no tiles. Instead it marks doodad layers on columns 0
 * and 5 as taken, OverlayDoodad in rows 0-1 and WallDoodad in rows 2-4, and the middle cells are
 * Ignore.
 */
using System;

public class EarthArchwayDecoration : Decoration
{
  public EarthArchwayDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    // The paired values 5 and 6 match the five rows and six columns of the layer matrix below.
    dimensions = new GridDimensions(5, 5, 6, 6);
    priority = 10;
    spawnChance = 0.4f;
    spawnPrefab = true;
    minDupeDistance = 1f;
    prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Earth/EarthArchway.prefab");
    prefabWorldOffsetX = 3f;
    prefabWorldOffsetY = 5f;

    // The bool matrix is all false, so only the layer-name matrix varies by cell.
    gridDecoGroups.Add("EarthArchwayDoodads", new HasDoodadGridDecorator(new bool[5, 6], string.Empty, new [,] {
      {"OverlayDoodad", "Ignore", "Ignore", "Ignore", "Ignore", "OverlayDoodad"},
      {"OverlayDoodad", "Ignore", "Ignore", "Ignore", "Ignore", "OverlayDoodad"},
      {"WallDoodad", "Ignore", "Ignore", "Ignore", "Ignore", "WallDoodad"},
      {"WallDoodad", "Ignore", "Ignore", "Ignore", "Ignore", "WallDoodad"},
      {"WallDoodad", "Ignore", "Ignore", "Ignore", "Ignore", "WallDoodad"}
    }, true));

    // Rows 2-4 of the edge columns must be wall, which are the cells marked WallDoodad. The test
    // at 128 also needs those cells to hold no wall doodad yet.
    placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Wall)
      { conditionalRows = new int[] {2, 3, 4}, conditionalCols = new int[] {0, 5}});
    placementTests.Add(new TerrainTypeTest(TerrainTypeTest.Floor)
      { conditionalCols = new int[] {1, 2, 3, 4}});
    // Row -1 lies outside the block's rows 0-4, and the floor-south check is tied to it.
    placementTests.Add(new AdjTileTest(AdjTileTest.FloorSouth) { conditionalRow = -1});
    placementTests.Add(new HasDoodadTest(HasDoodadTest.NoWallDoodadSetTest) 
        {conditionalRows = new int[] {2, 3, 4}, conditionalCols = new int[] {0, 5}});
    placementTests.Add(ObstacleTest.IsNotObstacleTest);
  }
}
