/// <summary>
/// Spawns a sprout prefab on a 2-by-2 patch and marks all four FloorDoodad cells as taken, so later
/// floor tests that check that layer skip them. The tests need floor with no obstacle within the
/// two-tile surround tests, no enemy, no floor doodad, a room that is neither hallway nor start,
/// and 10 units between sprouts.
/// </summary>
public class EarthSproutDecoration : Decoration
{
  public EarthSproutDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    spawnChance = 0.03f;
    spawnPrefab = true;
    minDupeDistance = 10f;
    prefabRowOffset = 0;
    prefab = EarthSprout.Prefab;
    prefabWorldOffsetX = 1f;
    prefabWorldOffsetY = 1f;

    gridDecoGroups.Add("2x2", new HasDoodadGridDecorator(hasDoodadMatrix: new [,] {{true, true},{true, true}},
      tileLayerName: "FloorDoodad"));
    placementTests.Add(TerrainTypeTest.Floor);
    placementTests.Add(ObstacleTest.IsNotObstacleTest);
    placementTests.Add(AdjTileTest.FloorSurround2);
    placementTests.Add(AdjTileTest.NoObstacleSurround2);
    placementTests.Add(HasEnemyTest.NoEnemyTest);
    placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
    placementTests.Add(RoomStubTest.NotHallway);
    placementTests.Add(RoomStubTest.NotStart);
    placementTests.Add(new ConnectionTypeTest(Tile.ConnectionType.None));
  }
}
