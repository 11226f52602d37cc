/*
 * Base for all tile-grid tests here, fixing GridTest to TileGrid and Tile. Its own InternalTest
 * always returns false, so a plain instance never matches, and subclasses override InternalTest to
 * supply the real check.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Chaos;

public class TileGridTest : GridTest<TileGrid, Tile>
{
    public TileGridTest() : base()
    {

    }

    public override bool InternalTest(TileGrid grid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        return false;
    }
}
