/// <summary>
/// Enlarges the obstacle to 6,6,6,6 and checks all three floor doodad flags. It uses
/// NoObstacleSurround2 rather than a size-matched surround test.
/// </summary>
public class ObstacleDecoration6x6 : ObstacleDecoration
{
    public ObstacleDecoration6x6()
    {
        this.dimensions = new GridDimensions(6, 6, 6, 6);
        this.placementTests.Add(TerrainTypeTest.Floor);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad3SetTest);
        this.placementTests.Add(AdjTileTest.NoObstacleSurround2);
    }
}
