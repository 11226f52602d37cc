/// <summary>
/// Single-tile obstacle base. Placement needs floor with no obstacle, enemy or connection, and the
/// MarkAsObstacle autotiler then flags the tile.
/// </summary>
public class ObstacleDecoration : Decoration
{
    public ObstacleDecoration()
      : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
    {
        this.dimensions = new GridDimensions(1, 1, 1, 1);
        this.placementTests.Add(TerrainTypeTest.Floor);
        this.placementTests.Add(ObstacleTest.IsNotObstacleTest);
        this.placementTests.Add(HasEnemyTest.NoEnemyTest);
        this.placementTests.Add(ConnectionTypeTest.None);
        this.autoTilers.Add(AutoTiler.MarkAsObstacle);
    }
}
