/// <summary>
/// Registers two 2-by-2 grids of tile IDs as grid decorator groups, both produced by one "Floor"
/// template kept in decoTemplate. Placement needs floor with floor all around, no floor flag set,
/// not a hallway and no path. The spawn chance is 0.05, and this constructor sets no prefab or
/// dimensions.
/// </summary>
public class LargeFloorTileDecoration : Decoration
{
    protected TileSetIDGridDecoTemplate decoTemplate;

    public LargeFloorTileDecoration()
      : base(0, 0, MapOrdinalDirections.SouthEast, null, 1f)
    {
        this.spawnChance = 0.05f;
        this.decoTemplate = new TileSetIDGridDecoTemplate("Floor", null, null, new bool?());
        this.gridDecoGroups.Add("LargeFloorTile0", this.decoTemplate.Factory(new int[2, 2]
        {
      {
        280,
        281
      },
      {
        312,
        313
      }
        }, null, null, null, new bool?()));
        this.gridDecoGroups.Add("LargeFloorTile1", this.decoTemplate.Factory(new int[2, 2]
        {
      {
        282,
        283
      },
      {
        314,
        315
      }
        }, null, null, null, new bool?()));
        this.placementTests.Add(TerrainTypeTest.Floor);
        this.placementTests.Add(AdjTileTest.FloorSurround);
        this.placementTests.Add(HasDoodadTest.NoFloorSetTest);
        this.placementTests.Add(RoomStubTest.NotHallway);
        this.placementTests.Add(PathTypeTest.None);
    }
}
