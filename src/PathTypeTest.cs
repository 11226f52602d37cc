/*
 * Matches tiles whose path floor type equals a stored value, with cached shared instances for no
 * path, any path and the center type.
 */
using UnityEngine;

public class PathTypeTest
    : TileGridTest
{
    internal static PathTypeTest _none;
    internal static PathTypeTest _hasPath;
    internal static PathTypeTest _center;

    Tile.FloorType pathFloorType;

    public PathTypeTest(Tile.FloorType pathFloorType)
    {
        this.pathFloorType = pathFloorType;
    }

    /// <summary>
    /// Copies only the floor type; inverse and conditions stay at their defaults.
    /// </summary>
    public PathTypeTest(PathTypeTest pathTypeTest)
    {
        this.pathFloorType = pathTypeTest.pathFloorType;
    }

    public static PathTypeTest None
    {
        get
        {
            if (_none == null)
            {
                _none = new PathTypeTest(Tile.FloorType.None);
            }
            return _none;
        }
    }

    public static PathTypeTest HasPath
    {
        get
        {
            if (_hasPath == null)
            {
                // Inverting the None match makes Test pass for any path other than None; off-grid
                // positions also pass, since InternalTest returns false there and inverse flips
                // it.
                _hasPath = new PathTypeTest(Tile.FloorType.None) { inverse = true };
            }
            return _hasPath;
        }
    }

    public static PathTypeTest Center
    {
        get
        {
            if (_center == null)
            {
                _center = new PathTypeTest(Tile.FloorType.Center);
            }
            return _center;
        }
    }

    /// <summary>
    /// Requires a valid position and an exact floor-type match; offsets and counts play no part
    /// here.
    /// </summary>
    public override bool InternalTest(TileGrid tileGrid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        if (tileGrid.IsValidTile(row, col) && tileGrid[row, col].path == pathFloorType)
        {
            return true;
        }
        return false;
    }
}
