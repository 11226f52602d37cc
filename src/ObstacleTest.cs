/*
 * Matches tiles whose obstacle flag equals an expected value, with cached shared instances for
 * each case.
 */
using UnityEngine;

public class ObstacleTest : TileGridTest
{
    bool obstacle;

    internal static ObstacleTest _isObstacleTest;
    internal static ObstacleTest _isNotObstacleTest;

    public ObstacleTest(bool obstacle = true)
    {
        this.obstacle = obstacle;
    }

    /// <summary>
    /// Copies only the expected flag; inherited settings such as inverse or conditional rows start
    /// at their defaults.
    /// </summary>
    public ObstacleTest(ObstacleTest obstacleTest)
    {
        this.obstacle = obstacleTest.obstacle;
    }

    /// <summary>
    /// Lazily created on first read; every caller gets the same object.
    /// </summary>
    public static ObstacleTest IsObstacleTest
    {
        get
        {
            if (_isObstacleTest == null)
            {
                _isObstacleTest = new ObstacleTest(true);
            }
            return _isObstacleTest;
        }
    }

    public static ObstacleTest IsNotObstacleTest
    {
        get
        {
            if (_isNotObstacleTest == null)
            {
                _isNotObstacleTest = new ObstacleTest(false);
            }
            return _isNotObstacleTest;
        }
    }

    /// <summary>
    /// An off-grid position fails whether an obstacle or a clear tile is expected.
    /// </summary>
    public override bool InternalTest(TileGrid tileGrid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        if (tileGrid.IsValidTile(row, col) && tileGrid[row, col].obstacle == obstacle)
        {
            return true;
        }
        return false;
    }
}
