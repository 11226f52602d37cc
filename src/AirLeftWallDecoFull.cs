/*
 * Appends the BottomLeftCornerRow0 overlay test to the inherited AirWallDecoFull configuration.
 */
using UnityEngine;

public class AirLeftWallDecoFull : AirWallDecoFull {
	public AirLeftWallDecoFull() : base() {
		placementTests.Add(OverlayTypeTest.BottomLeftCornerRow0);
	}
}
