/*
 * Places overlay tile 705 on one cell. Its extra composite checks the three bottom overlay kinds
 * exactly three tiles north, one step further than AirMidWallMergeDeco's offsets of 1 and 2.
 */
using UnityEngine;

public class AirPlatBotMergeDeco : AirMergeWallDeco {
	public AirPlatBotMergeDeco() : base() {
		spawnChance = 1f;
		minDupeDistance = 0f;

		gridDecoGroups.Add("AirMergeDeco",decoTemplate.Factory(new int[1,1]
		{
			{705},
		}));
		
		var tgt = new CompositeTileGridTest();
		tgt.Add(new AdjTileTest(AdjTileTest.BotWallOverlayNorth) {ordOffset = new OrdinalMagnitude(3)});
		tgt.Add(new AdjTileTest(AdjTileTest.BotRightCornerOverlayNorth) {ordOffset = new OrdinalMagnitude(3)});
		tgt.Add(new AdjTileTest(AdjTileTest.BotLeftCornerOverlayNorth) {ordOffset = new OrdinalMagnitude(3)});
		
		placementTests.Add(tgt);
	}
}
