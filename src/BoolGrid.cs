/*
 * Specialises Grid to bool cells, sized from row and column counts or a 2D array's dimensions.
 */
using UnityEngine;

[System.Serializable]
public class BoolGrid : Grid<bool>
{
    public BoolGrid(int row, int col) : base (row, col)
    {
        
    }

    public BoolGrid(bool[,] newGrid) : this(newGrid.GetLength(0), newGrid.GetLength(1))
    {

    }
}
