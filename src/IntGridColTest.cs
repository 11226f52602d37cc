/*
 * Column test on an IntGrid, always using the Equals comparison.
 */
using System; 
using UnityEngine;

public class IntGridColTest
    : GridColTest<IntGrid, int>
{
    public IntGridColTest(int col, bool useOffset = true)
        :base(col, useOffset, IntComparisonType.Equals)
    {
    }
}
