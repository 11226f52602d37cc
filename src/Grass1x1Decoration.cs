/*
 * Scatters single-tile floor flowers as five 1x1 grids on the FloorDoodad layer. A tile qualifies
 * only if it is floor with no floor doodad, no path and floor all around. The grids are then
 * written through a Floor-layer auto tiler that skips hallways.
 */
using UnityEngine;

public class Grass1x1Decoration : Decoration
{
	public Grass1x1Decoration() : base()
    {
        spawnChance = 0.03f;
        minDupeDistance = 6;

        // One template is reused; each Factory call wraps a 1x1 ID grid for its named group.
        TileSetIDGridDecoTemplate template = new TileSetIDGridDecoTemplate("FloorDoodad");

        gridDecoGroups.Add("MiniFlower_0", template.Factory(new int[,] { { 367 } }));
        gridDecoGroups.Add("MiniFlower_1", template.Factory(new int[,] { { 368 } }));
        gridDecoGroups.Add("MiniFlower_2", template.Factory(new int[,] { { 369 } }));
        gridDecoGroups.Add("MiniFlower_3", template.Factory(new int[,] { { 370 } }));
        gridDecoGroups.Add("MiniFlower_4", template.Factory(new int[,] { { 371 } }));

        placementTests.Add(TerrainTypeTest.Floor);
        placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        placementTests.Add(PathTypeTest.None);
        placementTests.Add(AdjTileTest.FloorSurround);

        autoTilers.Add(new AutoTiler(includeHallways: false, tileLayerName: "Floor"));
    }
}
