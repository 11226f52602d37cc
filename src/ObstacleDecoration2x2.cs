/// <summary>
/// Enlarges the obstacle to 2,2,2,2 and adds FloorSurround2, NoObstacleSurround2 and checks on the
/// first two floor doodad flags.
/// </summary>
public class ObstacleDecoration2x2 : ObstacleDecoration
{
    public ObstacleDecoration2x2()
    {
        this.dimensions = new GridDimensions(2, 2, 2, 2);
        this.placementTests.Add(AdjTileTest.FloorSurround2);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
        this.placementTests.Add(AdjTileTest.NoObstacleSurround2);
    }
}
