/*
 * Matches a cell's terrain against one Tile.TerrainType, returning false for cells off the grid.
 * Shared instances for Floor, None, Wall, Pit and an inverted Pit are created on first read and
 * reused after that. WallOrFloor wraps the shared Wall and Floor tests in a CompositeTileGridTest.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Chaos;

public class TerrainTypeTest : TileGridTest
{
    internal static TerrainTypeTest _floor;
    internal static TerrainTypeTest _none;
    internal static TerrainTypeTest _wall;

    internal static TerrainTypeTest _pit;
    internal static TerrainTypeTest _notPit;

    /// <summary>
    /// Composite instance, built once by WallOrFloor.
    /// </summary>
    internal static CompositeTileGridTest _wallOrFloor;


    Tile.TerrainType terrain;

    public TerrainTypeTest(Tile.TerrainType terrain)
    {
        this.terrain = terrain;
    }
    /// <summary>
    /// Copies only the terrain value; inverse keeps the new object's default.
    /// </summary>
    public TerrainTypeTest(TerrainTypeTest terrainTypeTest)
    {
        this.terrain = terrainTypeTest.terrain;
    }

    public static TerrainTypeTest Floor
    {
        get
        {
            if (_floor == null)
            {
                _floor = new TerrainTypeTest(Tile.TerrainType.Floor);
            }
            return _floor;
        }
    }
    public static TerrainTypeTest None
    {
        get
        {
            if (_none == null)
            {
                _none = new TerrainTypeTest(Tile.TerrainType.None);
            }
            return _none;
        }
    }
    public static TerrainTypeTest Wall
    {
        get
        {
            if (_wall == null)
            {
                _wall = new TerrainTypeTest(Tile.TerrainType.Wall);
            }
            return _wall;
        }
    }

    public static TerrainTypeTest Pit
    {
        get
        {
            if(_pit == null)
            {
                _pit = new TerrainTypeTest(Tile.TerrainType.Pit);
            }
            return _pit;
        }
    }
    /// <summary>
    /// The same Pit comparison with inverse set.
    /// </summary>
    public static TerrainTypeTest NotPit
    {
        get
        {
            if (_notPit == null)
            {
                _notPit = new TerrainTypeTest(Tile.TerrainType.Pit);
                _notPit.inverse = true;
            }
            return _notPit;
        }
    }

    /// <summary>
    /// Adds the shared Wall and Floor instances themselves, not copies. How their two results
    /// combine is decided by CompositeTileGridTest.
    /// </summary>
    public static CompositeTileGridTest WallOrFloor
    {
        get
        {
            if (_wallOrFloor == null)
            {
                _wallOrFloor = new CompositeTileGridTest();
                _wallOrFloor.tests.Add(TerrainTypeTest.Wall);
                _wallOrFloor.tests.Add(TerrainTypeTest.Floor);
            }
            return _wallOrFloor;
        }
    }

    public override bool InternalTest(TileGrid tileGrid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        bool srb = false;
        // Short-circuit order keeps the indexer from being used on an invalid cell.
        if (tileGrid.IsValidTile(row, col) && tileGrid[row, col].terrain == terrain)
        {
            srb = true;
        }
        return srb;
    }

    public override string ToString()
    {
        return $"TerrainTypeTest: {terrain}";
    }
}
