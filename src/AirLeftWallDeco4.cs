/*
 * Appends the BottomLeftCornerRow0 overlay test to the inherited AirWallDeco4 configuration.
 */
using UnityEngine;

public class AirLeftWallDeco4 : AirWallDeco4 {
	public AirLeftWallDeco4() : base() {
		placementTests.Add(OverlayTypeTest.BottomLeftCornerRow0);
	}
}
