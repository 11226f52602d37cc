/*
 * Fills in tile index tables for the final boss area after the castle base mappings are set, so
 * these values replace the base ones.
 */
using UnityEngine;
using System.Linq;

public class FinalBossTileSet : CastleBaseTileSet
{
    // unique tiles
    private int[] platformPitTransitionTiles, pitLeftWallTiles, pitRightWallTiles;
    private int platformPitTopLeftCornerTile, platformPitTopRightCornerTile;
    private int platWallToPitBotLeftCornerTile, platWallToPitBotRightCornerTile;
    public FinalBossTileSet(string tileSetMaterialName) : base(tileSetMaterialName) 
    {
    }
    public override void InitTileSetMappings()
    {
        base.InitTileSetMappings();

        // Enumerable.Range(start, count) yields count consecutive indices, so floor tiles are 163
        // to 168 and top floor tiles are 131 to 135.
        floorTiles = Enumerable.Range(163, 6).ToArray();
        topFloorTiles = Enumerable.Range(131, 5).ToArray();
        leftFloorTiles = new int[] { 162, 194 };
        rightFloorTiles = new int[] { 171, 203 };
        floorVarChance = 0;
        topLeftFloorTile = 130;
        topRightFloorTile = 139;
        topLeftCornerFloorTile = 207;
        topRightCornerFloorTile = 206;

        wallTiles = Enumerable.Range(67, 4).ToArray();
        lowerWallTiles = Enumerable.Range(99, 4).ToArray();
        // Assigned by reference, so midWallTiles and wallTiles are the same array object.
        midWallTiles = wallTiles;
        topWallTiles = Enumerable.Range(35, 4).ToArray();
        topWallOverlayTiles = Enumerable.Range(2, 5).ToArray();
        // Seven entries: 355 to 359, followed by 355 and 356 again.
        botWallTiles = Enumerable.Concat(Enumerable.Range(355, 5), Enumerable.Range(355, 2)).ToArray();
        // 108 and 140 each appear twice on the right, as do 97 and 129 on the left.
        rightWallTiles = new int[] { 108, 108, 140, 140, 172, 204 };
        leftWallTiles = new int[] { 97, 97, 129, 129, 161, 193 };

        blackTile = 993;

        pitTiles = new int[] { 705 };
        pitOverrideTiles = new int[] { 553, 554 };
    }    
}
