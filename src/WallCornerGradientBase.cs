/// <summary>
/// Places a three-tile vertical gradient on the WallDoodad4 layer of wall tiles. Each subclass adds
/// a row-0 test for an overlaid neighbour on one side. Only the left variant also adds a
/// WallDoodad4 auto-tiler.
/// </summary>
public class WallCornerGradientBase : Decoration
{
  public WallCornerGradientBase() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    var tilesetID = new TileSetIDGridDecoTemplate("WallDoodad4");
    gridDecoGroups.Add("WallCornerGradient0", tilesetID.Factory(new int[,] {{13},{45},{77}}));
    placementTests.Add(TerrainTypeTest.Wall);
  }
}

public class LeftWallCornerGradientDecoration : WallCornerGradientBase
{
  public LeftWallCornerGradientDecoration()
  {
    // Row 0 passes only if the tile to its east has an overlay other than None.
    placementTests.Add(new AdjTileTest((Tile t) => t.overlay != Tile.OverlayType.None,
      MapOrdinalDirections.East) {conditionalRow = 0});
    autoTilers.Add(new AutoTiler(tileLayerName: "WallDoodad4"));
  }
}

public class RightWallCornerGradientDecoration : WallCornerGradientBase
{
  public RightWallCornerGradientDecoration()
  {
    // This mirrors the left variant but looks west and adds no auto-tiler.
    placementTests.Add(new AdjTileTest(
      (Tile t) => t.overlay != Tile.OverlayType.None,
      MapOrdinalDirections.West) {conditionalRow = 0});
  }
}
