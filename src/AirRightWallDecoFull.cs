/*
 * Appends the BottomRightCornerRow0 overlay test to the inherited AirWallDecoFull configuration.
 */
using UnityEngine;

public class AirRightWallDecoFull : AirWallDecoFull {
	public AirRightWallDecoFull() : base() {
		placementTests.Add(OverlayTypeTest.BottomRightCornerRow0);
	}
}
