/*
 * Places two-column vine overlays on the EarthTileSet OverlayDoodad layer along left walls, with
 * spawnChance 1 and no auto tiler.
 */
using UnityEngine;

public class LeftSideWallVineDecoration : Decoration
{
    public LeftSideWallVineDecoration() : base()
    {
        spawnChance = 1;
        TileSetIDGridDecoTemplate overlayTemplate = new TileSetIDGridDecoTemplate("OverlayDoodad", tileSetName: "EarthTileSet");

        // Grids are rows by columns: Vine_0 is 3 rows by 2 columns, Vine_1 and Vine_2 are 4 by 2,
        // and Vine_3 is a single 1-by-2 row.
        gridDecoGroups.Add("Vine_0", overlayTemplate.Factory(new int[,] { { 865 , 866 }, { 771 , 772 }, { 929, 930 } }));
        gridDecoGroups.Add("Vine_1", overlayTemplate.Factory(new int[,] { { 865 , 866 }, { 803 , 804 }, { 835 , 836 }, { 929, 930 } }));
        gridDecoGroups.Add("Vine_2", overlayTemplate.Factory(new int[,] { { 865 , 866 }, { 867 , 868 }, { 899 , 900 }, { 929, 930 } }));
        gridDecoGroups.Add("Vine_3", overlayTemplate.Factory(new int[,] { { 771, 772 } }));

        placementTests.Add(HasDoodadTest.NoOverlayDoodadSetTest);
        // Column 0 must carry the LeftWall overlay, while column 1 only has to be wall or floor
        // terrain.
        placementTests.Add(new OverlayTypeTest(OverlayTypeTest.LeftWall) { conditionalCol = 0 });
        placementTests.Add(new CompositeTileGridTest(TerrainTypeTest.WallOrFloor) { conditionalCol = 1 });
    }
}
