/*
 * A serializable Grid of ints whose two constructors only forward their arguments to the base
 * Grid.
 */
using System;

[Serializable]
public class IntGrid : Grid<int>
{
    public IntGrid(int row, int col) : base(row, col)
    {
    }

    public IntGrid(int[,] newMatrix) : base(newMatrix)
    {
    }
}
