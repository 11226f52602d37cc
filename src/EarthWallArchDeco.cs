/*
 * Spawns a wall-arch prefab over a 3-row by 4-column wall block and marks WallDoodad3 on every
 * cell. Rows 0-2 need wall to the east and west, and no WallDoodad, WallDoodad2 or WallDoodad3
 * already set. There must be no pit on the tile or within the 2-tile surround, and row 0 needs an
 * overlaid tile within 3 steps north.
 */
using System;

public class EarthWallArchDeco : Decoration
{
  public EarthWallArchDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    // The values 3 and 4 match the three rows and four columns of the layer matrix.
    dimensions = new GridDimensions(3, 3, 4, 4);
    spawnPrefab = true;
    spawnChance = 0.07f;
    minDupeDistance = 6f;
    prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Earth/EarthWallArch.prefab");
    prefabWorldOffsetX = 0f;
    prefabWorldOffsetY = 0f;

    gridDecoGroups.Add("EarthWallArch0", new HasDoodadGridDecorator(new bool[3, 4], string.Empty,
        new [,] {{"WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3"},
       {"WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3"},
       {"WallDoodad3", "WallDoodad3", "WallDoodad3", "WallDoodad3"}}, true));

    placementTests.Add(new AdjTileTest(AdjTileTest.WallEast) {conditionalRows = new int[] {0, 1, 2}});
    placementTests.Add(new AdjTileTest(AdjTileTest.WallWest) {conditionalRows = new int[] {0, 1, 2}});
    placementTests.Add(TerrainTypeTest.Wall);
    placementTests.Add(TerrainTypeTest.NotPit);
    placementTests.Add(AdjTileTest.NoPitSurround2);
    // Row 0 passes only if a tile within 3 steps north has an overlay other than None.
    placementTests.Add(new AdjTileTest((Tile t) => t.overlay != Tile.OverlayType.None,
        MapOrdinalDirections.North, new OrdinalMagnitude(3)) { conditionalRow = 0});
    // Because this checks WallDoodad3, a second arch, vine, window or edge that marks that layer
    // cannot overlap these rows.
    placementTests.Add(new HasDoodadTest(false, null, tileLayerName: "WallDoodad3")
        {conditionalRows = new int[] {0, 1, 2}});
    placementTests.Add(new HasDoodadTest(false, null, tileLayerName: "WallDoodad2")
        {conditionalRows = new int[] {0, 1, 2}});
    placementTests.Add(new HasDoodadTest(false, null, tileLayerName: "WallDoodad")
        {conditionalRows = new int[] {0, 1, 2}});
  }
}
