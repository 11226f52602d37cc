/*
 * Appends the BotWallRow0 overlay test to the inherited AirWallDeco3 configuration.
 */
using UnityEngine;

public class AirMidWallDeco3 : AirWallDeco3 {
	public AirMidWallDeco3() : base() {
		placementTests.Add(OverlayTypeTest.BotWallRow0);
	}
}
