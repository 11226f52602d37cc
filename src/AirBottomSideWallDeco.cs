/*
 * Shared base for the bottom side-wall pieces: it sets spawnChance 1 and spacing 0 and builds the
 * Overlay/AirTileSet template.
 */
using UnityEngine;

public class AirBottomSideWallDeco : Decoration {
	/// <summary>
	/// Created in the constructor; derived constructors run after it and can call Factory on it
	/// without a null check.
	/// </summary>
	protected TileSetIDGridDecoTemplate decoTemplate;

	public AirBottomSideWallDeco() : base(0,0,MapOrdinalDirections.SouthEast) {
		spawnChance = 1f;
		minDupeDistance = 0f;
		decoTemplate = new TileSetIDGridDecoTemplate("Overlay","AirTileSet",null,false);
	}


}
