/// <summary>
/// Assigns doodad tile sets by grid row. Rows 0 and 1 get WallDoodad tiles, row 3 gets FloorDoodad,
/// and no tiler in this class tests row 2. LowerWallDeco3x3 does not derive from this class: it
/// reuses OverlayAndWallDeco's five-row tiler layout with three-by-three dimensions.
/// </summary>
public class LowerWallDeco : Decoration
{
    public LowerWallDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null)
    {
        AutoTiler wallDoodad = new AutoTiler(tileSetName: "WallDoodad");
        wallDoodad.testGroup.Add(new TileGridRowTest(0, true, IntComparisonType.Equals));
        autoTilers.Add(wallDoodad);

        AutoTiler midWallDoodad = new AutoTiler(tileSetName: "WallDoodad");
        midWallDoodad.testGroup.Add(new TileGridRowTest(1, true, IntComparisonType.Equals));
        autoTilers.Add(midWallDoodad);

        AutoTiler floorDoodad = new AutoTiler(tileSetName: "FloorDoodad");
        floorDoodad.testGroup.Add(new TileGridRowTest(3, true, IntComparisonType.Equals));
        autoTilers.Add(floorDoodad);
    }
}

public class LowerWallDeco3x3 : OverlayAndWallDeco
{
    public LowerWallDeco3x3()
    {
        dimensions = new GridDimensions(3, 3, 3, 3);
    }
}
