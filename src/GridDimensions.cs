/// <summary>
/// The range of sizes a decoration may take: rows from MinRows to MaxRows and columns from
/// MinCols to MaxCols, both ends included. A fixed size has equal minimum and maximum.
/// </summary>
public class GridDimensions
{
    public int MinRows { get; set; }
    public int MaxRows { get; set; }
    public int MinCols { get; set; }
    public int MaxCols { get; set; }

    public GridDimensions(int minRows, int maxRows, int minCols, int maxCols)
    {
        MinRows = minRows;
        MaxRows = maxRows;
        MinCols = minCols;
        MaxCols = maxCols;
    }
}
