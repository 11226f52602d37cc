/// <summary>
/// Assigns doodad tile sets by grid row, one auto-tiler per row: row 0 gets OverlayDoodad, rows 1
/// to 3 get WallDoodad and row 4 gets FloorDoodad. The sized subclasses change only the dimensions,
/// and LowerWallDeco3x3 also derives from this class.
/// </summary>
public class OverlayAndWallDeco : Decoration
{
    public OverlayAndWallDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null)
    {
        AutoTiler overlayDoodad = new AutoTiler(tileSetName: "OverlayDoodad");
        overlayDoodad.testGroup.Add(new TileGridRowTest(0, true, IntComparisonType.Equals));
        autoTilers.Add(overlayDoodad);

        AutoTiler wallDoodad = new AutoTiler(tileSetName: "WallDoodad");
        wallDoodad.testGroup.Add(new TileGridRowTest(1, true, IntComparisonType.Equals));
        autoTilers.Add(wallDoodad);

        AutoTiler midWallDoodad = new AutoTiler(tileSetName: "WallDoodad");
        midWallDoodad.testGroup.Add(new TileGridRowTest(2, true, IntComparisonType.Equals));
        autoTilers.Add(midWallDoodad);

        AutoTiler botWallDoodad = new AutoTiler(tileSetName: "WallDoodad");
        botWallDoodad.testGroup.Add(new TileGridRowTest(3, true, IntComparisonType.Equals));
        autoTilers.Add(botWallDoodad);

        AutoTiler floorDoodad = new AutoTiler(tileSetName: "FloorDoodad");
        floorDoodad.testGroup.Add(new TileGridRowTest(4, true, IntComparisonType.Equals));
        autoTilers.Add(floorDoodad);
    }
}

public class OverlayAndWallDeco5x1 : OverlayAndWallDeco
{
    public OverlayAndWallDeco5x1()
    {
        // C# runs the base constructor first, so the five row tilers already exist when this sets
        // the size.
        dimensions = new GridDimensions(5, 5, 1, 1);
    }
}

public class OverlayAndWallDeco5x2 : OverlayAndWallDeco
{
    public OverlayAndWallDeco5x2()
    {
        // Differs from the 5x1 variant only in the second pair of values.
        dimensions = new GridDimensions(5, 5, 2, 2);
    }
}

public class OverlayAndWallDeco5x3 : OverlayAndWallDeco
{
    public OverlayAndWallDeco5x3()
    {
        // Differs from the 5x1 variant only in the second pair of values.
        dimensions = new GridDimensions(5, 5, 3, 3);
    }
}
