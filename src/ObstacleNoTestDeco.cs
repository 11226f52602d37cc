/// <summary>
/// Single-tile obstacle marker that adds no placement tests of its own.
/// </summary>
public class ObstacleNoTestDeco : Decoration
{
    public ObstacleNoTestDeco()
      : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
    {
        this.dimensions = new GridDimensions(1, 1, 1, 1);
        this.autoTilers.Add(AutoTiler.MarkAsObstacle);
    }
}
