/*
 * Extends the leaf shoot rules with two composite adjacency tests. One holds the north-west and
 * north-east wall-or-overlay checks with conditionalRow 0, and the other holds the south-west and
 * south-east checks with conditionalRow -1.
 */
using UnityEngine;

public class LeafShootVertDeco : LeafShootDeco
{
    public LeafShootVertDeco() : base()
    {
        CompositeTileGridTest wallTest1 = new CompositeTileGridTest();
        wallTest1.Add(new AdjTileTest(AdjTileTest.WallOrOverlayNorthWest) { conditionalRow = 0 });
        wallTest1.Add(new AdjTileTest(AdjTileTest.WallOrOverlayNorthEast) { conditionalRow = 0 });
        placementTests.Add(wallTest1);

        CompositeTileGridTest wallTest2 = new CompositeTileGridTest();
        wallTest2.Add(new AdjTileTest(AdjTileTest.WallOrOverlaySouthWest) { conditionalRow = -1 });
        wallTest2.Add(new AdjTileTest(AdjTileTest.WallOrOverlaySouthEast) { conditionalRow = -1 });
        placementTests.Add(wallTest2);
    }
}
