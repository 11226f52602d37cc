/*
 * Places overlay tile 641 on a single cell. On top of the inherited top-wall composite, it adds a
 * second composite of six neighbour tests covering bottom-wall, bottom-right-corner and
 * bottom-left-corner overlays north of the cell.
 */
using UnityEngine;

public class AirMidWallMergeDeco : AirMergeWallDeco {
	public AirMidWallMergeDeco() : base() {
		spawnChance = 1f;
		minDupeDistance = 0f;

		gridDecoGroups.Add("AirMergeDeco",decoTemplate.Factory(new int[1,1]
		{
			{641},
		}));
		
		var tgt = new CompositeTileGridTest();
		// Each of the three overlay kinds is checked at both offset 2 and offset 1;
		// AirPlatBotMergeDeco checks offset 3 instead.
		tgt.Add(new AdjTileTest(AdjTileTest.BotWallOverlayNorth) {ordOffset = new OrdinalMagnitude(2)});
		tgt.Add(new AdjTileTest(AdjTileTest.BotWallOverlayNorth) {ordOffset = new OrdinalMagnitude(1)});
		tgt.Add(new AdjTileTest(AdjTileTest.BotRightCornerOverlayNorth) {ordOffset = new OrdinalMagnitude(2)});
		tgt.Add(new AdjTileTest(AdjTileTest.BotRightCornerOverlayNorth) {ordOffset = new OrdinalMagnitude(1)});
		tgt.Add(new AdjTileTest(AdjTileTest.BotLeftCornerOverlayNorth) {ordOffset = new OrdinalMagnitude(2)});
		tgt.Add(new AdjTileTest(AdjTileTest.BotLeftCornerOverlayNorth) {ordOffset = new OrdinalMagnitude(1)});
		
		placementTests.Add(tgt);
	}
}
