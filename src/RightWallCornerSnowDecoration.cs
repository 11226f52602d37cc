/*
 * Mirrors the left corner version by testing the west and south-west neighbours for wall or
 * overlay, keyed to row 0 with GreaterThan. It adds no auto-tiler.
 */
using UnityEngine;

public class RightWallCornerSnowDecoration : WallCornerSnowDecorationBase
{
	public RightWallCornerSnowDecoration() : base()
	{
        this.placementTests.Add(new AdjTileTest(t => t.terrain == Tile.TerrainType.Wall || t.overlay != Tile.OverlayType.None, MapOrdinalDirections.West | MapOrdinalDirections.SouthWest) { conditionalRow = 0, comparisonType = IntComparisonType.GreaterThan });
	}
}
