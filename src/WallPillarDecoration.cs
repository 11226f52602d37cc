/// <summary>
/// Places one of two 5-tile pillar columns: an OverlayDoodad cap, three WallDoodad3 cells and a
/// FloorDoodad foot, at 0.25 chance and at least 3 units apart. The tests pair rows with layers.
/// Row 0 sits on a top wall overlay with OverlayDoodad free. Rows 1-3 are walled east and west with
/// all three wall layers free. Row -1 must be floor with FloorDoodad free.
/// </summary>
public class WallPillarDecoration : Decoration
{
  protected TileSetIDGridDecoTemplate decoTemplate;

  public WallPillarDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    spawnChance = 0.25f;
    minDupeDistance = 3f;

    decoTemplate = new TileSetIDGridDecoTemplate(
        tileLayerNames: new [,] {{"OverlayDoodad"},{"WallDoodad3"},{"WallDoodad3"},{"WallDoodad3"},
          {"FloorDoodad"}});
    gridDecoGroups.Add("WallPillar0", decoTemplate.Factory(new int[,] {{18},{50},{82},{114},{146}}));
    gridDecoGroups.Add("WallPillar1", decoTemplate.Factory(new int[,] {{17},{49},{81},{113},{145}}));

    placementTests.Add(OverlayTypeTest.TopWallRow0);
    // Both this floor test and the last FloorDoodad test use row -1, which is outside the pillar's
    // rows 0-4.
    placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Floor) {conditionalRow = -1});
    placementTests.Add(new AdjTileTest(AdjTileTest.WallEast) {conditionalRows = new int[] {1, 2, 3}});
    placementTests.Add(new AdjTileTest(AdjTileTest.WallWest) {conditionalRows = new int[] {1, 2, 3}});
    placementTests.Add(TerrainTypeTest.NotPit);
    placementTests.Add(AdjTileTest.NoPitSurround2);
    // Row 0 needs an overlay within 3 steps north, the same reach as the wall arch.
    placementTests.Add(new AdjTileTest((Tile t) => t.overlay != Tile.OverlayType.None,
      MapOrdinalDirections.North, new OrdinalMagnitude(3)) {conditionalRow = 0});
    // Column 0 is the only column of this one-wide pillar.
    placementTests.Add(new HasDoodadTest(false, null, tileLayerName: "WallDoodad3")
      {conditionalRows = new int[] {1, 2, 3}, conditionalCol = 0});
    placementTests.Add(new HasDoodadTest(false, null, tileLayerName: "WallDoodad")
      {conditionalRows = new int[] {1, 2, 3}, conditionalCol = 0});
    placementTests.Add(new HasDoodadTest(false, null, tileLayerName: "WallDoodad2")
      {conditionalRows = new int[] {1, 2, 3}, conditionalCol = 0});
    placementTests.Add(new HasDoodadTest(false, null, tileLayerName: "OverlayDoodad") { conditionalRow = 0});
    placementTests.Add(new HasDoodadTest(false, null, tileLayerName: "FloorDoodad") { conditionalRow = -1});
  }
}
