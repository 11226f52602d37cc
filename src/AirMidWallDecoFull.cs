/*
 * Appends the BotWallRow0 overlay test to the inherited AirWallDecoFull configuration.
 */
using UnityEngine;

public class AirMidWallDecoFull : AirWallDecoFull {
	public AirMidWallDecoFull() : base() {
		placementTests.Add(OverlayTypeTest.BotWallRow0);
	}
}
