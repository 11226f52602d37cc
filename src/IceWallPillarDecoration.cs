/*
 * Builds a wall pillar from a shared 5-by-3 template of layer names, in two variants filled with
 * different integer grids. The tests check the overlay and wall rows, floor under the middle
 * column, no pit within two tiles, and empty doodad layers down the centre column. Copies are kept
 * at least three tiles apart.
 */
using UnityEngine;

public class IceWallPillarDecoration : Decoration
{
	public IceWallPillarDecoration() : base()
	{
		this.spawnChance = 0.33f;
		this.minDupeDistance = 3;

        // Row 0 holds overlay names, rows 1 to 3 hold wall names and row 4 holds floor names. Each
        // Factory grid below must keep this 5-by-3 shape, with the doodad layers in column 1.
        TileSetIDGridDecoTemplate gridDecoTemplate = new TileSetIDGridDecoTemplate(null, null,
            new string[,] { { "OverlayDoodad", "OverlayDoodad", "OverlayDoodad" }, { "Wall", "WallDoodad3", "Wall" }, { "Wall", "WallDoodad3", "Wall" }, { "Wall", "WallDoodad3", "Wall" }, { "Floor", "FloorDoodad", "Floor" } });
		this.gridDecoGroups.Add("WallPillar0", gridDecoTemplate.Factory(new int[,] { { 0, 18, 0 }, { 0, 50, 0 }, { 112, 82, 112 }, { 144, 114, 144 }, { 0, 146, 0 } }));
		this.gridDecoGroups.Add("WallPillar1", gridDecoTemplate.Factory(new int[,] { { 0, 17, 0 }, { 0, 49, 0 }, { 112, 81, 112 }, { 144, 113, 144 }, { 0, 145, 0 } }));

        this.placementTests.Add(OverlayTypeTest.TopWallRow0);
        // The floor-related tests use conditionalRow -1, while the template keeps its Floor names
        // in its last row.
        this.placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Floor) { conditionalRow = -1, conditionalCol = 1 });
        this.placementTests.Add(new TerrainTypeTest(Tile.TerrainType.Wall) { conditionalRows = new int[] { 1, 2, 3 } });
        this.placementTests.Add(new AdjTileTest(t => t.terrain != Tile.TerrainType.Pit, MapOrdinalDirections.Everything, new OrdinalMagnitude(2)));
        this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad") { conditionalRows = new int[] { 1, 2, 3 }, conditionalCol = 1 });
        this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad2") { conditionalRows = new int[] { 1, 2, 3 }, conditionalCol = 1 });
        this.placementTests.Add(new HasDoodadTest(false, null, "WallDoodad3") { conditionalRows = new int[] { 1, 2, 3 }, conditionalCol = 1 });
        this.placementTests.Add(new HasDoodadTest(false, null, "OverlayDoodad") { conditionalRow = 0, conditionalCol = 1 });
        this.placementTests.Add(new HasDoodadTest(false, null, "FloorDoodad") { conditionalRow = -1, conditionalCol = 1 });

        var autoTiler = new AutoTiler(null, null, null, false, false, null, "Wall", false, string.Empty, true);
        // This auto-tiler carries its own test, limited to rows 2 and 3 and to column -1.
        autoTiler.testGroup.Add(new TileGridTest() { conditionalRows = new int[] { 2, 3 }, conditionalCol = -1 });
        this.autoTilers.Add(autoTiler);

		return;
	}
}
