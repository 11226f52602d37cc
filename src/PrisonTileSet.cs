/*
 * Supplies the prison tileset's tile ids and two neighbour-aware id overrides on top of the
 * TileSet base. InitTileSetMappings fills the inherited id fields and arrays. It has to run before
 * either override, because they read topWallTiles, topFloorTiles and midWallTiles. Each override
 * checks a neighbouring row of the tile map, derives an id from the neighbour's id with an offset
 * of 32, and otherwise defers to the base class.
 */
using UnityEngine;
using Chaos.ArrayExtensions;
using Chaos.TileMapExtensions;
using System.Linq;

public class PrisonTileSet : TileSet 
{

    public PrisonTileSet(string tileSetMaterialName) : base(tileSetMaterialName) 
    {
    }

    #region Tileset Helper functions

    public override void InitTileSetMappings()
    {

        // <<<<<<<< NOTE >>>>>>>>
        // You MUST set all tile ids based on tileset image.  

        //Floor tile setting (optional)
        floorVarChance = 0.33f;
        floorTiles = new int[] { 196, 196, 227, 228 };
        // Range(start, count) yields count consecutive ids, so this is 131 to 138; the wall
        // override matches floor ids against this set.
        topFloorTiles = Enumerable.Range(131, 8).ToArray();
        botFloorTiles = Enumerable.Range(323, 8).ToArray();
        leftFloorTiles = new int[] { 162, 194, 226, 258, 290    };
        rightFloorTiles = new int[] { 171, 203, 235, 267, 299   };
        floorVarTiles = new int[] { 197, 198, 199, 229, 230, 231, 232   };
        // Appends 260 to 264, 292 to 296 and 163 to 170 to the seven listed ids, giving 25
        // variation ids.
        floorVarTiles = floorVarTiles.ToList().Concat(Enumerable.Range(260, 5)).Concat(Enumerable.Range(292, 5)).Concat(Enumerable.Range(163, 8)).ToArray();
        topLeftFloorTile = 130;
        topRightFloorTile = 139;
        botLeftFloorTile = 322;
        botRightFloorTile = 331;
        topLeftCornerFloorTile = 648;
        topRightCornerFloorTile = 647;
        botLeftCornerFloorTile = 616;
        botRightCornerFloorTile = 615;

        wallTiles = Enumerable.Range(66, 10).ToArray();     // Higher walls
        // Covers 98 to 107; a wall id derived from a top floor tile by subtracting 32 lands here,
        // e.g. 133 gives 101.
        lowerWallTiles = Enumerable.Range(98, 10).ToArray();     // Add an empty tile row or 2 then add the Lower set to the tileSet to use it.

        // Both fields refer to the same array object, so changing an element through one changes
        // it through the other.
        midWallTiles = wallTiles;

        topWallTiles = Enumerable.Range(34, 6).ToArray();
        // Ids 2 to 7 sit exactly 32 below the top wall ids 34 to 39, which is the offset the
        // overlay override relies on.
        topWallOverlayTiles = Enumerable.Range(2, 6).ToArray();   // the one above the top wall
        botWallTiles = Enumerable.Range(354, 6).ToArray();

        rightWallTiles = new int[] { 44, 76, 108, 140, 172  };
        leftWallTiles = new int[] { 33, 65, 97, 129, 161    };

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

        pitTiles = new int[] { 609 };

        // overlay 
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
        platformLowerWallTiles = Enumerable.Range(609, 5).ToArray();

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
    }

    // <<<<<<<< NOTE >>>>>>>>
    // Function maps Overlay Types to Tileset id. 

    public override int OverlayTypeToTileSetID(Tile.OverlayType overlay, int tileRow = 0, int
     tileCol = 0, Tile[,] tileMap = null)
    {
        // Overlay wall row must match wall row
        if (overlay == Tile.OverlayType.TopWall && tileMap.IsValidTile(tileRow + 1, tileCol) && tileMap[tileRow + 1, tileCol].terrain == Tile.TerrainType.Wall &&
                topWallTiles.Contains(tileMap[tileRow + 1, tileCol].layers["Wall"].tileSetID))
        {
            // For example, a wall below with id 35 yields overlay id 3, which is inside
            // topWallOverlayTiles.
            return tileMap[tileRow + 1, tileCol].layers["Wall"].tileSetID - 32; // 32 to use the lower wall id
        }
        else
            return base.OverlayTypeToTileSetID(overlay, tileRow, tileCol, tileMap);
    }

    // Function maps Terrain Type to TileSet id.
    public override int TerrainTypeToTileSetID(Tile.TerrainType terrain, int tileRow, int tileCol, Tile[,] tileMap)
    {
        // Zero means no prison-specific id was chosen; none of the ids derived here can be zero,
        // so it works as a sentinel.
        int result = 0;

        if (terrain == Tile.TerrainType.Wall)
        {
            // A wall directly above a top-edge floor tile takes that floor id minus 32.
            if (tileMap.IsValidTile(tileRow + 1, tileCol) && tileMap[tileRow + 1, tileCol].terrain == Tile.TerrainType.Floor
                && topFloorTiles.Contains(tileMap[tileRow + 1, tileCol].layers["Floor"].tileSetID))
            {
                result = tileMap[tileRow + 1, tileCol].layers["Floor"].tileSetID - 32; // 32 to use the lower wall id
            }
            else if (tileMap.IsValidTile(tileRow - 1, tileCol))   // Make wall random if row looking at is just an overlay
            {
                // This is reached only when the floor-below rule did not match; a wall under a
                // bottom-left or bottom-right wall overlay gets a random mid wall id from 66 to
                // 75.
                if (tileMap[tileRow - 1, tileCol].overlay == Tile.OverlayType.BottomLeftWall || tileMap[tileRow - 1, tileCol].overlay == Tile.OverlayType.BottomRightWall)
                    result = midWallTiles.GetRandomValue();
            }
        }

        // Every other case, including walls matching neither rule and all non-wall terrain, uses
        // the base mapping.
        if (result == 0)
            result = base.TerrainTypeToTileSetID(terrain, tileRow, tileCol, tileMap);

        return result;
    }

    #endregion
}
