/// <summary>
/// Pit variant limited to hallway rooms. It reads the public static spawn chance at construction,
/// so changing that value affects only instances built afterwards. It adds a no-adjacent-connection
/// test plus one composite of the two wall/floor layouts.
/// </summary>
public class HallwayPitDecoration : PitDecoration
{
    public static float defaultPitSpawnChance = 0.24f;

    public HallwayPitDecoration()
    {
        this.spawnChance = HallwayPitDecoration.defaultPitSpawnChance;
        this.placementTests.Add(RoomStubTest.Hallway);
        CompositeTileGridTest tileGridTest = new CompositeTileGridTest();
        tileGridTest.Add(TileGridGroupTest.LeftRightWallTopBotFloor);
        tileGridTest.Add(TileGridGroupTest.TopBotWallLeftRightFloor);
        this.placementTests.Add(AdjTileTest.NoConnectionSurround);
        this.placementTests.Add(tileGridTest);
    }
}
