/*
 * Contract for a named-group object with a fixed row and column size that applies itself onto a
 * TileGrid at a position, with offsets and a diagonal direction defaulting to SouthEast.
 */
using Chaos.ArrayExtensions;

public interface IGridDecorator
{
    string GroupName { get; set; }
    int RowCount { get; }
    int ColCount { get; }

    void Apply
    (
        TileGrid tileGrid, int row = 0, int col = 0, int rowOffset = 0, int colOffset = 0,
        MapOrdinalDirections direction = MapOrdinalDirections.SouthEast,
        int prefabRowOffset = 0, int prefabColOffset = 0
    );
}
