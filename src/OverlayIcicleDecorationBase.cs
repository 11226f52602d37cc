/*
 * Provides icicle variants over an OverlayDoodad and WallDoodad3 pair, along with the tests its
 * subclasses share. Those tests require no overlay doodad, no WallDoodad4 doodad, and wall in row
 * 1. Subclass constructors run after this one, so their tests follow these in the list.
 */
using UnityEngine;

public class OverlayIcicleDecorationBase : Decoration
{
	public OverlayIcicleDecorationBase() : base()
	{
        // The first five variants each use a 2-by-1 grid that matches the two layer rows.
        TileSetIDGridDecoTemplate gridDecoTemplate = new TileSetIDGridDecoTemplate("OverlayDoodad", "IceTileSet", new string[,] { { "OverlayDoodad" }, { "WallDoodad3" } });
		this.gridDecoGroups.Add("Icicle0_2x1", gridDecoTemplate.Factory(new int[,] { { 769 }, { 801 } }));
		this.gridDecoGroups.Add("Icicle1_2x1", gridDecoTemplate.Factory(new int[,] { { 770 }, { 802 } }));
		this.gridDecoGroups.Add("Icicle2_2x1", gridDecoTemplate.Factory(new int[,] { { 771 }, { 803 } }));
		this.gridDecoGroups.Add("Icicle3_2x1", gridDecoTemplate.Factory(new int[,] { { 772 }, { 804 } }));
		this.gridDecoGroups.Add("Icicle4_2x1", gridDecoTemplate.Factory(new int[,] { { 773 }, { 805 } }));
		// This variant's grid has one row, while the template has two layer rows.
		this.gridDecoGroups.Add("Icicle_1x1", gridDecoTemplate.Factory(new int[,] { { 774 } }));

        this.placementTests.Add(HasDoodadTest.NoOverlayDoodadSetTest);
        this.placementTests.Add(HasDoodadTest.NoWallDoodad4SetTest);

        TerrainTypeTest terrainTest = new TerrainTypeTest(Tile.TerrainType.Wall);
		terrainTest.conditionalRow = 1;
		this.placementTests.Add(terrainTest);
	}
}
