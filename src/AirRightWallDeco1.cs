/*
 * Appends the BottomRightCornerRow0 overlay test to the inherited AirWallDeco1 configuration.
 */
using UnityEngine;

public class AirRightWallDeco1 : AirWallDeco1 {
	public AirRightWallDeco1() : base() {
		placementTests.Add(OverlayTypeTest.BottomRightCornerRow0);
	}
}
