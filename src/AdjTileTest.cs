/*
 * Decides whether the tiles around a grid cell satisfy a predicate. It walks outward from (row,
 * col) along whichever of eight directions are flagged and applies a Tile predicate to each tile
 * it reaches. Each instance bundles the predicate with the direction flags, a per-direction count
 * of tiles to check (ordMag), a per-direction number of tiles to skip first (ordOffset) and a flag
 * saying what to return when a walk leaves the grid; the overriding InternalTest reads all of
 * them. The static properties build ready-made terrain, overlay, obstacle, connection, path and
 * doodad checks on first read and keep them, and AgainstWall groups copies of several into a
 * CompositeTileGridTest. Those stored instances are shared by every caller, so changing one of
 * their public fields changes it everywhere.
 */
using System;
using UnityEngine;
using Chaos.EnumExtensions;
/// <summary>
/// Derives from TileGridTest and supplies its InternalTest. The conditionalRow and conditionalCol
/// members set in object initializers below belong to that base class, which decides how they are
/// applied; InternalTest here never reads them.
/// </summary>
public class AdjTileTest : TileGridTest
{
    /// <summary>
    /// Backing fields for the static properties of matching names. Each stays null until its
    /// property is first read, and then holds the single instance that property hands to every
    /// caller.
    /// </summary>
    internal static AdjTileTest _pitNorth;
    internal static AdjTileTest _pitEast;
    internal static AdjTileTest _pitWest;
    internal static AdjTileTest _pitSouth;
    internal static AdjTileTest _noFloorDoodadSurround;
    internal static AdjTileTest _noFloorDoodadSurround2;
    internal static AdjTileTest _floorNorth;
    internal static AdjTileTest _floorEast;
    internal static AdjTileTest _floorWest;
    internal static AdjTileTest _floorSouth;
    internal static AdjTileTest _floorSurround;
    internal static AdjTileTest _floorSurround2;
    internal static AdjTileTest _floorSurround3;
    internal static AdjTileTest _floorSurround4;
    internal static AdjTileTest _floorPitSurround1;
    internal static AdjTileTest _floorPitSurround2;
    internal static AdjTileTest _pitSurround;
    internal static AdjTileTest _noPitSurround;
    internal static AdjTileTest _noPitSurround2;
    internal static AdjTileTest _noPitSurround3;
    internal static AdjTileTest _floorSurround2TopLeft;
    internal static AdjTileTest _floorSurround2TopRight;
    internal static AdjTileTest _floorSurround2BotLeft;
    internal static AdjTileTest _floorSurround2BotRight;
    internal static AdjTileTest _wallWest;
    internal static AdjTileTest _wallWestCol0;
    internal static AdjTileTest _wallEast;
    internal static AdjTileTest _wallEastRow0;
    internal static AdjTileTest _wallWestRow0;
    internal static AdjTileTest _wallEastLastCol;
    internal static AdjTileTest _wallNorth;
    internal static AdjTileTest _wallNorthOffset1;
    internal static AdjTileTest _wallSouth;
    internal static AdjTileTest _wallNorthRow0;
    internal static AdjTileTest _wallNorthWest;
    internal static AdjTileTest _wallNorthEast;
    internal static AdjTileTest _wallSouthWest;

    internal static AdjTileTest _wallOrOverlaySouth;
    internal static AdjTileTest _wallOrOverlayNorth;
    internal static AdjTileTest _wallOrOverlayNorthEast;
    internal static AdjTileTest _wallOrOverlaySouthEast;
    internal static AdjTileTest _wallOrOverlayWest;
    internal static AdjTileTest _wallOrOverlayWestCol0;
    internal static AdjTileTest _wallOrOverlayNorthWest;
    internal static AdjTileTest _wallOrOverlaySouthWest;


    internal static AdjTileTest _overlayEast;
    internal static AdjTileTest _noOverlayEast;
    internal static AdjTileTest _noOverlayWest;

    internal static AdjTileTest _overlayWest;
    internal static AdjTileTest _wallOrOverlayEast;
    internal static AdjTileTest _wallOrOverlayEastLastCol;
    internal static AdjTileTest _overlayNorthWest;
    internal static AdjTileTest _overlaySouthWest;
    /// <summary>
    /// Typed as CompositeTileGridTest rather than AdjTileTest because AgainstWall stores a group of
    /// tests, not one directional check.
    /// </summary>
    internal static CompositeTileGridTest _againstWall;
    internal static AdjTileTest _noObstacleSurround2;
    internal static AdjTileTest _noObstacleSurround3;
    internal static AdjTileTest _noObstacleSurround;
    internal static AdjTileTest _noObstacleSouth;
    internal static AdjTileTest _noObstacleSouth2;
    internal static AdjTileTest _noObstacleSouth3;
    internal static AdjTileTest _connectionSouth;
    internal static AdjTileTest _noConnectionSouth;
    internal static AdjTileTest _connectionNorth;
    internal static AdjTileTest _connectionEast;
    internal static AdjTileTest _connectionWest;
    internal static AdjTileTest _noConnectionSurround;
    internal static AdjTileTest _noConnectionSurround2;
    internal static AdjTileTest _noPathSurround;
    internal static AdjTileTest _overlayNorth;
    internal static AdjTileTest _botWallOverlayNorth;
    internal static AdjTileTest _botRightWallOverlayNorth;
    internal static AdjTileTest _botRightCornerOverlayNorth;
    internal static AdjTileTest _botLeftCornerOverlayNorth;
    internal static AdjTileTest _notOverlayComplete;
    internal static AdjTileTest _noOverlayDoodadSurround;
    /// <summary>
    /// Predicate applied to each tile reached. The first false result makes InternalTest return
    /// false at once, and it is never called for an off-grid position because IsValidTile is
    /// checked before the grid is indexed.
    /// </summary>
    protected Func<Tile, bool> testFunc;
    /// <summary>
    /// Direction flags to walk. InternalTest tests each of the eight directions with HasFlag, so a
    /// value combining several flags walks each of them, and a direction whose flag is absent is
    /// not looked at.
    /// </summary>
    public MapOrdinalDirections testDirs;
    /// <summary>
    /// Per-direction number of tiles to check along a flagged ray. A component of 0 makes that
    /// direction's loop run zero times, so that direction passes without examining any tile.
    /// </summary>
    public OrdinalMagnitude ordMag;
    /// <summary>
    /// Value InternalTest returns when a walk steps off the grid. The return is immediate and ends
    /// the whole test, so with true set, any directions later in the fixed walking order are
    /// skipped.
    /// </summary>
    protected bool trueForInvalidTiles;
    /// <summary>
    /// Per-direction number of tiles next to the cell that are skipped before checking begins. With
    /// an offset of 1 and a magnitude of 1, the south walk checks only row + 2.
    /// </summary>
    public OrdinalMagnitude ordOffset;

    /// <summary>
    /// Sets only the directions. testFunc stays null, and ordMag and ordOffset do not get the
    /// one/zero defaults, so all three must be assigned before InternalTest runs, because it reads
    /// each of them.
    /// </summary>
    protected AdjTileTest(MapOrdinalDirections testDirs)
    {
        this.testDirs = testDirs;
    }
    /// <summary>
    /// Copies the five fields declared in this class and shares the same predicate delegate and
    /// magnitude objects. This body assigns no base-class members. AgainstWall uses it to get
    /// separate instances it can give conditional settings without altering the shared originals.
    /// </summary>
    public AdjTileTest(AdjTileTest adjTileTest)
    {
        this.testFunc = adjTileTest.testFunc;
        this.testDirs = adjTileTest.testDirs;
        this.ordMag = adjTileTest.ordMag;
        this.trueForInvalidTiles = adjTileTest.trueForInvalidTiles;
        this.ordOffset = adjTileTest.ordOffset;
    }
    /// <summary>
    /// Takes the predicate of adjTileTest and checks it only in the directions that adjTileTest
    /// and testDirs share.
    /// </summary>
    public AdjTileTest(AdjTileTest adjTileTest, MapOrdinalDirections testDirs, OrdinalMagnitude ordinalMagnitude = null, OrdinalMagnitude ordinalOffset = null, bool trueForInvalidTiles = false)
        : this(adjTileTest.testFunc, adjTileTest.testDirs & testDirs, ordinalMagnitude, ordinalOffset, trueForInvalidTiles)
    {
    }
    /// <summary>
    /// Main constructor, which the intersecting constructor above chains to. That constructor ANDs
    /// the two direction sets, so a source with Everything narrowed by East keeps only East;
    /// magnitude, offset and the invalid-tile flag come from the new arguments, not from the
    /// source.
    /// </summary>
    public AdjTileTest(Func<Tile, bool> testFunc, MapOrdinalDirections testDirs, OrdinalMagnitude ordinalMagnitude = null,OrdinalMagnitude ordinalOffset = null, bool trueForInvalidTiles = false)
    {
        this.testFunc = testFunc;
        this.testDirs = testDirs;
        this.ordMag = ordinalMagnitude;
        this.ordOffset = ordinalOffset;
        this.trueForInvalidTiles = trueForInvalidTiles;
        // Null is replaced here so a call with nulls checks only the immediate neighbour in each
        // flagged direction. This also means InternalTest can read the components of ordMag and
        // ordOffset without null checks.
        if (ordinalMagnitude == null)
        {
            this.ordMag = OrdinalMagnitude.one;
        }
        if(ordinalOffset == null)
        {
            this.ordOffset = OrdinalMagnitude.zero;
        }
    }
    /// <summary>
    /// Passes when the tile directly north, at row - 1, is Pit terrain. At row 0 that tile is
    /// off-grid, and because trueForInvalidTiles is false the test fails.
    /// </summary>
    public static AdjTileTest PitNorth
    {
        get
        {
            if (AdjTileTest._pitNorth == null)
            {
                AdjTileTest._pitNorth = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Pit); }, MapOrdinalDirections.North, null, null, false);
            }
            return AdjTileTest._pitNorth;
        }
    }

    /// <summary>
    /// Same pit predicate against the single tile at col + 1.
    /// </summary>
    public static AdjTileTest PitEast
    {
        get
        {
            if (AdjTileTest._pitEast == null)
            {
                AdjTileTest._pitEast = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Pit); }, MapOrdinalDirections.East, null, null, false);
            }
            return AdjTileTest._pitEast;
        }
    }

    /// <summary>
    /// Same pit predicate against the single tile at col - 1.
    /// </summary>
    public static AdjTileTest PitWest
    {
        get
        {
            if (AdjTileTest._pitWest == null)
            {
                AdjTileTest._pitWest = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Pit); }, MapOrdinalDirections.West, null, null, false);
            }
            return AdjTileTest._pitWest;
        }
    }

    /// <summary>
    /// Same pit predicate against the single tile at row + 1; the last row fails because that tile
    /// is off-grid.
    /// </summary>
    public static AdjTileTest PitSouth
    {
        get
        {
            if (AdjTileTest._pitSouth == null)
            {
                AdjTileTest._pitSouth = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Pit); }, MapOrdinalDirections.South, null, null, false);
            }
            return AdjTileTest._pitSouth;
        }
    }
    /// <summary>
    /// Passes when no tile one step along each flagged ray has a doodad on the layer keyed
    /// "FloorDoodad". Any such neighbour being off-grid makes it fail.
    /// </summary>
    public static AdjTileTest NoFloorDoodadSurround
    {
        get
        {
            if (AdjTileTest._noFloorDoodadSurround == null)
            {
                AdjTileTest._noFloorDoodadSurround = new AdjTileTest((Tile t) => { return (!t.layers["FloorDoodad"].hasDoodad); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(1), null, false);
            }
            return AdjTileTest._noFloorDoodadSurround;
        }
    }

    /// <summary>
    /// Two-tile version of the floor-doodad check. With a magnitude of 2 in a direction, i runs 1
    /// and 2, so the south ray checks row + 1 and row + 2, and the south-west ray checks (row + 1,
    /// col - 1) and (row + 2, col - 2).
    /// </summary>
    public static AdjTileTest NoFloorDoodadSurround2
    {
        get
        {
            if (AdjTileTest._noFloorDoodadSurround2 == null)
            {
                AdjTileTest._noFloorDoodadSurround2 = new AdjTileTest((Tile t) => { return (!t.layers["FloorDoodad"].hasDoodad); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(2), null, false);
            }
            return AdjTileTest._noFloorDoodadSurround2;
        }
    }

    /// <summary>
    /// Passes when row - 1 is Floor terrain; at row 0 the north tile is off-grid, so it fails.
    /// </summary>
    public static AdjTileTest FloorNorth
    {
        get
        {
            if (AdjTileTest._floorNorth == null)
            {
                AdjTileTest._floorNorth = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Floor); }, MapOrdinalDirections.North, null, null,false);
            }
            return AdjTileTest._floorNorth;
        }
    }  
    
    /// <summary>
    /// Floor check on the single tile at col + 1.
    /// </summary>
    public static AdjTileTest FloorEast
    {
        get
        {
            if (AdjTileTest._floorEast == null)
            {
                AdjTileTest._floorEast = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Floor); }, MapOrdinalDirections.East, null, null, false);
            }
            return AdjTileTest._floorEast;
        }
    }

    /// <summary>
    /// Floor check on the single tile at col - 1.
    /// </summary>
    public static AdjTileTest FloorWest
    {
        get
        {
            if (AdjTileTest._floorWest == null)
            {
                AdjTileTest._floorWest = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Floor); }, MapOrdinalDirections.West, null, null, false);
            }
            return AdjTileTest._floorWest;
        }
    }    
    
    /// <summary>
    /// Floor check on the single tile at row + 1.
    /// </summary>
    public static AdjTileTest FloorSouth
    {
        get
        {
            if (AdjTileTest._floorSouth == null)
            {
                AdjTileTest._floorSouth = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Floor); }, MapOrdinalDirections.South, null, null, false);
            }
            return AdjTileTest._floorSouth;
        }
    }
    /// <summary>
    /// Floor check with the default magnitude of one in every flagged direction. If Everything
    /// carries all eight flags, these are the eight immediate neighbours, and a cell on any grid
    /// edge fails because some neighbour is off-grid.
    /// </summary>
    public static AdjTileTest FloorSurround
    {
        get
        {
            if (AdjTileTest._floorSurround == null)
            {
                AdjTileTest._floorSurround = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Floor); }, MapOrdinalDirections.Everything, null, null, false);
            }
            return AdjTileTest._floorSurround;
        }
    }

    /// <summary>
    /// Walks only the rays, not the filled square around the cell. With magnitude 2 in all eight
    /// directions it checks 16 tiles and leaves out the eight tiles between the rays, such as (row
    /// - 2, col - 1), out of the 24 in the 5x5 block.
    /// </summary>
    public static AdjTileTest FloorSurround2
    {
        get
        {
            if (AdjTileTest._floorSurround2 == null)
            {
                AdjTileTest._floorSurround2 = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Floor); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(2), null, false);
            }
            return AdjTileTest._floorSurround2;
        }
    }
    /// <summary>
    /// Three tiles per ray. A cell with fewer than three rows or columns between it and the grid
    /// edge on a flagged side fails; for example, from row 2 the north walk reaches row -1.
    /// </summary>
    public static AdjTileTest FloorSurround3
    {
        get
        {
            if (AdjTileTest._floorSurround3 == null)
            {
                AdjTileTest._floorSurround3 = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Floor); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(3), null, false);
            }
            return AdjTileTest._floorSurround3;
        }
    }

    /// <summary>
    /// Four tiles per ray; from row 5, the north walk checks rows 4, 3, 2 and 1.
    /// </summary>
    public static AdjTileTest FloorSurround4
    {
        get
        {
            if (AdjTileTest._floorSurround4 == null)
            {
                AdjTileTest._floorSurround4 = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Floor); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(4), null, false);
            }
            return AdjTileTest._floorSurround4;
        }
    }
    /// <summary>
    /// Accepts a tile whose terrain is either Floor or Pit. Only another terrain type, or a walk
    /// leaving the grid, makes the test fail.
    /// </summary>
    public static AdjTileTest FloorPitSurround1
    {
        get
        {
            if (AdjTileTest._floorPitSurround1 == null)
            {
                AdjTileTest._floorPitSurround1 = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Floor || t.terrain == Tile.TerrainType.Pit); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(1), null, false);
            }
            return AdjTileTest._floorPitSurround1;
        }
    }

    /// <summary>
    /// Same Floor-or-Pit predicate, two tiles per ray.
    /// </summary>
    public static AdjTileTest FloorPitSurround2
    {
        get
        {
            if (AdjTileTest._floorPitSurround2 == null)
            {
                AdjTileTest._floorPitSurround2 = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Floor || t.terrain == Tile.TerrainType.Pit); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(2), null, false);
            }
            return AdjTileTest._floorPitSurround2;
        }
    }

    /// <summary>
    /// Every neighbour checked must be Pit terrain.
    /// </summary>
    public static AdjTileTest PitSurround
    {
        get
        {
            if (AdjTileTest._pitSurround == null)
            {
                AdjTileTest._pitSurround = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Pit); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(1), null, false);
            }
            return AdjTileTest._pitSurround;
        }
    }

    /// <summary>
    /// Negates the pit test, so any terrain other than Pit passes a tile. An off-grid neighbour
    /// still fails the whole test, so PitSurround and NoPitSurround can both fail at an edge.
    /// </summary>
    public static AdjTileTest NoPitSurround
    {
        get
        {
            if (AdjTileTest._noPitSurround == null)
            {
                AdjTileTest._noPitSurround = new AdjTileTest((Tile t) => { return !(t.terrain == Tile.TerrainType.Pit); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(1), null, false);
            }
            return AdjTileTest._noPitSurround;
        }
    }

    /// <summary>
    /// No-pit check, two tiles per ray.
    /// </summary>
    public static AdjTileTest NoPitSurround2
    {
        get
        {
            if (AdjTileTest._noPitSurround2 == null)
            {
                AdjTileTest._noPitSurround2 = new AdjTileTest((Tile t) => { return !(t.terrain == Tile.TerrainType.Pit); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(2), null, false);
            }
            return AdjTileTest._noPitSurround2;
        }
    }

    /// <summary>
    /// No-pit check, three tiles per ray.
    /// </summary>
    public static AdjTileTest NoPitSurround3
    {
        get
        {
            if (AdjTileTest._noPitSurround3 == null)
            {
                AdjTileTest._noPitSurround3 = new AdjTileTest((Tile t) => { return !(t.terrain == Tile.TerrainType.Pit); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(3), null, false);
            }
            return AdjTileTest._noPitSurround3;
        }
    }

    /// <summary>
    /// Same walk and predicate as FloorSurround2, but kept as its own instance because the object
    /// initializer sets the base-class conditionalRow and conditionalCol to 0 and 0.
    /// </summary>
    public static AdjTileTest FloorSurround2TopLeft
    {
        get
        {
            if (AdjTileTest._floorSurround2TopLeft == null)
            {
                AdjTileTest._floorSurround2TopLeft = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Floor); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(2), null, false)
                { conditionalRow = 0, conditionalCol = 0 };
            }
            return AdjTileTest._floorSurround2TopLeft;
        }
    }
    /// <summary>
    /// Differs from the TopLeft variant only in conditionalCol = -1. Each corner variant needs its
    /// own instance because the conditional values are stored on the object.
    /// </summary>
    public static AdjTileTest FloorSurround2TopRight
    {
        get
        {
            if (AdjTileTest._floorSurround2TopRight == null)
            {
                AdjTileTest._floorSurround2TopRight = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Floor); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(2), null, false)
                { conditionalRow = 0, conditionalCol = -1 };
            }
            return AdjTileTest._floorSurround2TopRight;
        }
    }
    /// <summary>
    /// Corner variant with conditionalRow = -1 and conditionalCol = 0.
    /// </summary>
    public static AdjTileTest FloorSurround2BotLeft
    {
        get
        {
            if (AdjTileTest._floorSurround2BotLeft == null)
            {
                AdjTileTest._floorSurround2BotLeft = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Floor); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(2), null, false)
                { conditionalRow = -1, conditionalCol = 0 };
            }
            return AdjTileTest._floorSurround2BotLeft;
        }
    }
    /// <summary>
    /// Corner variant with both conditional values set to -1.
    /// </summary>
    public static AdjTileTest FloorSurround2BotRight
    {
        get
        {
            if (AdjTileTest._floorSurround2BotRight == null)
            {
                AdjTileTest._floorSurround2BotRight = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Floor); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(2), null, false)
                { conditionalRow = -1, conditionalCol = -1 };
            }
            return AdjTileTest._floorSurround2BotRight;
        }
    }
    /// <summary>
    /// Passes when the tile at col - 1 is Wall terrain.
    /// </summary>
    public static AdjTileTest WallWest
    {
        get
        {
            if (AdjTileTest._wallWest == null)
            {
                AdjTileTest._wallWest = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Wall); }, MapOrdinalDirections.West, null, null, false);
            }
            return AdjTileTest._wallWest;
        }
    }

    /// <summary>
    /// WallWest with conditionalCol = 0 assigned after construction. A separate instance is needed
    /// so the plain WallWest keeps its own base-class settings.
    /// </summary>
    public static AdjTileTest WallWestCol0
    {
        get
        {
            if (AdjTileTest._wallWestCol0 == null)
            {
                AdjTileTest._wallWestCol0 = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Wall); }, MapOrdinalDirections.West, null, null, false) { conditionalCol = 0};
            }
            return AdjTileTest._wallWestCol0;
        }
    }

    /// <summary>
    /// Passes when the tile at col + 1 is Wall terrain; the last column fails because that tile is
    /// off-grid.
    /// </summary>
    public static AdjTileTest WallEast
    {
        get
        {
            if (AdjTileTest._wallEast == null)
            {
                AdjTileTest._wallEast = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Wall); }, MapOrdinalDirections.East, null, null,false);
            }
            return AdjTileTest._wallEast;
        }
    }

    /// <summary>
    /// WallEast with conditionalRow = 0 set on its own instance.
    /// </summary>
    public static AdjTileTest WallEastRow0
    {
        get
        {
            if (AdjTileTest._wallEastRow0 == null)
            {
                AdjTileTest._wallEastRow0 = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Wall); }, MapOrdinalDirections.East, null, null, false) { conditionalRow = 0 };
            }
            return AdjTileTest._wallEastRow0;
        }
    }

    /// <summary>
    /// WallWest with conditionalRow = 0 set on its own instance.
    /// </summary>
    public static AdjTileTest WallWestRow0
    {
        get
        {
            if (AdjTileTest._wallWestRow0 == null)
            {
                AdjTileTest._wallWestRow0 = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Wall); }, MapOrdinalDirections.West, null, null, false) { conditionalRow = 0 };
            }
            return AdjTileTest._wallWestRow0;
        }
    }

    /// <summary>
    /// WallEast with conditionalCol = -1 set on its own instance.
    /// </summary>
    public static AdjTileTest WallEastLastCol
    {
        get
        {
            if (AdjTileTest._wallEastLastCol == null)
            {
                AdjTileTest._wallEastLastCol = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Wall); }, MapOrdinalDirections.East, null, null, false){ conditionalCol = -1 };
            }
            return AdjTileTest._wallEastLastCol;
        }
    }

    /// <summary>
    /// Passes when the tile at row - 1 is Wall terrain.
    /// </summary>
    public static AdjTileTest WallNorth
    {
        get
        {
            if (AdjTileTest._wallNorth == null)
            {
                AdjTileTest._wallNorth = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Wall); }, MapOrdinalDirections.North, null, null, false);
            }
            return AdjTileTest._wallNorth;
        }
    }
    /// <summary>
    /// The object initializer runs after the constructor, so it overwrites the OrdinalMagnitude.one
    /// and zero defaults just assigned. Only the first of the eight arguments is nonzero in each
    /// value. The north loop runs i from 1 + ordOffset.north while i &lt; 1 + ordOffset.north +
    /// ordMag.north, so if that first argument is the north component, i is only 2 and just row - 2
    /// is tested.
    /// </summary>
    public static AdjTileTest WallNorthOffset1
    {
        get
        {
            if (AdjTileTest._wallNorthOffset1 == null)
            {
                AdjTileTest._wallNorthOffset1 = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Wall); }, MapOrdinalDirections.North, null, null, false)
                { ordOffset = new OrdinalMagnitude(1,0,0,0,0,0,0,0), ordMag = new OrdinalMagnitude(1, 0, 0, 0, 0, 0, 0, 0) };
            }
            return AdjTileTest._wallNorthOffset1;
        }
    }

    /// <summary>
    /// Passes when the tile at row + 1 is Wall terrain.
    /// </summary>
    public static AdjTileTest WallSouth
    {
        get
        {
            if (AdjTileTest._wallSouth == null)
            {
                AdjTileTest._wallSouth = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Wall); }, MapOrdinalDirections.South, null, null, false);
            }
            return AdjTileTest._wallSouth;
        }
    }

    /// <summary>
    /// WallNorth with conditionalRow = 0 set on its own instance.
    /// </summary>
    public static AdjTileTest WallNorthRow0
    {
        get
        {
            if (AdjTileTest._wallNorthRow0 == null)
            {
                AdjTileTest._wallNorthRow0 = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Wall); }, MapOrdinalDirections.North, null, null, false) { conditionalRow = 0 };
            }
            return AdjTileTest._wallNorthRow0;
        }
    }
    /// <summary>
    /// Combines West and North with bitwise OR, so both cardinal neighbours, (row - 1, col) and
    /// (row, col - 1), must be walls. The diagonal branch runs only if HasFlag(NorthWest) also
    /// holds for this combined value.
    /// </summary>
    public static AdjTileTest WallNorthWest
    {
        get
        {
            if (AdjTileTest._wallNorthWest == null)
            {
                AdjTileTest._wallNorthWest = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Wall); }, MapOrdinalDirections.West|MapOrdinalDirections.North, null, null, false);
            }
            return AdjTileTest._wallNorthWest;
        }
    }
    /// <summary>
    /// Requires walls at both (row - 1, col) and (row, col + 1).
    /// </summary>
    public static AdjTileTest WallNorthEast
    {
        get
        {
            if (AdjTileTest._wallNorthEast == null)
            {
                AdjTileTest._wallNorthEast = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Wall); }, MapOrdinalDirections.East|MapOrdinalDirections.North, null, null, false);
            }
            return AdjTileTest._wallNorthEast;
        }
    }

    /// <summary>
    /// Requires walls at both (row, col - 1) and (row + 1, col).
    /// </summary>
    public static AdjTileTest WallSouthWest
    {
        get
        {
            if (AdjTileTest._wallSouthWest == null)
            {
                AdjTileTest._wallSouthWest = new AdjTileTest((Tile t) => { return (t.terrain == Tile.TerrainType.Wall); }, MapOrdinalDirections.West | MapOrdinalDirections.South, null, null, false);
            }
            return AdjTileTest._wallSouthWest;
        }
    }

    /// <summary>
    /// Passes a tile that is Wall terrain or that has any overlay other than None; either condition
    /// alone is enough.
    /// </summary>
    public static AdjTileTest WallOrOverlaySouth
    {
        get
        {
            if (AdjTileTest._wallOrOverlaySouth == null)
            {
                AdjTileTest._wallOrOverlaySouth = new AdjTileTest((Tile t) => { return ((t.terrain == Tile.TerrainType.Wall) || ((t.overlay != Tile.OverlayType.None))); }, MapOrdinalDirections.South, null, null, false);
            }
            return AdjTileTest._wallOrOverlaySouth;
        }
    }
    /// <summary>
    /// Wall-or-overlay predicate on the tile at row - 1.
    /// </summary>
    public static AdjTileTest WallOrOverlayNorth
    {
        get
        {
            if (AdjTileTest._wallOrOverlayNorth == null)
            {
                AdjTileTest._wallOrOverlayNorth = new AdjTileTest((Tile t) => { return ((t.terrain == Tile.TerrainType.Wall) || ((t.overlay != Tile.OverlayType.None))); }, MapOrdinalDirections.North, null, null, false);
            }
            return AdjTileTest._wallOrOverlayNorth;
        }
    }   
    
    /// <summary>
    /// Passes the NorthEast flag itself rather than East | North, which selects the diagonal branch
    /// that checks (row - 1, col + 1).
    /// </summary>
    public static AdjTileTest WallOrOverlayNorthEast
    {
        get
        {
            if (AdjTileTest._wallOrOverlayNorthEast == null)
            {
                AdjTileTest._wallOrOverlayNorthEast = new AdjTileTest((Tile t) => { return ((t.terrain == Tile.TerrainType.Wall) || ((t.overlay != Tile.OverlayType.None))); }, MapOrdinalDirections.NorthEast, null, null, false);
            }
            return AdjTileTest._wallOrOverlayNorthEast;
        }
    }     
    
    /// <summary>
    /// Diagonal wall-or-overlay check at (row + 1, col + 1), selected by the SouthEast flag.
    /// </summary>
    public static AdjTileTest WallOrOverlaySouthEast
    {
        get
        {
            if (AdjTileTest._wallOrOverlaySouthEast == null)
            {
                AdjTileTest._wallOrOverlaySouthEast = new AdjTileTest((Tile t) => { return ((t.terrain == Tile.TerrainType.Wall) || ((t.overlay != Tile.OverlayType.None))); }, MapOrdinalDirections.SouthEast, null, null, false);
            }
            return AdjTileTest._wallOrOverlaySouthEast;
        }
}    
    /// <summary>
    /// Wall-or-overlay predicate on the tile at col - 1.
    /// </summary>
    public static AdjTileTest WallOrOverlayWest
    {
        get
        {
            if (AdjTileTest._wallOrOverlayWest == null)
            {
                AdjTileTest._wallOrOverlayWest = new AdjTileTest((Tile t) => { return ((t.terrain == Tile.TerrainType.Wall) || ((t.overlay != Tile.OverlayType.None))); }, MapOrdinalDirections.West, null, null, false);
            }
            return AdjTileTest._wallOrOverlayWest;
        }
    }

    /// <summary>
    /// WallOrOverlayWest with conditionalCol = 0 set on its own instance.
    /// </summary>
    public static AdjTileTest WallOrOverlayWestCol0
    {
        get
        {
            if (AdjTileTest._wallOrOverlayWestCol0 == null)
            {
                AdjTileTest._wallOrOverlayWestCol0 = new AdjTileTest((Tile t) => { return ((t.terrain == Tile.TerrainType.Wall) || ((t.overlay != Tile.OverlayType.None))); }, MapOrdinalDirections.West, null, null, false) { conditionalCol = 0 };
            }
            return AdjTileTest._wallOrOverlayWestCol0;
        }
    }

    /// <summary>
    /// Diagonal wall-or-overlay check at (row - 1, col - 1), selected by the NorthWest flag.
    /// </summary>
    public static AdjTileTest WallOrOverlayNorthWest
    {
        get
        {
            if (AdjTileTest._wallOrOverlayNorthWest == null)
            {
                AdjTileTest._wallOrOverlayNorthWest = new AdjTileTest((Tile t) => { return ((t.terrain == Tile.TerrainType.Wall) || ((t.overlay != Tile.OverlayType.None))); }, MapOrdinalDirections.NorthWest, null, null, false);
            }
            return AdjTileTest._wallOrOverlayNorthWest;
        }
    }

    /// <summary>
    /// Diagonal wall-or-overlay check at (row + 1, col - 1), selected by the SouthWest flag.
    /// </summary>
    public static AdjTileTest WallOrOverlaySouthWest
    {
        get
        {
            if (AdjTileTest._wallOrOverlaySouthWest == null)
            {
                AdjTileTest._wallOrOverlaySouthWest = new AdjTileTest((Tile t) => { return ((t.terrain == Tile.TerrainType.Wall) || ((t.overlay != Tile.OverlayType.None))); }, MapOrdinalDirections.SouthWest, null, null, false);
            }
            return AdjTileTest._wallOrOverlaySouthWest;
        }
    }

    /// <summary>
    /// Passes when the tile at col + 1 has any overlay other than None.
    /// </summary>
    public static AdjTileTest OverlayEast
    {
        get
        {
            if (AdjTileTest._overlayEast == null)
            {
                AdjTileTest._overlayEast = new AdjTileTest((Tile t) => { return (t.overlay != Tile.OverlayType.None); }, MapOrdinalDirections.East, null, null, false);
            }
            return AdjTileTest._overlayEast;
        }
    }      
    
    /// <summary>
    /// Inverse predicate of OverlayEast. An off-grid east neighbour still fails, so in the last
    /// column both OverlayEast and NoOverlayEast return false.
    /// </summary>
    public static AdjTileTest NoOverlayEast
    {
        get
        {
            if (AdjTileTest._noOverlayEast == null)
            {
                AdjTileTest._noOverlayEast = new AdjTileTest((Tile t) => { return (t.overlay == Tile.OverlayType.None); }, MapOrdinalDirections.East, null, null, false);
            }
            return AdjTileTest._noOverlayEast;
        }
    }   
    
    /// <summary>
    /// Passes when the tile at col - 1 has no overlay; it fails in column 0 because that tile is
    /// off-grid.
    /// </summary>
    public static AdjTileTest NoOverlayWest
    {
        get
        {
            if (AdjTileTest._noOverlayWest == null)
            {
                AdjTileTest._noOverlayWest = new AdjTileTest((Tile t) => { return (t.overlay == Tile.OverlayType.None); }, MapOrdinalDirections.West, null, null, false);
            }
            return AdjTileTest._noOverlayWest;
        }
    }


    /// <summary>
    /// Passes when the tile at col - 1 has any overlay.
    /// </summary>
    public static AdjTileTest OverlayWest
    {
        get
        {
            if (AdjTileTest._overlayWest == null)
            {
                AdjTileTest._overlayWest = new AdjTileTest((Tile t) => { return (t.overlay != Tile.OverlayType.None); }, MapOrdinalDirections.West, null, null, false);
            }
            return AdjTileTest._overlayWest;
        }
    }    
    
    /// <summary>
    /// Wall-or-overlay predicate on the tile at col + 1.
    /// </summary>
    public static AdjTileTest WallOrOverlayEast
    {
        get
        {
            if (AdjTileTest._wallOrOverlayEast == null)
            {
                AdjTileTest._wallOrOverlayEast = new AdjTileTest((Tile t) => { return ((t.terrain == Tile.TerrainType.Wall)||((t.overlay != Tile.OverlayType.None))); }, MapOrdinalDirections.East, null, null, false);
            }
            return AdjTileTest._wallOrOverlayEast;
        }
    }   
    
    /// <summary>
    /// WallOrOverlayEast with conditionalCol = -1 set on its own instance.
    /// </summary>
    public static AdjTileTest WallOrOverlayEastLastCol
    {
        get
        {
            if (AdjTileTest._wallOrOverlayEastLastCol == null)
            {
                AdjTileTest._wallOrOverlayEastLastCol = new AdjTileTest((Tile t) => { return ((t.terrain == Tile.TerrainType.Wall)||((t.overlay != Tile.OverlayType.None))); }, MapOrdinalDirections.East, null, null, false) { conditionalCol = -1};
            }
            return AdjTileTest._wallOrOverlayEastLastCol;
        }
    }

    /// <summary>
    /// OR of the West and North flags, so both (row - 1, col) and (row, col - 1) need an overlay.
    /// </summary>
    public static AdjTileTest OverlayNorthWest
    {
        get
        {
            if (AdjTileTest._overlayNorthWest == null)
            {
                AdjTileTest._overlayNorthWest = new AdjTileTest((Tile t) => { return (t.overlay != Tile.OverlayType.None); }, MapOrdinalDirections.West | MapOrdinalDirections.North, null, null, false);
            }
            return AdjTileTest._overlayNorthWest;
        }
    }  
    
    /// <summary>
    /// OR of the West and South flags, so both (row, col - 1) and (row + 1, col) need an overlay.
    /// </summary>
    public static AdjTileTest OverlaySouthWest
    {
        get
        {
            if (AdjTileTest._overlaySouthWest == null)
            {
                AdjTileTest._overlaySouthWest = new AdjTileTest((Tile t) => { return (t.overlay != Tile.OverlayType.None); }, MapOrdinalDirections.West | MapOrdinalDirections.South, null, null, false);
            }
            return AdjTileTest._overlaySouthWest;
        }
    }

    /// <summary>
    /// Builds a CompositeTileGridTest from four members on first read: copies of
    /// WallOrOverlayNorth, WallOrOverlayEast and WallOrOverlayWest, plus
    /// OverlayTypeTest.BotWallTest, each given one conditional row or column value. How the four
    /// results combine is decided by CompositeTileGridTest.
    /// </summary>
    public static CompositeTileGridTest AgainstWall
    {
        get
        {
            if (AdjTileTest._againstWall == null)
            {
                AdjTileTest._againstWall = new CompositeTileGridTest();
                // The list gets copies rather than the shared instances, so setting conditionalRow
                // or conditionalCol here does not change WallOrOverlayNorth, East or West for
                // their other users.
                AdjTileTest._againstWall.tests.Add(new AdjTileTest(AdjTileTest.WallOrOverlayNorth) { conditionalRow = 0 });
                AdjTileTest._againstWall.tests.Add(new AdjTileTest(AdjTileTest.WallOrOverlayEast) { conditionalCol = -1 });
                AdjTileTest._againstWall.tests.Add(new AdjTileTest(AdjTileTest.WallOrOverlayWest) { conditionalCol = 0 });
                // This member is copied through OverlayTypeTest's own constructor, not this
                // class's, and receives conditionalRow = -1.
                AdjTileTest._againstWall.tests.Add(new OverlayTypeTest(OverlayTypeTest.BotWallTest) { conditionalRow = -1 });
            }
            return AdjTileTest._againstWall;
        }
    }

    /// <summary>
    /// Passes when the obstacle flag is false on every tile walked, two tiles per ray.
    /// </summary>
    public static AdjTileTest NoObstacleSurround2
    {
        get
        {
            if (AdjTileTest._noObstacleSurround2 == null)
            {
                AdjTileTest._noObstacleSurround2 = new AdjTileTest((Tile t) => { return (t.obstacle==false); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(2), null, false);
            }
            return AdjTileTest._noObstacleSurround2;
        }
    }     
    /// <summary>
    /// No-obstacle check, three tiles per ray.
    /// </summary>
    public static AdjTileTest NoObstacleSurround3
    {
        get
        {
            if (AdjTileTest._noObstacleSurround3 == null)
            {
                AdjTileTest._noObstacleSurround3 = new AdjTileTest((Tile t) => { return (t.obstacle==false); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(3), null, false);
            }
            return AdjTileTest._noObstacleSurround3;
        }
    } 
    /// <summary>
    /// No-obstacle check on the immediate neighbour along each flagged ray.
    /// </summary>
    public static AdjTileTest NoObstacleSurround
    {
        get
        {
            if (AdjTileTest._noObstacleSurround == null)
            {
                AdjTileTest._noObstacleSurround = new AdjTileTest((Tile t) => { return (t.obstacle==false); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(1), null, false);
            }
            return AdjTileTest._noObstacleSurround;
        }
    }
    /// <summary>
    /// No-obstacle check on the single tile at row + 1.
    /// </summary>
    public static AdjTileTest NoObstacleSouth
    {
        get
        {
            if (AdjTileTest._noObstacleSouth == null)
            {
                AdjTileTest._noObstacleSouth = new AdjTileTest((Tile t) => { return (t.obstacle==false); }, MapOrdinalDirections.South, null, null, false);
            }
            return AdjTileTest._noObstacleSouth;
        }
    }

    /// <summary>
    /// Checks row + 1 and row + 2. A cell on the second-to-last row fails because row + 2 is
    /// off-grid.
    /// </summary>
    public static AdjTileTest NoObstacleSouth2
    {
        get
        {
            if (AdjTileTest._noObstacleSouth2 == null)
            {
                AdjTileTest._noObstacleSouth2 = new AdjTileTest((Tile t) => { return (t.obstacle==false); }, MapOrdinalDirections.South, new OrdinalMagnitude(2), null, false);
            }
            return AdjTileTest._noObstacleSouth2;
        }
    }

    /// <summary>
    /// Checks rows row + 1 through row + 3 below the cell.
    /// </summary>
    public static AdjTileTest NoObstacleSouth3
    {
        get
        {
            if (AdjTileTest._noObstacleSouth3 == null)
            {
                AdjTileTest._noObstacleSouth3 = new AdjTileTest((Tile t) => { return (t.obstacle==false); }, MapOrdinalDirections.South, new OrdinalMagnitude(3), null, false);
            }
            return AdjTileTest._noObstacleSouth3;
        }
    }

    /// <summary>
    /// Passes when the tile at row + 1 has any connection type other than None.
    /// </summary>
    public static AdjTileTest ConnectionSouth
    {
        get
        {
            if (AdjTileTest._connectionSouth == null)
            {
                AdjTileTest._connectionSouth = new AdjTileTest((Tile t) => { return (t.connection != Tile.ConnectionType.None); }, MapOrdinalDirections.South, null, null, false);
            }
            return AdjTileTest._connectionSouth;
        }
    }
    /// <summary>
    /// Inverse of ConnectionSouth. On the last row both fail, since the tile below is off-grid.
    /// </summary>
    public static AdjTileTest NoConnectionSouth
    {
        get
        {
            if (AdjTileTest._noConnectionSouth == null)
            {
                AdjTileTest._noConnectionSouth = new AdjTileTest((Tile t) => { return (t.connection==Tile.ConnectionType.None); }, MapOrdinalDirections.South, null, null, false);
            }
            return AdjTileTest._noConnectionSouth;
        }
    }
    /// <summary>
    /// Connection check on the tile at row - 1.
    /// </summary>
    public static AdjTileTest ConnectionNorth
    {
        get
        {
            if (AdjTileTest._connectionNorth == null)
            {
                AdjTileTest._connectionNorth = new AdjTileTest((Tile t) => { return (t.connection != Tile.ConnectionType.None); }, MapOrdinalDirections.North, null, null, false);
            }
            return AdjTileTest._connectionNorth;
        }
    }
    /// <summary>
    /// Connection check on the tile at col + 1.
    /// </summary>
    public static AdjTileTest ConnectionEast
    {
        get
        {
            if (AdjTileTest._connectionEast == null)
            {
                AdjTileTest._connectionEast = new AdjTileTest((Tile t) => { return (t.connection != Tile.ConnectionType.None); }, MapOrdinalDirections.East, null, null, false);
            }
            return AdjTileTest._connectionEast;
        }
    }    
    
    /// <summary>
    /// Connection check on the tile at col - 1.
    /// </summary>
    public static AdjTileTest ConnectionWest
    {
        get
        {
            if (AdjTileTest._connectionWest == null)
            {
                AdjTileTest._connectionWest = new AdjTileTest((Tile t) => { return (t.connection != Tile.ConnectionType.None); }, MapOrdinalDirections.West, null, null, false);
            }
            return AdjTileTest._connectionWest;
        }
    }

    /// <summary>
    /// Every immediate neighbour along the flagged rays must have no connection.
    /// </summary>
    public static AdjTileTest NoConnectionSurround
    {
        get
        {
            if (AdjTileTest._noConnectionSurround == null)
            {
                AdjTileTest._noConnectionSurround = new AdjTileTest((Tile t) => { return (t.connection == Tile.ConnectionType.None); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(1), null, false);
            }
            return AdjTileTest._noConnectionSurround;
        }
    }

    /// <summary>
    /// No-connection check, two tiles per ray.
    /// </summary>
    public static AdjTileTest NoConnectionSurround2
    {
        get
        {
            if (AdjTileTest._noConnectionSurround2 == null)
            {
                AdjTileTest._noConnectionSurround2 = new AdjTileTest((Tile t) => { return (t.connection==Tile.ConnectionType.None); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(2), null, false);
            }
            return AdjTileTest._noConnectionSurround2;
        }
    }


    /// <summary>
    /// Compares the path field with Tile.FloorType.None, one tile along each flagged ray.
    /// </summary>
    public static AdjTileTest NoPathSurround
    {
        get
        {
            if (AdjTileTest._noPathSurround == null)
            {
                AdjTileTest._noPathSurround = new AdjTileTest((Tile t) => { return (t.path == Tile.FloorType.None); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(1), null, false);
            }
            return AdjTileTest._noPathSurround;
        }
    }

    /// <summary>
    /// Passes when the tile at row - 1 has any overlay other than None.
    /// </summary>
    public static AdjTileTest OverlayNorth
    {
        get
        {
            if (AdjTileTest._overlayNorth == null)
            {
                AdjTileTest._overlayNorth = new AdjTileTest((Tile t) => { return (t.overlay != Tile.OverlayType.None); }, MapOrdinalDirections.North, null, null, false);
            }
            return AdjTileTest._overlayNorth;
        }
    }

    /// <summary>
    /// Unlike OverlayNorth, this matches only the BottomWall overlay at row - 1; any other overlay,
    /// including None, fails.
    /// </summary>
    public static AdjTileTest BotWallOverlayNorth
    {
        get
        {
            if (AdjTileTest._botWallOverlayNorth == null)
            {
                AdjTileTest._botWallOverlayNorth = new AdjTileTest((Tile t) => { return t.overlay==Tile.OverlayType.BottomWall; }, MapOrdinalDirections.North, null, null, false);
            }
            return AdjTileTest._botWallOverlayNorth;
        }
    }
    /// <summary>
    /// Matches only the BottomRightWall overlay on the tile at row - 1.
    /// </summary>
    public static AdjTileTest BotRightWallOverlayNorth
    {
        get
        {
            if (AdjTileTest._botRightWallOverlayNorth == null)
            {
                AdjTileTest._botRightWallOverlayNorth = new AdjTileTest((Tile t) => { return t.overlay==Tile.OverlayType.BottomRightWall; }, MapOrdinalDirections.North, null, null, false);
            }
            return AdjTileTest._botRightWallOverlayNorth;
        }
    }

    /// <summary>
    /// Matches only the BottomRightCorner overlay on the tile at row - 1.
    /// </summary>
    public static AdjTileTest BotRightCornerOverlayNorth
    {
        get
        {
            if (AdjTileTest._botRightCornerOverlayNorth == null)
            {
                AdjTileTest._botRightCornerOverlayNorth = new AdjTileTest((Tile t) => { return t.overlay==Tile.OverlayType.BottomRightCorner; }, MapOrdinalDirections.North, null, null, false);
            }
            return AdjTileTest._botRightCornerOverlayNorth;
        }
    }

    /// <summary>
    /// Matches only the BottomLeftCorner overlay on the tile at row - 1.
    /// </summary>
    public static AdjTileTest BotLeftCornerOverlayNorth
    {
        get
        {
            if (AdjTileTest._botLeftCornerOverlayNorth == null)
            {
                AdjTileTest._botLeftCornerOverlayNorth = new AdjTileTest((Tile t) => { return t.overlay==Tile.OverlayType.BottomLeftCorner; }, MapOrdinalDirections.North, null, null, false);
            }
            return AdjTileTest._botLeftCornerOverlayNorth;
        }
    }

    /// <summary>
    /// Because only the North flag is set, this checks just the tile at row - 1 and passes when its
    /// overlay is anything but Complete. At row 0 it fails because that tile is off-grid.
    /// </summary>
    public static AdjTileTest NotOverlayComplete
    {
        get
        {
            if (AdjTileTest._notOverlayComplete == null)
            {
                AdjTileTest._notOverlayComplete = new AdjTileTest((Tile t) => { return t.overlay!=Tile.OverlayType.Complete; }, MapOrdinalDirections.North, null, null, false);
            }
            return AdjTileTest._notOverlayComplete;
        }
    }

    /// <summary>
    /// Looks at the layer keyed "OverlayDoodad" with magnitude 2, whereas NoFloorDoodadSurround
    /// uses the floor layer and magnitude 1.
    /// </summary>
    public static AdjTileTest NoOverlayDoodadSurround
    {
        get
        {
            if (AdjTileTest._noOverlayDoodadSurround == null)
            {
                AdjTileTest._noOverlayDoodadSurround = new AdjTileTest((Tile t) => { return (!t.layers["OverlayDoodad"].hasDoodad); }, MapOrdinalDirections.Everything, new OrdinalMagnitude(2), null, false);
            }
            return AdjTileTest._noOverlayDoodadSurround;
        }
    }
    /// <summary>
    /// Walks each flagged direction in the fixed order south, north, west, east, south-west,
    /// south-east, north-west, north-east. It returns at the first tile that is off-grid or fails
    /// testFunc. Getting past every walk yields true, which also happens when no flags are set or
    /// every magnitude is 0.
    /// </summary>
    public override bool InternalTest(TileGrid tileGrid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        // Rows grow southward in this grid walk: south uses row + i and north uses row - i, while
        // east uses col + i and west uses col - i.
        if (this.testDirs.HasFlag(MapOrdinalDirections.South))
        {
            // i starts after the skipped tiles and runs for ordMag.south steps. An offset of 0
            // with magnitude 2 visits row + 1 and row + 2; an offset of 1 with magnitude 1 visits
            // only row + 2.
            for (int i = 1+this.ordOffset.south; i < 1+this.ordOffset.south+this.ordMag.south; i++)
            {
                // Validity is checked before indexing, so tileGrid is never read at an off-grid
                // position.
                if (!tileGrid.IsValidTile(row + i, col))
                {
                    // Returning here ends the whole test. With trueForInvalidTiles set and all
                    // directions flagged, a cell on the bottom row returns true before the north,
                    // west, east and diagonal walks run.
                    if(this.trueForInvalidTiles) { return true; }
                    return false;
                }
                // A single failing tile fails the test; passing tiles are not counted.
                if (!this.testFunc(tileGrid[row + i, col]))
                {
                    return false;
                }
            }
        }
        // Mirrors the south walk upward. At row 0 the first north tile, row - 1, is already
        // off-grid.
        if (this.testDirs.HasFlag(MapOrdinalDirections.North))
        {
            for (int i = 1 + this.ordOffset.north; i < 1 + this.ordOffset.north + this.ordMag.north; i++)
            {
                if (!tileGrid.IsValidTile(row - i, col))
                {
                    if (this.trueForInvalidTiles) { return true; }
                    return false;
                }
                if (!this.testFunc(tileGrid[row - i, col]))
                {
                    return false;
                }
            }
        }
        // West walk: steps decrease the column, so column 0 has no valid west neighbour.
        if (this.testDirs.HasFlag(MapOrdinalDirections.West))
        {
            for (int i = 1 + this.ordOffset.west; i < 1 + this.ordOffset.west + this.ordMag.west; i++)
            {
                if (!tileGrid.IsValidTile(row, col - i))
                {
                    if (this.trueForInvalidTiles) { return true; }
                    return false;
                }
                if (!this.testFunc(tileGrid[row, col - i]))
                {
                    return false;
                }
            }
        }
        // East walk: steps increase the column, so the last column has no valid east neighbour.
        if (this.testDirs.HasFlag(MapOrdinalDirections.East))
        {
            for (int i = 1+this.ordOffset.east; i < 1 + this.ordOffset.east + this.ordMag.east; i++)
            {
                if (!tileGrid.IsValidTile(row, col + i))
                {
                    if(this.trueForInvalidTiles) { return true; }
                    return false;
                }
                if (!this.testFunc(tileGrid[row, col + i]))
                {
                    return false;
                }
            }
        }

        // Diagonals move the same i along both axes. South-west with magnitude 2 visits (row + 1,
        // col - 1) and (row + 2, col - 2) and nothing between them, and the walk counts as
        // off-grid as soon as either coordinate leaves the grid.
        if (this.testDirs.HasFlag(MapOrdinalDirections.SouthWest))
        {
            for (int i = 1 + this.ordOffset.southWest; i < 1 + this.ordOffset.southWest + this.ordMag.southWest; i++)
            {
                if (!tileGrid.IsValidTile(row + i, col - i))
                {
                    if (this.trueForInvalidTiles) { return true; }
                    return false;
                }
                if (!this.testFunc(tileGrid[row + i, col - i]))
                {
                    return false;
                }
            }
        }
        // South-east diagonal: both row and column increase by i.
        if (this.testDirs.HasFlag(MapOrdinalDirections.SouthEast))
        {
            for (int i = 1 + this.ordOffset.southEast; i < 1 + this.ordOffset.southEast + this.ordMag.southEast; i++)
            {
                if (!tileGrid.IsValidTile(row + i, col + i))
                {
                    if (this.trueForInvalidTiles) { return true; }
                    return false;
                }
                if (!this.testFunc(tileGrid[row + i, col + i]))
                {
                    return false;
                }
            }
        }
        // North-west diagonal: both row and column decrease by i.
        if (this.testDirs.HasFlag(MapOrdinalDirections.NorthWest))
        {
            for (int i = 1 + this.ordOffset.northWest; i < 1 + this.ordOffset.northWest + this.ordMag.northWest; i++)
            {
                if (!tileGrid.IsValidTile(row - i, col - i))
                {
                    if (this.trueForInvalidTiles) { return true; }
                    return false;
                }
                if (!this.testFunc(tileGrid[row - i, col - i]))
                {
                    return false;
                }
            }
        }
        // North-east diagonal: the row decreases and the column increases by i.
        if (this.testDirs.HasFlag(MapOrdinalDirections.NorthEast))
        {
            for (int i = 1 + this.ordOffset.northEast; i < 1 + this.ordOffset.northEast + this.ordMag.northEast; i++)
            {
                if (!tileGrid.IsValidTile(row - i, col + i))
                {
                    if (this.trueForInvalidTiles) { return true; }
                    return false;
                }
                if (!this.testFunc(tileGrid[row - i, col + i]))
                {
                    return false;
                }
            }
        }
        // Reached only when every flagged walk finished without meeting an off-grid tile or a
        // failing tile.
        return true;
    }
}
