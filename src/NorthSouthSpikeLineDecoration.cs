/// <summary>
/// Adds its own dimensions plus a north-south wall test and an east-west floor test on top of
/// SpikeDecorationBase.
/// </summary>
public class NorthSouthSpikeLineDecoration : SpikeDecorationBase
{
  public NorthSouthSpikeLineDecoration()
  {
    dimensions = new GridDimensions(4, 40, 2, 8);
    placementTests.Add(TileGridGroupTest.NorthSouthWall);
    placementTests.Add(TileGridGroupTest.EastWestFloor);
  }
}
