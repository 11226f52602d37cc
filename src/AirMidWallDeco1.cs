/*
 * Appends the BotWallRow0 overlay test to the inherited AirWallDeco1 configuration.
 */
using UnityEngine;

public class AirMidWallDeco1 : AirWallDeco1 {
	public AirMidWallDeco1() : base() {
		placementTests.Add(OverlayTypeTest.BotWallRow0);
	}
}
