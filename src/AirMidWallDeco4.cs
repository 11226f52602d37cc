/*
 * Appends the BotWallRow0 overlay test to the inherited AirWallDeco4 configuration.
 */
using UnityEngine;


public class AirMidWallDeco4 : AirWallDeco4 {
	public AirMidWallDeco4() : base() {
		placementTests.Add(OverlayTypeTest.BotWallRow0);
	}
}
