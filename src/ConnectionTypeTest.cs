/*
 * Matches tiles whose connection equals a stored value, with a lazily created shared instance for
 * the None connection.
 */
using UnityEngine;

public class ConnectionTypeTest
    : TileGridTest
{
    internal static ConnectionTypeTest _none;
    Tile.ConnectionType connection;

    /// <summary>
    /// Created on first access and then reused, so any change to its inherited fields affects every
    /// caller.
    /// </summary>
    public static ConnectionTypeTest None
    {
        get
        {
            if (_none == null)
            {
                _none = new ConnectionTypeTest(Tile.ConnectionType.None);
            }

            return _none;
        }
    }

    public ConnectionTypeTest(Tile.ConnectionType connection)
    {
        this.connection = connection;
    }

    /// <summary>
    /// Off-grid coordinates fail before the tile is read.
    /// </summary>
    public override bool InternalTest(TileGrid tileGrid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        if (tileGrid.IsValidTile(row, col) && tileGrid[row, col].connection == connection)
        {
            return true;
        }
        return false;
    }
}
