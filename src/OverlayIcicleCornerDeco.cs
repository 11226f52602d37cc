/*
 * Defines two icicle corner variants, each an OverlayDoodad cell above a WallDoodad3 cell, and
 * requires wall in row 1. The bottom-left and bottom-right subclasses add the overlay test.
 */
using UnityEngine;

public class OverlayIcicleCornerDeco : Decoration
{
	public OverlayIcicleCornerDeco() : base()
	{
        // Each Factory grid must be 2 rows by 1 column to match these layer names.
        TileSetIDGridDecoTemplate gridDecoTemplate = new TileSetIDGridDecoTemplate("OverlayDoodad", "IceTileSet", new string[,] { { "OverlayDoodad" }, { "WallDoodad3" } });
		this.gridDecoGroups.Add("IcicleCorner0", gridDecoTemplate.Factory(new int[,] { { 705 }, { 737 } }));
		this.gridDecoGroups.Add("IcicleCorner1", gridDecoTemplate.Factory(new int[,] { { 706 }, { 738 } }));

		TerrainTypeTest terrainTest = new TerrainTypeTest(Tile.TerrainType.Wall);
		terrainTest.conditionalRow = 1;
		this.placementTests.Add(terrainTest);
	}
}
