/*
 * Ice variant of the castle tile set: it fills floor, wall, pit, overlay and platform tile indices
 * and registers a broken-path PathTileSet. It assigns its fields directly without calling
 * base.InitTileSetMappings, so this call applies no castle base mapping. Its broken-path layout
 * matches the fire set's with each index one lower. Platform wall transitions here use the regular
 * wall tiles.
 */
using System;
using System.Linq;
using Chaos;
using UnityEngine;

public class IceTileSet : CastleBaseTileSet
{
    public IceTileSet(string tileSetMaterialName)
        : base(tileSetMaterialName)
    {
    }

    public override void InitTileSetMappings()
    {
        // The chance is 0.1 here, against 0.02 in the fire set and 0 in the home set.
        floorVarChance = .1f;

        floorTiles = Enumerable.Range(163, 5).ToArray();
        // All four edge lists share the floorTiles array, so edges draw from the same five indices
        // as the interior.
        topFloorTiles =  floorTiles;
        botFloorTiles =  floorTiles;
        leftFloorTiles = floorTiles;
        rightFloorTiles = floorTiles;
        // Nine variation indices: 195 to 198 and 227 to 231.
        floorVarTiles = Enumerable.Range(195, 4).Concat(Enumerable.Range(227, 5)).ToArray();

        topLeftFloorTile = 130;
        topRightFloorTile = 139;
        botLeftFloorTile = 322;
        botRightFloorTile = 331;

        topLeftCornerFloorTile = 648;
        topRightCornerFloorTile = 647;
        botLeftCornerFloorTile = 616;
        botRightCornerFloorTile = 615;

        wallTiles = Enumerable.Range(66, 6).ToArray();
        lowerWallTiles = Enumerable.Range(98, 6).ToArray();
        midWallTiles = wallTiles;
        topWallTiles = Enumerable.Range(34, 6).ToArray();
        topWallOverlayTiles = Enumerable.Range(2, 6).ToArray();
        botWallTiles = Enumerable.Range(354, 6).ToArray();
        rightWallTiles = new[] { 44, 76, 108, 140, 172 };
        leftWallTiles = new[] { 33, 65, 97, 129, 161 };
        topLeftWallTile = 302;
        topRightWallTile = 303;
        bottomLeftWallTile = 334;
        bottomRightWallTile = 335;

        topLeftCornerTile = 1;
        topRightCornerTile = 12;
        bottomLeftCornerTile = 353;
        bottomRightCornerTile = 364;

        transparentTile = 1024;

        blackTile = 993;

        // pitTiles and platformLowerWallTiles both hold 609 to 613, as separate arrays with equal
        // contents.
        pitTiles = Enumerable.Range(609, 5).ToArray();
        pitOverrideTiles = new[] {426, 427, 458, 459};

        overlayTiles = new[] {blackTile};

        platformTopTiles = Enumerable.Range(418, 3).ToArray();
        platformBotTiles = Enumerable.Range(514, 3).ToArray();
        platformRightTiles = new int[] { 453, 485 };
        platformLeftTiles = new int[] { 449, 481 };

        platformTopLeftTile = 417;
        platformTopRightTile = 421;
        platformBotLeftTile = 513;
        platformBotRightTile = 517;

        platformTopWallTiles = Enumerable.Range(545, 5).ToArray();
        platformMidWallTiles = Enumerable.Range(577, 5).ToArray();
        platformLowerWallTiles = Enumerable.Range(609, 5).ToArray();

        topLeftPlatformFloorTile = 423;
        topRightPlatformFloorTile = 424;
        botLeftPlatformFloorTile = 455;
        botRightPlatformFloorTile = 456;
        
        // These repeat indices from platformRightTiles (453) and platformLeftTiles (449). The east
        // and west wall tiles repeat entries of platformBotTiles (514, 515).
        leftPlatformNorthWallTile = 453;
        rightPlatformNorthWallTile = 449;
        platformEastWallTile = 514;
        platformWestWallTile = 515;
        
        leftPlatformWallTile = 453;
        rightPlatformWallTile = 449;

        // Transition tiles share the wallTiles array, whereas the fire set points them at its
        // platform top wall tiles.
        platformWallTransitionTiles = wallTiles;

        PathTileSet brokenPathTiles = new PathTileSet(10, "brokenPath", Tile.TerrainMaterial.None);
        brokenPathTiles.maxTileCount = 40;
        brokenPathTiles.minTileCount = 6;
        brokenPathTiles.newPathSpawnChance = .01f;
        brokenPathTiles.minPathDist = 8;
        // Twelve path entries, with 461 appearing four times.
        brokenPathTiles.pathTiles = Enumerable.Range(429, 3).Concat(Enumerable.Range(461, 3)).Concat(Enumerable.Range(493, 3)).Concat(new int[] { 461, 461, 461 }).ToArray();
        brokenPathTiles.topPathTiles = Enumerable.Range(397, 3).ToArray();
        brokenPathTiles.botPathTiles = Enumerable.Range(525, 3).ToArray();
        brokenPathTiles.leftPathTiles = new[] { 428, 460, 492 };
        brokenPathTiles.rightPathTiles = new[] { 432, 464, 496 };
        brokenPathTiles.botRightPathTile = new[] { 528 };
        brokenPathTiles.botLeftPathTile = new[] { 524 };
        brokenPathTiles.topRightPathTile = new[] { 400 };
        brokenPathTiles.topLeftPathTile = new[] { 396 };
        brokenPathTiles.botRightCornerPathTile = 490;
        brokenPathTiles.botLeftCornerPathTile = 491;
        brokenPathTiles.topRightCornerPathTile = 522;
        brokenPathTiles.topLeftCornerPathTile = 523;

        pathTileSets[brokenPathTiles.name] = brokenPathTiles;
    }
}
