/// <summary>
/// Vertical wall doodad line with dimensions 2,4,1,1 that spawns per tile and needs wall or overlay
/// to the west at conditionalCol 0.
/// </summary>
public class VertLeftWallDoodadLineDecoration : DoodadAgainstWallDecoration
{
    public VertLeftWallDoodadLineDecoration()
    {
        this.dimensions = new GridDimensions(2, 4, 1, 1);
        this.spawnPrefabOnEveryTile = true;
        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallOrOverlayWest)
        {
            conditionalCol = 0
        });
    }
}
