/*
 * Supplies the tile-index tables and the dirt path set for an earth-themed castle tile set, on top
 * of the castle base mappings. InitTileSetMappings calls the base version first and then
 * overwrites its fields, so these values are the ones that stay. Two overrides adjust IDs as the
 * base class resolves terrain. Pits directly under a wall get a lower transition tile. A
 * lower-wall tile can also rewrite the Floor layer of the tile beneath it, so the order in which
 * tiles are resolved decides which floor ID is left.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using System;
using Chaos;
using Chaos.ArrayExtensions;

public class EarthTileSet : CastleBaseTileSet
{
    /// <summary>
    /// Lower transition tiles used for a pit one row under a wall; filled in InitTileSetMappings
    /// with Enumerable.Range(585, 5), which gives 585 to 589.
    /// </summary>
    public int[] platformWallLowerTransitionTiles;

    public EarthTileSet(string tileSetMaterialName) : base(tileSetMaterialName)
    { }

    public override void InitTileSetMappings()
    {
        // The base call must run first, or its defaults would overwrite the earth values set
        // below.
        base.InitTileSetMappings();
        // With zero chance, floorVarTiles is set but no floor variation is requested through this
        // field.
        floorVarChance = 0.0f;

        // Three runs of five IDs: 163-167, 195-199 and 227-231, giving 15 floor tiles.
        floorTiles = Enumerable.Range(163, 5).Concat(Enumerable.Range(195, 5).Concat(Enumerable.Range(227, 5))).ToArray();

        topFloorTiles = Enumerable.Range(131, 5).ToArray();
        // The same array instance as floorTiles, so changing one changes the other.
        botFloorTiles = floorTiles;

        leftFloorTiles = new int[] { 162, 194, 226 };
        rightFloorTiles = new int[] { 171, 203, 235 };

        // 195-198 and 227-231; the first run holds four IDs and the second holds five.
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
        lowerWallTiles = Enumerable.Range(99, 5).ToArray();
        // This shares the wallTiles array instance rather than holding a copy.
        midWallTiles = wallTiles;
        topWallTiles = Enumerable.Range(34, 6).ToArray();
        topWallOverlayTiles = Enumerable.Range(2, 6).ToArray();
        botWallTiles = Enumerable.Range(354, 6).ToArray();
        rightWallTiles = new int[] { 44, 76, 108, 140, 172 };
        leftWallTiles = new int[] { 33, 65, 97, 129, 161 };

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
        pitOverrideTiles = new int[] { 620, 621, 622, 652, 653, 654 };
        // Only the black tile counts as an overlay in this set.
        overlayTiles = new int[] { blackTile };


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
        // The same IDs as pitTiles (609-613), but in a separate array.
        platformLowerWallTiles = Enumerable.Range(609, 5).ToArray();

        topLeftPlatformFloorTile = 423;
        topRightPlatformFloorTile = 424;
        botLeftPlatformFloorTile = 455;
        botRightPlatformFloorTile = 456;

        leftPlatformNorthWallTile = 453;
        rightPlatformNorthWallTile = 449;
        platformEastWallTile = 514;
        platformWestWallTile = 515;

        leftPlatformWallTile = 453;
        rightPlatformWallTile = 449;

        platformWallTransitionTiles = Enumerable.Range(553,5).ToArray();
        platformWallLowerTransitionTiles = Enumerable.Range(585, 5).ToArray();

        // Dirt path set, stored in pathTileSets under its name at the end of this method.
        PathTileSet set = new PathTileSet(10, "dirt", Tile.TerrainMaterial.None);
        set.maxTileCount = 50;
        set.minTileCount = 6;
        set.newPathSpawnChance = 0.01f;
        set.minPathDist = 10;
        // Nine interior path tiles from three runs of three: 913-915, 945-947 and 977-979.
        set.pathTiles = Enumerable.Range(913, 3).Concat(Enumerable.Range(945, 3).Concat(Enumerable.Range(977, 3))).ToArray();

        set.topPathTiles = Enumerable.Range(881, 3).ToArray();
        set.botPathTiles = Enumerable.Range(1009, 3).ToArray();
        set.leftPathTiles = new int[] { 912, 944, 976 };
        set.rightPathTiles = new int[] { 916, 948, 980 };

        set.botRightPathTile = new int[] { 1012 };
        set.botLeftPathTile = new int[] { 1008 };
        set.topRightPathTile = new int[] { 884 };
        set.topLeftPathTile = new int[] { 880 };

        set.botRightCornerPathTile = 974;
        set.botLeftCornerPathTile = 975;
        set.topRightCornerPathTile = 1006;
        set.topLeftCornerPathTile = 1007;

        // Keyed by set.name, so another set with the same name shares this slot.
        pathTileSets[set.name] = set;
    }

    /// <summary>
    /// Handles a pit with exactly one pit tile above it when the AdjTileTest.WallNorthOffset1 check
    /// passes at this cell, and returns a random lower transition tile. Every other case falls
    /// through to the base logic with the same arguments.
    /// </summary>
    public override int PitToTileSetIDSubFunction(TileGrid tileGrid, int tileRow, int tileCol, int pitTilesAbove = 0, int pitTilesBelow = 0)
    {
        if(pitTilesAbove == 1 && AdjTileTest.WallNorthOffset1.Test(tileGrid, tileRow, tileCol))
        {
            return platformWallLowerTransitionTiles.GetRandomValue();
        }
        return base.PitToTileSetIDSubFunction(tileGrid, tileRow, tileCol, pitTilesAbove, pitTilesBelow);
    }

    /// <summary>
    /// Takes the base ID unchanged. When that ID is a lower-wall tile, this may also replace the
    /// Floor layer of the tile one row down with a matching floor edge, as a side effect on the
    /// grid.
    /// </summary>
    public override int TerrainTypeToTileSetID(Tile.TerrainType terrain, int tileRow, int tileCol, TileGrid tileGrid)
    {
        int tileSetID = base.TerrainTypeToTileSetID(terrain, tileRow, tileCol, tileGrid);
        if (lowerWallTiles.Contains(tileSetID))
        {
            // A wall on the bottom row has no tile below, so there is nothing to rewrite.
            if (!tileGrid.IsValidTile(tileRow + 1, tileCol))
                return tileSetID;

            Tile belowTile = tileGrid[tileRow + 1, tileCol];
            // A tile below that already has a pit override keeps its own floor.
            if (belowTile.pitOverrideType != Tile.FloorType.None)
                return tileSetID;

            // If either diagonal neighbour below is a pit, the floor below is left alone.
            if ((tileGrid.IsValidTile(tileRow + 1, tileCol + 1) && tileGrid[tileRow + 1, tileCol + 1].terrain == Tile.TerrainType.Pit) || (tileGrid.IsValidTile(tileRow + 1, tileCol - 1) && tileGrid[tileRow + 1, tileCol - 1].terrain == Tile.TerrainType.Pit))
                return tileSetID;

            int lowerWallFloor = 0;
            // Each lower-wall ID maps to its ID plus 32; for example, 101 becomes 133.
            switch (tileSetID)
            {
                case 98:
                    lowerWallFloor = 130;
                    break;
                case 99:
                    lowerWallFloor = 131;
                    break;
                case 100:
                    lowerWallFloor = 132;
                    break;
                case 101:
                    lowerWallFloor = 133;
                    break;
                case 102:
                    lowerWallFloor = 134;
                    break;
                case 103:
                    lowerWallFloor = 135;
                    break;
            }
            // The Floor layer must exist on the tile below, or the indexer lookup fails.
            belowTile.layers["Floor"].tileSetID = lowerWallFloor;
            // The floor piece is mirrored the same way as this tile's Wall layer.
            belowTile.layers["Floor"].flipX = tileGrid[tileRow, tileCol].layers["Wall"].flipX;
        }

        return tileSetID;
    }
}
