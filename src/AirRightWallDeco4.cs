/*
 * Appends the BottomRightCornerRow0 overlay test to the inherited AirWallDeco4 configuration.
 */
using UnityEngine;

public class AirRightWallDeco4 : AirWallDeco4 {
	public AirRightWallDeco4() : base() {
		placementTests.Add(OverlayTypeTest.BottomRightCornerRow0);
	}
}
