/*
 * Fills the tile-index tables of a castle-based tile set for one material: floor, wall, corner,
 * pit and platform pieces, each given as a single index or an array of alternatives. Contiguous
 * runs are built with Enumerable.Range and irregular picks are written as literal arrays. Some
 * tables reuse another table's array. It ends by building one path tile set with its own spawn
 * settings and registering it by name in the inherited pathTileSets dictionary.
 */
using System;
using System.Linq;

    public class AirTileSet : CastleBaseTileSet
    {
    public AirTileSet(string tileSetMaterialName) : base(tileSetMaterialName)
    {
    }

    /// <summary>
    /// Every table is assigned here, so readers only see these values after this runs. Calling it
    /// again rebuilds the arrays and replaces the brokenPath entry under the same key.
    /// </summary>
    public override void InitTileSetMappings()
    {
        floorVarChance = 0.15f;
        // Range(start, count) yields count consecutive indices, so this run is 163 through 167.
        floorTiles = Enumerable.Range(163, 5).ToArray();
        topFloorTiles = Enumerable.Range(131, 5).ToArray();
        // Points at the same array instance as floorTiles, so changing an element through one
        // changes the other; midWallTiles below shares wallTiles the same way.
        botFloorTiles = floorTiles; 
        leftFloorTiles = new int[]
        { 
            162,
            194
        };
        rightFloorTiles = new int[]
        { 
            171,
            203
        };
        // Eight variant floor indices, 195 to 202.
        floorVarTiles = Enumerable.Range(195, 8).ToArray();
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
        rightWallTiles = new int[]
        {
            44, 
            76, 
            108, 
            140, 
            172
        };
        leftWallTiles = new int[]
        { 
            33,
            65,
            97,
            129,
            161
        };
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
        pitTiles = Enumerable.Range(609, 5).ToArray();
        pitOverrideTiles = new int[]
        {
            963,
            995
        };
        // Built from blackTile, so it must come after that assignment; placed earlier it would
        // capture blackTile's previous value.
        overlayTiles = new int[]
        {
            blackTile
        };

        platformTopTiles = Enumerable.Range(418, 3).ToArray();
        platformBotTiles = Enumerable.Range(514, 3).ToArray();
        platformRightTiles = new int[]
        {
            453,
            485
        };
        platformLeftTiles = new int[]
        {
            449,
            481
        };
        platformTopLeftTile = 417;
        platformTopRightTile = 421;
        platformBotLeftTile = 513;
        platformBotRightTile = 517;
        platformTopWallTiles = Enumerable.Range(545, 5).ToArray();
        platformMidWallTiles = Enumerable.Range(577, 5).ToArray();
        // Repeats the same range given to pitTiles, 609 to 613, as a separate array.
        platformLowerWallTiles = Enumerable.Range(609, 5).ToArray();
        topLeftPlatformFloorTile = 423;
        topRightPlatformFloorTile = 424;
        botLeftPlatformFloorTile = 455;
        botRightPlatformFloorTile = 456;
        leftPlatformNorthWallTile = 453;
        rightPlatformNorthWallTile = 449;
        platformEastWallTile = 514;
        platformWestWallTile = 515;
        // These two repeat the values given to the north-wall fields just above.
        leftPlatformWallTile = 453;//Platform West Edge
        rightPlatformWallTile = 449;//Platform East Edge
        platformWallTransitionTiles = platformTopWallTiles;//Platform North Wall

        // A second, independent tile table for paths, filled field by field before it is
        // registered.
        PathTileSet brokenPath = new PathTileSet(10, "brokenPath", Tile.TerrainMaterial.None);
        brokenPath.maxTileCount = 20;
        brokenPath.minTileCount = 6;
        brokenPath.newPathSpawnChance = 0.007f;
        brokenPath.minPathDist = 10;
        // Three three-wide runs (429-431, 461-463, 493-495) plus 461 three more times give twelve
        // entries, with 461 appearing four times.
        brokenPath.pathTiles = Enumerable.Concat(Enumerable.Range(429, 3), Enumerable.Concat(Enumerable.Range(461, 3), Enumerable.Range(493, 3))).Concat(new int[] { 461, 461, 461 }).ToArray();
        brokenPath.topPathTiles = Enumerable.Range(397, 3).ToArray();
        brokenPath.botPathTiles = Enumerable.Range(525, 3).ToArray();
        brokenPath.leftPathTiles = new int[] { 428, 460, 492 };
        brokenPath.rightPathTiles = new int[] { 432, 464, 496 };
        // These corner fields take one-element arrays, while the inner-corner fields below take
        // plain ints.
        brokenPath.botRightPathTile = new int[] { 528 };
        brokenPath.botLeftPathTile = new int[] { 524 };
        brokenPath.topRightPathTile = new int[] { 400 };
        brokenPath.topLeftPathTile = new int[] { 396 };
        brokenPath.botRightCornerPathTile = 490;
        brokenPath.botLeftCornerPathTile = 491;
        brokenPath.topRightCornerPathTile = 522;
        brokenPath.topLeftCornerPathTile = 523;
        // Keyed by the set's own name, so storing another set named "brokenPath" would replace
        // this one.
        this.pathTileSets[brokenPath.name] = brokenPath;
    }
}
