/*
 * Fills the forest TileSet's arrays of tile indices for floor, wall, pit, overlay and platform
 * pieces. It also registers four PathTileSets, named dirt, grass, water and water-pit. Unlike the
 * castle-based sets, it derives straight from TileSet and calls no base InitTileSetMappings, so
 * each field it sets comes only from these assignments. The one ordering need is that floorTiles
 * is filled before the four platform floor corner picks near the end, which draw from it.
 */
using System;
using System.Linq;
using Chaos;
using UnityEngine;

public class ForestTileSet : TileSet
{
    public ForestTileSet(string tileSetMaterialName)
        : base(tileSetMaterialName)
    {
    }

    public override void InitTileSetMappings()
    {
        // floorVarChance is not assigned in this method, unlike the fire, home and ice sets.
        floorTiles = Enumerable.Range(482, 5).ToArray();
        topFloorTiles = Enumerable.Range(298, 3).ToArray();
        botFloorTiles = Enumerable.Range(452, 4).ToArray();
        leftFloorTiles = new[] { 354, 386, 418 };
        rightFloorTiles = new[] { 355, 387, 419 };
        floorVarTiles = new[] { 361, 330, 329, 362 };
        topLeftFloorTile = 322;
        topRightFloorTile = 323;
        botLeftFloorTile = 450;
        botRightFloorTile = 451;

        topLeftCornerFloorTile = 618;
        topRightCornerFloorTile = 617;
        botLeftCornerFloorTile = 586;
        botRightCornerFloorTile = 585;

        // The first PathTileSet argument differs per set: 10 for dirt, 5 for grass, 3 for water
        // and 0 for water-pit. Only the two water sets pass TerrainMaterial.Water.
        PathTileSet dirtPathTiles = new PathTileSet(10, "dirt", Tile.TerrainMaterial.None);
        // Dirt is the only one of the four sets that assigns no maxTileCount.
        dirtPathTiles.pathTiles = Enumerable.Range(808, 5).ToArray();
        dirtPathTiles.topPathTiles = Enumerable.Range(776, 5).ToArray();
        dirtPathTiles.botPathTiles = Enumerable.Range(904, 5).ToArray();
        dirtPathTiles.leftPathTiles = new[] { 807, 839, 871 };
        dirtPathTiles.rightPathTiles = new[] { 813, 845, 877 };
        dirtPathTiles.topLeftPathTile = new[] { 775 };
        dirtPathTiles.topRightPathTile = new[] { 781 };
        dirtPathTiles.botLeftPathTile = new[] { 903 };
        dirtPathTiles.botRightPathTile = new[] { 909 };

        // In each corner pair, the left corner takes the higher index (870 against 869, 838
        // against 837). The grass and water sets follow the same pattern.
        dirtPathTiles.topLeftCornerPathTile = 870;
        dirtPathTiles.topRightCornerPathTile = 869;
        dirtPathTiles.botLeftCornerPathTile = 838;
        dirtPathTiles.botRightCornerPathTile = 837;

        pathTileSets[dirtPathTiles.name] = dirtPathTiles;

        PathTileSet grassPathTiles = new PathTileSet(5, "grass", Tile.TerrainMaterial.None);
        grassPathTiles.maxTileCount = 40;
        // This gives four interior tiles: 357, 358, 389 and 390.
        grassPathTiles.pathTiles = Enumerable.Range(357, 2).ToArray().Concat(Enumerable.Range(389, 2)).ToArray();
        grassPathTiles.topPathTiles = Enumerable.Range(325, 2).ToArray();
        grassPathTiles.botPathTiles = Enumerable.Range(421, 2).ToArray();
        grassPathTiles.leftPathTiles = new[] { 356, 388 };
        grassPathTiles.rightPathTiles = new[] { 359, 391 };
        grassPathTiles.topLeftPathTile = new[] { 324 };//item of path wiht terraiin above it and right
        grassPathTiles.topRightPathTile = new[] { 327 };//item of path wiht terraiin above it and left
        grassPathTiles.botLeftPathTile = new[] { 420 };//item of path with terraiin below it and right
        grassPathTiles.botRightPathTile = new[] { 423 };//item of path with terraiin below it and left

        grassPathTiles.topLeftCornerPathTile = 139;
        grassPathTiles.topRightCornerPathTile = 138;
        grassPathTiles.botLeftCornerPathTile = 107;
        grassPathTiles.botRightCornerPathTile = 106;

        pathTileSets[grassPathTiles.name] = grassPathTiles;

        // Water and water-pit share one layout, with water-pit seven indices higher (815 against
        // 822, 783 against 790). The exception is the corner tiles, which sit two lower (934
        // against 932).
        PathTileSet waterPathTiles = new PathTileSet(3, "water", Tile.TerrainMaterial.Water);
        waterPathTiles.maxTileCount = 40;
        waterPathTiles.pathTiles = Enumerable.Range(815, 5).ToArray().Concat(Enumerable.Range(847, 5)).ToArray();
        waterPathTiles.topPathTiles = Enumerable.Range(783, 5).ToArray();
        waterPathTiles.botPathTiles = Enumerable.Range(911, 5).ToArray();
        waterPathTiles.leftPathTiles = new[] { 814, 846, 878 };
        waterPathTiles.rightPathTiles = new[] { 820, 852, 884 };
        waterPathTiles.topLeftPathTile = new[] { 782 };//item of path wiht terraiin above it and right
        waterPathTiles.topRightPathTile = new[] { 788 };//item of path wiht terraiin above it and left
        waterPathTiles.botLeftPathTile = new[] { 910 };//item of path with terraiin below it and right
        waterPathTiles.botRightPathTile = new[] { 916 };//item of path with terraiin below it and left

        waterPathTiles.topLeftCornerPathTile = 934;
        waterPathTiles.topRightCornerPathTile = 933;
        waterPathTiles.botLeftCornerPathTile = 902;
        waterPathTiles.botRightCornerPathTile = 901;

        pathTileSets[waterPathTiles.name] = waterPathTiles;

        // It is still registered below, so it can be looked up by name like the others.
        PathTileSet noPitwaterPathTiles = new PathTileSet(0, "water-pit", Tile.TerrainMaterial.Water);
        noPitwaterPathTiles.maxTileCount = 0;
        noPitwaterPathTiles.pathTiles = Enumerable.Range(822, 5).ToArray().Concat(Enumerable.Range(854, 5)).ToArray();
        noPitwaterPathTiles.topPathTiles = Enumerable.Range(790, 5).ToArray();
        noPitwaterPathTiles.botPathTiles = Enumerable.Range(918, 5).ToArray();
        noPitwaterPathTiles.leftPathTiles = new[] { 821, 853, 885 };
        noPitwaterPathTiles.rightPathTiles = new[] { 827, 859, 891 };
        noPitwaterPathTiles.topLeftPathTile = new[] { 789 };//item of path wiht terraiin above it and right
        noPitwaterPathTiles.topRightPathTile = new[] { 795 };//item of path wiht terraiin above it and left
        noPitwaterPathTiles.botLeftPathTile = new[] { 917 };//item of path with terraiin below it and right
        noPitwaterPathTiles.botRightPathTile = new[] { 923 };//item of path with terraiin below it and left

        noPitwaterPathTiles.topLeftCornerPathTile = 932;
        noPitwaterPathTiles.topRightCornerPathTile = 931;
        noPitwaterPathTiles.botLeftCornerPathTile = 900;
        noPitwaterPathTiles.botRightCornerPathTile = 899;

        pathTileSets[noPitwaterPathTiles.name] = noPitwaterPathTiles;

        // wallTiles spans 194 to 200 and 226 to 232. topWallTiles (194 to 198) and midWallTiles
        // (226 to 230) are subsets of it.
        wallTiles = Enumerable.Range(194, 7).Concat(Enumerable.Range(226, 7)).ToArray();
        lowerWallTiles = Enumerable.Range(266, 3).ToArray();
        midWallTiles = Enumerable.Range(226, 5).ToArray();
        topWallTiles = Enumerable.Range(194, 5).ToArray();
        topWallOverlayTiles = Enumerable.Range(163, 3).ToArray();
        botWallTiles = Enumerable.Range(3, 2).ToArray();
        rightWallTiles = new[] { 34, 66, 98 };
        leftWallTiles = new[] { 38, 70, 102 };
        topLeftWallTile = 2;
        topRightWallTile = 6;
        bottomLeftWallTile = 162;
        bottomRightWallTile = 166;

        topLeftCornerTile = 42;
        topRightCornerTile = 43;
        bottomLeftCornerTile = 74;
        bottomRightCornerTile = 75;

        transparentTile = 1024;

        blackTile = 993;

        // pitTiles holds the single index 801.
        pitTiles = new[] { 801 };

        // Twelve overlay indices: three consecutive values starting at each of 35, 67, 99 and 131.
        overlayTiles = Enumerable.Range(35, 3)
            .Concat(Enumerable.Range(67, 3))
            .Concat(Enumerable.Range(99, 3))
            .Concat(Enumerable.Range(131, 3))
            .ToArray();

        platformTopTiles = Enumerable.Range(578, 3).ToArray();
        platformBotTiles = Enumerable.Range(674, 3).ToArray();
        platformRightTiles = new int[] { 613, 645 };
        platformLeftTiles = new int[] { 609, 641 };

        platformTopLeftTile = 577;
        platformTopRightTile = 581;
        platformBotLeftTile = 673;
        platformBotRightTile = 677;

        platformTopWallTiles = Enumerable.Range(705, 5).ToArray();
        platformMidWallTiles = Enumerable.Range(737, 5).ToArray();
        platformLowerWallTiles = Enumerable.Range(769, 5).ToArray();

        // Each platform floor corner is one random draw from floorTiles per InitTileSetMappings
        // call. Every cell using, say, topLeftPlatformFloorTile gets the same index until the
        // mappings are rebuilt. This relies on floorTiles being assigned above.
        topLeftPlatformFloorTile = floorTiles.GetRandomValue();
        topRightPlatformFloorTile = floorTiles.GetRandomValue();
        botLeftPlatformFloorTile = floorTiles.GetRandomValue();
        botRightPlatformFloorTile = floorTiles.GetRandomValue();
        
        leftPlatformNorthWallTile = 647;
        rightPlatformNorthWallTile = 648;
        platformEastWallTile = 679;
        platformWestWallTile = 680;
        
        leftPlatformWallTile = 711;
        rightPlatformWallTile = 712;
    }
}
