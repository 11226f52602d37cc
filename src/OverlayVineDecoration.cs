/*
 * Places vine overlay grids along the top row of walls on the EarthTileSet OverlayDoodad layer,
 * with a 0.5 spawn chance. Placement needs no overlay doodad, no WallDoodad4, the TopWallRow0
 * overlay, and Wall terrain at row 1. The grids are written through an OverlayDoodad auto tiler
 * that includes hallways, whose test group gets a row-0 Equals row test.
 */
using UnityEngine;

public class OverlayVineDecoration : Decoration
{
	public OverlayVineDecoration() : base()
    {
        spawnChance = .5f;

        TileSetIDGridDecoTemplate overlayTemplate = new TileSetIDGridDecoTemplate("OverlayDoodad", tileSetName: "EarthTileSet");

        // Each grid fills its first row completely, is 3 to 5 columns wide and 2 or 3 rows tall;
        // Vine_3 and Vine_5 hold identical IDs.
        gridDecoGroups.Add("Vine_0", overlayTemplate.Factory(new int[,] { { 641, 673,674, 643}, { 0, 705, 706, 0 }, { 0, 737, 0, 0 } }));
        gridDecoGroups.Add("Vine_1", overlayTemplate.Factory(new int[,] { { 641, 675, 678, 643 }, { 0, 707, 0, 0 }, { 0, 739, 0, 0 } }));
        gridDecoGroups.Add("Vine_2", overlayTemplate.Factory(new int[,] { { 641, 674, 643 }, { 0, 706, 0 } }));
        gridDecoGroups.Add("Vine_3", overlayTemplate.Factory(new int[,] { { 641, 673, 643 }, { 0, 705, 0 }, { 0, 737, 0 } }));
        gridDecoGroups.Add("Vine_4", overlayTemplate.Factory(new int[,] { { 641, 673, 674, 675, 643 }, { 0, 705, 706, 707, 0 }, { 0, 737, 0, 739, 0 } }));
        gridDecoGroups.Add("Vine_5", overlayTemplate.Factory(new int[,] { { 641, 673, 643 }, { 0, 705, 0 }, { 0, 737, 0 } }));

        placementTests.Add(HasDoodadTest.NoOverlayDoodadSetTest);
        placementTests.Add(HasDoodadTest.NoWallDoodad4SetTest);
        placementTests.Add(OverlayTypeTest.TopWallRow0);
        // Despite its name, this test requires Wall terrain, and it is attached to row 1 through
        // conditionalRow.
        TerrainTypeTest floorRowTest = new TerrainTypeTest(Tile.TerrainType.Wall) { conditionalRow = 1 };
        placementTests.Add(floorRowTest);

        AutoTiler vineTiler = new AutoTiler(includeHallways: true, tileLayerName: "OverlayDoodad");
        vineTiler.testGroup.Add(new TileGridRowTest(0, true, IntComparisonType.Equals));
        autoTilers.Add(vineTiler);
    }
}
