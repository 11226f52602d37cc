/*
 * Appends the BottomLeftCornerRow0 overlay test to the inherited AirWallDeco3 configuration.
 */
using UnityEngine;

public class AirLeftWallDeco3 : AirWallDeco3 {
	public AirLeftWallDeco3() : base() {
		placementTests.Add(OverlayTypeTest.BottomLeftCornerRow0);
	}
}
