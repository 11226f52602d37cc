/// <summary>
/// Vertical wall doodad line with dimensions 2,4,1,1 that spawns per tile and needs wall or overlay
/// to the east at conditionalCol -1.
/// </summary>
public class VertRightWallDoodadLineDecoration : DoodadAgainstWallDecoration
{
    public VertRightWallDoodadLineDecoration()
    {
        this.dimensions = new GridDimensions(2, 4, 1, 1);
        this.spawnPrefabOnEveryTile = true;
        this.placementTests.Add(new AdjTileTest(AdjTileTest.WallOrOverlayEast)
        {
            conditionalCol = -1
        });
    }
}
