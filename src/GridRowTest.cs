/*
 * Compares a row index against a configured row using the chosen comparison, without reading the
 * grid contents.
 */
using System; 
using UnityEngine;

public class GridRowTest<TGrid, TType>
    : GridTest<TGrid, TType> where TGrid : IGrid<TType>
{
    private bool useOffset;
    private int row;

    public GridRowTest(int row, bool useOffset = true, IntComparisonType comparisonType = IntComparisonType.Equals)
    {
        this.row = row;
        this.comparisonType = comparisonType;
        this.useOffset = useOffset;
    }

    /// <summary>
    /// The row parameter shadows the field; useOffset picks rowOffset, otherwise the absolute row
    /// argument is compared.
    /// </summary>
    public override bool InternalTest(TGrid grid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        int value = row;
        if (useOffset)
        {
            value = rowOffset;
        }

        // A configured row of -1 stands for the last row, rowCount - 1; e.g. rowCount 3 gives 2.
        int temp2 = this.row;
        if (temp2 == -1)
        {
            temp2 = rowCount - 1;
        }

        // For the ordered cases the tested value comes first: GreaterThan passes when it exceeds
        // the configured row, e.g. row 1 with offset 3, and LessThan the reverse; unlisted types
        // give false.
        switch (comparisonType)
        {
            case IntComparisonType.Equals:
                if (temp2 == value)
                {
                    return true;
                }
                break;
            case IntComparisonType.GreaterThan:
                if (temp2 < value)
                {
                    return true;
                }
                break;
            case IntComparisonType.LessThan:
                if (temp2 > value)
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
