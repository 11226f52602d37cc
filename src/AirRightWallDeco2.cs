/*
 * Appends the BottomRightCornerRow0 overlay test to the inherited AirWallDeco2 configuration.
 */
using UnityEngine;

public class AirRightWallDeco2 : AirWallDeco2 {
	public AirRightWallDeco2() : base() {
		placementTests.Add(OverlayTypeTest.BottomRightCornerRow0);
	}
}
