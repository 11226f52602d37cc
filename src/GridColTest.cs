/*
 * Compares a column index against a configured column using the chosen comparison, without reading
 * the grid contents at all.
 */
using System; 
using UnityEngine;

public class GridColTest<TGrid, TType> 
    : GridTest<TGrid, TType> where TGrid : IGrid<TType>
{
    private bool useOffset;
    private int col;

    public GridColTest(int col, bool useOffset = true, IntComparisonType comparisonType = IntComparisonType.Equals)
    {
        this.col = col;
        this.comparisonType = comparisonType;
        this.useOffset = useOffset;
    }

    /// <summary>
    /// The col parameter shadows the field; with useOffset the tested value is colOffset, otherwise
    /// the absolute col argument.
    /// </summary>
    public override bool InternalTest(TGrid grid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        int value = col;
        if (useOffset)
        {
            value = colOffset;
        }

        // A configured column of -1 stands for the last column, e.g. colCount 5 gives 4; with
        // colCount 0 it becomes -1.
        int temp2 = this.col;
        if (temp2 == -1)
        {
            temp2 = colCount - 1;
        }

        // Operands run configured-first: GreaterThan passes when the configured column exceeds the
        // tested value, e.g. col 3 against offset 1; any comparison type not listed falls through
        // to false.
        switch (comparisonType)
        {
            case IntComparisonType.Equals:
                if (temp2 == value)
                {
                    return true;
                }
                break;
            case IntComparisonType.GreaterThan:
                if (temp2 > value)
                {
                    return true;
                }
                break;
            case IntComparisonType.LessThan:
                if (temp2 < value)
                {
                    return true;
                }
                break;
            case IntComparisonType.NotEquals:
                if (temp2 != value)
                {
                    return true;
                }
                break;
        }

        return false;
    }
}
