/*
 * Restricts the icicle corner base to a BotLeftWall overlay at row 0. It adds an auto-tiler over
 * the OverlayDoodad and WallDoodad3 layers.
 */
using UnityEngine;

public class OverlayIcicleBotLeftWallDeco : OverlayIcicleCornerDeco
{
	public OverlayIcicleBotLeftWallDeco() : base()
	{
        this.placementTests.Add(OverlayTypeTest.BotLeftWallRow0);

        this.autoTilers.Add(new AutoTiler(null, new string[] { "OverlayDoodad", "WallDoodad3" }, null, false, false, null, string.Empty, false, string.Empty, true));
	}
}
