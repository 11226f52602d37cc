/*
 * Home variant of the castle tile set. After CastleBaseTileSet fills its defaults, it replaces
 * floor, wall, corner and pit indices with home values and sets floor variation chance to zero.
 * Several edge lists reuse the same arrays, and both pits and overlays point at the black tile
 * index.
 */
using System;
using System.Linq;
using Chaos;
using UnityEngine;

public class HomeTileSet : CastleBaseTileSet
{
    public HomeTileSet(string tileSetMaterialName)
        : base(tileSetMaterialName)
    {
    }

    public override void InitTileSetMappings()
	{

        // This runs first so every assignment below, including floorVarChance 0, overrides the
        // base values.
        base.InitTileSetMappings();

        //floor tiles
        floorVarChance = 0f;
        floorTiles = Enumerable.Range(194, 12).ToArray();
        topFloorTiles = Enumerable.Range(165, 6).ToArray();
        // Bottom, left and right floor lists share the floorTiles array instance, so edges draw
        // from the same twelve indices as the interior.
        botFloorTiles = floorTiles;
        leftFloorTiles = floorTiles;
        rightFloorTiles = floorTiles;
        floorVarTiles = new[] { 207, 208 };
        topLeftFloorTile = 171;
        topRightFloorTile = 172;
        botLeftFloorTile = 204;
        botRightFloorTile = 204;

        topLeftCornerFloorTile = 204;
        topRightCornerFloorTile = 204;
        botLeftCornerFloorTile = 171;
        botRightCornerFloorTile = 172;

        //wall tiles
        wallTiles = Enumerable.Range(72, 8).ToArray();
        lowerWallTiles = Enumerable.Range(133, 3).ToArray();
        midWallTiles = Enumerable.Range(104, 6).ToArray();
        topWallTiles = wallTiles;
        topWallOverlayTiles = Enumerable.Range(37,11).ToArray();
        botWallTiles = Enumerable.Range(325, 11).ToArray();
        rightWallTiles = new[] { 115, 147, 179, 211, 243, 275 };
        leftWallTiles = new[] { 97, 129, 161, 193, 225, 257 };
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
        // pitTiles and overlayTiles both resolve to 993, the same value as blackTile.
        pitTiles = new[] { 993 };
        overlayTiles = new[] {blackTile};
    }
}
