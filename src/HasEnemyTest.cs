/*
 * Matches tiles whose enemy flag equals an expected value, with cached shared instances for
 * present and absent.
 */
using UnityEngine;

public class HasEnemyTest : TileGridTest
{
    bool hasEnemy;

    internal static HasEnemyTest _hasEnemySetTest;
    internal static HasEnemyTest _noEnemyTest;

    public HasEnemyTest(bool hasEnemy = true)
    {
        this.hasEnemy = hasEnemy;
    }

    /// <summary>
    /// Created on first read and reused after that.
    /// </summary>
    public static HasEnemyTest HasEnemySetTest
    {
        get
        {
            if (_hasEnemySetTest == null)
            {
                _hasEnemySetTest = new HasEnemyTest(true);
            }
            return _hasEnemySetTest;
        }
    }

    public static HasEnemyTest NoEnemyTest
    {
        get
        {
            if (_noEnemyTest == null)
            {
                _noEnemyTest = new HasEnemyTest(false);
            }
            return _noEnemyTest;
        }
    }

    /// <summary>
    /// Off-grid positions fail for both expectations, so NoEnemyTest does not pass outside the
    /// grid; inside it, the tile's hasEnemy must equal the stored flag.
    /// </summary>
    public override bool InternalTest(TileGrid tileGrid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        if (!tileGrid.IsValidTile(row, col))
        {
            return false;
        }
        if (tileGrid[row, col].hasEnemy == hasEnemy)
        {
            return true;
        }
        return false;
    }
}
