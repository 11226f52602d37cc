/*
 * Appends the BottomRightCornerRow0 overlay test to the inherited AirWallDeco3 configuration.
 */
using UnityEngine;

public class AirRightWallDeco3 : AirWallDeco3 {
	public AirRightWallDeco3() : base() {
		placementTests.Add(OverlayTypeTest.BottomRightCornerRow0);
	}
}
