/*
 * Applies small fixed patterns to a tile grid one tile at a time and groups those patterns by
 * name. GridDecoGroupManager requires every pattern in a named group to share one row-by-column
 * size, indexes groups by that size and tracks the smallest and largest sizes. GridDecorator<T>
 * turns a tile position, offsets and a direction into one pattern cell, and each subclass writes
 * that cell to the tile as a doodad flag, obstacle flag, terrain type or tile set ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Rewired;
using Chaos;
using Chaos.EnumExtensions;
using UnityEngine.UI;

public class GridDecoGroupManager {
	/// <summary>
	/// Maps a group name to its decorators; every member of one list has the same RowCount and
	/// ColCount.
	/// </summary>
	public Dictionary<string,List<IGridDecorator>> groups;
    public GridDimensions dimensions;
    public IntVec2[] availableDimensions;
    /// <summary>
    /// Keyed by (rows, cols), with x as rows and y as columns; the values are the same list objects
    /// held in groups, so members added to a group later also appear here.
    /// </summary>
    public Dictionary<IntVec2,List<List<IGridDecorator>>> dimensionToGridGroups;

    public GridDecoGroupManager () {
        dimensions = new GridDimensions( 0, 0, 0, 0 );
        groups = new Dictionary<string,List<IGridDecorator>>();
        availableDimensions = new IntVec2[0];
        dimensionToGridGroups = new Dictionary<IntVec2,List<List<IGridDecorator>>>();
    }

    /// <summary>
    /// Only the name entry is dropped. The group's list stays in dimensionToGridGroups, and
    /// availableDimensions and dimensions keep their values until the next Add recomputes them from
    /// every registered size.
    /// </summary>
    public void Remove ( string decoGroupName ) {
        if ( !groups.ContainsKey( decoGroupName ) ) {
            return;
        }

        groups.Remove( decoGroupName );
    }

    public void Add ( string decoGroupName, IGridDecorator newGridDeco ) {
        if ( newGridDeco == null ) {
            return;
        }

        if ( !groups.ContainsKey( decoGroupName ) ) {
			groups[decoGroupName] = new List<IGridDecorator>();
		}

        List<IGridDecorator> group = groups[decoGroupName];
        // The first member fixes the group's size. A mismatch throws before GroupName is set or
        // the decorator is added, so the group is left unchanged.
        if ( group.Count > 0 ) {
            if ( group[0].RowCount != newGridDeco.RowCount ||
                 group[0].ColCount != newGridDeco.ColCount ) {
                throw new ArgumentException(
                    "Provided GridDecorator for group \"" + decoGroupName +
                    "\" does not have matching dimensions compared to already existing GridDecorators " +
                    group[0].RowCount + "x" + group[0].ColCount + " vs " +
                    newGridDeco.RowCount + "x" + newGridDeco.ColCount );
            }
        }

        // Overwrites any earlier name, so a decorator added to two groups keeps only the last one;
        // the shared FloorDoodad2x2 instance is renamed for all its users.
        newGridDeco.GroupName = decoGroupName;
        group.Add( newGridDeco );

        // Only the first member registers the group's list under its size; later members reach
        // dimensionToGridGroups through that same list.
        if ( group.Count == 1 ) {
            IntVec2 dimension = new IntVec2( newGridDeco.RowCount, newGridDeco.ColCount );
            if ( !dimensionToGridGroups.ContainsKey( dimension ) ) {
                dimensionToGridGroups[dimension] = new List<List<IGridDecorator>>();
            }

            dimensionToGridGroups[dimension].Add( group );
        }

        availableDimensions = dimensionToGridGroups.Keys.ToArray();

        // Zero doubles as the unset marker, so the first size seen sets every bound. For sizes
        // (2,2) then (3,1), this gives minRows 2, maxRows 3, minCols 1 and maxCols 2.
        int minRows = 0;
        int maxRows = 0;
        int minCols = 0; 
        int maxCols = 0;

        for ( int i = 0; i < availableDimensions.Length; i++ ) {
            if ( minRows == 0 || minRows > availableDimensions[i].x ) {
                minRows = availableDimensions[i].x;
            }

            if ( maxRows == 0 || maxRows < availableDimensions[i].x ) {
                maxRows = availableDimensions[i].x;
            }

            if ( minCols == 0 || minCols > availableDimensions[i].y ) {
                minCols = availableDimensions[i].y;
            }

            if ( maxCols == 0 || maxCols < availableDimensions[i].y ) {
                maxCols = availableDimensions[i].y;
            }
        }

        dimensions.MinRows = minRows;
        dimensions.MaxRows = maxRows;
        dimensions.MinCols = minCols;
        dimensions.MaxCols = maxCols;
    }
}

/// <summary>
/// Base class for pattern decorators. It holds a Grid&lt;T&gt; and maps one tile to one pattern
/// cell per Apply call, and subclasses decide what the cell value does to the tile.
/// </summary>
public abstract class GridDecorator<T> : IGridDecorator {
    internal Grid<T> grid;
    protected string _groupName = string.Empty;

    public GridDecorator ( T[,] newMatrix ) {
        grid = new Grid<T>( newMatrix );
    }

    public GridDecorator ( Grid<T> newGrid ) {
        grid = newGrid;
    }

    public string GroupName {
        get { return _groupName; }
        set { _groupName = value; }
    }
    public int RowCount { get { return grid == null ? 0 : grid.RowCount; } }
    public int ColCount { get { return grid == null ? 0 : grid.ColCount; } }

    /// <summary>
    /// Changes at most one tile: the tile at (row + prefabRowOffset, col + prefabColOffset)
    /// receives the pattern cell picked by rowOffset, colOffset and direction.
    /// </summary>
    public void Apply ( TileGrid tileGrid, int row = 0, int col = 0,
        int rowOffset = 0, int colOffset = 0,
        MapOrdinalDirections direction = MapOrdinalDirections.SouthEast,
        int prefabRowOffset = 0, int prefabColOffset = 0 ) {
        row += prefabRowOffset;
        col += prefabColOffset;

        // Returns without change when there is no tile grid, when the shifted position is outside
        // it, or when that cell holds no tile.
        if ( tileGrid == null || !tileGrid.InBounds( row, col ) ||
            tileGrid[row, col] == null ) {
            return;
        }

        int rowInitial = 0;
        int colInitial = 0;
        // The direction's offset supplies the step sign for rows (x) and columns (y), which
        // multiplies the offsets below.
        Vector2 dirOffset = Globals.GetDirectionalOffset( direction );
        int rowDir = (int)dirOffset.x;
        int colDir = (int)dirOffset.y;

        // Westward directions start from the last pattern column so that columns are read
        // backwards; northward directions do the same for rows.
        if ( direction.HasFlag( MapOrdinalDirections.West ) ||
             direction.HasFlag( MapOrdinalDirections.NorthWest ) ||
             direction.HasFlag( MapOrdinalDirections.SouthWest ) ) {
            colInitial = grid.ColCount - 1;
        }
        if ( direction.HasFlag( MapOrdinalDirections.North ) ||
             direction.HasFlag( MapOrdinalDirections.NorthWest ) ||
             direction.HasFlag( MapOrdinalDirections.NorthEast ) ) {
            rowInitial = grid.RowCount - 1;
        }

        // For example, a 2x3 pattern, a westward direction, colOffset 1 and a colDir of -1 give
        // tileCol = 2 + 1 * -1 = 1.
        int tileRow = rowInitial + rowOffset * rowDir;
        int tileCol = colInitial + colOffset * colDir;

        // Offsets that step past the pattern's edge leave the tile untouched.
        if ( !grid.InBounds( tileRow, tileCol ) ) {
            return;
        }

        ApplyTileChanges(
            tileGrid[row, col], tileRow, tileCol );
    }

    public abstract void ApplyTileChanges ( Tile tile, int decoRow, int decoCol );
}

/// <summary>
/// Sets hasDoodad on one tile layer, named either once for the whole pattern or separately per
/// cell.
/// </summary>
public class HasDoodadGridDecorator : GridDecorator<bool> {
    internal static HasDoodadGridDecorator _floorDoodad2x2 = null;
    internal string[,] tileLayerNames;
    internal string tileLayerName = string.Empty;
    /// <summary>
    /// Forces every cell to true, and takes priority over setAllNoDoodad when both are set.
    /// </summary>
    private bool setAllHasDoodad = false;
    private bool setAllNoDoodad = false;

    public HasDoodadGridDecorator ( bool[,] hasDoodadMatrix,
        string tileLayerName = "", string[,] tileLayerNames = null,
        bool setAllHasDoodad = false,
        bool setAllNoDoodad = false ) :
        base( hasDoodadMatrix ) {
        this.tileLayerName = tileLayerName;
        this.tileLayerNames = tileLayerNames;
        this.setAllHasDoodad = setAllHasDoodad;
        this.setAllNoDoodad = setAllNoDoodad;
    }
    /// <summary>
    /// Leaves tileLayerNames null and both force flags false, so this form needs a non-empty
    /// tileLayerName.
    /// </summary>
    public HasDoodadGridDecorator ( string tileLayerName, Grid<bool> hasDoodadGrid ) :
        base( hasDoodadGrid ) {
        this.tileLayerName = tileLayerName;
    }

    /// <summary>
    /// A lazily built 2x2 all-true pattern on the "FloorDoodad" layer; every caller gets the same
    /// instance.
    /// </summary>
    public static HasDoodadGridDecorator FloorDoodad2x2 {
        get {
            if ( _floorDoodad2x2 == null ) {
                _floorDoodad2x2 = new HasDoodadGridDecorator(
                    new bool[,] { { true, true }, { true, true } },
                    "FloorDoodad" );
            }

            return _floorDoodad2x2;
        }
    }

    public override void ApplyTileChanges ( Tile tile, int decoRow, int decoCol ) {
        bool setHasDoodad = false;
        if ( setAllHasDoodad ) {
            setHasDoodad = true;
        } else if ( setAllNoDoodad ) {
            setHasDoodad = false;
        } else {
            setHasDoodad = grid[decoRow, decoCol];
        }

        // A non-empty tileLayerName applies to every cell, and a value of "Ignore" skips the whole
        // pattern. Otherwise the cell's own name is used, and a cell named "Ignore" is skipped.
        // With an empty tileLayerName, tileLayerNames must be set.
        if ( tileLayerName != string.Empty ) {
            if ( tileLayerName == "Ignore" ) {
                return;
            }

            tile.layers[tileLayerName].hasDoodad = setHasDoodad;
        } else {
            if ( tileLayerNames[decoRow, decoCol] == "Ignore" ) {
                return;
            }

            tile.layers[tileLayerNames[decoRow, decoCol]].hasDoodad = setHasDoodad;
        }
    }
}

public class ObstacleGridDecorator : GridDecorator<bool> {
    public ObstacleGridDecorator ( bool[,] newMatrix ) : base( newMatrix ) { }
    public ObstacleGridDecorator ( Grid<bool> newGrid ) : base( newGrid ) { }

    /// <summary>
    /// Copies the cell straight to tile.obstacle, so false cells clear an existing obstacle just as
    /// true cells set one.
    /// </summary>
    public override void ApplyTileChanges ( Tile tile, int decoRow, int decoCol ) {
        tile.obstacle = grid[decoRow, decoCol];
    }
}

public class TerrainGridDecorator : GridDecorator<Tile.TerrainType> {
    public TerrainGridDecorator ( Tile.TerrainType[,] newMatrix ) :
        base( newMatrix ) { }
    public TerrainGridDecorator ( Grid<Tile.TerrainType> newGrid ) : base( newGrid ) { }

    public override void ApplyTileChanges ( Tile tile, int decoRow, int decoCol ) {
        tile.terrain = grid[decoRow, decoCol];
    }
}

/// <summary>
/// Writes a tile set ID into one tile layer; a cell value of 0 means the tile is left alone.
/// </summary>
public class TileSetIDGridDecorator : GridDecorator<int> {
    public string tileLayerName = string.Empty;
    public string[,] tileLayerNames;
    public string tileSetName = string.Empty;
    public bool markHasDoodad = true;

    public TileSetIDGridDecorator ( int[,] tileSetIDs,
        string[,] tileLayerNames = null, string tileLayerName = "",
        string tileSetName = "", bool markHasDoodad = true ) :
        base( tileSetIDs ) {
        InitLayerData(
            tileLayerNames, tileLayerName,
            tileSetName, markHasDoodad );

    }

    public void InitLayerData ( string[,] tileLayerNames = null,
        string tileLayerName = "", string tileSetName = "", bool markHasDoodad = true ) {
        this.tileLayerNames = tileLayerNames;
        this.tileLayerName = tileLayerName;
        this.tileSetName = tileSetName;
        this.markHasDoodad = markHasDoodad;
    }


    public override void ApplyTileChanges ( Tile tile, int decoRow, int decoCol ) {
        if ( grid[decoRow, decoCol] == 0 ) {
            return;
        }

        // A non-empty tileLayerName wins for every cell. Otherwise the cell's name comes from
        // tileLayerNames, and an empty name skips the tile.
        string targetTileLayer = tileLayerName;
        if ( tileLayerName == string.Empty ) {
            targetTileLayer = tileLayerNames[decoRow, decoCol];
        }

        if ( targetTileLayer == string.Empty ) {
            return;
        }

        tile.layers[targetTileLayer].tileSetID = grid[decoRow, decoCol];

        // Only ever sets hasDoodad to true; when markHasDoodad is false, the layer keeps its
        // existing flag.
        if ( markHasDoodad ) {
            tile.layers[targetTileLayer].hasDoodad = true;
        }

        // An empty tileSetName keeps the layer's current tile set name, so only the ID changes.
        if ( tileSetName != string.Empty ) {
            tile.layers[targetTileLayer].tileSetName = tileSetName;
        }
    }
}

/// <summary>
/// Holds optional settings for building TileSetIDGridDecorator instances; a null field means the
/// template leaves that setting alone.
/// </summary>
public class TileSetIDGridDecoTemplate {
    public string tileLayerName = null;
    public string tileSetName = null;
    public string[,] tileLayerNames = null;
    public bool? markHasDoodad = null;

    public TileSetIDGridDecoTemplate ( string tileLayerName = null,
        string tileSetName = null,
        string[,] tileLayerNames = null, bool? markHasDoodad = null ) {
        this.tileLayerName = tileLayerName;
        this.tileSetName = tileSetName;
        this.tileLayerNames = tileLayerNames;
        this.markHasDoodad = markHasDoodad;
    }

    /// <summary>
    /// Applies three layers, with later ones winning: the decorator's defaults, then the template's
    /// non-null fields, then this call's non-null arguments. For example, with a template
    /// tileSetName of "a", a call passing null yields "a" and a call passing "b" yields "b". A
    /// template's tileLayerNames array is assigned by reference, so every decorator built from it
    /// shares that one array.
    /// </summary>
    public TileSetIDGridDecorator Factory ( int[,] tileSetIDs,
        string tileLayerName = null, string tileSetName = null,
        string[,] tileLayerNames = null, bool? markHasDoodad = null ) {

        TileSetIDGridDecorator output = new TileSetIDGridDecorator( tileSetIDs );

        if ( this.tileLayerName != null ) {
            output.tileLayerName = this.tileLayerName;
        }
        if ( this.tileSetName != null ) {
            output.tileSetName = this.tileSetName;
        }
        if ( this.tileLayerNames != null ) {
            output.tileLayerNames = this.tileLayerNames;
        }
        if ( this.markHasDoodad != null ) {
            output.markHasDoodad = (bool)this.markHasDoodad;
        }

        if ( tileLayerName != null ) {
            output.tileLayerName = tileLayerName;
        }
        if ( tileSetName != null ) {
            output.tileSetName = tileSetName;
        }
        if ( tileLayerNames != null ) {
            output.tileLayerNames = tileLayerNames;
        }
        if ( markHasDoodad != null ) {
            output.markHasDoodad = (bool)markHasDoodad;
        }

        return output;
    }
}
