/// <summary>
/// Sets up a one-column, three-row WallDoodad4 stamp that may only sit on wall terrain. The left
/// and right subclasses each add an overlay check on row 0, toward east and west respectively. Only
/// the left subclass also adds a WallDoodad4 auto-tiler, passing true as the last positional
/// argument.
/// </summary>
public class MuseumWallCornerGradientBase : WallCornerGradientBase
{
    private TileSetIDGridDecoTemplate decoTemplate;

    public MuseumWallCornerGradientBase()
    {
        decoTemplate = new TileSetIDGridDecoTemplate("WallDoodad4");
        gridDecoGroups.Add("WallCornerGradient0", decoTemplate.Factory(new int[3, 1] { { 417 }, { 449 }, { 481 } }));
        placementTests.Add(TerrainTypeTest.Wall);
    }
}

public class MuseumLeftWallCornerGradientDecoration : MuseumWallCornerGradientBase
{
    public MuseumLeftWallCornerGradientDecoration() : base()
    {
        placementTests.Add(new AdjTileTest(t => { return t.overlay != Tile.OverlayType.None; }, MapOrdinalDirections.East) { conditionalRow = 0 });
        autoTilers.Add(new AutoTiler(null, null, null, false, false, null, "WallDoodad4", false, string.Empty, true));
    }
}

public class MuseumRightWallCornerGradientDecoration : MuseumWallCornerGradientBase
{
    public MuseumRightWallCornerGradientDecoration() : base()
    {
        placementTests.Add(new AdjTileTest(t => { return t.overlay != Tile.OverlayType.None; }, MapOrdinalDirections.West) { conditionalRow = 0 });
    }
}
