/*
 * Combines several tile grid tests into one, passing when any child passes or, with passIfAnyTrue
 * off, only when all of them do. Add appends a child and raises the composite's last-row and
 * last-column flags when that child has them, so callers can see whether a -1 condition sits
 * anywhere inside. InternalTest routes to the OR or AND loop, and each loop calls every child's
 * InternalTest with the same coordinates, offsets and counts.
 */
using System.Collections.Generic; 
using UnityEngine;

public class CompositeTileGridTest : TileGridTest
{
    public List<TileGridTest> tests;
    private bool _hasLastConditionalRow = false;
    private bool _hasLastConditionalCol = false;
    public bool passIfAnyTrue = true;

    /// <summary>
    /// Copies the list reference rather than its contents, so adding to either composite later
    /// changes both.
    /// </summary>
    public CompositeTileGridTest(CompositeTileGridTest compositeTileGridTest)
    {
        tests = compositeTileGridTest.tests;
        passIfAnyTrue = compositeTileGridTest.passIfAnyTrue;
        _hasLastConditionalCol = compositeTileGridTest.HasLastConditionalCol;
        _hasLastConditionalRow = compositeTileGridTest.HasLastConditionalRow;
    }

    public CompositeTileGridTest()
    {
        tests = new List<TileGridTest>();
    }

    public override bool HasLastConditionalRow
    {
        get
        {
            return _hasLastConditionalRow;
        }
    }
    public override bool HasLastConditionalCol
    {
        get
        {
            return _hasLastConditionalCol;
        }
    }

    /// <summary>
    /// The flags only ever switch on; removing children from tests directly does not clear them.
    /// </summary>
    public void Add(TileGridTest tileGridTest)
    {
        tests.Add(tileGridTest);

        if (!HasLastConditionalRow && tileGridTest.HasLastConditionalRow)
        {
            _hasLastConditionalRow = true;
        }

        if (!HasLastConditionalCol && tileGridTest.HasLastConditionalCol)
        {
            _hasLastConditionalCol = true;
        }
    }

    /// <summary>
    /// Stops at the first passing child; an empty list yields false.
    /// </summary>
    public bool InternalOrTest(TileGrid grid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        for (int i = 0; i < tests.Count; i++)
        {
            if (tests[i].InternalTest(grid, row, col, rowOffset, colOffset, rowCount, colCount))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Stops at the first failing child; an empty list yields true, so an empty AND composite
    /// always passes.
    /// </summary>
    public bool InternalAndTest(TileGrid grid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        for (int i = 0; i < tests.Count; i++)
        {
            if (!tests[i].InternalTest(grid, row, col, rowOffset, colOffset, rowCount, colCount))
            {
                return false;
            }
        }

        return true;
    }

    public override bool InternalTest(TileGrid grid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        if (passIfAnyTrue)
        {
            return InternalOrTest(grid, row, col, rowOffset, colOffset, rowCount, colCount);
        }
        else
        {
            return InternalAndTest(grid, row, col, rowOffset, colOffset, rowCount, colCount);
        }
    }
}
