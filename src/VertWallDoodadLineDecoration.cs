/// <summary>
/// Vertical wall doodad line with dimensions 2,4,1,1 that spawns per tile. One composite placement
/// test holds both the west check at conditionalCol 0 and the east check at conditionalCol -1, on
/// top of the inherited against-wall tests.
/// </summary>
public class VertWallDoodadLineDecoration : DoodadAgainstWallDecoration
{
    public VertWallDoodadLineDecoration()
    {
        this.dimensions = new GridDimensions(2, 4, 1, 1);
        this.spawnPrefabOnEveryTile = true;
        CompositeTileGridTest tileGridTest = new CompositeTileGridTest();
        tileGridTest.Add(new AdjTileTest(AdjTileTest.WallOrOverlayWest)
        {
            conditionalCol = 0
        });
        tileGridTest.Add(new AdjTileTest(AdjTileTest.WallOrOverlayEast)
        {
            conditionalCol = -1
        });
        this.placementTests.Add(tileGridTest);
    }
}
