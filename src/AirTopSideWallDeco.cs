/*
 * Has the same setup as AirBottomSideWallDeco: spawn chance 1, no spacing and an Overlay template
 * on AirTileSet. It has no grids or tests of its own.
 */
using UnityEngine;

public class AirTopSideWallDeco : Decoration {
	protected TileSetIDGridDecoTemplate decoTemplate;

	public AirTopSideWallDeco() : base(0,0,MapOrdinalDirections.SouthEast) {
		spawnChance = 1f;
		minDupeDistance = 0f;
		decoTemplate = new TileSetIDGridDecoTemplate("Overlay","AirTileSet",null,false);
	}


}
