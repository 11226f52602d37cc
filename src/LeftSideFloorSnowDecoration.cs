/*
 * Adds one test to the side floor snow base: the west neighbour must be wall or carry an overlay,
 * but not a TopLeftWall or TopRightWall overlay.
 */
using UnityEngine;

public class LeftSideFloorSnowDecoration : SideFloorSnowDecorationBase
{
	public LeftSideFloorSnowDecoration() : base()
	{
		this.placementTests.Add(new AdjTileTest(t => (t.terrain == Tile.TerrainType.Wall || t.overlay != Tile.OverlayType.None)
			&& t.overlay != Tile.OverlayType.TopLeftWall && t.overlay != Tile.OverlayType.TopRightWall, MapOrdinalDirections.West));
	}
}
