/*
 * Appends the BottomLeftCornerRow0 overlay test to the inherited AirWallDeco2 configuration.
 */
using UnityEngine;

public class AirLeftWallDeco2 : AirWallDeco2 {
	public AirLeftWallDeco2() : base() {
		placementTests.Add(OverlayTypeTest.BottomLeftCornerRow0);
	}
}
