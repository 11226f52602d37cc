/*
 * Tests whether a cell's room stub has a given RoomType. Cached instances are built on first
 * access for Hallway, Survival, RandomSurvival and Start. Each type has a plain instance and a
 * copy with inverse set. Off-grid cells and tiles without a room stub fail the direct check.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Chaos;

public class RoomStubTest : TileGridTest
{
    internal static RoomStubTest _notHallway;
    internal static RoomStubTest _hallway;

    internal static RoomStubTest _survival;
    internal static RoomStubTest _notSurvival;

    internal static RoomStubTest _randomSurvival;
    internal static RoomStubTest _notRandomSurvival;

    internal static RoomStubTest _start;
    internal static RoomStubTest _notStart;

    /// <summary>
    /// The room type that the stub at the tested cell must equal.
    /// </summary>
    RoomType type;

    public RoomStubTest(RoomType type)
    {
        this.type = type;
    }
    /// <summary>
    /// Copies only the room type. The inverse flag of the source is not carried over.
    /// </summary>
    public RoomStubTest(RoomStubTest roomStubTest)
    {
        this.type = roomStubTest.type;
    }

    /// <summary>
    /// Every getter here builds its instance on first read and returns that same instance
    /// afterwards. Code that changes a returned instance therefore changes it for all callers.
    /// </summary>
    public static RoomStubTest NotHallway
    {
        get
        {
            if (_notHallway == null)
            {
                _notHallway = new RoomStubTest(RoomType.Hallway);
                _notHallway.inverse = true;
            }
            return _notHallway;
        }
    }
    public static RoomStubTest Hallway
    {
        get
        {
            if (_hallway == null)
            {
                _hallway = new RoomStubTest(RoomType.Hallway);
            }
            return _hallway;
        }
    }

    public static RoomStubTest Survival
    {
        get
        {
            if (_survival == null)
            {
                _survival = new RoomStubTest(RoomType.Survival);
            }
            return _survival;
        }
    }
    public static RoomStubTest NotSurvival
    {
        get
        {
            if (_notSurvival == null)
            {
                _notSurvival = new RoomStubTest(RoomType.Survival);
                _notSurvival.inverse = true;
            }
            return _notSurvival;
        }
    }

    public static RoomStubTest RandomSurvival
    {
        get
        {
            if (_randomSurvival == null)
            {
                _randomSurvival = new RoomStubTest(RoomType.RandomSurvival);
            }
            return _randomSurvival;
        }
    }
    public static RoomStubTest NotRandomSurvival
    {
        get
        {
            if (_notRandomSurvival == null)
            {
                _notRandomSurvival = new RoomStubTest(RoomType.RandomSurvival);
                _notRandomSurvival.inverse = true;
            }
            return _notRandomSurvival;
        }
    }

    public static RoomStubTest Start
    {
        get
        {
            if (_start == null)
            {
                _start = new RoomStubTest(RoomType.Start);
            }
            return _start;
        }
    }
    public static RoomStubTest NotStart
    {
        get
        {
            if (_notStart == null)
            {
                _notStart = new RoomStubTest(RoomType.Start);
                _notStart.inverse = true;
            }
            return _notStart;
        }
    }


    public override bool InternalTest(TileGrid tileGrid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        // The bounds check runs first, so the indexer is only used on valid cells, and a missing
        // stub counts as no match.
        if (!tileGrid.IsValidTile(row, col) || tileGrid[row, col].roomStub == null)
            return false;

        if (tileGrid[row, col].roomStub.type == type)
            return true;

        return false;
    }
}
