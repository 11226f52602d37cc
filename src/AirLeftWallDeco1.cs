/*
 * Appends the BottomLeftCornerRow0 overlay test to the inherited AirWallDeco1 configuration.
 */
using UnityEngine;

public class AirLeftWallDeco1 : AirWallDeco1 {
	public AirLeftWallDeco1() : base() {
		placementTests.Add(OverlayTypeTest.BottomLeftCornerRow0);
	}
}
