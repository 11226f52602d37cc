/*
 * Defines a two-cell snow variant on the Wall layer. It requires wall with no wall doodad and
 * floor to the south at row -1, and the left and right subclasses add the neighbour test.
 */
using UnityEngine;

public class WallCornerSnowDecorationBase : Decoration
{
	public WallCornerSnowDecorationBase() : base()
	{
		TileSetIDGridDecoTemplate template = new TileSetIDGridDecoTemplate("Wall", "IceTileSet");
		this.gridDecoGroups.Add("WallCornerSnow0", template.Factory(new int[,] {
			{ 112 }, { 144 } }));

        this.placementTests.Add(TerrainTypeTest.Wall);
        this.placementTests.Add(HasDoodadTest.NoWallDoodadSetTest);
		this.placementTests.Add(new AdjTileTest(AdjTileTest.FloorSouth) { conditionalRow = -1 });
	}
}
