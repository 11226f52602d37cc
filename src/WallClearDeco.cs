/// <summary>
/// Puts tile ID 1024 from the Wall set on a one-by-one grid. The 3x3 and 3x2 subclasses reuse that
/// tiler and change only the grid size.
/// </summary>
public class WallClearDeco : Decoration
{
    public WallClearDeco() : base(0, 0, MapOrdinalDirections.SouthEast, null)
    {
        dimensions = new GridDimensions(1, 1, 1, 1);
        autoTilers.Add(new AutoTiler(new int[] { 1024 }, null, null, false, tileSetName: "Wall"));
    }
}

public class WallClear3x3Deco : WallClearDeco
{
    public WallClear3x3Deco()
    {
        // The base constructor runs first, so this replaces its one-by-one size.
        dimensions = new GridDimensions(3, 3, 3, 3);
    }
}

public class WallClear3x2Deco : WallClearDeco
{
    public WallClear3x2Deco()
    {
        dimensions = new GridDimensions(3, 3, 2, 2);
    }
}
