/*
 * Places overlay tile 673 where a bottom-wall or bottom-corner overlay lies north. It uses the
 * three static neighbour tests as they stand, without the ordOffset the other merge decorations
 * set, and it also requires that the tile one north has no Overlay doodad.
 */
using UnityEngine;

public class AirTopWallMergeDeco : AirMergeWallDeco {
	public AirTopWallMergeDeco() : base() {
		spawnChance = 1f;
		minDupeDistance = 0f;

		gridDecoGroups.Add("AirTopWallMergeDeco",decoTemplate.Factory(new int[1,1]
		{
			{673},
		}));
		
		var tgt = new CompositeTileGridTest();
		tgt.Add(AdjTileTest.BotWallOverlayNorth);
		tgt.Add(AdjTileTest.BotRightCornerOverlayNorth);
		tgt.Add(AdjTileTest.BotLeftCornerOverlayNorth);
		
		placementTests.Add(tgt);

		placementTests.Add(new AdjTileTest(t => {return (!t.layers["Overlay"].hasDoodad);},
			MapOrdinalDirections.North,new OrdinalMagnitude(1)) );
	}
}
