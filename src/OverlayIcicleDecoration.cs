/*
 * Limits the overlay icicle base to a TopWall overlay at row 0.
 */
using UnityEngine;

public class OverlayIcicleDecoration : OverlayIcicleDecorationBase
{
	public OverlayIcicleDecoration() : base()
	{
        this.placementTests.Add(OverlayTypeTest.TopWallRow0);
	}
}
