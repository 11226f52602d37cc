/*
 * Fills the tile-id tables inherited from CastleBaseTileSet with ids from this set's sheet and
 * registers one path tile set named "brokenPath". The two overrides post-process the base results.
 * The terrain lookup clears horizontal flipping on the Wall layer of the tile. The pit-floor
 * lookup replaces some platform edge ids with corner or side ids, based on which cardinal
 * neighbours are pit, impassable, wall or floor. Both lookups read arrays set in
 * InitTileSetMappings.
 */
using System.Linq;
using Chaos.ArrayExtensions;

public class LightningTileSet : CastleBaseTileSet
{
    /// <summary>
    /// Only carries the base result across the flip-clearing step in TerrainTypeToTileSetID.
    /// </summary>
    private int tempTileID;

    public LightningTileSet(string tileSetMaterialName) : base(tileSetMaterialName)
    { }

    public override void InitTileSetMappings()
    {
        floorVarChance = 0.15f;

        // floor tiles
        floorTiles = Enumerable.Range(163, 5).ToArray();
        // Range(start, count) gives consecutive ids, so Range(131, 5) is 131 to 135.
        topFloorTiles = Enumerable.Range(131, 5).ToArray();
        // This shares the floorTiles array instance, so a change to one changes both; midWallTiles
        // and platformWallTransitionTiles alias their arrays the same way.
        botFloorTiles = floorTiles;
		leftFloorTiles = new int[] {162, 194};
		rightFloorTiles = new int[] {171, 203};
        floorVarTiles = Enumerable.Range(195, 8).ToArray();

        topLeftFloorTile = 130;
        topRightFloorTile = 139;
        botLeftFloorTile = 322;
        botRightFloorTile = 331;

        topLeftCornerFloorTile = 648;
        topRightCornerFloorTile = 647;
        botLeftCornerFloorTile = 616;
        botRightCornerFloorTile = 615;

        // wall tiles
		wallTiles = Enumerable.Range(66, 6).ToArray();
		lowerWallTiles = Enumerable.Range(98, 6).ToArray();
        midWallTiles = wallTiles;
        
        topWallTiles = Enumerable.Range(34, 6).ToArray();
        topWallOverlayTiles = Enumerable.Range(2, 6).ToArray();
        
        botWallTiles = Enumerable.Range(354, 6).ToArray();

		rightWallTiles = new int[] {44, 76, 108, 140, 172};
		leftWallTiles = new int[] {33, 65, 97, 129, 161};

        topLeftWallTile = 302;
        topRightWallTile = 303;
        bottomLeftWallTile = 334;
        bottomRightWallTile = 335;

        topLeftCornerTile = 1;
        topRightCornerTile = 12;
        bottomLeftCornerTile = 353;
        bottomRightCornerTile = 364;

        // various litle types
		transparentTile = 1024;
        blackTile = 993;
		// platformLowerWallTiles below holds the same ids, 609 to 613, in a separate array.
		pitTiles = Enumerable.Range(609, 5).ToArray();
        pitOverrideTiles = new int[] {963, 995};
        // Reads blackTile at assignment time, so it must follow the blackTile line; it yields 993.
        overlayTiles = new int[] {blackTile};

        // platform floor tiles
        platformTopTiles = Enumerable.Range(418, 3).ToArray();
		platformBotTiles = Enumerable.Range(514, 3).ToArray();
		platformRightTiles = new int[] {453, 485};
		platformLeftTiles = new int[] {449, 481};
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

        // These reuse platform corner ids crosswise: 421 is platformTopRightTile and 417 is
        // platformTopLeftTile. Likewise, leftPlatformWallTile 453 and rightPlatformWallTile 449
        // are the first entries of platformRightTiles and platformLeftTiles.
        leftPlatformNorthWallTile = 421;
        rightPlatformNorthWallTile = 417;
        platformEastWallTile = 514;
        platformWestWallTile = 515;
        leftPlatformWallTile = 453;
		rightPlatformWallTile = 449;

		platformWallTransitionTiles = platformTopWallTiles;

        // path tiles
        PathTileSet pathTileSet = new PathTileSet(10, "brokenPath", Tile.TerrainMaterial.None);
        pathTileSet.maxTileCount = 20;
		pathTileSet.minTileCount = 6;
		pathTileSet.newPathSpawnChance = 0.007f;
		pathTileSet.minPathDist = 10;

		// Gives twelve entries, 429 to 431, 461 to 463 and 493 to 495, plus 461 three more times,
		// so 461 appears four times and a uniform pick lands on it one time in three.
		pathTileSet.pathTiles = Enumerable.Concat(Enumerable.Concat(Enumerable.Range(429, 3),
            Enumerable.Concat(Enumerable.Range(461, 3), Enumerable.Range(493, 3))), new int[] {461, 461, 461}).ToArray();
		pathTileSet.topPathTiles = Enumerable.Range(397, 3).ToArray();
		pathTileSet.botPathTiles = Enumerable.Range(525, 3).ToArray();
		pathTileSet.leftPathTiles = new int[] {428, 460, 492};
		pathTileSet.rightPathTiles = new int[] {432, 464, 496};
		pathTileSet.botRightPathTile = new int[] {528};
		pathTileSet.botLeftPathTile = new int[] {524};
		pathTileSet.topRightPathTile = new int[] {400};
		pathTileSet.topLeftPathTile = new int[] {396};
		pathTileSet.botRightCornerPathTile = 490;
		pathTileSet.botLeftCornerPathTile = 491;
		pathTileSet.topRightCornerPathTile = 522;
		pathTileSet.topLeftCornerPathTile = 523;

        // Stored under its name; calling this method again replaces the entry.
        pathTileSets[pathTileSet.name] = pathTileSet;
    }

    /// <summary>
    /// Keeps the base id and then forces the Wall layer's flipX off as a side effect on the grid,
    /// so MeshGenerator.InitUVs does not mirror wall UVs for tiles mapped here.
    /// </summary>
    public override int TerrainTypeToTileSetID(Tile.TerrainType terrain, int tileRow, int tileCol, TileGrid tileGrid)
    {
        tempTileID = base.TerrainTypeToTileSetID(terrain, tileRow, tileCol, tileGrid);

        if (tileGrid[tileRow, tileCol].layers["Wall"].flipX)
        {
            tileGrid[tileRow, tileCol].layers["Wall"].flipX = false;
        }

        return tempTileID;
    }

    /// <summary>
    /// Starts from the base id and applies ordered checks, where the first match returns. A pit to
    /// the north or south settles most cases first, then the left and right platform floor ids,
    /// then the bottom floor ids.
    /// </summary>
    public override int PitFloorToTileSetID(int tileRow, int tileCol, TileGrid tileGrid)
    {
        MapOrdinalDirections adjacentPits = GetAdjacentTerrainDirs(tileRow, tileCol, tileGrid, Tile.TerrainType.Pit);
        MapDirections adjPitsCardinal = Globals.OrdinalToCardinalDir(adjacentPits);

        MapDirections adjTilesCardinal = Globals.OrdinalToCardinalDir(
            GetAdjacentTerrainDirs(tileRow, tileCol, tileGrid, Tile.TerrainNoneImpassable));
        MapDirections adjWallsCardinal = Globals.OrdinalToCardinalDir(
            GetAdjacentTerrainDirs(tileRow, tileCol, tileGrid, Tile.TerrainType.Wall));
        MapDirections adjFloorsCardinal = Globals.OrdinalToCardinalDir(
            GetAdjacentTerrainDirs(tileRow, tileCol, tileGrid, Tile.TerrainType.Floor));

        int tileSetID = base.PitFloorToTileSetID(tileRow, tileCol, tileGrid);

        // With a pit to the north, only ids from platformTopTiles can change. For example, base
        // 419 with a wall to the west becomes 417. With neither west nor east blocked, the id
        // falls through to the later checks.
        if ((adjPitsCardinal & MapDirections.North) == MapDirections.North)
        {
            if (!platformTopTiles.Contains(tileSetID))
            {
                return tileSetID;
            }
            else if ((adjTilesCardinal & MapDirections.West) == MapDirections.West
                    || (adjWallsCardinal & MapDirections.West) == MapDirections.West)
            {
                return platformTopLeftTile;
            }
            else if ((adjTilesCardinal & MapDirections.East) == MapDirections.East
                    || (adjWallsCardinal & MapDirections.East) == MapDirections.East)
            {
                return platformTopRightTile;
            }
        }

        // Mirrors the north case for platformBotTiles, using the bottom corners 513 and 517.
        if ((adjPitsCardinal & MapDirections.South) == MapDirections.South)
        {
            if (!platformBotTiles.Contains(tileSetID))
            {
                return tileSetID;
            }
            else if ((adjTilesCardinal & MapDirections.West) == MapDirections.West
                    || (adjWallsCardinal & MapDirections.West) == MapDirections.West)
            {
                return platformBotLeftTile;
            }
            else if ((adjTilesCardinal & MapDirections.East) == MapDirections.East
                    || (adjWallsCardinal & MapDirections.East) == MapDirections.East)
            {
                return platformBotRightTile;
            }
        }

        // A left corner id (423 or 455) with floor both north and south, and impassable terrain
        // east or west, becomes a random right-side tile, 453 or 485.
        if (tileSetID == topLeftPlatformFloorTile || tileSetID == botLeftPlatformFloorTile)
        {
            if ((adjFloorsCardinal & MapDirections.North) == MapDirections.North
                    && (adjFloorsCardinal & MapDirections.South) == MapDirections.South)
            {
                if ((adjTilesCardinal & MapDirections.East) == MapDirections.East
                        || (adjTilesCardinal & MapDirections.West) == MapDirections.West)
                {
                    return platformRightTiles.GetRandomValue();
                }
            }
        }

        // This is the same test for the right corner ids 424 and 456, which become a random
        // left-side tile, 449 or 481.
        if (tileSetID == topRightPlatformFloorTile || tileSetID == botRightPlatformFloorTile)
        {
            if ((adjFloorsCardinal & MapDirections.North) == MapDirections.North
                    && (adjFloorsCardinal & MapDirections.South) == MapDirections.South)
            {
                if ((adjTilesCardinal & MapDirections.East) == MapDirections.East
                        || (adjTilesCardinal & MapDirections.West) == MapDirections.West)
                {
                    return platformLeftTiles.GetRandomValue();
                }
            }
        }

        // A bottom corner id that was not replaced above, with floor east and west and a wall
        // north, becomes a random platform top tile from 418 to 420.
        if (tileSetID == botLeftPlatformFloorTile || tileSetID == botRightPlatformFloorTile)
        {
            if ((adjFloorsCardinal & MapDirections.East) == MapDirections.East
                    && (adjFloorsCardinal & MapDirections.West) == MapDirections.West
                    && (adjWallsCardinal & MapDirections.North) == MapDirections.North)
            {
                return platformTopTiles.GetRandomValue();
            }
        }

        return tileSetID;
    }
}
