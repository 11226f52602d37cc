/*
 * Adds vertical tall grass columns of 2, 3 and 4 tiles as single-column has-doodad grids on
 * FloorDoodad, plus three composite wall-or-overlay adjacency tests.
 */
using UnityEngine;

public class TallGrassVertDecoration : TallGrassDecoration
{
    public TallGrassVertDecoration() : base()
    {
        gridDecoGroups.Add("TallGrassVertDeco2", new HasDoodadGridDecorator(new bool[,] { { true }, { true } }, "FloorDoodad"));
        gridDecoGroups.Add("TallGrassVertDeco3", new HasDoodadGridDecorator(new bool[,] { { true }, { true }, { true } }, "FloorDoodad"));
        gridDecoGroups.Add("TallGrassVertDeco4", new HasDoodadGridDecorator(new bool[,] { { true }, { true }, { true }, { true } }, "FloorDoodad"));

        // The side checks, west with conditionalCol 0 and east with conditionalCol -1, enter
        // placementTests as one composite entry.
        CompositeTileGridTest wallTest1 = new CompositeTileGridTest();
        wallTest1.Add(new AdjTileTest(AdjTileTest.WallOrOverlayWest) { conditionalCol = 0 });
        wallTest1.Add(new AdjTileTest(AdjTileTest.WallOrOverlayEast) { conditionalCol = -1 });
        placementTests.Add(wallTest1);

        // The end checks are north-west and north-east at conditionalRow 0, then south-west and
        // south-east at conditionalRow -1, the same pairs the vertical leaf shoot uses.
        CompositeTileGridTest wallTest2 = new CompositeTileGridTest();
        wallTest2.Add(new AdjTileTest(AdjTileTest.WallOrOverlayNorthWest) { conditionalRow = 0 });
        wallTest2.Add(new AdjTileTest(AdjTileTest.WallOrOverlayNorthEast) { conditionalRow = 0 });
        placementTests.Add(wallTest2);

        CompositeTileGridTest wallTest3 = new CompositeTileGridTest();
        wallTest3.Add(new AdjTileTest(AdjTileTest.WallOrOverlaySouthWest) { conditionalRow = -1 });
        wallTest3.Add(new AdjTileTest(AdjTileTest.WallOrOverlaySouthEast) { conditionalRow = -1 });
        placementTests.Add(wallTest3);
    }
}
