using System;
using UnityEngine;

/// <summary>
/// Holds a 2D array of values addressed by (row, col). Subclasses such as TileGrid set
/// _rowCount, _colCount and grid themselves; TileGridSection shares another grid's array.
/// </summary>
[Serializable]
public class Grid<T> : IGrid<T>
{
    [SerializeField]
    protected int _rowCount;
    [SerializeField]
    protected int _colCount;
    [NonSerialized]
    protected T[,] grid;

    public Grid()
    {
    }

    /// <summary>
    /// An empty grid of the given size, every cell holding default(T).
    /// </summary>
    public Grid(int rowCount, int colCount)
    {
        _rowCount = rowCount;
        _colCount = colCount;
        grid = new T[rowCount, colCount];
    }

    /// <summary>
    /// Wraps the given matrix without copying it, so changes through either reach the same cells.
    /// </summary>
    public Grid(T[,] newMatrix)
    {
        grid = newMatrix;
        _rowCount = newMatrix.GetLength(0);
        _colCount = newMatrix.GetLength(1);
    }

    public int RowCount { get { return _rowCount; } }
    public int ColCount { get { return _colCount; } }

    public virtual T this[int row, int col]
    {
        get { return grid[row, col]; }
        set { grid[row, col] = value; }
    }

    /// <summary>
    /// Valid indices run from 0 to count - 1.
    /// </summary>
    public bool InBounds(int row, int col)
    {
        if (row < 0 || row >= _rowCount) { return false; }
        if (col < 0 || col >= _colCount) { return false; }
        return true;
    }

    /// <summary>
    /// The backing array itself, not a copy.
    /// </summary>
    public T[,] GetGrid()
    {
        return grid;
    }
}
