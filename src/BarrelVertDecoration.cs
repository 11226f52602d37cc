/// <summary>
/// Vertical counterpart of the horizontal barrel line, with the same Barrel prefab, offsets, 0.01
/// spawn chance and duplicate distance 7. Its three "FloorDoodad" masks are single columns, because
/// bool[2,1] and bool[3,1] are two and three rows of one cell. Two composite tests are each added
/// as one placement test: one holds the north-west and north-east wall-or-overlay checks at
/// conditionalRow 0, the other holds the south-west and south-east checks at conditionalRow -1.
/// This constructor adds only NoFloorDoodadSetTest, not the 2 and 3 variants that the horizontal
/// barrel adds.
/// </summary>
public class BarrelVertDecoration : VertWallDoodadLineDecoration
{
    public BarrelVertDecoration()
    {
        this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Destructibles/Barrel.prefab");
        this.spawnChance = 0.01f;
        this.spawnPrefab = true;
        this.prefabWorldOffsetX = 0.5f;
        this.prefabWorldOffsetY = 1f;
        this.minDupeDistance = 7f;
        this.gridDecoGroups.Add("BarrelVertDeco1", new HasDoodadGridDecorator(new bool[1, 1]
        {
      {
        true
      }
        }, "FloorDoodad", null, false, false));
        this.gridDecoGroups.Add("BarrelVertDeco2", new HasDoodadGridDecorator(new bool[2, 1]
        {
      {
        true
      },
      {
        true
      }
        }, "FloorDoodad", null, false, false));
        this.gridDecoGroups.Add("BarrelVertDeco3", new HasDoodadGridDecorator(new bool[3, 1]
        {
      {
        true
      },
      {
        true
      },
      {
        true
      }
        }, "FloorDoodad", null, false, false));
        CompositeTileGridTest tileGridTest1 = new CompositeTileGridTest();
        tileGridTest1.Add(new AdjTileTest(AdjTileTest.WallOrOverlayNorthWest)
        {
            conditionalRow = 0
        });
        tileGridTest1.Add(new AdjTileTest(AdjTileTest.WallOrOverlayNorthEast)
        {
            conditionalRow = 0
        });
        this.placementTests.Add(tileGridTest1);
        CompositeTileGridTest tileGridTest2 = new CompositeTileGridTest();
        tileGridTest2.Add(new AdjTileTest(AdjTileTest.WallOrOverlaySouthWest)
        {
            conditionalRow = -1
        });
        tileGridTest2.Add(new AdjTileTest(AdjTileTest.WallOrOverlaySouthEast)
        {
            conditionalRow = -1
        });
        this.placementTests.Add(tileGridTest2);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
    }
}
