/*
 * Holds grid tests kept ordered by priority and passes only when every one passes, stopping at the
 * first failure; an empty or null list passes.
 */
using System.Collections.Generic; 
using UnityEngine;
using System.Linq;

public class GridTestGroup<TGrid,TType> where TGrid : IGrid<TType>
{
    List<GridTest<TGrid, TType>> tests;

    public GridTestGroup()
    {
        tests = new List<GridTest<TGrid, TType>>();
    }

    virtual public bool Test(TGrid grid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        if (tests == null || tests.Count == 0)
        {
            return true;
        }
        for (int i = 0; i < tests.Count; i++)
        {
            if (!tests[i].Test(grid, row, col, rowOffset, colOffset, rowCount, colCount))
            {
                return false;
            }
        }

        return true;
    }

    public void Add(GridTest<TGrid, TType> newTest)
    {
        tests.Add(newTest);
        // Re-sorted after each insert; OrderBy is stable, so equal priorities keep their insertion
        // order.
        tests = tests.OrderBy(x => x.priority).ToList(); 
    }
}
