/*
 * Matches tiles whose overlay equals one stored overlay type, and exposes lazily created, shared
 * instances for each overlay kind. The Row0 and Row1 variants add a single conditional row, so
 * through the inherited Test they are evaluated only at offsets that row accepts and pass
 * elsewhere. The Not variants set inverse so Test reports the opposite of the match. Three
 * properties build CompositeTileGridTest groupings from other cached instances: an AND of the two
 * inverted bottom-side walls, an OR of eight wall and corner types, and an OR of twelve types,
 * none of them None or Complete.
 */
using UnityEngine;

public class OverlayTypeTest
    : TileGridTest
{
    /// <summary>
    /// Backing caches for the static properties; each stays null until its property is first read
    /// and is then shared by every caller.
    /// </summary>
    internal static OverlayTypeTest _topWall;
    internal static OverlayTypeTest _topWallRow0;
    internal static OverlayTypeTest _topWallRow1;
    internal static OverlayTypeTest _botWallTest;
    internal static OverlayTypeTest _botWallRow0;
    internal static OverlayTypeTest _botRightWall;
    internal static OverlayTypeTest _botRightWallRow0;
    internal static OverlayTypeTest _botLeftWall;
    internal static OverlayTypeTest _botLeftWallRow0;
    internal static OverlayTypeTest _topRightWall;
    internal static OverlayTypeTest _topRightWallRow0;
    internal static OverlayTypeTest _topLeftWall;
    internal static OverlayTypeTest _topLeftWallRow0;
    internal static OverlayTypeTest _none;
    internal static OverlayTypeTest _topRightCorner;
    internal static OverlayTypeTest _topLeftCornerRow0;
    internal static OverlayTypeTest _topRightCornerRow0;
    internal static OverlayTypeTest _topLeftCorner;
    internal static OverlayTypeTest _rightWall;
    internal static OverlayTypeTest _leftWall;
    internal static OverlayTypeTest _bottomLeftCorner;
    internal static OverlayTypeTest _bottomLeftCornerRow0;
    internal static OverlayTypeTest _bottomRightCornerRow0;
    internal static OverlayTypeTest _bottomRightCorner;
    internal static OverlayTypeTest _bottomRightWall;
    internal static OverlayTypeTest _bottomLeftWall;
    internal static OverlayTypeTest _notBottomLeftWall;
    internal static OverlayTypeTest _notBottomRightWall;
    /// <summary>
    /// Typed as CompositeTileGridTest because these group other cached instances rather than match
    /// a single overlay.
    /// </summary>
    internal static CompositeTileGridTest _notBottomWall;
    internal static OverlayTypeTest _bottomWall;
    internal static OverlayTypeTest _complete;
    internal static CompositeTileGridTest _MajorCorner;
    internal static CompositeTileGridTest _notNone;

    /// <summary>
    /// The one overlay value this instance matches; set only by the constructors.
    /// </summary>
    Tile.OverlayType overlay;

    public OverlayTypeTest(Tile.OverlayType overlay)
    {
        this.overlay = overlay;
    }

    /// <summary>
    /// Copies only the overlay value, leaving inherited conditions and inverse at their defaults,
    /// so the Row variants can add a condition without touching the instance they copy.
    /// </summary>
    public OverlayTypeTest(OverlayTypeTest overlayTypeTest)
    {
        this.overlay = overlayTypeTest.overlay;
    }

    /// <summary>
    /// Plain match with no condition; it is also the object copied by TopWallRow0 and TopWallRow1.
    /// </summary>
    public static OverlayTypeTest TopWall
    {
        get
        {
            if (_topWall == null)
            {
                _topWall = new OverlayTypeTest(Tile.OverlayType.TopWall);
            }
            return _topWall;
        }
    }

    public static OverlayTypeTest TopWallRow0
    {
        get
        {
            if (_topWallRow0 == null)
            {
                // Built from TopWall so the condition lands on a new object; with conditionalRow
                // 0, Test evaluates the match only at offsets the comparison type accepts against
                // row 0 and passes at all others.
                _topWallRow0 = new OverlayTypeTest(TopWall) { conditionalRow = 0 };
            }
            return _topWallRow0;
        }
    }

    public static OverlayTypeTest TopWallRow1
    {
        get
        {
            if (_topWallRow1 == null)
            {
                // Same as TopWallRow0, with the condition on row 1 instead.
                _topWallRow1 = new OverlayTypeTest(TopWall) { conditionalRow = 1 };
            }
            return _topWallRow1;
        }
    }

    public static OverlayTypeTest BotWallTest
    {
        get
        {
            if (_botWallTest == null)
            {
                _botWallTest = new OverlayTypeTest(Tile.OverlayType.BottomWall);
            }
            return _botWallTest;
    }
    }

    public static OverlayTypeTest BotWallRow0
    {
        get
        {
            if (_botWallRow0 == null)
            {
                // Constructed from the enum rather than by copying BotWallTest; the result is the
                // same because the copy constructor carries only the overlay.
                _botWallRow0 = new OverlayTypeTest(Tile.OverlayType.BottomWall) { conditionalRow = 0 };
            }
            return _botWallRow0;
        }
    }

    /// <summary>
    /// BotRightWall and BottomRightWall hold the same overlay but are separate cached objects, so
    /// setting a field on one leaves the other unchanged; MajorCorner uses the Bot form and NotNone
    /// the Bottom form.
    /// </summary>
    public static OverlayTypeTest BotRightWall
    {
        get
        {
            if (_botRightWall == null)
            {
                _botRightWall = new OverlayTypeTest(Tile.OverlayType.BottomRightWall);
            }
            return _botRightWall;
        }
    }

    public static OverlayTypeTest BotRightWallRow0
    {
        get
        {
            if (_botRightWallRow0 == null)
            {
                _botRightWallRow0 = new OverlayTypeTest(Tile.OverlayType.BottomRightWall) { conditionalRow = 0 };
            }
            return _botRightWallRow0;
        }
    }

    public static OverlayTypeTest BotLeftWall
    {
        get
        {
            if (_botLeftWall == null)
            {
                _botLeftWall = new OverlayTypeTest(Tile.OverlayType.BottomLeftWall);
            }
            return _botLeftWall;
        }
    }

    public static OverlayTypeTest BotLeftWallRow0
    {
        get
        {
            if (_botLeftWallRow0 == null)
            {
                _botLeftWallRow0 = new OverlayTypeTest(Tile.OverlayType.BottomLeftWall) { conditionalRow = 0 };
            }
            return _botLeftWallRow0;
        }
    }

    public static OverlayTypeTest TopRightWall
    {
        get
        {
            if (_topRightWall == null)
            {
                _topRightWall = new OverlayTypeTest(Tile.OverlayType.TopRightWall);
            }
            return _topRightWall;
        }
    }

    public static OverlayTypeTest TopRightWallRow0
    {
        get
        {
            if (_topRightWallRow0 == null)
            {
                _topRightWallRow0 = new OverlayTypeTest(Tile.OverlayType.TopRightWall) { conditionalRow = 0 };
            }
            return _topRightWallRow0;
        }
    }

    public static OverlayTypeTest TopLeftWall
    {
        get
        {
            if (_topLeftWall == null)
            {
                _topLeftWall = new OverlayTypeTest(Tile.OverlayType.TopLeftWall);
            }
            return _topLeftWall;
        }
    }

    public static OverlayTypeTest TopLeftWallRow0
    {
        get
        {
            if (_topLeftWallRow0 == null)
            {
                _topLeftWallRow0 = new OverlayTypeTest(Tile.OverlayType.TopLeftWall) { conditionalRow = 0 };
            }
            return _topLeftWallRow0;
        }
    }

    /// <summary>
    /// Matches tiles with no overlay; off-grid positions still fail, since InternalTest checks the
    /// grid first.
    /// </summary>
    public static OverlayTypeTest None
    {
        get
        {
            if (_none == null)
            {
                _none = new OverlayTypeTest(Tile.OverlayType.None);
            }
            return _none;
        }
    }

    public static OverlayTypeTest TopRightCorner
    {
        get
        {
            if (_topRightCorner == null)
            {
                _topRightCorner = new OverlayTypeTest(Tile.OverlayType.TopRightCorner);
            }
            return _topRightCorner;
        }
    }

    /// <summary>
    /// Like the other corner Row0 variants, this is built directly from the enum with
    /// conditionalRow 0, the same pattern as BotWallRow0.
    /// </summary>
    public static OverlayTypeTest TopLeftCornerRow0
    {
        get
        {
            if (_topLeftCornerRow0 == null)
            {
                _topLeftCornerRow0 = new OverlayTypeTest(Tile.OverlayType.TopLeftCorner) { conditionalRow = 0 };
            }
            return _topLeftCornerRow0;
        }
    }

    public static OverlayTypeTest TopRightCornerRow0
    {
        get
        {
            if (_topRightCornerRow0 == null)
            {
                _topRightCornerRow0 = new OverlayTypeTest(Tile.OverlayType.TopRightCorner) { conditionalRow = 0 };
            }
            return _topRightCornerRow0;
        }
    }

    public static OverlayTypeTest TopLeftCorner
    {
        get
        {
            if (_topLeftCorner == null)
            {
                _topLeftCorner = new OverlayTypeTest(Tile.OverlayType.TopLeftCorner);
            }
            return _topLeftCorner;
        }
    }

    public static OverlayTypeTest RightWall
    {
        get
        {
            if (_rightWall == null)
            {
                _rightWall = new OverlayTypeTest(Tile.OverlayType.RightWall);
            }
            return _rightWall;
        }
    }

    public static OverlayTypeTest LeftWall
    {
        get
        {
            if (_leftWall == null)
            {
                _leftWall = new OverlayTypeTest(Tile.OverlayType.LeftWall);
            }
            return _leftWall;
        }
    }

    public static OverlayTypeTest BottomLeftCorner
    {
        get
        {
            if (_bottomLeftCorner == null)
            {
                _bottomLeftCorner = new OverlayTypeTest(Tile.OverlayType.BottomLeftCorner);
            }
            return _bottomLeftCorner;
        }
    }

    public static OverlayTypeTest BottomLeftCornerRow0
    {
        get
        {
            if (_bottomLeftCornerRow0 == null)
            {
                _bottomLeftCornerRow0 = new OverlayTypeTest(Tile.OverlayType.BottomLeftCorner) { conditionalRow = 0 };
            }
            return _bottomLeftCornerRow0;
        }
    }

    public static OverlayTypeTest BottomRightCornerRow0
    {
        get
        {
            if (_bottomRightCornerRow0 == null)
            {
                _bottomRightCornerRow0 = new OverlayTypeTest(Tile.OverlayType.BottomRightCorner) { conditionalRow = 0 };
            }
            return _bottomRightCornerRow0;
        }
    }

    public static OverlayTypeTest BottomRightCorner
    {
        get
        {
            if (_bottomRightCorner == null)
            {
                _bottomRightCorner = new OverlayTypeTest(Tile.OverlayType.BottomRightCorner);
            }
            return _bottomRightCorner;
        }
    }

    public static OverlayTypeTest BottomRightWall
    {
        get
        {
            if (_bottomRightWall == null)
            {
                _bottomRightWall = new OverlayTypeTest(Tile.OverlayType.BottomRightWall);
            }
            return _bottomRightWall;
        }
    }

    /// <summary>
    /// Same overlay as BotLeftWall in a separate cached object, used by NotNone.
    /// </summary>
    public static OverlayTypeTest BottomLeftWall
    {
        get
        {
            if (_bottomLeftWall == null)
            {
                _bottomLeftWall = new OverlayTypeTest(Tile.OverlayType.BottomLeftWall);
            }
            return _bottomLeftWall;
        }
    }

    public static OverlayTypeTest NotBottomLeftWall
    {
        get
        {
            if (_notBottomLeftWall == null)
            {
                // inverse makes Test return true for any tile whose overlay is not BottomLeftWall,
                // and also for off-grid positions, where InternalTest yields false and the XOR
                // flips it to true.
                _notBottomLeftWall = new OverlayTypeTest(Tile.OverlayType.BottomLeftWall) { inverse = true };
            }
            return _notBottomLeftWall;
        }
    }

    /// <summary>
    /// Right-hand counterpart of NotBottomLeftWall, inverted in the same way.
    /// </summary>
    public static OverlayTypeTest NotBottomRightWall
    {
        get
        {
            if (_notBottomRightWall == null)
            {
                _notBottomRightWall = new OverlayTypeTest(Tile.OverlayType.BottomRightWall) { inverse = true };
            }
            return _notBottomRightWall;
        }
    }
    
    /// <summary>
    /// passIfAnyTrue is set after both Adds; it is only read when InternalTest runs, so setting it
    /// last still selects the AND loop.
    /// </summary>
    public static CompositeTileGridTest NotBottomWall
    {
        get
        {
            if (_notBottomWall == null)
            {
                _notBottomWall = new CompositeTileGridTest();
                _notBottomWall.Add(NotBottomRightWall);
                _notBottomWall.Add(NotBottomLeftWall);
                _notBottomWall.passIfAnyTrue = false;
            }
            return _notBottomWall;
        }
    }

    public static OverlayTypeTest BottomWall
    {
        get
        {
            if (_bottomWall == null)
            {
                _bottomWall = new OverlayTypeTest(Tile.OverlayType.BottomWall);
            }
            return _bottomWall;
        }
    }
    
    /// <summary>
    /// Complete is matched here but left out of the NotNone grouping.
    /// </summary>
    public static OverlayTypeTest Complete
    {
        get
        {
            if (_complete == null)
            {
                _complete = new OverlayTypeTest(Tile.OverlayType.Complete);
            }
            return _complete;
        }
    }

    /// <summary>
    /// passIfAnyTrue keeps its default true, so this passes if the tile has any of the eight listed
    /// overlays; none of the children carry a conditional row or column, so the composite's
    /// last-row and last-column flags stay false.
    /// </summary>
    public static CompositeTileGridTest MajorCorner
    {
        get
        {
            if (_MajorCorner == null)
            {
                _MajorCorner = new CompositeTileGridTest();
                // The children are the same cached objects the properties return, not copies, so
                // reading MajorCorner also creates any of them not yet built.
                _MajorCorner.Add(TopRightWall);
                _MajorCorner.Add(TopLeftWall);
                _MajorCorner.Add(BotRightWall);
                _MajorCorner.Add(BotLeftWall);
                _MajorCorner.Add(TopRightCorner);
                _MajorCorner.Add(TopLeftCorner);
                _MajorCorner.Add(BottomLeftCorner);
                _MajorCorner.Add(BottomRightCorner);
            }
            return _MajorCorner;
        }
    }

    /// <summary>
    /// ORs twelve overlay types; a tile with a None or Complete overlay, or an off-grid position,
    /// fails every child and so the whole test.
    /// </summary>
    public static CompositeTileGridTest NotNone
    {
        get
        {
            if (_notNone == null)
            {
                _notNone = new CompositeTileGridTest();
                // Each Add reads its property, so reading NotNone builds any of the twelve cached
                // children that do not exist yet.
                _notNone.Add(TopWall);
                _notNone.Add(TopRightCorner);
                _notNone.Add(TopLeftCorner);
                _notNone.Add(RightWall);
                _notNone.Add(LeftWall);
                _notNone.Add(BottomLeftCorner);
                _notNone.Add(BottomWall);
                _notNone.Add(BottomRightCorner);
                _notNone.Add(TopLeftWall);
                _notNone.Add(TopRightWall);
                _notNone.Add(BottomRightWall);
                _notNone.Add(BottomLeftWall);
            }
            return _notNone;
        }
    }

    /// <summary>
    /// True only for a valid position whose overlay equals the stored type exactly.
    /// </summary>
    public override bool InternalTest(TileGrid tileGrid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        if (tileGrid.IsValidTile(row, col) && tileGrid[row, col].overlay == overlay)
        {
            return true;
        }
        return false;
    }
}
