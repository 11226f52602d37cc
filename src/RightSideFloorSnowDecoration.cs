/*
 * Adds a test to the side floor snow base: the east neighbour must be wall or carry an overlay,
 * but not a TopLeftWall or TopRightWall overlay. It also adds a FloorDoodad auto-tiler, which the
 * left-side version lacks.
 */
using UnityEngine;

public class RightSideFloorSnowDecoration : SideFloorSnowDecorationBase
{
	public RightSideFloorSnowDecoration() : base()
	{
        this.placementTests.Add(new AdjTileTest(t => (t.terrain == Tile.TerrainType.Wall || t.overlay != Tile.OverlayType.None)
			&& t.overlay != Tile.OverlayType.TopLeftWall && t.overlay != Tile.OverlayType.TopRightWall, MapOrdinalDirections.East));

        this.autoTilers.Add(new AutoTiler(null, null, null, false, false, null, "FloorDoodad", false, string.Empty, true));
	}
}
