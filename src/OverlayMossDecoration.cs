/*
 * Places moss overlay grids along the top row of walls on the EarthTileSet OverlayDoodad layer,
 * with a 0.4 spawn chance. Placement needs no overlay doodad, no WallDoodad4, the TopWallRow0
 * overlay, and Wall terrain at row 1. The grids are written through an OverlayDoodad auto tiler
 * that includes hallways, whose test group gets a row test built from row 0 with an Equals
 * comparison.
 */
using UnityEngine;

public class OverlayMossDecoration : Decoration
{
	public OverlayMossDecoration() : base()
	{
        spawnChance = .4f;

        TileSetIDGridDecoTemplate overlayTemplate = new TileSetIDGridDecoTemplate("OverlayDoodad", tileSetName: "EarthTileSet");

        // Each grid fills its first row completely, is 3 to 5 columns wide and 2 or 3 rows tall;
        // Moss_3 and Moss_5 hold identical IDs.
        gridDecoGroups.Add("Moss_0", overlayTemplate.Factory(new int[,] { { 769, 801, 802, 771 }, { 0, 833, 834, 0 }, { 0, 865, 0, 0 } }));
        gridDecoGroups.Add("Moss_1", overlayTemplate.Factory(new int[,] { { 769, 803, 806, 771 }, { 0, 835, 0, 0 }, { 0, 867, 0, 0 } }));
        gridDecoGroups.Add("Moss_2", overlayTemplate.Factory(new int[,] { { 769, 802, 771 }, { 0, 834, 0 } }));
        gridDecoGroups.Add("Moss_3", overlayTemplate.Factory(new int[,] { { 769, 801, 771 }, { 0, 833, 0 }, { 0, 865, 0 } }));
        gridDecoGroups.Add("Moss_4", overlayTemplate.Factory(new int[,] { { 769, 801, 802, 803, 771 }, { 0, 833, 834, 835, 0 }, { 0, 865, 0, 867, 0 } }));
        gridDecoGroups.Add("Moss_5", overlayTemplate.Factory(new int[,] { { 769, 801, 771 }, { 0, 833, 0 }, { 0, 865, 0 } }));

        placementTests.Add(HasDoodadTest.NoOverlayDoodadSetTest);
        placementTests.Add(HasDoodadTest.NoWallDoodad4SetTest);
        placementTests.Add(OverlayTypeTest.TopWallRow0);
        // Despite its name, this test requires Wall terrain, and it is attached to row 1 through
        // conditionalRow.
        TerrainTypeTest floorRowTest = new TerrainTypeTest(Tile.TerrainType.Wall) { conditionalRow = 1 };
        placementTests.Add(floorRowTest);

        AutoTiler mossTiler = new AutoTiler(includeHallways: true, tileLayerName: "OverlayDoodad");
        mossTiler.testGroup.Add(new TileGridRowTest(0, true, IntComparisonType.Equals));
        autoTilers.Add(mossTiler);
    }
}
