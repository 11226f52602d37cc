/*
 * Tile-index mapping for the plaza style: it runs the base castle mapping, then replaces floor,
 * wall, corner, pit and overlay indices with its own.
 */
using UnityEngine;
using System.Linq;

public class PlazaTileSet : CastleBaseTileSet {

	public PlazaTileSet(string tileSetMaterialName) : base(tileSetMaterialName) { }

	public override void InitTileSetMappings () {
		base.InitTileSetMappings();

		floorVarChance = 0.2f;
		// Range(165, 8) gives 165 through 172; botFloorTiles below shares this same array rather
		// than a copy.
		floorTiles = Enumerable.Range(165, 8).ToArray();

		topFloorTiles = Enumerable.Range(482, 5).ToArray();
		botFloorTiles = floorTiles;
		leftFloorTiles = new int[] { 513, 545, 577, 609 };
		rightFloorTiles = new int[] { 519, 551, 583, 615 };

		// Twelve variant floors, in order: 265 to 268, 197 to 200, then 173 to 176.
		floorVarTiles = Enumerable.Range(265, 4).Concat(Enumerable.Range(197, 4)).Concat(Enumerable.Range(173, 4)).ToArray();

		topLeftFloorTile = 481;
		topRightFloorTile = 487;
		botLeftFloorTile = 641;
		botRightFloorTile = 647;

		topLeftCornerFloorTile = 165;
		topRightCornerFloorTile = 165;
		botLeftCornerFloorTile = 165;
		botRightCornerFloorTile = 165;

		wallTiles = Enumerable.Range(101, 3).ToArray();
		lowerWallTiles = Enumerable.Range(133, 3).ToArray();
		midWallTiles = Enumerable.Range(101, 3).ToArray();
		topWallTiles = Enumerable.Range(69, 3).ToArray();
		topWallOverlayTiles = Enumerable.Range(37, 4).ToArray();
		botWallTiles = Enumerable.Range(325, 4).ToArray();
		rightWallTiles = new int[] { 115, 147, 179 };
		leftWallTiles = new int[] { 97, 129, 161 };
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
		pitTiles = new int[] {993};
		// blackTile is assigned first, so this array and pitTiles both hold 993.
		overlayTiles = new int[] { blackTile };
	}
}
