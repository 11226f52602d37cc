using System;

/// <summary>
/// Spawns a vine prefab over a 3-row, 1-column strip: two wall cells above one floor cell. It marks
/// WallDoodad3 on rows 0-1 and FloorDoodad on row 2. The free-layer tests check those same layers
/// on the same rows, so two vines cannot claim the same cells.
/// </summary>
public class EarthWallVineDeco : Decoration
{
  public EarthWallVineDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Earth/EarthWallVine.prefab");
    spawnChance = 0.12f;
    spawnPrefab = true;
    // Moves half a unit along negative X; Y stays 0.
    prefabWorldOffsetX = -0.5f;
    prefabWorldOffsetY = 0f;
    minDupeDistance = 2f;

    gridDecoGroups.Add("EarthWallVine0", new HasDoodadGridDecorator(
      tileLayerNames: new [,] {{"WallDoodad3"},{"WallDoodad3"},{"FloorDoodad"}},
      hasDoodadMatrix: new[,] {{true},{true},{true}}));

    // Row 2 must be floor and rows 0-1 wall, matching the layer names above.
    placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Floor) { conditionalRow = 2 });
    placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Wall) { conditionalRows = new[] {0, 1} });
    placementTests.Add(TerrainTypeTest.NotPit);
    placementTests.Add(AdjTileTest.NoPitSurround2);
    placementTests.Add(new HasDoodadTest(false, null, tileLayerName: "WallDoodad3")
      { conditionalRows = new[] {0, 1}});
    placementTests.Add(new HasDoodadTest(false, null, tileLayerName: "FloorDoodad")
      { conditionalRow = 2 });
  }
}
