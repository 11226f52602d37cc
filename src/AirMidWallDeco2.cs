/*
 * Appends the BotWallRow0 overlay test to the inherited AirWallDeco2 configuration.
 */
using UnityEngine;

public class AirMidWallDeco2 : AirWallDeco2 {
	public AirMidWallDeco2() : base() {
		placementTests.Add(OverlayTypeTest.BotWallRow0);
	}
}
