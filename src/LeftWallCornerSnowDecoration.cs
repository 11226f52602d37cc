/*
 * Extends the wall corner snow base with a test of the east and south-east neighbours for wall or
 * overlay, keyed to row 0 with a GreaterThan comparison. It also adds a Wall-layer auto-tiler.
 */
using UnityEngine;

public class LeftWallCornerSnowDecoration : WallCornerSnowDecorationBase
{
	public LeftWallCornerSnowDecoration() : base()
	{
        this.placementTests.Add(new AdjTileTest(t => t.terrain == Tile.TerrainType.Wall || t.overlay != Tile.OverlayType.None, MapOrdinalDirections.East | MapOrdinalDirections.SouthEast) { conditionalRow = 0, comparisonType = IntComparisonType.GreaterThan });

        this.autoTilers.Add(new AutoTiler(null, null, null, false, false, null, "Wall", false, string.Empty, true));
	}
}
