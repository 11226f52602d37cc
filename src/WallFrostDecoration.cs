/*
 * Adds frost variants on the WallDoodad layer at a chance of 0.04, placed on wall tiles with no
 * wall doodad. The variants are one 2-by-4 grid, one 2-by-3 grid and two 3-by-3 grids, all built
 * from the same template.
 */
using UnityEngine;

public class WallFrostDecoration : Decoration
{
	public WallFrostDecoration() : base()
	{
		this.spawnChance = 0.04f;

		TileSetIDGridDecoTemplate template = new TileSetIDGridDecoTemplate("WallDoodad", "IceTileSet");
        this.gridDecoGroups.Add("WallFrost0", template.Factory(new int[,] { { 964, 965, 966, 967 }, { 996, 997, 998, 999 } }));
        this.gridDecoGroups.Add("WallFrost1", template.Factory(new int[,] { { 904, 905, 906 }, { 936, 937, 938 } }));
        this.gridDecoGroups.Add("WallFrost2", template.Factory(new int[,] { { 907, 908, 909 }, { 939, 940, 941 }, { 971, 972, 973 } }));
        this.gridDecoGroups.Add("WallFrost3", template.Factory(new int[,] { { 910, 911, 912 }, { 942, 943, 944 }, { 974, 975, 976 } }));

        this.placementTests.Add(TerrainTypeTest.Wall);
        this.placementTests.Add(HasDoodadTest.NoWallDoodadSetTest);
	}
}
