/// <summary>
/// Binds the generic row test to TileGrid and Tile, passing row, offset flag and comparison type
/// straight through to the base constructor.
/// </summary>
public class TileGridRowTest : GridRowTest<TileGrid, Tile>
{
    public TileGridRowTest(int row, bool useOffset = true, IntComparisonType comparisonType = IntComparisonType.Equals)
        : base(row, useOffset, comparisonType)
    { }
}
