using System.Linq;
using Chaos.TileMapExtensions;
using Chaos.ArrayExtensions;

public class CastleBaseTileSet : TileSet
{
    public CastleBaseTileSet(string tileSetMaterialName)
        : base(tileSetMaterialName)
    {}

    public override void InitTileSetMappings()
    {
        base.InitTileSetMappings();

        //floor varitaions
        floorVarChance = 0.33f;  //33% for a floor variation to be used

        //floors     
        floorTiles = new int[] { 196, 196, 227, 228 };
        // Enumerable.Range(131, 8) gives IDs 131 through 138, between topLeftFloorTile 130 and
        // topRightFloorTile 139.
        topFloorTiles = Enumerable.Range(131, 8).ToArray();
        botFloorTiles = Enumerable.Range(323, 8).ToArray();
        leftFloorTiles = new int[] { 162, 194, 226, 258, 290 };
        rightFloorTiles = new int[] { 171, 203, 235, 267, 299 };        
        floorVarTiles = new int[] { 197, 198, 199, 229, 230, 231, 232 };
        // Adds 260-264, 292-296 and 163-170 to the listed variations, giving 25 entries in all.
        floorVarTiles = floorVarTiles.ToList().Concat(Enumerable.Range(260, 5)).Concat(Enumerable.Range(292, 5)).Concat(Enumerable.Range(163, 8)).ToArray();
        topLeftFloorTile = 130;//above floor and to the left
        topRightFloorTile = 139;//above floor and to the right
        botLeftFloorTile = 322;//below floor and to the left
        botRightFloorTile = 331;//below floor and to the right

        topLeftCornerFloorTile = 648;
        topRightCornerFloorTile = 647;
        botLeftCornerFloorTile = 616;
        botRightCornerFloorTile = 615;
        
        //main wall section                  
        wallTiles = Enumerable.Range(66, 10).ToArray();        
        lowerWallTiles = Enumerable.Range(98, 10).ToArray();
        // Mid walls share the same array as wallTiles, not a copy.
        midWallTiles = wallTiles;

        //exposed walls at top or bottom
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
       

        //special tiles
        transparentTile = 1024;
        blackTile = 993;

        //Foreground
        pitTiles = new int[] { 609 };
        // The overlay set holds only blackTile, so blackTile must be assigned before this line.
        overlayTiles = new int[] { blackTile };

        //platforms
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
    //Every tile set overrides OverlayTypeToTileSetID to resolve "special" cases
    //That need a more thorough inspection of the tile map.
    //One possible use case is to check when tiles are surrounded on the right and left by walls. (To create a transition area or something)
    public override int OverlayTypeToTileSetID(Tile.OverlayType overlay, int tileRow = 0, int tileCol = 0, Tile[,] tileMap = null)
    {
        //Detect "corner" areas and show dark wall above them
        if (overlay == Tile.OverlayType.TopWall && 
            tileMap.IsValidTile(tileRow + 1, tileCol) && 
            tileMap[tileRow + 1, tileCol].terrain == Tile.TerrainType.Wall && 
            topWallTiles.Contains(tileMap[tileRow + 1, tileCol].layers["Wall"].tileSetID))
        {
            // The wall tile one row below decides the overlay, using the ID 32 lower. For example,
            // top wall 34 gives 2, the first topWallOverlayTiles entry.
            return tileMap[tileRow + 1, tileCol].layers["Wall"].tileSetID - 32;
        }
        else
        {
            return base.OverlayTypeToTileSetID(overlay, tileRow, tileCol, tileMap);
        }
    }

    //example of advanced level generation overrides
    public override int TerrainTypeToTileSetID(Tile.TerrainType terrain, int tileRow, int tileCol, Tile[,] tileMap)
    {
        int tileID = 0;
        if (terrain == Tile.TerrainType.Wall)
        {
            //use corner tiles
            if (tileMap.IsValidTile(tileRow + 1, tileCol) && tileMap[tileRow + 1, tileCol].terrain == Tile.TerrainType.Floor && topFloorTiles.Contains(tileMap[tileRow + 1, tileCol].layers["Floor"].tileSetID))
            {
                // A wall above a top floor edge takes the ID 32 lower than that floor tile, so
                // floor 131 gives wall 99.
                tileID = tileMap[tileRow + 1, tileCol].layers["Floor"].tileSetID - 32;
            }
            else if(tileMap.IsValidTile(tileRow-1, tileCol))
            {
                // A wall below a bottom-left or bottom-right wall overlay takes a random mid-wall
                // tile.
                if( tileMap[tileRow - 1, tileCol].overlay == Tile.OverlayType.BottomLeftWall || tileMap[tileRow - 1, tileCol].overlay == Tile.OverlayType.BottomRightWall)
                {
                    tileID = midWallTiles.GetRandomValue();
                }
            }
        }
        //if no new tileID is set then use the base TerrainTypeToTileSetID method
        if (tileID == 0)
        {
            tileID = base.TerrainTypeToTileSetID(terrain, tileRow, tileCol, tileMap);
        }
        return tileID;
    }
}
