/// <summary>
/// Binds the generic column test to TileGrid and Tile, passing column, offset flag and comparison
/// type straight through to the base constructor.
/// </summary>
public class TileGridColTest : GridColTest<TileGrid, Tile>
{
    public TileGridColTest(int col, bool useOffset = true, IntComparisonType comparisonType = IntComparisonType.Equals)
        : base(col, useOffset, comparisonType)
    { }
}
