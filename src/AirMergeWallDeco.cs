/*
 * Base for the Air merge tiles. It spawns with chance 1 and no spacing, provides an Overlay
 * template on AirTileSet, and adds a composite of the TopWall, TopRightCorner and TopLeftCorner
 * overlay tests that subclasses extend with a second composite.
 */
using UnityEngine;

public class AirMergeWallDeco : Decoration {
	protected TileSetIDGridDecoTemplate decoTemplate;

	public AirMergeWallDeco() : base(0,0,MapOrdinalDirections.SouthEast) {
		spawnChance = 1f;
		minDupeDistance = 0f;
		decoTemplate = new TileSetIDGridDecoTemplate("Overlay","AirTileSet",null,false);

		var tgt = new CompositeTileGridTest();
		tgt.Add(OverlayTypeTest.TopWall);
		tgt.Add(OverlayTypeTest.TopRightCorner);
		tgt.Add(OverlayTypeTest.TopLeftCorner);
		placementTests.Add(tgt);
	}
}
