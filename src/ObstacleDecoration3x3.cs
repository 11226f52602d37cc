/// <summary>
/// Enlarges the obstacle to 3,3,3,3 and adds FloorSurround3, NoObstacleSurround3 and checks on the
/// first two floor doodad flags.
/// </summary>
public class ObstacleDecoration3x3 : ObstacleDecoration
{
    public ObstacleDecoration3x3()
    {
        this.dimensions = new GridDimensions(3, 3, 3, 3);
        this.placementTests.Add(AdjTileTest.FloorSurround3);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
        this.placementTests.Add(AdjTileTest.NoObstacleSurround3);
    }
}
