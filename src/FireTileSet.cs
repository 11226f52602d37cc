/*
 * Supplies the fire variant of the castle tile set. InitTileSetMappings first lets
 * CastleBaseTileSet fill its defaults, then overwrites the floor, wall, pit and platform
 * tile-index arrays and registers one broken-path PathTileSet. PitToTileSetIDSubFunction later
 * picks a tile index for a cell from how many pit tiles lie above and below it. It reads the
 * fire-only pit-edge fields that the initializer sets, so the initializer must have run before any
 * lookup. Zero, one and two pits above map to the three platform wall rows, exactly three to the
 * pit's top edge, and more to pit side walls, bottom corners or plain pit.
 */
using System;
using System.Linq;
using Chaos;
using UnityEngine;

public class FireTileSet : CastleBaseTileSet
{
    public FireTileSet(string tileSetMaterialName)
        : base(tileSetMaterialName)
    {
    }

    /// <summary>
    /// Fire-only tile indices where the platform wall meets the pit. They are assigned in
    /// InitTileSetMappings and read only when a cell has exactly three pit tiles above it.
    /// </summary>
    private int[] platformPitTransitionTiles;

    /// <summary>
    /// Side-wall choices for deep pit cells. pitLeftWallTiles is picked when the cell at row
    /// tileRow - 3, column tileCol - 1 is floor or has an overlay. pitRightWallTiles is picked for
    /// the same test at column tileCol + 1.
    /// </summary>
    private int[] pitLeftWallTiles;
    private int[] pitRightWallTiles;
    /// <summary>
    /// Corner tiles for the pit's top edge. They are used with exactly three pits above when the
    /// direction flags from row tileRow - 1 show no pit on that side.
    /// </summary>
    private int platformPitTopLeftCornerTile;
    private int platformPitTopRightCornerTile;

    /// <summary>
    /// Bottom corners, used when more than three pits lie above and the neighbouring column has a
    /// northward pit run of exactly four.
    /// </summary>
    private int platWallToPitBotLeftCornerTile;
    private int platWallToPitBotRightCornerTile;

    public override void InitTileSetMappings()
    {
       
        // The base mapping runs first so every assignment below overrides its defaults; reversing
        // the order would let the base values win.
        base.InitTileSetMappings();

        //floor tiles
        floorTiles = Enumerable.Range(163, 6).ToArray();
        topFloorTiles = Enumerable.Range(131, 5).ToArray();
        // botFloorTiles holds the same array instance as floorTiles, so changing an element
        // through one changes the other.
        botFloorTiles = floorTiles;
        leftFloorTiles = new[] { 162, 194 };
        rightFloorTiles = new[] { 171, 203 };
        floorVarChance = 0.02f;
        floorVarTiles = Enumerable.Range(195, 7).Concat(new[] { 588, 589, 621 }).ToArray();

        topLeftFloorTile = 130;
        topRightFloorTile = 139;
        // Both bottom floor corners reuse 163, which is also the first entry of floorTiles.
        botLeftFloorTile = 163;
        botRightFloorTile = 163;

        topLeftCornerFloorTile = 207;
        topRightCornerFloorTile = 206;
        botLeftCornerFloorTile = 175;
        botRightCornerFloorTile = 174;

        //wall
        wallTiles = Enumerable.Range(67, 4).ToArray();
        lowerWallTiles = Enumerable.Range(99, 4).ToArray();
        midWallTiles = wallTiles;
        topWallTiles = Enumerable.Range(35, 4).ToArray();
        topWallOverlayTiles = Enumerable.Range(2, 5).ToArray();
        // Enumerable.Range(355, 2) adds 355 and 356 a second time, giving each two of the seven
        // slots. rightWallTiles and leftWallTiles below repeat entries the same way.
        botWallTiles = Enumerable.Range(355, 5).Concat(Enumerable.Range(355, 2)).ToArray();
        rightWallTiles = new[] { 108, 108, 140, 140, 172, 204 };
        leftWallTiles = new[] { 97, 97, 129, 129, 161, 193 };

        //other
        blackTile = 993;
        pitTiles = new[] { 705 };
        pitOverrideTiles = new[] {553, 554};

        //unique platform stuff
        platformTopTiles = Enumerable.Range(418, 3).ToArray();
        platformBotTiles = Enumerable.Range(514, 3).ToArray();
        platformRightTiles = new int[] { 453, 485 };
        platformLeftTiles = new int[] { 449, 481 };

        platformTopLeftTile = 417;
        platformTopRightTile = 421;
        platformBotLeftTile = 513;
        platformBotRightTile = 517;

        platformTopWallTiles = Enumerable.Range(546, 3).ToArray();
        platformMidWallTiles = Enumerable.Range(578, 3).ToArray();
        platformLowerWallTiles = Enumerable.Range(610, 3).ToArray();

        topLeftPlatformFloorTile = 423;
        topRightPlatformFloorTile = 424;
        botLeftPlatformFloorTile = 455;
        botRightPlatformFloorTile = 456;

        leftPlatformNorthWallTile = 487;
        rightPlatformNorthWallTile = 488;
        platformEastWallTile = 551;
        platformWestWallTile = 552;

        leftPlatformWallTile = 519;
        rightPlatformWallTile = 520;
        // This points at the very same array as platformTopWallTiles. The WallNorth branch of
        // PitToTileSetIDSubFunction therefore draws from the same indices as the plain top-row
        // branch.
        platformWallTransitionTiles = platformTopWallTiles;

        platformPitTransitionTiles = Enumerable.Range(642, 3).ToArray();

        pitLeftWallTiles = new[] { 550, 582, 614 };
        pitRightWallTiles = new[] { 422, 454, 486 };
        platformPitTopLeftCornerTile = 674;
        platformPitTopRightCornerTile = 675;

        platWallToPitBotLeftCornerTile = 708;
        platWallToPitBotRightCornerTile = 709;

        // The pathTiles list below ends with three more 462s, so 462 fills four of its twelve
        // entries.
        PathTileSet brokenPathTiles = new PathTileSet(10, "brokenPath", Tile.TerrainMaterial.None);
        brokenPathTiles.maxTileCount = 40;
        brokenPathTiles.minTileCount = 6;
        brokenPathTiles.newPathSpawnChance = .01f;
        brokenPathTiles.minPathDist = 8;
        brokenPathTiles.pathTiles = Enumerable.Range(430, 3).Concat(Enumerable.Range(462, 3)).Concat(Enumerable.Range(494, 3)).Concat(new int[] { 462, 462, 462 }).ToArray();
        brokenPathTiles.topPathTiles = Enumerable.Range(398, 3).ToArray();
        brokenPathTiles.botPathTiles = Enumerable.Range(526, 3).ToArray();
        brokenPathTiles.leftPathTiles = new[] { 429, 461, 493 };
        brokenPathTiles.rightPathTiles = new[] { 433, 465, 497 };
        brokenPathTiles.botRightPathTile = new[] { 529 };
        brokenPathTiles.botLeftPathTile = new[] { 525 };
        brokenPathTiles.topRightPathTile = new[] { 401 };
        brokenPathTiles.topLeftPathTile = new[] { 397 };
        brokenPathTiles.botRightCornerPathTile = 491;
        brokenPathTiles.botLeftCornerPathTile = 492;
        brokenPathTiles.topRightCornerPathTile = 523;
        brokenPathTiles.topLeftCornerPathTile = 524;

        // The set is stored under its own name, so the lookup key always matches
        // brokenPathTiles.name.
        pathTileSets[brokenPathTiles.name] = brokenPathTiles;
    }

    public override int PitToTileSetIDSubFunction(TileGrid tileGrid, int tileRow, int tileCol, int pitTilesAbove = 0, int pitTilesBelow = 0)
    {
        // With no pit above or below, a top platform wall tile is returned without inspecting any
        // neighbour.
        if (pitTilesAbove == 0 && pitTilesBelow == 0)
        {
            return platformTopWallTiles.GetRandomValue();
        }
        else
        {
            // These are the direction flags CheckAdjacentTiles returns for this cell with a pit
            // predicate. They are read only by the two corner tests in the three-above branch.
            MapOrdinalDirections pitDirections = CheckAdjacentTiles(tileRow, tileCol, tileGrid, x => x.terrain == Tile.TerrainType.Pit);
            switch (pitTilesAbove)
            {
                // Reached only when pitTilesBelow is non-zero, since the case where both counts
                // are zero already returned.
                case 0:
                    //plat top row
                    if (AdjTileTest.WallNorth.Test(tileGrid, tileRow, tileCol))
                    {
                        return platformWallTransitionTiles.GetRandomValue();
                    }
                    return platformTopWallTiles.GetRandomValue();
                case 1:
                    //plat mid row
                    return platformMidWallTiles.GetRandomValue();
                case 2:
                    //plat low row
                    return platformLowerWallTiles.GetRandomValue();
                // This covers three or more pits above, and also any negative count. A negative
                // count fails both the == 3 and > 3 tests below and ends at pitTiles.
                default:
                    // If row tileRow - 1 is outside the grid, this stays None, which makes both
                    // rightWallIsPit and leftWallIsPit true.
                    MapOrdinalDirections wallDirections = MapOrdinalDirections.None;
                    if (tileGrid.IsValidTile(tileRow - 1, tileCol))
                    {
                        wallDirections = CheckAdjacentTiles(tileRow - 1, tileCol, tileGrid, x => x.terrain == Tile.TerrainType.Pit);
                    }
                    bool rightWallIsPit = !wallDirections.HasFlag(MapOrdinalDirections.East) && !wallDirections.HasFlag(MapOrdinalDirections.NorthEast);
                    bool leftWallIsPit = !wallDirections.HasFlag(MapOrdinalDirections.West) && !wallDirections.HasFlag(MapOrdinalDirections.NorthWest);
                    if (pitTilesAbove == 3)
                    {
                        // Right is tested first, so when both sides qualify the top-right corner
                        // wins. For example, no valid row above and no East pit flag returns
                        // platformPitTopRightCornerTile.
                        if (rightWallIsPit && !pitDirections.HasFlag(MapOrdinalDirections.East))
                        {
                            return platformPitTopRightCornerTile;
                        }
                        if (leftWallIsPit && !pitDirections.HasFlag(MapOrdinalDirections.West))
                        {
                            return platformPitTopLeftCornerTile;
                        }
                        return platformPitTransitionTiles.GetRandomValue();
                    }
                    // Both checks look at row tileRow - 3 on the diagonal columns, and floor
                    // terrain or any overlay counts. The tileCol - 1 check is taken first, so
                    // pitLeftWallTiles wins when both hold.
                    bool pitLeftWall = tileGrid.IsValidTile(tileRow - 3, tileCol + 1)
                        && (tileGrid[tileRow - 3, tileCol + 1].terrain == Tile.TerrainType.Floor || tileGrid[tileRow - 3, tileCol + 1].overlay != Tile.OverlayType.None);
                    bool pitRightWall = tileGrid.IsValidTile(tileRow - 3, tileCol - 1)
                        && (tileGrid[tileRow - 3, tileCol - 1].terrain == Tile.TerrainType.Floor || tileGrid[tileRow - 3, tileCol - 1].overlay != Tile.OverlayType.None);
                    if (pitRightWall)
                    {
                        return pitLeftWallTiles.GetRandomValue();
                    }
                    if (pitLeftWall)
                    {
                        return pitRightWallTiles.GetRandomValue();
                    }


                    // Pit runs are counted in the North direction from each side neighbour. For
                    // example, pitTilesAbove 5, no match at tileRow - 3 and pitToRight exactly 4
                    // returns platWallToPitBotLeftCornerTile.
                    int pitToLeft = tileGrid.CountTilesInDir(tileRow, tileCol - 1, (t) => t.terrain == Tile.TerrainType.Pit, MapOrdinalDirections.North, false, 40, true);
                    int pitToRight = tileGrid.CountTilesInDir(tileRow, tileCol + 1, (t) => t.terrain == Tile.TerrainType.Pit, MapOrdinalDirections.North, false, 40, true);
                    if (pitTilesAbove > 3 && pitToRight == 4)
                    {
                        return platWallToPitBotLeftCornerTile;
                    }
                    if (pitTilesAbove > 3 && pitToLeft == 4)
                    {
                        return platWallToPitBotRightCornerTile;
                    }
                    // No edge case matched, so a plain pit tile is returned.
                    return pitTiles.GetRandomValue();
            }
        }
    }
}
