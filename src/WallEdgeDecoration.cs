/// <summary>
/// Places a 3-tile vertical edge on the WallDoodad3 layer of wall tiles whose bottom row has floor
/// to the south. The left variant also needs floor east of row 2 and adds a WallDoodad3 auto-tiler.
/// The right variant needs floor west of row 2.
/// </summary>
public class WallEdgeDecoration : Decoration
{
  protected TileSetIDGridDecoTemplate decoTemplate;

  public WallEdgeDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    decoTemplate = new TileSetIDGridDecoTemplate(tileLayerNames: new [,] {{"WallDoodad3"},{"WallDoodad3"},{"WallDoodad3"}});
    gridDecoGroups.Add("WallEdge", decoTemplate.Factory(new int[,] {{173},{205},{237}}));

    placementTests.Add(TerrainTypeTest.Wall);
    // Row 2 is the last of the three rows, so the south check applies to the bottom tile.
    placementTests.Add(new AdjTileTest(AdjTileTest.FloorSouth) {conditionalRow = 2});
  }
}

public class LeftWallEdgeDecoration : WallEdgeDecoration
{
  public LeftWallEdgeDecoration()
  {
    // Both side tests use row 2, so the floor must meet the bottom tile on two sides.
    placementTests.Add(new AdjTileTest(AdjTileTest.FloorEast) {conditionalRow = 2});
    autoTilers.Add(new AutoTiler(tileLayerName: "WallDoodad3"));
  }
}

public class RightWallEdgeDecoration : WallEdgeDecoration
{
  public RightWallEdgeDecoration()
  {
    placementTests.Add(new AdjTileTest(AdjTileTest.FloorWest) {conditionalRow = 2});
  }
}
