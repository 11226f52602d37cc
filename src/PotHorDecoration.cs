/// <summary>
/// Horizontal wall line of pots using the Pot prefab at offset 0.5, 0.75, chance 0.01 and duplicate
/// distance 7. It registers "FloorDoodad" single-row masks for lengths 2 and 3 only. It rejects
/// tiles that carry the first floor doodad flag.
/// </summary>
public class PotHorDecoration : HorWallDoodadLineDecoration
{
    public PotHorDecoration()
      : base(0)
    {
        this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Destructibles/Pot.prefab");
        this.spawnChance = 0.01f;
        this.spawnPrefab = true;
        this.prefabWorldOffsetX = 0.5f;
        this.prefabWorldOffsetY = 0.75f;
        this.minDupeDistance = 7f;
        this.gridDecoGroups.Add("PotHorDeco2", new HasDoodadGridDecorator(new bool[1, 2]
        {
      {
        true,
        true
      }
        }, "FloorDoodad", null, false, false));
        this.gridDecoGroups.Add("PotHorDeco3", new HasDoodadGridDecorator(new bool[1, 3]
        {
      {
        true,
        true,
        true
      }
        }, "FloorDoodad", null, false, false));
        this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
    }
}
