/// <summary>
/// Configures a rare barrel line along a horizontal wall. It keeps the inherited line setup and
/// adds the Barrel prefab at world offset 0.5, 1, a spawn chance of 0.01 and a minimum duplicate
/// distance of 7. Three grid decorator groups mark single-row masks of 1, 2 and 3 cells with
/// "FloorDoodad". Three placement tests reject tiles that already carry any of the three floor
/// doodad flags.
/// </summary>
public class BarrelHorDecoration : HorWallDoodadLineDecoration
{
    public BarrelHorDecoration()
      : base(0)
    {
        this.prefab = ChaosBundle.Get("Assets/Prefabs/Environment/Destructibles/Barrel.prefab");
        this.spawnChance = 0.01f;
        this.spawnPrefab = true;
        this.prefabWorldOffsetX = 0.5f;
        this.prefabWorldOffsetY = 1f;
        this.minDupeDistance = 7f;
        this.gridDecoGroups.Add("BarrelHorDeco1", new HasDoodadGridDecorator(new bool[1, 1]
        {
      {
        true
      }
        }, "FloorDoodad", null, false, false));
        this.gridDecoGroups.Add("BarrelHorDeco2", new HasDoodadGridDecorator(new bool[1, 2]
        {
      {
        true,
        true
      }
        }, "FloorDoodad", null, false, false));
        this.gridDecoGroups.Add("BarrelHorDeco3", new HasDoodadGridDecorator(new bool[1, 3]
        {
      {
        true,
        true,
        true
      }
        }, "FloorDoodad", null, false, false));
        this.placementTests.Add(HasDoodadTest.NoFloorDoodadSetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad2SetTest);
        this.placementTests.Add(HasDoodadTest.NoFloorDoodad3SetTest);
    }
}
