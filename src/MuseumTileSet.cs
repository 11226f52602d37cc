/*
 * Museum tile set that reuses the castle base logic but swaps in its own tile index tables for
 * floors, walls, corners, pits and overlays.
 */
using System;
using System.Linq;

public class MuseumTileSet : CastleBaseTileSet {

	public MuseumTileSet(string tileSetMaterialName) : base(tileSetMaterialName) {}

	public override void InitTileSetMappings () {
		// Base mappings run first so every assignment here overrides them; any field not set below
		// keeps its base value.
		base.InitTileSetMappings ();
		floorVarChance = 0f;
		// Enumerable.Range(start, count) yields count consecutive ids, so floors are 194 through
		// 205.
		floorTiles = Enumerable.Range(194, 12).ToArray();
		topFloorTiles = Enumerable.Range(21, 2).ToArray();
		botFloorTiles = Enumerable.Range(117, 2).ToArray();
		leftFloorTiles = new int[]{ 52, 84 };
		rightFloorTiles = new int[]{ 55, 87 };
		floorVarTiles = new int[]{ 207, 208 };
		topLeftFloorTile = 20;
		topRightFloorTile = 23;
		botLeftFloorTile = 116;
		botRightFloorTile = 119;
		topLeftCornerFloorTile = 204;
		topRightCornerFloorTile = 204;
		botLeftCornerFloorTile = 171;
		botRightCornerFloorTile = 172;
		wallTiles = Enumerable.Range(72, 8).ToArray();
		lowerWallTiles = Enumerable.Range(133, 3).ToArray();
		midWallTiles = Enumerable.Range(104, 6).ToArray();
		topWallTiles = wallTiles;
		topWallOverlayTiles = Enumerable.Range(38, 8).ToArray();
		botWallTiles = Enumerable.Range(325, 11).ToArray();
		rightWallTiles = new int[]{ 115, 147, 179, 211, 243, 275 };
		leftWallTiles = new int[]{ 97, 129, 161, 193, 225, 257 };
		topLeftWallTile = 304;
		topRightWallTile = 292;
		bottomLeftWallTile = 80;
		bottomRightWallTile = 68;
		topLeftCornerTile = 65;
		topRightCornerTile = 83;
		bottomLeftCornerTile = 289;
		bottomRightCornerTile = 307;
		transparentTile = 1024;
		blackTile = 993;
		// Must follow the blackTile assignment, since pits and overlays both draw as that single
		// black tile.
		pitTiles = new int[]{ blackTile };
		overlayTiles = new int[]{ blackTile };
	}
}
