/*
 * Wraps a GridTestGroup so that several tile tests can be used as one TileGridTest. InternalTest
 * hands all its arguments to the group. Shared presets pair wall or floor checks on opposite
 * sides, each tagged with a conditionalRow or conditionalCol of 0 or -1, and are built on first
 * access. Add also records whether any member reports a last conditional row or column, and the
 * group exposes these flags through its overridden properties.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Chaos;

public class TileGridGroupTest : TileGridTest
{
    internal static TileGridGroupTest _eastWestWall;

    internal static TileGridGroupTest _northSouthFloor;
    internal static TileGridGroupTest _northSouthWall;

    internal static TileGridGroupTest _eastWestFloor;

    internal static TileGridGroupTest _leftRightWallTopBotFloor;
    internal static TileGridGroupTest _topBotWallLeftRightFloor;

    /// <summary>
    /// Public, so members added here directly skip the flag bookkeeping that Add does.
    /// </summary>
    public GridTestGroup<TileGrid, Tile> testGroup;

    /// <summary>
    /// Flags are set only by Add and never cleared.
    /// </summary>
    bool _hasLastConditionalRow;
    bool _hasLastConditionalCol;

    public TileGridGroupTest() : base()
    {
        testGroup = new GridTestGroup<TileGrid, Tile>();
    }

    public static TileGridGroupTest EastWestWall
    {
        get
        {
            if (_eastWestWall == null)
            {
                _eastWestWall = new TileGridGroupTest();
                // A west wall-or-overlay check with conditionalCol 0 and an east one with
                // conditionalCol -1.
                _eastWestWall.Add(new AdjTileTest(AdjTileTest.WallOrOverlayWest) { conditionalCol = 0 });
                _eastWestWall.Add(new AdjTileTest(AdjTileTest.WallOrOverlayEast) { conditionalCol = -1 });
            }
            return _eastWestWall;
        }
    }

    public static TileGridGroupTest NorthSouthFloor
    {
        get
        {
            if (_northSouthFloor == null)
            {
                _northSouthFloor = new TileGridGroupTest();
                // A north floor check with conditionalRow 0 and ordMag north 2, and a south check
                // with conditionalRow -1 and ordMag south 2.
                _northSouthFloor.Add(new AdjTileTest(AdjTileTest.FloorNorth) { conditionalRow = 0 , testDirs = MapOrdinalDirections.North, ordMag = new OrdinalMagnitude() { north = 2 } });
                _northSouthFloor.Add(new AdjTileTest(AdjTileTest.FloorSouth) { conditionalRow = -1, testDirs = MapOrdinalDirections.South, ordMag = new OrdinalMagnitude() { south = 2 } });
            }
            return _northSouthFloor;
        }
    }
    public static TileGridGroupTest NorthSouthWall
    {
        get
        {
            if (_northSouthWall == null)
            {
                _northSouthWall = new TileGridGroupTest();
                _northSouthWall.Add(new AdjTileTest(AdjTileTest.WallOrOverlayNorth) { conditionalRow = 0 });
                // The lower member is an OverlayTypeTest for the bottom-wall overlay, not an
                // adjacency test.
                _northSouthWall.Add(new OverlayTypeTest(OverlayTypeTest.BotWallTest) { conditionalRow = -1 });
            }
            return _northSouthWall;
        }
    }

    public static TileGridGroupTest EastWestFloor
    {
        get
        {
            if (_eastWestFloor == null)
            {
                _eastWestFloor = new TileGridGroupTest();
                _eastWestFloor.Add(new AdjTileTest(AdjTileTest.FloorWest) { conditionalCol = 0, testDirs = MapOrdinalDirections.West, ordMag = new OrdinalMagnitude() { west = 2 } });
                _eastWestFloor.Add(new AdjTileTest(AdjTileTest.FloorEast) { conditionalCol = -1, testDirs = MapOrdinalDirections.East, ordMag = new OrdinalMagnitude() { east = 2 } });
            }
            return _eastWestFloor;
        }
    }

    /// <summary>
    /// Combines the EastWestWall members with the NorthSouthFloor members in one group; these are
    /// new member instances, not the other presets.
    /// </summary>
    public static TileGridGroupTest LeftRightWallTopBotFloor
    {
        get
        {
            if (_leftRightWallTopBotFloor == null)
            {
                _leftRightWallTopBotFloor = new TileGridGroupTest();
                _leftRightWallTopBotFloor.Add(new AdjTileTest(AdjTileTest.WallOrOverlayWest) { conditionalCol = 0 });
                _leftRightWallTopBotFloor.Add(new AdjTileTest(AdjTileTest.WallOrOverlayEast) { conditionalCol = -1 });

                _leftRightWallTopBotFloor.Add(new AdjTileTest(AdjTileTest.FloorNorth) { conditionalRow = 0, testDirs = MapOrdinalDirections.North, ordMag = new OrdinalMagnitude() { north = 2 } });
                _leftRightWallTopBotFloor.Add(new AdjTileTest(AdjTileTest.FloorSouth) { conditionalRow = -1, testDirs = MapOrdinalDirections.South, ordMag = new OrdinalMagnitude() { south = 2 } });
            }
            return _leftRightWallTopBotFloor;
        }
    }

    public static TileGridGroupTest TopBotWallLeftRightFloor
    {
        get
        {
            if (_topBotWallLeftRightFloor == null)
            {
                _topBotWallLeftRightFloor = new TileGridGroupTest();
                // Combines the NorthSouthWall members with the EastWestFloor members, using new
                // instances.
                _topBotWallLeftRightFloor.Add(new AdjTileTest(AdjTileTest.WallOrOverlayNorth) { conditionalRow = 0 });
                _topBotWallLeftRightFloor.Add(new OverlayTypeTest(OverlayTypeTest.BotWallTest) { conditionalRow = -1 });

                _topBotWallLeftRightFloor.Add(new AdjTileTest(AdjTileTest.FloorWest) { conditionalCol = 0, testDirs = MapOrdinalDirections.West, ordMag = new OrdinalMagnitude() { west = 2 } });
                _topBotWallLeftRightFloor.Add(new AdjTileTest(AdjTileTest.FloorEast) { conditionalCol = -1, testDirs = MapOrdinalDirections.East, ordMag = new OrdinalMagnitude() { east = 2 } });
            }
            return _topBotWallLeftRightFloor;
        }
    }


    /// <summary>
    /// Returns the flag cached by Add, not a fresh scan of testGroup.
    /// </summary>
    public override bool HasLastConditionalRow
    {
        get
        {
            return _hasLastConditionalRow;
        }
    }
    public override bool HasLastConditionalCol
    {
        get
        {
            return _hasLastConditionalCol;
        }
    }

    /// <summary>
    /// All offsets and counts pass through unchanged, so the result is exactly the group's result.
    /// </summary>
    public override bool InternalTest(TileGrid grid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        return testGroup.Test(grid, row, col, rowOffset, colOffset, rowCount, colCount);
    }

    public void Add(TileGridTest tileGridTest)
    {
        testGroup.Add(tileGridTest);
        // Once any member reports true, the flag stays true, and later members cannot turn it off.
        if (!HasLastConditionalRow && tileGridTest.HasLastConditionalRow)
        {
            _hasLastConditionalRow = true;
        }
        if (!HasLastConditionalCol && tileGridTest.HasLastConditionalCol)
        {
            _hasLastConditionalCol = true;
        }
    }
}
