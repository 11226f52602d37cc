/// <summary>
/// Applies AutoTiler.Pit to a 4,4,4,4 floor area with spawn chance 0.05, duplicate distance 5 and
/// priority 10. Its tests exclude floor doodads, connections, paths and obstacles on and around the
/// area. They also exclude enemies and both survival room types.
/// </summary>
public class PitDecoration : Decoration
{
    public PitDecoration()
      : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
    {
        this.priority = 10;
        this.dimensions = new GridDimensions(4, 4, 4, 4);
        this.spawnChance = 0.05f;
        this.minDupeDistance = 5f;
        this.placementTests.Add(TerrainTypeTest.Floor);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        this.placementTests.Add(AdjTileTest.NoFloorDoodadSurround);
        this.placementTests.Add(ConnectionTypeTest.None);
        this.placementTests.Add(AdjTileTest.NoConnectionSurround);
        this.placementTests.Add(AdjTileTest.NoPathSurround);
        this.placementTests.Add(PathTypeTest.None);
        this.placementTests.Add(ObstacleTest.IsNotObstacleTest);
        this.placementTests.Add(AdjTileTest.NoObstacleSurround2);
        this.placementTests.Add(HasEnemyTest.NoEnemyTest);
        this.placementTests.Add(RoomStubTest.NotSurvival);
        this.placementTests.Add(RoomStubTest.NotRandomSurvival);
        this.autoTilers.Add(AutoTiler.Pit);
    }
}
