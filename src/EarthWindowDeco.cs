/*
 * Spawns a window prefab over a 3-by-3 wall block and marks WallDoodad3 on all nine cells. Rows
 * 0-2 need wall on both sides. There must be no pit nearby and no obstacle within 3 tiles south,
 * and row 0 needs an overlaid tile within 4 steps north. Copies stay 8 units apart.
 */
using System;

public class EarthWindowDeco : Decoration
{
  public EarthWindowDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Earth/EarthWindow.prefab");
    spawnChance = 0.12f;
    spawnPrefab = true;
    prefabWorldOffsetX = 0f;
    prefabWorldOffsetY = 0f;
    minDupeDistance = 8f;
    
    // Every cell is marked, so the full 3-by-3 block is claimed on WallDoodad3.
    gridDecoGroups.Add("EarthWindow", new HasDoodadGridDecorator(tileLayerNames: 
      new [,] {{"WallDoodad3", "WallDoodad3", "WallDoodad3"},{"WallDoodad3", "WallDoodad3", "WallDoodad3"},
        {"WallDoodad3", "WallDoodad3", "WallDoodad3"}}, 
      hasDoodadMatrix: new[,] {{true, true, true}, {true, true, true},{true, true, true}})); 

    placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Wall));
    // These three tests reject cells where any wall doodad layer is set, including WallDoodad3
    // that arches, vines and edges here mark.
    placementTests.Add(new HasDoodadTest(false, null, tileLayerName: "WallDoodad3"));
    placementTests.Add(new HasDoodadTest(false, null, tileLayerName: "WallDoodad2"));
    placementTests.Add(new HasDoodadTest(false, null, tileLayerName: "WallDoodad"));
    placementTests.Add(new AdjTileTest(AdjTileTest.WallEast) { conditionalRows = new int[] { 0, 1, 2}});
    placementTests.Add(new AdjTileTest(AdjTileTest.WallWest) { conditionalRows = new int[] { 0, 1, 2}});
    placementTests.Add(TerrainTypeTest.NotPit);
    placementTests.Add(AdjTileTest.NoPitSurround2);
    placementTests.Add(AdjTileTest.NoObstacleSouth3);
    // This is the arch's overlay-north test with a reach of 4 steps instead of 3.
    placementTests.Add(new AdjTileTest((Tile t) => t.overlay != Tile.OverlayType.None,
        MapOrdinalDirections.North, new OrdinalMagnitude(4)) { conditionalRow = 0});
  }
}
