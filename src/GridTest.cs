/*
 * Base for grid predicates that wraps gating and inversion around a subclass's InternalTest. Test
 * first asks ShouldDoTest whether the current row and column offsets fall inside the conditional
 * rows or columns; if not, it reports a pass without evaluating, otherwise it XORs the raw result
 * with inverse. The conditions use the same comparisonType that row and column subclasses use for
 * their own checks, and -1 in a condition array means the last row or column of the given count.
 */
using System; 
using UnityEngine;
using System.Linq;

public abstract class GridTest<TGrid, TType>
    : ITest<TGrid, TType> where TGrid : IGrid<TType>
{
    /// <summary>
    /// Sort key for GridTestGroup, which runs lower values first.
    /// </summary>
    public int priority;
    public bool inverse = false;
    public IntComparisonType comparisonType;
    /// <summary>
    /// null means no row restriction; an array means the test runs only at offsets matching at
    /// least one entry.
    /// </summary>
    public int[] conditionalRows = null;
    public int[] conditionalCols = null;
    

    abstract public bool InternalTest(TGrid grid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0);

    /// <summary>
    /// Write-only shorthand that replaces the whole array with a single entry.
    /// </summary>
    public int conditionalRow
    {
        set
        {
            conditionalRows = new int[] { value };
        }
    }
    public int conditionalCol
    {
        set
        {
            conditionalCols = new int[] { value };
        }
    }

    /// <summary>
    /// Reports whether either axis uses the -1 last-index marker, whose meaning depends on the row
    /// or column count at test time.
    /// </summary>
    public bool HasLastConditionalTests
    {
        get
        {
            return HasLastConditionalCol || HasLastConditionalRow;
        }
    }

    virtual public bool HasLastConditionalRow
    {
        get
        {
            if (conditionalRows == null)
            {
                return false;
            }
            if (conditionalRows.Contains(-1))
            {
                return true;
            }
            return false;
        }
    }
    virtual public bool HasLastConditionalCol
    {
        get
        {
            if (conditionalCols == null)
            {
                return false;
            }
            if (conditionalCols.Contains(-1))
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// A gated-out test returns true and inverse is not applied, so an inverted test also passes
    /// when skipped.
    /// </summary>
    public bool Test(TGrid grid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        if (!ShouldDoTest(grid, rowOffset, colOffset, rowCount, colCount))
        {
            return true;
        }
        return InternalTest(grid, row, col, rowOffset, colOffset, rowCount, colCount) ^ inverse;
    }

    /// <summary>
    /// Each axis is satisfied if any entry matches; with both arrays set both axes must match, and
    /// with neither the test always runs. Example: conditionalRows {0, -1}, rowCount 4, Equals runs
    /// at rowOffset 0 or 3.
    /// </summary>
    public bool ShouldDoTest(TGrid grid, int rowOffset, int colOffset, int rowCount, int colCount)
    {
        bool shouldDoRowTest = false;
        if (conditionalRows != null)
        {
            for (int i = 0; i < conditionalRows.Length; i++)
            {
                int temp2 = conditionalRows[i];
                if (temp2 == -1)
                {
                    temp2 = rowCount - 1;
                }
                // Negative values are skipped, so -1 with a count of 0 resolves to -1 and never
                // matches; a non-null empty array likewise leaves the flag false and gates the
                // test out every time.
                if (temp2 >= 0)
                {
                    switch (comparisonType)
                    {
                        case IntComparisonType.Equals:
                            if (temp2 == rowOffset)
                            {
                                shouldDoRowTest = true;
                            }
                            break;
                        // GreaterThan is true when the offset lies past the entry, e.g. entry 2
                        // with rowOffset 3.
                        case IntComparisonType.GreaterThan:
                            if (temp2 < rowOffset)
                            {
                                shouldDoRowTest = true;
                            }
                            break;
                        case IntComparisonType.LessThan:
                            if (temp2 > rowOffset)
                            {
                                shouldDoRowTest = true;
                            }
                            break;
                        case IntComparisonType.NotEquals:
                            if (temp2 != rowOffset)
                            {
                                shouldDoRowTest = true;
                            }
                            break;
                    }
                }
            }
        }

        bool shouldDoColTest = false;
        if (conditionalCols != null)
        {
            for (int i = 0; i < conditionalCols.Length; i++)
            {
                int temp2 = conditionalCols[i];
                // Resolved the same way as rows, using colCount.
                if (temp2 == -1)
                {
                    temp2 = colCount - 1;
                }
                if (temp2 >= 0)
                {
                    switch (comparisonType)
                    {
                        case IntComparisonType.Equals:
                            if (temp2 == colOffset)
                            {
                                shouldDoColTest = true;
                            }
                            break;
                        case IntComparisonType.GreaterThan:
                            if (temp2 < colOffset)
                            {
                                shouldDoColTest = true;
                            }
                            break;
                        case IntComparisonType.LessThan:
                            if (temp2 > colOffset)
                            {
                                shouldDoColTest = true;
                            }
                            break;
                        case IntComparisonType.NotEquals:
                            if (temp2 != colOffset)
                            {
                                shouldDoColTest = true;
                            }
                            break;
                    }
                }
            }
        }

        if (conditionalRows != null && conditionalCols != null)
        {
            return (shouldDoColTest && shouldDoRowTest);
        }
        else if (conditionalRows != null)
        {
            return shouldDoRowTest;
        }
        else if (conditionalCols != null)
        {
            return shouldDoColTest;
        }

        return true;
    }
}
