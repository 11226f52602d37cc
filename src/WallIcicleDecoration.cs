/*
 * Places six two-cell icicle variants at a chance of 0.6. Row 0 must be wall with no WallDoodad4
 * doodad, and the GreaterThan tests require floor with no FloorDoodad2 doodad past row 0. The
 * template has no single layer name and instead takes a per-row list of layers.
 */
using UnityEngine;

public class WallIcicleDecoration : Decoration
{
	public WallIcicleDecoration() : base()
	{
		this.spawnChance = 0.6f;

        // Holds one layer name per row, matching the 2-by-1 grids below. The placement tests check
        // the same two layers.
        string[,] layersToClear = new string[,] { { "WallDoodad4" }, { "FloorDoodad2" } };

		TileSetIDGridDecoTemplate template = new TileSetIDGridDecoTemplate(null, "IceTileSet", layersToClear);
		this.gridDecoGroups.Add("WallIcicle0", template.Factory(new int[,] {
			{ 897 }, { 929 } }));
		this.gridDecoGroups.Add("WallIcicle1", template.Factory(new int[,] {
			{ 898 }, { 930 } }));
		this.gridDecoGroups.Add("WallIcicle2", template.Factory(new int[,] {
			{ 899 }, { 931 } }));
		this.gridDecoGroups.Add("WallIcicle3", template.Factory(new int[,] {
			{ 900 }, { 932 } }));
		this.gridDecoGroups.Add("WallIcicle4", template.Factory(new int[,] {
			{ 901 }, { 933 } }));
		this.gridDecoGroups.Add("WallIcicle5", template.Factory(new int[,] {
			{ 902 }, { 934 } }));

        this.placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Wall) { conditionalRow = 0 });
        this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad4"){conditionalRow = 0});
        this.placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Floor) { conditionalRow = 0, comparisonType = IntComparisonType.GreaterThan });
        this.placementTests.Add(new HasDoodadTest(false, null, "FloorDoodad2"){conditionalRow = 0, comparisonType = IntComparisonType.GreaterThan});
	}
}
