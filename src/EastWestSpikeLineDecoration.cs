/// <summary>
/// Spike line that needs the east-west wall and north-south floor group tests, with dimensions
/// narrowed to 2,8,4,40.
/// </summary>
public class EastWestSpikeLineDecoration : SpikeDecorationBase
{
    public EastWestSpikeLineDecoration()
    {
        this.dimensions = new GridDimensions(2, 8, 4, 40);
        this.placementTests.Add(TileGridGroupTest.EastWestWall);
        this.placementTests.Add(TileGridGroupTest.NorthSouthFloor);
    }
}
