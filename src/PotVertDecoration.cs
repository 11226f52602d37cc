/// <summary>
/// Vertical wall line of pots using the Pot prefab at offset 0.5, 0.75, chance 0.01 and duplicate
/// distance 7. It registers "FloorDoodad" single-column masks of 2 and 3 rows only. It rejects
/// tiles that carry the first floor doodad flag.
/// </summary>
public class PotVertDecoration : VertWallDoodadLineDecoration
{
    public PotVertDecoration()
    {
        this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Destructibles/Pot.prefab");
        this.spawnChance = 0.01f;
        this.spawnPrefab = true;
        this.prefabWorldOffsetX = 0.5f;
        this.prefabWorldOffsetY = 0.75f;
        this.minDupeDistance = 7f;
        this.gridDecoGroups.Add("PotVertDeco2", new HasDoodadGridDecorator(new bool[2, 1]
        {
      {
        true
      },
      {
        true
      }
        }, "FloorDoodad", null, false, false));
        this.gridDecoGroups.Add("PotVertDeco3", new HasDoodadGridDecorator(new bool[3, 1]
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
        this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
    }
}
