/*
 * Draws grid metadata with a few fixed tile ids instead of artwork. Each terrain table points at
 * one floor id or one wall id. The terrain and overlay lookups return transparentTile.
 * GetTilePositionInGrid replaces the tile's stored id according to displayMode: a doodad marker,
 * one tile per terrain kind, an obstacle marker or an overlay marker. When the chosen mode does
 * not apply to the tile, the stored id is kept.
 */
using UnityEngine;

public class MetaDataTileSet : TileSet
{
    /// <summary>
    /// GetTilePositionInGrid has no branch for Connection, so in that mode the stored id is used
    /// unchanged.
    /// </summary>
    public enum DisplayMode { Doodad, Terrain, Overlay, Obstacle, Connection }
    public DisplayMode displayMode;

    // single tile types used as the only option for each terrain mapping, normally palette swapped
        // includes everything but floor variants, connections aren't ready yet.
    private int doodadTile = 17;
    private int floorTile = 9;
    private int wallTile = 10;
    private int impassibleTile = 11;
    private int pitTile = 12;
    /// <summary>
    /// Uses the same id, 11, as impassibleTile, so the two draw identically.
    /// </summary>
    private int obstacleTile = 11;
    private int overlayTile = 13;

    public MetaDataTileSet(string tileSetMaterialName,
                           DisplayMode displayMode = DisplayMode.Doodad) : base(tileSetMaterialName)
    {
        this.displayMode = displayMode;
    }

    public override void InitTileSetMappings()
    {
        transparentTile = 57;
        // Black and transparent requests resolve to the same id, 57.
        blackTile = transparentTile;

        // floorVarTiles is also just floorTile, so floor variation could not change the result
        // even with a nonzero chance.
        floorVarChance = 0f;
        
        // floor tiles
        floorTiles = new int[] {floorTile};
        topFloorTiles = floorTiles;
        botFloorTiles = floorTiles;
        leftFloorTiles = floorTiles;
        rightFloorTiles = floorTiles;
        floorVarTiles = floorTiles;
        floorVarTiles = floorTiles;
        topLeftFloorTile = floorTile;
        topRightFloorTile = floorTile;
        botLeftFloorTile = floorTile;
        botRightFloorTile = floorTile;

        topLeftCornerFloorTile = floorTile;
        topRightCornerFloorTile = floorTile;
        botLeftCornerFloorTile = floorTile;
        botRightCornerFloorTile = floorTile;

        // wall tiles
        wallTiles = new int[] {wallTile};
        lowerWallTiles = wallTiles;
        midWallTiles = wallTiles;
        
        topWallTiles = wallTiles;
        topWallOverlayTiles = wallTiles;
        
        botWallTiles = wallTiles;

        rightWallTiles = wallTiles;
        leftWallTiles = wallTiles;

        topLeftWallTile = wallTile;
        topRightWallTile = wallTile;
        bottomLeftWallTile = wallTile;
        bottomRightWallTile = wallTile;

        topLeftCornerTile = wallTile;
        topRightCornerTile = wallTile;
        bottomLeftCornerTile = wallTile;
        bottomRightCornerTile = wallTile;

        // various tiles types
		overlayTiles = new int[] {overlayTile};

        // platform floor tiles
        platformTopTiles = floorTiles;
		platformBotTiles = floorTiles;
		platformRightTiles = floorTiles;
		platformLeftTiles = floorTiles;
		platformTopLeftTile = floorTile;
		platformTopRightTile = floorTile;
		platformBotLeftTile = floorTile;
		platformBotRightTile = floorTile;

		platformTopWallTiles = wallTiles;
        platformMidWallTiles = wallTiles;
		platformLowerWallTiles = wallTiles;

        topLeftPlatformFloorTile = floorTile;
        topRightPlatformFloorTile = floorTile;
        botLeftPlatformFloorTile = floorTile;
        botRightPlatformFloorTile = floorTile;

        leftPlatformNorthWallTile = wallTile;
        rightPlatformNorthWallTile = wallTile;
        platformEastWallTile = wallTile;
        platformWestWallTile = wallTile;
        leftPlatformWallTile = wallTile;
        rightPlatformWallTile = wallTile;
    }

    /// <summary>
    /// Ids are 1-based and laid out row by row across the sheet width. For example, with a width of
    /// 8, id 17 gives rowIdx 16/8 = 2 and colIdx 16 - 16 = 0, which returns (0, 2) as (column,
    /// row).
    /// </summary>
    public override Vector2 GetTilePositionInGrid(Tile tile, string tileLayerName, int tileRow = 0,
        int tileCol = 0, TileGrid tileGrid = null, bool writeTileSetIDToTile = false)
    {
        int position = tile.layers[tileLayerName].tileSetID;

        if (displayMode == DisplayMode.Doodad)
        {
            // In Doodad mode, a tile without a doodad keeps its stored id.
            if (tile.hasDoodad)
            {
                position = doodadTile;
            }
        }
        else if (displayMode == DisplayMode.Terrain)
        {
            // Terrain kinds other than Floor, Wall and Pit keep their stored id.
            switch(tile.terrain)
            {
                case Tile.TerrainType.Floor:
                    position = floorTile;
                    break;
                case Tile.TerrainType.Wall:
                    position = wallTile;
                    break;
                case Tile.TerrainType.Pit:
                    position = pitTile;
                    break;
            }
        }
        else if (displayMode == DisplayMode.Obstacle)
        {
            if (tile.obstacle)
            {
                position = obstacleTile;
            }
        }
        else if (displayMode == DisplayMode.Overlay)
        {
            if (tile.overlay != Tile.OverlayType.None)
            {
                position = overlayTile;
            }
        }

        int rowIdx = ((position - 1)/width);
        int colIdx = position - 1 - rowIdx*width;

        // Writing the substituted id back means later reads of the layer see the marker id, not
        // the one the mappings produced.
        if (writeTileSetIDToTile)
        {
            tile.layers[tileLayerName].tileSetID = position;
        }

        return new Vector2(colIdx, rowIdx);
    }

    /// <summary>
    /// Ignores its arguments, so every overlay maps to the transparent id.
    /// </summary>
    public override int OverlayTypeToTileSetID(Tile.OverlayType overlay, int tileRow = 0,
        int tileCol = 0, TileGrid tileGrid = null)
    {
        return transparentTile;
    }

    /// <summary>
    /// Every terrain maps to the transparent id, so only displayMode substitution makes tiles
    /// visible.
    /// </summary>
    public override int TerrainTypeToTileSetID(Tile.TerrainType terrain, int tileRow, int tileCol,
                                               TileGrid tileGrid)
    {
        return transparentTile;
    }
}
