/*
 * Mirror of the left bottom side-wall. It tests BottomRightCornerRow0 and a Complete overlay to
 * the West, and it adds an AutoTiler on the Overlay layer with flipX set, which the left variant
 * lacks.
 */
using UnityEngine;

public class AirBottomRightSideWallDeco : AirBottomSideWallDeco {

	public AirBottomRightSideWallDeco() : base() {
		placementTests.Add(OverlayTypeTest.BottomRightCornerRow0);
		placementTests.Add(new AdjTileTest(t => {return (t.overlay == Tile.OverlayType.Complete);},MapOrdinalDirections.West) {
			conditionalRow = 0,
			comparisonType = IntComparisonType.GreaterThan
		});

		autoTilers.Add(new AutoTiler() {
			tileLayerNames = new string[] {"Overlay"},
			flipX = true
		});
	}
}
