/// <summary>
/// Picks single hallway floor tiles away from paths. The tile and every neighbour within 1 step in
/// all directions must have no connection. An auto-tiler then fills the FloorDoodad layer from five
/// candidate IDs.
/// </summary>
public class EarthHallwayFloorDecoration : Decoration
{
  public EarthHallwayFloorDecoration() : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
  {
    dimensions = new GridDimensions(1, 1, 1, 1);
    spawnChance = 0.15f;

    placementTests.Add(TerrainTypeTest.Floor);
    placementTests.Add(AdjTileTest.FloorSurround);
    placementTests.Add(PathTypeTest.None);
    placementTests.Add(new RoomStubTest(RoomType.Hallway));
    placementTests.Add(new ConnectionTypeTest(Tile.ConnectionType.None));
    // This repeats the connection check of the line above for every neighbour within distance 1.
    placementTests.Add(new AdjTileTest((Tile t) => t.connection == Tile.ConnectionType.None,
      MapOrdinalDirections.Everything, new OrdinalMagnitude(1)));
    autoTilers.Add(new AutoTiler(new[] {259, 260, 261, 262, 263}, null, null, true, false, null, "FloorDoodad",
      false, string.Empty, true, false, 0.5f, 1f));
  }
}
