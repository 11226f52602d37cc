/*
 * Narrows the bottom side-wall base with two tests: the BottomLeftCornerRow0 overlay check and an
 * East-facing check for a Complete overlay, mirroring the right variant's West check.
 */
using UnityEngine;

public class AirBottomLeftSideWallDeco : AirBottomSideWallDeco {

	public AirBottomLeftSideWallDeco() : base() {
		placementTests.Add(OverlayTypeTest.BottomLeftCornerRow0);
		placementTests.Add(new AdjTileTest(t => {return (t.overlay == Tile.OverlayType.Complete);},MapOrdinalDirections.East) {
			conditionalRow = 0,
			comparisonType = IntComparisonType.GreaterThan
		});
	}
}
