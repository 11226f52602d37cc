/*
 * Checks whether a tile has a doodad, either on the tile as a whole or on each of several named
 * layers, against an expected true or false. Cached static instances cover the common cases:
 * whole-tile present or absent, absence on particular named layers, and presence on the floor
 * doodad layer. The constructor accepts either an array of layer names or a single name, and the
 * single name is stored as a one-element array.
 */
using UnityEngine;

public class HasDoodadTest : TileGridTest
{
    /// <summary>
    /// Lazily filled caches behind the static properties; each instance is shared by every caller
    /// that reads its property.
    /// </summary>
    internal static HasDoodadTest _hasDoodadSetTest;
    internal static HasDoodadTest _noDoodadSetTest;
    internal static HasDoodadTest _noFloorSetTest;
    internal static HasDoodadTest _floorDoodadSetTest;
    internal static HasDoodadTest _noFloorDoodadSetTest;
    internal static HasDoodadTest _noFloorDoodad2SetTest;
    internal static HasDoodadTest _noFloorDoodad3SetTest;
    internal static HasDoodadTest _noOverlayDoodadSetTest;
    internal static HasDoodadTest _noWallDoodadSetTest;
    internal static HasDoodadTest _noWallDoodad2SetTest;
    internal static HasDoodadTest _noWallDoodad3SetTest;
    internal static HasDoodadTest _noWallDoodad4SetTest;

    private bool hasDoodad;
    /// <summary>
    /// null or empty means the whole-tile hasDoodad flag is compared instead of any layer.
    /// </summary>
    public string[] tileLayerNames;

    public HasDoodadTest(bool hasDoodad = true, string[] tileLayerNames = null, string tileLayerName = "")
    {
        this.hasDoodad = hasDoodad;
        this.tileLayerNames = tileLayerNames;
        // The single name is used only when no array is given and it is not empty; it goes through
        // the tileLayerName setter, which wraps it in a new array.
        if (tileLayerNames == null  && tileLayerName != string.Empty)
        {
            this.tileLayerName = tileLayerName;
        }
    }

    /// <summary>
    /// Copies only the expected flag and the names array reference; the array is shared, and
    /// inherited fields such as inverse or conditions keep their defaults.
    /// </summary>
    public HasDoodadTest(HasDoodadTest hasDoodadTest)
    {
        this.hasDoodad = hasDoodadTest.hasDoodad;
        this.tileLayerNames = hasDoodadTest.tileLayerNames;
    }

    /// <summary>
    /// No layer names, so this compares the tile-level hasDoodad flag.
    /// </summary>
    public static HasDoodadTest HasDoodadSetTest
    {
        get
        {
            if (_hasDoodadSetTest == null)
            {
                _hasDoodadSetTest = new HasDoodadTest(true);
            }
            return _hasDoodadSetTest;
        }
    }

    public static HasDoodadTest NoDoodadSetTest
    {
        get
        {
            if (_noDoodadSetTest == null)
            {
                _noDoodadSetTest = new HasDoodadTest(false);
            }
            return _noDoodadSetTest;
        }
    }

    /// <summary>
    /// Passes only when the named layer reports no doodad.
    /// </summary>
    public static HasDoodadTest NoFloorSetTest
    {
        get
        {
            if (_noFloorSetTest == null)
            {
                _noFloorSetTest = new HasDoodadTest(false, null, "Floor");
            }
            return _noFloorSetTest;
        }
    }

    /// <summary>
    /// The only cached layer test that expects a doodad to be present.
    /// </summary>
    public static HasDoodadTest FloorDoodadSetTest
    {
        get
        {
            if (_floorDoodadSetTest == null)
            {
                _floorDoodadSetTest = new HasDoodadTest(true, null, "FloorDoodad");
            }
            return _floorDoodadSetTest;
        }
    }

    public static HasDoodadTest NoFloorDoodadSetTest
    {
        get
        {
            if (_noFloorDoodadSetTest == null)
            {
                _noFloorDoodadSetTest = new HasDoodadTest(false, null, "FloorDoodad");
            }
            return _noFloorDoodadSetTest;
        }
    }
    public static HasDoodadTest NoFloorDoodad2SetTest
    {
        get
        {
            if (_noFloorDoodad2SetTest == null)
            {
                _noFloorDoodad2SetTest = new HasDoodadTest(false, null, "FloorDoodad2");
            }
            return _noFloorDoodad2SetTest;
        }
    }
    public static HasDoodadTest NoFloorDoodad3SetTest
    {
        get
        {
            if (_noFloorDoodad3SetTest == null)
            {
                _noFloorDoodad3SetTest = new HasDoodadTest(false, null, "FloorDoodad3");
            }
            return _noFloorDoodad3SetTest;
        }
    }
    public static HasDoodadTest NoOverlayDoodadSetTest
    {
        get
        {
            if (_noOverlayDoodadSetTest == null)
            {
                _noOverlayDoodadSetTest = new HasDoodadTest(false, null, "OverlayDoodad");
            }
            return _noOverlayDoodadSetTest;
        }
    }
    public static HasDoodadTest NoWallDoodadSetTest
    {
        get
        {
            if (_noWallDoodadSetTest == null)
            {
                _noWallDoodadSetTest = new HasDoodadTest(false, null, "WallDoodad");
            }
            return _noWallDoodadSetTest;
        }
    }
    public static HasDoodadTest NoWallDoodad2SetTest
    {
        get
        {
            if (_noWallDoodad2SetTest == null)
            {
                _noWallDoodad2SetTest = new HasDoodadTest(false, null, "WallDoodad2");
            }
            return _noWallDoodad2SetTest;
        }
    }
    public static HasDoodadTest NoWallDoodad3SetTest
    {
        get
        {
            if (_noWallDoodad3SetTest == null)
            {
                _noWallDoodad3SetTest = new HasDoodadTest(false, null, "WallDoodad3");
            }
            return _noWallDoodad3SetTest;
        }
    }
    public static HasDoodadTest NoWallDoodad4SetTest
    {
        get
        {
            if (_noWallDoodad4SetTest == null)
            {
                _noWallDoodad4SetTest = new HasDoodadTest(false, null, "WallDoodad4");
            }
            return _noWallDoodad4SetTest;
        }
    }

    /// <summary>
    /// The getter reads tileLayerNames.Length directly, so it needs a non-null array; it returns
    /// the first name, or an empty string for an empty array. Setting replaces any existing names.
    /// </summary>
    public string tileLayerName
    {
        get
        {
            if (tileLayerNames.Length > 0)
            {
                return tileLayerNames[0];
            }

            return string.Empty;
        }
        set
        {
            tileLayerNames = new string[] { value };
        }
    }

    /// <summary>
    /// An off-grid position fails regardless of the expected flag, so absence tests do not pass
    /// outside the grid.
    /// </summary>
    public override bool InternalTest(TileGrid tileGrid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        if (!tileGrid.IsValidTile(row, col))
        {
            return false;
        }

        // When names are given but the tile has no layers collection, the check falls back to the
        // tile-level flag.
        if (tileLayerNames != null && tileLayerNames.Length > 0 && tileGrid[row, col].layers != null)
        {
            // Every named layer must match the expected flag and the first mismatch fails, e.g.
            // names {"WallDoodad", "WallDoodad2"} with hasDoodad false fails if WallDoodad2 has a
            // doodad.
            for (int i = 0; i < tileLayerNames.Length; i++)
            {
                if (tileGrid[row, col].layers[tileLayerNames[i]].hasDoodad != hasDoodad)
                {
                    return false;
                }
            }
            return true;
        }
        return tileGrid[row, col].hasDoodad == hasDoodad;
    }
}
