/*
 * A grid test that passes when the tile at a cell has a given pitOverrideType and fails for cells
 * off the grid. Two shared instances, built on first access, cover the usual checks. Both compare
 * against FloorType.None, and HasPitOverride has inverse set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Chaos;

public class PitOverrideTest : TileGridTest
{
    /// <summary>
    /// Backing fields for the lazily built shared instances; they stay null until their property is
    /// first read.
    /// </summary>
    internal static PitOverrideTest _hasPitOverride;
    internal static PitOverrideTest _noPitOverride;

    Tile.FloorType pitOverrideType;

    public PitOverrideTest(Tile.FloorType pitOverrideType)
    {
        this.pitOverrideType = pitOverrideType;
    }
    public PitOverrideTest(PitOverrideTest pitOverrideTest)
    {
        pitOverrideType = pitOverrideTest.pitOverrideType;
    }

    /// <summary>
    /// Built as the None-matching test with inverse set, so its result is the flipped reading of
    /// "override is None".
    /// </summary>
    public static PitOverrideTest HasPitOverride
    {
        get
        {
            if (_hasPitOverride == null)
            {
                _hasPitOverride = new PitOverrideTest(Tile.FloorType.None);
                _hasPitOverride.inverse = true;
            }
            return _hasPitOverride;
        }
    }
    public static PitOverrideTest NoPitOverride
    {
        get
        {
            if (_noPitOverride == null)
            {
                _noPitOverride = new PitOverrideTest(Tile.FloorType.None);
            }
            return _noPitOverride;
        }
    }

    public override bool InternalTest(TileGrid tileGrid, int row, int col, int rowOffset = 0, int colOffset = 0, int rowCount = 0, int colCount = 0)
    {
        bool srb = false;
        // An off-grid cell returns false before the tile indexer is reached.
        if (tileGrid.IsValidTile(row, col) && tileGrid[row, col].pitOverrideType == pitOverrideType)
        {
            srb = true;
        }
        return srb;
    }

    public override string ToString()
    {
        return $"PitOverrideTest: {pitOverrideType}";
    }
}
