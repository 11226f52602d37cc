/*
 * Restricts the icicle corner base to a BotRightWall overlay at row 0 and adds no extra
 * auto-tiler.
 */
using UnityEngine;

public class OverlayIcicleBotRightWallDeco : OverlayIcicleCornerDeco
{
	public OverlayIcicleBotRightWallDeco() : base()
	{
        this.placementTests.Add(OverlayTypeTest.BotRightWallRow0);
	}
}
